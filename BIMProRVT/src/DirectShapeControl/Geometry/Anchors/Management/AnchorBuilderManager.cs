using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeControl.Model.Composition;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.Geometry.Anchors.Management {
	/// <summary>
	/// Manager class used to handler all anchor builders.
	/// Use AnchorBuilderManager.GetInstance(document) to get an instance of this singleton.
	/// </summary>
	public class AnchorBuilderManager {
		/// <summary>
		/// One manager for the whole session; the builder list is composed on the first call only.
		/// </summary>
		static AnchorBuilderManager _instance;

		/// <summary>
		/// All instanced builders.
		/// </summary>
		IEnumerable<IAnchorBuilder> _anchorBuilders {
			get;
		}

		/// <summary>
		/// Avoid use 'new'.
		/// </summary>
		AnchorBuilderManager (IEnumerable<IAnchorBuilder> anchorBuilders) {
			_anchorBuilders = anchorBuilders;
		}
		
		/// <summary>
		/// The Anchor Geometry represented with Anchor property 'number'.
		/// </summary>
		public IAnchorBuilder GetAnchorGeometryByName (string name) {
			// Matches the anchor number exactly, with case, and returns null when no builder
			// matches.
			return _anchorBuilders.FirstOrDefault (ab => ab.AnchorModel.Number.Equals (name));
		}

		/// <summary>
		/// The Anchor Geometry represented with Anchor property 'description'.
		/// </summary>
		public IAnchorBuilder GetAnchorGeometryByDescription (string description) {
			return _anchorBuilders.FirstOrDefault (ab => ab.AnchorModel.Description.Equals (description));
		}

		/// <summary>
		/// The Anchor Geometry represented with Anchor property 'description' or 'number'.
		/// </summary>
		public IAnchorBuilder GetAnchorGeometry (string anchorProperty) {
			// Description is tried first, so a value that matches one builder's description and
			// another's number returns the description match.
			var anchorBuilder = GetAnchorGeometryByDescription (anchorProperty);
			if (anchorBuilder == null) {
				anchorBuilder = GetAnchorGeometryByName (anchorProperty);
			}
			return anchorBuilder;
		}

		/// <summary>
		/// Static method to get a singleton manager.<br/>
		/// Avoid use 'new'.
		/// </summary>
		/// <returns>AnchorBuilderManager</returns>
		public static AnchorBuilderManager GetInstance (Document document) {
			if (_instance == null) {
				// Builders are sorted by anchor number, which decides which one FirstOrDefault
				// returns when several match.
				_instance = new AnchorBuilderManager (DirectShapeControl.Model.Composition.Composition.CompositionContainer.GetExportedValues<IAnchorBuilder> ().OrderBy (ab => ab.AnchorModel.Number).ToList ());
			}

			// Every call points all builders at the given document, so geometry is drawn in the
			// latest caller's document.
			_instance._anchorBuilders.OfType<AnchorBuilder> ().Cast<AnchorBuilder> ().ForEach (ab => ab.Document = document);

			return _instance;
		}
	}
}
