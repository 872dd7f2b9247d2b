/*
 * Gathers the horizontal structure a hanger can anchor to and turns each element into a bounding
 * box plus its usable faces. Create keeps only elements whose category is in the structural set
 * and returns null when none remain. Otherwise the private constructor builds one Structure per
 * element, an OR of their bounding-box filters and one flat list of all their faces. Datum planes
 * such as levels use the bottom of a box flattened to their elevation as their one face. The
 * static helpers collect qualifying element ids from a view or from a given id set.
 */
using Autodesk.Revit.DB;
using HangerWorksPro.Structures;
using BradeLia.Maths.Geometry;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using Face = BradeLia.Maths.Geometry.Face;

namespace HangerWorksPro_Revit.Structures
{
    internal class HorizontalStructureData
    {
        /// <summary>
        /// Membership decides both what counts as horizontal structure and what the id collectors
        /// return. Two entries are given as raw numeric category ids.
        /// </summary>
        static HashSet<BuiltInCategory> StructuralCategories = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_Levels,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Roofs,
            (BuiltInCategory)(-2000601),
            (BuiltInCategory)(-2000591),
            BuiltInCategory.OST_StructuralFoundation,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralTruss
        };

        /// <summary>
        /// Static fields initialise in textual order. This line must stay below
        /// StructuralCategories, or the set would still be null here.
        /// </summary>
        static ElementFilter StructuralElementFilter = new LogicalOrFilter(StructuralCategories.Select(x => new ElementCategoryFilter(x)).ToList<ElementFilter>());

        private List<Structure> Structures { get; }

        internal List<Element> StructuralElements { get; }

        internal List<Face> Faces { get; }

        internal ElementFilter ElementFilter { get; }

        /// <summary>
        /// Expects the list already filtered by Create. The repeated filter leaves it unchanged,
        /// and Structures keeps one entry per element in the same order.
        /// </summary>
        private HorizontalStructureData(List<Element> structuralElements, View view)
        {
            StructuralElements = GetAnchorPlacementStructures(structuralElements, view);
            Structures = structuralElements.Select(x => GetStructureBoundingBoxFilter(x, view)).ToList();
            // OR-ing one box-intersection filter per structure lets a collector keep elements
            // touching any structure's box. Create ensures the list is never empty.
            ElementFilter = new LogicalOrFilter(Structures.Select(x => x.AsBBoxFilter()).ToList());

            Faces = Structures.SelectMany(x => x.Faces).ToList();
        }

        internal static ICollection<ElementId> GetStructuralIds(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id).WherePasses(StructuralElementFilter).ToElementIds();
        }

        internal static ICollection<ElementId> GetStructuralIds(ICollection<ElementId> elementIds, View view)
        {
            return new FilteredElementCollector(view.Document, elementIds).WherePasses(StructuralElementFilter).ToElementIds();
        }

        internal static HorizontalStructureData Create(List<Element> elements, View view)
        {
            var anchorStructs = GetAnchorPlacementStructures(elements, view);
            // The negated null-conditional treats a null list and an empty one alike. Both lead to
            // a null result that callers must handle.
            if (!(anchorStructs?.Count > 0))
            {
                return null;
            }
            return new HorizontalStructureData(anchorStructs, view);
        }

        private static List<Element> GetAnchorPlacementStructures(IEnumerable<Element> selectedElements, View view)
        {
            return selectedElements.Where(x => IsHorizontalStructure(x)).ToList();
        }

        private static Structure GetStructureBoundingBoxFilter(Element structure, View view)
        {
            var bbox = structure.get_BoundingBox(view);

            var lvl = structure as Level;
            // For a level, both corners take the level elevation as Z, giving a flat box at that
            // height.
            var boundingBox = lvl != null ? new BoundingBox(
                bbox.Min.AsVector3Transformed(p => (p.X, p.Y, lvl.Elevation), 9),
                bbox.Max.AsVector3Transformed(p => (p.X, p.Y, lvl.Elevation), 9)) : bbox.AsBradeLiaBBox();

            var structureFaces = (structure is DatumPlane) ? new List<Face>() { boundingBox.Bottom } : GetNonVerticalFaces(structure);

            return new Structure(structureFaces, boundingBox);
        }

        internal static bool IsHorizontalStructure(Element element)
        {
            // The category id is cast directly. An element with no category would fail here, so
            // callers must pass categorised elements.
            return StructuralCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer());
        }

        internal static List<Face> GetNonVerticalFaces(Element structure)
        {
            if (IsHorizontalStructure(structure) == false)
            {
                return null;
            }

            // Keeps planar faces whose normal is not orthogonal to Z. Vertical sides are dropped,
            // while flat and sloped faces remain.
            return GeometryUtils
                .GetPlanarFaces(structure)
                .Where(x => x.FaceNormal.IsOrthogonalTo(XYZ.BasisZ) == false)
                .Select(x => x.AsFace())
                .ToList();
        }
    }

    internal static class StructuralExtensions
    {
        internal static ElementFilter AsBBoxFilter(this Structure structure)
        {
            // Converts the box corners into a Revit Outline so a Revit collector can test
            // intersection against it.
            var outline = new Outline(structure.BoundingBox.Min.AsXYZ(), structure.BoundingBox.Max.AsXYZ());

            return new BoundingBoxIntersectsFilter(outline);
        }
    }
}
