/*
 * Bridges Revit's double-precision XYZ, Line, Plane, Outline and FamilyInstance values to the
 * project's System.Numerics-based vector math. Most methods convert their Revit inputs with
 * AsVector3, which rounds to 9 decimal places and then casts to float. They then delegate to a
 * matching BradeLia maths function and turn any vector result back into an XYZ with AsXYZ. Most
 * line overloads use only the line's Direction; ProjectOnto, DistanceTo(XYZ, Line) and the on-line
 * tests also use Origin or end points. No state is shared, but converted results carry
 * single-precision error.
 */
using System.Linq;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using Autodesk.Revit.DB;
using Numerics = System.Numerics;

namespace BradeLia.Revit.VectorMath
{
	internal static class XyzExtensions
	{


		/// <summary>
		/// Rounds each coordinate in double before the float cast, so 1.0000000001 becomes 1.0. A
		/// float keeps only about seven significant digits, so large coordinates still lose
		/// trailing digits after rounding. Math.Round throws ArgumentOutOfRangeException for a
		/// precision outside 0 to 15.
		/// </summary>
		public static Numerics.Vector3 AsVector3(this Autodesk.Revit.DB.XYZ xyz, int precision = 9)
		{
			return new System.Numerics.Vector3((float)System.Math.Round(xyz.X, precision), (float)System.Math.Round(xyz.Y, precision), (float)System.Math.Round(xyz.Z, precision));
		}
		/// <summary>
		/// The transform receives the untouched XYZ and works at full double precision. Rounding
		/// and narrowing to float are applied only to the triple it returns.
		/// </summary>
		public static Numerics.Vector3 AsVector3Transformed(this Autodesk.Revit.DB.XYZ xyz, System.Func<XYZ, (double x, double y, double z)> transform, int precision = 9)
		{
			var coordinates = transform(xyz);
			return new System.Numerics.Vector3((float)System.Math.Round(coordinates.x, precision), (float)System.Math.Round(coordinates.y, precision), (float)System.Math.Round(coordinates.z, precision));
		}

		/// <summary>
		/// Uses the same rounding as AsVector3 but stays in double, so Point is not limited to
		/// float precision.
		/// </summary>
		public static Maths.Geometry.Point AsPoint(this Autodesk.Revit.DB.XYZ xyz, int precision = 9)
		{
			return new Maths.Geometry.Point(System.Math.Round(xyz.X, precision), System.Math.Round(xyz.Y, precision), System.Math.Round(xyz.Z, precision));
		}


		/// <summary>
		/// Vectors that fail IsValid come back as XYZ.Zero instead of throwing, so callers cannot
		/// tell an invalid input from the origin. Float components widen to double exactly.
		/// </summary>
		public static Autodesk.Revit.DB.XYZ AsXYZ(this System.Numerics.Vector3 xyz)
		{
			if (!xyz.IsValid())
				return Autodesk.Revit.DB.XYZ.Zero;
			return new Autodesk.Revit.DB.XYZ(xyz.X, xyz.Y, xyz.Z);
		}
		/// <summary>
		/// Null and invalid points both collapse to XYZ.Zero, following the same rule as the vector
		/// overload.
		/// </summary>
		public static Autodesk.Revit.DB.XYZ AsXYZ(this Maths.Geometry.Point point)
		{
			if (point == null || !point.IsValid)
				return Autodesk.Revit.DB.XYZ.Zero;
			return new Autodesk.Revit.DB.XYZ(point.X, point.Y, point.Z);
		}


		public static BoundingBox AsBradeLiaBBox(this Autodesk.Revit.DB.Outline bbox)
		{
			return new BoundingBox(AsVector3(bbox.MinimumPoint), AsVector3(bbox.MaximumPoint));
		}

		/// <summary>
		/// BoundingBoxXYZ.Min and Max are expressed in the box's own coordinate system. Its
		/// Transform is not applied here, so the corners of a transformed box are not in model
		/// coordinates.
		/// </summary>
		public static BoundingBox AsBradeLiaBBox(this Autodesk.Revit.DB.BoundingBoxXYZ bbox)
		{
			return new BoundingBox(AsVector3(bbox.Min), AsVector3(bbox.Max));
		}

