/*
 * Holds fixed size values for the sections of an anchor model: base, body, two body headers,
 * stopper, screw, screw header and screw stopper. Each section has a height and one diameter, or a
 * start and an end diameter where it tapers.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.Anchors.Dimensions
{
    internal class AnchorDimensions
    {
        internal double base_height = 0.005208333333333333;
        internal double base_start_diameter = 0.057291666666666664;
        /// <summary>
        /// Equals body_diameter and body_header1_start_diameter, so the base's end meets the body
        /// and first header without a step.
        /// </summary>
        internal double base_end_diameter = 0.06770833333333333;

        internal double body_height = 0.2552083333333333;
        internal double body_diameter = 0.06770833333333333;

        internal double body_header1_height = 0.010416666666666666;
        internal double body_header1_start_diameter = 0.06770833333333333;
        internal double body_header1_end_diameter = 0.07291666666666667;

        internal double body_header2_height = 0.015625;
        /// <summary>
        /// Same value as body_header1_end_diameter, so the two headers join flush.
        /// </summary>
        internal double body_header2_start_diameter = 0.07291666666666667;
        internal double body_header2_end_diameter = 0.08854166666666667;

        internal double stopper_height = 0.005208333333333333;
        internal double stopper_diameter = 0.125;

        internal double screw_height = 0.15104166666666666;
        internal double screw_diameter = 0.057291666666666664;

        internal double screw_header_height = 0.005208333333333333;
        internal double screw_header_start_diameter = 0.057291666666666664;
        internal double screw_header_end_diameter = 0.06770833333333333;

        internal double screw_stopper_height = 0.010416666666666666;
        internal double screw_stopper_diameter = 0.125;

    }
}
