using System;
using System.Numerics;

using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;


namespace BradeLia.Maths.Geometry
{
	/// <summary>
	/// Tolerances a <see cref="GroupingLine"/> compares with. Distances are in decimal feet.
	/// </summary>
	public class GroupingLineOptions
	{
		/// <summary>
		/// How far a line may lie from the other's line and still count as the same line.
		/// </summary>
		public float ColinearTolerance { get; set; } = (float)GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch;

		/// <summary>
		/// How far apart along their direction two lines may end and still count as adjacent.
		/// </summary>
		public float AdjacencyTolerance { get; set; } = (float)GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch;

		/// <summary>
		/// The angle two directions may differ by, either way, and still count as parallel.
		/// </summary>
		public Angle ParallelTolerance { get; set; } = new Angle(0.1, AngleUnits.Degrees);

		public GroupingLineOptions Clone()
		{
			return new GroupingLineOptions
			{
				ColinearTolerance = ColinearTolerance,
				AdjacencyTolerance = AdjacencyTolerance,
				ParallelTolerance = ParallelTolerance
			};
		}
	}

	/// <summary>
	/// A line used to group elements: two grouping lines are equal (as dictionary keys, with == and
	/// Equals) when they pass every <see cref="Check"/> of the first one, within its <see cref="GroupingLineOptions"/>.
	/// Directions are compared either way, so the two connectors of a straight give the same line.
	/// </summary>
	public class GroupingLine
	{
		[Flags]
		public enum Check
		{
			None = 0,

			/// <summary>
			/// The directions are parallel.
			/// </summary>
			Parallel = 1,

			/// <summary>
			/// Both lines lie on one infinite line.
			/// </summary>
			Colinear = 2,

			/// <summary>
			/// The extents of the lines along the direction overlap or touch.
			/// </summary>
			Adjacent = 4
		}

		/// <summary>
		/// A bound line goes from <paramref name="start"/> to <paramref name="endOrDirection"/>. An
		/// unbound one starts at <paramref name="start"/> and runs <paramref name="length"/> along the
		/// direction <paramref name="endOrDirection"/>.
		/// </summary>
		public GroupingLine(Vector3 start, Vector3 endOrDirection, bool isBound = true, Check checks = Check.Parallel | Check.Colinear, GroupingLineOptions options = null, double length = 1)
		{
			IsBound = isBound;
			Checks = checks;
			Options = options ?? new GroupingLineOptions();
			Origin = start;

			if (isBound)
			{
				End = endOrDirection;
				Direction = (endOrDirection - start).Normalize();
			}
			else
			{
				Direction = endOrDirection.Normalize();
				End = start + Direction * (float)length;
			}
		}

		public Vector3 Origin { get; }

		public Vector3 End { get; }

		/// <summary>
		/// The unit direction from <see cref="Origin"/> to <see cref="End"/>.
		/// </summary>
		public Vector3 Direction { get; }

		public bool IsBound { get; }

		public float Length => Vector3.Distance(Origin, End);

		public Check Checks { get; }

		public GroupingLineOptions Options { get; }

		public float ColinearTolerance => Options.ColinearTolerance;

		public float AdjacencyTolerance => Options.AdjacencyTolerance;

		public Angle ParallelTolerance => Options.ParallelTolerance;

		public InfiniteLine AsInfiniteLine()
		{
			return new InfiniteLine(Origin, Direction);
		}

		/// <summary>
		/// The same line, compared with other checks and tolerances.
		/// </summary>
		public GroupingLine Clone(Check checks, GroupingLineOptions options = null)
		{
			return new GroupingLine(Origin, End, true, checks, options ?? Options.Clone());
		}

		public bool IsParallelTo(GroupingLine other)
		{
			return Direction.IsParallelTo(other.Direction, ParallelTolerance[AngleUnits.Radians]);
		}

		/// <summary>
		/// True when both ends of the other line lie within <see cref="ColinearTolerance"/> of this line's infinite line.
		/// </summary>
		public bool IsColinearTo(GroupingLine other)
		{
			var line = AsInfiniteLine();
			return line.DistanceTo(other.Origin) <= ColinearTolerance
				&& line.DistanceTo(other.End) <= ColinearTolerance;
		}

		/// <summary>
		/// True when the extents of the two lines, measured along this line's direction, overlap or lie within <paramref name="tolerance"/>.
		/// </summary>
		public bool IsAdjacentTo(GroupingLine other, double tolerance)
		{
			var line = AsInfiniteLine();
			float thisStart = 0;
			float thisEnd = line.GetParameter(End);
			float otherStart = line.GetParameter(other.Origin);
			float otherEnd = line.GetParameter(other.End);

			return Math.Max(otherStart, otherEnd) >= Math.Min(thisStart, thisEnd) - tolerance
				&& Math.Min(otherStart, otherEnd) <= Math.Max(thisStart, thisEnd) + tolerance;
		}

		/// <summary>
		/// True when the other line passes every check of this one.
		/// </summary>
		public bool Matches(GroupingLine other)
		{
			if (other is null)
			{
				return false;
			}

			return (!Checks.HasFlag(Check.Parallel) || IsParallelTo(other))
				&& (!Checks.HasFlag(Check.Colinear) || IsColinearTo(other))
				&& (!Checks.HasFlag(Check.Adjacent) || IsAdjacentTo(other, AdjacencyTolerance));
		}

		public override bool Equals(object obj)
		{
			return obj is GroupingLine other && Matches(other);
		}

		/// <summary>
		/// Equal lines may differ within the tolerances, so every line shares one hash code and
		/// dictionaries fall back to <see cref="Equals(object)"/>.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		public static bool operator ==(GroupingLine line, GroupingLine other)
		{
			if (line is null)
			{
				return other is null;
			}

			return line.Matches(other);
		}

		public static bool operator !=(GroupingLine line, GroupingLine other)
		{
			return !(line == other);
		}
	}

	public static class GroupingLineExtensions
	{
		public static GroupingLine ToGroupingLineBound(this Vector3 start, Vector3 end, GroupingLine.Check checks, GroupingLineOptions options = null)
		{
			return new GroupingLine(start, end, true, checks, options);
		}

		public static GroupingLine ToGroupingLineUnbound(this Vector3 origin, Vector3 direction, GroupingLine.Check checks, float length = 1, GroupingLineOptions options = null)
		{
			return new GroupingLine(origin, direction, false, checks, options, length);
		}
	}
}
