/*
 * Rewrites old parameter references in saved search settings to their new names. UpgradeSettings
 * visits each non-null search and hands it to convertSearch only when at least one criterion is by
 * parameter.
 */
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using System.Linq;

namespace BradeLia.ParametersTransition.Settings;
public class SAL_SettingsUpgrade : SettingsUpgrade_Base<SelectAllLikeSettings>
{
    internal SAL_SettingsUpgrade(string settingsDirectory) : base(settingsDirectory) { }

    public override void UpgradeSettings(SettingsXML<SelectAllLikeSettings> settings)
    {
        foreach (Search search in settings.XMLSettings.Searches)
        {
            if (search is not null)
            {
                if (search.SearchCriteria.Any(x => x.IsByParameter()))
                {
                    convertSearch(search);
                }
            }
        }
    }

    private void convertSearch(Search search)
    {
        foreach (SearchCriteria criteria in search.SearchCriteria)
        {
            // Only by-parameter, non-text-entry criteria whose key is in OldToNewParametersMap
            // change; Key and PropertyName both come from the mapped pair, and criteria with no
            // ItemProperty or an unknown key stay as they were.
            if (criteria.IsByParameter() && !criteria.IsTextEntry)
            {
                if (criteria.ItemProperty?.Key is string key && BradeLiaParamMap.OldToNewParametersMap.ContainsKey(key))
                {
                    (string name, string propName) = BradeLiaParamMap.OldToNewParametersMap[key];
                    criteria.ItemProperty.Key = name;
                    criteria.ItemProperty.PropertyName = propName;
                }
            }
        }
    }
}
