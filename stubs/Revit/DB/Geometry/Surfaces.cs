// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Surface
    {
    }

    /// <summary>A plane through Origin, spanned by the unit vectors XVec and YVec, with Normal = XVec x YVec.</summary>
    public class Plane : Surface
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec, XYZ normal)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = normal;
        }

        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            // Any in-plane X axis will do: the world X axis when the normal is vertical, else the horizontal one.
            XYZ xVec = Math.Abs(n.Z) > 1 - XYZ.Tolerance ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(n).Normalize();
            return new Plane(origin, xVec, n.CrossProduct(xVec).Normalize(), n);
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            XYZ xVec = basisX.Normalize();
            XYZ yVec = basisY.Normalize();
            return new Plane(origin, xVec, yVec, xVec.CrossProduct(yVec).Normalize());
        }

        /// <summary>The foot of point on the plane, in the plane's (XVec, YVec) coordinates, and its distance from the plane.</summary>
        public void Project(XYZ point, out UV uv, out double distance)
        {
            XYZ v = point.Subtract(Origin);
            uv = new UV(v.DotProduct(XVec), v.DotProduct(YVec));
            distance = Math.Abs(v.DotProduct(Normal));
        }

        /// <summary>A plane is unbounded: it has no box (null).</summary>
        public BoundingBoxUV GetBoundingBoxUV() => null;
    }

    /// <summary>The side of a cylinder about a frame's Z axis.</summary>
    public class CylindricalSurface : Surface
    {
        public static CylindricalSurface Create(Frame frameOfReference, double radius) => new CylindricalSurface();
    }

    /// <summary>A bounded piece of a surface, as found in a solid's geometry.</summary>
    public abstract class Face : GeometryObject
    {
        public double Area { get; internal set; }
        public Reference Reference { get; internal set; }
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
        public bool OrientationMatchesSurfaceOrientation { get; internal set; } = true;
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        /// <summary>The edge loops, each as its edges' curves.</summary>
        public IList<CurveLoop> GetEdgesAsCurveLoops() =>
            EdgeLoops.Cast<EdgeArray>().Select(loop => CurveLoop.Create(loop.Cast<Edge>().Select(edge => edge.AsCurve()).ToList())).ToList();

        public Mesh Triangulate() => new Mesh();
    }

    public class PlanarFace : Face
    {
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ FaceNormal { get; internal set; } = XYZ.BasisZ;

        /// <summary>The plane the face lies in.</summary>
        public Plane GetSurface() => Plane.CreateByNormalAndOrigin(FaceNormal, Origin);
    }

    public class CylindricalFace : Face
    {
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ Axis { get; internal set; } = XYZ.BasisZ;
    }

    /// <summary>An edge of a solid: a curve between one or two faces.</summary>
    public class Edge : GeometryObject
    {
        private readonly Curve _curve;
        private readonly Face[] _faces;

        internal Edge(Curve curve, params Face[] faces)
        {
            _curve = curve;
            _faces = faces;
        }

        public Reference Reference { get; internal set; }

        public Curve AsCurve() => _curve;

        public Face GetFace(int index) => index < _faces.Length ? _faces[index] : null;
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> _items = new List<Edge>();

        public int Size => _items.Count;

        internal void Append(Edge edge) => _items.Add(edge);

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> _items = new List<EdgeArray>();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> _items = new List<Face>();

        public int Size => _items.Count;

        public bool IsEmpty => _items.Count == 0;

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>Triangles over a list of vertices.</summary>
    public class Mesh : GeometryObject
    {
        private readonly List<XYZ> _vertices = new List<XYZ>();
        private readonly List<int[]> _triangles = new List<int[]>();

        public IList<XYZ> Vertices => _vertices;

        public int NumTriangles => _triangles.Count;

        /// <summary>A copy with every vertex moved by the transform.</summary>
        public Mesh get_Transformed(Transform transform)
        {
            var mesh = new Mesh();
            mesh._vertices.AddRange(_vertices.Select(transform.OfPoint));
            mesh._triangles.AddRange(_triangles);
            return mesh;
        }

        public MeshTriangle get_Triangle(int index)
        {
            int[] corners = _triangles[index];
            return new MeshTriangle(_vertices[corners[0]], _vertices[corners[1]], _vertices[corners[2]]);
        }
    }

    public class MeshTriangle
    {
        private readonly XYZ[] _vertices;

        internal MeshTriangle(XYZ vertex0, XYZ vertex1, XYZ vertex2)
        {
            _vertices = new[] { vertex0, vertex1, vertex2 };
        }

        public XYZ get_Vertex(int index) => _vertices[index];
    }
}
