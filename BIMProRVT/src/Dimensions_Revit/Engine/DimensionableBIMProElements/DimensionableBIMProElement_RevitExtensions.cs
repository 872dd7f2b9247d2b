/*
 * Finds or creates reference-point family instances for dimensionable elements and keeps them in
 * the owner's assembly. GetReferencePoint is the entry point. It first looks up an existing point
 * by the owner-id/point-id key, then by matching location. It creates a new instance only when the
 * dimensionable allows it. Any point returned is then added to the owner's assembly when the owner
 * is in one and the point is not.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal static class DimensionableBIMProElement_RevitExtensions
    {
        internal static FamilyInstance GetReferencePoint(this IDimensionableBIMProElement_Revit IDimensionable, Dictionary<string, FamilyInstance> existingReferencePoints, BIMProElement_Revit ownerBPE, int id, XYZ coord)
        {
            // Creation only runs when no existing point is found and AddReferencePointsIfNeeded is
            // true. Otherwise the result is null and the assembly step is skipped.
            FamilyInstance result = getExistingReferencePoint(existingReferencePoints, ownerBPE, id, coord) ?? (IDimensionable.AddReferencePointsIfNeeded ? IDimensionable.createNewReferencePoint(ownerBPE, coord) : null);
            if (result != null)
            {
                IDimensionable.addReferencePointToAssembly(ownerBPE.Element, result);
            }
            return result;
        }

        internal static FamilyInstance createNewReferencePoint(this IDimensionableBIMProElement_Revit IDimensionable, BIMProElement_Revit ownerBPE, XYZ coord)
        {
            Document document = ownerBPE.Element.Document;
            Element element = ownerBPE.Element;
            FamilySymbol familySymbol = FamilyUtils.GetFamilySymbol(ownerBPE.Element.Document, "FabPro_ReferencePoint.rfa", "FabPro_ReferencePoint");
            // Revit needs the symbol activated before instances of it are placed. A null symbol is
            // passed on to CreateReferencePoint unchanged.
            if (familySymbol != null && !familySymbol.IsActive)
            {
                familySymbol.Activate();
            }
            FamilyInstance familyInstance = GeometryUtils_4_4_2_2.CreateReferencePoint(familySymbol, coord);
            // Tags the instance with the owner's integer element id, as a value and as text.
            ParameterHelpers.SetParameterValue(KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(familyInstance), element.Id.GetValue_Integer(), element.Id.GetValue_Integer().ToString(), true);
            // The point id is the id of the owner connector whose origin matches coord, or 0 when
            // none matches.
            Connector connector = ownerBPE.ConnectorDatas.OfType<ConnectorData_Revit>().Select((ConnectorData_Revit p) => p.Connector).ToList().FirstOrDefault((Connector p) => p.Origin.IsAlmostEqualTo(coord));
            int value = 0;
            if (connector != null)
            {
                value = connector.Id;
            }
            ParameterHelpers.SetParameterValue(((Element)familyInstance).get_Parameter(KeyDefs.BIMPro.FpPointId.GUID), value, value.ToString(), true);
            return familyInstance;
        }

        internal static FamilyInstance getExistingReferencePoint(Dictionary<string, FamilyInstance> existingReferencePoints, BIMProElement_Revit ownerBPE, int id, XYZ coord)
        {
            Element ownerElem = ownerBPE.Element;
            ElementId ownerId = ownerElem.Id;
            if (existingReferencePoints == null)
            {
                return null;
            }
            // The key is the owner id text, a pipe and the point id, for example "12345|2".
            string key = ((ownerId != null) ? ownerId.ToString() : null) + "|" + id;
            if (!existingReferencePoints.ContainsKey(key))
            {
                // When the key is missing, the fallback is any cached point at coord that is
                // either outside any assembly or in the owner's assembly. It returns null when
                // none matches.
                return existingReferencePoints.Values.FirstOrDefault(delegate (FamilyInstance x)
                {
                    if (((Element)x).AssemblyInstanceId == ElementId.InvalidElementId || ((Element)x).AssemblyInstanceId == ownerElem.AssemblyInstanceId)
                    {
                        LocationPoint locationPoint = ((Element)x).Location as LocationPoint;
                        if (locationPoint != null)
                        {
                            return locationPoint.Point.IsAlmostEqualTo(coord);
                        }
                    }
                    return false;
                });
            }
            // Exact key match: returned without checking its location or assembly.
            return existingReferencePoints[key];
        }

        internal static void addReferencePointToAssembly(this IDimensionableBIMProElement_Revit IDimensionable, Element owner, FamilyInstance referencePoint)
        {
            Document document = owner.Document;
            AssemblyInstance assemblyInstance = document.GetElement(owner.AssemblyInstanceId) as AssemblyInstance;
            // A point already in some assembly is left where it is. Nothing happens if the owner
            // is not in an assembly.
            if (assemblyInstance != null && !(document.GetElement(((Element)referencePoint).AssemblyInstanceId) is AssemblyInstance))
            {
                assemblyInstance.AddMemberIds((ICollection<ElementId>)new List<ElementId> { ((Element)referencePoint).Id });
            }
        }
    }
}
