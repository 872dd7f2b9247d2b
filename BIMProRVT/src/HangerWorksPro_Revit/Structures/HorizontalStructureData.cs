/*
 * Gathers horizontal structure such as levels, floors, roofs and framing into bounding boxes and
 * non-vertical faces for anchor placement. Elements are kept when their category is in a fixed
 * set. Each kept element becomes a Structure made of its view bounding box and its faces. A level
 * is flattened to its elevation and uses only the bottom of that box. The boxes are combined into
 * one OR filter for finding intersecting elements, and all faces are flattened into one list.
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
        /// Category membership here is the sole test for a horizontal structure; two entries are
        /// given as raw category ids.
        /// </summary>
        private static HashSet<BuiltInCategory> StructuralCategories = new HashSet<BuiltInCategory>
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
        /// One OR filter over the categories above, shared by both collector queries.
        /// </summary>
        private static ElementFilter StructuralElementFilter =
            new LogicalOrFilter(StructuralCategories.Select(x => new ElementCategoryFilter(x)).ToList<ElementFilter>());

        private List<Structure> Structures { get; }

        internal List<Element> StructuralElements { get; }

        internal List<Face> Faces { get; }
        internal ElementFilter ElementFilter { get; }

        private HorizontalStructureData(List<Element> structuralElements, View view)
        {
            StructuralElements = GetAnchorPlacementStructures(structuralElements, view);
            Structures = structuralElements.Select(x => GetStructureBoundingBoxFilter(x, view)).ToList();
            // Matches any element whose bounding box intersects at least one structure box.
            ElementFilter = new LogicalOrFilter(Structures.Select(x => x.AsBBoxFilter()).ToList());
            Faces = Structures.SelectMany(x => x.Faces).ToList();
        }

        /// <summary>
        /// Collects only elements visible in the view that pass the category filter.
        /// </summary>
        internal static ICollection<ElementId> GetStructuralIds(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id)
                .WherePasses(StructuralElementFilter).ToElementIds();
        }

        /// <summary>
        /// Limits the search to the given ids before applying the category filter.
        /// </summary>
        internal static ICollection<ElementId> GetStructuralIds(ICollection<ElementId> elementIds, View view)
        {
            return new FilteredElementCollector(view.Document, elementIds)
                .WherePasses(StructuralElementFilter).ToElementIds();
        }

        /// <summary>
        /// Returns null when no element falls in a structural category, so callers get either null
        /// or data with at least one structure.
        /// </summary>
        internal static HorizontalStructureData Create(List<Element> elements, View view)
        {
            var structures = GetAnchorPlacementStructures(elements, view);

            if (!(structures?.Count > 0))
                return null;

            return new HorizontalStructureData(structures, view);
        }

        private static List<Element> GetAnchorPlacementStructures(IEnumerable<Element> selectedElements, View view)
        {
            return selectedElements.Where(x => IsHorizontalStructure(x)).ToList();
        }

        private static Structure GetStructureBoundingBoxFilter(Element structure, View view)
        {
            var bb = structure.get_BoundingBox(view);
            var l = structure as Level;
            // A level's box is squashed to its elevation at both corners, giving a flat box at
            // that height.
            var boundingBox = l != null
                ? new BoundingBox(
                    bb.Min.AsVector3Transformed(p => (p.X, p.Y, l.Elevation)),
                    bb.Max.AsVector3Transformed(p => (p.X, p.Y, l.Elevation)))
                : bb.AsBradeLiaBBox();
            // Datum planes such as levels get only the bottom face of their box; other elements
            // use their real non-vertical faces.
            var structs = structure is DatumPlane ? new List<Face> { boundingBox.Bottom } : GetNonVerticalFaces(structure);
            return new Structure(structs, boundingBox);
        }

        internal static bool IsHorizontalStructure(Element element)
        {
            return StructuralCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer());
        }

        internal static List<Face> GetNonVerticalFaces(Element structure)
        {
            if (!IsHorizontalStructure(structure))
                return null;

            // Keeps planar faces whose normal is not perpendicular to Z within 1/384, dropping
            // vertical sides but keeping sloped faces.
            return ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetPlanarFaces(structure).Where(x => !x.FaceNormal.IsOrthogonalTo(XYZ.BasisZ, 1d / 384)).Select(x => x.AsFace()).ToList();
        }
    }

    internal static class StructuralExtensions
    {
        internal static ElementFilter AsBBoxFilter(this Structure structure)
        {
            // Converts the structure's box corners back to Revit points to build the outline for
            // the intersection test.
            return new BoundingBoxIntersectsFilter(new Outline(structure.BoundingBox.Min.AsXYZ(), structure.BoundingBox.Max.AsXYZ()));
        }
    }
}
