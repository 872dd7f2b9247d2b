/*
 * Pulls fabrication and takeoff data out of Revit elements: which straights a hanger supports,
 * geometry points, insulation, weight, service name, material, description, pipe and duct end
 * preps, length and size strings. Most methods take optional pre-resolved values
 * (RevitElementType, FormType, MepType, category name, connector data) and resolve only those left
 * at None or null, so callers that already classified an element can pass them in. Pipe end preps
 * come from fabrication connector names, then from a connector walk of up to two hops that parses
 * end preps from neighbouring family names, then from the Revit end-prep parameter, then from a
 * form-type default. Sizes are built from connector data in the order GetConnectorDatas gives it,
 * with the dash and x delimiters swapped for ducts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using Elements;

using ObroLix.Hangers;

using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;

using ZalraVel.Data;

using static ObroLix.HELPERS.Creation.ParameterPropertyExtensions;
using static BradeLia.Data.KeyDefs.BIMPro;
using static BradeLia.Data.KeyDefs.BuiltInRevit;
using static BradeLia.Revit.ElementDistillation.ElementIdentification;
using static BradeLia.Revit.Extensions.ElementIdExtensions;
using static BradeLia.Revit.Utilities.ElementIdUtils;

namespace ObroLix.HELPERS.Extensions
{
    using ObroLix.HELPERS.Creation;

    using BradeLia.Revit.ElementDistillation;

    using MelleVik.MepSystems;

    using Revit_Core.Data;


    using Connectors = BradeLia.Revit.ElementDistillation.Connectors;

    internal static class ElementExtensions
    {
        /// <summary>
        /// True only for generic-model family instances whose family name is in the inserted
        /// dimension helper set or equals the spool id family name; every other element, including
        /// generic models that are not family instances, gives false.
        /// </summary>
        internal static bool IsInsertedBIMProFamily(this Element element)
        {
            // The pattern match runs first, so familyInstance is assigned before the Symbol reads
            // below, and non-family-instances stop before the category check.
            if (!(element is FamilyInstance familyInstance)
                || !element.CategoryEquals(BuiltInCategory.OST_GenericModel))
                return false;

            return (BIMProFamilyName.InsertedDimensionHelperFamilies.Contains(familyInstance.Symbol.FamilyName)
                    || familyInstance.Symbol.FamilyName == "RalriNo_SpoolId");
        }

        /// <summary>
        /// Assemblies always count as valid. Any other element is valid only when its category
        /// matches none of the entries in InvalidCatsForCalcs, so an empty invalid list makes every
        /// element valid.
        /// </summary>
        internal static bool IsValidForCalcs(this Element element) =>
            element is AssemblyInstance
            || CategoryHelpers.InvalidCatsForCalcs.All(x => !element.CategoryEquals(x));

        /// <summary>
        /// Finds the straights a hanger supports by collecting the elements that intersect it and
        /// handing them to the overload below. Non-hangers get an empty list. A fabrication hanger
        /// with a valid host returns that host alone.
        /// </summary>
        internal static List<Element> GetSupportedStraights(this Element hanger)
        {
            if (!hanger.IsHanger())
                return new List<Element>();

            var intersectingElements = new List<Element>();

            if (hanger is FabricationPart fp)
            {
                var hostedInfo = fp.GetHostedInfo();

                // Returning here means the intersection search never runs for a hosted fabrication
                // hanger.
                if (hostedInfo != null && hostedInfo.HostId != ElementId.InvalidElementId)
                    return new List<Element> { hanger.Document.GetElement(hostedInfo.HostId) };
            }

            intersectingElements = BradeLia.Revit.Utilities.ElementUtils.GetIntersectingElements(hanger);
            return hanger.GetSupportedStraights(intersectingElements);
        }

        /// <summary>
        /// Picks, from a given set of candidates, the straights a hanger supports. Null or empty
        /// candidates and non-hangers give an empty list. Fabrication hangers resolve through their
        /// host first and then through the bearer-straight helper. Family-instance hangers use the
        /// attachment helper on straights only. Any other hanger type returns empty.
        /// </summary>
        internal static List<Element> GetSupportedStraights(this Element hanger, IEnumerable<Element> elements)
        {
            // elements?.Any() != true covers both null and empty input in one test.
            if (elements?.Any() != true || !hanger.IsHanger())
                return new List<Element>();

            if (hanger is FabricationPart fp)
            {
                var document = hanger.Document;
                var hostedInfo = fp.GetHostedInfo();

                // A hosted fabrication hanger returns its host even when the host is not among the
                // candidates, and with no check that the host is a straight.
                if (hostedInfo != null && hostedInfo.HostId != ElementId.InvalidElementId)
                    return new List<Element> { document.GetElement(hostedInfo.HostId) };

                return HangerHelpers.GetBearerHangerStraights(fp, elements);
            }

            if (hanger is FamilyInstance fi)
            {
                // Non-straight candidates are filtered out before the attachment search.
                return HangerAttachment.GetSupportedElements(fi, elements.Where(y => y.IsStraight()), 0);
            }

            return new List<Element>();
        }

        /// <summary>
        /// Collects the vertices of the element's distilled geometry as one flat list: point
        /// coordinates, mesh vertices, and the vertices of each solid face's triangulation, merged
        /// with Union. Any exception, including native SEH faults from geometry calls, is logged,
        /// and the method then returns an empty list, because ret is assigned only after the whole
        /// query completes.
        /// </summary>
        internal static List<XYZ> GetGeometryExtents(this BIMProElement_Revit p)
        {
            var ret = new List<XYZ>();

            try
            {
                // Both visible and invisible geometry count; any other visibility value is
                // excluded.
                var validVisibilities = new HashSet<Visibility>
                {
                    Visibility.Visible,
                    Visibility.Invisible,
                };

                // Point geometry is dropped for fabrication parts, so their extents come only from
                // mesh and solid vertices.
                var validGeo = p.Geometry.Where(q => validVisibilities.Contains(q.Visibility) && (!(p.Element is FabricationPart) || !(q is Point))).ToList();
                // The LINQ chain is deferred, and ToList forces it to run inside the try, so
                // failures during triangulation are caught here and not later by a caller.
                ret = validGeo.OfType<Point>().Select(q => q.Coord)
                             .Union(validGeo.OfType<Mesh>().SelectMany(q => q.Vertices))
                             .Union(validGeo.OfType<Solid>().SelectMany(q => q.Faces.Cast<Face>().SelectMany(x => x.Triangulate()?.Vertices)))
                             .ToList();
            }
            catch (SEHException e)
            {
                // SEH faults are caught ahead of the general handler, so they are logged with
                // their own message.
                Log.Instance.Error(e, "GetGeometryExtents SEHException");
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }

            return ret;
        }

        internal static List<System.Numerics.Vector3> GetGeometryExtents_Vector3(this BIMProElement_Revit p) =>
            p.GetGeometryExtents().Select(q => q.AsVector3(9)).ToList();

        /// <summary>
        /// Deferred: each element's geometry is read when the result is enumerated, and read again
        /// on each new enumeration.
        /// </summary>
        internal static IEnumerable<XYZ> GetGeometryExtents(this IEnumerable<BIMProElement_Revit> elements) =>
            elements.SelectMany(x => x.GetGeometryExtents());

        internal static IEnumerable<System.Numerics.Vector3> GetGeometryExtents_Vector3(
            this IEnumerable<BIMProElement_Revit> elements) => elements.SelectMany(x => x.GetGeometryExtents_Vector3());

        internal static BradeLia.Data.ItemDataSet ToItemDataSet(this Element element, ElementDataPool elementPool) =>
            elementPool.GetElementDataSet(element);

        /// <summary>
        /// Compares the child's owner-id parameter, read as a string, with the owner's integer id
        /// written as decimal text. Example: owner id 123456 matches only the exact string
        /// "123456"; padding or leading zeros fail. If no parameter value is found, parentId is
        /// null and the result is false.
        /// </summary>
        internal static bool HasOwnerIdOf(this Element child, Element owner)
        {
            var parentId = BradeLia.Revit.ElementDistillation.ParameterExtensions
                                .GetPotentiallyDepricatedFamilyParameter(FpOwnerId, child as FamilyInstance)
                                ?.AsStringSafe();

            return parentId == owner.Id.GetValue_Integer().ToString();
        }

        /// <summary>
        /// Matches on the instance's Name, which for a family instance is its type name, not its
        /// family name. Elements that are not family instances give null and so false.
        /// </summary>
        internal static bool IsBIMProAttachmentFamily(this Element element) => (element as FamilyInstance)?.Name
            == "RalriNo_Attachment";

        internal static bool IsBIMProPointFamily(this Element element) => (element as FamilyInstance)?.Name
            == "RalriNo_FieldPoint";

        /// <summary>
        /// Returns the four end preps of a fabrication part, taken from its end-prep parameters
        /// with connector names as the fallback. Any other element gives an empty list.
        /// </summary>
        internal static List<string> GetDuctEndPreps(
            this Element element,
            FormType formType = FormType.None,
            MepType mepType = MepType.None,
            RevitElementType revitElementType = RevitElementType.None,
            string categoryName = null,
            List<ConnectorData> connectorDatas = null)
        {
            // Each value is resolved only when the caller left the default, so supplied values are
            // used as given. The order matters: form type depends on element type, and MEP type
            // depends on form type.
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);
            mepType = mepType != MepType.None ? mepType : element.GetElementMepType(formType, categoryName);

            var endPreps = new List<string>();

            if (revitElementType == RevitElementType.FabricationPart)
                endPreps = GetFabPartDuctEndPreps(element, connectorDatas);

            return endPreps;
        }

        internal static string GetInsulation(this Element element)
        {
            // Returns the insulation name only and discards the area, thickness and specification
            // outputs.
            return element.GetInsulation(out _, out _, out _);
        }

        /// <summary>
        /// Fabrication parts take the spec name from the fabrication configuration, and the area,
        /// thickness and raw specification id from the part itself. Other elements read the
        /// reference insulation type and thickness parameters, report area 0 and an empty spec, and
        /// return null as the name when the type parameter is missing.
        /// </summary>
        internal static string GetInsulation(this Element element, out double insulationArea, out double insulationGauge, out string insulationSpec)
        {
            var ret = string.Empty;

            if (element is FabricationPart fp)
            {
                ret = FabricationConfiguration
                      .GetFabricationConfiguration(element.Document)
                      .GetInsulationSpecificationName(fp.InsulationSpecification);

                insulationArea = fp.InsulationArea;
                insulationGauge = fp.InsulationThickness;
                // This output is the specification id as text; the readable name is the return
                // value.
                insulationSpec = fp.InsulationSpecification.ToString();
            }
            else
            {
                ret = element
                      .get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE)
                      ?.AsStringSafe();

                insulationArea = 0;

                var insulationThicknessParameter = element.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);

                // Thickness falls back to 0 when the parameter is missing. AsDouble gives the
                // value in Revit internal units.
                insulationGauge = insulationThicknessParameter != null ? insulationThicknessParameter.AsDouble() : 0;
                insulationSpec = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Tries total weight, then duct fitting weight, then pipe fitting weight, and takes the
        /// first parameter that exists and has a value. When none has a value the result is 0, so
        /// this method never returns null.
        /// </summary>
        internal static double? GetWeight(this Element element)
        {
            var parameter = element.get_Parameter(BuiltInParameter.RBS_TOTAL_WEIGHT);

            if (parameter == null || !parameter.HasValue)
                parameter = element.get_Parameter(BuiltInParameter.RBS_DUCT_FITTING_WEIGHT);

            if (parameter == null || !parameter.HasValue)
                parameter = element.get_Parameter(BuiltInParameter.RBS_PIPE_FITTING_WEIGHT);

            return parameter != null && parameter.HasValue ? parameter.AsDouble() : 0;
        }

        /// <summary>
        /// Resolves a service or system name by kind of element. Fabrication parts use their
        /// service name. Duct, pipe and plumbing fixture categories use the System Type parameter.
        /// Cable tray and conduit use "family: element name". Everything else tries the system type
        /// of a connected curve, then the System Type parameter, then "family: name" built from
        /// that system type's own type. The result is trimmed, and blank text becomes empty.
        /// </summary>
        internal static string GetServiceName(
            this Element element,
            RevitElementType revitElementType = RevitElementType.None,
            string categoryName = null)
        {
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetCategoryName();

            var document = element.Document;
            var serviceName = string.Empty;
            var elementType = element.GetElementType();
            var revitDuctPipeElementCategoryNames = new HashSet<string>
            {
                "OST_DuctCurves",
                "OST_PipeCurves",
                "OST_PlumbingFixtures",
            };

            var electricalElementCategoryNames = new HashSet<string>
            {
                "OST_CableTray",
                "OST_Conduit",
            };

            // The element-type test is paired with the type pattern, so a caller who passes
            // FabricationPart for an element that is not one falls through to the category checks.
            if (revitElementType == RevitElementType.FabricationPart
                && element is FabricationPart fp)
            {
                serviceName = fp?.ServiceName;
            }
            else if (revitDuctPipeElementCategoryNames.Contains(categoryName))
            {
                if (string.IsNullOrWhiteSpace(serviceName))
                    serviceName = element.LookupParameter("System Type").AsStringSafe();
            }
            else if (electricalElementCategoryNames.Contains(categoryName))
            {
                var familyName = elementType.FamilyName;
                var elementName = element.Name;

                // Example: family "A" and element name "B" give "A: B".
                serviceName = $"{familyName}: {elementName}";
            }
            else
            {
                // For any other element, the system comes from an attached MEP curve; see
                // GetConnectedSystemType.
                var connectedSystemType = element.GetConnectedSystemType();

                serviceName = connectedSystemType?.Name;

                if (string.IsNullOrWhiteSpace(serviceName))
                    serviceName = element.LookupParameter("System Type").AsStringSafe();

                if (string.IsNullOrWhiteSpace(serviceName) && connectedSystemType != null)
                {
                    // Last resort: looks up the type of the system type element and formats it as
                    // its family name and type name.
                    if (document.GetElement(connectedSystemType.GetTypeId()) is ElementType systemType)
                    {
                        var familyName = systemType.FamilyName;
                        var systemName = systemType.Name;

                        serviceName = $"{familyName}: {systemName}";
                    }
                }
            }

            // Turns null and whitespace into empty, so the Trim below never runs on null.
            if (string.IsNullOrWhiteSpace(serviceName))
                serviceName = string.Empty;

            return serviceName.Trim();
        }

        /// <summary>
        /// Takes the system type from the first connector, in id order, whose owner is an MEP
        /// curve, or null when there is none or that curve is in no system.
        /// </summary>
        internal static MEPSystemType GetConnectedSystemType(this Element element)
        {
            var firstOrDefault = element.GetConnectorsSortedById(true).FirstOrDefault(p => p.Owner is MEPCurve);

            // The owner must be an MEP curve and its MEPSystem must be non-null. The as cast gives
            // null when the system's type element is not an MEPSystemType.
            return firstOrDefault?.Owner is MEPCurve firstCurve && firstCurve.MEPSystem != null ?
                       element.Document.GetElement(firstCurve.MEPSystem.GetTypeId()) as MEPSystemType :
                       null;
        }

        /// <summary>
        /// Chooses a material string by kind of element. Fabrication parts use the product
        /// material, or the configuration material name when that is blank or "Varies", cut at the
        /// first brace. Pipe curves prefer the fitting type, then "segment: pipe material", then
        /// either alone. Duct curves are Sheet Metal; conduit and cable tray stay empty. Other
        /// elements try the VicDescriptionBom parameter, then family-and-type text, then type text.
        /// Any duct still blank gets Sheet Metal. Exceptions are logged, and whatever was set so
        /// far is returned.
        /// </summary>
        internal static string GetMaterial(
            this Element element,
            FormType formType = FormType.None,
            MepType mepType = MepType.None,
            RevitElementType revitElementType = RevitElementType.None,
            string categoryName = null)
        {
            // Reads the VicDescriptionBom parameter by GUID and returns empty when it is missing
            // or blank.
            string getQuaretixParsableDescription(Element parsableElement)
            {
                var ret = string.Empty;

                if (string.IsNullOrWhiteSpace(ret))
                {
                    var result = element.get_Parameter(BradeLia.Data.KeyDefs.Quaretix.VicDescriptionBom.GUID)?.AsStringSafe();

                    if (!string.IsNullOrWhiteSpace(result))
                        ret = result;
                }

                return ret;
            }

            // Takes the family-and-type text first and the type text second; each is used only
            // when it is not blank.
            string getParsableDescription(Element parsableElement)
            {
                var ret = string.Empty;

                if (string.IsNullOrWhiteSpace(ret))
                {
                    var result = parsableElement.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsStringSafe();

                    if (!string.IsNullOrWhiteSpace(result))
                        ret = result;
                }

                if (string.IsNullOrWhiteSpace(ret))
                {
                    var result = parsableElement.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.AsStringSafe();

                    if (!string.IsNullOrWhiteSpace(result))
                        ret = result;
                }

                return ret;
            }

            // The order matters: category and element type feed the form type, and form type plus
            // category feed the MEP type.
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetCategoryName();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);
            mepType = mepType != MepType.None ? mepType : element.GetElementMepType(formType, categoryName);

            var document = element.Document;
            var material = string.Empty;

            // GetCategoryName is compared against these enum-style category names.
            const string OST_PipeCurves = "OST_PipeCurves";
            const string OST_DuctCurves = "OST_DuctCurves";
            const string OST_Conduit = "OST_Conduit";
            const string OST_CableTray = "OST_CableTray";

            try
            {
                if (revitElementType == RevitElementType.FabricationPart
                    && element is FabricationPart fp)
                {
                    material = fp.ProductMaterialDescription;

                    // A description of "Varies", in any letter case, is treated the same as a
                    // blank one.
                    if (string.IsNullOrWhiteSpace(material)
                        || material.Equals("Varies", StringComparison.InvariantCultureIgnoreCase))
                    {
                        material = FabricationConfiguration
                                   .GetFabricationConfiguration(document)
                                   .GetMaterialName(fp.Material);
                    }

                    // Everything from the first brace onward is dropped. Example: "Copper {Type
                    // L}" becomes "Copper ", and the trailing space is kept.
                    if (!string.IsNullOrWhiteSpace(material)
                        && material.Contains("{"))
                    {
                        var index = material.IndexOf('{');
                        material = material.Substring(0, index);
                    }
                }
                else if (categoryName == OST_PipeCurves)
                {
                    var fittingMaterialParamterValue = element.get_Parameter(BuiltInParameter.RBS_PIPE_FITTING_TYPE)?.AsStringSafe();
                    var materialParameterValue = element.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_MATERIAL_PARAM)?.AsStringSafe();
                    var pipeMaterialParameterValue = element.get_Parameter(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM)?.AsStringSafe();

                    // Example: with a blank fitting type, segment material "Steel" and pipe
                    // material "Carbon" give "Steel: Carbon", and "Steel" alone gives "Steel". A
                    // non-blank fitting type beats both.
                    material = !string.IsNullOrWhiteSpace(fittingMaterialParamterValue)
                                   ? fittingMaterialParamterValue
                                   :
                               !string.IsNullOrWhiteSpace(materialParameterValue)
                               && !string.IsNullOrWhiteSpace(pipeMaterialParameterValue)
                                   ? $"{materialParameterValue}: {pipeMaterialParameterValue}"
                                   :
                               !string.IsNullOrWhiteSpace(materialParameterValue)
                                   ? materialParameterValue
                                   :
                               !string.IsNullOrWhiteSpace(pipeMaterialParameterValue)
                                   ? pipeMaterialParameterValue
                                   : string.Empty;
                }
                else if (categoryName == OST_DuctCurves)
                {
                    material = "Sheet Metal";
                }
                else if (categoryName == OST_Conduit || categoryName == OST_CableTray)
                {

                }
                else
                {
                    // The VicDescriptionBom lookup runs only for elements classed as
                    // QuaretixFamily; other families go straight to the family and type text.
                    if (revitElementType == RevitElementType.QuaretixFamily
                        && string.IsNullOrWhiteSpace(material))
                    {
                        material = getQuaretixParsableDescription(element);
                    }

                    if (string.IsNullOrWhiteSpace(material))
                    {
                        material = getParsableDescription(element);
                    }
                }

                // This runs after every branch, so a fabrication part of MEP type Duct with no
                // material name also ends up as Sheet Metal.
                if (string.IsNullOrWhiteSpace(material)
                    && mepType == MepType.Duct)
                {
                    material = "Sheet Metal";
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not thrown; a material set before the exception is still
                // returned.
                Log.Instance.Error(e);
            }

            return material;
        }

        /// <summary>
        /// Builds a cleaned description. Fabrication parts use their long product description,
        /// falling back to the family name. Cable tray, conduit, duct and pipe curves use the type
        /// name. Other elements derive one from family and type names. Blank results retry that
        /// derivation, then use the form type's description, and every result goes through
        /// GetDescriptionCleaned. An element with no resolvable type returns empty before any of
        /// this.
        /// </summary>
        internal static string GetDescription(
            this Element element,
            FormType formType = FormType.None,
            RevitElementType revitElementType = RevitElementType.None,
            string categoryName = null)
        {
            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetCategoryName();
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);

            var description = string.Empty;
            var document = element.Document;
            var elementType = element.GetElementType();

            if (elementType == null)
                return string.Empty;

            var elementName = elementType.Name;
            var familyName = elementType.FamilyName;

            if (revitElementType == RevitElementType.FabricationPart
                && element is FabricationPart fp)
            {
                description = fp.ProductLongDescription;

                if (string.IsNullOrWhiteSpace(description))
                    description = familyName;
            }
            else
            {
                // All four listed curve categories use the type name alone as their description.
                var electricalElementCategoryNames = new HashSet<string>
                {
                    "OST_CableTray",
                    "OST_Conduit",
                    "OST_DuctCurves",
                    "OST_PipeCurves",
                };

                if (electricalElementCategoryNames.Contains(categoryName))
                {
                    description = elementName;
                }
                else
                {
                    description = DescriptionComputableExtensions.GetDescriptionFromFamilyType(familyName, elementName);
                }
            }

            // This retry also covers fabrication parts whose long description and family name were
            // both blank.
            if (string.IsNullOrWhiteSpace(description))
            {
                description = DescriptionComputableExtensions.GetDescriptionFromFamilyType(familyName, elementName);
            }

            // The last fallback is the form type's description, so an element with blank names
            // still gets a generic label.
            if (string.IsNullOrWhiteSpace(description))
                description = formType.GetDescription();

            description = DescriptionComputableExtensions.GetDescriptionCleaned(description);

            return description;
        }

        /// <summary>
        /// Returns a pipe element's two end preps as a pair. Fabrication parts take the names of
        /// their first two non-curve connectors in id order. Ends still blank are looked up on
        /// neighbouring families through GetConnectedFamilyEndPrep, using the first and last
        /// non-curve connectors in list order. If both ends are still blank, the curve categories
        /// read RBS_END_PREP_PARAM into both. Any remaining blank becomes "Plain End" for straights
        /// or the form type's description otherwise.
        /// </summary>
        internal static (string, string) GetPipeEndPreps(
            this Element element,
            IEnumerable<Element> elements,
            FormType formType = FormType.None,
            MepType mepType = MepType.None,
            RevitElementType revitElementType = RevitElementType.None,
            List<ConnectorData> connectorDatas = null,
            string categoryName = null)
        {
            #region Assign Undefined Values

            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetCategoryName();
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);
            mepType = mepType != MepType.None ? mepType : element.GetElementMepType(formType, categoryName);
            // Connector data is computed only when not supplied. It depends on the resolved form,
            // MEP and element types, so it must come after them.
            connectorDatas = connectorDatas != null ? connectorDatas : element.GetConnectorDatas(elements, formType, mepType, revitElementType);

            #endregion

            var endPrep1 = string.Empty;
            var endPrep2 = string.Empty;

            if (!string.IsNullOrEmpty(endPrep1) && !string.IsNullOrEmpty(endPrep2))
            {
                return (endPrep1, endPrep2);
            }

            // With no connectors, both ends come back empty, before the form-type defaults below
            // are applied.
            if (connectorDatas == null || !connectorDatas.Any())
            {
                return (endPrep1, endPrep2);
            }

            // Ordering by connector id lets the first two non-curve connectors fill end 1 and end
            // 2 in a fixed order. Curve connectors are skipped, and elements that are not
            // fabrication parts set nothing in this loop.
            foreach (var connectorData in connectorDatas.OrderBy(p => p.Id))
            {
                if (connectorData.RevitConnectorType != RevitConnectorType.Curve)
                {
                    if (revitElementType == RevitElementType.FabricationPart)
                    {
                        if (string.IsNullOrEmpty(endPrep1))
                            endPrep1 = connectorData.Name;
                        else if (string.IsNullOrEmpty(endPrep2))
                            endPrep2 = connectorData.Name;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(endPrep1))
            {
                // First and last here follow list order, not id order, so for other elements end 1
                // and end 2 depend on how GetConnectorDatas ordered the list.
                var firstConnectorData = connectorDatas.FirstOrDefault(p => p.RevitConnectorType != RevitConnectorType.Curve);

                if (firstConnectorData != null)
                    endPrep1 = element.GetConnectedFamilyEndPrep(elements, firstConnectorData, connectorDatas);
            }

            if (string.IsNullOrWhiteSpace(endPrep2))
            {
                var lastConnectorData = connectorDatas.LastOrDefault(p => p.RevitConnectorType != RevitConnectorType.Curve);

                if (lastConnectorData != null)
                    endPrep2 = element.GetConnectedFamilyEndPrep(elements, lastConnectorData, connectorDatas);
            }

            // This runs only when both ends are still blank. If one end was found, the other gets
            // the form-type default below.
            if (string.IsNullOrWhiteSpace(endPrep1) && string.IsNullOrWhiteSpace(endPrep2))
            {
                var electricalElementCategoryNames = new HashSet<string>
                {
                    "OST_CableTray",
                    "OST_Conduit",
                    "OST_DuctCurves",
                    "OST_PipeCurves",
                };

                if (electricalElementCategoryNames.Contains(categoryName))
                {
                    // Both ends take the same single parameter value.
                    endPrep1 = endPrep2 = element.get_Parameter(BuiltInParameter.RBS_END_PREP_PARAM).AsStringSafe();
                }
            }

            // Example: a straight with no end found gets "Plain End" at both ends; any other form
            // gets its form type description.
            if (string.IsNullOrWhiteSpace(endPrep1))
                endPrep1 = FormTypes.IsStraight(formType) ? "Plain End" : formType.GetDescription();

            if (string.IsNullOrWhiteSpace(endPrep2))
                endPrep2 = FormTypes.IsStraight(formType) ? "Plain End" : formType.GetDescription();

            // This takes effect only when the form-type default was itself blank; a found end is
            // then copied to the missing one.
            if (string.IsNullOrWhiteSpace(endPrep1) && !string.IsNullOrWhiteSpace(endPrep2))
                endPrep1 = endPrep2;
            else if (!string.IsNullOrWhiteSpace(endPrep1) && string.IsNullOrWhiteSpace(endPrep2))
                endPrep2 = endPrep1;

            return (endPrep1, endPrep2);
        }

        /// <summary>
        /// Fabrication length, plus randomsLength when a length exists. Null means neither the
        /// length parameter nor a fallback dimension has a value; randoms are never added to null.
        /// </summary>
        internal static double? GetLength(this Element element, double randomsLength = 0, FormType formType = FormType.None, RevitElementType revitElementType = RevitElementType.None, List<DimensionModel> dimensionModels = null)
        {
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);
            // Dimension models are fetched whenever none are supplied, even when the length
            // parameter already has a value.
            dimensionModels = dimensionModels != null ? dimensionModels : element.GetDimensionModels();

            var document = element.Document;
            double? ret = null;

            // Only the fabrication length parameter is read, so other elements get a length only
            // if they carry this parameter.
            var parameter = element.get_Parameter(BuiltInParameter.FABRICATION_PART_LENGTH);

            if (parameter != null && parameter.HasValue)
                ret = parameter.AsDouble();


            // Caps, nipples and olets/taps can report no or zero length, so a "length" (or for caps
            // also "height") dimension is used instead; these fallbacks apply only to fabrication
            // parts.
            if (!ret.HasValue || ret <= 0)
            {
                if (FormTypes.IsCap(formType))
                {
                    if (revitElementType == RevitElementType.FabricationPart)
                        ret = dimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length")
                                                               || p.Name.ToLower().Contains("height"))?.Value as double?;
                }
                else if (formType == FormType.Nipple)
                {
                    if (revitElementType == RevitElementType.FabricationPart)
                        ret = dimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length"))?.Value as double?;
                }
                else if (FormTypes.IsOLetOrTap(formType))
                {
                    if (revitElementType == RevitElementType.FabricationPart)
                        ret = dimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length"))?.Value as double?;
                }
            }

            // Example: length 10.0 with randomsLength 0.5 gives 10.5. A stored length of 0 on a
            // form with no fallback stays 0, so randomsLength alone is returned; only null skips
            // the addition.
            return ret != null ? ret + randomsLength : ret;
        }

        internal static string GetSize(
            this Element element,
            IEnumerable<Element> elements,
            FormType formType = FormType.None,
            MepType mepType = MepType.None,
            RevitElementType revitElementType = RevitElementType.None,
            string categoryName = null,
            List<ConnectorData> connectorDatas = null)
        {
            // Uses the default dash and x delimiters; the private overload shows how ducts swap
            // them.
            return element.GetSize(elements, DelimiterDash, DelimiterX, formType, mepType, revitElementType, categoryName, connectorDatas);
        }

        /// <summary>
        /// Collects the element's connector data from the given element set, then reorders it for
        /// pipes using a nominal size string. Fabrication pipes use the nominal diameter parameter,
        /// falling back to calculated size. MEP curve and family-instance pipes use calculated
        /// size, which a SysQue family's SysNominalSizeId value overrides. Everything else keeps
        /// the unsorted order.
        /// </summary>
        internal static List<ConnectorData> GetConnectorDatas(
            this Element element,
            IEnumerable<Element> elements,
            FormType formType = FormType.None,
            MepType mepType = MepType.None,
            RevitElementType revitElementType = RevitElementType.None)
        {
            #region Assign Undefined Values

            // Here form type is resolved before element type and without a category name, unlike
            // the other resolvers in this class.
            formType = formType != FormType.None ? formType : element.GetFormType();
            mepType = mepType != MepType.None ? mepType : element.GetElementMepType(formType);
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();

            #endregion

            var ret = Connectors_Extension.GetConnectionData_Unsorted(elements, formType, element);

            if (element is FabricationPart fabricationPart
                && mepType == MepType.Pipe)
            {
                var unitFormatter = new UnitFormatter(element.Document);

                var parameterValue = fabricationPart.get_Parameter(BuiltInParameter.RBS_PIPE_FITTING_NOMINAL_DIAMETER_PARAM)
                                                   ?.AsStringSafe();

                if (string.IsNullOrWhiteSpace(parameterValue))
                    parameterValue = fabricationPart.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE)?.AsStringSafe();

                // GetOrderedConnectorDatas fixes the final order using the size string;
                // GetPipeEndPreps and GetSizeParts both depend on that order.
                ret = ConnectorDataExtensions.GetOrderedConnectorDatas(ret, parameterValue);
            }
            else if (element is MEPCurve || element is FamilyInstance)
            {
                if (mepType == MepType.Pipe)
                {
                    var unitFormatter = new UnitFormatter(element.Document);

                    var parameterValue = element.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE)?.AsStringSafe();

                    if (revitElementType == RevitElementType.SysQueFamily)
                    {
                        // A non-blank SysQue nominal size beats the calculated size and is trimmed
                        // first.
                        var sizeParameterValue = element.get_Parameter(ParameterNames.SysNominalSizeId).GetParameterDisplayValue();

                        if (!string.IsNullOrWhiteSpace(sizeParameterValue))
                            parameterValue = sizeParameterValue.Trim();
                    }

                    ret = ConnectorDataExtensions.GetOrderedConnectorDatas(ret, parameterValue);
                }
            }

            return ret;
        }

        /// <summary>
        /// Removes the elements whose integer id appears among the ids to exclude. The match is by
        /// id, so separate Element objects with the same id count as equal. The remaining elements
        /// keep their order.
        /// </summary>
        internal static List<Element> ExceptElements(
            this IEnumerable<Element> elements,
            IEnumerable<Element> elementsToExcept)
        {
            var exceptIds = elementsToExcept.Select(x => x.Id.GetValue_Integer()).ToList();

            return elements.Where(m => !exceptIds.Contains(m.Id.GetValue_Integer())).ToList();
        }

        /// <summary>
        /// Merges two element sets by integer id, keeping the order in which ids are first seen,
        /// and re-fetches each one from the document of the first non-null element in the first
        /// set. Nulls are skipped in both inputs. If the first set has no non-null element, the
        /// result is null even when the second set has elements.
        /// </summary>
        internal static List<Element> UnionElements(
            this IEnumerable<Element> elements,
            IEnumerable<Element> others)
        {
            var document = elements.FirstOrDefault(e => e != null)?.Document;

            if (document is null)
                return null;

            var ids = elements
                      .Where(e => e != null)
                      .Select(m => m.Id.GetValue_Integer())
                      .Union(
                             others.Where(e => e != null)
                                   .Select(m => m.Id.GetValue_Integer()))
                      .Distinct();

            // Each id is looked up again in that document, so the list holds the document's
            // element objects, not the ones passed in.
            return ids.Select(id => document.GetElement(New(id))).ToList();
        }

        /// <summary>
        /// Starts the recursive walk with no previous connector at depth 0, then removes repeat
        /// visits with Distinct, which keeps first-visit order.
        /// </summary>
        private static List<Element> TraverseToDepth(IEnumerable<Element> elements, ConnectorData startConnector, int allowedDepth)
        {
            var ret = new List<Element>();

            TraverseToDepth(elements, ref ret, startConnector, null, allowedDepth, 0);

            return ret.Distinct().ToList();
        }

        /// <summary>
        /// Looks up to two hops from the given connector for a SysQue or Quaretix family and reads
        /// its end prep from the family name pattern. The last qualifying item in traversal order
        /// wins, because ret is overwritten on each match.
        /// </summary>
        private static string GetConnectedFamilyEndPrep(this Element element,
                                                        IEnumerable<Element> elements,
                                                        ConnectorData connector,
                                                        IEnumerable<ConnectorData> connectorDatas)
        {
            var ret = string.Empty;

            // Depth 2 reaches the directly connected element and the one beyond it; the element
            // itself is removed from the results.
            var traversed =
                    TraverseToDepth(elements, connector, 2)
                        .Where(p => p.Id != element.Id).ToList();

            // Starts as the element's own connectors and is replaced by each matched item's
            // connectors, so the next item is matched against the item before it along the chain.
            var sourceConnectorDatas = connectorDatas.ToList();

            // Only traversed elements that implement ITraversable are considered; others are
            // skipped.
            foreach (var item in traversed.OfType<ITraversable>())
            {
                // Stays null when no connector of this item points back to the current source;
                // GetSplitPipeFamilyEndPrep then falls back to the first end prep.
                ConnectorData connectedConnector = null;
                var itemConnectorDatas = item.ConnectorDatas;

                foreach (var connectedElementConnector in itemConnectorDatas)
                {
                    if (connectedElementConnector.ConnectedConnector != null)
                    {
                        // A match needs both the connector id and the owner unique id, because
                        // connector ids are unique only within their owner.
                        if (sourceConnectorDatas.Any(p => p.Id == connectedElementConnector.ConnectedConnector.Id
                                                             && p.OwnerUniqueId == connectedElementConnector.ConnectedConnector.OwnerUniqueId))
                        {
                            connectedConnector = connectedElementConnector;
                            sourceConnectorDatas = itemConnectorDatas;
                            break;
                        }
                    }
                }

                if (item is IEndPrepsComputable computable)
                {
                    if (computable.RevitElementType == RevitElementType.SysQueFamily
                        || computable.RevitElementType == RevitElementType.QuaretixFamily)
                    {
                        // Joint form types are skipped and never set an end prep.
                        if (FormTypes.IsJoint(item.FormType) || computable.RevitElementType == RevitElementType.FabricationPart || computable.RevitElementType == RevitElementType.None)
                            continue;

                        // The family-and-type display value is parsed first; the lookup table name
                        // is tried only when that gives no accepted end prep.
                        var lookupTableName = computable.ElementData
                                                        .GetProperty(FamilyAndType)?.DisplayValue;

                        if (!string.IsNullOrWhiteSpace(lookupTableName))
                            ret = GetSplitPipeFamilyEndPrep(lookupTableName, itemConnectorDatas, connectedConnector);

                        // The test uses lower-case text, so AcceptedEndPreps decides which parsed
                        // values are kept without a retry.
                        if (!(EndPrepsComputableExtensions.AcceptedEndPreps.Contains(ret?.ToLower())))
                        {
                            lookupTableName = computable.ElementData.GetProperty(LookupTableName, false)?.DisplayValue;

                            if (!string.IsNullOrWhiteSpace(lookupTableName))
                                ret = GetSplitPipeFamilyEndPrep(lookupTableName, itemConnectorDatas, connectedConnector);
                        }
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(ret))
            {
                // Example: "GROOVED" becomes "Grooved"; the first character is upper-cased and the
                // rest lower-cased.
                ret = ret.First().ToString().ToUpper() + ret.Substring(1).ToLower();
            }

            return ret;
        }

        /// <summary>
        /// Parses the endPreps group from a family name with FamilyEndPrepRegex, upper-cases it,
        /// splits it on X, and takes the part whose index equals the source connector's position in
        /// the list. If the connector is missing or its index is past the last part, the first part
        /// is used. Example: a group "grv x pe" becomes "GRV " and " PE", and the connector at
        /// index 1 gives "PE".
        /// </summary>
        private static string GetSplitPipeFamilyEndPrep(string lookupTableName, List<ConnectorData> connectedElementConnectors, ConnectorData sourceConnector)
        {
            var ret = string.Empty;

            if (!string.IsNullOrWhiteSpace(lookupTableName))
            {
                var match = EndPrepsComputableExtensions.FamilyEndPrepRegex.Match(lookupTableName);

                if (!match.Success)
                    return string.Empty;

                var splitEndPreps = match.Groups["endPreps"].Value?.ToUpper().Split('X');

                if (splitEndPreps.Count() != 0)
                {
                    var connectedConnector = connectedElementConnectors.IndexOf(sourceConnector);

                    // IndexOf uses ConnectorData equality, so the source connector must be the
                    // same object or equal under its Equals.
                    if (connectedConnector == -1 || splitEndPreps.Count() < connectedConnector + 1)
                        ret = splitEndPreps.FirstOrDefault()?.Trim();
                    else
                        ret = splitEndPreps[connectedConnector]?.Trim();
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns four end preps in order 1 to 4. When all four end-prep parameters are non-empty,
        /// they are returned as they are. Otherwise each empty one is filled from the name of the
        /// connector with id 0 to 3, and a slot with no such connector stays as read.
        /// </summary>
        private static List<string> GetFabPartDuctEndPreps(
            Element endPrepsComputable,
            List<ConnectorData> connectorDatas)
        {
            var endPreps = new List<string>();
            var endPrep1 = endPrepsComputable.get_Parameter(FpEndPrep1.GUID).AsStringSafe();
            var endPrep2 = endPrepsComputable.get_Parameter(FpEndPrep2.GUID).AsStringSafe();
            var endPrep3 = endPrepsComputable.get_Parameter(FpEndPrep3.GUID).AsStringSafe();
            var endPrep4 = endPrepsComputable.get_Parameter(FpEndPrep4.GUID).AsStringSafe();

            if (!string.IsNullOrEmpty(endPrep1)
                && !string.IsNullOrEmpty(endPrep2)
                && !string.IsNullOrEmpty(endPrep3)
                && !string.IsNullOrEmpty(endPrep4))
            {
                endPreps.Add(endPrep1);
                endPreps.Add(endPrep2);
                endPreps.Add(endPrep3);
                endPreps.Add(endPrep4);

                return endPreps;
            }

            if (connectorDatas != null)
            {
                foreach (var connectorData in connectorDatas)
                {
                    // Connector ids 0 to 3 map to end preps 1 to 4. Other ids are ignored, and a
                    // repeated id fills its slot only once.
                    switch (connectorData.Id)
                    {
                        case 0:
                            if (string.IsNullOrEmpty(endPrep1))
                                endPrep1 = connectorData.Name;

                            break;
                        case 1:
                            if (string.IsNullOrEmpty(endPrep2))
                                endPrep2 = connectorData.Name;

                            break;
                        case 2:
                            if (string.IsNullOrEmpty(endPrep3))
                                endPrep3 = connectorData.Name;

                            break;
                        case 3:
                            if (string.IsNullOrEmpty(endPrep4))
                                endPrep4 = connectorData.Name;

                            break;
                        default:
                            break;
                    }
                }
            }

            endPreps.Add(endPrep1);
            endPreps.Add(endPrep2);
            endPreps.Add(endPrep3);
            endPreps.Add(endPrep4);

            return endPreps;
        }

        /// <summary>
        /// Produces one size text per connector, with each connector's dimensions joined by
        /// delimiterSizePart. Fabrication aerators and deaerators instead use the first size parsed
        /// from the product size description. With exactly three non-curve connectors, every sized
        /// connector adds an entry, repeats included, and the list collapses to one entry only when
        /// all entries match. Otherwise repeated texts are dropped as they appear.
        /// </summary>
        private static List<string> GetSizeParts(
            this Element element,
            IEnumerable<Element> elements,
            string delimiterSizePart,
            FormType formType,
            RevitElementType revitElementType,
            List<ConnectorData> connectorDatas)
        {
            var ret = new List<string>();

            // Aerators and deaerators take their size from the first size in the product size
            // description, fractions included, so "4\" x 4\"" gives 4 and "1-1/2\"" gives 1.5.
            if (revitElementType == RevitElementType.FabricationPart
                && element is FabricationPart fabricationPart
                && (formType == FormType.Aerator || formType == FormType.DeAerator))
            {
                var productSizeDescription = fabricationPart.ProductSizeDescription;

                if (ObroLix.ProjectManagement.FabProObjectExtensions_Revit.tryParseFirstSize(productSizeDescription, out var parsedSize))
                    ret.Add(new Length(parsedSize, LengthUnits.FractionalInches).DisplayValue);
            }
            else
            {
                // The count of non-curve connectors picks the branch, but every connector with
                // area, curve ones included, adds a size.
                if (connectorDatas.OfType<ConnectorData>().Where(p => p.RevitConnectorType != RevitConnectorType.Curve).Count() == 3)
                {
                    foreach (var sizeProvider in connectorDatas.Where(p => p != null && p.Area > 0))
                    {
                        // Sizes are multiplied by 12 to give inches, and zero dimensions are
                        // dropped. Example: Sizes 1 and 0.5 give the display texts for 12 and 6
                        // inches, joined by delimiterSizePart.
                        var sizes = string.Join(delimiterSizePart,
                                                sizeProvider.Sizes.Where(p => p > 0)
                                                            .Select(p => new Length(p * 12, LengthUnits.FractionalInches).DisplayValue));

                        ret.Add(sizes);
                    }

                    // Example: three identical texts collapse to one, while texts A, A, B are all
                    // kept, the repeat included.
                    if (ret.Distinct().Count() == 1)
                        ret = new List<string> { ret.First() };
                }
                else
                {
                    foreach (var sizeProvider in connectorDatas.Where(p => p != null && p.Area > 0))
                    {
                        var sizes = string.Join(delimiterSizePart,
                                                sizeProvider.Sizes.Where(p => p > 0)
                                                            .Select(p => new Length(p * 12, LengthUnits.FractionalInches).DisplayValue));

                        // Keeps first-seen order; for example, texts A, B, A give A, B.
                        if (!ret.Contains(sizes))
                            ret.Add(sizes);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Joins the size parts with delimiterSizes. For ducts the delimiters swap. Example: parts
        /// A and B on one connector and C on another give "AxB-C" for a duct and "A-BxC" for a
        /// pipe. No parts gives an empty string.
        /// </summary>
        private static string GetSize(this Element element,
                                      IEnumerable<Element> elements,
                                      string delimiterDash,
                                      string delimiterX,
                                      FormType formType,
                                      MepType mepType,
                                      RevitElementType revitElementType,
                                      string categoryName,
                                      List<ConnectorData> connectorDatas)
        {
            #region Assign Undefined Values

            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetCategoryName();
            revitElementType = revitElementType != RevitElementType.None ? revitElementType : element.GetRevitElementType();
            formType = formType != FormType.None ? formType : element.GetFormType(revitElementType);
            mepType = mepType != MepType.None ? mepType : element.GetElementMepType(formType, categoryName);
            // Connector data is resolved last because it needs the resolved form, MEP and element
            // types.
            connectorDatas = connectorDatas != null ? connectorDatas : element.GetConnectorDatas(elements, formType, mepType, revitElementType);

            #endregion

            var delimiterSizePart = delimiterDash;
            var delimiterSizes = delimiterX;

            if (mepType == MepType.Duct)
            {
                delimiterSizes = delimiterDash;
                delimiterSizePart = delimiterX;
            }

            var sizes = element.GetSizeParts(elements, delimiterSizePart, formType, revitElementType, connectorDatas);

            if (!sizes.Any())
                return string.Empty;

            return string.Join(delimiterSizes, sizes);
        }

        /// <summary>
        /// Traverses MEP network from a given connector to a specified depth and collects the elements in the network.
        /// </summary>
        /// <param name="elements">An IEnumerable of Revit `Element` objects representing the elements in the network.</param>
        /// <param name="traversed">A reference to a list of Revit `Element` objects to store the path of the traversal.</param>
        /// <param name="currentConnector">A `ConnectorData` object representing the starting point of the traversal.</param>
        /// <param name="previousConnector">A `ConnectorData` object representing the previous connector in the traversal path.</param>
        /// <param name="allowedDepth">An integer representing the maximum depth allowed for the traversal.</param>
        /// <param name="currentDepth">An integer representing the current depth of the traversal.</param>
        private static void TraverseToDepth(
            IEnumerable<Element> elements,
            ref List<Element> traversed,
            ConnectorData currentConnector,
            ConnectorData previousConnector,
            int allowedDepth,
            int currentDepth)
        {
            try
            {
                // The owner is found by comparing element id text with the connector owner's Id
                // string, so an owner outside the supplied elements ends the walk on that branch.
                var element = elements.FirstOrDefault(el => el?.Id?.ToString() == currentConnector?.Owner?.Id);

                if (element is null)
                    return;

                // Every visited element is added, the start element and repeats included; the
                // wrapper removes duplicates.
                traversed.Add(element);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                return;
            }

            foreach (var subConnector in currentConnector.Owner?.ConnectorDatas)
            {
                if (subConnector.ConnectedConnector == null)
                    continue;

                // On the first step only the start connector itself is followed, so the walk
                // leaves the element through that one end and not through all its ends.
                if (previousConnector == null
                    && (subConnector.Owner.Id != currentConnector.Owner.Id
                        || subConnector.Id != currentConnector.Id))
                {
                    continue;
                }

                // Connections that lead back to the same owner are ignored.
                if (subConnector.ConnectedConnector.Owner.Id == currentConnector.Owner.Id)
                    continue;

                // Ignoring the element just came from stops an immediate step back; longer cycles
                // are bounded by the depth limit.
                if (previousConnector != null && subConnector.ConnectedConnector.Owner.Id == previousConnector.Owner.Id)
                    continue;

                // A connection into an owner whose category name is in the disallowed list ends
                // that branch.
                if (BradeLia.Traversal.Traversal.DisallowedTraversalCategoryIds.Contains(subConnector.ConnectedConnector.Owner.CategoryName))
                    continue;

                // At the depth limit the current element is already recorded, but its neighbours
                // are not visited.
                if (currentDepth >= allowedDepth)
                    continue;

                // The connected connector becomes the new current one, and the current connector
                // becomes the previous one for the step-back check.
                TraverseToDepth(elements, ref traversed, subConnector.ConnectedConnector, currentConnector, allowedDepth, currentDepth + 1);
            }
        }

        private static ElementType GetElementType(this Element element)
        {
            // Returns null when the type id does not resolve to an ElementType, for example when
            // the element has no type.
            return element.Document.GetElement(element.GetTypeId()) as ElementType;
        }

        /// <summary>
        /// Default delimiters for the public GetSize. They are mutable static fields, so changing
        /// them changes every later size string.
        /// </summary>
        internal static string DelimiterDash = "-";
        internal static string DelimiterX = "x";
    }
}