		/// <summary>
		/// The tolerance is fixed at one thirty-second of an inch in decimal feet, and there is no
		/// parameter to override it.
		/// </summary>
		public static bool IsSameDistanceTo(this XYZ xyz, XYZ pointToMeasurFrom, XYZ other)
		{
			return BradeLia.Maths.Vectors.LogicalFunctions.IsSameDistanceTo(AsVector3(xyz), AsVector3(pointToMeasurFrom), AsVector3(other), GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch);
		}

		public static bool IsSameDistanceTo(this XYZ xyz, XYZ pointToMeasurFrom, XYZ other, XYZ direction)
		{
			return BradeLia.Maths.Vectors.LogicalFunctions.IsSameDistanceTo(AsVector3(xyz), AsVector3(pointToMeasurFrom), AsVector3(other), AsVector3(direction), GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch);
		}

		/// <summary>
		/// Only instances placed by a LocationPoint qualify. Any other Location yields NaN, so
		/// callers must test with double.IsNaN, since NaN compares false with everything.
		/// </summary>
		public static double DistanceTo(this FamilyInstance familyInstance, FamilyInstance other, XYZ direction)
		{
			var xyz = (familyInstance.Location as LocationPoint)?.Point;
			var otherXyz = (other.Location as LocationPoint)?.Point;
			if (xyz == null || otherXyz == null)
				return double.NaN;
			return ScalarFunctions.DistanceTo(AsVector3(xyz), AsVector3(otherXyz), AsVector3(direction));
		}
		public static double DistanceTo(this XYZ xyz, Line line)
		{
			// Measures from the point to the result of projecting it with the line's Direction and
			// Origin; the line's bounds play no part.
			return ScalarFunctions.DistanceTo(AsVector3(xyz), AsVector3(xyz).ProjectOnto(AsVector3(line.Direction), AsVector3(line.Origin)));
		}
		public static double DistanceTo(this XYZ xyz, XYZ other, Line line)
		{
			// Only line.Direction is used; the line's origin and end points are ignored.
			return ScalarFunctions.DistanceTo(AsVector3(xyz), AsVector3(other), AsVector3(line.Direction));
		}
		public static double DistanceTo(this XYZ xyz, XYZ other, XYZ direction)
		{
			return ScalarFunctions.DistanceTo(AsVector3(xyz), AsVector3(other), AsVector3(direction));
		}
		public static double DistanceTo(this XYZ xyz, XYZ other, Autodesk.Revit.DB.Plane projectionPlane)
		{
			return ScalarFunctions.DistanceTo(AsVector3(xyz), AsVector3(other), projectionPlane.AsNumericsPlane());
		}
		public static double DistanceTo_Signed(this XYZ xyz, XYZ other, XYZ direction)
		{
			return ScalarFunctions.DistanceTo_Signed(AsVector3(xyz), AsVector3(other), AsVector3(direction));
		}

		internal static System.Collections.Generic.List<XYZ> SortPointsByDistanceTo(this XYZ xyz, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			// With fewer than two points, others is returned as a plain list, or null when others
			// is null, so original XYZ instances come back. The sorted path instead returns new
			// XYZs rebuilt from rounded floats. A null xyz also returns others unsorted. Count()
			// and Select both enumerate others, so it must be re-enumerable.
			if (xyz == null || others == null || others.Count() <= 1)
				return others?.ToList();
			return xyz.AsVector3().SortPointsByDistanceTo(others.Select(x=>x.AsVector3())).Select(x => x.AsXYZ()).ToList();
		}
		internal static System.Collections.Generic.List<XYZ> SortPointsByDistanceTo(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			// Follows the same guard rules as the overload above and sorts using only
			// line.Direction.
			if (xyz == null || line == null || others == null || others.Count() <= 1)
				return others?.ToList();
			return xyz.AsVector3().SortPointsByDistanceTo(line.Direction.AsVector3(), others.Select(x => x.AsVector3())).Select(x => x.AsXYZ()).ToList();
		}
		internal static System.Collections.Generic.List<XYZ> SortPointsByDistanceTo(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			if (xyz == null || direction == null || others == null || others.Count() <= 1)
				return others?.ToList();
			return xyz.AsVector3().SortPointsByDistanceTo(direction.AsVector3(), others.Select(x => x.AsVector3())).Select(x => x.AsXYZ()).ToList() ;
		}

