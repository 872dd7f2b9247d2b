/*
 * Immutable three-coordinate point. The operators and Multiply always return new instances, and
 * DistanceTo gives the straight-line distance. IsValid lets callers reject points holding NaN or
 * infinite coordinates before using them.
 */
using System;


namespace BradeLia.Maths.Geometry
{
	/// <summary>
	/// A point given by double-precision coordinates.
	/// </summary>
	public class Point
	{
		public Point(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }

		public double Y { get; }

		public double Z { get; }

		/// <summary>
		/// False when a coordinate is not a number or infinite.
		/// </summary>
		public bool IsValid => isFinite(X) && isFinite(Y) && isFinite(Z);

		/// <summary>
		/// Scales every coordinate, so (1, 2, 3) times 2 gives (2, 4, 6).
		/// </summary>
		public static Point Multiply(Point point, double factor)
		{
			return new Point(point.X * factor, point.Y * factor, point.Z * factor);
		}

		public static Point operator +(Point point, Point other)
		{
			return new Point(point.X + other.X, point.Y + other.Y, point.Z + other.Z);
		}

		public static Point operator -(Point point, Point other)
		{
			return new Point(point.X - other.X, point.Y - other.Y, point.Z - other.Z);
		}

		public double DistanceTo(Point other)
		{
			// Euclidean distance: from (0, 0, 0) to (3, 4, 0) it is sqrt(9 + 16 + 0) = 5.
			return Math.Sqrt(Math.Pow(X - other.X, 2) + Math.Pow(Y - other.Y, 2) + Math.Pow(Z - other.Z, 2));
		}

		public override string ToString()
		{
			return $"({X}, {Y}, {Z})";
		}

		private static bool isFinite(double value)
		{
			return !double.IsNaN(value) && !double.IsInfinity(value);
		}
	}
}
