/*
 * Shape of the older attachment settings: a list of attachment rules plus the version they were
 * saved with, from which RuleExtensions.UpdateToCurrent takes three fields per rule.
 */
using ObroLix.Hangers;
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using System.Collections.Generic;

namespace HangerWorksPro.AnchorPlacement.OldSettings._6_0_0_0
{
    public class AttachmentRule : IHangerAttachmentRule
    {
        public AttachmentRule()
        {

        }
        public AttachmentRule(string ruleName)
        {

        }
        public bool ShowAreaOfInfluence { get; set; }
        public string AttachmentDescription { get; set; }
        public Length AreaOfInfluenceDiameter { get; set; }
        public bool RoundRodLength { get; set; }
        public Length RodLengthRounding { get; set; }
        public Length RodExtensionLength { get; set; }
    }

    public class AttachmentSettings : ISettingsXML
    {
        /// <summary>
        /// Get-only and created empty, so code that fills or reads it never meets a null list.
        /// </summary>
        public List<AttachmentRule> Rules { get; } = new List<AttachmentRule>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
