using System.Collections.Generic;
using System.Linq;

namespace ClashDetection.Revit.DockablePanes.Utils.Geometry
{
    /// <summary>
    /// A node of a bounding volume hierarchy over triangles: a leaf holds a few triangles, an inner
    /// node two children whose boxes its own box encloses.
    /// </summary>
    public class BvhNode3d
    {
        /// <summary>
        /// A node with this many triangles or fewer is not split further.
        /// </summary>
        internal const int MaxLeafTriangles = 8;

        public BoundingBox3d BoundingBox { get; }
        public BvhNode3d Left { get; }
        public BvhNode3d Right { get; }
        public IReadOnlyList<Triangle3d> Triangles { get; }

        public bool IsLeaf => Left == null && Right == null;

        private BvhNode3d(BoundingBox3d boundingBox, IReadOnlyList<Triangle3d> triangles)
        {
            BoundingBox = boundingBox;
            Triangles = triangles;
        }

        private BvhNode3d(BoundingBox3d boundingBox, BvhNode3d left, BvhNode3d right)
        {
            BoundingBox = boundingBox;
            Left = left;
            Right = right;
            Triangles = new List<Triangle3d>();
        }

        /// <summary>
        /// Builds the tree by splitting the triangles at the median of their centers along the
        /// longest axis of the node's box. Returns null for an empty list.
        /// </summary>
        public static BvhNode3d BuildTree(IList<Triangle3d> triangles)
        {
            if (triangles == null || triangles.Count == 0)
                return null;

            return build(triangles.ToList());
        }

        private static BvhNode3d build(List<Triangle3d> triangles)
        {
            var box = triangles[0].BoundingBox;
            for (int i = 1; i < triangles.Count; i++)
                box = box.Union(triangles[i].BoundingBox);

            if (triangles.Count <= MaxLeafTriangles)
                return new BvhNode3d(box, triangles);

            var sizeX = box.Max.X - box.Min.X;
            var sizeY = box.Max.Y - box.Min.Y;
            var sizeZ = box.Max.Z - box.Min.Z;

            List<Triangle3d> sorted;
            if (sizeX >= sizeY && sizeX >= sizeZ)
                sorted = triangles.OrderBy(t => t.Center.X).ToList();
            else if (sizeY >= sizeZ)
                sorted = triangles.OrderBy(t => t.Center.Y).ToList();
            else
                sorted = triangles.OrderBy(t => t.Center.Z).ToList();

            var half = sorted.Count / 2;
            var left = build(sorted.GetRange(0, half));
            var right = build(sorted.GetRange(half, sorted.Count - half));

            return new BvhNode3d(box, left, right);
        }
    }
}
