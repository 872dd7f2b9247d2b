using System;

namespace ClashDetection.Revit.DockablePanes.Utils.Geometry
{
    /// <summary>
    /// An axis-aligned box given by its lowest and highest corners.
    /// </summary>
    public readonly struct BoundingBox3d
    {
        public Point3d Min { get; }
        public Point3d Max { get; }

        public BoundingBox3d(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public Point3d Center => (Min + Max) / 2.0;

        /// <summary>
        /// True when the boxes overlap or are no farther apart than <paramref name="tolerance"/> on
        /// every axis; a zero tolerance still counts touching boxes.
        /// </summary>
        public bool Intersects(BoundingBox3d other, double tolerance = 0.0)
        {
            return Min.X - tolerance <= other.Max.X && other.Min.X - tolerance <= Max.X
                && Min.Y - tolerance <= other.Max.Y && other.Min.Y - tolerance <= Max.Y
                && Min.Z - tolerance <= other.Max.Z && other.Min.Z - tolerance <= Max.Z;
        }

        public double GetVolume() => (Max.X - Min.X) * (Max.Y - Min.Y) * (Max.Z - Min.Z);

        /// <summary>
        /// The smallest box holding both boxes.
        /// </summary>
        public BoundingBox3d Union(BoundingBox3d other) =>
            new BoundingBox3d(
                new Point3d(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y), Math.Min(Min.Z, other.Min.Z)),
                new Point3d(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y), Math.Max(Max.Z, other.Max.Z)));
    }
}
