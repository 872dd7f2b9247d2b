using System;
using System.Collections.Generic;
using System.Linq;

using BradeLia.XMLSettings;
using ObroLix.DrawingAndProductivity;


namespace EvteRex.DataModels.Colors
{
    /// <summary>
    /// Saved spool colours, one entry per spool id. Older settings files are upgraded from the
    /// spool colour settings they were written as.
    /// </summary>
    public class ColorSpoolsSettings : ISettingsXML, IClassForwardsCompatible
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(7, 0, 0, 0);

        public List<ColorSelectionSetting> Settings = new List<ColorSelectionSetting>();

        public Type GetPreviousType(BRADELIA_Version version)
        {
            return typeof(SpoolColorSettings);
        }

        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
            if (oldClass is SpoolColorSettings oldSettings)
            {
                Settings.AddRange(oldSettings.Settings.Where(x => x != null).Select(x => x.convertToColorSelection()));
            }
        }

        /// <summary>
        /// Replaces the saved colours with the default spool colours and returns these settings.
        /// </summary>
        public ColorSpoolsSettings GetDefaultSettings()
        {
            Settings = SpoolColorSettings.GetDefaultSettings().Settings.Select(x => x.convertToColorSelection()).ToList();
            return this;
        }
    }
}
