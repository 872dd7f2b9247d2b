/*
 * Settings shape under a 3.5.1-named namespace: a version plus a hanger placement rule list that
 * starts empty.
 */
using BradeLia.XMLSettings;
using System.Collections.Generic;

namespace ObroLix.Hangers.OldSettings._3_5_1
{
    public class HangerPlacementSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<HangerPlacementRule> HangerPlacementRules { get; set; } = new List<HangerPlacementRule>();
    }
}
