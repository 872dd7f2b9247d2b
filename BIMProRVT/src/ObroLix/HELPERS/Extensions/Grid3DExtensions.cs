/*
 * Fills a Grid3D's voxels with the integer ids of Revit elements whose sampled geometry falls in
 * them. The overloads resolve integer ids or ElementIds to elements and pass each element to the
 * single-element overload. That overload turns meshes, lines, solid edges, points and connector
 * origins into points and records the element id in the voxel at each point. Lines and edges are
 * sampled at steps of the grid's VoxelSize, so smaller voxels give denser sampling.
 */
using BradeLia.Geometry.Grid;
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using System.Linq;
using System.Collections.Generic;
using BradeLia.Revit.Utilities;

namespace ObroLix.HELPERS.Extensions
{
    internal static class Grid3DExtensions
    {

        internal static void PopulateGridByElement(this Grid3D grid, IEnumerable<int> elementIds, Document document)
        {
                    // Ids are resolved through the document lazily, one at a time, as the element
                    // overload enumerates them.
                    PopulateGridByElement(grid, elementIds.Select(x => document.GetElement(ElementIdUtils.New(x))));
        }

        internal static void PopulateGridByElement(this Grid3D grid, IEnumerable<ElementId> elementIds, Document document)
        {
            PopulateGridByElement(grid, elementIds.Select(x => document.GetElement(x)));
        }

        internal static void PopulateGridByElement(this Grid3D grid, IEnumerable<Element> elements)
        {
            foreach (Element element in elements)
            {
                PopulateGridByElement(grid, element);
            }
        }

        /// <summary>
        /// Mesh points take priority: when any mesh yields a point, this element's lines, points,
        /// solids and connectors are not sampled at all.
        /// </summary>
        internal static void PopulateGridByElement(this Grid3D grid, Element element)
        {
            IEnumerable<GeometryObject> geometryObjects = element.GetGeometryObjects();

            List<XYZ> coords = new List<XYZ>();

            List<XYZ> meshCoords = 
                geometryObjects.OfType<Mesh>()
                .SelectMany(p => getCoords(p, grid.VoxelSize)).ToList();

            if (meshCoords.Count > 0) coords = meshCoords;

            else 
            {
                IEnumerable<XYZ> pointCoords = geometryObjects.OfType<Point>()
                    .Select(p => p.Coord);

                // Only straight Line objects are sampled here; other curve types in the geometry
                // add no points.
                IEnumerable<XYZ> linesCoords =
                    geometryObjects.OfType<Line>()
                    .SelectMany(p => getCoords(p as Curve, grid.VoxelSize));

                IEnumerable<XYZ> solidsCoords =
                geometryObjects.OfType<Solid>()
                .SelectMany(p => getCoords(p, grid.VoxelSize));

                IEnumerable<XYZ> connectorCoords =
                BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(element, true)
                .Select(p => p.Origin);

                coords = 
                    connectorCoords
                    .Concat(pointCoords)
                    .Concat(linesCoords)
                    .Concat(solidsCoords)
                    .ToList();
            }

            foreach (XYZ coord in coords)
            {
                // The voxel is looked up by the raw X, Y, Z coordinates; turning them into a voxel
                // is left to the VoxelPool indexer.
                Voxel3D voxel = grid.VoxelPool[new List<double> { coord.X, coord.Y, coord.Z }];
                // Checking Contents first keeps each element id at most once per voxel, since many
                // sampled points usually land in the same voxel.
                if (!voxel.Contents.Contains(element.Id.GetValue_Integer())) voxel.Contents.Add(element.Id.GetValue_Integer());
            }

        }

        /// <summary>
        /// Gives a point centred in X and Y but on the voxel's lower face in Z; for example X = 2,
        /// Z = 3 and VoxelSize 0.5 give X 1.25 and Z 1.5.
        /// </summary>
        static XYZ getVoxelOrigin(Voxel3D voxel3D)
        {
            return new XYZ(
                (voxel3D.X + 0.5) * voxel3D.Grid.VoxelSize,
                (voxel3D.Y + 0.5) * voxel3D.Grid.VoxelSize,
                 voxel3D.Z * voxel3D.Grid.VoxelSize);
                
        }

        /// <summary>
        /// Samples each edge of the solid, then adds whatever the Face overload yields for each
        /// face.
        /// </summary>
        static IEnumerable<XYZ> getCoords(Solid solid, float precision)
        {
            List<XYZ> coords = new List<XYZ>();
            foreach (Edge edge in solid.Edges)
            {
                IEnumerable<XYZ> edgeCoords = getCoords(edge.AsCurve(), precision);
                coords.AddRange(edgeCoords);
            }
            
            foreach (Face face in solid.Faces)
            {
                IEnumerable<XYZ> faceCoords = getCoords(face, precision);
                coords.AddRange(faceCoords);
            }

            return coords;
        }

        static IEnumerable<XYZ> getCoords(Mesh mesh, float precision)
        {
            List<XYZ> coords = new List<XYZ>();

            foreach (XYZ vertex in mesh.Vertices)
            {
                coords.Add(vertex);
            }

            // Triangle edges no longer than 0.01 are skipped, so tiny or collapsed edges do not
            // add repeated points.
            double dMin = 0.01;

            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                try
                {
                    var triangleCoords = mesh.get_Triangle(i);
                    var coord0 = triangleCoords.get_Vertex(0);
                    var coord1 = triangleCoords.get_Vertex(1);
                    var coord2 = triangleCoords.get_Vertex(2);

                    //these checks are here to not repeat if lines are too small or are just a point
                    if (coord0.DistanceTo(coord1) > dMin)
                    {
                        IEnumerable<XYZ> line1Coords = getCoords(Line.CreateBound(coord0, coord1), precision);
                        coords.AddRange(line1Coords);
                    }

                    if (coord1.DistanceTo(coord2) > dMin)
                    {
                        IEnumerable<XYZ> line2Coords = getCoords(Line.CreateBound(coord1, coord2), precision);
                        coords.AddRange(line2Coords);
                    }

                    if (coord2.DistanceTo(coord0) > dMin)
                    {
                        IEnumerable<XYZ> line3Coords = getCoords(Line.CreateBound(coord2, coord0), precision);
                        coords.AddRange(line3Coords);
                    }
                }

                catch (System.Exception ex)
                {
                    // On the first failing triangle the loop stops, and the points gathered so
                    // far, including every mesh vertex, are still returned.
                    BradeLia.Logging.Log.Instance.Error(ex);
                    break;
                }

            }
            return coords;

        }
        
        /// <summary>
        /// Steps along the curve by precision in length units, dividing by the curve length to get
        /// a normalized parameter from 0 to 1. The do-while always takes the start point, even on a
        /// curve shorter than precision. For length 1.0 and precision 0.4, samples fall at 0, 0.4
        /// and 0.8 of the length, then the end point is added.
        /// </summary>
        static IEnumerable<XYZ> getCoords(Curve curve, float precision)
        {
            List<XYZ> coords = new List<XYZ>();

            double i = 0;
            do
            {
                XYZ coord = curve.Evaluate(i / curve.Length, true);
                if (coord != null) coords.Add(coord);
                i += precision;
            }
            while (i < curve.Length);

             coords.Add(curve.GetEndPoint(1));

            return coords;
        }

        /// <summary>
        /// Faces yield no points, so a solid is represented only by its sampled edges.
        /// </summary>
        static IEnumerable<XYZ> getCoords(Face face, float precision)
        {
            return new List<XYZ>();
        }

    }
}
