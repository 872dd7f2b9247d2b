/*
 * Decides which anchors, rod connectors and legacy attachments an anchor placement run acts on,
 * from a set of selected element ids. The constructor resolves the selection into elements,
 * horizontal structure data, fabrication hanger data and directly selected anchors, then computes
 * Result once. When the selection contains structural elements, results are limited to items lying
 * on the structure faces. Otherwise everything found in the selection is passed through. Invalid
 * input or an exception is logged and leaves Result null.
 */
using Autodesk.Revit.DB;
using HangerWorksPro_Revit.FabPartHangerUpdating;
using HangerWorksPro_Revit.Structures;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.AnchorPlacement
{
    internal class AnchorPlacmentEngine_Revit
    {
        internal AnchorSymbolDataPool AnchorSymbolData { get; }
        internal View ActiveView { get; set; }
        internal Document Doc { get; }
        internal HashSet<ElementId> SelectedIds { get; }
        internal List<Element> SelectedElements { get; }
        public HorizontalStructureData SelectedStructures { get; }
        internal AnchorPlacementData_FabPartHanger SelectedFabPartData { get; }
        public List<FamilyInstance> SelectedAnchorFamlies { get; } = new List<FamilyInstance>();
        internal AnchorPlacementEngineResult Result { get; }

        internal AnchorPlacmentEngine_Revit(IEnumerable<ElementId> selectedIds, View view, AnchorSymbolDataPool anchorSymbolData)
        {
            // On this early return Doc, AnchorSymbolData and Result stay null.
            // SelectedAnchorFamlies keeps its empty initial list.
            if (selectedIds is null || selectedIds.Any() is false || view is null || anchorSymbolData is null)
            {
                Log.Instance.Error("Invalid data passed to anchor placement engine.");
                return;
            }

            ActiveView = view;
            Doc = view.Document;
            AnchorSymbolData = anchorSymbolData;
            SelectedIds = selectedIds.ToHashSet();

            try
            {
                // ActiveView must be set before these calls, since the hanger data creation
                // receives it.
                SelectedElements = SelectedIds.Select(x => Doc.GetElement(x)).ToList();
                SelectedStructures = HorizontalStructureData.Create(SelectedElements, view);

                SelectedFabPartData = GetSelectedFabPartHangerData(SelectedElements);
                SelectedAnchorFamlies = GetSelectedAnchors(SelectedElements);

                // Any structural element in the selection switches to the face-intersection
                // strategy, which also uses SelectedAnchorFamlies and SelectedFabPartData. Both
                // must therefore be filled first.
                Result = SelectedStructures?.StructuralElements?.Count > 0 ?
                    getAnchorsByIntersectionWithStructure() :
                    getAnchorsByUserSelection();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Without structures, every selected anchor and hanger anchor is updated. Rods and legacy
        /// attachments come straight from the hanger data, with empty lists when no hanger data
        /// exists.
        /// </summary>
        private AnchorPlacementEngineResult getAnchorsByUserSelection()
        {
            List<FamilyInstance> anchors = new List<FamilyInstance>();

            if (SelectedAnchorFamlies?.Count > 0)
            {
                anchors.AddRange(SelectedAnchorFamlies);
            }
            if (SelectedFabPartData?.Anchors?.Count > 0)
            {
                anchors.AddRange(SelectedFabPartData.Anchors);
            }

            var connectorsRequiringNewAnchors = SelectedFabPartData?.RodsWithoutAnchors ?? 
                new List<FabPartRod>();
            var legacyAttachments = SelectedFabPartData?.LegacyAttachments ?? 
                new List<FamilyInstance>();

            return new AnchorPlacementEngineResult()
            {
                AnchorsToUpdate = anchors,
                ConnectorsRequiringNewAnchors = connectorsRequiringNewAnchors,
                LegacyAttachmentsToDelete = legacyAttachments
            };
        }
        private AnchorPlacementEngineResult getAnchorsByIntersectionWithStructure()
        {
            // Picking only structure, with no hangers or anchors, means the document is searched
            // for hangers and anchors around that structure. If hangers or anchors were also
            // picked, only those are tested against the structure faces.
            bool useStructures = ((SelectedFabPartData?.Hangers?.Count > 0 || SelectedAnchorFamlies?.Count > 0) is false);

            var fabPartData = useStructures ? 
                GetStructureFabPartHangerData(SelectedStructures) : 
                SelectedFabPartData;

            var anchorFamilies = useStructures ?
                GetStructureAnchors(SelectedStructures) :
                SelectedAnchorFamlies;

            // Two inches expressed in decimal feet, about 0.1667, is the distance from a face
            // within which a point still counts as lying on it.
            double coplanarTolerance = new Length("2''")[LengthUnits.DecimalFeet];

            // Whichever source was chosen, an anchor is kept only if its location point lies on
            // one of the selected structure faces.
            List<FamilyInstance> anchors = anchorFamilies
                .UnionNullSafe(fabPartData?.Anchors)
                .Where(x => SelectedStructures.Faces.ContainsInsertionPoint(x, coplanarTolerance))
                .ToList();

            List<FamilyInstance> legacyAttachments = fabPartData?.LegacyAttachments.Count > 0 ?
                fabPartData.LegacyAttachments
                .Where(x => SelectedStructures.Faces.ContainsInsertionPoint(x, coplanarTolerance))
                .ToList() : new List<FamilyInstance>();

            // Rods are tested by their AnchorInsertPoint, where a new anchor would go, rather than
            // by an existing instance's location.
            List<FabPartRod> connectorsRequiringNewAnchors = fabPartData?.RodsWithoutAnchors.Count > 0 ?
                fabPartData.RodsWithoutAnchors
                .Where(x => SelectedStructures.Faces.ContainsPoint(x.AnchorInsertPoint, coplanarTolerance))
                .ToList() : new List<FabPartRod>();

            return new AnchorPlacementEngineResult()
            {
                AnchorsToUpdate = anchors,
                ConnectorsRequiringNewAnchors = connectorsRequiringNewAnchors,
                LegacyAttachmentsToDelete = legacyAttachments
            };
        }

        /// <summary>
        /// The collector starts from the anchor id collection and narrows it with the structures'
        /// element filter. Only known anchors near the structure are returned.
        /// </summary>
        private List<FamilyInstance> GetStructureAnchors(HorizontalStructureData structures)
        {
            return new FilteredElementCollector(Doc, AnchorSymbolData.FilteredElementCollectorAnchorIds)
                .WherePasses(structures.ElementFilter)
                .OfType<FamilyInstance>()
                .ToList();
        }

        /// <summary>
        /// Only fabrication hanger category parts passing the structure filter are gathered, then
        /// analysed the same way as selected hangers.
        /// </summary>
        private AnchorPlacementData_FabPartHanger GetStructureFabPartHangerData(HorizontalStructureData structures)
        {
            List<FabricationPart> fabParts = new FilteredElementCollector(Doc)
                .WherePasses(structures.ElementFilter)
                .OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_FabricationHangers)
                .OfType<FabricationPart>()
                .ToList();

            return AnchorPlacementData_FabPartHanger.Create(fabParts, AnchorSymbolData, ActiveView);
        }

        private List<FamilyInstance> GetSelectedAnchors(List<Element> selectedElements)
        {
            return selectedElements.GetAnchors(AnchorSymbolData).ToList();            
        }
        private AnchorPlacementData_FabPartHanger GetSelectedFabPartHangerData(IEnumerable<Element> elements)
        {
            return AnchorPlacementData_FabPartHanger.Create(elements, AnchorSymbolData, ActiveView);
        }       
    }
}
