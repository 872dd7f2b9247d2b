using Autodesk.Revit.DB;
using BradeLia.Logging;
using ObroLix.HELPERS.Families;
using ObroLix.ProjectManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using Tags.Model;
using ViewFrames;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary>
    /// Places tags: either at a fixed position around each element (relative placement), or in the
    /// open cell of the view grid nearest to each element, marking the cell taken so that the next
    /// tag goes elsewhere (node tags, which avoid overlaps).
    /// </summary>
    internal static class TagUtils
    {
        /// <summary>
        /// The tag category of each taggable element category.
        /// </summary>
        internal static readonly Dictionary<BuiltInCategory, BuiltInCategory> ElementTagCategoryMappings = new Dictionary<BuiltInCategory, BuiltInCategory>
        {
            { BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_CableTrayFittingTags },
            { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayTags },
            { BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_ConduitFittingTags },
            { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitTags },
            { BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctAccessoryTags },
            { BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctFittingTags },
            { BuiltInCategory.OST_DuctInsulations, BuiltInCategory.OST_DuctInsulationsTags },
            { BuiltInCategory.OST_DuctLinings, BuiltInCategory.OST_DuctLiningsTags },
            { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctTags },
            { BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_DuctTerminalTags },
            { BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_FlexDuctTags },
            { BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_FlexPipeTags },
            { BuiltInCategory.OST_FabricationContainment, BuiltInCategory.OST_FabricationContainmentTags },
            { BuiltInCategory.OST_FabricationDuctwork, BuiltInCategory.OST_FabricationDuctworkTags },
            { BuiltInCategory.OST_FabricationHangers, BuiltInCategory.OST_FabricationHangerTags },
            { BuiltInCategory.OST_FabricationPipework, BuiltInCategory.OST_FabricationPipeworkTags },
            { BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_GenericModelTags },
            { BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_MechanicalEquipmentTags },
            { BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PipeAccessoryTags },
            { BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeFittingTags },
            { BuiltInCategory.OST_PipeInsulations, BuiltInCategory.OST_PipeInsulationsTags },
            { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeTags },
            { BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_PlumbingFixtureTags },
            { BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_SprinklerTags },
            { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralFramingTags },
        };

        /// <summary>
        /// The element category each tag category annotates.
        /// </summary>
        internal static readonly Dictionary<BuiltInCategory, BuiltInCategory> TagElementCategoryMappings =
            ElementTagCategoryMappings.ToDictionary(p => p.Value, p => p.Key);

        /// <summary>
        /// One tag per element, its head at the given position around the element in the view.
        /// With a leader gap the leader ends free instead of on the element. Elements whose
        /// positions cannot be worked out get no tag.
        /// </summary>
        internal static List<IndependentTag> PlaceElementRelativeTags(View view, IEnumerable<Element> elements, FamilySymbol tagSymbol,
            bool addLeader, bool addLeaderElbow, bool addLeaderGap, AnnotationPositionType annotationPositionType)
        {
            var tags = new List<IndependentTag>();
            if (view == null || tagSymbol == null || elements == null)
                return tags;

            foreach (var element in elements.Where(x => x != null))
            {
                try
                {
                    var positions = new ElementPositionManager(element, view);
                    var tag = createTag(view, element, tagSymbol, addLeader, addLeaderElbow, addLeaderGap, positions.GetPosition(annotationPositionType), positions.GetPosition(AnnotationPositionType.Center));
                    if (tag != null)
                        tags.Add(tag);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }
            return tags;
        }

        internal static List<IndependentTag> PlaceElementRelativeTags(View view, IEnumerable<Element> elements, FamilySymbolSize tagSymbol,
            bool addLeader, bool addLeaderElbow, bool addLeaderGap, AnnotationPositionType annotationPositionType)
        {
            return PlaceElementRelativeTags(view, elements, tagSymbol?.Symbol, addLeader, addLeaderElbow, addLeaderGap, annotationPositionType);
        }

        /// <summary>
        /// Tags each element in the open grid cell nearest to it, following the rule's leader
        /// settings. An element with no open cell around it gets no tag.
        /// </summary>
        internal static List<IndependentTag> AddQuickTagNodeTags(List<BIMProElement_Revit> elements, BIMProViewGrid grid, FamilySymbol tagSymbol, ITagPlacementSettings rule)
        {
            return addNodeTags(elements, grid, tagSymbol, rule);
        }

        /// <summary>
        /// As above, but each element is tagged in the open cell nearest to the point given with
        /// it (a field point's location, say) instead of its centre.
        /// </summary>
        internal static List<IndependentTag> AddQuickTagNodeTags(List<(BIMProElement_Revit, XYZ)> elements, BIMProViewGrid grid, FamilySymbol tagSymbol, ITagPlacementSettings rule)
        {
            return addNodeTags(elements, grid, tagSymbol, rule);
        }

        /// <summary>
        /// The spool sheet's node tags: joints with the joint tag, cuts with the cut tag, and
        /// materials and hangers with the material tag.
        /// </summary>
        internal static List<IndependentTag> AddDIYNodeTags(List<FabProObject_Revit> joints, List<FabProObject_Revit> cuts, List<FabProObject_Revit> materials,
            List<FabProObject_Revit> hangers, BIMProViewGrid grid, SpoolSheetSettings settings)
        {
            List<BIMProElement_Revit> elementsOf(IEnumerable<FabProObject_Revit> objects) =>
                (objects ?? new List<FabProObject_Revit>()).Select(x => x?.BimProElement).Where(x => x != null).ToList();

            var tags = new List<IndependentTag>();
            tags.AddRange(addNodeTags(elementsOf(joints), grid, settings.JointTagSymbol?.Symbol, settings.JointTagRule));
            tags.AddRange(addNodeTags(elementsOf(cuts), grid, settings.CutTagSymbol?.Symbol, settings.CutTagRule));
            tags.AddRange(addNodeTags(elementsOf((materials ?? new List<FabProObject_Revit>()).Concat(hangers ?? new List<FabProObject_Revit>())), grid, settings.MaterialTagSymbol?.Symbol, settings.MaterialTagRule));
            return tags;
        }

        private static List<IndependentTag> addNodeTags(List<BIMProElement_Revit> elements, BIMProViewGrid grid, FamilySymbol tagSymbol, ITagPlacementSettings rule)
        {
            return addNodeTags(elements?.Select(x => (x, x?.CenterXYZ)).ToList(), grid, tagSymbol, rule);
        }

        private static List<IndependentTag> addNodeTags(List<(BIMProElement_Revit, XYZ)> elements, BIMProViewGrid grid, FamilySymbol tagSymbol, ITagPlacementSettings rule)
        {
            var tags = new List<IndependentTag>();
            if (grid == null || tagSymbol == null || elements == null)
                return tags;

            var view = grid.SketchableView.View;
            foreach (var (element, point) in elements.Where(x => x.Item1?.Element != null))
            {
                try
                {
                    var cell = grid.GetNearestOpenCell(point);
                    if (cell == null)
                        continue;

                    var tag = createTag(view, element.Element, tagSymbol, rule?.AddLeader ?? true, rule?.AddLeaderElbow ?? false, rule?.AddLeaderGap ?? false, cell.GetCenterCoordinate(), point);
                    if (tag == null)
                        continue;

                    grid.AssignContents(new List<IndependentTag> { tag });
                    tags.Add(tag);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }
            return tags;
        }

        /// <summary>
        /// The elbow is level with the head, halfway across the view from the head to the
        /// element's point, so the leader ends in a flat shoulder at the tag.
        /// </summary>
        private static IndependentTag createTag(View view, Element element, FamilySymbol tagSymbol, bool addLeader, bool addLeaderElbow, bool addLeaderGap, XYZ headPosition, XYZ elementPoint)
        {
            if (headPosition == null)
                return null;

            var reference = new Reference(element);
            var tag = IndependentTag.Create(view.Document, tagSymbol.Id, view.Id, reference, addLeader, TagOrientation.Horizontal, headPosition);
            if (tag != null && addLeader && addLeaderGap)
            {
                tag.LeaderEndCondition = LeaderEndCondition.Free;
            }
            if (tag != null && addLeader && addLeaderElbow)
            {
                var across = headPosition.Subtract(elementPoint).DotProduct(view.RightDirection) / 2.0;
                tag.SetLeaderElbow(reference, headPosition.Subtract(view.RightDirection.Multiply(across)));
            }
            return tag;
        }
    }
}
