/*
 * Keeps the Revit side of the spool manager in step with the model. It rebuilds the dimensions on
 * spool sheet views from the dimension rules, keeping any existing dimension that already joins
 * the same two elements. It recreates or re-aligns schedule instances in a sheet grid and runs an
 * interactive pick loop that toggles spools in and out of a selection while ghosting the view. It
 * also reacts to Revit document changes by adding, refreshing or removing entries in `Spools`.
 * These methods share `_uiDoc`, `_sheets`, `_packages`, `_settings` and the `_autoRefreshSpools`
 * switch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Dimensions.Common.Enumerations;
using Dimensions_Revit;
using Dimensions_Revit.Engine;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ViewFrames.Sheets;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ObroLix.Spools.Views
{
  public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController,
    INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
  {
    #region Methods

    /// <summary>
    /// Updates the dimensions on the sheet view.  This process builds dimensions from the settings,
    /// keeps existing dimensions that match a built definition, deletes the other existing dimensions
    /// and creates the definitions that did not match an existing dimension.
    /// </summary>
    private void updateDimensions(
      BIMProView bimproView,
      SpoolSheetSettings settings,
      ViewCreationSettings setting,
      SpoolAssembly spoolAssembly,
      bool addBelowText
      )
    {
      // Any exception in the whole update, including a failed lookup or delete, is logged and
      // swallowed, so the caller carries on without dimensions on this view.
      try
      {
        // Dimensions are wanted only when the setting is an elevation, isometric or plan setting
        // with HasDimensions true. A null setting or any other settings type gives false, and
        // existing dimensions are left untouched.
        var addDiemnsions = setting is ViewCreationElevationSetting &&
                    ((ViewCreationElevationSetting)setting).HasDimensions == true ||
                    setting is ViewCreationIsometricSetting &&
                    ((ViewCreationIsometricSetting)setting).HasDimensions == true ||
                    setting is ViewCreationPlanSetting &&
                    ((ViewCreationPlanSetting)setting).HasDimensions == true;
        if (!addDiemnsions) return;

        // Collect the pre-existing dimensions on the view
        var existingDimensions = getExistingDimensionDefinitions(bimproView)
          .Select(p => p.Dimension)
          .ToList();
        var doc = bimproView.SketchableView.View.Document;

        var dimensionTypes = doc.GetFilteredDimensionTypes();

        // If the document has no dimension type of the angular style, FirstOrDefault gives null
        // and reading Name throws. The catch below then logs it and no dimension is changed. The
        // linear lookup below behaves the same way.
        var angularNominalDimensionType = new BIMPro_DimensionType_4_4_2_2(
                  dimensionTypes.FirstOrDefault(x => x.StyleType.AsBradeliaDimensionStyleType() ==
                  BradeliaDimensionStyleType.Angular).Name, doc);

        var LinearNominalDimensionType = new BIMPro_DimensionType_4_4_2_2(
                  dimensionTypes.FirstOrDefault(x => x.StyleType.AsBradeliaDimensionStyleType() ==
                  BradeliaDimensionStyleType.Linear).Name, doc);

        var pool = new BIMProElementPool(doc, null);

        var director = new DimensionBuild_Director_4_4_2_2(
                 spoolAssembly.SpoolElements,
                 settings.Beta_DimensionSettings.DimensionRules,
                 doc,
                 pool,
                 true, true);
        // BuildDefinitions fills director.DimensionDefinitions for this view. Every later step
        // works from that list.
        director.BuildDefinitions(bimproView.SketchableView);

        var dimensionDefinitionsThatMatchExisting = new List<DimensionDefinition_4_4_2_2>();
        HashSet<ElementId> dimensionIdsToKeep = new HashSet<ElementId>();
        // A candidate counts as already present when an existing dimension with exactly two
        // references joins the same two element ids in either order. For example, a candidate from
        // A to B matches an existing dimension whose references are B then A, through match2.
        foreach (var candidate in director.DimensionDefinitions)
        {
          var shouldKeep = false;
          foreach (var existing in existingDimensions)
          {
            var existingLeft = existing.References[0];
            existingLeft.ConvertToStableRepresentation(doc);
            var existingRight = existing.References[1];
            existingRight.ConvertToStableRepresentation(doc);

            bool match1 = candidate.LeftReference.Element.Element.Id == existingLeft.ElementId
                && candidate.RightReference.Element.Element.Id == existingRight.ElementId;
            bool match2 = candidate.LeftReference.Element.Element.Id == existingRight.ElementId
                && candidate.RightReference.Element.Element.Id == existingLeft.ElementId;

            bool matchRefs = existing.References.Size == 2 && (match1 || match2);

            if (matchRefs)
            {
              shouldKeep = true;
              dimensionIdsToKeep.Add(existing.Id);
              // Only the first matching existing dimension is recorded for each candidate. Two
              // candidates matching the same dimension both end up kept, and neither is inserted.
              break;
            }
          }

          if (shouldKeep)
          {
            dimensionDefinitionsThatMatchExisting.Add(candidate);
          }
        }

        // Build our new inserts as only those definitions which don't match an existing dim
        var insertDefinitions = director.DimensionDefinitions.Except(dimensionDefinitionsThatMatchExisting);

        // Delete dimensions we can't recognise as our own
        var toDelete = existingDimensions
                    .Where(p => !dimensionIdsToKeep.Contains(p.Id))
                    .ToList();
        // Delete is called only when something is left over, so an all-matching view makes no
        // delete call.
        if (toDelete.Count > 0)
          doc.Delete(toDelete.Select(p => p.Id).ToList());

        // insertDefinitions is a deferred Except query, so it is first evaluated here, after the
        // deletions. Except also drops duplicate definitions from the insert set.
        var sketchView = new SketchableView_4_4_2_2(bimproView.SketchableView.View);
        DimensionHelpers_4_4_2_2.CreateDimensionsByView(insertDefinitions, sketchView, doc);
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
      }
    }

    /// <summary>
    /// Chooses the settings list by the view's wrapper type, then takes the first entry whose
    /// TitleSuffix ends the view name, ignoring case. For example, a view named "Spool 12 - Front"
    /// matches a suffix of "front". The result is null for any other view type or when no suffix
    /// matches.
    /// </summary>
    private ViewCreationSettings getViewCreationSettingByView(SpoolSheetSettings settings,
      BIMProView bimproView)
    {
      ViewCreationSettings selectedCreationSettings = null;

      if (bimproView is BIMProViewElevation)
        selectedCreationSettings = settings.ElevationViewSettings.FirstOrDefault(p =>
              bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
      else if (bimproView is BIMProViewIsometric)
        selectedCreationSettings = settings.IsometricViewSettings.FirstOrDefault(p =>
            bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
      else if (bimproView is BIMProViewPlan)
        selectedCreationSettings = settings.PlanViewSettings.FirstOrDefault(p =>
            bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));

      return selectedCreationSettings;
    }

    private void alignScheduleLocation(BIMProSchedule bimproSchedule,
      BIMProSheetGrid sheetGrid,
      SheetPositionType sheetPosition)
    {
      try
      {
        var alignedPoint = XYZ.Zero;
        // For CenterCenter the aligned point stays at XYZ.Zero, so the instance is moved to the
        // sheet origin.
        if (sheetPosition != SheetPositionType.CenterCenter)
        {
          //decide what to align it to.
          alignedPoint = bimproSchedule.ScheduleInstance.Point;
          // The schedule starts from its current point and is snapped under the sheet element
          // above it. BottomLeft is then the aligned top-left point minus the schedule height. For
          // example, an aligned point (2, 5, 0) with height 0.5 gives BottomLeft (2, 4.5, 0).
          alignedPoint = bimproSchedule.ScheduleDefinition.AlignToSheetElementAbove(alignedPoint);
          bimproSchedule.ScheduleDefinition.BottomLeft = alignedPoint.Subtract(new XYZ(0,
            bimproSchedule.ScheduleDefinition.Height, 0));
        }

        // The definition is registered with the grid before the instance is moved, so the grid
        // holds the new BottomLeft.
        sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);

        //move to the correct position in the model
        bimproSchedule.ScheduleInstance.Point = alignedPoint;
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
      }
    }

    /// <summary>
    /// Replaces the schedule's sheet instance with a new one on the grid's sheet and builds a fresh
    /// definition for the requested position. It then places the schedule the same way
    /// alignScheduleLocation does. Errors are logged and the method returns quietly.
    /// </summary>
    private void updateScheduleLocation(
      BIMProSchedule bimproSchedule,
      BIMProSheetGrid sheetGrid,
      SheetPositionType sheetPosition)
    {
      try
      {
        // Deleting the old instance leaves bimproSchedule pointing at a removed element until it
        // is reassigned below.
        _uiDoc.Document.Delete(bimproSchedule.ScheduleInstance.Id);

        // The new instance is created at the origin. Its real position is set at the end of the
        // method.
        var scheduleInstance = ScheduleSheetInstance.Create(_uiDoc.Document,
          sheetGrid.Sheet.Id,
          bimproSchedule.Schedule.Id,
          XYZ.Zero);

        bimproSchedule.ScheduleInstance = scheduleInstance;
        bimproSchedule.ScheduleDefinition = new SheetElementDefinition(sheetGrid.Sheet,
          sheetGrid,
          sheetPosition,
          bimproSchedule.ScheduleInstance);

        // For non-centre positions the definition is given to the grid before GetInsertionPoint is
        // called, and again after BottomLeft is set.
        if (sheetPosition != SheetPositionType.CenterCenter)
          sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);

        var alignedPoint = XYZ.Zero;
        if (sheetPosition != SheetPositionType.CenterCenter)
        {
          //decide what to align it to.
          alignedPoint = bimproSchedule.ScheduleDefinition.GetInsertionPoint();
          bimproSchedule.ScheduleDefinition.BottomLeft = alignedPoint.Subtract(new XYZ(0,
            bimproSchedule.ScheduleDefinition.Height, 0));
        }

        sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);

        //move to the correct position in the model
        bimproSchedule.ScheduleInstance.Point = alignedPoint;

      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
      }
    }

    /// <summary>
    /// Reloads `_settings`, then raises change notifications for the three upload options so bound
    /// views read them again.
    /// </summary>
    private void readUploadSettings()
    {
      _settings = getSettings();

      NotifyPropertyChanged(nameof(UploadFamilyInstanceSubComponents));
      NotifyPropertyChanged(nameof(UploadFabricationAncillaries));
      NotifyPropertyChanged(nameof(UploadHangerCuts));
    }


    // Returns the ids of the spools chosen by the user, or null when the selection is cancelled
    private System.Collections.Generic.IEnumerable<ElementId> getPickedItemIds()
    {
      var selection = new List<ElementId>();

      var filter = new Spooling_Revit.SpoolElementFilter();
      SelectionOrderOptionBar selectionBar = new SelectionOrderOptionBar(
                                                                 "Confirm selection of spools.",
                                                                 "Cancel selection of spools.",
                                                                 "Select one or more spools",
                                                                 false);
      try
      {
        var shouldFinish = false;
        var shouldCancel = false;
        // The option bar is shown before picking starts. The finally block hides it on every exit,
        // including an exception.
        RibbonController.ShowOptionsBar(selectionBar, true);

        do
        {
          try
          {

            // Each pick toggles a spool. Picking a spool already chosen removes it, resets the
            // ghosting and shows the remaining selection. Picking a new one adds it and makes that
            // element visible.
            Reference r = _uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, filter);
            var item = r?.ElementId;
            if (item != null)
            {
              if (selection.Contains(item))
              {
                selection.Remove(item);
                ViewsController.ResetGhost(false, false);
                ViewsController.VisibilitySelectedElement(selection);
              }
              else
              {
                selection.Add(item);
                ViewsController.VisibilitySelectedElement(new List<ElementId>() { item });
              }
            }
          }
          catch (Autodesk.Revit.Exceptions.OperationCanceledException)
          {
            // Pressing Escape during PickObject ends the loop as a cancel, so the method returns
            // null.
            shouldCancel = true;
            break;
          }
          catch (Exception)
          {
            // Any other exception from PickObject is read through the option bar's flag. Finish
            // ends the loop and returns the selection. Cancel or any other state ends it as a
            // cancel.
            switch (selectionBar.Flag)
            {
              case SelectionModeState.Finish:
                shouldFinish = true;
                break;
              case SelectionModeState.Cancel:
              default:
                shouldCancel = true;
                break;
            }
          }
        }
        while (shouldFinish == false && shouldCancel == false);

        if (shouldFinish)
          return selection;
        return null;
      }
      finally
      {
        // View visibility is reset whether the pick finished, was cancelled or threw.
        ViewsController.ResetAll(false, false);
        RibbonController.HideOptionsBar();
      }
    }

    #endregion

    #region Revit

    /// <summary>
    /// Returns true, after showing an error dialog, when any selected assembly is no longer a valid
    /// Revit object. An empty selection returns false.
    /// </summary>
    public bool AreAnySelectedSpoolsInvalid()
    {
      if (SelectedAssemblies.Any(q => !q.IsValidObject))
      {
        TaskDialog.Show("Error", "One or more of the selected spools is not valid");
        return true;
      }
      return false;
    }

    /// <summary>
    /// Keeps `Spools` in step with a model change, but only when auto refresh is on and the change
    /// added, modified or deleted something. Models for deleted assemblies are removed. Models
    /// whose assembly or member elements changed are refreshed once each. New assembly instances
    /// not yet tracked are added.
    /// </summary>
    void Application_DocumentChanged(object sender, DocumentChangedEventArgs e)
    {
      if (_autoRefreshSpools == false)
        return;

      var addedIds = e.GetAddedElementIds();
      var modifiedIds = e.GetModifiedElementIds();
      var deletedIds = e.GetDeletedElementIds();

      if (addedIds.Count == 0 && modifiedIds.Count == 0 && deletedIds.Count == 0)
        return;

      // OfType is deferred, so this query reads `Spools` each time it is used. The addition loop
      // below therefore sees spools added earlier in the same loop.
      var existingAssemblyDataModels = Spools.OfType<AssemblyDataModel_Revit>();
      var deletedModels = new List<AssemblyDataModel_Revit>();
      var updatedModels = new HashSet<AssemblyDataModel_Revit>();

      // Update the Sheets dictionary if any sheets were deleted
      // Do it at this point so that sheetness can then be evaluated below
      if (_sheets != null && deletedIds.Any(id => _sheets.ContainsKey(id)))
      {
        // The sheet map is rebuilt only when a tracked sheet was deleted. HasSheet is then
        // recomputed for every model whose assembly is still valid.
        _sheets = new FilteredElementCollector(Document)
                    .OfClass(typeof(ViewSheet))
                    .Cast<ViewSheet>()
                    .ToDictionary(k => k.Id, v => v);

        foreach (var dataModel in existingAssemblyDataModels)
        {
          if (dataModel.Assembly != null && dataModel.Assembly.IsValidObject)
          {
            var hasSheet = _sheets != null
              ? SpoolHelpers_Revit.GetSpoolViewSheet(dataModel.Assembly, _sheets.Values) != null
              : false;
            dataModel.HasSheet = hasSheet;
          }
        }
      }

      // A deleted id that is a tracked assembly removes its model. Otherwise the first model
      // listing it as a member is marked for refresh.
      foreach (var deletedId in deletedIds)
      {
        // The deleted item might be a spool, might be an element which
        // existed in a spool neither being tracked in the view...  we check for both!
        // If we don't track we don't care..

        // We possibly deleted a spool (assembly instance)
        var existingModel = existingAssemblyDataModels
                              .FirstOrDefault(s => s.AssemblyId == deletedId);
        if (existingModel != null)
        {
          deletedModels.Add(existingModel);
        }
        else
        {
          // We possibly deleted an element within a spool
          var affectedModel = existingAssemblyDataModels
                                .FirstOrDefault(s => s.MemberIds.Contains(deletedId));
          if (affectedModel != null)
          {
            updatedModels.Add(affectedModel);
          }
        }
      }

      // Modified ids mark either the assembly's own model or the first model containing the
      // element. The HashSet makes sure each model is refreshed only once.
      foreach (var modifiedId in modifiedIds)
      {
        // The modified item might be a spool, might be an element which
        // is within an existing spool being tracked in the view.
        // If we don't track we don't care..

        // We possibly modified a spool (assembly instance)
        var existingModel = existingAssemblyDataModels
                              .FirstOrDefault(s => s.AssemblyId == modifiedId);
        if (existingModel != null)
        {
          updatedModels.Add(existingModel);
        }
        else
        {
          // We possibly modified an element within a spool
          var affectedModel = existingAssemblyDataModels
                                .FirstOrDefault(s => s.MemberIds.Contains(modifiedId));
          if (affectedModel != null)
          {
            updatedModels.Add(affectedModel);
          }
        }
      }

      // For all known additions, check to see if they are an assembly instance we were not tracking
      // Add if not already present
      if (addedIds.Count > 0)
      {
        var allSelectedIds = _uiDoc.Selection.GetElementIds();
        {
          foreach (var addedId in addedIds)
          {
            var asmbly = Document.GetElement(addedId) as AssemblyInstance;
            if (asmbly != null && !existingAssemblyDataModels.Any(s => s.AssemblyId == addedId))
            {
              // buildAssemblyDataModel receives the current Revit selection and may return null.
              // The second AssemblyId check stops a duplicate entry from entering `Spools`.
              var spoolDataModel = buildAssemblyDataModel(asmbly, allSelectedIds);
              {
                if (spoolDataModel != null && !this.Spools.Any(s =>
                {
                  var asrd = s as AssemblyDataModel_Revit;
                  return asrd != null && asrd.AssemblyId == spoolDataModel.AssemblyId;
                }))
                  this.Spools.Add(spoolDataModel);
              }
            }
          }
        }
      }

      // Delete or update deleted / updated ones
      foreach (var deleted in deletedModels)
      {
        // The PropertyChanged handler is detached before removal, so a removed model no longer
        // raises changes into this model.
        deleted.PropertyChanged -= dataModel_PropertyChanged;
        this.Spools.Remove(deleted);
      }

      foreach (var updated in updatedModels)
      {
        // Models already removed as deleted assemblies are skipped, even if their members were
        // also touched.
        if (!deletedModels.Contains(updated))
        {
          var assemblyInstance = Document.GetElement(updated.AssemblyId) as AssemblyInstance;
          if (assemblyInstance != null && assemblyInstance.IsValidObject)
          {
            var hasSheet = _sheets != null
              ? SpoolHelpers_Revit.GetSpoolViewSheet(assemblyInstance, _sheets.Values) != null
              : false;
            var packageName = assemblyInstance.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpElementPackageName.GUID)?.AsString();
            var packageID = assemblyInstance.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsString();
            // A package counts as assigned only when the name is not the "<No Package Assigned>"
            // placeholder, packages are loaded, and a package has both that name and a matching id
            // string.
            var isPackageAssigned = (packageName != "<No Package Assigned>" && _packages != null) && _packages.Any(p => p.PackageName == packageName && p.Id.ToString() == packageID);
            // The current SpoolUpToDate value is passed back unchanged, so this refresh does not
            // alter it.
            updated.Update(assemblyInstance, _externalEventHandler, packageName, packageID, hasSheet, updated.SpoolUpToDate, isPackageAssigned);
            assignParams(updated, assemblyInstance);
          }
          else
          {
            // An assembly that can no longer be found or is invalid has its model detached and
            // removed, like a deleted spool.
            updated.PropertyChanged -= dataModel_PropertyChanged;
            this.Spools.Remove(updated);
          }
        }
      }
      // Runs after every change that got past the early returns, even if no tracked spool was
      // affected.
      UpdateAfterDataLoaded();
    }
    #endregion

    /// <summary>
    /// Sets ShowWarning whenever maintenance reports that not everything was updated, and clears it
    /// when everything was.
    /// </summary>
    private void MaintenanceCompleted(bool isFullyUpdated)
    {
      // Show the saving message if necessary
      ShowWarning = !isFullyUpdated;
    }
  }
}
