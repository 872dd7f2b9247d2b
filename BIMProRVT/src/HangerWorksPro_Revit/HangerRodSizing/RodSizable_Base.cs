/*
 * Finds the structure a hanger rod should reach, then writes the rod's length and anchor data onto
 * the hanger. Subclasses supply the attachment point, the search direction and the
 * shared-parameter keys. The base class turns these into a box search among structural elements, a
 * distance measurement and parameter writes. GetValidStructureIds builds the id set that
 * GetNearestStructureInDirection searches, and the element found is passed to SetRodLengthAndData
 * or SizeRod, which both end in the subclass's SetRodLength.
 */
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.Settings;
using BradeLia.Data;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Families;
using BradeLia.Revit.VectorMath;

namespace HangerWorksPro_Revit.HangerRodSizing;

internal abstract class RodSizable_Base
{
	/// <summary>
	/// Returns the candidate nearest along Direction among those whose bounding boxes meet a box
	/// stretched from the attachment point to the search distance. When nothing is hit, it falls
	/// back to the nearest level above the attachment point and uses a purely vertical distance.
	/// With no such level the result is (null, 0).
	/// </summary>
	internal global::System.ValueTuple<global::Autodesk.Revit.DB.Element, double> GetNearestStructureInDirection(global::System.Collections.Generic.ICollection<global::Autodesk.Revit.DB.ElementId> validStructures, global::Autodesk.Revit.DB.Document doc, global::BradeLia.Maths.Units.Length distanceToSearch = null)
	{
		double searchDistance = ((distanceToSearch == null) ? 50.0 : distanceToSearch[LengthUnits.DecimalFeet]);
		XYZ xyDirection = new XYZ(1.0, 1.0, 0.0);
		// Far corner of the search box. The small X and Y offset keeps the box from being flat in
		// X and Y when Direction has no horizontal part.
		XYZ point = RodAttachmentIntersection + xyDirection * 0.0026041666666666665 + Direction * searchDistance;
		System.Collections.Generic.IList<Element> structuresHit = new FilteredElementCollector(doc, validStructures).WherePasses(new BoundingBoxIntersectsFilter(new Outline(RodAttachmentIntersection, point))).ToElements();
		if (structuresHit.Count == 0)
		{
			// Only ids in validStructures are searched, so levels turn up here only if the caller
			// included them, as GetValidStructureIds does. Levels at or below the attachment
			// height are dropped. For example, with the point at Z = 9 and levels at 8, 12 and 20,
			// the distances are -1, 3 and 11, and the level at 12 wins with 3.
			global::System.ValueTuple<global::Autodesk.Revit.DB.Level, double> nearestLevel = (from x in new FilteredElementCollector(doc, validStructures).OfCategory(global::Autodesk.Revit.DB.BuiltInCategory.OST_Levels).OfType<Level>()
				select new global::System.ValueTuple<global::Autodesk.Revit.DB.Level, double>(x, x.Elevation - RodAttachmentIntersection.Z) into x
				where x.Item2 > 0.0
				orderby x.Item2
				select x).FirstOrDefault();
			return new global::System.ValueTuple<global::Autodesk.Revit.DB.Element, double>(nearestLevel.Item1, nearestLevel.Item2);
		}
		// Hits are ranked by getDistanceToStructure, smallest signed distance first.
		return (from x in structuresHit
			select new global::System.ValueTuple<global::Autodesk.Revit.DB.Element, double>(x, getDistanceToStructure(x)) into x
			orderby x.Item2
			select x).FirstOrDefault();
	}

	/// <summary>
	/// The box of a level is flattened to the level's elevation, so its distance is measured at
	/// that height. Other elements use their own box in the active view, or their model box where
	/// the view gives none.
	/// </summary>
	private double getDistanceToStructure(Element structure)
	{
		View activeView = structure.Document.ActiveView;
		global::Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXYZ = structure.get_BoundingBox(activeView) ?? structure.get_BoundingBox(null);
		global::Autodesk.Revit.DB.Level level = structure as global::Autodesk.Revit.DB.Level;
		BoundingBox boundingBox = ((level != null) ? new BoundingBox(boundingBoxXYZ.Min.AsVector3Transformed((global::Autodesk.Revit.DB.XYZ p) => (p.X, p.Y, level.Elevation)), boundingBoxXYZ.Max.AsVector3Transformed((global::Autodesk.Revit.DB.XYZ p) => (p.X, p.Y, level.Elevation))) : boundingBoxXYZ.AsBradeLiaBBox());
		return RodAttachmentIntersection.DistanceTo_Signed(boundingBox.Min.AsXYZ(), Direction);
	}

	/// <summary>
	/// The rod length runs to the minimum corner of the structure's box in the active view, or of
	/// its model box where the view gives none. A level here is not flattened to its elevation.
	/// </summary>
	internal void SizeRod(Element structureToAttachTo)
	{
		View activeView = structureToAttachTo.Document.ActiveView;
		global::Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXYZ = structureToAttachTo.get_BoundingBox(activeView) ?? structureToAttachTo.get_BoundingBox(null);
		// No search or level flattening happens here, because the caller has already chosen the
		// element.
		double distance_FromRodAttachmentIntersection_ToStructure = RodAttachmentIntersection.DistanceTo_Signed(boundingBoxXYZ.Min, Direction);
		SetRodLength(distance_FromRodAttachmentIntersection_ToStructure);
	}

