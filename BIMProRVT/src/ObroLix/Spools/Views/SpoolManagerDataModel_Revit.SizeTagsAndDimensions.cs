/*
 * Keeps the annotations and sheet layout of spool views in step with the model, as part of the
 * spool manager's Revit data model. Size tags get at most one new tag per distinct connector size.
 * Dimensions are rebuilt from the assembly's dimension rules: matching existing dimensions are
 * kept, stale ones are deleted and missing ones are created. Helpers pick the view-creation
 * setting for a view by its title suffix, place schedule instances on a sheet grid, refresh the
 * upload settings for the UI, and run an interactive spool pick. Most update methods log and
 * swallow any exception, so a failure leaves the view partly updated rather than stopping the
 * caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Creation;
using Dimensions.Common.Enumerations;
using Dimensions_Revit;
using Dimensions_Revit.Engine;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using ObroLix.ProjectManagement;
using ObroLix.Spools.Views;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.UI.Extensions;
using Spooling_Revit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using Application = Autodesk.Revit.ApplicationServices.Application;
using DataTable = System.Data.DataTable;
using Document = Autodesk.Revit.DB.Document;
using MessageBox = System.Windows.MessageBox;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Tags each connector size found among the straight elements once in the view, skipping
        /// sizes an existing size tag already covers; e.g. straights a and b of size "A" and c of
        /// size "B", with a tag already on a straight of size "A", leaves only c to be tagged.
        /// </summary>
        private void updateSizeTags(BIMProView bimproView, ViewCreationSettings setting, SpoolSheetSettings settings, List<BIMProElement_Revit> allBIMProElements, ObjectPool<ITraversable> elementPool)
        {
            try
            {

                bool execute = false;

                // Only elevation and plan settings that have HasSizeTags switched on lead to
                // tagging; isometric settings and any other setting type leave execute false.
                if (setting is ViewCreationElevationSetting && ((ViewCreationElevationSetting)setting).HasSizeTags)
                {
                    execute = true;
                }

                else if (setting is ViewCreationPlanSetting && ((ViewCreationPlanSetting)setting).HasSizeTags)
                {
                    execute = true;
                }

                else if (setting is ViewCreationIsometricSetting)
                {
                    execute = false;
                }

                if (!execute)
                    return;

                // Deleted tags are already filtered out, so each tag here still exists in the
                // document.
                var existingSizeTags = getExistingSizeTags(bimproView);
                var spoolElements = allBIMProElements.Where(p => p.IsStraight)
                                                    .Select(spoolElt => spoolElt).ToList();

                // Keyed by the connector's SizesDisplay text, so straights with the same displayed
                // size share one entry and one tag at most.
                var dict = new Dictionary<string, List<Element>>();
                foreach (var spool in spoolElements)
                {
                    // Curve connectors are skipped; the first end- or other-type connector stands
                    // for the element's size, and elements with none are left untagged.
                    var connector = spool.ConnectorDatas
                                        .OfType<ConnectorData_Revit>()
                                        .FirstOrDefault(p => p.Connector.ConnectorType != ConnectorType.Curve);

                    if (connector != null)
                    {
                        if (dict.ContainsKey(connector.SizesDisplay))
                        {
                            dict[connector.SizesDisplay].Add(spool.Element);
                        }
                        else
                        {
                            dict.Add(connector.SizesDisplay, new List<Element> { spool.Element });
                        }
                    }
                }

                // Each existing tag's size is found from the first element it tags, and that size
                // is dropped from the dictionary so it is not tagged again.
                foreach (var existingSizeTag in existingSizeTags)
                {
                    var existingStraight = getTaggedLocalElements(existingSizeTag).FirstOrDefault();
                    var existingConnector = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(existingStraight, true).Where(p => p.ConnectorType != ConnectorType.Curve).FirstOrDefault();

                    var element = spoolElements.FirstOrDefault(p => p.UniqueId == existingStraight.UniqueId);

                    var connectorData = BradeLia.Revit.ElementDistillation.ConnectorData_Revit.Create(
                        elementPool, element, existingConnector);

                    // A null connector data means the tagged element's size cannot be read, so
                    // nothing is removed for that tag.
                    if (connectorData != null)
                    {
                        if (dict.ContainsKey(connectorData.SizesDisplay))
                        {
                            dict.Remove(connectorData.SizesDisplay);
                        }
                    }
                }
                if (dict.Count > 0)
                {
                    var elementsByConnector = new List<Element>();
                    foreach (var item in dict)
                    {
                        // One representative element per remaining size is enough, since one tag
                        // per size is the aim.
                        var element = item.Value.FirstOrDefault(p => p != null);
                        if (element != null)
                        {
                            elementsByConnector.Add(element);
                        }
                    }
                    // Tags go above the element, with the leader, elbow and gap taken from the
                    // sheet settings' size tag rule.
                    TagUtils.PlaceElementRelativeTags(bimproView.SketchableView.View, elementsByConnector, settings.SizeTagSymbol, settings.SizeTagRule.AddLeader, settings.SizeTagRule.AddLeaderElbow, settings.SizeTagRule.AddLeaderGap, ViewFrames.AnnotationPositionType.Top);
                }



            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Returns the still-valid size tags recorded on a plan or elevation view; isometric views
        /// and any other view type give an empty list.
        /// </summary>
        private List<IndependentTag> getExistingSizeTags(BIMProView bimproView)
        {
            var existingSizeTags = new List<IndependentTag>();
            if (!(bimproView is BIMProViewIsometric))
            {
                if (bimproView is BIMProViewPlan)
                {
                    existingSizeTags = ((BIMProViewPlan)bimproView).SizeTags;
                }
                else
                if (bimproView is BIMProViewElevation)
                {
                    existingSizeTags = ((BIMProViewElevation)bimproView).SizeTags;
                }
            }

            // Where and ToList build a new list, so the view's own SizeTags list is filtered for
            // this call only and is not changed.
            existingSizeTags = existingSizeTags.Where(p => p.IsValidObject).ToList();
            return existingSizeTags;
        }

        /// <summary>
        /// Materializes the tag's tagged local elements so callers can take the first one.
        /// </summary>
        private List<Element> getTaggedLocalElements(IndependentTag tag)
        {
            return tag.GetTaggedLocalElements().ToList();
        }

        /// <summary>
        /// Reconciles the view's dimensions with the definitions built from the assembly's
        /// dimension rules, and must run inside an open Revit transaction because it deletes and
        /// creates elements. For example, definitions D1 (elements 10, 20) and D2 (20, 30) with one
        /// existing dimension on 30 and 20 keep that dimension for D2, create D1, and delete every
        /// other existing dimension.
        /// </summary>
        private void updateDimensions(BIMProView bimproView, SpoolSheetSettings settings, ViewCreationSettings setting, SpoolAssembly spoolAssembly, bool addBelowText)
        {
            try
            {
                // Any of the three view settings with HasDimensions switched on allows the update;
                // otherwise the method returns at once.
                bool execute = false;

                if (setting is ViewCreationElevationSetting && ((ViewCreationElevationSetting)setting).HasDimensions)
                {
                    execute = true;
                }
                else
                if (setting is ViewCreationIsometricSetting && ((ViewCreationIsometricSetting)setting).HasDimensions)
                {
                    execute = true;
                }
                else
                if (setting is ViewCreationPlanSetting && ((ViewCreationPlanSetting)setting).HasDimensions)
                {
                    execute = true;
                }


                if (!execute)
                    return;


                var existingDims = getExistingDimensionDefinitions(bimproView).Select(p => p.Dimension).ToList();
                var doc = ((Element)bimproView.SketchableView.View).Document;


                // Obtain the Dimension Types 
                var dimensionTypes = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc);


                // Obtain the Dimension Style Types
                var angularDimensionStyleType = dimensionTypes.FirstOrDefault(x => DimensionExtensions_4_4_2_2.AsBradeliaDimensionStyleType(x.StyleType) == BradeliaDimensionStyleType.Angular);
                var angularDimensionType = new BIMPro_DimensionType_4_4_2_2(angularDimensionStyleType.Name, doc);

                var linearDimensionStyleType = dimensionTypes.FirstOrDefault(x => DimensionExtensions_4_4_2_2.AsBradeliaDimensionStyleType(x.StyleType) == BradeliaDimensionStyleType.Linear);
                var linearDimensionType = new BIMPro_DimensionType_4_4_2_2(linearDimensionStyleType.Name, doc);

                // A pool with no element list is passed to the director, which builds definitions
                // from the spool elements of the assembly.
                var pool = new BIMProElementPool(doc, (List<Element>)null);
                var dimensionDirectory = new DimensionBuild_Director_4_4_2_2(spoolAssembly.SpoolElements,
                    settings.Beta_DimensionSettings.DimensionRules, doc, pool, true, true);

                // Build a List of Dimension Defintions from Spool Assembly spool Elements 
                dimensionDirectory.BuildDefinitions(bimproView.SketchableView);

                var definitionstoCreate = new List<DimensionDefinition_4_4_2_2>();


                // Collects the ids of existing dimensions that match a new definition; every
                // existing dimension not in this set is deleted further down.
                var dimensionIdsToKeep = new HashSet<ElementId>();
                foreach (var dimDef in dimensionDirectory.DimensionDefinitions)
                {

                    var match = false;
                    foreach (var existingDim in existingDims)
                    {

                        var existingDimLeftRef = existingDim.References[0];
                        existingDimLeftRef.ConvertToStableRepresentation(doc);
                        var existingDimRightRef = existingDim.References[1];
                        existingDimRightRef.ConvertToStableRepresentation(doc);


                        // A definition matches when its left and right element ids equal the
                        // existing dimension's first and second reference ids, in either order.
                        if (existingDim.References.Size == 2 && 
                            (dimDef.LeftReference.Element.Element.Id == existingDimLeftRef.ElementId && dimDef.RightReference.Element.Element.Id == existingDimRightRef.ElementId) ||
                            (dimDef.LeftReference.Element.Element.Id == existingDimRightRef.ElementId && dimDef.RightReference.Element.Element.Id == existingDimLeftRef.ElementId))
                        {
                            
                            match = true;
                            dimensionIdsToKeep.Add(existingDim.Id);
                            break;
                        }
                    }

                    // A matched definition already has a dimension in the view, so it is set aside
                    // to be left out of creation.
                    if (match)
                    {
                        definitionstoCreate.Add(dimDef);
                    }
                }

                // Except works on the same definition instances, so what remains are the
                // definitions with no matching dimension.
                var missingDimDefs = dimensionDirectory.DimensionDefinitions.Except(definitionstoCreate);


                var dimsToRemove = existingDims.Where(p => !dimensionIdsToKeep.Contains(p.Id)).ToList();

                if (dimsToRemove.Count > 0)
                {
                    // Deleted in one call by id list.
                    doc.Delete(dimsToRemove.Select(p => p.Id).ToList());
                }


                // Create dimensions for the definitions that have no existing dimension
                var sketchableView = new SketchableView_4_4_2_2(bimproView.SketchableView.View);
                DimensionHelpers_4_4_2_2.CreateDimensionsByView(missingDimDefs, sketchableView, doc);



            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Finds the settings entry for a view by matching its view name against each setting's
        /// TitleSuffix, ignoring case; e.g. a view named "Spool 12 - Plan" matches a plan setting
        /// with suffix "- PLAN". Returns null when no suffix matches or the view is of another
        /// kind.
        /// </summary>
        private ViewCreationSettings getViewCreationSettingByView(SpoolSheetSettings settings, BIMProView bimproView)
        {
            ViewCreationSettings setting = null;

            if (bimproView is BIMProViewElevation)
            {
                // The first matching suffix wins, so the order of the settings list decides
                // between overlapping suffixes.
                setting = settings.ElevationViewSettings.FirstOrDefault(p => ((Element)bimproView.SketchableView.View).Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            if (bimproView is BIMProViewIsometric)
            {
                setting = settings.IsometricViewSettings.FirstOrDefault(p => ((Element)bimproView.SketchableView.View).Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            if (bimproView is BIMProViewPlan)
            {
                setting = settings.PlanViewSettings.FirstOrDefault(p => ((Element)bimproView.SketchableView.View).Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }

            return setting;
        }

        /// <summary>
        /// Aligns an existing schedule instance under the sheet element above it and registers its
        /// extent with the sheet grid.
        /// </summary>
        private void alignScheduleLocation(BIMProSchedule bimproSchedule, BIMProSheetGrid sheetGrid, ViewFrames.Sheets.SheetPositionType sheetPosition)
        {
            try
            {
                // With no sheet position the schedule is put at the sheet origin.
                var point = XYZ.Zero;
                if (sheetPosition != ViewFrames.Sheets.SheetPositionType.None)
                {
                    point = bimproSchedule.ScheduleInstance.Point;
                    // The aligned point is the schedule's top-left corner.
                    point = bimproSchedule.ScheduleDefinition.AlignToSheetElementAbove(point);

                    // The bottom-left is found by going down by the schedule height; e.g. a top
                    // point of (1, 2, 0) with a height of 0.5 gives (1, 1.5, 0).
                    bimproSchedule.ScheduleDefinition.BottomLeft = point.Subtract(new XYZ(0, bimproSchedule.ScheduleDefinition.Height, 0));
                }

                // The grid records the definition's extent before the instance is moved to the
                // computed point.
                sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);

                bimproSchedule.ScheduleInstance.Point = point;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }



        /// <summary>
        /// Replaces the schedule's sheet instance with a new one on the grid's sheet, then
        /// positions it from the grid's insertion point for the given sheet position.
        /// </summary>
        private void updateScheduleLocation(BIMProSchedule bimproSchedule, BIMProSheetGrid sheetGrid, ViewFrames.Sheets.SheetPositionType sheetPosition)
        {
            try
            {
                // The old instance is deleted first and the new one is created at the origin, so
                // the instance and its definition are both rebuilt on the bimproSchedule object.
                _uiDoc.Document.Delete(bimproSchedule.ScheduleInstance.Id);

                var si = ScheduleSheetInstance.Create(_uiDoc.Document, sheetGrid.Sheet.Id, bimproSchedule.Schedule.Id, XYZ.Zero);

                bimproSchedule.ScheduleInstance = si;
                bimproSchedule.ScheduleDefinition = new ViewFrames_Revit.Sheets.SheetElementDefinition(sheetGrid.Sheet, sheetGrid, sheetPosition, bimproSchedule.ScheduleInstance);

                // For a real position the new definition is given to the grid before its insertion
                // point is asked for.
                if (sheetPosition != ViewFrames.Sheets.SheetPositionType.None)
                {
                    sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);
                }

                var point = XYZ.Zero;
                if (sheetPosition != ViewFrames.Sheets.SheetPositionType.None)
                {
                    // The insertion point is the top-left corner; the bottom-left is one schedule
                    // height below it.
                    point = bimproSchedule.ScheduleDefinition.GetInsertionPoint();
                    bimproSchedule.ScheduleDefinition.BottomLeft = point.Subtract(new XYZ(0, bimproSchedule.ScheduleDefinition.Height, 0));
                }

                // With no sheet position this is the only grid assignment and the instance stays
                // at the origin.
                sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);
                bimproSchedule.ScheduleInstance.Point = point;

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Reloads the stored settings and raises change notifications so bindings for the three
        /// upload options read the new values.
        /// </summary>
        private void readUploadSettings()
        {
            _settings = getSettings();


            base.NotifyPropertyChanged("UploadFamilyInstanceSubComponents");
            base.NotifyPropertyChanged("UploadFabricationAncillaries");
            base.NotifyPropertyChanged("UploadHangerCuts");
        }

        /// <summary>
        /// Lets the user pick spools one at a time until the options bar is confirmed or cancelled.
        /// Returns the picked ids on confirm, which may be an empty list, and null on cancel.
        /// </summary>
        private IEnumerable<ElementId> getPickedItemIds()
        {
            var ids = new List<ElementId>();
            var filter = new SpoolElementFilter();
            // The options bar's Flag is read after a pick ends with an exception, to tell confirm
            // from cancel.
            var optionsBar = new SelectionOrderOptionBar("Confirm selection of spools.", "Cancel selection of spools.", "Select one or more spools", false);
            try
            {
                bool finished = false;
                bool cancelled = false;

                // Turn on Select Orders
                RibbonController.ShowOptionsBar(optionsBar, true);

                // Each pass picks one element that passes the spool filter; the loop ends only
                // when finished or cancelled is set.
                do
                {
                    try
                    {
                        var reference = _uiDoc.Selection.PickObject(ObjectType.Element, filter);

                        if (reference?.ElementId != null)
                        {
                            // Picking an already picked element deselects it: ghosting is reset
                            // and the remaining ids are shown as selected again.
                            if (ids.Contains(reference.ElementId))
                            {
                                ids.Remove(reference.ElementId);
                                ViewsController.ResetGhost(false, false);
                                ViewsController.VisibilitySelectedElement(ids);
                            }
                            else
                            {
                                // A new pick is added and only that element is shown as selected.
                                ids.Add(reference.ElementId);
                                ViewsController.VisibilitySelectedElement(new List<ElementId> { reference.ElementId });
                            }
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // Revit raises this when the user aborts the pick, which ends the session
                        // as cancelled.
                        cancelled = true;
                        break;
                    }
                    catch (Exception)
                    {
                        // Any other exception is read through the options bar state: Finish
                        // confirms, and Cancel or any other state cancels.
                        switch (optionsBar.Flag)
                        {
                            case SelectionModeState.Finish:
                                finished = true;
                                break;
                            case SelectionModeState.Cancel:
                            default:
                                cancelled = true;
                                break;
                        }
                    }

                } while (!finished && !cancelled);
              
                // Only a confirmed session returns ids; a cancelled one returns null, so callers
                // must handle null as well as an empty list.
                if (finished)
                {
                    return ids;
                }
                else
                {
                    return null;
                }

            }
            finally
            {
                // Runs on every exit, including exceptions not caught above, so view ghosting and
                // the options bar are always cleared.
                ViewsController.ResetAll(false, false);
                RibbonController.HideOptionsBar();
            }
        }

    }
}
