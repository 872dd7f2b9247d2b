/*
 * Exports the geometry of Revit elements to an OBJ file by walking each element and passing its
 * faces and meshes to a face emitter. ExportObj resolves and filters the elements, creates an
 * Exporter and geometry options, and calls ExportElements, which sends each element through
 * ExportElement. Groups recurse into their members; other elements supply a category material as
 * the fallback look for their solids, and their meshes are emitted after the solids. A file is
 * written only when the emitter has collected some vertices, triangles or faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using IO = System.IO;


namespace ObroLix.Tests.ObjExport
{
    [Transaction(TransactionMode.ReadOnly)]
    public class ExportObjCommand
	{
		/// <summary>
		/// Mid-grey used for a face when neither its own material nor the category material gives a
		/// color.
		/// </summary>
		public static Color DefaultColor = new Color(127, 127, 127);

        internal static bool ExportSolid(
            IFaceEmitter emitter,
            Document doc,
            Solid solid,
            Color color,
            int shininess,
            int transparency)
		{
		    // A face's own material, when found, overrides the color, shininess and transparency
		    // passed in; this method always returns true.
		    foreach (Face f in solid.Faces)
			{
			    Material m = doc.GetElement(f.MaterialElementId) as Material;
			    Color c = (null == m) ? color : m.Color;
			    int s = (null == m) ? shininess : m.Shininess;
			    int a = (null == m) ? transparency : m.Transparency;
                emitter.EmitFace(f, c != null ? c : DefaultColor, s, a);
			}
			return true;
		}

        internal static bool ExportMesh(
            IFaceEmitter emitter,
            Document doc,
            Mesh mesh,
            Color color,
            int shininess,
            int transparency)
        {
            // Color, shininess and transparency are not passed on; only the mesh reaches the
            // emitter.
            emitter.EmitMesh(mesh);
            return true;
        }

        internal static int ExportSolids(
            IFaceEmitter emitter,
            Element e,
            Options opt,
            Color color,
            int shininess,
            int transparency)
		{
		    int _solidsParsed = 0;
			GeometryElement geom = e.get_Geometry(opt);
		    if (null != geom)
			{
			    Document doc = e.Document;

		        // Family instance geometry is re-read through GetTransformed with the identity
		        // transform before its objects are scanned.
		        if (e is FamilyInstance)
		        {
		            geom = geom.GetTransformed(Transform.Identity);
		        }
		        GeometryInstance instance = null;
                foreach (GeometryObject obj in geom)
				{
					Solid solid = obj as Solid;
				    // Solids with no faces are skipped and not counted.
				    if (null != solid
				        && 0 < solid.Faces.Size
				        && ExportSolid(emitter, doc, solid, color, shininess, transparency))
					{
						_solidsParsed++;
					}
					// Keeps the last GeometryInstance found among the objects.
					instance = (obj as GeometryInstance) ?? instance;
				}
		        // Instance geometry is read only when no top-level solid was found. It has the
		        // instance transform applied.
		        if (_solidsParsed == 0 && null != instance)
		        {
		            // Example: a family whose top level holds only a GeometryInstance yields 0
		            // solids in the first pass, so its solids are read here in model position.
		            geom = instance.GetInstanceGeometry();
                    foreach (GeometryObject obj in geom)
                    {
                        Solid solid = obj as Solid;
                        if (null != solid
                            && 0 < solid.Faces.Size
                            && ExportSolid(emitter, doc, solid, color, shininess, transparency))
                        {
                            _solidsParsed++;
                        }
                    }
                }
			}
			return _solidsParsed;
		}

        internal static int ExportMeshes(
            IFaceEmitter emitter,
            Element e,
            Options opt,
            Color color,
            int shininess,
            int transparency)
        {
            Document doc = e.Document;
            int meshesParsed = 0;
            // Every mesh found is counted, since ExportMesh returns true for each.
            var meshCollec = GeometryUtils_4_4_2_2.GetMeshes(e).ToList();

            if (meshCollec.Count > 0)
                meshesParsed = meshCollec.Where(mesh => ExportMesh(emitter, doc, mesh, color, shininess, transparency)).Count();

            return meshesParsed;
        }

        internal static int ExportElement(
            IFaceEmitter emitter,
            Element e,
            Options opt, ref int _solidsCount, ref int _meshesCount)
		{
		    try
		    {
                Group g = e as Group;
		        // A group is exported through its members, and the result is the sum their calls
		        // return, so a group of three members that have categories gives 3.
		        if (null != g)
		        {
		            var parsedElements = 0;
		            foreach (var id in g.GetMemberIds())
		            {
		                var element = e.Document.GetElement(id);
		                parsedElements += ExportElement(emitter, element, opt, ref _solidsCount, ref _meshesCount);
                    }
		            return parsedElements;
		        }
		        ExportObjHelpers.ConvertElementToString(e);
                Category category = e.Category;

				// Elements without a category are not exported and count as 0.
				if (null == category)
				{
					return 0;
				}

				Material material = category.Material;

				// A missing category material leaves the color null, which ExportSolid replaces
				// with DefaultColor, and uses 0 for shininess and transparency.
				Color c = (null == material)
					? null
					: material.Color;

				int a = (null == material)
					? 0
					: material.Transparency;

				int s = (null == material)
					? 0
					: material.Shininess;

				_solidsCount += ExportSolids(emitter, e, opt, c, s, a);
				_meshesCount += ExportMeshes(emitter, e, opt, c, s, a);
            }
		    catch (Exception ex)
		    {
		        // Errors are logged and the element still counts as 1.
		        Log.Instance.Error(ex);
		    }
			return 1;
		}

        internal static void ExportElements(IFaceEmitter emitter, IEnumerable<Element> elements, Options opt)
        {
            var _objectsCount = 0;
            var _solidsCount = 0;
            var _meshesCount = 0;
            foreach (var e in elements)
            {
                // Solid and mesh totals accumulate through the ref arguments across all elements
                // and nested groups.
                _objectsCount += ExportElement(emitter, e, opt, ref _solidsCount, ref _meshesCount);
            }
            emitter.GetFaceCount();
            emitter.GetTriangleCount();
            emitter.GetVertexCount();
        }

        /// <summary>
        /// Perform a batch export. Pass in the document, element ids, name of the export, and directory and it will do the rest.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ids"></param>
        /// <param name="name"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
		public static string ExportObj(Document doc, IEnumerable<ElementId> ids, string name, string directory)
        {
            // Ids that resolve to no element, or to an invalid one, are dropped before export.
            return ExportObj(doc, ids.Select(p => doc.GetElement(p))
                   .Where(p => p != null && p.IsValidObject), name, directory);
        }

        public static string ExportObj(Document doc, IEnumerable<Element> elements, string name, string directory)
        {
            var validElements = elements.Where(p => p != null && p.IsValidObject).ToList();
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            var fileName = name + ".obj";
            // Example: name "Level1" and directory "C:\Out" give "C:\Out\Level1.obj".
            var fullPath = IO.Path.Combine(directory, fileName);
            var emitter = new Exporter();
            Options opt = app.Create.NewGeometryOptions();
            ExportObjCommand.ExportElements(emitter, validElements, opt);
            // Nothing is written and null is returned when the emitter collected no geometry.
            if (emitter.VertexCount > 0 || emitter.TriangleCount > 0 || emitter.FaceCount > 0)
            {
                emitter.ExportTo(fullPath);
                return fullPath;
            }
            return null;
        }
    }
}
