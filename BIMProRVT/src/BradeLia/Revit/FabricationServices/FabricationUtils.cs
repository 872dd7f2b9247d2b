/*
 * Summarizes fabrication and parameter data from a Revit document into plain model objects for
 * rule setup. GetFabricationServicesAndMaterials collects every FabricationPart once, buckets the
 * parts by service id, and then reports, for each requested category, the services that have parts
 * there along with their materials. GetParametersAndPossibleValues reads the parameter definitions
 * from the first element of each category. It wraps each parameter's distinct values in a Lazy, so
 * the element scan runs only when a value list is first read. A single ParameterValuesCache is
 * shared across all categories of one call, so each parameter id and raw value pair is formatted
 * only once.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.FabricationServices
{
    internal static class FabricationUtils
    {
        /// <summary>
        /// Matched case-sensitively against each parameter's definition name in
        /// GetParametersAndPossibleValues; parameters with these names are left out of the listing.
        /// </summary>
        private static readonly IEnumerable<string> PARAMETERS_TO_EXCLUDE =
    new List<string> {
                        "Category",
                        PropertyData.PropDefs.BIMPro.directShapeProperties.PropertyName,
                        PropertyData.PropDefs.BIMPro.alignedToDsProperties.PropertyName
    };

        /// <summary>
        /// Each requested category yields one result entry, in input order, even when no service
        /// has parts in it; in that case its service list is empty.
        /// </summary>
        internal static IEnumerable<FabCategoryServicePartMaterials> GetFabricationServicesAndMaterials(Document document,                               IEnumerable<BuiltInCategory> supportedFabCategories)
        {
            FabricationServicesManager fabManager = new FabricationServicesManager(document);
            List<FabCategoryServicePartMaterials> result = new List<FabCategoryServicePartMaterials>();
            // Get all part in model, once, and group by service
            Dictionary<FabricationService, List<FabricationPart>> servicesAndParts =
                new Dictionary<FabricationService, List<FabricationPart>>();
            // A single collector pass loads every part, so the per-service grouping below filters
            // this list in memory instead of querying the document once per service.
            List<FabricationPart> parts =
                new FilteredElementCollector(document)
                    .WhereElementIsNotElementType()
                    .OfClass(typeof(FabricationPart))
                    .OfType<FabricationPart>()
                    .ToList();

            foreach (FabricationService service in fabManager.GetServices())
            {
                // Parts are matched by ServiceId; a part whose id matches no returned service
                // appears in no bucket and is never reported.
                servicesAndParts.Add(service, parts.Where(fp => fp.ServiceId == service.ServiceId).ToList());
            }
            foreach (BuiltInCategory categoryBIC in supportedFabCategories)
            {
                Category cat = document.Settings.Categories.get_Item(categoryBIC);
                List<FabServicePartMaterials> services = new List<FabServicePartMaterials>();
                foreach (var kvp in servicesAndParts)
                {
                    FabricationService fabricationService = kvp.Key;

                    // Get all parts of the current service in the current category
                    var catServiceParts = servicesAndParts[fabricationService].Where(p => p.Category.Id.Equals(cat.Id));

                    if (catServiceParts.Any())
                    {
                        // This builds one PartMaterial per part, not per distinct material, so
                        // three parts sharing a material give three entries.
                        IEnumerable<PartMaterial> materials = catServiceParts
                                .Select(p => new PartMaterial(p.Material, fabManager.GetPartMaterial(p.Material)))
                                .ToList();

                        services.Add(new FabServicePartMaterials(new FabService(fabricationService.ServiceId,
                                                                        fabricationService.Name,
                                                                        fabricationService.Abbreviation),
                                                          materials));
                    }
                }

                result.Add(new FabCategoryServicePartMaterials((new FabCategory(cat.Id.GetValue_Integer(),
                                              cat.Name)), services));
            }

            return result;
        }

        internal static IEnumerable<FabConditionCategories> GetCategoriesGroupedByCondition(Document document,
                              IEnumerable<BuiltInCategory> supportedFabCategories,
                              IEnumerable<BuiltInCategory> supportedSysCategories)
        {
            // The result always holds exactly two entries: fabrication categories under the
            // Services condition and system categories under the Parameters condition.
            List<FabConditionCategories> conditionCategories =
                new List<FabConditionCategories> {
                    new FabConditionCategories(Rules.ConditionsTypes.Services,GetCategories(document, supportedFabCategories)),
                    new FabConditionCategories(Rules.ConditionsTypes.Parameters,GetCategories(document, supportedSysCategories)),
                };
            return conditionCategories;
        }

        internal static IEnumerable<FabCategory> GetCategories(Document document,
                                                                 IEnumerable<BuiltInCategory> categories)

        {
            // Input order and duplicates are preserved, one FabCategory per BuiltInCategory.
            return categories
                .Select(c => document.Settings.Categories.get_Item(c))
                .Select(c => new FabCategory(c.Id.GetValue_Integer(), c.Name))
                .ToList();
        }

        internal static List<FabCategoryParametersValues> GetParametersAndPossibleValues(Document document, IEnumerable<BuiltInCategory> categories)
        {
            // Sharing one cache across all categories means a parameter id seen in several
            // categories reuses the display strings already computed for it.
            ParameterValuesCache cache = new ParameterValuesCache();
            var paramsAndValues = new List<FabCategoryParametersValues>();
            foreach (var cat in categories)
            {
                paramsAndValues.Add(GetParametersAndPossibleValues(document, cat, cache));
            }
            return paramsAndValues;
        }

        #region private

        /// <summary>
        /// Only the first element's parameters define the listed set. Elements that lack one of
        /// them are dropped later by the null filter in GetParameterValues. An empty category gives
        /// an empty parameter list.
        /// </summary>
        private static FabCategoryParametersValues GetParametersAndPossibleValues(Document document, BuiltInCategory cat, ParameterValuesCache parameterValuesCache)
        {
            Category fabCat = document.Settings.Categories.get_Item(cat);
            List<FabParameterValues> parameters = new List<FabParameterValues>();
            List<Element> elements = new FilteredElementCollector(document).OfCategory(cat).WhereElementIsNotElementType().ToElements().ToList();
            if (elements.Any())
            {
                foreach (FabParameter parameterModel in elements.First().Parameters
                                                                            .OfType<Parameter>()
                                                                            .Select(ParameterToModel)
                                                                            .Where(x=> !PARAMETERS_TO_EXCLUDE.Contains(x.Name)).ToList())
                {
                    // Each foreach iteration captures its own parameterModel, so each Lazy scans
                    // the elements for its own parameter only when Value is first read.
                    Lazy<IEnumerable<FabParameterValue>> parameterValues = new Lazy<IEnumerable<FabParameterValue>>(() => GetParameterValues(parameterModel, elements, parameterValuesCache));
                    parameters.Add(new FabParameterValues(parameterModel, parameterValues));
                }
            }
            return new FabCategoryParametersValues(new FabCategory(fabCat.Id.GetValue_Integer(),
                                                                   fabCat.Name),
                                                   parameters);
        }

        /// <summary>
        /// The first occurrence of each display string wins. For example, if raw values 3.0 and
        /// 3.0001 both format to the same text, only 3.0 is kept. Null values are skipped, and
        /// ElementId values are stored as integers.
        /// </summary>
        private static List<FabParameterValue> GetParameterValues(FabParameter parameter, List<Element> elements, ParameterValuesCache parameterValuesCache)
        {
            List<FabParameterValue> parameterValues = new List<FabParameterValue>();
            var parameters = elements.Select(x => GetParameterObject(parameter, x)).WhereNotNull();
            foreach (var p in parameters)
            {
                object value = p.GetParameterValue();
                if (value != null)
                {
                    if (value is ElementId id)
                    {
                        value = id.GetValue_Integer();
                    }
                    // The display string is cached under the parameter id and the raw value. The
                    // first parameter instance seen for that pair supplies the text for all later
                    // ones.
                    FabParameterValue pv = new FabParameterValue(value, parameterValuesCache.GetStringValue(p, value));
                    if (!parameterValues.Contains(pv))
                    {
                        if (!parameterValues.Select(v => v.DisplayValue).Contains(pv.DisplayValue))
                        {
                            parameterValues.Add(pv);
                        }
                    }
                }
            }
            return parameterValues;
        }

        /// <summary>
        /// Lookup tries these in order: a defined BuiltInParameter value, then the shared GUID,
        /// then a matching id among the element's parameters, and finally a lookup by name. A null
        /// model yields null.
        /// </summary>
        private static Parameter GetParameterObject(FabParameter parameterModel, Element element)
        {
            if (parameterModel == null) return null;
            if (TryParseToBuiltInParameter(parameterModel, out BuiltInParameter builtInParameter))
            {
                return element.get_Parameter(builtInParameter);
            }
            else if (!string.IsNullOrEmpty(parameterModel.Guid))
            {
                return element.get_Parameter(new System.Guid(parameterModel.Guid));
            }
            else
            {
                return element.Parameters.OfType<Parameter>().
                    FirstOrDefault(p => p.Id.GetValue_Integer() == parameterModel.Id)
                    ??
                    element.LookupParameter(parameterModel.Name);
            }
        }

        private static FabParameter ParameterToModel(Parameter param)
        {
            // A GUID is recorded only for shared parameters, which steers GetParameterObject to a
            // GUID lookup for them.
            return new FabParameter(id: param.Id.GetValue_Integer(),
                                    name: param.Definition.Name,
                                    guid: param.IsShared ? param.GUID.ToString() : null
                                    );
        }

        private static bool TryParseToBuiltInParameter(FabParameter parameterModel, out BuiltInParameter builtInParameter)
        {
            // The out value must be assigned on every path, so this placeholder is set before the
            // check and is returned with false.
            builtInParameter = unchecked((BuiltInParameter)(-1));
            long id = parameterModel.Id;
            // The range check runs before the cast to int so a long id outside the int range is
            // not truncated into an unrelated enum value. For example, an id of 123456 that is not
            // defined in the enum returns false.
            if (id >= int.MinValue && id <= int.MaxValue && Enum.IsDefined(typeof(BuiltInParameter), (int)id))
            {
                builtInParameter = (BuiltInParameter)id;
                return true;
            }
            return false;
        }
        #endregion

        #region private classes

        private class StringValueCache : Dictionary<object, string>
        {

        }

        private class ParameterValuesCache : Dictionary<int, StringValueCache>
        {
            internal string GetStringValue(Parameter parameter, object value)
            {
                // A null value maps to an empty string without touching the cache.
                if (value == null) return string.Empty;
                int paramId = parameter.Id.GetValue_Integer();
                if (!this.ContainsKey(paramId))
                {
                    this.Add(paramId, new StringValueCache());
                }
                var stringCache = this[paramId];
                if (!stringCache.ContainsKey(value))
                {
                    // AsValueString formats the parameter's own current value; it is stored under
                    // the raw value so that later elements with the same value reuse it.
                    stringCache.Add(value, parameter.AsValueString());
                }
                return stringCache[value];
            }
        }
        #endregion
    }
}
