/*
 * Holds the saved per-service color list and upgrades the earlier ServiceColorSettings type into
 * it. GetPreviousType names that type for every version, and BuildFromOldVersion converts an
 * instance of it entry by entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BradeLia.XMLSettings;
using ObroLix.DrawingAndProductivity;


namespace EvteRex.DataModels.Colors
{
    public class ColorServicesSettings : ISettingsXML, IClassForwardsCompatible
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(7, 0, 0, 0);

        public List<ColorSelectionSetting> Settings = new List<ColorSelectionSetting>();

        public Type GetPreviousType(BRADELIA_Version version)
        {
            return typeof(ServiceColorSettings);
        }

        public void BuildFromOldVersion<T>(T oldClass)
        {
            // Any other type is ignored, and Settings is left unchanged.
            if (oldClass is ServiceColorSettings)
            {
                updateSettingsFrom_6_4_0_0(oldClass as ServiceColorSettings);
            }
        }

        private void updateSettingsFrom_6_4_0_0(ServiceColorSettings oldSettings)
        {
            // Null entries are skipped because the conversion reads color fields and would throw.
            // Converted entries are appended to any already present.
            foreach (var setting in oldSettings.Settings.Where(x => x != null))
            {
                var colorSelection = setting.convertToColorSelection();

                Settings.Add(colorSelection);
            }
        }

        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
            // folderPath plays no part in this conversion.
            BuildFromOldVersion(oldClass);
        }
    }
}
