/*
 * Shared constants for the Galrinix code: a varies marker as a number and as text, and, in
 * Properties, the names of element parameters, which must match a parameter's name exactly when
 * looked up.
 */
namespace Galrinix.Static
{
    internal static class Constants
    {
        internal static readonly double E = 0.000001;

        internal static readonly int VARIES_VALUE = -3;
        internal static readonly string DIFFERENT_VALUES = "<varies>";

        /// <summary>
        /// Lookups such as MepFilter.IsAngled pass these strings to LookupParameter, so a spelling
        /// change makes that lookup return null and the test fail.
        /// </summary>
        internal static class Properties
        {
            internal static readonly string ANGLE = "Angle";
            internal static readonly string DIAMETER = "Diameter";
            internal static readonly string DIAMETER_TRADE_SIZE = "Diameter(Trade Size)";
            internal static readonly string OUTSIDE_DIAMETER = "Outside Diameter";
            internal static readonly string INSIDE_DIAMETER = "Inside Diameter";
            internal static readonly string MAIN_PRIMARY_DIAMETER = "Main Primary Diameter";
            internal static readonly string INSULATION_THICKNESS = "Insulation Thickness";
            internal static readonly string LINING_THICKNESS = "Lining Thickness";
            internal static readonly string INSULATION_SPECIFICATION = "Insulation Specification";
            internal static readonly string OVERALL_SIZE = "Overall Size";
            internal static readonly string MAIN_PRIMARY_DEPTH = "Main Primary Depth";
            internal static readonly string MAIN_PRIMARY_WIDTH = "Main Primary Width";
        }
    }
}
