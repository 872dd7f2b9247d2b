/*
 * Works out the service or system abbreviation for an MEP element by trying a category-specific
 * chain of sources, moving to the next source whenever one yields blank text. Properties are read
 * through an ItemDataSet built over the element's document and its fabrication configuration.
 * Fabrication parts, straight duct, pipe and plumbing elements, cable trays and conduits, and all
 * remaining elements each follow their own chain. The returned text is never null and is trimmed.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Creation;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters
{
    internal class ServiceAbbreviationReceiver
    {
        /// <summary>
        /// Categories that take the MEP system type path; plumbing fixtures are grouped with duct
        /// and pipe curves here.
        /// </summary>
        private static readonly HashSet<BuiltInCategory> StraightCategoryNames = new HashSet<BuiltInCategory> { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PlumbingFixtures };
        /// <summary>
        /// Cable tray and conduit runs use the element name as their abbreviation.
        /// </summary>
        private static readonly HashSet<BuiltInCategory> ElectricalStraightCategoryNames = new HashSet<BuiltInCategory> { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_Conduit};

        internal static string GetServiceAbbreviation(Element element)
        {
            var document = element.Document;

            var result = string.Empty;

            var revitElementType = element.GetRevitElementType();

            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(element.Document);
            // Without a fabrication configuration in the document, no part custom data is gathered
            // and null is passed on.
            List<int> partCustomData = fabricationConfiguration is null ? null : FabricationParts.GetAllPartCustomData_Safe(fabricationConfiguration);

            // The data set is keyed by the element id's integer value as text.
            ItemDataSet itemDataSet = new ItemDataSet(
                propertyDirector: new PropertyDirector_Revit(element.Document, new ElementDataPool.Options(ElementDataPool.Include.All), fabricationConfiguration, partCustomData),
                element: element,
                key: element?.Id.GetValue_Integer().ToString());

            if (revitElementType == RevitElementType.FabricationPart)
            {
                result = itemDataSet.GetProperty(KeyDefs.Class.FabPart.ServiceAbbreviation)?.DisplayValue;
            }
            else if (StraightCategoryNames.Contains((BuiltInCategory)element.Category.BuiltInCategory))
            {
                result = itemDataSet.GetProperty(KeyDefs.Class.MEPSystemType.Abbreviation)?.DisplayValue;

                // When the system type property is blank, the element's own system type parameter
                // is resolved to an MEPSystemType, whose Abbreviation is used.
                if (string.IsNullOrWhiteSpace(result))
                {
                    var mechanicalParameter = element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
                    // A duct system parameter that is missing or has no value falls through to the
                    // piping system parameter, so pipes reach their system type here.
                    if (mechanicalParameter == null || !mechanicalParameter.HasValue)
                        mechanicalParameter = element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);

                    if (mechanicalParameter != null && mechanicalParameter.HasValue)
                    {
                        var id = mechanicalParameter.AsElementId();
                        if (id != ElementId.InvalidElementId)
                        {
                            var pipeSystemType = document.GetElement(id) as MEPSystemType;
                            if (pipeSystemType != null)
                            {
                                result = pipeSystemType.Abbreviation;
                            }
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = itemDataSet.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, true)?.DisplayValue;
                }
            }
            else if (ElectricalStraightCategoryNames.Contains((BuiltInCategory)element.Category.BuiltInCategory))
            {
                result = itemDataSet.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
            }
            else
            {
                // Fittings and other elements try the connected MEP system type abbreviation, then
                // the built-in system abbreviation, then the connected type name.
                result = itemDataSet.GetProperty(KeyDefs.CalculatedValue.ConnectedMepSystemTypeAbbreviation)?.DisplayValue;

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = itemDataSet.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, true)?.DisplayValue;
                }

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = itemDataSet.GetProperty(KeyDefs.CalculatedValue.ConnectedTypeName)?.DisplayValue;
                }

                // Only cable tray and conduit fittings fall back to the element name, matching the
                // straight electrical categories.
                if (string.IsNullOrWhiteSpace(result) && ((BuiltInCategory)element.Category.BuiltInCategory == BuiltInCategory.OST_CableTrayFitting || (BuiltInCategory)element.Category.BuiltInCategory == BuiltInCategory.OST_ConduitFitting))
                {
                    result = itemDataSet.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
                }
            }

            // Null or whitespace collapses to an empty string, so Trim never runs on null.
            if (string.IsNullOrWhiteSpace(result))
                result = string.Empty;

            return result.Trim();
        }
    }
}
