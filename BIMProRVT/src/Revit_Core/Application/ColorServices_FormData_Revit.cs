/*
 * Builds the per-service color settings for a coloring form from saved XML settings and a list of
 * service names. The constructor either fills an empty saved list with defaults, one per service,
 * or replaces the saved list with one entry per service name, reusing saved entries by Identifier
 * and creating defaults for the rest. Defaults come from a queue of ten preset colors that is
 * rotated so services take them in turn, and each service gets its own copy of a preset. The
 * result is stored back in Settings.XMLSettings.Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.XMLSettings;
using EvteRex.DataModels.Colors;

namespace Revit_Core.Application
{
    /// <summary>
    /// Object that contains the require settings to apply for coloring services.
    /// </summary>
    public class ColorServices_FormData_Revit
    {
        internal SettingsXML<ColorServicesSettings> Settings { get; set; }
        internal List<string> ServiceNames = new List<string>();
        /// <summary>
        /// Rotating pool of preset colors that starts empty and is filled by enqueueDefaultValues;
        /// each default assignment takes the front preset and puts it back at the end.
        /// </summary>
        private Queue<ColorSelectionSetting> defaultColorSelection = new Queue<ColorSelectionSetting>();

        public ColorServices_FormData_Revit(SettingsXML<ColorServicesSettings> settings, List<string> serviceNames)
        {
            this.Settings = settings;
            this.ServiceNames = serviceNames;

            int numberOfServices = this.ServiceNames.Count;
            // Defaults are used only when nothing was saved and there is at least one service.
            // With no saved settings and no services, the else branch runs and stores an empty
            // list. With saved settings, normalization drops saved entries whose Identifier is not
            // among the service names.
            if (this.Settings.XMLSettings.Settings.Count == 0 && numberOfServices > 0)
            {
                // No saved settings so load in some defaults
                this.GetDefaultSettings();
            }
            else
            {
                // Ensure we have setting for each services in the area.
                this.Settings.XMLSettings.Settings = this.normalizeSettings();
            }
        }

        private void GetDefaultSettings()
        {
            if (ServiceNames.Count > 0)
            {
                enqueueDefaultValues(this.defaultColorSelection);
                foreach (string item in this.ServiceNames)
                {
                    var template = this.defaultColorSelection.Dequeue();
                    // Copying leaves the preset unchanged. Setting Identifier on the template
                    // itself would rename the shared preset, and every service given that preset
                    // would hold the same object.
                    var defaultSetting = copyDefault(template);
                    defaultSetting.Identifier = item;
                    this.Settings.XMLSettings.Settings.Add(defaultSetting);

                    // Putting the template back makes the presets cycle: services 1 to 10 get
                    // presets 1 to 10, and service 11 gets preset 1 again.
                    this.defaultColorSelection.Enqueue(template);
                }
            }
        }

        private ColorSelectionSetting copyDefault(ColorSelectionSetting template)
        {
            // Field-by-field copy, so any ColorSelectionSetting property not listed here keeps its
            // default value in the copy.
            return new ColorSelectionSetting() { Identifier = template.Identifier, R = template.R, G = template.G, B = template.B, ColorLines = template.ColorLines, ColorSurfaces = template.ColorSurfaces, SurfaceTransparencyPercent = template.SurfaceTransparencyPercent };
        }

        /// <summary>
        /// Adds ten presets that all color lines and surfaces with zero surface transparency and an
        /// empty Identifier, which is replaced per service. Calling it again appends another ten
        /// rather than resetting the queue.
        /// </summary>
        private void enqueueDefaultValues(Queue<ColorSelectionSetting> defaultColorSelection)
        {
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 122, G = 94, B = 20, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 37, G = 151, B = 125, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 133, G = 47, B = 146, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 208, G = 126, B = 40, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 173, G = 48, B = 92, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 25, G = 148, B = 216, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 46, G = 164, B = 41, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 63, G = 71, B = 170, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 128, G = 0, B = 1, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
            defaultColorSelection.Enqueue(new ColorSelectionSetting() { Identifier = string.Empty, R = 186, G = 171, B = 26, ColorLines = true, ColorSurfaces = true, SurfaceTransparencyPercent = 0 });
        }

        /// <summary>
        /// Builds a new list in ServiceNames order, so its length always equals the number of
        /// service names.
        /// </summary>
        private List<ColorSelectionSetting> normalizeSettings()
        {
            List<ColorSelectionSetting> nomalizeSettingList = new List<ColorSelectionSetting>();

            this.enqueueDefaultValues(this.defaultColorSelection);
            // See if we have the service in our saved settings.
            foreach (string serviceName in this.ServiceNames)
            {
                // Matching is by exact, case-sensitive Identifier.
                if (this.Settings.XMLSettings.Settings.Select(x => x.Identifier).ToList().Contains(serviceName))
                {
                    // If several saved entries share the name, the first is kept, and the saved
                    // object itself goes into the new list rather than a copy.
                    nomalizeSettingList.Add(this.Settings.XMLSettings.Settings.FirstOrDefault(x => x.Identifier.Equals(serviceName)));
                }
                else
                {
                    // Presets are used only by services without a saved entry. With services A, B
                    // and C where only B is saved, A gets preset 1 and C gets preset 2.
                    var template = this.defaultColorSelection.Dequeue();
                    var defaultSetting = copyDefault(template);
                    defaultSetting.Identifier = serviceName;

                    nomalizeSettingList.Add(defaultSetting);

                    this.defaultColorSelection.Enqueue(template);
                }
            }

            return nomalizeSettingList;
        }
    }
}
