using Autodesk.Revit.DB;

namespace BradeLia.Revit.Constants
{
    /// <summary>
    /// The built-in parameters that hold the size of an MEP run.
    /// </summary>
    public static class MepParamsIdentifiers
    {
        /// <summary>
        /// The diameter of a round duct.
        /// </summary>
        public const BuiltInParameter ROUND_DUCT_DIA = BuiltInParameter.RBS_CURVE_DIAMETER_PARAM;

        /// <summary>
        /// The size text of a pipe, e.g. 2".
        /// </summary>
        public const BuiltInParameter PIPE_SIZE = BuiltInParameter.RBS_CALCULATED_SIZE;
    }
}
