/*
 * Keeps, per Revit document, the element ids of anchor materials and line styles by name, so
 * repeated lookups skip searching the document. Instances live in a static registry keyed by the
 * document path plus its project information UniqueId. ClearCache drops that entry, so the next
 * Instance call starts with an empty cache.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.Geometry.Anchors.GraphicStyles {
	internal class GraphicStylesCache {
		#region Properties

		public Document Document { get; private set; }
		/// <summary>
		/// Ids are stored as integers and rebuilt with ElementIdUtils.New when read.
		/// </summary>
		Dictionary<string, int> materials = new Dictionary<string, int>();
		Dictionary<string, int> graphicStyles = new Dictionary<string, int>();

		#endregion

		#region Constructor

		GraphicStylesCache (Document document) {
			Document = document;
		}

		#endregion

		#region Static data

		static Dictionary<string, GraphicStylesCache> _instances = new Dictionary<string, GraphicStylesCache> ();

		#endregion

		internal static GraphicStylesCache Instance (Document document) {
			var key = document.PathName + document.ProjectInformation.UniqueId;

			if (_instances.ContainsKey (key)) {
				return _instances[key];
			}

			var cache = new GraphicStylesCache (document);
			_instances.Add (key, cache);
			return cache;
		}

		/// <returns>Valid material id if exists or Autodesk.Revit.DB.ElementId.InvalidElementId</returns>
		public ElementId GetMaterialId (string name) {
			return getDataId (name, materials);
		}

		/// <returns>Valid graphic style id if exists or Autodesk.Revit.DB.ElementId.InvalidElementId</returns>
		public ElementId GetGraphicStyleId (string name) {
			return getDataId (name, graphicStyles);
		}

		public void AddMaterial (string name, ElementId id) {
			addData (name, id, materials);
		}

		public void AddGraphicStyle (string name, ElementId id) {
			addData (name, id, graphicStyles);
		}

		/// <param name="id">Just valid ids should be added</param>
		void addData (string name, ElementId id, Dictionary<string, int> data) {
			// Dictionary.Add throws on a name already present, so callers check the name before
			// adding it.
			data.Add (name, id.GetValue_Integer ());
		}

		ElementId getDataId (string name, Dictionary<string, int> data) {
			if (data.ContainsKey (name)) {
				return ElementIdUtils.New (data[name]);
			}

			// A miss returns InvalidElementId, which GraphicStylesUtils tests to decide whether to
			// find or create the element.
			return ElementId.InvalidElementId;
		}

		internal void ClearCache () {
			var key = Document.PathName + Document.ProjectInformation.UniqueId;

			if (_instances.ContainsKey (key)) {
				_instances.Remove (key);
			}
		}
	}
}
