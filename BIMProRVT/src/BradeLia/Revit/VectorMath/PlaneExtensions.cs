/*
 * Creates and converts planes between Revit and System.Numerics. Plane creation pulls an origin
 * that lies beyond a fixed distance from XYZ.Zero back toward it, to stay within Revit's limits.
 * The conversions return default or null for a missing or zero-length normal. AsFace turns a
 * planar face into a geometry Face built from its straight edges.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.VectorMath
{
	using static BradeLia.Maths.Vectors.PlaneFunctions;

    internal static class PlaneExtensions
    {
        #region "Create Plane"

        internal static Plane CreateByNormalAndOrigin_Safe(XYZ normal, XYZ origin, bool preserveDistanceToOrigin = false)
        {
            Plane plane = null;
            XYZ fittedPointToOrigin = XYZ.Zero;
            try
            {
                
                double distanceFromOrigin = origin.DistanceTo(XYZ.Zero, normal);

                // This evaluates to 47,520 feet.
                int borderOffset = 3 * 2 * 132 * 60; //(in feet) 9 miles is 47.5k feet

                // An origin closer than 47,520 ft to XYZ.Zero is kept as is. Otherwise the origin
                // becomes a point on the normalized normal, at the smaller of 47,520 and the
                // normal-based distance.
                fittedPointToOrigin =
                 XYZ.Zero.DistanceTo(origin) < borderOffset ?
                 origin :
                 normal.Normalize() * Math.Min(borderOffset, distanceFromOrigin);
                
                if(preserveDistanceToOrigin)
                {
                    // When the caller needs the plane's offset kept, a change greater than 0.001
                    // ft caused by the fitting is logged, and null is returned instead of a
                    // shifted plane.
                    if (Math.Abs(fittedPointToOrigin.DistanceTo(XYZ.Zero, normal) - distanceFromOrigin) > 0.001)
                    {
                        string msg = $"Unable to create plane and preserve its distance to the origin due to Revit's Design Limits" +
                        $"\n provided origin: {distanceFromOrigin}' to XYZ.Zero <{origin.X}, {origin.Y}, {origin.Z}>" +
                        $"\n closest origin: {Math.Abs(fittedPointToOrigin.DistanceTo(XYZ.Zero, normal))}' to XYZ.Zero <{fittedPointToOrigin.X}, {fittedPointToOrigin.Y}, {fittedPointToOrigin.Z}>";
                        Log.Instance.Error(msg);
                        return null;
                    } 
                }
                plane = Plane.CreateByNormalAndOrigin(normal, fittedPointToOrigin);
            }
            catch (Exception exception)
            {
                string message = normal == null ? string.Empty : "Normal: " + normal + "; ";
                message += origin == null ? string.Empty : "Origin: " + origin + "; ";
                message += preserveDistanceToOrigin + "; ";
                Log.Instance.Error(exception, message);
            }
            return plane;
        }

        #endregion

        #region Formats

        internal static System.Numerics.Plane AsNumericsPlane(this Plane plane)
        {
            // A null plane or a zero normal yields the default numerics plane instead of a plane
            // built from a zero vector.
            if (plane == null || plane.Normal == XYZ.Zero) return default;
            return plane.Normal.AsVector3(9).CreatePlane_ByNormalAndOrigin(plane.Origin.AsVector3(9));
        }

        internal static Plane AsRevitPlane(this System.Numerics.Plane plane)
        {
            if (plane.Normal == System.Numerics.Vector3.Zero) return null;
            return Plane.CreateByNormalAndOrigin(plane.Normal.AsXYZ(), plane.Origin().AsXYZ());
        }

		#endregion

		internal static BradeLia.Maths.Geometry.Face AsFace(this PlanarFace planarFace)
        {
            var faceNormal = planarFace.FaceNormal.AsVector3(9);
            var faceOrigin = planarFace.Origin.AsVector3(9);

            System.Numerics.Plane p = faceNormal.CreatePlane_ByNormalAndOrigin(faceOrigin);

            // Edges from all loops are flattened into one list, and only Line edges are kept, so
            // arcs and other curved edges do not appear in the outline.
            List<Line> allLines = planarFace.GetEdgesAsCurveLoops().SelectMany(x => x).OfType<Line>().ToList();

            var outlineLines = allLines.Select(x => new LineSegment(x.GetEndPoint(0).AsVector3(9), x.GetEndPoint(1).AsVector3(9))).ToList();
            return new BradeLia.Maths.Geometry.Face(p, outlineLines);
        }

		
    }
}
