/*
 * Supplies the Select All Like form with filter choices drawn from a ModelSearchData snapshot of
 * the Revit model. Name lists come straight from the keys of its mappings. Each value-option
 * method starts from the saved SearchCriteria for its filter, then appends values found in the
 * model that are not already offered. Category, level, scope box, trade and ITM dimension options
 * go through GetGenericValueOptions. Parameter, custom data, fabrication property and hanger
 * options go through getPropertySearchCriteriaValues, which reads each mapped element's data set
 * from the element pool.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Net;
using BradeLia.Net.Extensions.Primitives;
using SelectAllLike;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SelectAllLike_Revit
{
    internal class SelectAllLike_FormData_Revit : ISelectAllLike_FormData
    {
        #region Fields and Properties
        /// <summary>
        /// Every name property and option method reads this, so it must be assigned, as the
        /// constructor does, before the form queries anything.
        /// </summary>
        internal ModelSearchData ModelData { get; set; }


        #endregion

        public SelectAllLike_FormData_Revit(ModelSearchData modelData)
        {
            this.ModelData = modelData;
        }

        public bool IsEmbeddedSearch { get; set; }

        public SelectionFilterType DefaultFilterType { get; set; } = SelectionFilterType.ByParameter;

        public bool HideFilterType { get; set; }

        /// <summary>
        /// Saved criteria for each filter kind; their values are listed ahead of model values. The
        /// option methods enumerate these lists, so each list a method uses must be set before that
        /// method is called.
        /// </summary>
        public List<SearchCriteria> SettingsData_Category { get; set; }
        public List<SearchCriteria> SettingsData_Levels { get; set; }
        public List<SearchCriteria> SettingsData_ScopeBoxs { get; set; }
        public List<SearchCriteria> SettingsData_Trades { get; set; }
        public List<SearchCriteria> SettingsData_ITMDimensions { get; set; }
        public List<SearchCriteria> SettingsData_Parameters { get; set; }
        public List<SearchCriteria> SettingsData_FabProperties { get; set; }
        public List<SearchCriteria> SettingsData_CustomData { get; set; }
        public List<SearchCriteria> SettingsData_HangerData { get; set; }

        public IEnumerable<string> CategoryNames => this.ModelData.CategoryNameIds.Keys;


        public IEnumerable<string> LevelNames => this.ModelData.LevelMappings.Keys;

        public IEnumerable<string> ScopeBoxNames => this.ModelData.ScopeBoxMappings.Keys;

        /// <summary>
        /// Trades are enum keys, shown by their description text rather than the enum name.
        /// </summary>
        public IEnumerable<string> TradeCategoryNames => this.ModelData.TradeCategoryMappings.Keys.Select(x => x.GetDescription());

        public IEnumerable<ItemProperty_Settings> ParameterNames => this.ModelData.ParamItemPropertyToElementIdsMappings.Keys;

        public IEnumerable<ItemProperty_Settings> CustomDataNames => this.ModelData.CustomDataMappings.Keys;

        public IEnumerable<ItemProperty_Settings> FabricationPropertyNames => this.ModelData.FabPartPropertyMappings.Keys;

        public IEnumerable<ItemProperty_Settings> HangerPropertyNames => this.ModelData.HangerDataMappings.Keys;

        #region Public Methods

        /// <summary>
        /// Builds the options for the list-style filters: saved values first, then one entry per
        /// model item not already present by SearchCriteriaValue equality. Filter types not handled
        /// here return an empty list.
        /// </summary>
        public List<SearchCriteriaValue> GetGenericValueOptions(SelectionFilterType filterType)
        {
            var result = new List<SearchCriteriaValue>();
            List<SearchCriteriaValue> itemValues;

            switch (filterType)
            {
                case SelectionFilterType.ByCategory:
                    result = this.getSettingsDataByFilterType(this.SettingsData_Category);
                    itemValues = this.ModelData.CategoryNameIds?.Select(x => new SearchCriteriaValue()
                    {
                        DisplayValue = x.Key,
                        Value = x.Value.Item2
                    }).ToList();
                    break;
                case SelectionFilterType.ByLevel:
                    result = this.getSettingsDataByFilterType(this.SettingsData_Levels);
                    itemValues = this.ModelData.LevelMappings?.Select(x => new SearchCriteriaValue()
                    {
                        DisplayValue = x.Key,
                        Value = x.Value.Item2
                    }).ToList();
                    break;
                case SelectionFilterType.ByScopeBox:
                    result = this.getSettingsDataByFilterType(this.SettingsData_ScopeBoxs);
                    itemValues = this.ModelData.ScopeBoxMappings?.Select(x => new SearchCriteriaValue()
                    {
                        DisplayValue = x.Key,
                        Value = x.Value.Item2
                    }).ToList();
                    break;
                case SelectionFilterType.ByTrade:
                    result = this.getSettingsDataByFilterType(this.SettingsData_Trades);
                    itemValues = this.ModelData.TradeCategoryMappings?.Select(x => new SearchCriteriaValue()
                    {
                        DisplayValue = x.Key.GetDescription(),
                        Value = (int)x.Key
                    }).ToList();
                    break;
                case SelectionFilterType.ByITMDimensions:
                    result = this.getSettingsDataByFilterType(this.SettingsData_ITMDimensions);
                    itemValues = this.ModelData.ITMDimensionsNameIds?.Select(x => new SearchCriteriaValue()
                    {
                        DisplayValue = x,
                        Value = x
                    }).ToList();
                    break;
                default:
                    return result;
            }

            foreach (var itemValue in itemValues)
            {
                if (!result.Contains(itemValue))
                    result.Add(itemValue);
            }

            return result;
        }

        public List<SearchCriteriaValue> GetParameterValueOptions(ItemProperty_Settings paramProperty)
        {
            return this.getPropertySearchCriteriaValues(this.ModelData.ParamItemPropertyToElementIdsMappings, this.SettingsData_Parameters, paramProperty);
        }

        public List<SearchCriteriaValue> GetCustomDataValueOptions(ItemProperty_Settings customDataProperty)
        {
            return this.getPropertySearchCriteriaValues(this.ModelData.CustomDataMappings, this.SettingsData_CustomData, customDataProperty);
        }

        public List< SearchCriteriaValue> GetFabricationPartPropertiesValueOptions(ItemProperty_Settings fabProperty)
        {
            return this.getPropertySearchCriteriaValues(this.ModelData.FabPartPropertyMappings, this.SettingsData_FabProperties, fabProperty);
        }

        public List<SearchCriteriaValue> GetHangerDataValueOptions(ItemProperty_Settings hangerProperty)
        {
            return this.getPropertySearchCriteriaValues( this.ModelData.HangerDataMappings, this.SettingsData_HangerData, hangerProperty);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by the four property option methods. Saved values filtered to this property come
        /// first. Then each element mapped to the property contributes its value once per distinct
        /// display text, so two elements showing "100 mm" add a single entry.
        /// </summary>
        private List<SearchCriteriaValue> getPropertySearchCriteriaValues(Dictionary<ItemProperty_Settings, HashSet<ElementId>> propertyElementMapping , List<SearchCriteria> settingsData, ItemProperty_Settings itemPropSetting)
        {
            //Add combobox values logic settings...
            var result = this.getSettingsDataByFilterType(settingsData , itemPropSetting);

            //Add combobox values logic model...
            if (!propertyElementMapping.ContainsKey(itemPropSetting))
            {
                return result;
            }
            // Copies the id set to a list before the loop; order follows the hash set's
            // enumeration, so model values come in no defined order.
            var elementIds = propertyElementMapping[itemPropSetting].ToList();

            if (elementIds.Count == 0)
            {
                return result;
            }

            foreach (var elementId in elementIds)
            {
                ItemDataSet itemData = this.ModelData.ElementPool.GetElementDataSet(elementId);
                if (itemData == null)
                {
                    continue;
                }
                // Skips items that are not Revit elements, or whose element is no longer valid,
                // such as one deleted from its document.
                if ((itemData.Item as Element)?.IsValidObject != true)
                {
                    continue;
                }

                var property = itemData.GetProperty(itemPropSetting.Key);

                var value = property?.Value;
                var displayValue = property?.DisplayValue;

                // Unlike the saved values, model values are deduplicated by display text alone,
                // and a null value is never offered even when display text exists.
                if (value == null || result.Any(x => x.DisplayValue == displayValue))
                {
                    continue;
                }


                result.Add(new SearchCriteriaValue()
                {
                    DisplayValue = displayValue,
                    Value = value
                });
            }

            return result;
        }

        /// <summary>
        /// With a property given, keeps only the criteria whose ItemProperty equals it by ==;
        /// without one, it uses every criterion. Values are flattened and duplicates dropped by
        /// Equals, and the Clone results are added instead of the stored instances.
        /// </summary>
        private List<SearchCriteriaValue> getSettingsDataByFilterType(List<SearchCriteria> settingsData, ItemProperty_Settings filterItemProperty = null)
        {
            var result = new List<SearchCriteriaValue>();

            var criteriaList = filterItemProperty != null ? settingsData.Where(x => x.ItemProperty == filterItemProperty) : settingsData;

            if (criteriaList.Any())
            {
                foreach (var value in criteriaList.SelectMany(x => x.Values))
                {
                    if (!result.Any(x => x.Equals(value)))
                    {
                        result.Add(value.Clone());
                    }
                }
            }

            return result;
        }

        #endregion

    }
}
