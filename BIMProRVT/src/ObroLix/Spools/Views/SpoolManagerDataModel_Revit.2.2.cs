/*
 * Renames selected spool assemblies in sequence, rebuilds their spool sheets from scratch, or
 * refreshes existing sheets in place, and writes the schedule, status and display parameters those
 * sheets depend on. Renaming runs through the external event handler. It first gives fresh unique
 * ids to selected assemblies that share one, then assigns sequential names. A name that clashes is
 * parked under a ".n" name, and a second pass tries to give the base name back.
 * deleteAndRecreateSheets closes and deletes the old views and sheets before creating new ones,
 * all inside one transaction group. updateExistingSheets reads each sheet into a SpoolSheet, calls
 * updateScheduleData for its new objects, then places and re-aligns schedules and refreshes
 * annotations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;
using ObroLix.ProjectManagement;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.HELPERS.Parameters;
using BradeLia.Logging;
using BradeLia.Revit.Parameters;
using BradeLia.UI.Extensions;
using BradeLia.Utilities;
using Revit_Core.Extensions;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using BradeLia.Revit.Utilities;
using System.Windows.Forms;
using Spooling;
using System.Text.RegularExpressions;
using DataMapper_Revit;

using FabProObject = BradeLia.Controllers.FabProObject;
using BIMProElement = Elements.BIMProElement;
using View = Autodesk.Revit.DB.View;
using Newtonsoft.Json;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Gives the first selected assembly the name passed in and each later one the next number
        /// in sequence. existingNames is the list checked for clashes. Nothing happens if any
        /// selected spool is invalid.
        /// </summary>
        private void renameSelectedAssemblies(string name, List<AssemblyInstance> selectedAssemblies, List<string> existingNames)
        {
            if (AreAnySelectedSpoolsInvalid())
            {
                return;
            }

            SpoolHelpers.GetPrefixSuffixAsString(name, out var prefix, out var suffix);

            // TryParse leaves 0 when the suffix is not numeric, so a suffix of "0" and a
            // non-numeric suffix both start numbering at 1 below. For example, a suffix of "07"
            // starts at 7.
            int.TryParse(suffix, out var suffixInt);

            if (suffixInt == 0)
                suffixInt = 1;

            // Keeps assemblies with at least one FamilyInstance member whose spool unique id is
            // shared with another selected assembly. Every member of such a group is kept, not
            // just the extra ones, so all of them get new ids below.
            var duplicatedAssemblies = selectedAssemblies?
                .Where(x => x.GetMembers(Document).Any(y => y is FamilyInstance))
                .GroupBy(GetSpoolUniqueId)
                .Where(a => a.Count() > 1)
                .SelectMany(a => a)
                .ToList() ?? new List<AssemblyInstance>();

            var tempNames = new List<string>();
            // Used as the width of the "D" format below. A width of 3 turns 7 into "007" and 12
            // into "012".
            int precedingZeroCount = SpoolHelpers_Revit.GetSuffixPrecedingZerosFromName(SpoolHelpers.SpoolNameRegex, name);
            Regex allPreceedingZeros = new Regex("^0+");
            // Integer mode applies only when the whole name parses and has no leading zeros, or is
            // exactly "0". So "12" counts up as 12, 13, …, while "012" goes through the
            // prefix/suffix path so that its padding is kept.
            bool nameIsInt = int.TryParse(name, out int currentNum) && (!allPreceedingZeros.IsMatch(name) || name == "0");
            // All sheets are collected once, before the event runs, so that clashes with sheet
            // numbers can be found.
            var views = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
            List<string> conflictingSpoolNames = new List<string>();
            // tempNames and conflictingSpoolNames are filled inside this callback and read
            // afterwards for the message.
            _externalEventHandler.Raise(Document, () =>
            {
                // The outer "Rename selected spools" call encloses two inner calls, so unique ids
                // are regenerated before any spool is renamed.
                Document.WrapInTransaction(() =>
                {
                    Document.WrapInTransaction(() =>
                    {
                        if (duplicatedAssemblies.Count() > 0)
                        {
                            duplicatedAssemblies.ForEach(a =>
                            {
                                // Assemblies without the unique id parameter are skipped; every
                                // other assembly in a shared group gets its own new GUID.
                                Parameter uniqueIdParameter = GetSpoolUniqueIdParameter(a);

                                if (uniqueIdParameter != null)
                                {
                                    uniqueIdParameter.SetParameterValue(Guid.NewGuid().ToString());
                                }
                            });
                        }
                    }, "Update parameters");

                    Document.WrapInTransaction(() =>
                    {
                        // Names are handed out in selection order. The counter advances even when
                        // a name had to be parked, so the sequence keeps its spacing.
                        foreach (var assembly in selectedAssemblies)
                        {
                            
                            // With prefix "SP-", suffixInt 7 and width 3 this gives "SP-007". In
                            // integer mode currentNum is used as-is, without padding.
                            var nextName = !nameIsInt ? prefix + suffixInt.ToString("D" + precedingZeroCount) : currentNum.ToString();

                            // A sheet counts as a clash only when the name is not already a spool
                            // name. Its sheet numbers are kept so that the second pass will not give
                            // the base name back to this spool.
                            IEnumerable<string> conflictingSheets = views.Where(x => !existingNames.Contains(nextName) && x.SheetNumber == nextName).Select(a => a.SheetNumber);
                            // On a clash the name is parked as nextName plus ".1", ".2" and so on,
                            // taking the first one not in existingNames. If "SP-007" and
                            // "SP-007.1" are both taken, it becomes "SP-007.2".
                            if (existingNames.Distinct().Contains(nextName) || conflictingSheets.Any())
                            {
                                // Recording the clashing sheet numbers stops the second pass from
                                // reclaiming a base name that a sheet already uses.
                                conflictingSpoolNames.AddRange(conflictingSheets);
                                int tempCount = 0;
                                string tempName;
                                do
                                {
                                    tempCount++;
                                    tempName = nextName + "." + tempCount;
                                } while (existingNames.Contains(tempName));
                                tempNames.Add(tempName);
                                nextName = tempName;
                            }

                            SpoolManager.ChangeSpoolName(assembly, nextName, false);

                            if (nameIsInt)
                                currentNum++;
                            else
                                suffixInt++;
                        }

                        // rename temporary names 
                        var newAssemblies = selectedAssemblies.Where(x => tempNames.Contains(x.AssemblyTypeName)).ToList();
                        // Collected after the first pass, so this list holds the names just
                        // assigned. A base name freed when its earlier holder was renamed away can
                        // therefore be reclaimed.
                        List<string> currentAssemblies = new FilteredElementCollector(Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().Select(a => a.AssemblyTypeName).ToList();
                        foreach (var assembly in newAssemblies)
                        {
                            // Drops only the last dot-separated part, so "SP-007.1" becomes
                            // "SP-007" and "A.B.2" becomes "A.B".
                            string[] parts = assembly.AssemblyTypeName.Split('.');
                            string newName = string.Join(".", parts.Take(parts.Length - 1));
                            // The base name is reclaimed only if no sheet clashed with it and no
                            // assembly in the document carries it now. Otherwise the spool keeps
                            // its temporary name and stays in the report.
                            if (!conflictingSpoolNames.Contains(newName) && !currentAssemblies.Contains(newName))
                            {
                                tempNames.Remove(assembly.Name);
                                SpoolManager.ChangeSpoolName(assembly, newName, true);
                            }
                        }
                    }, "Update spool names");
                }, "Rename selected spools");
            });
            // Lists the temporary names still left in tempNames after the second pass.
            if (tempNames.Any())
            {
                MessageBox.Show("Revit document had conflicting spool names:\n- " + String.Join("\n- ", tempNames));
            }
            

        }

        /// <summary>
        /// Deletes each selected spool's views, inserted elements and sheet, then creates new
        /// sheets with the given settings. Returns at once when settings is null.
        /// </summary>
        private void deleteAndRecreateSheets(
            List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, 
            SpoolSheetSettings settings)
        {
            if (settings == null) return;

            List<View> viewsToDelete = new List<View>();
            List<ViewSheet> sheetsToDelete = new List<ViewSheet>();

            foreach (var selectedAssembly in selectedSpoolManagerInfos)
            {
                var assembly = selectedAssembly.Assembly;

                var spoolViews = SpoolManager.GetViewsToDelete(_uiDoc.Document, assembly, settings);

                // Null views are dropped, and a sheet is added only when one is found for the
                // assembly.
                viewsToDelete.AddRange(spoolViews.Where(p => p != null));
                var spoolSheet = SpoolManager.GetSheetToDelete(assembly);

                if (spoolSheet != null)
                {
                    sheetsToDelete.Add(spoolSheet);
                }
            }

            // Distinct keeps an id from being passed twice when a view and a sheet list overlap.
            var viewIdsToDelete = viewsToDelete.Concat(sheetsToDelete).Select(p => p.Id).Distinct();

            // Views are closed ahead of the transaction group that deletes them.
            SpoolManager.CloseViewsForDeletion(_uiDoc, viewIdsToDelete);

            // Deletion and sheet creation are merged by Assimilate into a single undoable "Spool
            // Manager" entry.
            using var mainGroup = new TransactionGroup(_uiDoc.Document, "Spool Manager");
            mainGroup.Start();
            using (var t1 = new Transaction(_uiDoc.Document, "Spool Manager"))
            {
                t1.Start();
                try
                {
                    foreach (var selectedAssembly in selectedSpoolManagerInfos)
                    {
                        // A failure on one spool is logged and the loop moves on. That spool's
                        // HasSheet and SpoolUpToDate flags are then left as they were, because the
                        // assignments after the failing call are skipped.
                        try
                        {
                            var assembly = selectedAssembly.Assembly;

                            SpoolManager.DeleteSpoolViewsAndInsertedElements(_uiDoc.Document, assembly, settings);
                            SpoolManager.DeleteSpoolSheet(_uiDoc.Document, assembly);

                            selectedAssembly.HasSheet = false;
                            // Clears the out-of-date flag: 0 as the value, "No" as the text.
                            assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID)
                                .SetParameterValue(0, "No");
                            selectedAssembly.SpoolUpToDate = true;
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }
                    // If the loop itself or Commit throws, the outer catch rolls back every
                    // deletion made in this transaction.
                    t1.Commit();
                }
                catch (Exception ex)
                {
                    t1.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            // Null assemblies are filtered out before sheet creation.
            var selectedAssemblies = selectedSpoolManagerInfos.Select(p => p.Assembly).Where(p => p != null).ToList();
            // The data map for the rebuild command is passed on to sheet creation.
            var commandDataMap = _uiDoc.Document.GetDataMapDirector(_settingFolderPath, DataMapperCommands.ManageSpools_Rebuild);
            SpoolSheet.CreateSpoolSheets(_uiDoc, selectedAssemblies, settings, commandDataMap, false);

            // Reverses the false set during deletion, so each selected spool is shown as having a
            // sheet again.
            foreach (var selectedAssembly in selectedSpoolManagerInfos)
            {
                selectedAssembly.HasSheet = true;
            }

            mainGroup.Assimilate();

            // Refreshes the filters once the grouped transactions have been merged.
            UpdateFilters();
        }

        /// <summary>
        /// Refreshes sheets that already exist, without deleting them. It returns when nothing is
        /// selected or settings is null.
        /// </summary>
        private void updateExistingSheets(
            List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, 
            SpoolSheetSettings settings)
        {
            if (selectedSpoolManagerInfos.Count == 0 || settings == null) return;

            // All sheets are collected once and reused to find each assembly's sheet.
            var sheets = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();

            using var mainGroup = new TransactionGroup(Document, "Spool Manager");
            mainGroup.Start();
            using (var t1 = new Transaction(Document, "Spool Manager"))
            {
                t1.Start();
                try
                {
                    // Family symbols are loaded once, inside the transaction, before any sheet is
                    // read.
                    settings.LoadFamilySymbols(Document);

                    foreach (var selectedAssembly in selectedSpoolManagerInfos)
                    {
                        var assembly = selectedAssembly.Assembly;
                        
                        var sheet = SpoolHelpers_Revit.GetSpoolViewSheet(assembly, sheets);

                        var spoolSheet = new SpoolSheet(Document);

                        // Fills the SpoolSheet model with the sheet's schedules, views and
                        // fabrication objects for this assembly.
                        spoolSheet.Read(Factory, sheet, assembly, settings);

                        var allObjects = spoolSheet.FabProCuts.Cast<FabProObject>()
                            .Concat(spoolSheet.FabProMaterials)
                            .Concat(spoolSheet.FabProHangers)
                            .Concat(spoolSheet.FabProJoints)
                            .ToList();

                        // Only the new objects get parameter updates in updateScheduleData. The
                        // full list is still used for tag numbering and annotations.
                        allObjects.GetNewExistingObjects(out var newObjects, out var existingObjects);

                        updateScheduleData(settings, allObjects, newObjects, assembly.AssemblyTypeName, out var failedIds);

                        // A schedule is placed only when it exists on the sheet and its category
                        // is switched on. All three BOM schedules share BomLocation, and both cut
                        // lists share CutListLocation.
                        if (spoolSheet.BomSchedule != null && spoolSheet.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            updateScheduleLocation(spoolSheet.BomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.SecondBomSchedule != null && spoolSheet.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            updateScheduleLocation(spoolSheet.SecondBomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.HangerBomSchedule != null && spoolSheet.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            updateScheduleLocation(spoolSheet.HangerBomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.CutListSchedule != null && spoolSheet.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                        {
                            updateScheduleLocation(spoolSheet.CutListSchedule, spoolSheet.SheetGrid, settings.CutListLocation);
                        }

                        if (spoolSheet.SecondCutListSchedule != null && spoolSheet.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                        {
                            updateScheduleLocation(spoolSheet.SecondCutListSchedule, spoolSheet.SheetGrid, settings.CutListLocation);
                        }

                        // The joint schedule uses its own switch, ShowJointTracking, and its own
                        // location.
                        if (spoolSheet.JointSchedule != null && spoolSheet.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                        {
                            updateScheduleLocation(spoolSheet.JointSchedule, spoolSheet.SheetGrid, settings.JointTrackingLocation);
                        }

                        // all table headings, row heights, column widths, have now been updated
                        // re-align the tables
                        if (spoolSheet.BomSchedule != null && spoolSheet.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            // Alignment repeats the same checks in the same schedule order, after
                            // every schedule has been placed.
                            alignScheduleLocation(spoolSheet.BomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.SecondBomSchedule != null && spoolSheet.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            alignScheduleLocation(spoolSheet.SecondBomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.HangerBomSchedule != null && spoolSheet.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                        {
                            alignScheduleLocation(spoolSheet.HangerBomSchedule, spoolSheet.SheetGrid, settings.BomLocation);
                        }

                        if (spoolSheet.CutListSchedule != null && spoolSheet.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                        {
                            alignScheduleLocation(spoolSheet.CutListSchedule, spoolSheet.SheetGrid, settings.CutListLocation);
                        }

                        if (spoolSheet.SecondCutListSchedule != null && spoolSheet.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                        {
                            alignScheduleLocation(spoolSheet.SecondCutListSchedule, spoolSheet.SheetGrid, settings.CutListLocation);
                        }

                        if (spoolSheet.JointSchedule != null && spoolSheet.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                        {
                            alignScheduleLocation(spoolSheet.JointSchedule, spoolSheet.SheetGrid, settings.JointTrackingLocation);
                        }

                        // update annotations
                        foreach (var view in spoolSheet.IsometricViews)
                        {
                            // to allow any new 'annotations' to be deleted that may not now exist, reset
                            // the definition contents so that no old annotations are registered
                            view.Definition.ResetContents();

                            // Each view gets the complete object list and ElementPool, so
                            // annotations cover existing as well as new objects.
                            updateAnnotations(view, settings, spoolSheet.SpoolAssembly, allObjects, ElementPool);
                        }

                        // Plan and elevation views are reset and annotated the same way as
                        // isometric views.
                        foreach (var view in spoolSheet.PlanViews)
                        {
                            view.Definition.ResetContents();
                            updateAnnotations(view, settings, spoolSheet.SpoolAssembly, allObjects, ElementPool);
                        }

                        foreach (var view in spoolSheet.ElevationViews)
                        {
                            view.Definition.ResetContents();
                            updateAnnotations(view, settings, spoolSheet.SpoolAssembly, allObjects, ElementPool);
                        }

                        // Marks the spool as up to date and stamps its current type name on its
                        // fabrication parts and its members.
                        assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID)
                            .SetParameterValue(0, "No");
                        assembly.SetAssemblyFabPartSpoolNames(assembly.AssemblyTypeName);
                        assembly.SetAssemblyMemberSpoolNameParameters(assembly.AssemblyTypeName);

                        selectedAssembly.SpoolUpToDate = true;
                    }
                    // There is one commit for all spools and no try inside the loop, so an
                    // exception on any spool rolls back the work on every spool.
                    t1.Commit();
                }
                catch (Exception ex)
                {
                    t1.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            mainGroup.Assimilate();
        }

        /// <summary>
        /// Writes BOM group, status, spool name, schedule parameters, tag numbers and display flags
        /// for new objects. failedIds is assigned before the try, so it is always set; on an
        /// exception it keeps whatever was collected up to that point.
        /// </summary>
        private void updateScheduleData(
            SpoolSheetSettings settings,
            IEnumerable<FabProObject> objects,
            IEnumerable<FabProObject> newObjects,
            string spoolName,
            out List<ElementId> failedIds)
        {
            failedIds = new List<ElementId>();

            try
            {
                failedIds = new List<ElementId>();
                // Only FabProObject_Revit instances are split out by type. These queries are lazy
                // and run again each time they are enumerated.
                var cuts = newObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut);
                var hangers = newObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger);
                var joints = newObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint);
                var materials = newObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material);

                // When grouping is on, straight cuts get "Piping" and all other cuts get
                // "Fittings, Equipment & Accessories". Parameters that are missing or read-only
                // are left alone.
                if (settings.GroupBom)
                {
                    foreach (var cut in cuts)
                    {
                        if (cut.ObjectType == ObjectType.Cut)
                        {
                            var bomParameter = cut.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.m_bom_group.GUID);
                            if (bomParameter != null && !bomParameter.IsReadOnly)
                            {
                                if (cut.BimProElement.IsStraight)
                                {
                                    bomParameter.Set("Piping");
                                }
                                else
                                {
                                    bomParameter.Set("Fittings, Equipment & Accessories");
                                }
                            }
                        }
                    }

                    foreach (var material in materials)
                    {
                        if (material.ObjectType == ObjectType.Material)
                        {
                            var bomParameter = material.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.m_bom_group.GUID);
                            if (bomParameter != null && !bomParameter.IsReadOnly)
                            {
                                // For materials, the grouping follows IsFabProCut with the three
                                // "treat as cut" settings. So a non-bought-out cap counted as a
                                // cut is grouped under "Piping".
                                if (material.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
                                {
                                    bomParameter.Set("Piping");
                                }
                                else
                                {
                                    bomParameter.Set("Fittings, Equipment & Accessories");
                                }
                            }
                        }
                    }
                }

                // now update any remaining status parameters, AFTER grouping spec'ing material installations with pipe cuts
                foreach (var element in newObjects.Select(p => p.BimProElement).OfType<BIMProElement_Revit>().Distinct())
                {
                    Parameter statusParameter = element.Element.get_Parameter(KeyDefs.BIMPro.FpStatus.GUID);

                    if (element.Element.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        if (statusParameter != null && !statusParameter.IsReadOnly)
                        {
                            statusParameter.Set("Spooled");
                        }
                    }
                    else
                    {
                        if (statusParameter != null && !statusParameter.IsReadOnly)
                        {
                            statusParameter.Set(string.Empty);
                        }
                    }

                    var fabPart = element.Element as FabricationPart;

                    if (fabPart is not null)
                    {
                        // Only fabrication parts carry SpoolName; other elements get the status
                        // change alone.
                        fabPart.SpoolName = spoolName;
                    }
                }

                // Each setter appends the ids it could not update to failedIds.
                SpoolSheet.SetCutParameters(cuts, true, ref failedIds);

                SpoolSheet.SetMaterialParameters(materials, true, ref failedIds);

                // don't need to worry about attached hangers
                // as they should all come through as FabricationMaterial objects
                SpoolSheet.SetHangerParameters(hangers, true, ref failedIds);

                SpoolSheet.SetJointParameters(joints, true, ref failedIds);

                // Objects that are not new are passed as the existing set, so numbering can take
                // existing tags into account when assigning tags to the new objects.
                SpoolSheet.SetNodeTagNumbers(
                    objects.Except(newObjects), 
                    newObjects,
                    settings.GroupBom, 
                    settings.SortBom, 
                    settings.BomSortOrder, 
                    settings.TreatNonBoughtOutCapsAsCuts, 
                    settings.TreatNonBoughtOutNipplesAsCuts,
                    settings.TreatNonBoughtOutOLetsAsCuts, 
                    false,
                    settings.JointTagRule,
                    settings.NodeTagNumberingApproach);

                // also need to ensure that members are viewable on spool sheets
                foreach (var fabObj in newObjects)
                {
                    // Joints take their parameters from JointDataElement; every other type uses
                    // BimProElement.
                    var element =
                        fabObj.ObjectType == ObjectType.Joint ?
                        fabObj.JointDataElement as BIMProElement_Revit :
                        fabObj.BimProElement as BIMProElement_Revit;

                    Parameter displayParameter = null;

                    if (fabObj.ObjectType == ObjectType.Cut)
                    {
                        displayParameter = element.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayCutsheet.GUID);
                    }
                    else if (fabObj.ObjectType == ObjectType.Material)
                    {
                        displayParameter = element.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayBom.GUID);
                    }
                    else if (fabObj.ObjectType == ObjectType.Hanger)
                    {
                        displayParameter = element.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayHangerBom.GUID);
                    }
                    else if (fabObj.ObjectType == ObjectType.Joint)
                    {
                        // With JointsOnlyShowWelds set, joints that are not welds keep their
                        // current display flag.
                        if (settings.JointsOnlyShowWelds && fabObj.IsFabProWeld == false)
                        {
                            continue;
                        }

                        displayParameter = element.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayJoint.GUID);
                    }

                    // Setting 1 turns the flag on. An object of any other type leaves the
                    // parameter null, and nothing is written for it.
                    if (displayParameter != null && !displayParameter.IsReadOnly)
                    {
                        displayParameter.Set(1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Changes made before the exception remain in the caller's open transaction.
                Log.Instance.Error(ex);
            }
        }
    }
}