		internal static System.Collections.Generic.IEnumerable<XYZ> SortAlongLine(this System.Collections.Generic.IEnumerable<XYZ> elements, Line line)
		{
			// Sorting keys are rounded float coordinates, but the returned sequence holds the
			// caller's original XYZ objects. When the guard is hit, the same sequence instance is
			// returned.
			if (elements == null || line == null || elements.Count() <= 1)
				return elements;
			return elements.SortInDirection(line.Direction.AsVector3(), x => x.AsVector3());
		}
		internal static System.Collections.Generic.IEnumerable<FamilyInstance> SortAlongLine(this System.Collections.Generic.IEnumerable<FamilyInstance> elements, Line line)
		{
			if (elements == null || line == null || elements.Count() <= 1)
				return elements;
			// The Location is cast to LocationPoint without a null check. Every instance must
			// therefore be point-based, or reading Point throws NullReferenceException while the
			// keys are computed.
			return elements.SortInDirection(line.Direction.AsVector3(), x => (x.Location as LocationPoint).Point.AsVector3());
		}
		internal static System.Collections.Generic.IEnumerable<T> SortAlongLine<T>(this System.Collections.Generic.IEnumerable<T> elements, Line line, System.Func<T, XYZ> getXyzCooridinate)
		{
			if (elements == null || line == null || elements.Count() <= 1 || getXyzCooridinate == null)
				return elements;
			// The selector's XYZ is converted per element only to build the sort key, so the
			// elements themselves are returned as given.
			return elements.SortInDirection(line.Direction.AsVector3(), x => getXyzCooridinate(x).AsVector3());
		}
		internal static System.Collections.Generic.IEnumerable<T> SortAlongLine<T>(this System.Collections.Generic.IEnumerable<T> elements, XYZ direction, System.Func<T, XYZ> getXyzCooridinate)
		{
			if (elements == null || direction == null || elements.Count() <= 1 || getXyzCooridinate == null)
				return elements;
			return elements.SortInDirection(direction.AsVector3(), x => getXyzCooridinate(x).AsVector3());
		}


		internal static System.Collections.Generic.IEnumerable<(T, XYZ)> SortAlongLine<T>(this System.Collections.Generic.IEnumerable<(T Value, XYZ Coordinate)> coordinateTuples, Line line)
		{
			if (coordinateTuples == null || line == null || coordinateTuples.Count() <= 1)
				return coordinateTuples;
			// Delegates to the direction overload, which repeats the same guard checks.
			return coordinateTuples.SortAlongLine(line.Direction);
		}

		internal static System.Collections.Generic.IEnumerable<(T, XYZ)> SortAlongLine<T>(this System.Collections.Generic.IEnumerable<(T Value, XYZ Coordinate)> coordinateTuples, XYZ direction)
		{
			if (coordinateTuples == null || direction == null || coordinateTuples.Count() <= 1)
				return coordinateTuples;
			// Unlike the key-selector overloads, each returned tuple carries a new XYZ rebuilt
			// from the rounded float, not the caller's original. The final Select makes the result
			// lazy.
			return coordinateTuples.Select(x => (x.Value, x.Coordinate.AsVector3())).SortInDirection(direction.AsVector3()).Select(x => (x.Item1, x.Item2.AsXYZ()));
		}




		internal static System.Collections.Generic.List<XYZ> SortPointsByDistanceTo_Signed(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			// Has no guard, unlike the unsigned overloads: xyz, direction and others must all be
			// non-null.
			return xyz.AsVector3().SortPointsByDistanceTo_Signed(direction.AsVector3(), others.Select(x=>x.AsVector3())).Select(x=>x.AsXYZ()).ToList();
		}
		internal static System.Collections.Generic.List<XYZ> SortPointsByDistanceTo_Signed(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.AsVector3().SortPointsByDistanceTo_Signed(line.Direction.AsVector3(), others.Select(x => x.AsVector3())).Select(x => x.AsXYZ()).ToList();
		}
		
