/*
 * Holds a list of hanger placement rules under a settings version and names an earlier settings
 * class as its previous type.
 */
using ObroLix.Hangers.OldSettings._3_5_1;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;


namespace ObroLix.Hangers.OldSettings._3_7_2
{
    public class HangerPlacementSettings : ISettingsXML, IClassForwardsCompatible
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public BRADELIA_Version MiniumCompatibleVersion { get { return new BRADELIA_Version(3, 5, 2, 0); } }
        /// <summary>
        /// Starts as an empty list rather than null, so rules can be added at once.
        /// </summary>
        public List<HangerPlacementRule> HangerPlacementRules { get; set; } = new List<HangerPlacementRule>();

        public HangerPlacementSettings() { }

        /// <summary>
        /// Ignores the version argument and always returns the same earlier type.
        /// </summary>
        public Type GetPreviousType(BRADELIA_Version version)
        {
            return typeof(OldSettings._3_5_1.HangerPlacementSettings);
        }

        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
           
        }
    }
}
