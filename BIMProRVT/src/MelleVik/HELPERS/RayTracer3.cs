/*
 * Finds where a vertical ray cast upward from a point first meets model geometry, including
 * geometry inside linked models. It uses Revit ReferenceIntersector queries, all scoped to one 3D
 * view that the constructor looks up once. The constructor also prepares two shared intersectors,
 * one for steel categories and one for concrete categories. FindNearestPointOnElementAbovePoint
 * fires both from the same point, keeps the closer hit, and classifies it as structural steel or
 * not using the hit's category group and its structural material name. Results come back in a
 * RayTracerResult, or null when there is no view or no hit. Static helpers collect elements
 * through a filter and summarise them as per-category counts.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using BradeLia.Revit.Utilities;
using BradeLia.Net.Extensions.Primitives;
using Hangers_Revit.LegacyCode;
using System.Linq;

namespace MelleVik.HELPERS
{
    public class RayTracer
	{
		// Private Variables
		Document _doc;
		/// <summary>
		/// Every intersector here is bound to this view. When the lookup gives null, both Find
		/// methods return null before casting any ray.
		/// </summary>
		View3D _view;
		/// <summary>
		/// Built once and reused on every call. FindReferencesInRevitLinks lets rays hit elements
		/// inside linked models, and such a reference then carries a LinkedElementId.
		/// </summary>
		ReferenceIntersector _concreteRefIntersector;
		ReferenceIntersector _structuralSteelRefIntersector;

		public RayTracer(Document document)
		{
			_doc = document;

			_view = ViewUtils.GetHangerView(document);

			ElementMulticategoryFilter concreteFilter = new ElementMulticategoryFilter(BuiltInCategoryGroupings.GetFilterCategoriesForConcrete());
			_concreteRefIntersector = new ReferenceIntersector(concreteFilter, FindReferenceTarget.All, _view) { FindReferencesInRevitLinks = true };

			ElementMulticategoryFilter structuralSteelFilter = new ElementMulticategoryFilter(BuiltInCategoryGroupings.GetFilterCategoriesForStructuralSteel());
			_structuralSteelRefIntersector = new ReferenceIntersector(structuralSteelFilter, FindReferenceTarget.All, _view) { FindReferencesInRevitLinks = true };
		}

		/// <summary>
		/// Casts one ray from location straight up (+Z) against only the given element. It returns
		/// the first hit point and the element the reference resolves to in this document.
		/// IsStructuralSteel stays false, and no radius or height limit applies.
		/// </summary>
		internal RayTracerResult FindNearestPointOnElement(XYZ location, ElementId elementId)
		{
			RayTracerResult result = new RayTracerResult();

			if (_view == null)
			{
				return null;
			}

			// A new intersector is needed on each call because its filter is this single element
			// id rather than a category group.
			ReferenceIntersector refIntersector = new ReferenceIntersector(elementId, FindReferenceTarget.All, _view) { FindReferencesInRevitLinks = true };
			ReferenceWithContext refWithContext = refIntersector.FindNearest(location, XYZ.BasisZ);
			if(refWithContext == null)
			{
				return null;
			}

			var reference = refWithContext.GetReference();
			result.NearestElement = _doc.GetElement(reference);
			result.NearestPoint = reference.GlobalPoint;

			return result;
		}

		/// <summary>
		/// Keeps whichever of the steel and concrete hits has the smaller Proximity, which is the
		/// distance from the ray origin. NearestPoint is set for any hit. NearestElement is set
		/// only when the hit lies within maximumRadius horizontally and at most maximumZOffset
		/// above location.
		/// </summary>
		internal RayTracerResult FindNearestPointOnElementAbovePoint(XYZ location, double maximumRadius, double maximumZOffset)
		{
			RayTracerResult result = new RayTracerResult() { };

			if (_view == null)
			{
				return null;
			}

			// get concrete and steel separately, then combine them and sort;
			ReferenceWithContext structuralSteelRef = _structuralSteelRefIntersector.FindNearest(location, XYZ.BasisZ);
			ReferenceWithContext concreteRef = _concreteRefIntersector.FindNearest(location, XYZ.BasisZ);
			// Picks the hit to use: null when both rays miss, the only hit when one misses, and
			// otherwise the lower Proximity. With equal proximities, the stable OrderBy keeps the
			// steel hit.
			ReferenceWithContext refWithContext = (structuralSteelRef == null && concreteRef == null) ? null :
				structuralSteelRef == null ? concreteRef :
					concreteRef == null ? structuralSteelRef :
					new List<ReferenceWithContext>() { structuralSteelRef, concreteRef }.OrderBy(p => p.Proximity).FirstOrDefault();
			if (refWithContext == null)
			{
				return null;
			}

			var reference = refWithContext.GetReference();
			var revitElement = _doc.GetElement(reference);
			// For a hit inside a linked model, the reference's element is the link instance. The
			// material lookup therefore switches to the link's document and the LinkedElementId,
			// while NearestElement still gets the link instance itself.
			Document doc = (revitElement is RevitLinkInstance) ? (revitElement as RevitLinkInstance).GetLinkDocument() : _doc;
			Element linkedElement = (revitElement is RevitLinkInstance) ? doc.GetElement(reference.LinkedElementId) : revitElement;
			XYZ globalPoint = reference?.GlobalPoint;

			// Moves the hit to location's height so that only the horizontal distance is measured.
			// Example: location (0,0,10) and hit (3,4,12) give a distance of 5 and a rise of 2, so
			// the element is kept when maximumRadius > 5 and maximumZOffset >= 2.
			if ((new XYZ(globalPoint.X, globalPoint.Y, location.Z) - location).GetLength() < maximumRadius && globalPoint.Z - location.Z <= maximumZOffset)
			{
				result.NearestElement = revitElement;
			}

			ElementId linkedElementTypeId = linkedElement?.GetTypeId();
			Element linkedElementType = linkedElementTypeId != null ? doc.GetElement(linkedElementTypeId) : null;
			string structuralMaterialNameOfReference = linkedElement?.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)?.AsValueString();
			// When the instance material is blank or "<By Category>", the element type's material
			// is used instead. If the type has none either, the value becomes an empty string.
			if (string.IsNullOrWhiteSpace(structuralMaterialNameOfReference) || structuralMaterialNameOfReference == "<By Category>")
			{
				structuralMaterialNameOfReference = linkedElementType?.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)?.AsValueString() ?? string.Empty;
			}

			// The steel flag depends only on which intersector produced the nearer hit, matching
			// the choice made above.
			var isSteel = (structuralSteelRef != null && concreteRef != null) ? structuralSteelRef.Proximity < concreteRef.Proximity
				: (structuralSteelRef != null) ? true :
				(concreteRef != null) ? false : false;
			var isConcrete = structuralMaterialNameOfReference.Contains("concrete", StringComparison.InvariantCultureIgnoreCase);
			// A hit from the steel categories still counts as non-steel when its material name
			// contains "concrete" in any letter case.
			result.IsStructuralSteel = isSteel && !isConcrete;
			result.NearestPoint = reference.GlobalPoint;

			return result;
		}

		/// <summary>
		/// Returns offsets, not points. Example: gridSize 2 and gridDivisions 2 give delta 1 and
		/// radius 1. That yields nine offsets with x and y each in {-1, 0, 1} and z equal to
		/// deltaZ, with x varying in the outer loop.
		/// </summary>
		private List<XYZ> CalculateDirections(double gridSize, double deltaZ, int gridDivisions)
		{
			List<XYZ> directions = new List<XYZ>();

			// builds a (gridDivisions + 1) x (gridDivisions + 1) grid of points centred on the origin, offset by deltaZ.
			// gridSize is the full distance across the grid, gridDivisions is how many divisions along each side

			double delta = gridSize / gridDivisions;  // this is the distance between each gridline
			double radius = gridSize / 2; // XYZ are relative to the origin

			for (int i = 0; i <= gridDivisions; i++)
			{
				var x = i * delta;
				var y = 0 + 0 * delta;

				directions.Add(new XYZ(x - radius, y - radius, deltaZ));
				for (int j = 1; j <= gridDivisions; j++)
				{
					y = j * delta;
					directions.Add(new XYZ(x - radius, y - radius, deltaZ));
				}
			}

			return directions;
		}

		/// <summary>
		/// Collects model elements that pass filter, limited to elements in view when one is given.
		/// Element types, view-specific elements and elements without a category are dropped. A
		/// null doc or filter gives an empty list.
		/// </summary>
		internal static IEnumerable<Autodesk.Revit.DB.Element> GetElementsWithCategory(Document doc, Autodesk.Revit.DB.ElementFilter filter, View view = null)
        {
			if (doc == null || filter == null)
			{
				return new List<Element>();
			}

			FilteredElementCollector collector = view == null ? new FilteredElementCollector(doc) :
				new FilteredElementCollector(doc, view.Id);

			return collector
				.WhereElementIsNotElementType()
				.WhereElementIsViewIndependent()
				.WherePasses(filter)
				.ToElements()
				.Where(p => p.Category != null);
		}

		internal static List<string> GetCategorySummary(Document doc, Autodesk.Revit.DB.ElementFilter filter, View view = null)
		{
			if (doc == null || filter == null)
			{
				return new List<string>();
			}

			// Produces one line per category, most frequent first, for example "12 Walls in "
			// followed by doc.Title. Ties keep the order in which their categories first appear.
			return GetElementsWithCategory(doc, filter, view).Select(p => p.Category.Name)
				.GroupBy(p => p)
				.OrderByDescending(p => p.Count())
				.Select(p => p.Count() + " " + p.Key + " in " + doc.Title)
				.ToList();
		}
	}
	
	/// <summary>
	/// NearestElement can be null even when NearestPoint is set, if the hit fell outside the radius
	/// or height limit.
	/// </summary>
	class RayTracerResult
	{
		internal bool IsStructuralSteel { get; set; }
		internal XYZ NearestPoint { get; set; }
		internal Element NearestElement { get; set; }

	}
}
