/*
 * Rewrites the parameter references inside DataMapper rules from old BradeLia keys to new ones.
 * UpgradeSettings walks the rules in the loaded settings, and convertDataMapperRule passes each
 * source property and then the target through updateProperty, which looks the key up in
 * BradeLiaParamMap. Keys missing from the map are left as they are.
 */
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Views;

namespace BradeLia.ParametersTransition.Settings
{
    public class DataMapper_SettingsUpgrade : SettingsUpgrade_Base<DataMapperSettings>
    {
        public DataMapper_SettingsUpgrade(string settingsDirectory)
            : base(settingsDirectory)
        {
        }

        /// <summary>
        /// Rewrites, in place, every rule that refers to a BradeLia parameter. Null rules are
        /// skipped, but a null DataMapperRules list would throw.
        /// </summary>
        public override void UpgradeSettings(XMLSettings.SettingsXML<DataMapperSettings> settings)
        {
            foreach (var rule in settings.XMLSettings.DataMapperRules)
            {
                if(rule != null && rule.IsDefinedByBradeLiaParameter())
                    convertDataMapperRule(rule);
            }
        }

        private void convertDataMapperRule(DataMapperRule rule)
        {
            // Changes the property only when the old key is in the map; both Key and PropertyName
            // are overwritten together.
            void updateProperty(string oldKey, PropertyView property)
            {
                if (BradeLiaParamMap.OldToNewParametersMap.ContainsKey(oldKey))
                {
                    var newParam = BradeLiaParamMap.OldToNewParametersMap[oldKey];
                    property.Key = newParam.Item1;
                    property.PropertyName = newParam.Item2;
                }
            }

            foreach(var source in rule.SourceItems)
            {
                // Only properties that come from BIMPro shared or family parameters are mapped;
                // text entries and other property sources keep their keys.
                if(source?.Property != null && !source.IsTextEntry &&
                    (source.Property?.PropertySource == Data.PropertySource.BIMProSharedParameter ||
                            source.Property?.PropertySource == Data.PropertySource.BIMProFamilyParameter))
                {
                    var oldKey = source.Property.Key;
                    if (oldKey != null)
                        updateProperty(oldKey, source.Property);
                }
            }

            // Runs after all the sources, so the return below skips only the target update.
            if (rule.Target?.PropertySource == Data.PropertySource.BIMProFamilyParameter ||
                rule.Target?.PropertySource == Data.PropertySource.BIMProSharedParameter)
            {
                var oldKey = rule.Target?.Key;
                if (oldKey == null)
                    return;
                updateProperty(oldKey, rule.Target);
            }
        }
    }
}
