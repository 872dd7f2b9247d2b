/*
 * Gathers triangles from Revit faces and meshes into one shared vertex list and one triangle list,
 * then writes them as a Wavefront OBJ file with a matching .mtl file. EmitFace builds a material
 * name from colour, shininess and transparency, then triangulates the face. EmitMesh adds mesh
 * triangles with no material. Both go through addMesh, which merges corners at identical
 * coordinates through addVertex, so the lists only grow. ExportTo writes whatever has been
 * collected so far, so it belongs after all emitting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using IO = System.IO;

namespace ObroLix.Tests.ObjExport
{
    /// <summary>
    /// Collects triangulated faces and meshes and writes them as a Wavefront OBJ file, with a
    /// material (.mtl) file beside it holding one material per colour, shininess and transparency.
    /// </summary>
    internal class Exporter : IFaceEmitter
    {
        /// <summary>
        /// Vertices in first-seen order; a vertex's position in this list is the zero-based index
        /// that triangles refer to.
        /// </summary>
        private readonly List<XYZ> _vertices = new List<XYZ>();
        /// <summary>
        /// Maps the round-trip text of a point's coordinates to its index in _vertices, so only
        /// exactly equal coordinates merge.
        /// </summary>
        private readonly Dictionary<string, int> _vertexIndices = new Dictionary<string, int>();
        /// <summary>
        /// Zero-based vertex indices plus the material name, which is null for triangles added by
        /// EmitMesh.
        /// </summary>
        private readonly List<(int a, int b, int c, string material)> _triangles = new List<(int a, int b, int c, string material)>();
        /// <summary>
        /// One entry per distinct name from getMaterial; ExportTo writes each of them to the .mtl
        /// file.
        /// </summary>
        private readonly Dictionary<string, (Color color, int shininess, int transparency)> _materials = new Dictionary<string, (Color color, int shininess, int transparency)>();

        public int FaceCount { get; private set; }
        public int TriangleCount => _triangles.Count;
        public int VertexCount => _vertices.Count;

        /// <summary>
        /// Returns the number of triangles the face produced; FaceCount counts faces only, never
        /// meshes.
        /// </summary>
        public int EmitFace(Face face, Color color, int shininess, int transparency)
        {
            var material = getMaterial(color, shininess, transparency);
            FaceCount++;
            return addMesh(face.Triangulate(), material);
        }

        public int EmitMesh(Mesh mesh)
        {
            return addMesh(mesh, null);
        }

        public int GetFaceCount() => FaceCount;
        public int GetTriangleCount() => TriangleCount;
        public int GetVertexCount() => VertexCount;

        /// <summary>
        /// Writes the OBJ file at the given path and, when any face has a material, the .mtl file
        /// of the same name.
        /// </summary>
        public void ExportTo(string path)
        {
            var obj = new StringBuilder();
            var mtlPath = IO.Path.ChangeExtension(path, ".mtl");
            // When no face was emitted, no mtllib line is written and no .mtl file is created.
            if (_materials.Any())
                obj.AppendLine("mtllib " + IO.Path.GetFileName(mtlPath));

            foreach (var v in _vertices)
                obj.AppendLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", v.X, v.Y, v.Z));

            string currentMaterial = null;
            foreach (var t in _triangles)
            {
                // usemtl is written only when the material differs from the previous triangle's,
                // so the consecutive triangles of one face share one line.
                if (t.material != null && t.material != currentMaterial)
                {
                    obj.AppendLine("usemtl " + t.material);
                    currentMaterial = t.material;
                }
                // OBJ vertex indices start at 1.
                obj.AppendLine(string.Format("f {0} {1} {2}", t.a + 1, t.b + 1, t.c + 1));
            }
            IO.File.WriteAllText(path, obj.ToString());

            if (_materials.Any())
            {
                var mtl = new StringBuilder();
                foreach (var m in _materials)
                {
                    mtl.AppendLine("newmtl " + m.Key);
                    // Colour channels of 0 to 255 are scaled to 0 to 1: a red of 255 gives 1, and
                    // 128 gives about 0.502.
                    mtl.AppendLine(string.Format(CultureInfo.InvariantCulture, "Kd {0} {1} {2}", m.Value.color.Red / 255.0, m.Value.color.Green / 255.0, m.Value.color.Blue / 255.0));
                    mtl.AppendLine(string.Format(CultureInfo.InvariantCulture, "Ns {0}", m.Value.shininess));
                    // The host gives transparency as a percentage; OBJ wants opacity from 0 to 1.
                    mtl.AppendLine(string.Format(CultureInfo.InvariantCulture, "d {0}", 1.0 - m.Value.transparency / 100.0));
                }
                IO.File.WriteAllText(mtlPath, mtl.ToString());
            }
        }

        private string getMaterial(Color color, int shininess, int transparency)
        {
            // For red 255, green 128, blue 0, shininess 50 and transparency 20 the name is
            // mat_FF8000_50_20; equal inputs give the same name, so repeated faces reuse one
            // material.
            var name = string.Format("mat_{0:X2}{1:X2}{2:X2}_{3}_{4}", color.Red, color.Green, color.Blue, shininess, transparency);
            if (!_materials.ContainsKey(name))
                _materials[name] = (color, shininess, transparency);
            return name;
        }

        private int addMesh(Mesh mesh, string material)
        {
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                // Each corner goes through addVertex, so corners shared across triangles and
                // meshes get one index.
                _triangles.Add((addVertex(triangle.get_Vertex(0)), addVertex(triangle.get_Vertex(1)), addVertex(triangle.get_Vertex(2)), material));
            }
            return mesh.NumTriangles;
        }

        /// <summary>
        /// A vertex at the same coordinates as an earlier one reuses its index.
        /// </summary>
        private int addVertex(XYZ point)
        {
            // The R format keeps every digit of each coordinate, so points that differ only far
            // after the decimal point stay separate vertices.
            var key = string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", point.X, point.Y, point.Z);
            if (!_vertexIndices.TryGetValue(key, out int index))
            {
                index = _vertices.Count;
                _vertices.Add(point);
                _vertexIndices[key] = index;
            }
            return index;
        }
    }
}
