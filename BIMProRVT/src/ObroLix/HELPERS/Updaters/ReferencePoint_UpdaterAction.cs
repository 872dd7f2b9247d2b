/*
 * An updater action that realigns reference points on modified pipe, duct, conduit and cable tray
 * elements. isUpdateNeeded reports whether any modified id resolves to a supported element;
 * performUpdate gathers those elements' dimensionable references through an element pool, keeps
 * the DimensionableReference_4_4_2_2 ones and moves each reference point onto its Coord. Create
 * returns null instead of throwing, so callers can skip the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Dimensions_Revit;

using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;

using BradeLia.Logging;
using BradeLia.Revit.Extensions;

using ViewFrames_Revit;

namespace ObroLix.HELPERS.Updaters
{
 internal class ReferencePoint_UpdaterAction : IBIMProUpdaterCommand
 {
  /// <summary>
  /// Conduit and cable tray have curves and fittings only; pipe and duct also include accessories.
  /// </summary>
  static HashSet<BuiltInCategory> _supportedLayoutParentCategories = new HashSet<BuiltInCategory>
  {
   BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PipeFitting,
   BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctFitting,
   BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting,
   BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting
  };

  public override string Name => "ReferencePoint Updater";
  private ReferencePoint_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
  {
   AddedIds = addedIds;
   DeletedIds = deletedIds;
   ModifiedIds = modifiedIds;
  }
  public static ReferencePoint_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
  {
   ReferencePoint_UpdaterAction instance = null;
   try
   {
    instance = new ReferencePoint_UpdaterAction(addedIds, deletedIds, modifiedIds);
   }
   catch (Exception exc) { Log.Instance.Error(exc); }
   return instance;
  }
  public override bool isUpdateNeeded()
  {
   return ModifiedIds.Any(p => isValidReferencePoint(Doc.GetElement(p)));
  }
  public override void performUpdate(Document doc)
  {
   //RefPoint Move
   var pool = new BIMProElementPool(doc);

   // ToList runs the whole chain before ForEach, so every reference is gathered before any point
   // moves.
   ModifiedIds.Select(p => doc.GetElement(p))
    .Where(p => isValidReferencePoint(p))
    .ToList()
    .GetDimensionableBIMProElements(pool, false, true)
    .SelectMany(x => x.DimensionableReferences)
    .OfType<DimensionableReference_4_4_2_2>()
    .Where(x => x != null)
    .ToList()
    .ForEach(x => moveReferencePoint(x));
  }

  private static void moveReferencePoint(DimensionableReference_4_4_2_2 reference)
  {
   if (reference?.ReferencePoint?.Location is LocationPoint location)
   {
    XYZ current = location.Point;
    // Example: Coord (10,0,0) and current (7,0,0) give a move of (3,0,0), landing the point on
    // Coord.
    XYZ required = reference.Coord.Subtract(current);
    // Points already within tolerance are left alone, so no model change is made.
    if (!required.IsAlmostEqualTo(XYZ.Zero))
    {
     location.Move(required);
    }
   }
  }

  private bool isValidReferencePoint(Element _element)
  {
   // The category id is read as an integer and cast to BuiltInCategory; invalid elements or
   // elements without a category are rejected.
   if (_element == null || !_element.IsValidObject || _element.Category == null || !_supportedLayoutParentCategories.Contains((BuiltInCategory)_element.Category.Id.GetValue_Integer()))
   {
    return false;
   }
   return true;
  }
 }
}
