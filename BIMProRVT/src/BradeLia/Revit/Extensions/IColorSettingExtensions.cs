/*
 * Turns an IColorSetting into Revit view override graphics. It colours lines and/or surfaces with
 * one RGB colour and applies transparency or halftone.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Interfaces;

namespace BradeLia.Revit.Extensions
{
    internal static class IColorSettingExtensions
    {
        internal static OverrideGraphicSettings GetOverrideGraphicSettings(this IColorSetting colorSetting, FillPatternElement solidFillPattern)
        {
            var color = new Autodesk.Revit.DB.Color(
                (byte)colorSetting.R,
                (byte)colorSetting.G,
                (byte)colorSetting.B);

            var graphicSettings = new OverrideGraphicSettings();

            if (colorSetting.ColorLines)
            {
                graphicSettings.SetProjectionLineColor(color);
                graphicSettings.SetCutLineColor(color);
            }

            // Surfaces are filled by pointing both the foreground and background patterns, for
            // projected and cut faces, at the given solid fill pattern in the same colour.
            // solidFillPattern is dereferenced here, so it must be non-null whenever ColorSurfaces
            // is set.
            if (colorSetting.ColorSurfaces)
            {
                graphicSettings.SetSurfaceForegroundPatternColor(color);
                graphicSettings.SetCutForegroundPatternColor(color);

                graphicSettings.SetSurfaceForegroundPatternId(solidFillPattern.Id);
                graphicSettings.SetCutForegroundPatternId(solidFillPattern.Id);

                graphicSettings.SetSurfaceForegroundPatternVisible(true);
                graphicSettings.SetCutForegroundPatternVisible(true);

                graphicSettings.SetSurfaceBackgroundPatternColor(color);
                graphicSettings.SetCutBackgroundPatternColor(color);

                graphicSettings.SetSurfaceBackgroundPatternId(solidFillPattern.Id);
                graphicSettings.SetCutBackgroundPatternId(solidFillPattern.Id);

                graphicSettings.SetSurfaceBackgroundPatternVisible(true);
                graphicSettings.SetCutBackgroundPatternVisible(true);
            }

            // Halftone takes precedence: transparency is applied only when it is positive and
            // halftone is off. For example, a 40 percent setting with Halftone true gives halftone
            // and no transparency.
            if (colorSetting.SurfaceTransparencyPercent > 0 &&  !colorSetting.Halftone)
            {
                graphicSettings.SetSurfaceTransparency(colorSetting.SurfaceTransparencyPercent);
            }

            if (colorSetting.Halftone)
            {
                graphicSettings.SetHalftone(true);
            }

            return graphicSettings;
        }
    }
}
