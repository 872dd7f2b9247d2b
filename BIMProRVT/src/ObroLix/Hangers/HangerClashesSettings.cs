/*
 * XML-persisted settings holding a settings version and a list of hanger clashes.
 */
using System.Collections.Generic;
using BradeLia.XMLSettings;

namespace ObroLix.Hangers
{
	public class HangerClashesSettings  : ISettingsXML
	{
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<HangerClash> HangerClashes { get; set; }
	}
}
