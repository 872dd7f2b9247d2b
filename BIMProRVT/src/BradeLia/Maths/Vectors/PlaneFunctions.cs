/*
 * Works with System.Numerics Plane values under a rule in which D is the plane's signed offset
 * from the world origin along its normal, so Origin() is Normal times D.
 * CreatePlane_ByNormalAndOrigin stores D in that form, and Project and IsOnPlane measure offsets
 * from Origin() along the normal. ProjectInto turns projected points into 2D coordinates on the
 * axes from GetOutwardDirection and GetUpwardDirection. VectorBasis also builds its second and
 * third axes from those two methods.
 */
using BradeLia.Maths.Geometry;
using System;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// builder for manipulating a plane
    /// </summary>
    internal static class PlaneFunctions
    {
        /// <summary>
        /// get the origin of the plane
        /// </summary>
        /// <param name="plane">plane input</param>
        /// <returns>a vector of the origin or D of the plane</returns>
        public static Vector3 Origin(this Plane plane)
        {
            // For a unit normal this is the point of the plane nearest the world origin, which may
            // not be the origin the plane was created from: normal (0,0,1) and origin (5,3,2) give
            // D 2 and Origin() (0,0,2).
            return plane.Normal * plane.D;
        }
        /// <summary>
        /// Project vector into plane
        /// </summary>
        /// <param name="plane">plane input</param>
        /// <param name="point">vertor to project</param>
        /// <returns>A vector that was projected into the plane</returns>
        public static Vector3 Project(this Plane plane, Vector3 point)
        {
            // This is the point's signed offset from the plane along the normal, and subtracting
            // the normal times that offset drops the point onto the plane for a unit normal:
            // normal (0,0,1), D 2 and point (1,1,5) give offset 3 and result (1,1,2).
            var distance = VectorFunctions.DotProduct(plane.Normal, point - plane.Origin());
            return point - (float)distance * plane.Normal;
        }
        /// <summary>
        /// Project vector onto plane
        /// </summary>
        /// <param name="point">vertor to project</param>
        /// <param name="plane">plane input</param>
        /// <returns>A vector that was projected into the plane</returns>
        public static Vector3 ProjectOnto(this Vector3 point, Plane plane)
        {
            return plane.Project(point);
        }

        /// <summary>
        /// Project 3d vector into coordinates that are inside plane (2D)
        /// </summary>
        /// <param name="plane">plane input</param>
        /// <param name="point">vertor to project</param>
        /// <returns>A vector 2D that was projected into the plane</returns>
        public static Vector2 ProjectInto(this Plane plane, Vector3 point)
        {
            var normalized = Vector3.Subtract(plane.Project(point), plane.Origin());
            // The 2D coordinates are dot products with the outward and upward directions, measured
            // from Origin(), so points that project to the same spot always map to the same
            // Vector2.
            var x = Vector3.Dot(normalized, GetOutwardDirection(plane));
            var y = Vector3.Dot(normalized, GetUpwardDirection(plane));
            return new Vector2(x, y);
        }

        /// <summary>
        /// Generate Outward Direction of a plane
        /// </summary>
        /// <param name="plane">plane input</param>
        /// <returns>A vector 3d of outward direction</returns>
        internal static Vector3 GetOutwardDirection(Plane plane)
        {
            // Crossing -Z with the normal gives a horizontal direction perpendicular to the
            // normal; normal (1,0,0) gives (0,-1,0).
            var outwardDirection = VectorFunctions.CrossProduct(-Vector3.UnitZ, plane.Normal);
            // A normal parallel to Z makes the cross product zero, so UnitY takes its place to
            // keep a usable axis.
            outwardDirection = outwardDirection.IsAlmostEqualTo_Point(Vector3.Zero) ? Vector3.UnitY : outwardDirection;
            return outwardDirection;
        }
        /// <summary>
        /// Generate Upward Direction of a plane
        /// </summary>
        /// <param name="plane">plane input</param>
        /// <returns>A vector 3d of upward direction</returns>
        internal static Vector3 GetUpwardDirection(Plane plane)
        {
            // The cross product is perpendicular to both the outward direction and the normal:
            // normal (1,0,0) with outward (0,-1,0) gives (0,0,1). That result then passes through
            // GetNearestParallelDirection with (1,1,1) as the first argument.
            var upwardDirection = VectorFunctions.CrossProduct(GetOutwardDirection(plane), plane.Normal);
            upwardDirection = VectorFunctions.GetNearestParallelDirection(new Vector3(1, 1, 1), upwardDirection);
            return upwardDirection;
        }
        /// <summary>
        /// Create a new plane
        /// </summary>
        /// <param name="normal">normal vector</param>
        /// <param name="origin">origin point</param>
        /// <returns>plane</returns>
        public static Plane CreatePlane_ByNormalAndOrigin(this Vector3 normal, Vector3 origin)
        {
            // D is the signed distance from the world origin to origin along the normal, which
            // Origin() turns back into a point on the plane.
            return new Plane(normal, (float)Vector3.Zero.DistanceTo_Signed(origin, normal));
        }
        /// <summary>
        /// Check a vector is on the plane
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="plane">plane</param>
        /// <param name="tolerance">If the vector's distance to the plane is smaller than this value, it's considered on the plane</param>
        internal static bool IsOnPlane(this Vector3 xyz, Plane plane, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // For a unit normal the absolute dot product is the point's distance from the plane;
            // the test is inclusive, so a distance equal to tolerance counts as on the plane.
            return Math.Abs(VectorFunctions.DotProduct(plane.Origin() - xyz, plane.Normal)) <= tolerance;
        }
        /// <summary>
        /// Convert a direc with arbitrary direction into direction exists in the plane
        /// </summary>
        /// <param name="direction">direction</param>
        /// <param name="plane">plane</param>
        public static Vector3 DirectionInPlane(this Vector3 direction, Plane plane)
        {
            return Vector3.Zero.DirectionTo(direction, plane);
        }
    }
}
