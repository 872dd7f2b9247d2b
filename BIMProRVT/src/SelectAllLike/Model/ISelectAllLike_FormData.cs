/*
 * Contract for the data behind the search forms: the saved criteria for each filter type, the
 * names of the properties found in the model, and the values a criterion can choose from.
 */
using System.Collections.Generic;
using BradeLia.Data;

namespace SelectAllLike.Model
{
    /// <summary>
    /// What the search forms offer: the saved criteria of each filter type, the properties the
    /// model holds, and the values a criterion can pick from.
    /// </summary>
    public interface ISelectAllLike_FormData
    {
        SelectionFilterType DefaultFilterType { get; }

        /// <summary>
        /// One saved criteria list per filter type; each list is read and replaced as a whole.
        /// </summary>
        List<SearchCriteria> SettingsData_Category { get; set; }
        List<SearchCriteria> SettingsData_Levels { get; set; }
        List<SearchCriteria> SettingsData_ScopeBoxs { get; set; }
        List<SearchCriteria> SettingsData_Trades { get; set; }
        List<SearchCriteria> SettingsData_ITMDimensions { get; set; }
        List<SearchCriteria> SettingsData_Parameters { get; set; }
        List<SearchCriteria> SettingsData_FabProperties { get; set; }
        List<SearchCriteria> SettingsData_CustomData { get; set; }
        List<SearchCriteria> SettingsData_HangerData { get; set; }

        /// <summary>
        /// Property names offered per property kind, each kind with its own value lookup method
        /// below.
        /// </summary>
        IEnumerable<ItemProperty_Settings> ParameterNames { get; }
        IEnumerable<ItemProperty_Settings> CustomDataNames { get; }
        IEnumerable<ItemProperty_Settings> FabricationPropertyNames { get; }
        IEnumerable<ItemProperty_Settings> HangerPropertyNames { get; }

        /// <summary>
        /// Values for filter types that need no property; the four methods below take the specific
        /// property whose values are wanted.
        /// </summary>
        List<SearchCriteriaValue> GetGenericValueOptions(SelectionFilterType filterType);
        List<SearchCriteriaValue> GetParameterValueOptions(ItemProperty_Settings paramProperty);
        List<SearchCriteriaValue> GetCustomDataValueOptions(ItemProperty_Settings customDataProperty);
        List<SearchCriteriaValue> GetFabricationPartPropertiesValueOptions(ItemProperty_Settings fabProperty);
        List<SearchCriteriaValue> GetHangerDataValueOptions(ItemProperty_Settings hangerProperty);
    }
}
