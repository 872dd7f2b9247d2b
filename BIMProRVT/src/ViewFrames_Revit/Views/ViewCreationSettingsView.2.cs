/*
 * Static helpers that copy a bounds tuple into a ViewCreationSettings and build a label for custom
 * sheet placement, appending formatted coordinates when they are available.
 */
using ObroLix.HELPERS;
using BradeLia.Net.Extensions.Primitives;
using ViewFrames.Sheets;
using ViewFrames_Revit.Sheets;
using static System.Net.Mime.MediaTypeNames;

namespace ViewFrames_Revit.Views
{
    internal class ViewCreationSettingsView
    {
        /// <summary>
        /// As with the instance SetBoundaries, bounds must be non-null or Value throws.
        /// </summary>
        internal static void SetBoundaries(ViewCreationSettings setting, (double minX, double maxX, double minY, double maxY)? bounds)
        {
            setting.MinX = bounds.Value.minX;
            setting.MaxX = bounds.Value.maxX;
            setting.MinY = bounds.Value.minY;
            setting.MaxY = bounds.Value.maxY;
        }
        /// <summary>
        /// Returns the Custom description alone unless a formatter is given and all four bounds on
        /// setting are set. The coordinates shown come from the arguments, read with Value, so they
        /// must be non-null in that case.
        /// </summary>
        static string getFormattedCustomBoundaries(ViewCreationSettings setting, UnitFormatter unitFormatter, double? minX, double? maxX, double? minY, double? maxY)
        {
            string ret = SheetPositionType.Custom.GetDescription();
            if (unitFormatter != null)
            {
                if (setting.MinX != null && setting.MaxX != null && setting.MinY != null && setting.MaxY != null)
                {
                    string minXStr = unitFormatter.Display(minX.Value, UnitType.Length);
                    string maxXStr = unitFormatter.Display(maxX.Value, UnitType.Length);
                    string minYStr = unitFormatter.Display(minY.Value, UnitType.Length);
                    string maxYStr = unitFormatter.Display(maxY.Value, UnitType.Length);
                    ret += $": Min X = {minXStr}; Max X = {maxXStr}; Min Y = {minYStr}; Max Y = {maxYStr}";
                }
            }
            return ret;
        }
    }
}
