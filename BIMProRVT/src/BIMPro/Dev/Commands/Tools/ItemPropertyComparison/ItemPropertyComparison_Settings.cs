/*
 * Holds the XML-persisted settings for the item property comparison tool: a settings version and
 * the last saved property key.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.XMLSettings;

namespace BIMPro.Dev.Commands.Tools.ItemPropertyComparison
{
	public class ItemPropertyComparison_Settings :ISettingsXML
	{
		public BRADELIA_Version SettingsVersion { get; set; }
		public PropertyKey LastSavedDef { get; set; }
	}
}