	/// <summary>
	/// Compares the integer value of the element's category id with each listed built-in category.
	/// A null element, category or id makes every comparison false.
	/// </summary>
	internal static bool IsValidRodStrucutre(Element element)
	{
		return StructuralCategories.Any((Autodesk.Revit.DB.BuiltInCategory x) => (int)x == element?.Category?.Id?.GetValue_Integer());
	}

	/// <summary>
	/// Collects every element id in the document whose category is listed, levels included, as the
	/// candidate set for GetNearestStructureInDirection.
	/// </summary>
	internal static global::System.Collections.Generic.ICollection<global::Autodesk.Revit.DB.ElementId> GetValidStructureIds(global::Autodesk.Revit.DB.Document doc)
	{
		ElementMulticategoryFilter filter = new ElementMulticategoryFilter(StructuralCategories);
		return new FilteredElementCollector(doc).WherePasses(filter).ToElementIds();
	}

	internal abstract XYZ RodAttachmentIntersection { get; }

	internal abstract XYZ Direction { get; }

	internal abstract BradeLia.Data.KeyDefinition_SharedParam_HangerWorksPro StructureIdKeyDef { get; }

	internal abstract BradeLia.Data.KeyDefinition_SharedParam_HangerWorksPro AnchorStructureFamilyKeyDef { get; }

	internal abstract BradeLia.Data.KeyDefinition_SharedParam_HangerWorksPro AnchorStructureThicknessKeyDef { get; }

	/// <summary>
	/// Shared by IsValidRodStrucutre and GetValidStructureIds, so both accept the same categories.
	/// </summary>
	private static global::System.Collections.Generic.HashSet<Autodesk.Revit.DB.BuiltInCategory> StructuralCategories { get; } = new global::System.Collections.Generic.HashSet<Autodesk.Revit.DB.BuiltInCategory>
	{
		global::Autodesk.Revit.DB.BuiltInCategory.OST_Levels,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_Floors,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_Roofs,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_RoofSoffit,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_EdgeSlab,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming,
		global::Autodesk.Revit.DB.BuiltInCategory.OST_StructuralTruss
	};

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _structureIdParam { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _anchorStructureFamilyParam { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _anchorStructureThicknessParam { get; set; }

	private Parameter StructureIdParam => _structureIdParam.Value;

	private Parameter AnchorStructureFamilyParam => _anchorStructureFamilyParam.Value;

	private Parameter AnchorStructureThicknessParam => _anchorStructureThicknessParam.Value;

	protected abstract void SetRodLength(double distance_FromRodAttachmentIntersection_ToStructure);

	internal abstract void AssignRodKit(HangerSupport_Settings settings);

	internal abstract BradeLia.Maths.Units.Length GetRodDiameter();

	internal RodSizable_Base(global::Autodesk.Revit.DB.Element hanger)
	{
		// The lookups run on first use rather than here. Reading the abstract key-definition
		// properties directly in this constructor would run subclass overrides before the subclass
		// constructor body has set anything.
		_structureIdParam = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => getHWProSharedParameter(hanger, StructureIdKeyDef));
		_anchorStructureFamilyParam = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => getHWProSharedParameter(hanger, AnchorStructureFamilyKeyDef));
		_anchorStructureThicknessParam = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => getHWProSharedParameter(hanger, AnchorStructureThicknessKeyDef));
	}

	/// <summary>
	/// A null key definition means the subclass has no such parameter, and the lookup yields null.
	/// </summary>
	private Parameter getHWProSharedParameter(global::Autodesk.Revit.DB.Element element, BradeLia.Data.KeyDefinition_SharedParam_HangerWorksPro keyDef)
	{
		if (keyDef == null)
		{
			return null;
		}
		return element?.get_Parameter(keyDef.GUID);
	}

	private Parameter getBuiltInRevitParameter(global::Autodesk.Revit.DB.Element element, global::Autodesk.Revit.DB.BuiltInParameter builtInParameter)
	{
		if (builtInParameter == global::Autodesk.Revit.DB.BuiltInParameter.INVALID)
		{
			return null;
		}
		return element?.get_Parameter(builtInParameter);
	}

	/// <summary>
	/// The rod length is always set first. Anchor data is written afterwards, and only when the
	/// hanger has the structure-id parameter.
	/// </summary>
	internal void SetRodLengthAndData(Element structure, double distance_FromRodAttachmentIntersection_ToStructure)
	{
		SetRodLength(distance_FromRodAttachmentIntersection_ToStructure);
		if (StructureIdParam == null)
		{
			return;
		}
		// The structure's element id is stored as its integer in text form.
		StructureIdParam.SetParameterValue(structure.Id.GetValue_Integer().ToString());
		Parameter parameter = structure?.get_Parameter(global::Autodesk.Revit.DB.BuiltInParameter.ELEM_FAMILY_PARAM);
		if (parameter != null)
		{
			AnchorStructureFamilyParam.SetParameterValue(parameter.GetParameterDisplayValue());
		}
		// Thickness is copied only when the structure has exactly one parameter named Thickness;
		// none or several leave the hanger's value as it was. The raw AsDouble value is written in
		// Revit's internal units.
		global::System.Collections.Generic.IList<Parameter> parameters = structure?.GetParameters("Thickness");
		if (parameters != null && parameters.Count == 1)
		{
			AnchorStructureThicknessParam.SetParameterValue(global::System.Linq.Enumerable.FirstOrDefault(parameters).AsDouble());
		}
	}
}
