/*
 * Holds an immutable point or vector as three doubles and supplies the vector maths the clash code
 * needs. FromXYZ and ToXYZ convert at the Revit boundary, and every other member works on plain
 * doubles and returns a new value instead of changing one.
 */
using System;
using Autodesk.Revit.DB;

namespace ClashDetection.Revit.DockablePanes.Utils.Geometry
{
    /// <summary>
    /// A point or vector in model coordinates (decimal feet), kept apart from the host's XYZ so the
    /// clash calculation can run off the API thread.
    /// </summary>
    public readonly struct Point3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d FromXYZ(XYZ xyz) => new Point3d(xyz.X, xyz.Y, xyz.Z);

        public XYZ ToXYZ() => new XYZ(X, Y, Z);

        public double DotProduct(Point3d other) => X * other.X + Y * other.Y + Z * other.Z;

        /// <summary>
        /// For example, (1, 0, 0) crossed with (0, 1, 0) gives (0, 0, 1), and parallel inputs give
        /// the zero vector.
        /// </summary>
        public Point3d CrossProduct(Point3d other) =>
            new Point3d(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        /// <summary>
        /// Skips the square root, so nearness comparisons cost less; from (0, 0, 0) to (1, 2, 2) it
        /// returns 9, and DistanceTo returns 3.
        /// </summary>
        public double DistanceToSquared(Point3d other)
        {
            var dx = X - other.X;
            var dy = Y - other.Y;
            var dz = Z - other.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        public double DistanceTo(Point3d other) => Math.Sqrt(DistanceToSquared(other));

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point3d operator -(Point3d a, Point3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator *(Point3d a, double factor) => new Point3d(a.X * factor, a.Y * factor, a.Z * factor);

        /// <summary>
        /// A zero divisor throws nothing; by double arithmetic each component becomes infinity or
        /// NaN.
        /// </summary>
        public static Point3d operator /(Point3d a, double divisor) => new Point3d(a.X / divisor, a.Y / divisor, a.Z / divisor);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}
