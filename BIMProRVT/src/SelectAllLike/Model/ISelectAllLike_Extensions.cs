/*
 * Fills the form's per-filter-type settings lists from the criteria of a set of searches. Criteria
 * from every non-null search are cloned, flattened and grouped by FilterType. Each of the nine
 * settings properties receives the group for its type, or a new empty list. Because the lists hold
 * clones, editing the form settings does not alter the searches passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike.Model
{
    internal static class ISelectAllLike_Extensions
    {
        public static void GetSettingsSearchCriteria(this ISelectAllLike_FormData formData, List<Search> searches)
        {
            // Null searches and null criteria are skipped. Duplicates across searches are kept, so
            // two searches with equal ByLevel criteria give two entries in SettingsData_Levels.
            Dictionary<SelectionFilterType, List<SearchCriteria>> clonedSearchCriteria = searches.Where(x => x != null).SelectMany(x => x.SearchCriteria.Where(y => y != null).Select(y => y.Clone())).GroupBy(x => x.FilterType).ToDictionary(x => x.Key, x => x.ToList());
            // A filter type with no criteria gets a fresh empty list rather than null. Any
            // FilterType not requested below is grouped but never assigned.
            Func<SelectionFilterType, List<SearchCriteria>> cloneFilterType = filterType => clonedSearchCriteria.ContainsKey(filterType) ? clonedSearchCriteria[filterType] : new List<SearchCriteria>();

            formData.SettingsData_Category = cloneFilterType(SelectionFilterType.ByCategory);
            formData.SettingsData_Levels = cloneFilterType(SelectionFilterType.ByLevel);
            formData.SettingsData_ScopeBoxs = cloneFilterType(SelectionFilterType.ByScopeBox);
            formData.SettingsData_Trades = cloneFilterType(SelectionFilterType.ByTrade);
            formData.SettingsData_Parameters = cloneFilterType(SelectionFilterType.ByParameter);
            formData.SettingsData_FabProperties = cloneFilterType(SelectionFilterType.ByFabPartProperties);
            formData.SettingsData_CustomData = cloneFilterType(SelectionFilterType.ByCustomData);
            formData.SettingsData_HangerData = cloneFilterType(SelectionFilterType.ByHangerProperties);
            formData.SettingsData_ITMDimensions = cloneFilterType(SelectionFilterType.ByITMDimensions);
        }
    }
}
