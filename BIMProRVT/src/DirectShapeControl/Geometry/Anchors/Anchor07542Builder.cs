/*
 * Supplies the Anchor07542 dimensions to the generic AnchorBuilder base, overriding only dimension
 * properties. Every value equals the one in Anchor07540Builder, yet the two classes are
 * independent, so editing one does not change the other.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Anchors;

namespace DirectShapeControl.Geometry.Anchors
{
    /// <summary>
    /// Exported through MEF as an IAnchorBuilder, so a composition container finds it without any
    /// explicit registration.
    /// </summary>
    [Export(typeof(IAnchorBuilder))]
    internal class Anchor07542Builder : AnchorBuilder<Anchor07542>
    {
        // Base Disc
        protected override double base_height => 0.005208333333333333;
        protected override double base_start_diameter => 0.057291666666666664;
        protected override double base_end_diameter => 0.06770833333333333;
        // Body
        protected override double body_height => 0.2552083333333333;
        /// <summary>
        /// Resolves to base_end_diameter, 0.06770833333333333, and body_header1_start_diameter
        /// reads this in turn, so one edit to the base end diameter shifts the body and header 1
        /// together.
        /// </summary>
        protected override double body_diameter => base_end_diameter;
        // Body Header 1
        protected override double body_header1_height => 0.010416666666666666;
        protected override double body_header1_start_diameter => body_diameter;
        protected override double body_header1_end_diameter => 0.07291666666666667;
        // Body Header 2
        protected override double body_header2_height => 0.015625;
        /// <summary>
        /// Reuses header 1's end diameter, 0.07291666666666667, so header 2 continues from header 1
        /// with no step between them.
        /// </summary>
        protected override double body_header2_start_diameter => body_header1_end_diameter;
        protected override double body_header2_end_diameter => 0.08854166666666667;
        // Stopper
        protected override double stopper_height => 0.005208333333333333;
        protected override double stopper_diameter => 0.125;
        // Screw
        protected override double screw_height => 0.15104166666666666;
        protected override double screw_diameter => 0.057291666666666664;
        // Screw Header
        protected override double screw_header_height => 0.005208333333333333;
        /// <summary>
        /// Starts at screw_diameter, 0.057291666666666664, so the screw header flares outward from
        /// the screw itself up to 0.06770833333333333.
        /// </summary>
        protected override double screw_header_start_diameter => screw_diameter;
        protected override double screw_header_end_diameter => 0.06770833333333333;
        // Screw Stopper
        protected override double screw_stopper_height => 0.010416666666666666;
        // Widths
        protected override double stopper_width1 => 0.125;
        protected override double stopper_width2 => 0.11979166666666667;
        protected override double stopper_side1 => 0.052083333333333336;
        protected override double stopper_side2 => 0.041666666666666664;
        protected override double screw_stopper_lower_width => 0.041666666666666664;
        protected override double screw_stopper_lower_middle_distance => 0.010416666666666666;
        protected override double screw_stopper_middle_width => 0.08333333333333333;
        protected override double screw_stopper_middle_max_distance => 0.036458333333333336;
        protected override double screw_stopper_max_width => 0.125;
        protected override double screw_stopper_max_max_distance => 0.026041666666666668;
    }
}
