using System;

namespace ClashDetection.Revit.DockablePanes.Utils.Geometry
{
    /// <summary>
    /// One triangle of an element's triangulated surface, with its bounding box worked out once.
    /// </summary>
    public readonly struct Triangle3d
    {
        public Point3d P1 { get; }
        public Point3d P2 { get; }
        public Point3d P3 { get; }

        /// <summary>
        /// True when the face's orientation is opposite to the winding of P1, P2, P3.
        /// </summary>
        public bool InvertNormal { get; }

        public BoundingBox3d BoundingBox { get; }

        public Triangle3d(Point3d p1, Point3d p2, Point3d p3, bool invertNormal)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;
            InvertNormal = invertNormal;
            BoundingBox = new BoundingBox3d(
                new Point3d(Math.Min(p1.X, Math.Min(p2.X, p3.X)), Math.Min(p1.Y, Math.Min(p2.Y, p3.Y)), Math.Min(p1.Z, Math.Min(p2.Z, p3.Z))),
                new Point3d(Math.Max(p1.X, Math.Max(p2.X, p3.X)), Math.Max(p1.Y, Math.Max(p2.Y, p3.Y)), Math.Max(p1.Z, Math.Max(p2.Z, p3.Z))));
        }

        /// <summary>
        /// The centroid of the three corners.
        /// </summary>
        public Point3d Center => (P1 + P2 + P3) / 3.0;
    }
}
