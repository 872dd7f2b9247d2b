using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System.Linq;

namespace DirectShapeParameters
{
    /// <summary>
    /// Works out the service abbreviation text for an MEP element; the result is never null, and an
    /// empty string means nothing was found.
    /// </summary>
    internal class ServiceAbbreviationReceiver
    {
        private static readonly HashSet<BuiltInCategory> StraightCategoryNames = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PlumbingFixtures
        };

        private static readonly HashSet<BuiltInCategory> ElectricalStraightCategoryNames = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_CableTray
        };

        /// <summary>
        /// Returns the Revit service abbreviation (abbr. 'serv') for the element being shared. "serv" handled differently depending on element type:
        /// 1) Mechanical element: Returns individual BIMPro Part > Fab Part Abbreviation > Service Abbreviation
        /// 2) Mechanical element: Returns Mechanical Standard > Mechanical Pipe Straight Length > SYSTEM Category > System Classification Abbreviation
        /// Mechanical elements with missing abbr. 'serv': Errors occur in FabProXL since parametric check ShapesInteraction is unable to read a Null string of
        /// property abbr. 'serv'.
        /// </summary>
        /// <param name="element"> Shared Element </param>
        /// <returns> string serviceAbbreviation </returns>
        internal static string GetServiceAbbreviation(Element element)
        {
            var document = element.Document;
            var serviceAbbreviation = string.Empty;

            RevitElementType revitElementType = ElementIdentification.GetRevitElementType(element);
            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(element.Document);
            // Part custom data is only gathered when the document has a fabrication configuration;
            // otherwise null is passed on.
            List<int> partIds = fabricationConfiguration != null ? FabricationParts.GetAllPartCustomData_Safe(fabricationConfiguration) : null;

            var mepItemDataSet = new ItemDataSet(new ObroLix.HELPERS.Creation.PropertyDirector_Revit(element.Document,
                new ObroLix.HELPERS.Creation.ElementDataPool.Options(ObroLix.HELPERS.Creation.ElementDataPool.Include.All), fabricationConfiguration, partIds),
                element, element != null ? element.Id.GetValue_Integer().ToString() : null);

            if (revitElementType == RevitElementType.FabricationPart)
            {
                serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.Class.FabPart.ServiceAbbreviation)?.DisplayValue;
            }
            else if (StraightCategoryNames.Contains(element.Category.BuiltInCategory))
            {
                serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.Class.MEPSystemType.Abbreviation)?.DisplayValue;
                
                // if the service abbreviation is empty, lets try to retrieve it from the element itself. If still nothing is found then no service abbreviation is assigned; if wrong renaming structure is used in ExcelClasses then will likely find the service abbreviation in 'Abbreviation' rather than 'Abbreviation_Extracted'
                if (string.IsNullOrWhiteSpace(serviceAbbreviation))
                {
                    var systemType = element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                        
                    // The piping system parameter is tried first and the duct system parameter is
                    // used only when it is missing or has no value.
                    if (systemType is null || !systemType.HasValue)
                    {
                        systemType = element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
                    }

                    if (systemType != null && systemType.HasValue)
                    {
                        var systemTypeId = systemType.AsElementId();
                            
                        // An invalid id means no system is assigned, so the abbreviation stays
                        // empty and the later fallback is tried.
                        if (systemTypeId != ElementId.InvalidElementId)
                        {
                            var mepSystemType = element.Document.GetElement(systemTypeId) as MEPSystemType;

                            if (mepSystemType is not null)
                            {
                                serviceAbbreviation = mepSystemType.Abbreviation;
                            }
                        }
                    }
                }
                    
                if (string.IsNullOrWhiteSpace(serviceAbbreviation))
                {
                    serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, fallBackToBuiltInRevit: true)?.DisplayValue;
                }
            }
            else if (ElectricalStraightCategoryNames.Contains(element.Category.BuiltInCategory))
            {
                // Conduit and cable tray have no system type, so the element name is used as their
                // service.
                serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
            }
            else
            {
                // try pulling it from the connected element
                serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.CalculatedValue.ConnectedMepSystemTypeAbbreviation)?.DisplayValue;
                
                // if null then lets pull it from the connector above
                if (string.IsNullOrWhiteSpace(serviceAbbreviation))
                {
                    serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, fallBackToBuiltInRevit: true)?.DisplayValue;
                }

                // if still null then lets grab the connected element type name
                if (string.IsNullOrWhiteSpace(serviceAbbreviation))
                {
                    serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.CalculatedValue.ConnectedTypeName)?.DisplayValue;
                }
                
                // if still null and we are in special electrical...then we have to fallback to element name to get proper service abbreviation
                if (string.IsNullOrWhiteSpace(serviceAbbreviation) && 
                    (element.Category.BuiltInCategory == BuiltInCategory.OST_CableTrayFitting ||
                     element.Category.BuiltInCategory == BuiltInCategory.OST_ConduitFitting))
                {
                    serviceAbbreviation = mepItemDataSet.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
                }
            }

            // Whitespace-only or null results are turned into an empty string so that Trim never
            // runs on null.
            if (string.IsNullOrWhiteSpace(serviceAbbreviation))
            {
                serviceAbbreviation = string.Empty;
            }

            return serviceAbbreviation.Trim();
        }
    }
}
