/*
 * Settings object stored as XML: a version, the list of rules and the user's custom length and
 * end-prep strings, with each list starting empty.
 */
using BradeLia.XMLSettings;
using System.Collections.Generic;

namespace ObroLix.Annotation
{
    public class RandomsSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<RandomsRule> Rules { get; set; } = new List<RandomsRule>();
        
        public List<string> CustomLengths { get; set; } = new List<string>();
        public List<string> CustomEndPreps { get; set; } = new List<string>();

    }
}
