using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using SelectAllLike.Model;
using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// Finds the searched elements that match saved searches. A criterion is tested on the
    /// values an element has for its filter type (its category name, level name, scope box
    /// names, trades, ITM dimension names, or the display value of the chosen property); an
    /// element without such a value never matches.
    /// </summary>
    internal class SAL_Searcher
    {
        /// <summary>
        /// Evaluations that must hold for every chosen value; the others need any one of them.
        /// </summary>
        private static readonly HashSet<EvaluationType> negativeEvaluations = new HashSet<EvaluationType>
        {
            EvaluationType.NotEqualTo,
            EvaluationType.DoesNotContain,
            EvaluationType.DoesNotBeginWith,
            EvaluationType.DoesNotEndWith
        };

        private ModelSearchData ModelData { get; }

        internal SAL_Searcher(ModelSearchData modelData)
        {
            ModelData = modelData;
        }

        /// <summary>
        /// The elements found by all the query's searches together: joined when UnionResults is
        /// set, otherwise only those every search finds. No searches find nothing.
        /// </summary>
        internal List<ElementId> GetSearchCriteriaElementIds(ISAL_SearcherQuery query)
        {
            HashSet<ElementId> result = null;
            foreach (var search in query?.Searches?.Where(s => s != null) ?? Enumerable.Empty<Search>())
            {
                var found = GetSearchCriteriaElementIds(search);
                if (result == null)
                    result = new HashSet<ElementId>(found);
                else if (query.UnionResults)
                    result.UnionWith(found);
                else
                    result.IntersectWith(found);
            }

            return result?.ToList() ?? new List<ElementId>();
        }

        /// <summary>
        /// The elements that meet all the search's criteria when MatchesAllCriteria is set,
        /// otherwise any of them, in the order they were given. A search without criteria finds
        /// nothing.
        /// </summary>
        internal List<ElementId> GetSearchCriteriaElementIds(Search search)
        {
            var criteria = search?.SearchCriteria?.Where(c => c != null).ToList() ?? new List<SearchCriteria>();
            if (criteria.Count == 0)
                return new List<ElementId>();

            foreach (var criterion in criteria)
            {
                if (resolvePropertyKey(criterion))
                    search.NoPropertyKeyUpdated = true;
            }

            return ModelData.Elements
                .Where(element => search.MatchesAllCriteria
                    ? criteria.All(c => matches(element, c))
                    : criteria.Any(c => matches(element, c)))
                .Select(element => element.Id)
                .ToList();
        }

        /// <summary>
        /// A criterion read from an older settings file names its property without a key; the
        /// key of the model's property with that name is filled in. True when a key was set.
        /// </summary>
        private bool resolvePropertyKey(SearchCriteria criterion)
        {
            if (criterion.ItemProperty?.Key != ItemProperty_Settings.NoKeyProperty)
                return false;

            var properties = getPropertyMap(criterion.FilterType);
            var keyed = properties?.Keys.FirstOrDefault(p => p.PropertyName == criterion.ItemProperty.PropertyName);
            if (keyed == null)
                return false;

            criterion.ItemProperty.Key = keyed.Key;
            return true;
        }

        private Dictionary<ItemProperty_Settings, HashSet<ElementId>> getPropertyMap(SelectionFilterType filterType)
        {
            switch (filterType)
            {
                case SelectionFilterType.ByParameter:
                    return ModelData.ParamItemPropertyToElementIdsMappings;
                case SelectionFilterType.ByCustomData:
                    return ModelData.CustomDataMappings;
                case SelectionFilterType.ByFabPartProperties:
                    return ModelData.FabPartPropertyMappings;
                case SelectionFilterType.ByHangerProperties:
                    return ModelData.HangerDataMappings;
                default:
                    return null;
            }
        }

        private bool matches(Element element, SearchCriteria criterion)
        {
            var elementValues = getElementValues(element, criterion).Where(v => v != null).ToList();
            if (elementValues.Count == 0)
                return false;

            var evaluation = criterion.EvaluationType;
            if (criterion.IsTextEntry)
                return elementValues.Any(v => evaluation.EvaluateAsMeasurement(v, criterion.TextEntryValue));

            var chosen = getChosenValues(criterion);
            if (negativeEvaluations.Contains(evaluation))
                return elementValues.All(v => chosen.All(c => evaluation.EvaluateAsMeasurement(v, c)));

            return elementValues.Any(v => chosen.Any(c => evaluation.EvaluateAsMeasurement(v, c)));
        }

        /// <summary>
        /// The display texts of the criterion's values; plain values (not picked from a list) are
        /// taken as their text.
        /// </summary>
        private static List<string> getChosenValues(SearchCriteria criterion)
        {
            return (criterion.BindableValues ?? new List<object>())
                .Where(v => v != null)
                .Select(v => v is SearchCriteriaValue value ? value.DisplayValue : v.ToString())
                .ToList();
        }

        private IEnumerable<string> getElementValues(Element element, SearchCriteria criterion)
        {
            var elementId = element.Id;
            switch (criterion.FilterType)
            {
                case SelectionFilterType.ByCategory:
                    return ModelData.CategoryNameIds.Where(x => x.Value.ElementIds.Contains(elementId)).Select(x => x.Key);
                case SelectionFilterType.ByLevel:
                    return ModelData.LevelMappings.Where(x => x.Value.ElementIds.Contains(elementId)).Select(x => x.Key);
                case SelectionFilterType.ByScopeBox:
                    return ModelData.ScopeBoxMappings.Where(x => x.Value.ElementIds.Contains(elementId)).Select(x => x.Key);
                case SelectionFilterType.ByTrade:
                    return ModelData.TradeCategoryMappings.Where(x => x.Value.Contains(elementId)).Select(x => x.Key.GetDescription());
                case SelectionFilterType.ByITMDimensions:
                    return ModelData.ITMDimensionMappings.Where(x => x.Value.Contains(elementId)).Select(x => x.Key);
                case SelectionFilterType.ByParameter:
                case SelectionFilterType.ByCustomData:
                case SelectionFilterType.ByFabPartProperties:
                case SelectionFilterType.ByHangerProperties:
                    var key = criterion.ItemProperty?.Key;
                    var map = getPropertyMap(criterion.FilterType);
                    if (key == null || !map.TryGetValue(criterion.ItemProperty, out var ids) || !ids.Contains(elementId))
                        return Enumerable.Empty<string>();

                    var property = ModelData.ElementPool.GetElementDataSet(element)?.GetProperty(key);
                    return property == null ? Enumerable.Empty<string>() : new[] { property.DisplayValue ?? property.Value?.ToString() };
                default:
                    return Enumerable.Empty<string>();
            }
        }
    }
}
