/*
 * Renames spool assemblies and rebuilds or refreshes their spool sheets inside Revit transactions.
 * Renaming gives the selected assemblies sequential names; a name already taken gets a temporary
 * ".n" suffix, and a second pass strips that suffix wherever the base name has become free. Sheet
 * regeneration either deletes the spool views and sheets and then recreates them, or reads each
 * existing sheet and updates its schedules and view annotations in place. Both sheet paths clear
 * the assembly's out-of-date parameter and mark the model's SpoolUpToDate flag on success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DataMapper_Revit;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;
using ObroLix.ProjectManagement;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using CydeVio.UserControls.ViewModels;
using Spooling;
using ViewFrames_Revit.Sheets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Revit_Core.Extensions;
using UV = Autodesk.Revit.DB.UV;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, IGhostVisibilityController, IScopeBoxController, ITemporaryIsolateController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Builds the list of spools the user must configure: spools grouped under AlwaysAsk are
        /// always included, and when the user answered Yes the spools of every missing or invalid
        /// setting are added too. Each entry in missingOrInvalidSettings must be a key of
        /// spoolsGroupedBySettings, or the indexer throws KeyNotFoundException.
        /// </summary>
        private static List<AssemblyDataModel_Revit> getSpoolsThatNeedUserSpecifiedSettings(Dictionary<SettingsPath_View, List<AssemblyDataModel_Revit>> spoolsGroupedBySettings, List<SettingsPath_View> missingOrInvalidSettings, TaskDialogResult specifyMissing)
        {
            var requestedSpools = new List<AssemblyDataModel_Revit>();
            if (spoolsGroupedBySettings.TryGetValue(SettingsPath_View.AlwaysAsk, out var spools))
            {
                requestedSpools.AddRange(spools);
            }
            if (specifyMissing == TaskDialogResult.Yes)
            {
                requestedSpools.AddRange(missingOrInvalidSettings.SelectMany(x => spoolsGroupedBySettings[x]));
            }
            return requestedSpools;
        }

        /// <summary>
        /// Assigns names to the selected assemblies in selection order, counting up from the typed
        /// name. If any selected spool is invalid, nothing is renamed.
        /// </summary>
        private void renameSelectedAssemblies(string name, List<AssemblyInstance> selectedAssemblies, List<string> existingNames)
        {
            if (AreAnySelectedSpoolsInvalid())
            {
                return;
            }
            var newName = name;
            // The name is split into a text prefix and a numeric suffix string. For example,
            // "SP-07" gives prefix "SP-" and suffix "07".
            SpoolHelpers.GetPrefixSuffixAsString(newName, out var prefix, out var suffixStr);
            int.TryParse(suffixStr, out int suffixInt);
            // A suffix that is missing or does not parse, and a suffix of "0", both start the
            // numbering at 1.
            if (suffixInt is 0)
            {
                suffixInt = 1;
            }

            // Only assemblies with at least one FamilyInstance member are checked for a shared
            // spool unique id.
            var duplicateSpoolSelectedAssemblyIdBase = selectedAssemblies
                .Where(x => ElementSelections.GetMembers(x, Document, false).Any(y => y is FamilyInstance));
            // Every assembly whose unique id is shared by more than one of these is kept, the
            // first one of each group included. An empty filter result gives an empty list.
            var duplicatedAssemblies =
                duplicateSpoolSelectedAssemblyIdBase != null && duplicateSpoolSelectedAssemblyIdBase.Any()
                    ? duplicateSpoolSelectedAssemblyIdBase.GroupBy(GetSpoolUniqueId).Where(a => a.Count() > 1)
                        .SelectMany(a => a).ToList()
                    : new List<AssemblyInstance>();

            var tempNames = new List<string>();
            // This count is used below as the minimum digit width of the generated suffix. With a
            // count of 2 and a suffix of 7, the "D2" format gives "07", so a number padded with
            // zeros stays padded.
            var precedingZeroCount =
                SpoolHelpers_Revit.GetSuffixPrecedingZerosFromName(SpoolHelpers.SpoolNameRegex, newName);
            var regex = new Regex("^0+");
            // The plain-integer path is taken only when the whole name parses as an int with no
            // leading zeros, or when the name is exactly "0". "12" numbers 12, 13, 14; "012" fails
            // this test and uses the prefix and suffix path instead, which keeps the zero.
            var nameIsInt = int.TryParse(newName, out var currentNum) && (!regex.IsMatch(newName) || newName == "0");
            // All sheets are collected once, before any rename, so that later checks run against
            // sheet numbers as they were at the start.
            var views = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
            var conflictingSpoolNames = new List<string>();

            TransactionUtils.WrapInTransaction(Document, () =>
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    // Each assembly that shared a unique id gets a fresh GUID, so that afterwards
                    // no two of them share one. This runs before the renaming transaction starts.
                    if (duplicatedAssemblies.Count > 0)
                    {
                        duplicatedAssemblies.ForEach(a =>
                        {
                            var parameter = GetSpoolUniqueIdParameter(a);
                            parameter?.SetParameterValue(Guid.NewGuid().ToString());
                        });
                    }
                }, "Update parameters");

                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var assembly in selectedAssemblies)
                    {
                        string nextName;
                        // The candidate name comes from whichever counter matches the chosen path.
                        // Only that counter is advanced after each assembly.
                        nextName = !nameIsInt
                            ? prefix + suffixInt.ToString($"D{precedingZeroCount}")
                            : currentNum.ToString();
                        // Sheets are matched by sheet number only when the name is not already in
                        // existingNames. Their sheet numbers are kept in conflictingSpoolNames so
                        // the revert pass below leaves them alone.
                        var matchingSpoolNames = views.Where(x => !existingNames.Contains(nextName) && x.SheetNumber == nextName).Select(a => a.SheetNumber);
                        // A candidate conflicts if an existing spool name uses it or if a sheet
                        // already has that sheet number. The ".n" loop checks only existingNames.
                        // For example, "SP-3" when "SP-3" and "SP-3.1" both exist becomes
                        // "SP-3.2".
                        if (existingNames.Distinct().Contains(nextName) || matchingSpoolNames.Any())
                        {
                            conflictingSpoolNames.AddRange(matchingSpoolNames);
                            var i = 0;
                            string newTempName;
                            do
                            {
                                i++;
                                newTempName = nextName + "." + i;
                            } while (existingNames.Contains(newTempName));

                            // tempNames records every suffixed name. It drives both the revert
                            // pass and the message shown at the end.
                            tempNames.Add(newTempName);
                            nextName = newTempName;
                        }

                        SpoolManager.ChangeSpoolName(assembly, nextName, false);

                        if (nameIsInt)
                        {
                            currentNum++;
                        }
                        else
                        {
                            suffixInt++;
                        }
                    }

                    // In the second pass, the assemblies that got a temporary name try to take
                    // back their base name. The last "."-separated segment is dropped, so "SP-3.2"
                    // becomes "SP-3".
                    var assemblies = selectedAssemblies.Where(x => tempNames.Contains(x.AssemblyTypeName)).ToList();
                    // The names are read after the first pass, so they include every name assigned
                    // just above.
                    var allExistingNames = new FilteredElementCollector(Document).OfClass(typeof(AssemblyInstance))
                        .Cast<AssemblyInstance>().Select(a => a.AssemblyTypeName).ToList();
                    foreach (var assembly in assemblies)
                    {
                        var splitName = assembly.AssemblyTypeName.Split('.');
                        var joinedName = string.Join(".", splitName.Take(splitName.Length - 1));
                        // The base name is restored only if no assembly in the document now uses
                        // it and it was not the number of a conflicting sheet.
                        if (conflictingSpoolNames.Contains(joinedName) || allExistingNames.Contains(joinedName))
                        {
                            continue;
                        }

                        tempNames.Remove(assembly.Name);
                        SpoolManager.ChangeSpoolName(assembly, joinedName, true);
                    }
                }, "Update spool names");
            }, "Rename selected spools");

            // Any temporary names still in the list are reported after both transactions finish.
            if (tempNames.Any())
            {
                System.Windows.Forms.MessageBox.Show("Revit document had conflicting spool names:\n- " + string.Join("\n- ", tempNames));
            }
        }

        /// <summary>
        /// Deletes each selected spool's views and sheet, then recreates the sheets from the given
        /// settings. A null settings value makes this a no-op.
        /// </summary>
        private void deleteAndRecreateSheets(List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, SpoolSheetSettings settings)
        {
            if (settings == null)
            {
                return;
            }

            var viewsToDelete = new List<View>();
            var viewSheetsToDelete = new List<ViewSheet>();

            // Views and sheets to remove are gathered per assembly first. Null views are dropped,
            // and sheets are added only when one is found.
            foreach (var spoolMgrInfo in selectedSpoolManagerInfos)
            {
                var asm = spoolMgrInfo.Assembly;

                var viewsToRemove = SpoolManager.GetViewsToDelete(_uiDoc.Document, asm, settings);
                viewsToDelete.AddRange(viewsToRemove.Where(p => p != null));

                var viewSheetToDelete = SpoolManager.GetSheetToDelete(asm);
                if (viewSheetToDelete != null) viewSheetsToDelete.Add(viewSheetToDelete);
            }

            var elementsToClose = viewsToDelete.Concat(viewSheetsToDelete).Select(p => p.Id).Distinct();

            // The collected views and sheets are closed in the UI before the transaction group
            // starts.
            SpoolManager.CloseViewsForDeletion(_uiDoc, elementsToClose);

            // Deletion and recreation share one transaction group. Assimilate merges them into a
            // single undo entry named "Spool Manager".
            using (var group = new TransactionGroup(_uiDoc.Document, "Spool Manager"))
            {
                group.Start();
                using (var t = new Transaction(_uiDoc.Document, "Spool Manager"))
                {
                    t.Start();
                    try
                    {
                        foreach (var spoolMgrInfo in selectedSpoolManagerInfos)
                        {
                            // Each spool has its own try block, so a failure deleting one spool is
                            // logged and the loop moves on to the rest. If an exception escapes
                            // the loop, the whole deletion transaction is rolled back.
                            try
                            {
                                var asm = spoolMgrInfo.Assembly;
                                SpoolManager.DeleteSpoolViewsAndInsertedElements(_uiDoc.Document, asm, settings);
                                SpoolManager.DeleteSpoolSheet(_uiDoc.Document, asm);
                                spoolMgrInfo.HasSheet = false;

                                // The spool's out-of-date parameter is set to 0 / "No" once its
                                // old views and sheet are gone.
                                ParameterHelpers.SetParameterValue(asm.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID), 0, "No", true);

                                spoolMgrInfo.SpoolUpToDate = true;
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                            }
                        }

                        t.Commit();
                    }
                    catch (Exception e)
                    {
                        t.RollBack();
                        Log.Instance.Error(e);
                    }
                }

                // Sheet recreation runs after the deletion transaction, whether that transaction
                // committed or rolled back. Assemblies that are null are left out here.
                var spoolAssemblies = selectedSpoolManagerInfos.Select(p => p.Assembly).Where(p => p != null).ToList();
                {
                    var dataMap = _uiDoc.Document.GetDataMapDirector(_settingFolderPath,
                        DataMapperCommands.ManageSpools_Rebuild);

                    SpoolSheet.CreateSpoolSheets(_uiDoc, spoolAssemblies, settings, dataMap, false);

                    // HasSheet is set to true for every selected spool once CreateSpoolSheets
                    // returns.
                    foreach (var spoolMgrInfo in selectedSpoolManagerInfos)
                    {
                        spoolMgrInfo.HasSheet = true;
                    }

                    group.Assimilate();
                }
            }

            // Filters are refreshed after the transaction group has been closed.
            UpdateFilters();
        }

        /// <summary>
        /// Refreshes the existing spool sheets in place instead of recreating them. An empty
        /// selection or null settings returns without opening a transaction.
        /// </summary>
        private void updateExistingSheets(List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, SpoolSheetSettings settings)
        {
            if (selectedSpoolManagerInfos.Count == 0 || settings == null)
            {
                return;
            }

            // The sheets are collected once and then searched for each assembly's own sheet.
            var sheets = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();

            using (var group = new TransactionGroup(Document, "Spool Manager"))
            {
                group.Start();
                using (var t = new Transaction(Document, "Spool Manager"))
                {
                    t.Start();
                    // Every spool is updated in one transaction. An exception for any spool rolls
                    // back the changes to all of them and is logged, and the group is still
                    // assimilated.
                    try
                    {
                        // Family symbols are loaded once, before any spool sheet is read.
                        settings.LoadFamilySymbols(Document);

                        foreach (var spoolMgrInfo in selectedSpoolManagerInfos)
                        {
                            var asm = spoolMgrInfo.Assembly;

                            var sheet = asm.GetSpoolViewSheet(sheets);

                            // A new handler reads each sheet. It supplies the schedules, the sheet
                            // grid and the views used below.
                            var spoolSheetHandler = new SpoolSheet(Document);
                            spoolSheetHandler.Read(Factory, sheet, asm, settings);

                            // Cut, material, hanger and joint objects are merged into a single
                            // list. That list feeds the schedule update and every view's
                            // annotation update.
                            var spoolPlainTextObjects = spoolSheetHandler.FabProCuts.Cast<FabProObject>()
                                                       .Concat(spoolSheetHandler.FabProMaterials as IEnumerable<FabProObject>)
                                                       .Concat(spoolSheetHandler.FabProHangers           as IEnumerable<FabProObject>)
                                                       .Concat(spoolSheetHandler.FabProJoints            as IEnumerable<FabProObject>).ToList();

                            // The merged objects are split into new and removed items. Only the
                            // new items are passed to updateScheduleData.
                            spoolPlainTextObjects.GetNewExistingObjects(out var newItems, out var removedItems);                                                       
                        
                            updateScheduleData(settings, spoolPlainTextObjects, newItems, asm.AssemblyTypeName, out var itemsToDelete);

                            // Each schedule is touched only when it exists, has a placed instance,
                            // and its Show flag is on. The three BOM schedules share the BOM
                            // location, the two cut lists share the cut-list location, and the
                            // joint schedule uses the joint-tracking location.
                            if (spoolSheetHandler.BomSchedule != null && spoolSheetHandler.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolSheetHandler.BomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.SecondBomSchedule != null && spoolSheetHandler.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolSheetHandler.SecondBomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.HangerBomSchedule != null && spoolSheetHandler.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolSheetHandler.HangerBomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.CutListSchedule != null && spoolSheetHandler.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                updateScheduleLocation(spoolSheetHandler.CutListSchedule, spoolSheetHandler.SheetGrid, settings.CutListLocation);
                            }

                            if (spoolSheetHandler.SecondCutListSchedule != null && spoolSheetHandler.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                updateScheduleLocation(spoolSheetHandler.SecondCutListSchedule, spoolSheetHandler.SheetGrid, settings.CutListLocation);
                            }

                            if (spoolSheetHandler.JointSchedule != null && spoolSheetHandler.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                            {
                                updateScheduleLocation(spoolSheetHandler.JointSchedule, spoolSheetHandler.SheetGrid, settings.JointTrackingLocation);
                            }

                            // Alignment is a separate pass. It starts only after every qualifying
                            // schedule has been moved by updateScheduleLocation.
                            if (spoolSheetHandler.BomSchedule != null && spoolSheetHandler.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolSheetHandler.BomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.SecondBomSchedule != null && spoolSheetHandler.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolSheetHandler.SecondBomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.HangerBomSchedule != null && spoolSheetHandler.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolSheetHandler.HangerBomSchedule, spoolSheetHandler.SheetGrid, settings.BomLocation);
                            }

                            if (spoolSheetHandler.CutListSchedule != null && spoolSheetHandler.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                alignScheduleLocation(spoolSheetHandler.CutListSchedule, spoolSheetHandler.SheetGrid, settings.CutListLocation);
                            }

                            if (spoolSheetHandler.SecondCutListSchedule != null && spoolSheetHandler.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                alignScheduleLocation(spoolSheetHandler.SecondCutListSchedule, spoolSheetHandler.SheetGrid, settings.CutListLocation);
                            }

                            if (spoolSheetHandler.JointSchedule != null && spoolSheetHandler.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                            {
                                alignScheduleLocation(spoolSheetHandler.JointSchedule, spoolSheetHandler.SheetGrid, settings.JointTrackingLocation);
                            }

                            // The contents of each isometric, plan and elevation view are reset
                            // before its annotations are rebuilt from the same object list.
                            foreach (var view in spoolSheetHandler.IsometricViews)
                            {
                                view.Definition.ResetContents();
                                updateAnnotations(view, settings, spoolSheetHandler.SpoolAssembly, spoolPlainTextObjects, ElementPool);
                            }

                            foreach (var view in spoolSheetHandler.PlanViews)
                            {
                                view.Definition.ResetContents();
                                updateAnnotations(view, settings, spoolSheetHandler.SpoolAssembly, spoolPlainTextObjects, ElementPool);
                            }

                            foreach (var view in spoolSheetHandler.ElevationViews)
                            {
                                view.Definition.ResetContents();
                                updateAnnotations(view, settings, spoolSheetHandler.SpoolAssembly, spoolPlainTextObjects, ElementPool);
                            }
                            // The spool's out-of-date parameter is cleared only after its
                            // schedules and views have been updated.
                            ParameterHelpers.SetParameterValue(asm.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID), 0, "No", true);

                            // The current assembly type name is written to the fabrication parts
                            // and to the members' spool-name parameters.
                            asm.SetAssemblyFabPartSpoolNames(asm.AssemblyTypeName);
                            asm.SetAssemblyMemberSpoolNameParameters(asm.AssemblyTypeName);

                            spoolMgrInfo.SpoolUpToDate = true;
                        }

                        t.Commit();
                    }
                    catch (Exception e)
                    {
                        t.RollBack();
                        Log.Instance.Error(e);
                    }
                }
                group.Assimilate();
            }
        }

    }
}
