/*
 * Holds one placement setting per field point type and can fill gaps in a loaded list with
 * defaults. AddAnyMissingSettings compares by Type only, so an entry that is already present keeps
 * its values and no default replaces it. getDefaultSettings builds a new list on each call, so the
 * defaults appended to Settings are fresh objects.
 */
using FieldPoints;
using BradeLia.Logging;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.FieldPoints
{
    public class PointPlacementSettings : ISettingsXML
    {
        /// <summary>
        /// Settings for the point generation
        /// </summary>
        public List<PointPlacementSetting> Settings { get; set; } = new List<PointPlacementSetting>();
        public PointPlacementSettings()
        {

        }

        /// <summary>
        /// Keep previous settings and add any default settings that are missing.
        /// </summary>
        internal void AddAnyMissingSettings()
        {
                // Example: if Settings holds Control and Hanger, the other five defaults (Layout,
                // Survey, Slab, Sleeve, Penetration) are appended in that order; duplicate types
                // already in Settings are left as they are.
                Settings.AddRange(getDefaultSettings().Where(x => !Settings.Any(p => p.Type == x.Type)));
        }

        /// <summary>
        /// Default settings for point layout
        /// </summary>
        /// <returns></returns>
        private List<PointPlacementSetting> getDefaultSettings()
        {
            // Seven entries, one per type other than None, each with three empty strings and the
            // same final value.
            List<PointPlacementSetting> settings = new List<PointPlacementSetting>();
            var sNaming = "Stake Out";
            settings.Add(new PointPlacementSetting(FieldPointType.Control, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Layout, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Survey, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Hanger, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Slab, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Sleeve, string.Empty, string.Empty, string.Empty, sNaming));
            settings.Add(new PointPlacementSetting(FieldPointType.Penetration, string.Empty, string.Empty, string.Empty, sNaming));

            return settings;
        }

        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
