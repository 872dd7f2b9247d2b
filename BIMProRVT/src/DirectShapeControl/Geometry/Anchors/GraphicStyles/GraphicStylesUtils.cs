/*
 * Resolves the material and line style used for anchors of a given color code, and remembers each
 * id in GraphicStylesCache. Each method checks the cache first, then the document, and creates the
 * element only when its formatted name is absent.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static DirectShapeControl.Static.Constants;
using BradeLia.Revit.Utilities;
using AnchorConstants = DirectShapeControl.Static.Constants.Anchors;

namespace DirectShapeControl.Geometry.Anchors.GraphicStyles {
	static class GraphicStylesUtils {

		#region Color codes / Color

		/// <summary>
		/// Only these color codes can be created. An unknown code throws KeyNotFoundException when
		/// a new subcategory or material needs its color.
		/// </summary>
		static readonly Dictionary<string, Color> _color_code_to_color = new Dictionary<string, Color> {
			{ AnchorConstants.ColorCodes.BROWN, new Color (0xCC, 0x66, 0x00) },
			{ AnchorConstants.ColorCodes.GREEN, new Color (0x00, 0xFF, 0x00) },
			{ AnchorConstants.ColorCodes.YELLOW, new Color (0xFF, 0xFF, 0x00) },
			{ AnchorConstants.ColorCodes.RED, new Color (0xFF, 0x00, 0x00) },
			{ AnchorConstants.ColorCodes.PURPLE, new Color (0xCC, 0x00, 0xCC) },
			{ AnchorConstants.ColorCodes.AQUA, new Color (0x00, 0xFF, 0xFF) },
			{ AnchorConstants.ColorCodes.GRAY, new Color (0x80, 0x80, 0x80) },
			{ AnchorConstants.ColorCodes.ORANGE, new Color (0xFF, 0xA5, 0x00) },
			{ AnchorConstants.ColorCodes.BLACK, new Color (0x00, 0x00, 0x00) },
			{ AnchorConstants.ColorCodes.WHITE, new Color (0xFF, 0xFF, 0xFF) }
		};

		#endregion

		internal static ElementId GetGraphicStyleForAnchorByColorCode (Document document, string colorCode) {
			var name = getStyleName (colorCode);

			var cache = GraphicStylesCache.Instance (document);
			var graphicStyleId = cache.GetGraphicStyleId (name);

			if (!graphicStyleId.Equals (ElementId.InvalidElementId)) {
				return graphicStyleId;
			}

			var cats = document.Settings.Categories;
			var lineCategory = cats[BuiltInCategory.OST_Lines];

			// A new subcategory of Lines gets the code's color and line weight 1, and its
			// projection graphics style id is captured while it is created.
			if (!lineCategory.SubCategories.Contains (name)) {
				TransactionUtils.WrapInTransaction (document, () => {
					var insulationCategory = cats.NewSubcategory (lineCategory, name);
					insulationCategory.LineColor = _color_code_to_color[colorCode];
					insulationCategory.SetLineWeight (1, GraphicsStyleType.Projection);
					graphicStyleId = insulationCategory.GetGraphicsStyle (GraphicsStyleType.Projection).Id;
				}, Transactions.CREATE_ANCHOR_STYLE_TRANSACTION);
			}

			// The id is still invalid here only when the subcategory already existed, so that
			// subcategory's projection style is taken.
			if (graphicStyleId.Equals (ElementId.InvalidElementId)) {
				graphicStyleId = lineCategory.SubCategories[name].GetGraphicsStyle (GraphicsStyleType.Projection).Id;
			}

			cache.AddGraphicStyle (name, graphicStyleId);

			return graphicStyleId;
		}

		internal static ElementId GetMaterialForAnchorByColorCode (Document document, string colorCode) {
			var name = getMaterialName (colorCode);

			var cache = GraphicStylesCache.Instance (document);
			var materialId = cache.GetMaterialId (name);

			if (!materialId.Equals (ElementId.InvalidElementId)) {
				return materialId;
			}

			// IsNameUnique is true when no material has this name yet.
			var uniqueName = Material.IsNameUnique (document, name);

			if (uniqueName) {
				TransactionUtils.WrapInTransaction (document, () => {
					materialId = Material.Create (document, name);
					var material = document.GetElement (materialId) as Material;

					material.Color = _color_code_to_color[colorCode];
					material.Transparency = 0;
					material.Shininess = 50;
					material.Smoothness = 50;
				}, Transactions.CREATE_ANCHOR_MATERIAL_TRANSACTION);
			} else {
				var collector = new FilteredElementCollector (document);
				// Otherwise the existing material with this exact name is found by scanning every
				// material in the document.
				materialId = collector.OfClass (typeof (Material)).Cast<Material> ().FirstOrDefault (m => m.Name.Equals (name)).Id;
			}

			// Whichever path produced the id, it is cached, so later calls for this color return
			// at the cache check.
			cache.AddMaterial (name, materialId);

			return materialId;
		}

		static string getStyleName (string colorCode) {
			return string.Format (AnchorConstants.ANCHOR_STYLE_NAME, colorCode);
		}

		static string getMaterialName (string colorCode) {
			return string.Format (AnchorConstants.ANCHOR_MATERIAL_NAME, colorCode);
		}
	}
}
