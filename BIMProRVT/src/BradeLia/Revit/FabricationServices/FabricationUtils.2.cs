/*
 * Builds lookup data from a Revit document for category, service, material and parameter choices.
 * Fabrication parts are collected once and grouped by service, then filtered per requested
 * category to pair each service with its parts' materials. Parameter data is gathered per category
 * from every element, grouped by parameter, and its distinct values are computed lazily on first
 * access. A single ParameterValuesCache is shared across all categories of one call, so display
 * strings already computed for a parameter id and value are reused.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using Rules = ObroLix.API.Rules;
using ObroLix.HELPERS.Creation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace BradeLia.Revit.FabricationServices
{
    internal static class FabricationUtils
    {

        internal static IEnumerable<FabCategoryServicePartMaterials> GetFabricationServicesAndMaterials(Document document, IEnumerable<BuiltInCategory> supportedFabCategories)
        {
            // build out a list of a dictionary where each fabrication service is keyed against all fabrication parts for that service and their associated part material
            var fabManager = new FabricationServicesManager(document);
            // One entry is added per requested category, even when no service has parts in it, in
            // which case its service list is empty.
            var tmpServicePartMaterials = new List<FabCategoryServicePartMaterials>();
            var servicesAndLinkedFabParts = new Dictionary<FabricationService, List<FabricationPart>>();
            // Collected once up front so that the per-service and per-category filters below scan
            // an in-memory list instead of querying the document again.
            var allFabParts = new FilteredElementCollector(document)
                                        .WhereElementIsNotElementType()
                                        .OfClass(typeof(FabricationPart))
                                        .OfType<FabricationPart>()
                                        .ToList();
            foreach (var fabricationService in fabManager.GetServices())
            {
                // Each service maps to the parts whose ServiceId matches; a service with no parts
                // still gets an entry with an empty list.
                servicesAndLinkedFabParts.Add(fabricationService, allFabParts.Where(fp => fp.ServiceId == fabricationService.ServiceId).ToList());
            }

            // for each category, we need to be able to identify part materials associated with services and their fabrication parts
            // build out the data
            foreach (var cat in supportedFabCategories)
            {
                var rvtCategory = document.Settings.Categories[cat];
                var servicePartMaterialsByCategory = new List<FabServicePartMaterials>();
                foreach (var service in servicesAndLinkedFabParts.Keys)
                {
                    var fabPartsForService = servicesAndLinkedFabParts[service]
                                        .Where(p => p.Category.Id.Equals(rvtCategory.Id));
                    // Services with no parts in this category are left out of the category's list
                    // rather than added with an empty material list.
                    if (fabPartsForService.Any())
                    {
                        // One PartMaterial is created per part, pairing the part's material value
                        // with what the manager returns for it; materials are not merged across
                        // parts.
                        var partMaterialsForService = fabPartsForService
                                                .Select(p => new PartMaterial(p.Material, fabManager.GetPartMaterial(p.Material)))
                                                .ToList();
                        servicePartMaterialsByCategory.Add(new FabServicePartMaterials(new FabService(service.ServiceId, service.Name, service.Abbreviation), partMaterialsForService));
                    }
                }
                tmpServicePartMaterials.Add(new FabCategoryServicePartMaterials(new FabCategory(rvtCategory.Id.GetValue_Integer(), rvtCategory.Name), servicePartMaterialsByCategory));
            }

            return tmpServicePartMaterials;
        }

        /// <summary>
        /// Returns exactly two groups: fabrication categories under the Services condition and
        /// system categories under the Parameters condition.
        /// </summary>
        internal static IEnumerable<FabConditionCategories> GetCategoriesGroupedByCondition(Document document,
                                                                                            IEnumerable<BuiltInCategory> supportedFabCategories, IEnumerable<BuiltInCategory> supportedSysCategories)
        {
            return new List<FabConditionCategories>()
            {
                new FabConditionCategories(Rules.ConditionsTypes.Services, GetCategories(document, supportedFabCategories)),
                new FabConditionCategories(Rules.ConditionsTypes.Parameters, GetCategories(document, supportedSysCategories))
            };
        }

        internal static IEnumerable<FabCategory> GetCategories(Document document, IEnumerable<BuiltInCategory> categories) => categories
            .Select(c => document.Settings.Categories[c])
            .Select(c => new FabCategory(c.Id.GetValue_Integer(), c.Name))
            .ToList();

        /// <summary>
        /// Parameter definition names in this list are skipped by ProcessParameter, so they never
        /// appear as selectable parameters.
        /// </summary>
        private static readonly IEnumerable<string> PARAMETERS_TO_EXCLUDE = new List<string>()
        {
            "Category",
            directShapeProperties.PropertyName,
            alignedToDsProperties.PropertyName
        };

        internal static List<FabCategoryParametersValues> GetParametersAndPossibleValues(Document document, IEnumerable<BuiltInCategory> categories)
        {
            // Created once per call and passed to every category, so the lazily computed value
            // lists of all categories share it.
            var parameterValuesCache = new ParameterValuesCache();

            var fabCategoryParameters = new List<FabCategoryParametersValues>();
            foreach (var cat in categories)
            {
                fabCategoryParameters.Add(GetParametersAndPossibleValues(document, cat, parameterValuesCache));
            }

            return fabCategoryParameters;
        }

        private static FabCategoryParametersValues GetParametersAndPossibleValues(Document document, BuiltInCategory cat, ParameterValuesCache parameterValuesCache)
        {
            var rvtCategory = document.Settings.Categories[cat];
            // The collector filters only by category, so element types of the category are scanned
            // along with instances.
            var elementsOfCat = new FilteredElementCollector(document)
                .OfCategory(cat)
                .ToElements()
                .ToList();

            var parameters = new Dictionary<FabParameter, List<Parameter>>();
            foreach (var element in elementsOfCat)
            {
                foreach (Parameter param in element.Parameters)
                {
                    // Parameters that are null or have no value are skipped, so a parameter that
                    // is empty on every element gets no entry for the category.
                    if (param?.HasValue != true) continue;
                    
                    ProcessParameter(param, parameters);
                }
            }

            List<FabParameterValues> fabParameterValues = new List<FabParameterValues>();
            foreach (var fabParameter in parameters.Keys)
            {
                // The value list is wrapped in Lazy, so reading values and formatting them happens
                // only when a caller first asks for this parameter's values.
                fabParameterValues.Add(new FabParameterValues(fabParameter,
                    new Lazy<IEnumerable<FabParameterValue>>(() => GetParameterValues(parameters[fabParameter], parameterValuesCache))));
            }


            return new FabCategoryParametersValues(new FabCategory(rvtCategory.Id.GetValue_Integer(), rvtCategory.Name),
                                                   fabParameterValues);
        }

        private static List<FabParameterValue> GetParameterValues(List<Parameter> parameters, ParameterValuesCache parameterValuesCache)
        {
            var parameterValues = new List<FabParameterValue>();
            foreach (var param in parameters)
            {
                var rvtValue = param.GetParameterValue();
                // ElementId values are reduced to their integer so they compare and act as cache
                // keys by number rather than by object.
                if (rvtValue is ElementId eid)
                    rvtValue = eid.GetValue_Integer();

                var value = new FabParameterValue(rvtValue, parameterValuesCache.GetStringValue(param, rvtValue));
                // A value is dropped if it is null, already present, or shares its display string
                // with an earlier value; for example, two lengths that both format to the same
                // text keep only the first one seen.
                if (value.Value != null && !parameterValues.Contains(value))
                {
                    if (!parameterValues.Select(pv => pv.DisplayValue).Contains(value.DisplayValue))
                    {
                        parameterValues.Add(value);
                    }
                }
            }

            return parameterValues;
        }

        private static void ProcessParameter(Parameter parameter, Dictionary<FabParameter, List<Parameter>> parametersValues)
        {
            // Parameters are grouped under a key built from the parameter id and its definition
            // name, and every matching Parameter object from every element is appended to that
            // key's list.
            var fabParam = new FabParameter(parameter.Id.GetValue_Integer(), parameter.Definition.Name);
            if (PARAMETERS_TO_EXCLUDE.Contains(fabParam.Name))
                return;

            if (!parametersValues.ContainsKey(fabParam))
            {
                parametersValues.Add(fabParam, new List<Parameter>());
            }
            
            parametersValues[fabParam].Add(parameter);
        }

        private class StringValueCache : Dictionary<object, string>
        { }
        
        /// <summary>
        /// Two-level cache: the outer key is the parameter id as an integer, and the inner
        /// dictionary maps a raw value to its display string.
        /// </summary>
        private class ParameterValuesCache : Dictionary<int, StringValueCache>
        {
            internal string GetStringValue(Parameter parameter, object value)
            {
                // A null value yields an empty string, and nothing is cached for it.
                if (value == null)
                    return string.Empty;

                var id = parameter.Id.GetValue_Integer();
                if (!ContainsKey(id))
                    Add(id, new StringValueCache());

                var stringValues = this[id];
                // The display string comes from whichever parameter first supplies this id and
                // value; later parameters with the same id and value reuse it without calling
                // AsValueString.
                if (!stringValues.ContainsKey(value))
                    stringValues.Add(value, parameter.AsValueString());

                return stringValues[value];
            }
        }
    }
}
