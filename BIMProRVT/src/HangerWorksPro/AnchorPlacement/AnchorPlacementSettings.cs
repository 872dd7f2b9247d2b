/*
 * Holds the anchor rules that are saved to XML under the type name AttachmentSettings, and
 * rebuilds them from the older AttachmentSettings class. GetPreviousType names AttachmentSettings
 * for every version, and BuildFromOldVersion converts that class's rules one by one.
 */
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using HangerWorksPro.AnchorPlacement.OldSettings._6_0_0_0;
using System.Xml.Serialization;
using BradeLia.ViewModels;
using SelectAllLike.Model;

namespace HangerWorksPro.AnchorPlacement
{
    [XmlType("AttachmentSettings")]
    public class AnchorPlacementSettings : ISettingsXML, IClassForwardsCompatible
    {
        public List<AnchorRule> Rules { get; set; } = new List<AnchorRule>();
        public BRADELIA_Version SettingsVersion { get; set; }
        public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(6, 1, 0, 0);
        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
            // Any other type passed in is ignored, and Rules stays unchanged.
            if (oldClass is AttachmentSettings oldSettings)
            {
                updateSettingsFrom_6_0_0_0(oldSettings);
            }
        }
        public Type GetPreviousType(BRADELIA_Version version)
        {
            return typeof(AttachmentSettings);
        }
        private void updateSettingsFrom_6_0_0_0(AttachmentSettings oldSettings)
        {
            var rules = oldSettings.Rules.Where(x => x != null).ToList().Where(x => x != null);
            // Null rules are dropped. Each remaining rule becomes a new AnchorRule that is
            // appended after any rules already in the list.
            foreach (var rule in rules)
            {
                var newRule = new AnchorRule();
                newRule.UpdateToCurrent(rule);
                this.Rules.Add(newRule);
            }
        }
    }
}
