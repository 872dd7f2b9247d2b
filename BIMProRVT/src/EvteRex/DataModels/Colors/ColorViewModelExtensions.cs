using System.Collections.Generic;
using System.Drawing;

using ZalraVel;

namespace EvteRex.DataModels.Colors
{
    public static class ColorViewModelExtensions
    {
        /// <summary>
        /// Appends one colour selection per saved setting, in the saved order. The colour is built
        /// from R, G and B with full opacity; the halftone flag has no counterpart and is dropped.
        /// </summary>
        public static void convertSettingToSelection(this List<ColorSelection> colorSelections, List<ColorSelectionSetting> settings)
        {
            if (settings == null)
            {
                return;
            }

            foreach (var setting in settings)
            {
                colorSelections.Add(new ColorSelection
                {
                    Identifier = setting.Identifier,
                    ColorValue = Color.FromArgb(setting.R, setting.G, setting.B),
                    ColorLines = setting.ColorLines,
                    ColorSurface = setting.ColorSurfaces,
                    Transparency = setting.SurfaceTransparencyPercent,
                    IsSelected = setting.IsSelected
                });
            }
        }
    }
}