		internal static System.Collections.Generic.List<XYZ> SortPointsInDirection(this System.Collections.Generic.IEnumerable<XYZ> xyzs, XYZ Direction)
		{
			// Has no null or empty guard, so xyzs and Direction must be non-null.
			return xyzs.Select(x=>x.AsVector3()).SortPointsOnLine(Direction.AsVector3()).Select(x=>x.AsXYZ()).ToList();
		}
		internal static System.Collections.Generic.List<XYZ> SortPointsOnLine(this System.Collections.Generic.IEnumerable<XYZ> xyzs, Line line)
		{
			// Null or empty input gives a new empty list before line is touched. Otherwise line
			// must be non-null.
			if (xyzs == null || xyzs.Count() == 0)
				return new System.Collections.Generic.List<XYZ>();
			return xyzs.Select(x=>x.AsVector3()).SortPointsOnLine(line.Direction.AsVector3()).Select(x => x.AsXYZ()).ToList();			
		}

		internal static XYZ GetFurthestPointFrom(this XYZ xyz, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			// Takes Last() of the ascending sort. An empty others throws
			// InvalidOperationException, and a single point is returned unchanged.
			return xyz.SortPointsByDistanceTo(others).Last();
		}
		internal static XYZ GetFurthestPointFrom(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.SortPointsByDistanceTo(direction, others).Last();
		}
		internal static XYZ GetFurthestPointFrom(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.GetFurthestPointFrom(line.Direction, others);
		}
		internal static XYZ GetFurthestPointFrom_Signed(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			// The result is whichever point the signed sort places last. Empty input throws in
			// Last().
			return xyz.SortPointsByDistanceTo_Signed(direction,others).Last();
		}
		internal static XYZ GetFurthestPointFrom_Signed(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.GetFurthestPointFrom_Signed(line.Direction, others);
		}

		internal static double GetFurthestDistanceTo(this XYZ xyz, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return ScalarFunctions.GetFurthestDistanceTo(xyz.AsVector3(), others.Select(x=>x.AsVector3()));
		}
		internal static double GetFurthestDistanceTo(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return ScalarFunctions.GetFurthestDistanceTo(xyz.AsVector3(), direction.AsVector3(), others.Select(x => x.AsVector3()));
		}
		internal static double GetFurthestDistanceTo(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.GetFurthestDistanceTo(line.Direction, others);
		}
		internal static double GetFurthestDistanceTo_Signed(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return ScalarFunctions.GetFurthestDistanceTo_Signed(xyz.AsVector3(),direction.AsVector3(), others.Select(x=>x.AsVector3()));
		}
		internal static double GetFurthestDistanceTo_Signed(this XYZ xyz, Line line, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.GetFurthestDistanceTo_Signed(line.Direction, others);
		}
		/// <summary>
		/// FirstOrDefault returns null for an empty others instead of throwing, unlike the
		/// GetFurthestPointFrom overloads.
		/// </summary>
		internal static XYZ GetClosestPointFrom(this XYZ xyz, XYZ direction, System.Collections.Generic.IEnumerable<XYZ> others)
		{
			return xyz.SortPointsByDistanceTo(direction, others).FirstOrDefault();
		}

		internal static double GetFurthestDistanceBetween(this System.Collections.Generic.IEnumerable<XYZ> xyzs, Line line)
		{
			return xyzs.GetFurthestDistanceBetween(line.Direction);
		}
		internal static double GetFurthestDistanceBetween(this System.Collections.Generic.IEnumerable<XYZ> xyzs, XYZ direction)
		{
			return ScalarFunctions.GetFurthestDistanceBetween(xyzs.Select(x=>x.AsVector3()), direction.AsVector3());
		}

