/*
 * Rewrites the watched parameter of each QuickTag rule from its old BradeLia key to the new key
 * and property name found in BradeLiaParamMap.
 */
using BradeLia.ParametersTransition.Settings;
using Tags.Model;

namespace BradeLia.ParametersTransition.Settings
{
    public class QuickTag_SettingsUpgrade : SettingsUpgrade_Base<QuickTagSettings>
    {
        public QuickTag_SettingsUpgrade(string settingsDirectory)
            : base(settingsDirectory)
        {
        }

        public override void UpgradeSettings(XMLSettings.SettingsXML<QuickTagSettings> settings)
        {
            // Rules are not null-checked here, so every rule in QuickTagRules must be non-null.
            foreach (var rule in settings.XMLSettings.QuickTagRules)
            {
                if(rule.IsDefinedByBradeLiaParameter())
                    convertQuickTagRule(rule);
            }
        }

        private void convertQuickTagRule(QuickTagRule rule)
        {
            var key = rule.ParameterToWatchForChanges?.Key;
            if (key == null)
                return;
            // A key that is not in the map leaves the rule unchanged.
            if (BradeLiaParamMap.OldToNewParametersMap.ContainsKey(key))
            {
                var newParam = BradeLiaParamMap.OldToNewParametersMap[key];
                rule.ParameterToWatchForChanges.Key = newParam.Item1;
                rule.ParameterToWatchForChanges.PropertyName = newParam.Item2;
            }
        }
    }
}
