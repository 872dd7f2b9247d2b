/*
 * Converts Revit meshes into a plain mesh model, and finds the point, line, line end or planar
 * face in a set of Revit geometry that lies nearest a coordinate so its Reference can be used for
 * dimensioning. Public lookups come in pairs: the ...ByCoord forms accept a match only within a
 * tolerance in feet, while the GetClosest... forms return the nearest candidate at any distance.
 * The two dimensioning entry points split a mixed geometry list by object type and dispatch on a
 * type string from GeometryObjectTypes to one of these lookups. The closest-match entry point
 * first keeps only lines and faces whose origin and direction exactly equal the requested ones.
 * Unrecognised type strings yield null.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using BradeLia.Revit.VectorMath;
using ObroLix.BRADELIA.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// Generic extension methods for extracting geometry from arbitrary documents.
    /// </summary>
    internal static partial class GeometryExtensions
    {
        /// <summary>
        /// Copies a Revit mesh into a MeshModel. The shared vertex list is kept, and each triangle
        /// also gets its own three vertex positions rather than indices into that list, so a vertex
        /// used by several triangles is stored once per triangle.
        /// </summary>
        internal static MeshModel ToMeshModel(this Autodesk.Revit.DB.Mesh mesh)
        {
            var meshModel = new MeshModel();

            meshModel.Vertices = mesh.Vertices.Select(p => p.AsVector3()).ToList();
            meshModel.Triangles = new List<MeshTriangleModel>();

            // Triangles are added in Revit's index order, so triangle i of the model corresponds
            // to get_Triangle(i).
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var meshTriangle = mesh.get_Triangle(i);

                var meshTriangleModel = new MeshTriangleModel
                {
                    Vertices = new List<System.Numerics.Vector3>
                    {
                        meshTriangle.get_Vertex(0).AsVector3(),
                        meshTriangle.get_Vertex(1).AsVector3(),
                        meshTriangle.get_Vertex(2).AsVector3()
                    }
                };

                meshModel.Triangles.Add(meshTriangleModel);
            }

            return meshModel;
        }

        /// <summary>
        /// Returns the point closest to the given coordinates, if it lies within the
        /// tolerance (0.001 feet / 0.305 mm by default).
        /// </summary>
        /// <param name="tolerance">Tolerance in feet.</param>
        private static Point getPointByCoord(this IEnumerable<Point> points, XYZ coordinate, double tolerance = 0.001)
        {
            // Finds the nearest point first and only then applies the tolerance. For example, with
            // the default 0.001, a nearest point 0.0005 ft away is returned, while one 0.002 ft
            // away gives null even though it is the closest.
            var point = points.getClosestPointByCoord(coordinate);

            if (point == null || point.Coord.DistanceTo(coordinate) > tolerance)
                return null;

            return point;
        }

        private static Point getClosestPointByCoord(this IEnumerable<Point> points, XYZ coordinate)
        {
            // On an empty sequence this returns null; OrderBy is stable, so when two points are
            // equally distant the one earlier in the sequence wins.
            if (points.Count() == 0) return null;
            return points.OrderBy(p => p.Coord.DistanceTo(coordinate)).FirstOrDefault();
        }

        private static Autodesk.Revit.DB.Line getLineByEndCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate, double tolerance = 0.001)
        {
            // The candidate is the line whose start or end lies nearest the coordinate; it is
            // accepted if its Origin is within tolerance or, for a bound line, its end point 1 is.
            var line = lines.getClosestLineByEndCoord(coordinate);

            if (line == null)
                return null;
            if (line.Origin.DistanceTo(coordinate) <= tolerance)
                return line;
            if (line.IsBound && line.GetEndPoint(1).DistanceTo(coordinate) <= tolerance)
                return line;
            
            return null;
        }

        private static Autodesk.Revit.DB.Line getClosestLineByEndCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate)
        {
            // Materialises the sequence once, reusing it when it is already a list, because it is
            // enumerated twice below.
            IList<Autodesk.Revit.DB.Line> pLine = lines as IList<Autodesk.Revit.DB.Line> ?? lines.ToList();
            var originPoint = pLine.OrderBy(p => p.Origin.DistanceTo(coordinate)).FirstOrDefault();
            // Only bound lines have an end point 1, so unbound lines compete only through their
            // Origin.
            var endPoint = pLine.Where(p => p.IsBound).OrderBy(p => p.GetEndPoint(1).DistanceTo(coordinate)).FirstOrDefault();

            if (originPoint != null && endPoint != null)
            {
                // Compares the best start-side candidate with the best end-side candidate; the
                // comparison is strict, so an exact tie returns the end-side line.
                if (originPoint.GetEndPoint(0).DistanceTo(coordinate) < endPoint.GetEndPoint(1).DistanceTo(coordinate))
                    return originPoint;
                return endPoint;
            }

            if (originPoint != null)
                return originPoint;
            if (endPoint != null)
                return endPoint;
            return null;
        }

        private static PlanarFace getFaceByCoord(this IEnumerable<Solid> solids, XYZ coordinate, double tolerance = 0.001)
        {
            if (solids.Count() == 0) return null;
            // Flattens every solid's faces, keeping only planar ones, and passes the
            // List<PlanarFace> to the PlanarFace overload; non-planar faces can never match.
            return solids.SelectMany(p => p.Faces.OfType<PlanarFace>().ToList()).ToList().getFaceByCoord(coordinate, tolerance);

        }

        private static PlanarFace getClosestFaceByCoord(this IEnumerable<Solid> solids, XYZ coordinate)
        {
            if (solids.Count() == 0) return null;
            return solids.SelectMany(p => p.Faces.OfType<PlanarFace>()).ToList().getClosestFaceByCoord(coordinate);
        }
      
        private static PlanarFace getFaceByCoord(this IEnumerable<PlanarFace> planarFaces, XYZ coordinate, double tolerance = 0.001)
        {
            var face = planarFaces.getClosestFaceByCoord(coordinate);

            // Distance is measured to the face's Origin, not to the nearest point on its surface,
            // so a coordinate inside a large face but far from its Origin is rejected.
            if (face == null || face.Origin.DistanceTo(coordinate) > tolerance)
                return null;

            return face;
        }

        private static PlanarFace getClosestFaceByCoord(this IEnumerable<PlanarFace> planarFaces, XYZ coordinate)
        {
            if (planarFaces.Count() == 0) return null;
            return planarFaces.OrderBy(p => p.Origin.DistanceTo(coordinate)).FirstOrDefault();
        }

        #region Reference Methods
        /* 
         * The Get...ReferenceByCoord methods return a result only if the element references
         * are within the given tolerance of the coordinates specified (0.001 feet by default).
         * 
         * The GetClosest...ReferenceByCoord methods for points, lines and faces return the closest
         * element reference from the coordinates specified, if there is any.
         */

        public static Reference GetPointReferenceByCoord(this IEnumerable<Point> points, XYZ coordinate, double tolerance = 0.001)
        {
            // Returns the Reference of the point found by GetGeometryByCoord, or null when it
            // finds none.
            return points.GetGeometryByCoord<Point>(coordinate, tolerance)?.Reference;
        }

        public static Reference GetClosestPointReferenceByCoord(this IEnumerable<Point> points, XYZ coordinate)
        {
            return points.GetClosestGeometryByCoord<Point>(coordinate)?.Reference;
        }


        public static Reference GetLineEndReferenceByCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate, double tolerance = 0.001)
        {
            var line = lines.GetGeometryByCoord<Autodesk.Revit.DB.Line>(coordinate, tolerance);

            if (line == null)
                return null;

            // End 0 is tested before end 1, so on a line shorter than the tolerance end 0 wins.
            // These checks use a strict comparison, so a distance exactly equal to the tolerance
            // does not match here.
            if (line.GetEndPoint(0).DistanceTo(coordinate) < tolerance)
                return line.GetEndPointReference(0);

            if (line.GetEndPoint(1).DistanceTo(coordinate) < tolerance)
                return line.GetEndPointReference(1);

            // Reached when the line found is within tolerance of the coordinate but neither of its
            // ends is.
            return null;
        }

        public static Reference GetClosestLineEndReferenceByCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate)
        {
            var line = lines.GetClosestGeometryByCoord<Autodesk.Revit.DB.Line>(coordinate);

            if (line != null)
            {
                // Picks whichever end is nearer; for ends 2 ft and 3 ft away, end 0 is returned,
                // and an exact tie returns end 1.
                if (line.GetEndPoint(0).DistanceTo(coordinate) < line.GetEndPoint(1).DistanceTo(coordinate))
                    return line.GetEndPointReference(0);
                return line.GetEndPointReference(1);
            }
            return null;
        }

        public static Reference GetLineReferenceByCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate, double tolerance = 0.001)
        {
            var line = lines.GetGeometryByCoord<Autodesk.Revit.DB.Line>(coordinate, tolerance);
            return line?.Reference;
        }

        public static Reference GetClosestLineReferenceByCoord(this IEnumerable<Autodesk.Revit.DB.Line> lines, XYZ coordinate)
        {
            var line = lines.GetClosestGeometryByCoord<Autodesk.Revit.DB.Line>(coordinate);
            return line?.Reference;
        }

        public static Reference GetFaceReferenceByCoord(this IEnumerable<Solid> solids, XYZ coordinate, double tolerance = 0.001)
        {
            var face = solids.GetGeometryByCoord<Solid, PlanarFace>(coordinate, tolerance);
            return face?.Reference;
        }

        public static Reference GetClosestFaceReferenceByCoord(this IEnumerable<Solid> solids, XYZ coordinate)
        {
            // Uses the private helper, which searches only planar faces of the solids and ignores
            // any tolerance.
            var face = solids.getClosestFaceByCoord(coordinate);
            return face?.Reference;
        }

        public static Reference GetFaceReferenceByCoord(this IEnumerable<PlanarFace> faces, XYZ coordinate, double tolerance = 0.001)
        {
            // The value returned here is a PlanarFace despite the variable name.
            var solid = faces.GetGeometryByCoord<PlanarFace>(coordinate, tolerance);
            return solid?.Reference;
        }

        public static Reference GetClosestFaceReferenceByCoord(this IEnumerable<PlanarFace> faces, XYZ coordinate)
        {
            var solid = faces.getClosestFaceByCoord(coordinate);
            return solid?.Reference;
        }

        public static Reference GetReferenceForDimensioning(
            this IEnumerable<GeometryObject> geometry,
            Document doc, XYZ coordinate,
            string geometryObjectType,
            XYZ geometryOrigin,
            XYZ geometryDirection,
            double tolerance = 0.001)
        {
            // Splits the mixed geometry by runtime type; objects of any other type are ignored.
            var gLines = geometry.OfType<Autodesk.Revit.DB.Line>().ToList();
            var gSolids = geometry.OfType<Solid>().ToList();
            var gPoints = geometry.OfType<Autodesk.Revit.DB.Point>().ToList();


            // The type names are matched with when-guards on string equality, which allows
            // comparing against values that need not be compile-time constants. The match is
            // case-sensitive, and an unknown name returns null.
            switch (geometryObjectType)
            {
                case var _ when geometryObjectType == GeometryObjectTypes.Line:
                    return gLines.GetLineReferenceByCoord(coordinate, tolerance);

                case var _ when geometryObjectType == GeometryObjectTypes.LineEnd0:
                // Both line-end names use the same lookup, which returns whichever end is within
                // tolerance, not necessarily the end that was named.
                case var _ when geometryObjectType == GeometryObjectTypes.LineEnd1:
                    return gLines.GetLineEndReferenceByCoord(coordinate, tolerance);

                case var _ when geometryObjectType == GeometryObjectTypes.PlanarFace:
                    return gSolids.GetFaceReferenceByCoord(coordinate, tolerance);

                case var _ when geometryObjectType == GeometryObjectTypes.Point:
                    return gPoints.GetPointReferenceByCoord(coordinate, tolerance);

                default:
                    return null;
            }
        }

        public static Reference GetClosestReferenceForDimensioning(
            this IEnumerable<GeometryObject> geometry,
            Document doc, XYZ coordinate,
            string geometryObjectType,
            XYZ geometryOrigin,
            XYZ geometryDirection)
        {
            // First do the dimensioning we can do using the origin/direction as identfier characteristics, as this is a more fixed (and therefore reliable) way of getting the dimension point.
            var gLines = geometry.OfType<Autodesk.Revit.DB.Line>().Where(p => p.Origin.AsVector3().Equals(geometryOrigin.AsVector3()) && p.Direction.AsVector3().Equals(geometryDirection.AsVector3())).ToList();
            // Faces are matched on both Origin and FaceNormal, and lines on Origin and Direction.
            // The comparison is exact equality of the converted vectors, so an origin differing by
            // any rounding error excludes that face or line.
            var gSolids = geometry.OfType<Solid>().SelectMany(p => p.Faces.OfType<PlanarFace>()).Where(p => p.Origin.AsVector3().Equals(geometryOrigin.AsVector3()) && p.FaceNormal.AsVector3().Equals(geometryDirection.AsVector3())).ToList();
            // Points are not filtered by origin or direction; the nearest point is chosen from all
            // of them.
            var gPoints = geometry.OfType<Autodesk.Revit.DB.Point>().ToList();


            // When the origin/direction filter leaves no lines or faces, the closest lookups
            // receive empty lists and the result is null.
            switch (geometryObjectType)
            {
                case var _ when geometryObjectType == GeometryObjectTypes.Line:
                        return gLines.GetClosestLineReferenceByCoord(coordinate);

                case var _ when geometryObjectType == GeometryObjectTypes.LineEnd0:
                case var _ when geometryObjectType == GeometryObjectTypes.LineEnd1:
                        return gLines.GetClosestLineEndReferenceByCoord(coordinate);

                case var _ when geometryObjectType == GeometryObjectTypes.PlanarFace:
                        // gSolids holds planar faces, so this calls the PlanarFace overload.
                        return gSolids.GetClosestFaceReferenceByCoord(coordinate);

                case var _ when geometryObjectType == GeometryObjectTypes.Point:
                        return gPoints.GetClosestPointReferenceByCoord(coordinate);

                default:
                    return null;
            }

        }
        #endregion
    }
}