		public static XYZ ProjectOnto(this XYZ coordinate, Autodesk.Revit.DB.Plane plane)
		{
			// The projection passes through AsXYZ, so an invalid projected vector comes back as
			// XYZ.Zero.
			return coordinate.AsVector3().ProjectOnto(plane.AsNumericsPlane()).AsXYZ();
		}
		public static XYZ ProjectOnto(this XYZ coordinate, Line line)
		{
			return coordinate.AsVector3().ProjectOnto(line.Direction.AsVector3(), line.Origin.AsVector3()).AsXYZ();
		}
		public static bool IsOnLine(this XYZ xyz, Line line, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			// Treats the line as infinite whatever its bounds are; use IsOnLineBound to respect
			// end points.
			return LogicalFunctions.IsOnLine_Infinite(xyz.AsVector3(), new InfiniteLine(line.Origin.AsVector3(), line.Direction.AsVector3()), tolerance);
		}

		public static bool IsOnLineBound(this XYZ xyz, Line line, Length tolerance)
		{
			// The Length indexer converts the tolerance to decimal feet, Revit's internal length
			// unit.
			return xyz.IsOnLineBound(line, tolerance[LengthUnits.DecimalFeet]);
		}
		public static bool IsOnLineBound(this XYZ xyz, Line line, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			// Tests for a point on the infinite line within tolerance.
			var a = LogicalFunctions.IsOnLine_Infinite(xyz.AsVector3(), new InfiniteLine(line.Origin.AsVector3(), line.Direction.AsVector3()), tolerance);
			// Unbound lines skip the end-point test, so both conditions reuse the same tolerance.
			var b = !line.IsBound || xyz.IsBetweenEndPoints(line, tolerance);
			return a && b;
		}

		/// <summary>
		/// The default of 1e-09 is far tighter than the on-line default. An unbound line always
		/// passes.
		/// </summary>
		public static bool IsBetweenEndPoints(this XYZ xyz, Line line, double tolerance = 1e-09)
		{
			if (!line.IsBound)
				return true;
			return xyz.AsVector3().IsBetweenPoints(line.GetEndPoint(0).AsVector3(), line.GetEndPoint(1).AsVector3(), tolerance);
		}

		public static bool IsOnPlane(this XYZ xyz, Autodesk.Revit.DB.Plane plane, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			return xyz.AsVector3().IsOnPlane(plane.AsNumericsPlane(), tolerance);
		}

		public static XYZ DirectionTo(this XYZ xyz, XYZ other)
		{
			// Any invalid vector produced by DirectionTo comes back as XYZ.Zero through AsXYZ.
			return xyz.AsVector3().DirectionTo(other.AsVector3()).AsXYZ();
		}
		public static XYZ DirectionTo(this XYZ xyz, XYZ other, Autodesk.Revit.DB.Plane plane)
		{
			return xyz.AsVector3().DirectionTo(other.AsVector3(), plane.AsNumericsPlane()).AsXYZ();
		}

		public static XYZ DirectionInPlane(this XYZ direction, Autodesk.Revit.DB.Plane plane)
		{
			return direction.AsVector3().DirectionInPlane(plane.AsNumericsPlane()).AsXYZ();
		}
		/// <summary>
		/// Computed in double without float conversion. l is the signed offset of the world origin
		/// from the plane, and pc is the plane point nearest the world origin. Example: for plane
		/// z=5 with normal (0,0,1) and direction (1,2,3), l=-5 and pc=(0,0,5). Then d=-2, the
		/// vector before subtracting pc is (1,2,5), and the result is (1,2,0). It assumes a unit
		/// Normal.
		/// </summary>
		public static XYZ DirectionInPlane_DoublePrecision(this XYZ direction, Autodesk.Revit.DB.Plane plane)
		{
			var l = plane.Normal.DotProduct(XYZ.Zero - plane.Origin);
			var pc = XYZ.Zero - l * plane.Normal;
			var d = plane.Normal.DotProduct(direction - plane.Origin);
			return direction - d * plane.Normal - pc;
		}

		public static XYZ GetPositiveDirectionByProjectBasis(this XYZ direction)
		{
			return direction.AsVector3().GetPositiveDirectionByProjectBasis().AsXYZ();
		}

		/// <summary>
		/// The default tolerance is angular (one degree in radians), unlike IsOrthogonalTo, whose
		/// default is a length constant.
		/// </summary>
		public static bool IsParallelTo(this XYZ xyz, XYZ other,double tolerance = BradeLia.Maths.Constants.OneDegree_Radians)
		{
			return xyz.AsVector3().IsParallelTo(other.AsVector3(), tolerance);
		}

