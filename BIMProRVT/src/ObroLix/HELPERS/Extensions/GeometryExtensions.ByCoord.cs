using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// The geometry lookups the reference methods use: a point is measured to its coordinate, a
    /// curve to its nearest point and a planar face to its plane.
    /// </summary>
    internal static partial class GeometryExtensions
    {
        /// <summary>
        /// The first geometry lying within the tolerance of the coordinate, or null.
        /// </summary>
        public static T GetGeometryByCoord<T>(this IEnumerable<T> geometry, XYZ coordinate, double tolerance = 0.001) where T : GeometryObject
        {
            return geometry.Where(p => p != null).FirstOrDefault(p => distanceTo(p, coordinate) < tolerance);
        }

        /// <summary>
        /// The geometry nearest to the coordinate, or null when there is none.
        /// </summary>
        public static T GetClosestGeometryByCoord<T>(this IEnumerable<T> geometry, XYZ coordinate) where T : GeometryObject
        {
            return geometry.Where(p => p != null).OrderBy(p => distanceTo(p, coordinate)).FirstOrDefault();
        }

        /// <summary>
        /// Looks through the faces of the solids for the first face of type TFace within the
        /// tolerance of the coordinate.
        /// </summary>
        public static TFace GetGeometryByCoord<TSolid, TFace>(this IEnumerable<TSolid> solids, XYZ coordinate, double tolerance = 0.001)
            where TSolid : Solid
            where TFace : Face
        {
            return solids.Where(p => p != null).SelectMany(p => p.Faces.OfType<TFace>()).GetGeometryByCoord(coordinate, tolerance);
        }

        private static double distanceTo(GeometryObject geometry, XYZ coordinate)
        {
            switch (geometry)
            {
                case Point point:
                    return point.Coord.DistanceTo(coordinate);
                case Curve curve:
                    return curve.Distance(coordinate);
                case PlanarFace face:
                    return Math.Abs(face.FaceNormal.DotProduct(coordinate - face.Origin));
                default:
                    return double.MaxValue;
            }
        }
    }
}
