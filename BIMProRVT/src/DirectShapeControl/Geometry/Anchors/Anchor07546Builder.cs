/*
 * Supplies the Anchor07546 dimensions to the generic AnchorBuilder base and changes one geometry
 * step: the screw stopper profile the base builds is turned a quarter turn about the vertical axis
 * through its center. Anchor07548Builder carries the same values and the same override.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Anchors;

namespace DirectShapeControl.Geometry.Anchors
{
    /// <summary>
    /// Exported through MEF as an IAnchorBuilder for discovery by a composition container.
    /// </summary>
    [Export(typeof(IAnchorBuilder))]
    internal class Anchor07546Builder : AnchorBuilder<Anchor07546>
    {
        // Base Disc
        protected override double base_height => 0.005208333333333333;
        protected override double base_start_diameter => 0.08854166666666667;
        protected override double base_end_diameter => 0.09375;
        // Body
        protected override double body_height => 0.24479166666666666;
        /// <summary>
        /// Chained to base_end_diameter, 0.09375, and body_header1_start_diameter chains to this,
        /// so all three stay equal when the base end diameter is edited.
        /// </summary>
        protected override double body_diameter => base_end_diameter;
        // Body Header 1
        protected override double body_header1_height => 0.010416666666666666;
        protected override double body_header1_start_diameter => body_diameter;
        protected override double body_header1_end_diameter => 0.09895833333333333;
        // Body Header 2
        protected override double body_header2_height => 0.020833333333333332;
        protected override double body_header2_start_diameter => body_header1_end_diameter;
        protected override double body_header2_end_diameter => 0.11979166666666667;
        // Stopper
        protected override double stopper_height => 0.005208333333333333;
        protected override double stopper_diameter => 0.13541666666666666;
        // Screw
        protected override double screw_height => 0.15625;
        protected override double screw_diameter => 0.08333333333333333;
        // Screw Header
        protected override double screw_header_height => 0.005208333333333333;
        protected override double screw_header_start_diameter => screw_diameter;
        protected override double screw_header_end_diameter => 0.09375;
        // Screw Stopper
        protected override double screw_stopper_height => 0.010416666666666666;
        // Widths
        protected override double stopper_width1 => 0.125;
        protected override double stopper_width2 => 0.19791666666666666;
        protected override double stopper_side1 => 0.052083333333333336;
        protected override double stopper_side2 => 0.13020833333333334;
        protected override double screw_stopper_lower_width => 0.052083333333333336;
        protected override double screw_stopper_lower_middle_distance => 0.010416666666666666;
        protected override double screw_stopper_middle_width => 0.09375;
        protected override double screw_stopper_middle_max_distance => 0.046875;
        protected override double screw_stopper_max_width => 0.14583333333333334;
        protected override double screw_stopper_max_max_distance => 0.020833333333333332;

        /// <summary>
        /// Keeps the base outline's shape and size and only reorients it: a π/2 rotation about
        /// BasisZ at center turns an edge that ran along X into one running along Y.
        /// </summary>
        protected override CurveLoop createScrewStopperProfile(XYZ center)
        {
            var curveLoop = base.createScrewStopperProfile(center);
            // CurveLoop.Transform changes the loop in place, so the loop returned by the base call
            // is itself rotated and returned.
            curveLoop.Transform(Transform.CreateRotationAtPoint(XYZ.BasisZ, System.Math.PI / 2, center));
            return curveLoop;
        }
    }
}
