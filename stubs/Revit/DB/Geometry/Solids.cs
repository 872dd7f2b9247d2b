// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A closed body. The stand-in keeps no boundary faces: a solid knows its volume, its surface area and
    /// the box around it, as worked out by whatever made it.
    /// </summary>
    public class Solid : GeometryObject
    {
        internal Solid(double volume, double surfaceArea, XYZ min, XYZ max)
        {
            Volume = volume;
            SurfaceArea = surfaceArea;
            Min = min;
            Max = max;
        }

        public double Volume { get; }
        public double SurfaceArea { get; }
        /// <summary>
        /// Faces and Edges start empty here, unlike Revit, where a solid lists the faces and edges
        /// of its boundary; only BRepBuilder.GetResult fills Edges in this stub, and nothing ever
        /// fills Faces.
        /// </summary>
        public FaceArray Faces { get; } = new FaceArray();
        public EdgeArray Edges { get; } = new EdgeArray();

        internal XYZ Min { get; }
        internal XYZ Max { get; }

        public BoundingBoxXYZ GetBoundingBox() => new BoundingBoxXYZ { Min = Min, Max = Max };

        /// <summary>No segment is found: the stand-in's solids hold no boundary to cut a curve with.</summary>
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options) => new SolidCurveIntersection();
    }

    public class Point : GeometryObject
    {
        public XYZ Coord { get; internal set; } = XYZ.Zero;
        public Reference Reference { get; internal set; }

        public static Point Create(XYZ coord) => new Point { Coord = coord };
    }

    /// <summary>The geometry of an element: a list of geometry objects.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects = new List<GeometryObject>();

        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            _objects.AddRange(objects);
        }

        /// <summary>A copy with the curves, points, solids and instances moved by transform.</summary>
        public GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(_objects.Select(o => GeometryTransforms.Transformed(o, transform)));

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A placed copy of a symbol's geometry.</summary>
    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            SymbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; }

        public GeometryElement SymbolGeometry { get; }

        public GeometryElement GetSymbolGeometry() => SymbolGeometry;

        public GeometryElement GetInstanceGeometry() => SymbolGeometry.GetTransformed(Transform);

        public GeometryElement GetInstanceGeometry(Transform transform) => SymbolGeometry.GetTransformed(transform);
    }

    internal static class GeometryTransforms
    {
        internal static GeometryObject Transformed(GeometryObject geometryObject, Transform transform)
        {
            switch (geometryObject)
            {
                case Curve curve:
                    return curve.CreateTransformed(transform);
                case Point point:
                    return new Point { Coord = transform.OfPoint(point.Coord), Reference = point.Reference, Visibility = point.Visibility };
                case Solid solid:
                    return SolidUtils.CreateTransformed(solid, transform);
                case GeometryInstance instance:
                    return new GeometryInstance(instance.SymbolGeometry, transform.Multiply(instance.Transform));
                default:
                    return geometryObject;
            }
        }
    }

    public enum ViewDetailLevel
    {
        Coarse,
        Medium,
        Fine
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }

    public class SolidOptions
    {
        /// <summary>
        /// The material and graphics style ids are ignored in this stub, unlike Revit, which
        /// assigns them to the solid created with these options.
        /// </summary>
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId)
        {
        }
    }

    public enum SolidCurveIntersectionMode
    {
        CurveSegmentsInside
    }

    public class SolidCurveIntersectionOptions
    {
        public SolidCurveIntersectionMode ResultType { get; set; }
    }

    public class SolidCurveIntersection
    {
        /// <summary>
        /// Always 0 in this stub, unlike Revit, where it counts the segments of the curve that lie
        /// inside the solid.
        /// </summary>
        public int SegmentCount => 0;
    }

    public static class SolidUtils
    {
        /// <summary>The solid moved by transform: the box is that of the moved corners, the volume scales by the determinant.</summary>
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            var corners = new List<XYZ>();
            foreach (double x in new[] { solid.Min.X, solid.Max.X })
            foreach (double y in new[] { solid.Min.Y, solid.Max.Y })
            foreach (double z in new[] { solid.Min.Z, solid.Max.Z })
            {
                corners.Add(transform.OfPoint(new XYZ(x, y, z)));
            }
            double scale = Math.Abs(transform.Determinant);
            var (min, max) = SolidMaths.Box(corners);
            return new Solid(solid.Volume * scale, solid.SurfaceArea * Math.Pow(scale, 2.0 / 3.0), min, max);
        }

        /// <summary>The stand-in keeps a solid as one piece.</summary>
        public static IList<Solid> SplitVolumes(Solid solid) => new List<Solid> { solid };
    }

    public enum BooleanOperationsType
    {
        Union
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>The union holds both boxes; its volume and area are the sums (an overlap is not taken off).</summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            var (min, max) = SolidMaths.Box(new[] { solid0.Min, solid0.Max, solid1.Min, solid1.Max });
            return new Solid(solid0.Volume + solid1.Volume, solid0.SurfaceArea + solid1.SurfaceArea, min, max);
        }
    }

    /// <summary>Solids from profiles; each keeps the volume, area and box that its profiles give.</summary>
    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) =>
            CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist, null);

        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options)
        {
            XYZ offset = extrusionDir.Normalize().Multiply(extrusionDist);
            var profile = new SolidMaths.Profile(profileLoops);
            double volume = Math.Abs(profile.Normal.DotProduct(offset)) * profile.Area;
            double sides = profile.Segments.Sum(s => s.end.Subtract(s.start).CrossProduct(offset).GetLength());
            var points = profile.Points.Concat(profile.Points.Select(p => p.Add(offset))).ToList();
            var (min, max) = SolidMaths.Box(points);
            return new Solid(volume, 2 * profile.Area + sides, min, max);
        }

        /// <summary>By Pappus: each loop's area (and each segment's length) times the path of its centroid about the axis.</summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle) =>
            CreateRevolvedGeometry(coordinateFrame, profileLoops, startAngle, endAngle, null);

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle, SolidOptions options)
        {
            double angle = Math.Abs(endAngle - startAngle);
            XYZ origin = coordinateFrame.Origin;
            XYZ axis = coordinateFrame.BasisZ.Normalize();
            double Radius(XYZ point)
            {
                XYZ v = point.Subtract(origin);
                return v.Subtract(axis.Multiply(v.DotProduct(axis))).GetLength();
            }
            var profile = new SolidMaths.Profile(profileLoops);
            double volume = profile.Loops.Sum(l => l.sign * l.area * Radius(l.centroid)) * angle;
            double area = profile.Segments.Sum(s => s.start.DistanceTo(s.end) * Radius(s.start.Add(s.end).Divide(2))) * angle;
            if (angle < 2 * Math.PI - 1.0e-9)
            {
                area += 2 * profile.Area;
            }
            var points = new List<XYZ>();
            int steps = Math.Max(1, (int)Math.Ceiling(angle / (Math.PI / 36)));
            for (int i = 0; i <= steps; i++)
            {
                var rotation = Transform.CreateRotationAtPoint(axis, startAngle + (endAngle - startAngle) * i / steps, origin);
                points.AddRange(profile.Points.Select(rotation.OfPoint));
            }
            var (min, max) = SolidMaths.Box(points);
            return new Solid(Math.Abs(volume), area, min, max);
        }

        /// <summary>The profile's area times the path's length; the box is the path's, widened by the profile's reach.</summary>
        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops)
        {
            var profile = new SolidMaths.Profile(profileLoops);
            double pathLength = sweepPath.GetExactLength();
            double perimeter = profile.Segments.Sum(s => s.start.DistanceTo(s.end));
            List<XYZ> pathPoints = sweepPath.SelectMany(c => SolidMaths.Points(c)).ToList();
            XYZ attachment = sweepPath.ElementAt(pathAttachmentCrvIdx).Evaluate(pathAttachmentParam, false);
            double reach = profile.Points.Select(p => p.DistanceTo(attachment)).DefaultIfEmpty(0).Max();
            var (min, max) = SolidMaths.Box(pathPoints);
            XYZ widen = new XYZ(reach, reach, reach);
            bool closedPath = pathPoints.Count > 1 && pathPoints.First().IsAlmostEqualTo(pathPoints.Last());
            return new Solid(profile.Area * pathLength, perimeter * pathLength + (closedPath ? 0 : 2 * profile.Area),
                min.Subtract(widen), max.Add(widen));
        }

        /// <summary>Each pair of neighbouring profiles adds a frustum: h / 3 * (A1 + A2 + sqrt(A1 * A2)).</summary>
        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions solidOptions)
        {
            var profiles = profileLoops.Select(l => new SolidMaths.Profile(new[] { l })).ToList();
            double volume = 0;
            for (int i = 1; i < profiles.Count; i++)
            {
                SolidMaths.Profile a = profiles[i - 1], b = profiles[i];
                double height = Math.Abs(b.Loops[0].centroid.Subtract(a.Loops[0].centroid).DotProduct(a.Normal));
                volume += height / 3 * (a.Area + b.Area + Math.Sqrt(a.Area * b.Area));
            }
            var (min, max) = SolidMaths.Box(profiles.SelectMany(p => p.Points));
            // The loft's surface area is left at 0 in this stub, unlike Revit, where SurfaceArea
            // is the area of the lofted solid's faces.
            return new Solid(volume, 0, min, max);
        }
    }

    /// <summary>Areas, centroids and boxes of planar profiles, from their curves cut into short straight pieces.</summary>
    internal static class SolidMaths
    {
        internal static IEnumerable<XYZ> Points(Curve curve) => curve.Tessellate();

        internal static (XYZ min, XYZ max) Box(IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            if (list.Count == 0)
            {
                return (XYZ.Zero, XYZ.Zero);
            }
            return (new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }

        internal class Profile
        {
            internal Profile(IEnumerable<CurveLoop> loops)
            {
                var vectorAreas = new List<XYZ>();
                var loopPoints = new List<List<XYZ>>();
                foreach (CurveLoop loop in loops)
                {
                    var points = loop.SelectMany(c => SolidMaths.Points(c)).ToList();
                    for (int i = 1; i < points.Count; i++)
                    {
                        Segments.Add((points[i - 1], points[i]));
                    }
                    Points.AddRange(points);
                    loopPoints.Add(points);
                    vectorAreas.Add(Fan(points).Aggregate(XYZ.Zero, (sum, t) => sum.Add(t.vectorArea)));
                }
                if (vectorAreas.Count == 0)
                {
                    return;
                }
                // The largest loop is the outline; the others are holes in it.
                int outer = vectorAreas.IndexOf(vectorAreas.OrderByDescending(v => v.GetLength()).First());
                Normal = vectorAreas[outer].IsZeroLength() ? XYZ.BasisZ : vectorAreas[outer].Normalize();
                for (int i = 0; i < loopPoints.Count; i++)
                {
                    XYZ loopNormal = vectorAreas[i].Normalize();
                    XYZ weighted = XYZ.Zero;
                    double total = 0;
                    foreach (var (vectorArea, centroid) in Fan(loopPoints[i]))
                    {
                        double signed = vectorArea.DotProduct(loopNormal);
                        weighted = weighted.Add(centroid.Multiply(signed));
                        total += signed;
                    }
                    XYZ loopCentroid = Math.Abs(total) < 1.0e-12 ? loopPoints[i].FirstOrDefault() ?? XYZ.Zero : weighted.Divide(total);
                    Loops.Add((vectorAreas[i].GetLength(), loopCentroid, i == outer ? 1 : -1));
                }
            }

            internal List<(double area, XYZ centroid, int sign)> Loops { get; } = new List<(double, XYZ, int)>();
            internal List<(XYZ start, XYZ end)> Segments { get; } = new List<(XYZ, XYZ)>();
            internal List<XYZ> Points { get; } = new List<XYZ>();
            internal XYZ Normal { get; } = XYZ.BasisZ;
            internal double Area => Math.Max(0, Loops.Sum(l => l.sign * l.area));

            /// <summary>The triangles from the first point: each one's vector area and centroid.</summary>
            private static IEnumerable<(XYZ vectorArea, XYZ centroid)> Fan(List<XYZ> points)
            {
                for (int i = 1; i + 1 < points.Count; i++)
                {
                    XYZ cross = points[i].Subtract(points[0]).CrossProduct(points[i + 1].Subtract(points[0]));
                    yield return (cross.Divide(2), points[0].Add(points[i]).Add(points[i + 1]).Divide(3));
                }
            }
        }
    }

    public enum BRepType
    {
        Solid
    }

    /// <summary>Collects faces, edges, loops and co-edges; the result is a solid that holds the edges and their box.</summary>
    public class BRepBuilder
    {
        private readonly List<BRepBuilderEdgeGeometry> _edges = new List<BRepBuilderEdgeGeometry>();

        public BRepBuilder(BRepType bRepType)
        {
        }

        /// <summary>
        /// The surface and the reversal flag are ignored and no face is kept here, unlike Revit,
        /// where each added face becomes part of the built solid.
        /// </summary>
        public BRepBuilderGeometryId AddFace(BRepBuilderSurfaceGeometry surfaceGeometry, bool bFaceIsReversed) => NewId();

        public BRepBuilderGeometryId AddEdge(BRepBuilderEdgeGeometry edgeGeometry)
        {
            _edges.Add(edgeGeometry);
            return NewId();
        }

        public BRepBuilderGeometryId AddLoop(BRepBuilderGeometryId faceId) => NewId();

        public BRepBuilderGeometryId AddCoEdge(BRepBuilderGeometryId loopId, BRepBuilderGeometryId edgeId, bool bCoEdgeIsReversed) => NewId();

        public void FinishLoop(BRepBuilderGeometryId loopId)
        {
        }

        public void FinishFace(BRepBuilderGeometryId faceId)
        {
        }

        public void Finish()
        {
        }

        public Solid GetResult()
        {
            var (min, max) = SolidMaths.Box(_edges.SelectMany(e => SolidMaths.Points(e.Curve)));
            // Volume and surface area are 0 and no faces are made here, unlike Revit, whose
            // builder returns a solid bounded by the faces that were added.
            var solid = new Solid(0, 0, min, max);
            foreach (BRepBuilderEdgeGeometry edge in _edges)
            {
                solid.Edges.Append(new Edge(edge.Curve));
            }
            return solid;
        }

        private static BRepBuilderGeometryId NewId() => new BRepBuilderGeometryId();
    }

    public class BRepBuilderGeometryId
    {
        internal BRepBuilderGeometryId()
        {
        }
    }

    public class BRepBuilderEdgeGeometry
    {
        private BRepBuilderEdgeGeometry(Curve curve)
        {
            Curve = curve;
        }

        internal Curve Curve { get; }

        public static BRepBuilderEdgeGeometry Create(Curve edgeCurve) => new BRepBuilderEdgeGeometry(edgeCurve);

        public static BRepBuilderEdgeGeometry Create(XYZ startPoint, XYZ endPoint) => new BRepBuilderEdgeGeometry(Line.CreateBound(startPoint, endPoint));
    }

    public class BRepBuilderSurfaceGeometry
    {
        private BRepBuilderSurfaceGeometry()
        {
        }

        /// <summary>
        /// The surface and its envelope are ignored in this stub, unlike Revit, where the created
        /// face geometry is built on that surface within that envelope.
        /// </summary>
        public static BRepBuilderSurfaceGeometry Create(Surface surface, BoundingBoxUV surfaceEnvelope) => new BRepBuilderSurfaceGeometry();
    }
}
