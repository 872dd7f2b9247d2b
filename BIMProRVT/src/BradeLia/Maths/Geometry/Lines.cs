using System;
using System.Collections.Generic;
using System.Numerics;

using BradeLia.Maths.Vectors;


namespace BradeLia.Maths.Geometry
{
	/// <summary>
	/// A straight line of the product's geometry, unbounded (<see cref="InfiniteLine"/>) or bounded (<see cref="LineSegment"/>).
	/// </summary>
	public interface IMSuiteLine
	{
		Vector3 Origin { get; }

		Vector3 Direction { get; }
	}

	/// <summary>
	/// A line through <see cref="Origin"/> along the unit <see cref="Direction"/>, with no ends.
	/// </summary>
	public class InfiniteLine : IMSuiteLine
	{
		public InfiniteLine(Vector3 origin, Vector3 direction)
		{
			Origin = origin;
			Direction = direction.Normalize();
		}

		public Vector3 Origin { get; }

		public Vector3 Direction { get; }

		/// <summary>
		/// The point of the line nearest to <paramref name="point"/>.
		/// </summary>
		public Vector3 Project(Vector3 point)
		{
			return Origin + Vector3.Dot(point - Origin, Direction) * Direction;
		}

		/// <summary>
		/// The signed distance from <see cref="Origin"/> to the projection of <paramref name="point"/>, along <see cref="Direction"/>.
		/// </summary>
		public float GetParameter(Vector3 point)
		{
			return Vector3.Dot(point - Origin, Direction);
		}

		/// <summary>
		/// The distance from <paramref name="point"/> to the line.
		/// </summary>
		public float DistanceTo(Vector3 point)
		{
			return Vector3.Distance(point, Project(point));
		}
	}

	/// <summary>
	/// The straight line between <see cref="Start"/> and <see cref="End"/>.
	/// </summary>
	public class LineSegment : IMSuiteLine
	{
		public LineSegment(Vector3 start, Vector3 end)
		{
			Start = start;
			End = end;
		}

		public Vector3 Start { get; }

		public Vector3 End { get; }

		public Vector3 Origin => Start;

		public Vector3 Direction => (End - Start).Normalize();

		public float Length => Vector3.Distance(Start, End);

		public Vector3 MidPoint => (Start + End) / 2;

		/// <summary>
		/// The two end points, start first.
		/// </summary>
		public IEnumerable<Vector3> Verticies => new[] { Start, End };

		/// <summary>
		/// True when the two segments cross or touch; parallel segments only when they overlap.
		/// </summary>
		public bool isIntersect(LineSegment other, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			if (other == null)
			{
				return false;
			}

			var (onThis, onOther) = closestPoints(other);
			return Vector3.Distance(onThis, onOther) <= tolerance;
		}

		/// <summary>
		/// The closest pair of points, one on each segment.
		/// </summary>
		private (Vector3 onThis, Vector3 onOther) closestPoints(LineSegment other)
		{
			var d1 = End - Start;
			var d2 = other.End - other.Start;
			var r = Start - other.Start;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s;
			float t;

			if (a <= float.Epsilon && e <= float.Epsilon)
			{
				return (Start, other.Start);
			}

			if (a <= float.Epsilon)
			{
				s = 0;
				t = Math.Clamp(f / e, 0, 1);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= float.Epsilon)
				{
					t = 0;
					s = Math.Clamp(-c / a, 0, 1);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denominator = a * e - b * b;
					s = denominator > 1e-12f ? Math.Clamp((b * f - c * e) / denominator, 0, 1) : 0;
					t = (b * s + f) / e;
					if (t < 0)
					{
						t = 0;
						s = Math.Clamp(-c / a, 0, 1);
					}
					else if (t > 1)
					{
						t = 1;
						s = Math.Clamp((b - c) / a, 0, 1);
					}
				}
			}

			return (Start + d1 * s, other.Start + d2 * t);
		}
	}

	/// <summary>
	/// A straight line between two points of a plane.
	/// </summary>
	public class LineSegment2D
	{
		public LineSegment2D(Vector2 start, Vector2 end)
		{
			Start = start;
			End = end;
		}

		public Vector2 Start { get; }

		public Vector2 End { get; }

		public IEnumerable<Vector2> Verticies => new[] { Start, End };

		/// <summary>
		/// True when the two segments cross or touch.
		/// </summary>
		public bool IsIntersecting(LineSegment2D other)
		{
			float d1 = cross(other.Start, other.End, Start);
			float d2 = cross(other.Start, other.End, End);
			float d3 = cross(Start, End, other.Start);
			float d4 = cross(Start, End, other.End);

			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
			{
				return true;
			}

			return (d1 == 0 && isWithin(other.Start, other.End, Start))
				|| (d2 == 0 && isWithin(other.Start, other.End, End))
				|| (d3 == 0 && isWithin(Start, End, other.Start))
				|| (d4 == 0 && isWithin(Start, End, other.End));
		}

		private static float cross(Vector2 a, Vector2 b, Vector2 point)
		{
			return (b.X - a.X) * (point.Y - a.Y) - (b.Y - a.Y) * (point.X - a.X);
		}

		private static bool isWithin(Vector2 a, Vector2 b, Vector2 point)
		{
			return Math.Min(a.X, b.X) <= point.X && point.X <= Math.Max(a.X, b.X)
				&& Math.Min(a.Y, b.Y) <= point.Y && point.Y <= Math.Max(a.Y, b.Y);
		}
	}
}
