/*
 * Converts color data into ColorSelectionSetting records. One extension takes a stored
 * IColorSetting, where spool and service subtypes supply different identifiers. The other takes a
 * ColorSelection from the UI and splits its ColorValue into R, G and B. ColorServicesSettings uses
 * the first one when it upgrades older saved settings.
 */
using BradeLia.Common.Interfaces;

using ZalraVel;
using ObroLix.DrawingAndProductivity;



namespace EvteRex.DataModels.Colors
{
    static class ColorSelectionSetting_Extensions
    {
        internal static ColorSelectionSetting convertToColorSelection(this IColorSetting colorSetting)
        {
            // These defaults, an empty identifier and selected, apply to any subtype other than
            // the two checked below.
            string identifier = string.Empty;
            bool isSelected = true;

            // A spool entry keeps IsSelected true, because only service settings carry a checked
            // flag.
            if(colorSetting is SpoolColorSetting)
            {
                identifier = (colorSetting as SpoolColorSetting).SpoolId.ToString();
            } else if(colorSetting is ServiceColorSetting)
            {
                var serviceColorSetting = colorSetting as ServiceColorSetting;

                identifier = serviceColorSetting.ServiceName;
                isSelected = serviceColorSetting.IsChecked;
            }

            // A null colorSetting fails both type checks and then throws when R is read.
            return new ColorSelectionSetting()
            {
                Identifier = identifier,
                R = colorSetting.R,
                G = colorSetting.G,
                B = colorSetting.B,
                ColorLines = colorSetting.ColorLines,
                ColorSurfaces = colorSetting.ColorSurfaces,
                SurfaceTransparencyPercent = colorSetting.SurfaceTransparencyPercent,
                IsSelected = isSelected
            };
        }

        public static ColorSelectionSetting convertToColorSelectionSetting(this ColorSelection colorSelection)
        {
            // ColorSurface and Transparency are copied into the differently named ColorSurfaces
            // and SurfaceTransparencyPercent.
            return new ColorSelectionSetting
            {
                Identifier = colorSelection.Identifier,
                R = colorSelection.ColorValue.R,
                G = colorSelection.ColorValue.G,
                B = colorSelection.ColorValue.B,
                ColorLines = colorSelection.ColorLines,
                ColorSurfaces = colorSelection.ColorSurface,
                SurfaceTransparencyPercent = colorSelection.Transparency,
                IsSelected = colorSelection.IsSelected
            };
        }
    }
}
