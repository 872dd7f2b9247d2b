/*
 * Manages hanger DirectShapes in a Revit document and computes the loads their rods carry.
 * Creation builds geometry through HangerBuilderManager and puts a geometry instance first in the
 * shape; ExtractHangerTransform later reads that instance's transform back as the hanger
 * placement. UpdateHanger and FixOrRemoveBrokenHangers depend on that transform: they re-snap to
 * the MEP elements listed in the hanger settings and rebuild the shape. The weight region walks
 * each supported MEP element, the neighbouring hangers on it and the unhung fittings reached
 * through connectors, and gives each rod a share of the weight. Static fields are shared between
 * calls (log path, sharing counts, visited connector lists), so ComputeHangerLoadWithProgress sets
 * them up before any per-hanger computation runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Compatibility;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils.Enums;
using DirectShapeControl.Utils.Filters;
using DirectShapeControl.Utils.Model;
using DirectShapeControl.Utils.Updaters;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using ObroLix.BRADELIA.WPF;
using BradeLia.Maths;
using BradeLia.Logging;
using BradeLia.Common.Interfaces;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using BradeLia.Revit.Utilities;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Rules;
using System.IO;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;

namespace DirectShapeControl.Utils
{
  /// <summary>
  /// Provides <see cref="HangerUtils"/> methods
  /// </summary>
  public static class HangerUtils
  {
    /// <summary>
    /// Weight per foot of each conduit material, keyed by trade size in inches. GetConduitWeight
    /// converts the weight from pounds and looks up the size by exact key after rounding. ALRMC and
    /// SSMRC have identical rows. For example, EMT at 0.75 maps to 0.46, so 10 feet of it weighs
    /// 4.6 pounds before the wires are added.
    /// </summary>
    private static readonly Dictionary<ConduitMaterialName, Dictionary<double, double>> conduitMaterialSizeWeight =
      new Dictionary<ConduitMaterialName, Dictionary<double, double>>()
      {
        [ConduitMaterialName.ALRMC] = new Dictionary<double, double>()
        {
          { 0.375, 0.154 }, { 0.5, 0.281 }, { 0.75, 0.374 }, { 1.0, 0.545 }, { 1.25, 0.716 }, { 1.5, 0.887 },
          { 2.0, 1.185 }, { 2.5, 1.875 }, { 3.0, 2.463 }, { 3.5, 2.956 }, { 4.0, 3.502 }, { 5.0, 4.789 }, { 6.0, 6.304 }
        },
        [ConduitMaterialName.SSMRC] = new Dictionary<double, double>()
        {
          { 0.375, 0.154 }, { 0.5, 0.281 }, { 0.75, 0.374 }, { 1.0, 0.545 }, { 1.25, 0.716 }, { 1.5, 0.887 },
          { 2.0, 1.185 }, { 2.5, 1.875 }, { 3.0, 2.463 }, { 3.5, 2.956 }, { 4.0, 3.502 }, { 5.0, 4.789 }, { 6.0, 6.304 }
        },
        [ConduitMaterialName.EMT] = new Dictionary<double, double>()
        {
          { 0.5, 0.3 }, { 0.75, 0.46 }, { 1.0, 0.67 }, { 1.25, 1.01 }, { 1.5, 1.16 },
          { 2.0, 1.48 }, { 2.5, 2.16 }, { 3.0, 2.63 }, { 3.5, 3.49 }, { 4.0, 3.93 }
        },
        [ConduitMaterialName.IMC] = new Dictionary<double, double>()
        {
          { 0.5, 0.62 }, { 0.75, 0.84 }, { 1.0, 1.19 }, { 1.25, 1.58 }, { 1.5, 1.94 },
          { 2.0, 2.56 }, { 2.5, 4.41 }, { 3.0, 5.43 }, { 3.5, 6.29 }, { 4.0, 7.0 }
        },
        [ConduitMaterialName.PVCR40] = new Dictionary<double, double>()
        {
          { 0.5, 0.166 }, { 0.75, 0.22 }, { 1.0, 0.327 }, { 1.25, 0.444 }, { 1.5, 0.53 }, { 2.0, 0.749 },
          { 2.5, 1.187 }, { 3.0, 1.613 }, { 3.5, 1.952 }, { 4.0, 2.312 }, { 5.0, 3.133 }, { 6.0, 4.068 }
        },
        [ConduitMaterialName.PVCR80] = new Dictionary<double, double>()
        {
          { 0.5, 0.205 }, { 0.75, 0.278 }, { 1.0, 0.406 }, { 1.25, 0.577 }, { 1.5, 0.726 }, { 2.0, 0.986 },
          { 2.5, 1.504 }, { 3.0, 2.013 }, { 4.0, 3.022 }, { 5.0, 4.33 }, { 6.0, 5.954 }
        },
        [ConduitMaterialName.RMC] = new Dictionary<double, double>()
        {
          { 0.375, 0.515 }, { 0.5, 0.82 }, { 0.75, 1.09 }, { 1.0, 1.61 }, { 1.25, 2.18 }, { 1.5, 2.63 },
          { 2.0, 3.5 }, { 2.5, 5.59 }, { 3.0, 7.27 }, { 3.5, 8.8 }, { 4.0, 10.3 }, { 5.0, 14.0 }, { 6.0, 18.4 }
        }
      };

    /// <summary>
    /// Largest count of 14 gauge wires per conduit, keyed first by trade size in inches and then by
    /// material; GetMax14GaugeWires reads it to estimate wire weight. The 5.0 and 6.0 rows have no
    /// EMT or IMC entries, so those combinations give zero wires and no wire weight. A 1.0 inch IMC
    /// conduit, for instance, is taken to hold 39 wires.
    /// </summary>
    private static readonly Dictionary<double, Dictionary<ConduitMaterialName, int>> conduitMaxWireData =
      new Dictionary<double, Dictionary<ConduitMaterialName, int>>()
      {
        [0.5] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 12, [ConduitMaterialName.RMC] = 13, [ConduitMaterialName.SSMRC] = 13,
          [ConduitMaterialName.ALRMC] = 13, [ConduitMaterialName.IMC] = 14, [ConduitMaterialName.PVCR40] = 11,
          [ConduitMaterialName.PVCR80] = 9
        },
        [0.75] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 22, [ConduitMaterialName.RMC] = 22, [ConduitMaterialName.SSMRC] = 22,
          [ConduitMaterialName.ALRMC] = 22, [ConduitMaterialName.IMC] = 24, [ConduitMaterialName.PVCR40] = 21,
          [ConduitMaterialName.PVCR80] = 17
        },
        [1.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 35, [ConduitMaterialName.RMC] = 36, [ConduitMaterialName.SSMRC] = 36,
          [ConduitMaterialName.ALRMC] = 36, [ConduitMaterialName.IMC] = 39, [ConduitMaterialName.PVCR40] = 34,
          [ConduitMaterialName.PVCR80] = 28
        },
        [1.25] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 61, [ConduitMaterialName.RMC] = 63, [ConduitMaterialName.SSMRC] = 63,
          [ConduitMaterialName.ALRMC] = 63, [ConduitMaterialName.IMC] = 68, [ConduitMaterialName.PVCR40] = 60,
          [ConduitMaterialName.PVCR80] = 51
        },
        [1.5] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 84, [ConduitMaterialName.RMC] = 85, [ConduitMaterialName.SSMRC] = 85,
          [ConduitMaterialName.ALRMC] = 85, [ConduitMaterialName.IMC] = 91, [ConduitMaterialName.PVCR40] = 82,
          [ConduitMaterialName.PVCR80] = 70
        },
        [2.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 138, [ConduitMaterialName.RMC] = 140, [ConduitMaterialName.SSMRC] = 140,
          [ConduitMaterialName.ALRMC] = 140, [ConduitMaterialName.IMC] = 149, [ConduitMaterialName.PVCR40] = 135,
          [ConduitMaterialName.PVCR80] = 118
        },
        [2.5] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 241, [ConduitMaterialName.RMC] = 200, [ConduitMaterialName.SSMRC] = 200,
          [ConduitMaterialName.ALRMC] = 200, [ConduitMaterialName.IMC] = 211, [ConduitMaterialName.PVCR40] = 193,
          [ConduitMaterialName.PVCR80] = 170
        },
        [3.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 364, [ConduitMaterialName.RMC] = 309, [ConduitMaterialName.SSMRC] = 309,
          [ConduitMaterialName.ALRMC] = 309, [ConduitMaterialName.IMC] = 326, [ConduitMaterialName.PVCR40] = 299,
          [ConduitMaterialName.PVCR80] = 265
        },
        [3.5] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 476, [ConduitMaterialName.RMC] = 412, [ConduitMaterialName.SSMRC] = 412,
          [ConduitMaterialName.ALRMC] = 412, [ConduitMaterialName.IMC] = 436, [ConduitMaterialName.PVCR40] = 401,
          [ConduitMaterialName.PVCR80] = 358
        },
        [4.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.EMT] = 608, [ConduitMaterialName.RMC] = 531, [ConduitMaterialName.SSMRC] = 531,
          [ConduitMaterialName.ALRMC] = 531, [ConduitMaterialName.IMC] = 562, [ConduitMaterialName.PVCR40] = 517,
          [ConduitMaterialName.PVCR80] = 464
        },
        [5.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.RMC] = 833, [ConduitMaterialName.SSMRC] = 833, [ConduitMaterialName.ALRMC] = 833,
          [ConduitMaterialName.PVCR40] = 815, [ConduitMaterialName.PVCR80] = 736
        },
        [6.0] = new Dictionary<ConduitMaterialName, int>()
        {
          [ConduitMaterialName.RMC] = 1202, [ConduitMaterialName.SSMRC] = 1202, [ConduitMaterialName.ALRMC] = 1202,
          [ConduitMaterialName.PVCR40] = 1178, [ConduitMaterialName.PVCR80] = 1055
        }
      };

    /// <summary>
    /// Simple method to call CreateHanger
    /// </summary>
    /// <param name="document"></param>
    /// <param name="hangerSettings"></param>
    /// <param name="transform"></param>
    /// <param name="mepCat"></param>
    /// <param name="isDynamicUpdate"></param>
    /// <returns></returns>
    public static DirectShape CreateHanger(Document document, HangerSettings hangerSettings, Transform transform, 
                                           BuiltInCategory mepCat, bool isDynamicUpdate)
    {
      // isDynamicUpdate is passed straight through; when it is false, createHanger also registers
      // an updater trigger for the new shape.
      return createHanger(document, hangerSettings, transform, mepCat, isDynamicUpdate);
    }

    /// <summary>
    /// Checks if all hangers in the current version of Revit Document, if not - recreates them.
    /// Used to prevent error during hangers editing if version of hangers was changed.
    /// </summary>
    /// <param name="uiDoc"></param>
    public static void UpdateAllHangers(UIDocument uiDoc)
    {
      // Only the document is used; the selection and the active view play no part in the version
      // check.
      var manager = new CompatibilityManager(uiDoc.Document);
      manager.UpdateVersion();
    }

    /// <summary>
    /// Get selected hangers
    /// </summary>
    /// <param name="uiDoc"></param>
    /// <returns></returns>
    public static List<DirectShape> GetDirectShapeHangersSelectedInView(UIDocument uiDoc)
    {
      // The filter instance serves only for its IsDirectShapeHanger predicate; selected elements
      // that are not DirectShapes are dropped first by OfType.
      var selectionFilter = MepAndHangerFilter.GetInstance(false, false, HangerAssignmentTypes.MUlTIPLE);
      return uiDoc.GetSelectedElements().OfType<DirectShape>().ToList().Where(selectionFilter.IsDirectShapeHanger).ToList();
    }

    /// <summary>
    /// Get all hangers in document
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public static List<DirectShape> GetAllDirectShapeHangers(this Document document)
    {
      // The hanger type filter narrows the collector first. IsHanger then checks each shape's type
      // family name against the hanger families, so only shapes whose DirectShapeType belongs to a
      // hanger family are returned.
      return new FilteredElementCollector(document)
                  .WhereElementIsNotElementType()
                  .WherePasses(DirectShapeHangerTypeUtils.DirectShapeHangerFilter)
                  .OfClass(typeof(DirectShape))
                  .ToElements()
                  .Cast<DirectShape>()
                  .Where(ds => IsHanger(ds))
                  .ToList();
    }

    /// <summary>
    /// Get all hangers in current view
    /// </summary>
    /// <param name="document"></param>
    /// <param name="view"></param>
    /// <returns></returns>
    internal static List<DirectShape> GetAllDirectShapeHangersInView(Document document, View view)
    {
      // Same query as GetAllDirectShapeHangers, but the collector is limited to elements in the
      // given view.
      return new FilteredElementCollector(document,view.Id)
                  .WhereElementIsNotElementType()
                  .WherePasses(DirectShapeHangerTypeUtils.DirectShapeHangerFilter)
                  .OfClass(typeof(DirectShape))
                  .ToElements()
                  .Cast<DirectShape>()
                  .Where(ds => IsHanger(ds))
                  .ToList();
    }


    /// <summary>
    /// Updates hangers (called from Dynamic Update). Returns the numbers of successfully updated and failed hangers.
    /// </summary>
    /// <param name="hangers"></param>
    internal static FixHangersInfo UpdateHangers(this IEnumerable<DirectShape> hangers)
    {
      // Collects the hangers whose transform could not be read so they can be handed to
      // FixOrRemoveBrokenHangers after the loop.
      var hangerIds = new List<DirectShape>();
      var result = new FixHangersInfo();
      foreach (var hanger in hangers)
      {
        // A null transform means the shape has no readable geometry instance, so it cannot be
        // updated in place and goes to the repair path instead.
        var transform = ExtractHangerTransform(hanger);

        if (transform is not null)
        {
          var settings = HangerParametersUtils.GetHangerProperties(hanger);
          // Forcing a snapping refresh makes UpdateHanger re-snap to the GalriNix and re-check
          // conditions.
          settings.SnappingRequireUpdate = true;
          // The flag is written to the hanger before UpdateHanger runs, because UpdateHanger reads
          // the settings back from the hanger's parameters rather than taking them as an argument.
          HangerParametersUtils.SetHangerProperties(hanger, settings);

          var resultStatus = UpdateHanger(hanger, transform);

          // Success is counted once UpdateHanger returns, whatever status message it gives.
          result.Success++;
        }
        else
        {
          hangerIds.Add(hanger);
          result.Error++;
        }
      }

      // The document comes from the first hanger and is null when the sequence is empty; the
      // broken list is then empty too and nothing is repaired. The repair counters are added onto
      // this method's totals.
      FixOrRemoveBrokenHangers(hangers.FirstOrDefault()?.Document, hangerIds, out var disIndependentResult);

      result.Success += disIndependentResult.Success;
      result.Error += disIndependentResult.Error;

      return result;
    }

    /// <summary>
    /// Attempts to fix hangers that have empty geometry instances by realigning them from the centre of their bounding box.
    /// Returns ids of the hangers that were fixed.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="hangers"></param>
    internal static List<int> FixOrRemoveBrokenHangers(this Document document, IEnumerable<DirectShape> hangers, out FixHangersInfo fixHangersInfo)
    {
      // Holds the integer ids of hangers that received a new transform; this list is the return
      // value.
      var assignedHangerIds = new List<int>();
      fixHangersInfo = new FixHangersInfo();

      foreach (var hanger in hangers)
      {
        try
        {
          var properties = HangerParametersUtils.GetHangerProperties(hanger);
          var documentInfo = GetDocumentInfo(hanger, properties);

          BoundingBoxXYZ boundingBox = null;
          // Hangers are left alone, and counted neither as success nor as error, when they have no
          // MEP ids, still have a transform or have no bounding box.
          if (properties.MepIds.Any())
          {
            if (ExtractHangerTransform(hanger) == null)
            {
              boundingBox = hanger.get_BoundingBox(null);
              if (boundingBox != null)
              {
                // The bounding box centre stands in for the lost placement point. For a box from
                // (0,0,0) to (2,4,6), the search starts at (1,2,3).
                var hangerLocation = (boundingBox.Min + boundingBox.Max) / 2;
                // MEP ids are resolved in the MEP document, which is the linked document when the
                // hanger is snapped to a link. Ids that no longer resolve are dropped, so snapping
                // runs on the remaining elements.
                var galrinix = properties.MepIds.Select(pId => documentInfo.MepDocument.GetElement(pId)).Where(mep => mep != null).ToList();
                // No existing hanger is passed, so the builder works only from the stored
                // properties.
                var hangerBuilder = new HangerBuilderManager(
                    documentInfo.HangerDocument,
                    null,
                    properties
                    );
                // Snapping is refreshed before the aligned transform is requested, the same order
                // UpdateHanger uses.
                hangerBuilder.RefreshSnappingProperties(hangerLocation, galrinix, false);
                var refreshedTransform = hangerBuilder.GetNewAlignedDirectShapeTransform(hangerLocation);

                if (refreshedTransform != null)
                {
                  assignedHangerIds.Add(hanger.Id.GetValue_Integer());

                  var origin = refreshedTransform.Origin;
                  // The split assignment is updated at the new origin, with the link instance
                  // transform supplied, before the properties are saved to the hanger.
                  HangerAlignUtils.UpdateSplittedAssignment(documentInfo.MepDocument, origin, properties, documentInfo.GetRevitLinkTransform());

                  HangerParametersUtils.SetHangerProperties(
                                                            hanger,
                                                            properties
                                                            );

                  // UpdateHanger reads the properties just saved and rebuilds the shape around the
                  // recovered transform, which puts a geometry instance back into the shape.
                  UpdateHanger(hanger, refreshedTransform);
                  fixHangersInfo.Success++;
                }
                else
                {
                  fixHangersInfo.Error++;
                  Log.Instance.Warn($@"Fixing of geometry instance of {hanger.Id.GetValue_Integer()} was failed.");
                }

              }
            }
          }
        }
        catch (Exception ex)
        {
          // An exception for one hanger is logged and counted as an error, and the loop carries on
          // with the next hanger.
          fixHangersInfo.Error++;
          Log.Instance.Warn(ex, $@"Fixing of geometry instance was failed.");
        }
      }

      return assignedHangerIds;
    }

    internal static bool IsHanger(this DirectShape directShape)
    {
      // A null shape is never a hanger. Otherwise the test is whether the shape's DirectShapeType
      // family name appears in the list of hanger families.
      if (directShape == null)
        return false;
      DirectShapeType instanceDsType = null;
      if (directShape.TypeId != ElementId.InvalidElementId)
        instanceDsType = directShape.Document.GetElement(directShape.TypeId) as DirectShapeType;
      return DirectShapeHangerTypeUtils.AllFamilies.Contains(instanceDsType?.FamilyName);
    }

    internal static bool AreHangers(this IEnumerable<DirectShape> directShapes)
    {
      // Empty input, any null entry or any non-hanger makes the whole set fail.
      return directShapes.Any() && !directShapes.Contains(null) && directShapes.All(ds => IsHanger(ds));
    }

    internal static HangerTypes GetHangerType(this DirectShape hanger)
    {
      // A non-hanger reports INVALID instead of throwing, so callers can test a shape before
      // reading its settings.
      if (!hanger.IsHanger())
        return HangerTypes.INVALID;
      return HangerParametersUtils.GetHangerProperties(hanger).HangerShape;
    }

    internal static HangerTypes GetHangersType(this IEnumerable<DirectShape> hangers)
    {
      if (hangers.AreHangers())
      {
        // The first hanger's settings are the reference. Every hanger must match both its shape
        // and its structure; otherwise INVALID is returned. Two hangers with the same shape but
        // different structure therefore give INVALID.
        var hangerSettings = HangerParametersUtils.GetHangerProperties(hangers.FirstOrDefault());
        if (hangers.All(ds =>
        {
          var properties = HangerParametersUtils.GetHangerProperties(ds);
          return properties.HangerShape == hangerSettings.HangerShape && properties.HasSameStructure(hangerSettings);
        }))
        {
          return hangerSettings.HangerShape;
        }
      }
      return HangerTypes.INVALID;
    }

    internal static DirectShapeStatusMessage UpdateHanger(this DirectShape hanger, Transform transform)
    {
      // Throws ArgumentException for a shape that is not a hanger, before any settings are read.
      hanger.ThrowIfNotHanger();

      var message = new DirectShapeStatusMessage(DirectShapeStatus.Success, string.Empty);
      var oldProperties = HangerParametersUtils.GetHangerProperties(hanger);
      // The clone is edited while oldProperties keeps the values as read, so dimensions can be
      // compared at the end and parameters written only when something changed.
      var properties = oldProperties.Clone();
      var documentInfo = GetDocumentInfo(hanger, properties);
      // Ids that do not resolve stay in the list as null. That null check later decides whether
      // snapping can run and how the type is chosen.
      var galrinix = properties.MepIds.Select(pId => documentInfo.MepDocument.GetElement(pId)).ToList();

      if (properties.SnappingRequireUpdate)
      {
        // The condition refresh may replace the settings with new ones, and store them on the
        // hanger, when the MEP sizes no longer fit the current condition. The rest of the method
        // builds from whichever settings result.
        ExceptionsExtensions.RunSafe(() => { properties = RefreshConditionsSettings(hanger, properties, galrinix); },
          $"Update hanger: refresh condition settings was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.",
          null);
      }

      var hangerBuilder = new HangerBuilderManager(documentInfo.HangerDocument, hanger, properties);
      // A missing transform ends the update with a Warning before any geometry is touched,
      // although the conditions may already have been refreshed above.
      if (transform == null)
      {
        message = new DirectShapeStatusMessage(DirectShapeStatus.Warning, $"Instance is empty.");
        return message;
      }

      // Snapping is refreshed only when it is flagged and every MEP id resolved. The aligned
      // transform replaces the current one; when the builder returns null, the old transform is
      // kept.
      if (properties.SnappingRequireUpdate && !galrinix.Contains(null))
      {
        ExceptionsExtensions.RunUnsafe(() =>
        {
          hangerBuilder.RefreshSnappingProperties(transform.Origin, galrinix, false);
          transform = hangerBuilder.GetNewAlignedDirectShapeTransform(transform.Origin) ?? transform;
        },
          $"Update hanger: refresh snapping properties was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.",
          null);

        // The snapping results are stored on the hanger right after the refresh, independent of
        // the later dimension check.
        HangerParametersUtils.SetHangerProperties(
                                                  hanger,
                                                  properties
                                                  );
      }

      try
      {
        // An attachment failure does not stop the update. Its message becomes a Warning status and
        // the geometry is still rebuilt, but a later build failure overwrites that status with
        // Error.
        hangerBuilder.RefreshAttachmentProperties(documentInfo.HangerDocument, transform, hanger);
      }
      catch (Exception ex)
      {
        message = new DirectShapeStatusMessage(DirectShapeStatus.Warning, ex.Message);
      }

      // Settings are written again only when a dimension differs from what was read at the start
      // or when field points are present. A plain move with unchanged dimensions and no field
      // points skips this write.
      if (properties.HasEqualDimensions(oldProperties) is false || (properties.FieldPoints != null && properties.FieldPoints.Any()))
      {
        HangerParametersUtils.SetHangerProperties(
                                                hanger,
                                                properties
                                                );
      }

      ExceptionsExtensions.RunSafe(() =>
      {
        // Geometry is built for the final transform, after snapping and the attachment refresh
        // have adjusted the settings.
        IList<GeometryObject> objects = hangerBuilder.BuildGeometry(transform);

        DirectShapeType instanceType;
        // When there is no resolved first MEP element, the type is derived from the hanger itself.
        // Otherwise it follows the hanger shape and the first MEP element's category, so snapping
        // to a different category can change the hanger's type.
        if (!galrinix.Any() || galrinix.FirstOrDefault() == null)
        { instanceType = DirectShapeHangerTypeUtils.GetDirectShapeType(hanger); }
        else
        { instanceType = DirectShapeHangerTypeUtils.GetDirectShapeType(hanger.Document, properties.HangerShape, galrinix.FirstOrDefault().Category.BuiltInCategory); }

        // SetShape replaces the whole shape with this geometry instance of the type's definition,
        // placed at the transform. AppendShape then adds the built objects after it. The
        // instance's transform is what ExtractHangerTransform reads back later.
        var requireGeometry =
        DirectShape.CreateGeometryInstance(documentInfo.HangerDocument,
            DirectShapeHangerTypeUtils.GetUniqueId(instanceType),
            transform)
            .ToList();
        hanger.SetShape(requireGeometry);
        hanger.AppendShape(objects);
        hanger.SetTypeId(instanceType.Id);
      }, $"Update hanger: build new hanger geometry was failed for hanger {hanger?.Id.ToString() ?? "null"}.",
      () =>
      {
        // This action produces the Error status reported when the geometry step fails, replacing
        // any earlier Warning.
        message = new DirectShapeStatusMessage(DirectShapeStatus.Error,
          $"Update hanger: build new hanger geometry was failed for hanger " +
          $"{hanger?.Id.ToString() ?? "null"}.");
      });

      return message;
    }

    internal static DirectShapeControl.Model.HangerDocumentInfo GetDocumentInfo(this DirectShape hanger, HangerSettings properties = null)
    {
      // Properties are read from the hanger only when the caller passes none, which saves a second
      // read when UpdateHanger already holds them.
      hanger.ThrowIfNull("hanger");
      if (properties == null)
        properties = HangerParametersUtils.GetHangerProperties(hanger);
      return GetDocumentInfo(hanger.Document, properties);
    }

    internal static DirectShapeControl.Model.HangerDocumentInfo GetDocumentInfo(this Document document, HangerSettings properties)
    {
      // The hanger document is always the given document; only the MEP document can change. When
      // the link instance is missing or its document is not loaded, the host document is used for
      // both, and MEP ids then resolve against the host.
      var mepDocument = document;
      RevitLinkInstance revitLinkInstance = null;
      if (properties.IsLinkedModelSnapped)
      {
        revitLinkInstance = mepDocument.GetElement(properties.LinkedModel) as RevitLinkInstance;
        mepDocument = (revitLinkInstance?.GetLinkDocument()) ?? mepDocument;
      }
      return new DirectShapeControl.Model.HangerDocumentInfo(document, mepDocument, revitLinkInstance);
    }

    internal static DirectShapeStatusMessage UpdateHanger(DirectShape hanger)
    {
      // A missing transform is passed on as null, and UpdateHanger then returns a Warning.
      var transform = ExtractHangerTransform(hanger);
      return UpdateHanger(hanger, transform);
    }

    internal static Transform ExtractHangerTransform(this DirectShape hanger)
    {
      // Only hangers are accepted. The result is the transform of the shape's geometry instance,
      // or null when there is none.
      hanger.ThrowIfNotHanger();
      return GeometryUtils.ExtractGeometryInstance(hanger)?.Transform;
    }

    internal static DirectHangerPlacementRuleModel GetRule(IEnumerable<DirectShape> hangers)
    {
      DirectHangerPlacementRuleModel rule = null;
      // Each hanger's settings are cast to TrapezeHangerSettings; if any hanger has other
      // settings, the method returns null. The sequence is not materialized, so each pass below
      // reads the properties again.
      var hangerSettings = hangers.Select(ds => HangerParametersUtils.GetHangerProperties(ds) as TrapezeHangerSettings);
      if (!hangerSettings.Contains(null))
      {
        var randomRule = hangerSettings.First().Rule;
        var randomType = hangerSettings.First().HangerShape;
        // The first hanger's rule is returned unchanged only when all hangers have MEP ids, share
        // that rule and share the hanger shape.
        if (hangerSettings.All(properties => properties.MepIds.Any() && randomRule.AreSame(properties.Rule) && randomType == properties.HangerShape))
        {
          rule = randomRule;
        }
        else
        {
          // Otherwise a merged rule is built. Offsets and overall width become the varies value of
          // the set, slope tolerance and minimum run count take the smallest value, and the split
          // type comes from the first hanger. Minimum runs of 2, 3 and 4, for example, merge to 2.
          rule = new DirectHangerPlacementRuleModel(
              DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rule.MaxHorizontalOffset)),
              DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rule.MaxVerticalOffset)),
              DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rule.MaxOverallWidth)),
              hangerSettings.Select(properties => properties.Rule.SlopeTolerance).Min(),
              hangerSettings.Select(properties => properties.Rule.MinNumberOfRun).Min(),
              randomRule.ParallelRunsSplitType);
        }
      }
      return rule;
    }

    /// <summary>
    /// Returns false for null or empty text, for the text form of Guid.Empty and for
    /// Constants.AUTO.
    /// </summary>
    internal static bool IsNotEmptyUniqueId(this string uniqueId)
      => !string.IsNullOrEmpty(uniqueId) && !Guid.Empty.ToString().Equals(uniqueId) && uniqueId != Constants.AUTO;

    internal static List<SelectPlacementRulesResult> PlaceHangers(UIDocument activeUIDoc,
                                                List<SelectedGroup> selectedGroups,
                                                HangerRuleAssignment currentHangerType
                                                )
    {
      // Reference planes, link instances and levels from the active document are passed by name
      // and unique id to the rod attachment settings controller before the placement window opens,
      // so its lists reflect this document.
      var planes = new FilteredElementCollector(activeUIDoc.Document)
                  .OfClass(typeof(ReferencePlane))
                  .ToElements().Cast<ReferencePlane>().ToList();

      var linkedModels = new FilteredElementCollector(activeUIDoc.Document)
                  .OfClass(typeof(RevitLinkInstance))
                  .ToElements().Cast<RevitLinkInstance>().ToList();

      var levels = new FilteredElementCollector(activeUIDoc.Document)
                  .OfClass(typeof(Level))
                  .ToElements().Cast<Level>().ToList();


      RodAttachmentSettingsController controller = DirectShapeControl.UI.ViewModel.Dialogs.RodAttachmentSettingsController.GetInstance();
      controller.UpdatePlaneList(planes.Select(plane => new DefaultItem(plane.Name, plane.UniqueId)));
      controller.UpdateLinkedModelList(linkedModels.Select(linkedModel => new DefaultItem(linkedModel.Name, linkedModel.UniqueId)));
      controller.UpdateLevelList(levels.Select(level => new DefaultItem(level.Name, level.UniqueId)));

      // The window gathers placement rules for the selected groups, and its result list is
      // returned as is.
      var hangerPlacementWindowUtils = new HangerPlacementRuleWindowUtils(activeUIDoc, selectedGroups, currentHangerType);
      return hangerPlacementWindowUtils.SelectPlacementRules();
    }

    internal static SelectPlacementRulesResult QuickPlaceHanger(UIDocument activeUIDoc,
                                                Document document,
                                                IEnumerable<ElementId> selection,
                                                HangerRuleAssignment currentHangerType,
                                                bool withFittings = false)
    {
      SelectPlacementRulesResult result = null;

      // Rules are parsed directly for the given selection without opening a window; withFittings
      // is passed on to the parser.
      var placementRulesUtils = new PlacementRulesUtils(activeUIDoc, document, selection, withFittings);
      var parsedHangerRules = placementRulesUtils.ParseAllowableRules(PlacementMethods.SelectedElements, currentHangerType, null);
      if (parsedHangerRules != null)
      {
        result = new SelectPlacementRulesResult(parsedHangerRules, PlacementMethods.SelectedElements, currentHangerType);
      }

      // A null parse result becomes a cancelled result, so callers never receive null.
      return result ?? SelectPlacementRulesResult.CreateCancelled();
    }

    internal static bool ConditionFilter(this List<HangerSettingsConditions> hangerSettingsConditions, Element element)
    {
      // Elements that the MEP filter rejects pass unconditionally; only MEP elements are tested
      // against the conditions.
      if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(element))
      {
        // Duct shape type and size type come from the first condition and apply to the whole list,
        // so all conditions in the list are expected to share them.
        if (PlacementRulesUtils.AllowDuctShapeType(element
                , hangerSettingsConditions.FirstOrDefault().DuctShapeType) is false)
        {
          return false;
        }

        var mepSize = MepUtils.GetMainPrimaryMepSize(element);
        var size = PlacementRulesUtils.GetSizeBySizeType(mepSize
          , hangerSettingsConditions.FirstOrDefault().SizeType);
        // Keeps the conditions whose inclusive size range covers the element. With size 4 and
        // ranges 2–6 and 5–8, only the first remains, and AllowCondition then decides.
        var conditions = hangerSettingsConditions.Where(cond => ScalarMath.IsGreaterThanEqualTo(size, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(size, cond.MepSizeMax)).ToList();
        if (conditions.Any() is false)
        {
          return false;
        }
        // One passing condition is enough to allow the element; if none passes, it is rejected.
        foreach (var condition in conditions)
        {
          if (AllowCondition(element, size, condition) is true)
          {
            return true;
          }
        }
        return false;
      }
      return true;
    }

    internal static bool ConditionFilter(this HangerSettingsConditions hangerSettingsCondition, Element element)
    {
      // A null condition rejects every element, including non-MEP ones.
      if (hangerSettingsCondition is null)
        return false;

      if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(element))
      {
        if (PlacementRulesUtils.AllowDuctShapeType(element
                , hangerSettingsCondition.DuctShapeType) is false)
        {
          return false;
        }

        var mepSize = MepUtils.GetMainPrimaryMepSize(element);
        var size = PlacementRulesUtils.GetSizeBySizeType(mepSize
          , hangerSettingsCondition.SizeType);
        // Unlike the list version, this single-condition version checks the size range only inside
        // AllowCondition.
        return AllowCondition(element, size, hangerSettingsCondition) is true;
      }
      return true;
    }

    internal static bool AllowCondition(Element element, double size, HangerSettingsConditions condition)
    {
      // Both range ends are inclusive. The check repeats here so that single-condition callers get
      // it too.
      if (ScalarMath.IsLessThan(size, condition.MepSizeMin) ||
          ScalarMath.IsGreaterThan(size, condition.MepSizeMax))
      {
        return false;
      }

      // A fabrication condition needs a FabricationPart whose service id and material are both in
      // the condition's lists; any other element fails.
      if (condition.ConditionType is DirectShapeModel.Enums.SettingsConditionType.Fabrication)
      {
        var fabPart = element as FabricationPart;
        if (fabPart is null)
        {
          return false;
        }

        return condition.FabricationCondition.Services.Contains(fabPart.ServiceId) &&
                condition.FabricationCondition.Materials.Contains(fabPart.Material);
      }

      // Non-fabrication conditions compare the condition's system parameter values with the
      // element's parameters.
      return PlacementRulesUtils.ParametersAreVaildForSysMep(condition.SystemCondition.ParametersValues, element);

    }

    internal static HangerSettings RefreshConditionsSettings(this DirectShape hanger, HangerSettings currentSettings, List<Element> galrinix)
    {
      // Nothing changes unless snapping is flagged for update and every MEP element resolved; an
      // empty list or one with missing elements returns the settings unchanged.
      if (currentSettings.SnappingRequireUpdate is true && galrinix.IsNullOrEmpty() is false && galrinix.Contains(null) is false)
      {
        // One main primary size per MEP element is passed to GetCorrectCondition, which picks the
        // condition for the whole set.
        var sizes = galrinix.Select(m => MepUtils.GetMainPrimaryMepSize(m)).ToList();
        var matchedCondition = currentSettings.GetCorrectCondition(sizes);
        // New settings are generated when the matched condition differs from the current one. For
        // multi-hanger settings they are also generated when there is no rule or when its minimum
        // run count is not below the number of MEP elements. For example, MinNumberOfRun 3 with
        // two runs regenerates even if the condition still matches.
        if ((currentSettings.HasCorrectCondition(matchedCondition) is false) ||
            ((currentSettings is MultiHangerSettings multiHangerProperties) &&
             !(multiHangerProperties.Rule is not null && multiHangerProperties.Rule.MinNumberOfRun < galrinix.Count)))
        {
          var newSettings = currentSettings.GenerateNewSettingsByCondition(matchedCondition);
          // The new settings are stored on the hanger as well as returned, so the parameters
          // change even if a caller discards the result.
          HangerParametersUtils.SetHangerProperties(hanger, newSettings);
          return newSettings;
        }
      }
      return currentSettings;
    }


    #region WEIGHT UTILS

    private static XYZ SetZToZero(XYZ xyz)
    {
      // Flattens points so that ComputeRodLoad compares horizontal distances only.
      return new XYZ(xyz.X, xyz.Y, 0);
    }

    private static void ComputeHangerLoad_Impl(DirectShape hanger)
    {
      try
      {
        // Invalid or deleted hangers are skipped without a message.
        if (hanger == null || !hanger.IsValidObject)
          return;

        WriteToLog(Environment.NewLine + "--- Hanger: " + ElementInfo(hanger));
        // Start may fail, for example when another transaction is already open. The writes below
        // then go into that open transaction, and no commit is made here. An early return disposes
        // the uncommitted transaction, which rolls it back.
        using var t = new Transaction(hanger.Document, "Compute Point Load");
        bool added = false;
        try
        {
          t.Start();
          added = true;
        }
        catch
        {
        }

        // Rod points come from the stored hanger parameters; without them there is nothing to
        // distribute the load to.
        var rodPoints = HangerParametersUtils.GetRodsPointData(hanger);
        if (rodPoints.Count == 0)
          return;

        var hangerLocation = GetHangerLocation(hanger);
        if (hangerLocation == null)
          return;

        var weightOfContentsPerCubicFoot = UnitUtils.ConvertToInternalUnits(500, UnitTypeId.PoundsMassPerCubicFoot);
        var totalLoad = 0.0;
        // Only MEP elements whose scope includes the hanger location contribute load.
        var galrinixForHanger = GetGalrinixForHanger(hanger, hangerLocation);
        // Loads are summed per rod across all MEP elements. Three slots are kept, matching the
        // three point load parameters written below.
        var rodLoads = new List<double>() { 0, 0, 0 }; // 3 rods
        // Insulation densities come from the global point load settings and are read once per
        // hanger.
        var insulationWeights = (new GlobalHangerSettingStoringUtils(true)).GetSettings().PointLoadSettings.InsulationWeights;
        foreach (var mep in galrinixForHanger)
        {
          WriteToLog("-- "+ElementInfo(mep));
          var hangers = GetHangersOnElement(mep, hanger.GetDocumentInfo());
          // The other hangers on the same element, this one included, are the neighbouring support
          // points. Hangers without a transform are ignored.
          var supportedLength = GetSupportedLength(mep, hangerLocation, hangers.Where(q => ExtractHangerTransform(q) != null).Select(q => ExtractHangerTransform(q).Origin));
          WriteToLog(string.Format("Length of {0} supported by this hanger = {1}", mep.Id, Math.Round(supportedLength, 1)));
          var supportedMepWeight = GetSupportedMepWeight(mep, supportedLength);
          WriteToLog(string.Format("Weight of {0} supported by this hanger = {1}", mep.Id, Math.Round(UnitUtils.ConvertFromInternalUnits(supportedMepWeight, UnitTypeId.PoundsMass), 1)));

          // Insulation weight uses the same supported length as the element itself.
          var insulationWeight = GetInsulationWeight(mep, supportedLength, insulationWeights);
          supportedMepWeight += insulationWeight;

          // Adds the weight of unhung fittings and parts reached through the connectors closest to
          // this hanger.
          var adjacentMepLoad = GetAdjacentMepLoad(mep, hanger);
          if (adjacentMepLoad > 0)
          {
            WriteToLog(string.Format("Weight of all adjacent elements supported by this hanger = {0}", Math.Round(UnitUtils.ConvertFromInternalUnits(adjacentMepLoad, UnitTypeId.PoundsMass), 1)));
            supportedMepWeight += adjacentMepLoad;
          }

          var mepLocationCurve = mep.Location as LocationCurve;
          if (mepLocationCurve != null)
          {
            // The load acts where the hanger location projects onto the element's curve, flattened
            // to plan like the rod points. An element without a location curve or a projection
            // adds nothing to the rods.
            var projection = mepLocationCurve.Curve.Project(hangerLocation);
            if (projection != null)
            {
              var projectionPoint = SetZtoZero(projection.XYZPoint);
              // The supported weight is multiplied by 32.174. ComputeRodLoad then splits it among
              // the rods in inverse proportion to their plan distance from the projection point.
              var loads = ComputeRodLoad(supportedMepWeight*32.174, rodPoints.Select(q => SetZToZero(PointDataToXYZ(q))).ToList(), projectionPoint);
              for(int i = 0; i < 3; i++)
              {
                rodLoads[i] += loads[i];
              }
            }
          }
        }
        totalLoad += rodLoads.Sum();
        WriteToLog("Total Load = " + Math.Round(UnitUtils.ConvertFromInternalUnits(totalLoad, UnitTypeId.PoundsForce),1));
        for (var i = 0; i < 3; i++)
        {
          // Each rod's load and its share of the total are written; a parameter the shape lacks is
          // skipped. Loads of 30, 10 and 0 give 75, 25 and 0 percent.
          var loadParam = hanger.LookupParameter("m_hanger_pointload_" + (i + 1));
          loadParam?.Set(rodLoads[i]);
          var percentParam = hanger.LookupParameter("m_hanger_pointload_distribution_percent_" + (i + 1));
          if (totalLoad > 0)
          {
            var loadPercent = 100.0 * rodLoads[i] / totalLoad;
            percentParam?.Set(Math.Round(loadPercent, 1));
          }
          else
          {
            // A zero total writes zero percentages instead of dividing by zero.
            percentParam?.Set(0);
          }
        }
        var totalLoadParam = hanger.LookupParameter("m_hanger_pointload_total");
        totalLoadParam?.Set(totalLoad);
        if (added)
          t.Commit();
      }
      catch (Exception ex)
      {
        Log.Instance.Info(
          $"PointLoad error in ComputeHangerLoad_Impl for hanger id {hanger.Id}: {ex.Message}");
        // The error is logged and rethrown, so ComputeHangerLoad catches it and reports false.
        throw;
      }
    }

    private static List<Element> GetGalrinixForHanger(DirectShape hanger, XYZ hangerLocation)
    {
      var properties = HangerParametersUtils.GetHangerProperties(hanger);
      var documentInfo = GetDocumentInfo(hanger, properties);

    
      // MEP ids are resolved in the MEP document. Missing elements and elements whose scope does
      // not cover hangerLocation are dropped.
      var galrinix = properties.MepIds
                                    .Select(q => documentInfo.MepDocument.GetElement(q))
                                    .Where(q => q != null)
                                    .Where(q => HangerAlignUtils.isHangerInMEPScope(hangerLocation, q))
                                    .ToList();

      return galrinix;
    }

    private static XYZ GetHangerLocation(DirectShape hanger)
    {
      var transform = ExtractHangerTransform(hanger);
      if (transform == null)
      {
        // A null transform triggers one regeneration and a second read before the hanger is given
        // up on.
        hanger.Document.Regenerate();
        transform = ExtractHangerTransform(hanger);
      }

      if (transform == null)
      {
        // The user is told to run the health checker, and the null result makes the caller skip
        // this hanger.
        ShowHealthCheckerMessage();
        return null;
      }
      XYZ hangerLocation = transform.Origin;
      return hangerLocation;
    }

    private static string ElementInfo(Element e)
    {
      // Log label made of the category, the name and the integer id.
      return e.Category.Name + " " + e.Name + " " + e.Id.GetValue_Integer();

    }

    private static double GetInsulationWeight(Element mep, double length, ObservableCollection<InsulationWeight> insulationWeights)
    {
      // Only elements with a reference insulation type parameter can carry insulation weight; all
      // others return 0.
      var param = mep.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);
      if (param != null)
      {
        var insulationSpecName = param.AsValueString();
        // The type name is matched after its discipline prefix is stripped, so the setting entries
        // hold only the part after the colon.
        var insulationSpecWithoutDiscipline = GetInsulationNameAfterDiscipline(insulationSpecName);
        var density = insulationWeights.FirstOrDefault(q => q.Name == insulationSpecWithoutDiscipline)?.Density;
        if (density.HasValue)
        {
          // The stored Density is multiplied by length and converted from pounds: 10 feet with a
          // density of 0.5 gives 5 pounds.
          var volume = length * density.Value;
          if (volume > 0)
          {
            WriteToLog(string.Format("Insulation weight of {0} = {1}", mep.Id, Math.Round(volume, 2)));
          }

          return UnitUtils.ConvertToInternalUnits(volume, UnitTypeId.PoundsMass);
        }
        return 0;
      }
      return 0;
    }

    internal static HangerSettings CleanMinNumberOfRuns(HangerSettings hangerSettings)
    {
      // Only multi-hanger settings are changed. The same object is modified in place and returned.
      var multiHangerSettings = hangerSettings as IMultiHangerSettings;
      if (multiHangerSettings is not null)
      {
        multiHangerSettings.Rule.MinNumberOfRun = 0;
        hangerSettings.Conditions.ForEach(condition =>
        {
          // Every condition's own rule is reset to zero as well as the main rule.
          condition.Rule.MinNumberOfRun = 0;
        });
      }
      return hangerSettings;
    }

    private static List<double> ComputeRodLoad(double totalWeight, List<XYZ> rodPositions, XYZ cg)
    {
      // Splits totalWeight among the rods by inverse plan distance from cg. With rods 1 and 3 feet
      // away, the factors are 1 and 1/3, summing to 4/3, so a total of 100 becomes 75 and 25.
      var numberOfRods = rodPositions.Count;
      var relativeDistances = new double[numberOfRods];
      var match = false;
      var matchPosition = -1;
      for (var i = 0; i < numberOfRods; i++)
      {
        var d = rodPositions[i].DistanceTo(cg);
        // A rod within 1e-8 of the load point takes the whole weight, which avoids dividing by
        // zero. If several rods coincide, the last one found takes it.
        if (d < 1e-8)
        {
          match = true;
          matchPosition = i;
        }
        relativeDistances[i] = d < 1e-8 ? 0 : 1 / d;
      }
      // Always three slots, one per rod load parameter; slots beyond the number of rods stay 0.
      var rodWeights = new List<double>() { 0, 0, 0 };
      if (match)
      {
        rodWeights[matchPosition] = totalWeight;
      }
      else
      {
        var sum = relativeDistances.Sum();
        for (var i = 0; i < numberOfRods; i++)
        {
          rodWeights[i] = relativeDistances[i] / sum * totalWeight;
        }
      }

      return rodWeights.ToList();
    }

    private static string GetInsulationNameAfterDiscipline(string s)
    {
      // The greedy first group splits at the last colon followed by whitespace, so "A: B: C"
      // yields "C". Text without such a separator returns null, which matches no density entry.
      var regex = new Regex(@"^(.*):\s(.*)");
      var m = regex.Match(s);
      if (m.Success)
      {
        return m.Groups[2].Value;
      }
      return null;
    }
    public static int ComputeHangerLoadWithProgress(IEnumerable<DirectShape> hangers)
    {
      // Returns how many hangers were computed before completion, cancellation or the first
      // failure.
      var totalCount = 0;
      if (hangers == null || !hangers.Any())
      {
        TaskDialog.Show("Status", "No hangers found.");
        return totalCount;
      }

      // The progress bar counts only the given hangers, not the document-wide first pass.
      var progressForm = new ProgressForm("Computing Point Loads", "", hangers.Count(), true,
        true, true);

      var firstHanger = hangers.First();
      // The log is placed one folder above the temp path, and any earlier log is deleted so each
      // run starts a fresh file. WriteToLog does nothing until this path is set.
      logFile = Path.Combine(Path.GetTempPath(), @"..", @"BIMPro Hanger Point Load log.txt");
      if (System.IO.File.Exists(logFile))
      {
        System.IO.File.Delete(logFile);
      }
      // First pass: every hanger in the document, not only the given ones, walks its MEP
      // connectors in counting mode. Each adjacent element records how many hanger walks reach it.
      // GetMepWeight later divides that element's weight by the count, so an element reached from
      // three hangers gives a third of its weight to each.
      AdjacentLoadDictionary = new Dictionary<ElementId, int>();
      foreach (var hanger in GetAllDirectShapeHangers(firstHanger.Document))
      {
        var hangerTransform = ExtractHangerTransform(hanger);
        if (hangerTransform == null)
          continue;
        var galrinix = GetGalrinixForHanger(hanger, hangerTransform.Origin);

        foreach (var mep in galrinix)
        {
          GetAdjacentMepLoad(mep, hanger, true);
        }
      }

      var document = firstHanger.Document;
      // The group collects the per-hanger transactions, and Assimilate merges them into a single
      // undo step.
      using (var t = new TransactionGroup(firstHanger.Document, "Compute Point Loads"))
      {
        t.Start();

        foreach (var hanger in hangers)
        {
          if (progressForm.IsCancelled)
          {
            progressForm.Close();
            break;
          }

          // false computes one hanger per call. The first failure stops the loop, and that hanger
          // is not counted.
          var ok = ComputeHangerLoad(hanger,false);
          if (!ok)
          {
            break;
          }
          totalCount++;
          progressForm.Increment();
        }
        t.Assimilate();
      }

      progressForm.Close();
      return totalCount;
    }

    private static void ShowHealthCheckerMessage()
    {
      const string title = "Alert";
      const string id = "SBD_BIMPRO_HangerPointLoad_RunHealthChecker";
      var message = "Hanger health checker needs to run before computing hanger loads";
      // Automatic title prefixing is turned off, so the dialog shows only the given title.
      var taskDialog = new TaskDialog(title)
      {
        TitleAutoPrefix = false,
        Id = id,
        MainInstruction = message
      };
      taskDialog.Show();
    }

    /// <summary>
    /// Returns false when the hanger cannot be placed or an error occurs. When
    /// computeAllHangersOnThisMep is set, it also recomputes every other hanger on the hanger's
    /// GalriNix, each one once.
    /// </summary>
    public static bool ComputeHangerLoad(DirectShape hanger, bool computeAllHangersOnThisMep)
    {
      try
      {
        // Invalid hangers return false without any message.
        if (hanger == null || !hanger.IsValidObject)
          return false;

        var doc = hanger.Document;
        
        // A regeneration error is ignored, and the transform is read again either way.
        var transform = ExtractHangerTransform(hanger);
        if (transform == null)
        {
          try
          {
            doc.Regenerate();
          }
          catch
          {

          }
        }
        transform = ExtractHangerTransform(hanger);
        if (transform == null)
        {
          ShowHealthCheckerMessage();
          return false;
        }

        var properties = HangerParametersUtils.GetHangerProperties(hanger);
        var documentInfo = GetDocumentInfo(hanger, properties);
        // Lazy query; it is enumerated only when computeAllHangersOnThisMep is set.
        var galrinix = properties.MepIds
                                      .Select(q => documentInfo.MepDocument.GetElement(q))
                                      .Where(q => q != null && HangerAlignUtils.isHangerInMEPScope(transform.Origin, q));

        // The hanger itself comes first. Other hangers are appended only when their id is not yet
        // in the list, so each one is computed once.
        var hangersToRun = new List<DirectShape>() { hanger };
        if (computeAllHangersOnThisMep)
        {
          foreach (var mep in galrinix)
          {
            if (mep.Id == hanger.Id)
              continue;
            var hangersOnMep = GetHangersOnElement(mep, documentInfo)
                .Where(q => hangersToRun.Select(w => w.Id).Contains(q.Id) == false);
            hangersToRun.AddRange(hangersOnMep);
          }
        }

        foreach (var h in hangersToRun)
        {
          // Each hanger runs in its own transaction inside _Impl. An exception from any of them
          // ends the loop, and the method returns false.
          ComputeHangerLoad_Impl(h);
        }
      }
      catch (Exception ex)
      {
        Log.Instance.Info(
                $"PointLoad error in ComputeHangerLoad: hanger id {hanger.Id}: {ex.Message}");
        return false;
      }

      return true;
    }
    private static XYZ PointDataToXYZ(DirectShapeControl.Model.PointData pointData)
    {
      // The point components are cast to double to build a Revit point.
      return new XYZ((double)pointData.Point.X, (double)pointData.Point.Y, (double)pointData.Point.Z);
    }

    private static XYZ ChangePointZ(XYZ xyz, double z)
    {
      return new XYZ(xyz.X, xyz.Y, z);
    }

    private static XYZ SetZtoZero(XYZ xyz)
    {
      return ChangePointZ(xyz, 0);
    }

    private static List<DirectShape> GetHangersOnElement(Element e, DirectShapeControl.Model.HangerDocumentInfo documentInfo)
    {
      // Reads the unique ids of the hangers aligned to the element from its aligned properties and
      // resolves them in the hanger document; ids that do not resolve to a DirectShape are
      // dropped.
      return HangerParametersUtils.GetAlignedProperties(e, documentInfo).AlignedDirectShapesUniqueId
        .Select(id => documentInfo.HangerDocument.GetElement(id)).Where(q => q is DirectShape).Cast<DirectShape>().ToList();
    }

    /// <summary>
    /// Shared by Traverse for the current walk; GetAdjacentMepLoad resets both lists before each
    /// walk.
    /// </summary>
    private static List<Connector> VisitedConnectors = new List<Connector>();
    private static List<string> VisitedConnectorDetails = new List<string>();

    private static double GetAdjacentMepLoad(Element mep, DirectShape hanger, bool computeAdjacentDictionaryValues = false)
    {
      // Each call starts a fresh walk, forgetting connectors visited for another element or
      // hanger.
      VisitedConnectors = new List<Connector>();
      VisitedConnectorDetails = new List<string>();
      var doc = mep.Document;


      var manager = GetConnectorManager(mep);
      // An element of a kind without a connector manager adds no adjacent load.
      if (manager == null)
      {
        return 0;
      }
      var connectors = manager.Connectors.Cast<Connector>().ToList();
      // Reads this hanger's transform directly; both callers already read it successfully before
      // calling.
      var hangerLocation = ExtractHangerTransform(hanger).Origin;
      var foundConnectors = new List<Connector>();
      var properties = HangerParametersUtils.GetHangerProperties(hanger);
      var documentInfo = GetDocumentInfo(hanger, properties);
      var hangersOnMep = GetHangersOnElement(mep, documentInfo)
          .Where(q => q.Id != hanger.Id)
          .Select(q => ExtractHangerTransform(q))
          .Where(t => t != null)
          .Select(t => t.Origin);
      // A connector is followed only when this hanger is closer to it than every other hanger on
      // the element, so each end of a run belongs to its nearest hanger. On a 10 foot pipe with
      // hangers at 2 and 8 feet, the hanger at 2 takes the connector at 0, and the connector at 10
      // goes to the other hanger.
      foreach (var connector in connectors)
      {
        var d = connector.Origin.DistanceTo(hangerLocation);
        if (hangersOnMep.Any())
        {
          var distances = hangersOnMep.Select(q => q.DistanceTo(connector.Origin)).OrderBy(q => q).ToList();
          if (d < distances.First())
          {
            foundConnectors.Add(connector);
          }
        }
        else
        {
          foundConnectors.Add(connector);
        }
      }

      var sum = 0.0;
      foreach (var c in foundConnectors)
      {
        // OwnerConnectors is reset for each starting connector, so owners found beyond one end are
        // not mixed with those beyond another.
        OwnerConnectors = new List<Connector>();
        Traverse(c, documentInfo);
        // The owners are the unhung elements reached beyond this connector; elements that carry
        // hangers stop the walk and are excluded.
        var owners = OwnerConnectors.Select(q => q.Owner).Distinct().Select(q => q.Id).Distinct().ToList();
        // In counting mode, each reached owner's counter is incremented and no weight is computed.
        if (computeAdjacentDictionaryValues)
        {
          foreach(var o in owners)
          {
            if(AdjacentLoadDictionary.TryGetValue(o, out var value))
            {
              AdjacentLoadDictionary[o] = value + 1;
            }
            else
            {
              AdjacentLoadDictionary.Add(o, 1);
            }
          }
          continue;
        }

        var elements = owners
          .Select(q => documentInfo.MepDocument.GetElement(q)).ToList();

        List<Element> connectedPipesOrDucts = new();
        List<ElementId> connectedPipesOrDuctsIds = new();
        if (elements.Any())
        {
          // for PipeFittings like Union and Tee that is FamilyInstance

          if ((elements.First() as FamilyInstance) is FamilyInstance fi)
          {
            // For a family instance fitting, its connectors are followed out to the nearest pipes
            // or ducts, which later supply the density or gauge for the fitting's weight.
            ConnectorsForGetConnectedPipesOrDucts = new List<Connector>();
            GetConnectedPipesOrDucts(GetConnectorManager(fi).Connectors.Cast<Connector>().ToList());
            connectedPipesOrDucts = ConnectorsForGetConnectedPipesOrDucts
              .Select(q => q.Owner).Distinct().ToList();
          }
          else if (elements.Any() && elements.First() is FabricationPart)
          {
            // For fabrication parts, the first part with weight supplies the connectors, and only
            // neighbouring fabrication parts with weight are kept.
            var fc = elements.Cast<FabricationPart>().FirstOrDefault(q => q.Weight > 0);
            ConnectorsForGetConnectedPipesOrDucts = new List<Connector>();
            GetConnectedPipesOrDucts(GetConnectorManager(fc)?.Connectors.Cast<Connector>().ToList());
            connectedPipesOrDucts = ConnectorsForGetConnectedPipesOrDucts
              .Select(q => q.Owner).Where(q => q is FabricationPart && (q as FabricationPart).Weight > 0).Distinct().ToList();
          }
        }
        // Only neighbours that carry hangers are kept as reference elements.
        connectedPipesOrDucts = connectedPipesOrDucts.Where(q => GetHangersOnElement(q,documentInfo )?.Count > 0).ToList();
        if (connectedPipesOrDucts.Any())
        {
          connectedPipesOrDuctsIds = connectedPipesOrDucts.Select(q => q.Id).Distinct().ToList();
        }
        // Each reached element's weight is computed against those reference neighbours and divided
        // by its sharing count inside GetMepWeight.
        var loads = elements.Select(q => GetMepWeight(q, connectedPipesOrDucts)).ToList();

        #region AccountForFabWithSlopeAndConduits
        // The point load settings decide whether water weight is included and supply the
        // insulation densities.
        var settings = new GlobalHangerSettingStoringUtils(true).GetSettings().PointLoadSettings;
        foreach (var elem in elements)
        {
          // Water is counted only in fabrication parts with weight that have both Angle and Center
          // Radius dimensions. A part missing either dimension skips both the water and the
          // insulation addition.
          if (elem is FabricationPart && elem is FabricationPart fab && (fab.Weight > 0) && settings.IncludeWaterWeight)
          {
            var dims = fab.GetDimensions();
            var angleDim = dims.FirstOrDefault(q => q.Name == "Angle");
            var centerRadiusDim = dims.FirstOrDefault(q => q.Name == "Center Radius");

            if(angleDim is null || centerRadiusDim is null)
            {
              continue;
            }
            var angleDimVal = fab.GetDimensionValue(angleDim);
            var centerRadiusDimVal = fab.GetDimensionValue(centerRadiusDim);

            var paramDiameter = elem.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
            var diameter = paramDiameter.AsDouble();
            // Volume is the inner cross-section, pi/4 times the diameter squared, times centre
            // radius times angle. The water weight is then divided by the element's sharing count,
            // like its own weight.
            var vol = Math.PI / 4 * Math.Pow(diameter, 2) * centerRadiusDimVal * angleDimVal;
            var weight = GetWaterWeight(elem, vol, settings) / AdjacentLoadDictionary[elem.Id];
            if (weight > 0)
            {
              WriteToLog(string.Format("Water weight of {0} = {1}", elem.Id, weight));
            }
            loads.Add(weight);
          }

          // Insulation length is taken as each element's bounding box diagonal, and the insulation
          // weight is shared like the element's own weight.
          var bb = elem.get_BoundingBox(null);
          var pipeLength = Line.CreateBound(bb.Min, bb.Max).Length;
          var insulationWeight = GetInsulationWeight(elem, pipeLength, settings.InsulationWeights) / AdjacentLoadDictionary[elem.Id];
          loads.Add(insulationWeight);
        }
        #endregion

        // This end's total is logged when positive and added to the sum returned.
        if(loads.Count > 0)
        {
          var total = loads.Sum();
          if (total > 0)
          {
            WriteToLog(string.Format("Total Adjacent load = {0}", Math.Round(UnitUtils.ConvertFromInternalUnits(total, UnitTypeId.PoundsMass), 1)));
          }
          sum += total;
        }
      }
      return sum;
    }

    /// <summary>
    /// Filled by GetConnectedPipesOrDucts; callers reset it before each search.
    /// </summary>
    private static List<Connector> ConnectorsForGetConnectedPipesOrDucts;
    private static void GetConnectedPipesOrDucts(List<Connector> connectors)
    {
      if (connectors == null)
        return;
      // A pipe or duct ends the search at its connector, and so does a curve-based fabrication
      // part. Any other owner, such as a fitting, has all its connectors added and searched in
      // turn. Owners already collected are skipped.
      foreach (var c in connectors.ToList())
      {
        var refs = c.AllRefs.Cast<Connector>().ToList();
        foreach (var r in refs)
        {
          var owner = r.Owner;

          if (owner is Pipe || owner is Duct)
          {
            ConnectorsForGetConnectedPipesOrDucts.Add(r);
            continue;
          }
          else
          {
            // This check is what keeps the recursion from entering an owner that is already
            // collected.
            if (ConnectorsForGetConnectedPipesOrDucts.Select(q => q.Owner.Id).Contains(r.Owner.Id))
              continue;
            if (owner is FabricationPart f && f.Location is LocationCurve)
            {
              ConnectorsForGetConnectedPipesOrDucts.Add(r);
              continue;
            }
            var cm = GetConnectorManager(r.Owner)?.Connectors.Cast<Connector>().ToList();
            if (cm != null)
            {
              foreach (var cm2 in cm)
              {
                ConnectorsForGetConnectedPipesOrDucts.Add(cm2);
                GetConnectedPipesOrDucts(new List<Connector>() {cm2});
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Connectors of the unhung elements reached by Traverse; GetAdjacentMepLoad resets it for each
    /// starting connector.
    /// </summary>
    private static List<Connector> OwnerConnectors = new List<Connector>();

    private static void Traverse(Connector c, DirectShapeControl.Model.HangerDocumentInfo documentInfo)
    {

      try
      {
        // Walks depth-first from c. Connectors are compared by their GetConnectorDetails text
        // rather than by reference, so the same connector reached by another path is recognised.
        // An owner that carries hangers is a boundary: its connectors are neither collected nor
        // followed.
        VisitedConnectors.Add(c);
        VisitedConnectorDetails.Add(GetConnectorDetails(c));
        foreach (var r in c.AllRefs.Cast<Connector>().Where(w => !VisitedConnectorDetails.Contains(GetConnectorDetails(w))).ToList())
        {
          if (!VisitedConnectorDetails.Contains(GetConnectorDetails(r)))
          {
            VisitedConnectorDetails.Add(GetConnectorDetails(r));
            VisitedConnectors.Add(r);

            var manager = GetConnectorManager(r.Owner);
            if (manager != null)
            {
              if (GetHangersOnElement(r.Owner, documentInfo)?.Count > 0)
              {
                continue;
              }
              foreach (var con in manager.Connectors.Cast<Connector>().ToList().Where(q => !VisitedConnectorDetails.Contains(GetConnectorDetails(q))))
              {
                OwnerConnectors.Add(con);
                Traverse(con, documentInfo);
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    private static ConnectorManager GetConnectorManager(Element e)
    {
      ConnectorManager manager = null;

      // Only fabrication parts, pipes, ducts and family instances with an MEP model provide
      // connectors. Anything else, conduits included, returns null.
      if (e is FabricationPart fab)
      {
        manager = fab.ConnectorManager;
      }
      else if (e is Pipe pipe)
      {
        manager = pipe.ConnectorManager;
      }
      else if (e is Duct duct)
      {
        manager = duct.ConnectorManager;
      }

      else if (e is FamilyInstance fi)
      {
        manager = fi.MEPModel?.ConnectorManager;
      }

      return manager;
    }

    private static string GetConnectorDetails(Connector c)
    {
      // The origin is part of the key only for physical connectors; other connector types use the
      // owner id and connector id alone.
      if (c.ConnectorType == ConnectorType.Physical)
      {
        return c.Owner.Id.GetValue_Integer() + "-" + c.Origin?.ToString() + "-" + c.Id;
      }
      else
      {
        return c.Owner.Id.GetValue_Integer() + "-" + c.Id;
      }
    }

    private static double GetPipeDensity(Material material)
    {
      // The structural asset density is preferred. A missing or zero density falls back to a
      // constant chosen from the material name.
      var structuralId = material.StructuralAssetId;


      var density = 0.0;
      if (structuralId != ElementId.InvalidElementId && structuralId != null)
      {
        if (material.Document.GetElement(structuralId) is PropertySetElement propertySetElement)
          density = propertySetElement.GetStructuralAsset().Density;
      }
      if (density == 0)
      {
        // The guards are checked in order and the first match wins, so "stainless steel" is caught
        // before the broader "steel" test. Names that match none get the same value as copper.
        switch (material.Name.ToLower())
        {
          case var _ when material.Name.ToLower().Contains("copper"):
            density = 253.0;
            break;
          case var _ when material.Name.ToLower().Contains("polyvinyl chloride") || material.Name.ToLower().Contains("pvc"):
            density = 36.5;
            break;
          case var _ when material.Name.ToLower().Contains("iron"):
            density = 201.0;
            break;
          case var _ when material.Name.ToLower().Contains("stainless steel"):
            density = 229.0;
            break;
          case var _ when material.Name.ToLower().Contains("steel"):
            density = 223.0;
            break;
          default:
            density = 253.0;
            break;
        }
      }
      return density;
    }

    private static Material GetPipeMaterial(Pipe pipe)
    {
      var doc = pipe.Document;
      // The material comes from the pipe segment's material id; a non-material result gives null,
      // and GetPipeWeight then returns 0.
      return doc.GetElement(pipe.PipeSegment.MaterialId) as Material;
    }

    public static double GetInstanceWeightFromSQWeight(FamilyInstance fi)
    {
      // A positive double SQ_Weight is taken as the whole instance weight in pounds and converted
      // to internal mass units.
      var param = fi.LookupParameter("SQ_Weight");
      if (param is not null && param.StorageType == StorageType.Double)
      {
        double value = param.AsDouble();
        if (value > 0)
        {
          return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.PoundsMass);
        }
      }
      return 0;
    }

    public static double GetPipeWeightFromSQWeight(Pipe pipe)
    {
      var param = pipe.LookupParameter("SQ_Weight");
      if (param is not null && param.StorageType == StorageType.Double)
      {
        double weight = param.AsDouble();
        if (weight > 0)
        {
          // On pipes, SQ_Weight is a weight per foot: 2 pounds per foot over 10 feet gives 20
          // pounds.
          var length = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
          var weightInternal = UnitUtils.ConvertToInternalUnits(weight, UnitTypeId.PoundsMass);
          var totalWeight = length * weightInternal;
          WriteToLog(string.Format("Pipe {0} weight (total) = {1} based on SQ_Weight {2} & length = {3}", 
            pipe.Id, Math.Round(weight*length,1), weight, Math.Round(length,1)));
          return totalWeight;
        }
      }
      return 0;
    }

    private static double GetPipeWeight(Pipe pipe)
    {
      var length = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
      // A positive SQ_Weight overrides the geometric calculation.
      var weightBasedOnSqWeight = GetPipeWeightFromSQWeight(pipe);
      if(weightBasedOnSqWeight > 0)
      {
        return weightBasedOnSqWeight;
      }
      var material = GetPipeMaterial(pipe);
      if(material is null)
      {
        return 0;
      }
      var density = GetPipeDensity(material);
      var innerD = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble();
      var outerD = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
      // Wall volume is length times the ring area. A 10 foot pipe with outer diameter 0.2 and
      // inner diameter 0.18 gives 10 × π × (0.01 − 0.0081) ≈ 0.06 cubic feet, which is then
      // multiplied by density.
      var volume = length * Math.PI * (Math.Pow(outerD / 2, 2) - Math.Pow(innerD / 2, 2));
      var weight = volume * density;
      WriteToLog(string.Format("Pipe {0} weight (total) = {1} based on volume = {2} & density = {3}",
        pipe.Id, Math.Round(UnitUtils.ConvertFromInternalUnits(weight, UnitTypeId.PoundsMass), 2), Math.Round(volume, 1), density));
      if(weight <= 0)
      {
        Log.Instance.Info($"PointLoad error: GetPipeWeight {weight} for pipe {pipe.Id}");
      }
      return weight;
    }

    private static double GetDuctWeightPerSqFt(Element e)
    {
      int gauge;
      // Gauge may be stored as an integer or as numeric text. Anything else shows an error and
      // throws, whereas GetDuctWeight returns 0 in the same case.
      var param = e.LookupParameter("Gauge");
      if (param != null && param.StorageType == StorageType.Integer)
      {
        gauge = param.AsInteger();
      }
      else if (param != null && param.StorageType == StorageType.String)
      {
        if (int.TryParse(e.LookupParameter("Gauge")?.AsString(), out gauge) is false)
        {
          TaskDialog.Show("Error", "Cannot compute duct weight because there is no Gauge parameter");
          throw new NotImplementedException("Cannot compute duct weight because there is no Gauge parameter");
        }
      }
      else
      {
        TaskDialog.Show("Error", "Cannot compute duct weight because there is no Gauge parameter");
        throw new NotImplementedException("Cannot compute duct weight because there is no Gauge parameter");
      }
      // The material text selects the metal table; a missing or unrecognised material falls back
      // to stainless steel.
      var ductWeightPerSqFt = e.LookupParameter("Material")?.AsString() switch
      {
        "Galvanized" or "Galvanized Steel" => GetWeightPerSquareFoot(MetalType.GalvanizedSteel, gauge),
        "Al" or "Aluminum" => GetWeightPerSquareFoot(MetalType.Aluminum, gauge),
        "Steel" => GetWeightPerSquareFoot(MetalType.Steel, gauge),
        _ => GetWeightPerSquareFoot(MetalType.StainlessSteel, gauge)
      };
      return ductWeightPerSqFt;
    }

    private static double GetConduitWeight(Conduit c)
    {
      // The conduit type name is matched against the configured conduit materials; an unmatched
      // type weighs 0.
      var conduitTypeName = c.Document.GetElement(c.GetTypeId()).Name;

      var settingsStoringUtils = new GlobalHangerSettingStoringUtils(false);
      var settings = settingsStoringUtils.GetSettings();
      var conduitMaterial =
        settings.PointLoadSettings.ConduitMaterials.FirstOrDefault(q => q.ConduitTypeName == conduitTypeName);
      if (conduitMaterial == null)
      {
        WriteToLog($"PointLoad error conduitMaterial = null for element {c.Id}");
        Log.Instance.Info($"PointLoad error conduitMaterial = null for element {c.Id}");
        return 0;
      }

      if (conduitMaterialSizeWeight.TryGetValue(conduitMaterial.ConduitMaterialName, out var dictionary) is false)
      {
        WriteToLog($"PointLoad error no material data for {conduitMaterial.ConduitMaterialName}");
        Log.Instance.Info($"PointLoad error no material data for {conduitMaterial.ConduitMaterialName}");
        return 0;
      }
      var diameter = c.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
      // The feet diameter is converted to inches, rounded to three places, and looked up by exact
      // double equality. A size that is not one of the table keys finds no entry and gives 0
      // weight.
      var inch = Math.Round(diameter * 12, 3);
      if (dictionary.TryGetValue(inch, out var weightPerFoot))
      {
        WriteToLog(string.Format("{0} Conduit with diameter {1}\" weight per foot = {2}", conduitMaterial.ConduitMaterialName,  inch, weightPerFoot));
        var length = c.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
        // The weight is the per-foot value times the length, and the wire weight is then added in
        // internal units.
        var weight = weightPerFoot * length;
        var weightInternal = UnitUtils.ConvertToInternalUnits(weight, UnitTypeId.PoundsMass);
        WriteToLog(string.Format("Conduit weight without wires = {0}", Math.Round(weight, 2)));
        var wireWeight = GetWireWeight(length, diameter, conduitMaterial.ConduitMaterialName);
        var totalWeight = weightInternal + wireWeight;
        return totalWeight;
      }
      WriteToLog($"PointLoad error no weight entry for {conduitMaterial.ConduitMaterialName} diameter {inch}");
      Log.Instance.Info($"PointLoad error no weight entry for {conduitMaterial.ConduitMaterialName} diameter {inch}");
      return 0;
    }

    private static double GetWireWeight(double length, double diameter, ConduitMaterialName conduitMaterial)
    {
      // Wire weight is the wire count times 0.016 times the length. For 0.75 inch EMT over 10
      // feet: 22 × 0.016 × 10 = 3.52 pounds.
      var maxWires = GetMax14GaugeWires(diameter, conduitMaterial);
      var weightOfWires = (double)maxWires * 0.016 * length;
      WriteToLog(string.Format("Conduit wire weight = {0} ({1} * {2} * {3} weight per foot of 14 gauge wire)", Math.Round(weightOfWires, 2), maxWires, Math.Round(length, 2), 0.016));
      return UnitUtils.ConvertToInternalUnits(weightOfWires, UnitTypeId.PoundsMass);
    }

    /// <param name="size">Pass the conduit diameter in decimal feet</param>
    /// <param name="conduitMaterial"></param>
    /// <returns></returns>
    private static int GetMax14GaugeWires(double size, ConduitMaterialName conduitMaterial)
    {
      // Feet are converted to inches and rounded to three places so the key can match exactly:
      // 0.0625 feet becomes 0.75.
      var d = Math.Round(size * 12, 3);
      if (conduitMaxWireData.TryGetValue(d, out var dictionary))
      {
        if (dictionary.TryGetValue(conduitMaterial, out var maxWires))
        {
          WriteToLog(string.Format("{0} Conduit with diameter {1}\" able to hold {2} wires", conduitMaterial, d, maxWires));
          return maxWires;
        }
      }
      WriteToLog(string.Format("Cannot determine capacity of {0} conduit with diameter {1}\"", conduitMaterial, d));
      return 0;
    }

    private static double GetDuctWeight(Duct duct)
    {
      int gauge;
      var param = duct.LookupParameter("Gauge");
      if (param != null && param.StorageType == StorageType.Integer)
      {
        gauge = param.AsInteger();
      }
      else if (param == null || param.StorageType != StorageType.String ||
               int.TryParse(duct.LookupParameter("Gauge")?.AsString(), out gauge) is false)
      {
        // A missing or unusable gauge shows a dialog that can be suppressed, and the method
        // returns 0 instead of throwing.
        var td = new TaskDialog("Error")
        {
          MainInstruction = "Cannot compute duct weight because the duct does not have a Gauge parameter"
        };
        td.EnableDoNotShowAgain("Duct_No_Gauge", true, "Do not show again");
        td.Show();
        Log.Instance.Info($@"PointLoad error GetDuctWeight returned 0 for {duct.Id}");
        return 0;
      }

      var ductWeightPerSqFt = duct.LookupParameter("Material")?.AsString() switch
      {
        "Galvanized" or "Galvanized Steel" => GetWeightPerSquareFoot(MetalType.GalvanizedSteel, gauge),
        "Al" or "Aluminum" => GetWeightPerSquareFoot(MetalType.Aluminum, gauge),
        "Steel" => GetWeightPerSquareFoot(MetalType.Steel, gauge),
        _ => GetWeightPerSquareFoot(MetalType.StainlessSteel, gauge)
      };

      double surfaceArea = 0.0;
      var geo = duct.get_Geometry(new Options());
      // The duct direction comes from its location line. Planar faces whose normal is parallel to
      // that direction are the end faces and are left out, so only the wall area is summed.
      var normal = (((LocationCurve)duct.Location).Curve as Line).Direction;
      foreach (GeometryObject obj in geo)
      {
        if (obj is Solid solid)
        {
          foreach (var face in solid.Faces.Cast<Face>())
          {
            if ((face is PlanarFace planarFace) == false || (!planarFace.FaceNormal.IsAlmostEqualTo(normal) && !planarFace.FaceNormal.IsAlmostEqualTo(normal.Negate())))
              surfaceArea += face.Area;
          }
        }
      }
     
      WriteToLog(string.Format("Duct gauge = {0}, weightPerSqFt = {1}, surface area (sq ft) = " + surfaceArea, gauge, ductWeightPerSqFt));
      // Weight is wall area times the per-square-foot value: 20 square feet of 22 gauge steel
      // gives 25 pounds.
      return UnitUtils.ConvertToInternalUnits(ductWeightPerSqFt*surfaceArea, UnitTypeId.PoundsMass);
    }

    private static double GetWeightPerSquareFoot(MetalType metal, int gauge)
    {
      // The tables cover gauges 18 to 26 in steps of 2. Any other gauge is logged and throws
      // NotImplementedException.
      var gaugeWeights = new Dictionary<int, double>();
      if (metal == MetalType.Steel)
      {
        gaugeWeights = new Dictionary<int, double>()
        {
          { 18, 2.0 },
          { 20, 1.5 },
          { 22, 1.25 },
          { 24, 1.0 },
          { 26, 0.75 }
        };
      }
      else if (metal == MetalType.Aluminum)
      {
        gaugeWeights = new Dictionary<int, double>()
        {
          { 18, 0.569 },
          { 20, 0.452 },
          { 22, 0.357 },
          { 24, 0.284 },
          { 26, 0.224 }
        };
      }
      else if (metal == MetalType.StainlessSteel)
      {
        gaugeWeights = new Dictionary<int, double>()
        {
          { 18, 2.016 },
          { 20, 1.512 },
          { 22, 1.26 },
          { 24, 1.008},
          { 26, 0.756 }
        };
      }
      else if (metal == MetalType.GalvanizedSteel)
      {
        gaugeWeights = new Dictionary<int, double>()
        {
          { 18, 2.156 },
          { 20, 1.656 },
          { 22, 1.406 },
          { 24, 1.156},
          { 26, 0.906 }
        };
      }

      if (gaugeWeights.TryGetValue(gauge, out var squareFootWeight))
      {
        return squareFootWeight;
      }

      Log.Instance.Info(
        $@"PointLoad error GetWeightPerSquareFoot failed for {metal} {gauge}");
      throw new NotImplementedException($"Gauge {gauge} not found for {metal}");
    }

    private static double GetMepWeight(Element mep, List<Element> adjacentElements = null)
    {
      var weight = 0.0;
      // The weight source depends on the element type. Fabrication parts report their own weight;
      // pipes, ducts and conduits use the helpers above; family instances need adjacent elements
      // as a reference.
      if (mep is FabricationPart fab)
      {
        weight = fab.Weight;
        WriteToLog(string.Format("{0} fabrication weight = {1}", mep.Id, Math.Round(UnitUtils.ConvertFromInternalUnits(weight, UnitTypeId.PoundsMass), 1)));
      }
      else if (mep is Pipe pipe)
      {
        weight = GetPipeWeight(pipe);
      }
      else if (mep is Duct duct)
      {
        weight = GetDuctWeight(duct);
      }
      else if (mep is Conduit conduit)
      {
        weight = GetConduitWeight(conduit);
      }
      // family instance doesn't have weight per foot since it is not a lineair element
      else if (mep is FamilyInstance fi && adjacentElements.Any())
      {
        // A positive SQ_Weight wins; otherwise the fine-detail solid geometry is measured.
        var weightBasedOnSQWeight = GetInstanceWeightFromSQWeight(fi);
        if (weightBasedOnSQWeight > 0)
        {
          weight = weightBasedOnSQWeight;
        }
        else
        {
          var solidGeom = fi.get_Geometry(new Options() { DetailLevel = ViewDetailLevel.Fine });
          var solids = new List<Solid>();
          GetSolids(solidGeom, ref solids);
          // The first adjacent element decides the method. For pipes, solid volume is multiplied
          // by the highest density among the adjacent pipes' materials.
          if (adjacentElements.First() is Pipe)
          {
            var materials = adjacentElements.Select(w => GetPipeMaterial(w as Pipe)).ToList();
            var densities = materials.Select(q => GetPipeDensity(q));
            var density = densities.OrderBy(q => q).Last();
            weight = solids.Sum(q => q.Volume * density);
            WriteToLog(string.Format("Weight of {0} computed from solid geometry volume = {1}", ElementInfo(fi), Math.Round(UnitUtils.ConvertFromInternalUnits(weight, UnitTypeId.PoundsMass), 1)));
          }
          else if (adjacentElements.First() is Duct)
          {
            // For ducts, solid surface area is multiplied by the highest weight per square foot
            // among the adjacent ducts.
            var ductWeightPerSqFts = adjacentElements.Select(q => GetDuctWeightPerSqFt(q));
            var ductWeightPerSqFt = ductWeightPerSqFts.OrderBy(q => q).Last();
            weight = UnitUtils.ConvertToInternalUnits(solids.Sum(q => q.SurfaceArea * ductWeightPerSqFt), UnitTypeId.PoundsMass);
            WriteToLog(string.Format("Weight of {0} computed from solid geometry surface area = {1}", ElementInfo(fi), Math.Round(UnitUtils.ConvertFromInternalUnits(weight, UnitTypeId.PoundsMass), 1)));
          }
        }
      }
      // An element reached by several hangers in the counting pass has its weight divided by that
      // count; a count of 1, or no entry, leaves it whole. 90 pounds reached by three hangers
      // gives 30.
      if(AdjacentLoadDictionary.TryGetValue(mep.Id, out var valueForSharing) && valueForSharing > 1)
      {
        var originalWeight = weight;
        weight = weight / valueForSharing;
        WriteToLog(string.Format("Weight of {0} including sharing with other hangers: {1} / {2} = {3}", mep.Id, Math.Round(UnitUtils.ConvertFromInternalUnits(originalWeight, UnitTypeId.PoundsMass), 1), valueForSharing, Math.Round(UnitUtils.ConvertFromInternalUnits(weight, UnitTypeId.PoundsMass), 1)));
      }
      return weight;
    }

    /// <summary>
    /// Counts, per element id, how many hanger walks reached that element.
    /// ComputeHangerLoadWithProgress rebuilds it, and GetMepWeight and the adjacent load code read
    /// it.
    /// </summary>
    private static Dictionary<ElementId, int> AdjacentLoadDictionary = new Dictionary<ElementId, int>();

    /// <summary>
    /// Path of the point load log; while it is null, logging is off.
    /// </summary>
    private static string logFile;
    private static void WriteToLog(string s)
    {
      if (logFile == null)
        return;
      // The file is opened in append mode and closed again for every line.
      using (StreamWriter w = new StreamWriter(logFile, true))
      {
        w.WriteLine(s);
      }
    }

    private static void GetSolids(GeometryElement geomElem, ref List<Solid> solids)
    {
      // Nested instances are expanded with their own transform, so their solids come back in the
      // outer coordinate system.
      foreach (GeometryObject geomObj in geomElem)
      {
        var solidObj = geomObj as Solid;

        // this object is a Solid so add it to the list to return
        if (solidObj != null)
          solids.Add(solidObj);

        // this object is an instance so set of its 
        // own solids and combine them with the current solids
        else if (geomObj is GeometryInstance instanceObj)
        {
          GetSolids(instanceObj.GetInstanceGeometry(instanceObj.Transform), ref solids);

        }
      }
    }

    private static double GetSupportedMepWeight(Element mep, double lengthSupportedByHanger)
    {
      // The element's whole weight is scaled by the supported fraction of its curve length: 5 of
      // 20 feet gives a quarter of the weight. Water is then added for the supported length only,
      // using the inner diameter.
      var originalWeight = GetMepWeight(mep);
      var supportedWeightFactor = lengthSupportedByHanger / ((LocationCurve)mep.Location).Curve.Length;
      WriteToLog(string.Format("Fraction of {0} supported by this hanger = {1}", mep.Id, Math.Round(supportedWeightFactor, 2)));
      var weight = originalWeight * supportedWeightFactor;
      var settings = new GlobalHangerSettingStoringUtils(true).GetSettings().PointLoadSettings;
      if (settings.IncludeWaterWeight)
      {
        // Water weight is added only for elements in the two category ids tested here, and only
        // when the settings include water.
        if (mep.Category.Id.GetValue_Integer() == -2008044 ||
            mep.Category.Id.GetValue_Integer() == -2008208)
        {
          var paramDiameter = mep.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
          var diameter = paramDiameter.AsDouble();
          var vol = Math.PI * Math.Pow(diameter / 2, 2) * lengthSupportedByHanger;
          var waterWeight = GetWaterWeight(mep, vol, settings);
          weight += waterWeight;
        }
      }
      return weight;
    }

    /// <summary>
    ///   Get the water weight of the MEP element in Revit internal units
    /// </summary>
    /// <param name="mep"></param>
    /// <param name="vol">Expressed in cubic feet</param>
    /// <param name="pointLoadSettings"></param>
    /// <returns></returns>
    private static double GetWaterWeight(Element mep, double vol, PointLoadSettings pointLoadSettings)
    {
      // Fill defaults to 100 percent. A matching fabrication service or pipe system type setting
      // replaces it.
      var fillWeightPercentage = 100.0;

      if (mep.Category.Id.GetValue_Integer() == -2008208)
      {
        var fabricationServices = pointLoadSettings.FabricationServices;
        var fabServiceName = mep.get_Parameter(BuiltInParameter.FABRICATION_SERVICE_NAME).AsValueString();
        var matchedFabService = fabricationServices.FirstOrDefault(q => q.Name == fabServiceName);
        if (matchedFabService != null)
        {
          fillWeightPercentage = matchedFabService.FillWeightPercentage;
        }
      }
      else if (mep.Category.Id.GetValue_Integer() == -2008044)
      {
        var systemTypeName = mep.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)
          .AsValueString();
        var matchedPipeSystemType =
          pointLoadSettings.PipeSystemTypes.FirstOrDefault(q => q.Name == systemTypeName);
        if (matchedPipeSystemType != null)
        {
          fillWeightPercentage = matchedPipeSystemType.FillWeightPercentage;
        }
      }
      // 62.4 is scaled by the fill percentage: 2 cubic feet at 50 percent gives 2 × 31.2 = 62.4
      // pounds before conversion.
      var weightPerCubicFoot = 62.4 * fillWeightPercentage / 100;

      return UnitUtils.ConvertToInternalUnits(vol * weightPerCubicFoot, UnitTypeId.PoundsMass);
    }

    private static double GetSupportedLength(Element mep, XYZ hangerLocation, IEnumerable<XYZ> hangerPoints)
    {
      // An element that is not curve-based supports no length.
      var locationCurve = mep.Location as LocationCurve;
      if (locationCurve == null)
      {
        Log.Instance.Info(
          $"PointLoad error GetSupportedLength = 0 for element {mep.Id} because element is not curve based"
          );
        return 0;
      }
      var curve = locationCurve.Curve;
      WriteToLog(string.Format("Total length of {0} = {1}", mep.Id, Math.Round(curve.Length, 1)));
      var locations = new List<double>();
      foreach (var p in hangerPoints)
      {
        var projection = curve.Project(p);
        if (projection != null)
        {
          // Other hangers are placed by curve parameter; hangers that do not project onto the
          // curve are ignored.
          locations.Add(projection.Parameter);
        }
      }
      locations.Sort();
      var hangerProjection = curve.Project(hangerLocation);
      if (hangerProjection == null)
      {
        Log.Instance.Info(
          $"PointLoad error GetSupportedLength = 0 for element {mep.Id} because hanger location {hangerLocation} projection failed"
          );
        return 0;
      }
      var hangerParam = hangerProjection.Parameter;
      var startParam = curve.GetEndParameter(0);
      var endParam = curve.GetEndParameter(1);
      var adjacentHangerStartParam = startParam;
      var adjacentHangerEndParam = endParam;
      // Finds the nearest hanger parameter on each side of this hanger; where there is none, the
      // curve end is used.
      foreach (var loc in locations)
      {
        if (loc < hangerParam && loc > adjacentHangerStartParam)
        {
          adjacentHangerStartParam = loc;
        }
        else if (loc > hangerParam && loc < adjacentHangerEndParam)
        {
          adjacentHangerEndParam = loc;
        }
      }
      var lengthToPrevious = LengthBetween(curve, adjacentHangerStartParam, hangerParam);
      var lengthToNext = LengthBetween(curve, hangerParam, adjacentHangerEndParam);
      // A span shared with a neighbouring hanger is halved; a span to a free end counts in full.
      // With parameters 0 to 10, this hanger at 4 and others at 1 and 8, the length is (4−1)/2 +
      // (8−4)/2 = 3.5. Without the hanger at 1 it is 4 + 2 = 6.
      if (adjacentHangerStartParam > startParam)
      {
        lengthToPrevious /= 2;
      }
      if (adjacentHangerEndParam < endParam)
      {
        lengthToNext /= 2;
      }
      var length = lengthToPrevious + lengthToNext;
      if (length <= 0)
      {
        Log.Instance.Info(
          $"PointLoad error GetSupportedLength = {length} for element {mep.Id}");
      }
      return length;
    }

    private static double LengthBetween(Curve curve, double p1, double p2)
    {
      // Measures along a bounded copy so the element's curve is left unchanged; equal parameters
      // give 0.
      if (Math.Abs(p1 - p2) < 1e-9)
        return 0;
      var start = Math.Min(p1, p2);
      var end = Math.Max(p1, p2);
      var c = curve.Clone();
      c.MakeBound(start, end);
      return c.Length;
    }
    #endregion

    internal static Autodesk.Revit.DB.Element PickMepPoint(this UIDocument uIDocument, out XYZ point, out RevitLinkInstance revitLinkInstance, IEnumerable<int> selectRange = null)
    {
      revitLinkInstance = null;
      // An empty range is passed to the filter when none is given.
      selectRange ??= new List<int>();
      Element element = null;
      point = XYZ.Zero;
      try
      {
        var filter = MepFilter.GetInstance(MepSystemShape.ANY, selectRange, true);
        filter.AllowLinkedModels = true;
        var reference = uIDocument.Selection.PickObject(ObjectType.PointOnElement, filter);
        element = uIDocument.Document.GetElement(reference.ElementId);
        // A pick inside a linked model returns the link instance; the element is then looked up in
        // the link document, and the link instance is reported through the out parameter.
        if (reference.LinkedElementId != Autodesk.Revit.DB.ElementId.InvalidElementId)
        {
          if (element is Autodesk.Revit.DB.RevitLinkInstance ri)
          {
            revitLinkInstance = ri;
            element = ri.GetLinkDocument().GetElement(reference.LinkedElementId);
          }
        }
        element.ThrowNullReferenceIfNull("mep");
        point = reference.GlobalPoint;
      }
      catch (Exception ex)
      {
        // A cancel or an internal Revit error returns null with the point at the origin. Any other
        // exception is rethrown, including the one from the null check above.
        if (!(ex is Autodesk.Revit.Exceptions.OperationCanceledException) && !(ex is Autodesk.Revit.Exceptions.InternalException))
          throw;
      }
      return element;
    }

    internal static DirectShape PickTrapezeHangerPoint(this UIDocument uIDocument, out XYZ point)
    {
      DirectShape hanger = null;
      point = XYZ.Zero;
      try
      {
        // Only hangers accepted by the multiple-assignment hanger filter can be picked.
        var reference = uIDocument.Selection.PickObject(ObjectType.PointOnElement, HangerFilter.GetInstance(true, HangerAssignmentTypes.MUlTIPLE));
        hanger = uIDocument.Document.GetElement(reference.ElementId) as DirectShape;
        hanger.ThrowNullReferenceIfNull("hanger");
        point = reference.GlobalPoint;
      }
      catch (Exception ex)
      {
        if (!(ex is Autodesk.Revit.Exceptions.OperationCanceledException) && !(ex is Autodesk.Revit.Exceptions.InternalException))
          throw;
      }
      return hanger;
    }

    private static DirectShape createDirectShape(Document doc, IList<GeometryObject> geometries,
      Transform transform, HangerTypes hangerType, BuiltInCategory mepCat)
    {
      // The type is chosen from the hanger shape and the MEP category.
      DirectShapeType directShapeType = DirectShapeHangerTypeUtils.GetDirectShapeType(doc, hangerType, mepCat);
      DirectShape directShape = null;
      doc.WrapInTransaction(() =>
      {
        // The geometry instance goes first and the built objects are appended after it, the layout
        // ExtractHangerTransform reads.
        var newGeometrys =
            DirectShape.CreateGeometryInstance(doc,
            DirectShapeHangerTypeUtils.GetUniqueId(directShapeType),
            transform)
            .ToList();
        // The new shape's category comes from the type.
        directShape = DirectShape.CreateElement(doc, new ElementId(directShapeType.GetCategory()));
        directShape.SetShape(newGeometrys);
        directShape.AppendShape(geometries);
        directShape.SetTypeId(directShapeType.Id);
      },
      Constants.Transactions.CREATION_TRANSACTION);
      return directShape;
    }

    private static void ThrowIfNotHanger(this DirectShape directShape)
    {
      if (!directShape.IsHanger())
        throw new ArgumentException("Element is not hanger");
    }

    private static DirectShape createHanger(Document document, HangerSettings properties,
      Transform transform, BuiltInCategory mepCat, bool isDynamicUpdate)
    {
      var documentInfo = GetDocumentInfo(document, properties);
      // A null transform places the hanger at the origin with no rotation.
      transform = transform ?? Transform.CreateTranslation(XYZ.Zero);
      // No existing hanger is passed, so the geometry comes from the properties alone.
      var hangerBuilder = new HangerBuilderManager(documentInfo.HangerDocument, null, properties);
      IList<GeometryObject> objects = hangerBuilder.BuildGeometry(transform);
      var directShape = createDirectShape(documentInfo.HangerDocument, objects, transform, properties.HangerShape, mepCat);
      // Properties are written in a separate transaction after the shape exists.
      documentInfo.HangerDocument.WrapInTransaction(() =>
      {
        HangerParametersUtils.SetHangerProperties(
                                                  directShape,
                                                  properties
                                                  );
      }, Constants.Transactions.SET_PARAMETERS_VALUES);

      var directShapeHangerUpdater = new DirectShapeHangerUpdater(documentInfo.HangerDocument.Application.ActiveAddInId);
      // Outside dynamic updates, a trigger is added so that changes to this shape's stored
      // property parameter fire the hanger updater. A failure here is only logged.
      if (!isDynamicUpdate)
      {
#pragma warning disable CA1031 // It's basic struct for updater, skipping not needed
        try
        {
          UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), documentInfo.HangerDocument,
          DirectShapeHangerTypeUtils.DirectShapeHangerFilter,
          Element.GetChangeTypeParameter(directShapeProperties.RetrieveProperty(directShape).Id));
        }
        catch (Exception ex)
        {
          Log.Instance.Error(ex);
        }
      }

      return directShape;
    }

    /// <summary>
    /// Selects the gauge weight table in GetWeightPerSquareFoot.
    /// </summary>
    private enum MetalType
    {
      Aluminum = 0,
      GalvanizedSteel = 1,
      Steel = 2,
      StainlessSteel = 3
    }

  }
}