		/// <summary>
		/// The length tolerance constant is passed through unchanged as the orthogonality
		/// tolerance.
		/// </summary>
		public static bool IsOrthogonalTo(this XYZ xyz, XYZ other, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			return xyz.AsVector3().IsOrthogonalTo(other.AsVector3(), tolerance);
		}

		public static Angle AngleTo(this XYZ direction, XYZ other)
		{
			return direction.AsVector3().AngleTo_Nearest(other.AsVector3());
		}

		/// <summary>
		/// Both vectors are normalized, so the dot product is -1 exactly when they point opposite
		/// ways. Example: (1,0,0) and (-2,0,0) give |-1+1| = 0, which is below 1e-06, so the result
		/// is true.
		/// </summary>
		public static bool IsAntidirected(this XYZ firtsDiraction, XYZ secondDiraction, double tolerance = 1e-06)
		{
			return System.Math.Abs(firtsDiraction.Normalize().DotProduct(secondDiraction.Normalize()) + 1) < tolerance;
		}

		public static XYZ GetNearestBasis(this XYZ xyz, XYZ elementDirection)
		{
			// elementDirection is wrapped in a VectorBasis_Revit before the nearest-basis search.
			return xyz.AsVector3().GetNearestBasis(new VectorBasis_Revit(elementDirection)).AsXYZ();
		}
		public static XYZ GetNearestBasis(this XYZ xyz, VectorBasis vectorBasis)
		{
			return xyz.AsVector3().GetNearestBasis(vectorBasis).AsXYZ();
		}
		public static XYZ GetNearestBasis(this XYZ xyz)
		{
			return xyz.AsVector3().GetNearestBasis().AsXYZ();
		}
		public static XYZ GetNearestBasis(this XYZ xyz, XYZ basis1, XYZ basis2, XYZ basis3)
		{
			return xyz.AsVector3().GetNearestBasis(basis1.AsVector3(), basis2.AsVector3(), basis3.AsVector3()).AsXYZ();
		}
		public static XYZ GetNearestDirection(this XYZ xyz, System.Collections.Generic.IEnumerable<XYZ> vectors)
		{
			// The candidate vectors are converted and materialized into a list before the search.
			return xyz.AsVector3().GetNearestDirection(vectors.Select(x => x.AsVector3()).ToList()).AsXYZ();
		}
		public static XYZ GetNearestParallelDirection(this XYZ xyz, XYZ other)
		{
			return xyz.AsVector3().GetNearestParallelDirection(other.AsVector3()).AsXYZ();
		}

		public static int OrthogonalProjectBasisCount(this XYZ direction,double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			return direction.AsVector3().OrthogonalProjectBasisCount(tolerance);
		}
		public static bool IsOrthogonalTo_AnyProjectBasis(this XYZ direction, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
		{
			return direction.AsVector3().IsOrthogonalTo_AnyProjectBasis(tolerance);
		}
		public static XYZ GetRandomOrthagonalDirection(this XYZ vector)
		{
			return vector.AsVector3().GetRandomOrthagonalVector().AsXYZ();
		}

		/// <summary>
		/// Uses the raw dot product without normalizing, so the tolerance scales with vector
		/// length. (1,0,0)·(0.0002,1,0)=0.0002 passes, but (10,0,0)·(0.002,10,0)=0.02 fails even
		/// though the angle is the same.
		/// </summary>
		public static bool IsPerpendicularTo(this XYZ sourceVector, XYZ vector, double tolerance = 0.01)
		{
			return System.Math.Abs(sourceVector.DotProduct(vector)) < tolerance;
		}

		/// <summary>
		/// Copies the double coordinates directly, with none of the rounding or float narrowing
		/// that AsVector3 applies.
		/// </summary>
		public static GenericCoordinate AsGenericCoordinate(this Autodesk.Revit.DB.XYZ point)
		{
			return new GenericCoordinate()
			{
				X = point.X,
				Y = point.Y,
				Z = point.Z
			};
		}
	}
}
