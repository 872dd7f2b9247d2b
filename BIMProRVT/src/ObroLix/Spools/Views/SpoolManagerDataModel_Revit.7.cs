/*
 * Drives the Revit side of the spool manager: it re-raises the selection-derived UI properties,
 * asks the user for sheet settings, writes PDF and MAJ paths into assembly parameters, loads
 * upload settings, and re-applies isolate, ghost and section-box modes to the current selection.
 * Its longest path renames spools by the order the user clicks them. That path first moves to a 3D
 * view where every selected assembly is visible, then isolates the spools, ghosts each pick, and
 * finally renames and re-sorts the list. Sheet rebuilding groups spools by their settings path and
 * resolves missing or "always ask" settings before it runs the caller's action once per group.
 * Much of the Revit API work is queued through _externalEventHandler.Raise against Document, with
 * ViewsController changing view visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia;
using BradeLia.Extensions;
using BradeLia.Interfaces;
using BradeLia.PipeEntities;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using Autodesk.Revit.Exceptions;
using BradeLia.Revit.Controllers;
using System.IO;
using BradeLia.Revit.PropertyData;
using BRADELIA.WPF.Dialogs;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using CydeVio.Dialogs.ViewModels.Message;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.ProjectManagement;
using ObroLix.Spools.UI;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using CydeVio.UserControls.ViewModels;
using ViewFrames_Revit.Sheets;
using View = Autodesk.Revit.DB.View;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel,
        ITemporaryIsolateController, IScopeBoxController,
        IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Ignores which property changed and re-raises every derived selection property, so any
        /// change on the watched model refreshes all counts, labels and enabled states.
        /// </summary>
        private void dataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(AnySpoolSelected));
            NotifyPropertyChanged(nameof(AnySpoolRowSelected));
            NotifyPropertyChanged(nameof(SelectedSpoolsCount));
            NotifyPropertyChanged(nameof(BuildSheetsLabel));
            NotifyPropertyChanged(nameof(AnySpoolSelectedHasSheet));
            NotifyPropertyChanged(nameof(AnySpoolSelectedReadyToUpload));
            NotifyPropertyChanged(nameof(SeveralSpoolRowSelected));
        }

        /// <summary>
        /// Returns a success flag plus the chosen settings path. Every failure path returns false:
        /// an invalid selection, a Cancel exit, or any exception while building or showing the
        /// dialog.
        /// </summary>
        private (bool, SettingsPath_View) getSettingsFromUser(string path = null, bool saveAsClose = false, bool saveClose = false, bool saveRun = false)
        {
            if (AreAnySelectedSpoolsInvalid())
            {
                return (false, "");
            }

            try
            {
                // The three flags choose which save and run buttons the dialog shows. Save As is
                // always hidden and Cancel is always shown.
                var dlg = new RunCreateDiySpoolSheetDlg(_uiDoc, path)
                {
                    ShowCancel = true,
                    ShowSaveAndClose = saveClose,
                    ShowSaveAsClose = saveAsClose,
                    ShowSaveAs = false,
                    ShowOkay = saveRun
                };

                dlg.ShowDialog();

                // Any exit state other than Cancel counts as confirmed, and the path is read from
                // the dialog after it closes.
                if (dlg.ExitState == RunDialog.ExitBehavior.Cancel)
                {
                    return (false, "");
                }


                return (true, dlg.SettingsPath);
            }
            catch (Exception)
            {
                return (false, "");
            }
        }
        
        /// <summary>
        /// Writes the path into the assembly's PDF parameter inside a transaction. With wrapInEvent
        /// true the write is queued through the external event handler; with false it runs in the
        /// current context.
        /// </summary>
        protected void setPdfPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string pdfPath, bool wrapInEvent = true)
        {
            // A deleted or otherwise invalid assembly returns here, before the stored PDF folder
            // is touched.
            if (!assemblyDataModel.Assembly.IsValidObject)
            {
                return;
            }

            var spoolAssemblyPdfPath = PropDefs.BIMPro.m_pdf_file.GetProperty(assemblyDataModel.Assembly);
            
            // When the assembly lacks the parameter, nothing is written, but the folder below is
            // still remembered.
            if (spoolAssemblyPdfPath != null)
            {
                if (wrapInEvent)
                {
                    _externalEventHandler.Raise(Document, () =>
                    {
                        Document.WrapInTransaction(() =>
                        {
                            spoolAssemblyPdfPath.WriteValue(pdfPath, false);
                        }, "Set Pdf Path to Spool");
                    });
                }
                else
                {
                    Document.WrapInTransaction(() =>
                    {
                        spoolAssemblyPdfPath.WriteValue(pdfPath, false);
                    }, "Set Pdf Path to Spool");
                }
            }

            // Keeps only the folder of the file, so later PDF prompts can start in the last used
            // directory.
            _settings.PdfPath = Path.GetDirectoryName(pdfPath);
        }

        /// <summary>
        /// Writes directly in a transaction with no external event, so the caller must already be
        /// in a context where Revit allows model changes.
        /// </summary>
        protected void setMAJPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string majPath)
        {
            // The guard checks the whole current selection, not only the assembly passed in.
            if (AreAnySelectedSpoolsInvalid())
            {
                return;
            }
            var spoolAssemblyMAJPath = PropDefs.BIMPro.m_maj_path.GetProperty(assemblyDataModel.Assembly);

            if (spoolAssemblyMAJPath != null)
            {
                Document.WrapInTransaction(() =>
                {
                    spoolAssemblyMAJPath.WriteValue(majPath, false);
                }, "Set MAJ Path to Spool");
            }
        }

        /// <summary>
        /// Settings from the model-specific path take priority over the generic path built from an
        /// empty model name. If neither file exists, or deserialization yields null, defaults are
        /// used.
        /// </summary>
        private UploadDrawingsSettings getSettings()
        {
            UploadDrawingsSettings settings = null;
            string userConfigPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, _uiDoc.Document.PathName);
            string exampleJsonFile = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, string.Empty);

            if (!File.Exists(userConfigPath) && !File.Exists(exampleJsonFile))
            {
                settings = new UploadDrawingsSettings();
            }
            else if (File.Exists(userConfigPath))
            {
                settings = UploadDrawingsSettings.DeSerializeFromXml(userConfigPath);
            }
            else if (File.Exists(exampleJsonFile))
            {
                settings = UploadDrawingsSettings.DeSerializeFromXml(exampleJsonFile);
            }

            if (settings == null)
            {
                settings = new UploadDrawingsSettings();
            }

            // Job data always comes from this data model and overrides whatever the settings file
            // held.
            settings.Jobs = _jobs;
            settings.Job = _job;

            return settings;
        }

        /// <summary>
        /// Re-applies each active display mode to the current selection. When none is active, or
        /// nothing is selected, the view is left as it is.
        /// </summary>
        private void updateVisibilityGraphics()
        {
            if (!(IsIsolated || IsGhosted || IsScopeBoxed))
            {
                return;
            }
            
            var selectedAssembliesList = SelectedAssemblies.ToList();

            if (!selectedAssembliesList.Any())
            {
                return;
            }

            // The modes are not exclusive, so isolate, ghost and section box can each queue their
            // own external event in this order.
            if (IsIsolated)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.VisibilityIsolate(selectedAssembliesList, false));
            }

            if (IsGhosted)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.VisibilityGhost(selectedAssembliesList, null));
            }

            if (IsScopeBoxed)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.SetSectionBox(selectedAssembliesList));
            }
        }

        /// <summary>
        /// Returns true when the selected elements can be worked with in the active view, switching
        /// views if needed. It returns false if the user declines or if no 3D view shows them all.
        /// </summary>
        private bool ChangeActiveView(List<ElementId> ids)
        {
            if (AreElementsVisibleInView(Document.ActiveView, ids))
            {
                return true;
            }

            var dlg = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Switching to 3D View",
                "To select spools, we need to move you to a 3D view where these elements are visible",
                "Switching to 3D View", "Proceed?", "Apply"), false, System.Windows.TextAlignment.Center);

            dlg.ShowDialog();

            if (!dlg.DialogResult.GetValueOrDefault())
            {
                return false;
            }

            View3D selectedView = null;

            // Templates and assembly views are skipped. The first 3D view in collector order that
            // shows every id is used, so which view wins depends on that order.
            foreach (var view3d in new FilteredElementCollector(Document)
                .OfClass(typeof(View3D)).Cast<View3D>().Where(v => !v.IsTemplate && !v.IsAssemblyView).ToList())
            {
                if (AreElementsVisibleInView(view3d, ids))
                {
                    selectedView = view3d;

                    break;
                }
            }

            if (selectedView == null)
            {
                var errorDlg = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Switching to 3D View",
                    "There is no 3D view that includes all the selected elements", "Switching to 3D View",
                    "Please, create a correct 3D view and try again"), false, System.Windows.TextAlignment.Center);

                errorDlg.ShowDialog();

                return false;
            }

            // Visibility overrides are reset before the switch so isolate or ghost states are not
            // left on the view being left.
            _externalEventHandler.Raise(Document, () => ViewsController.ResetAll(false, false));

            _uiDoc.ActiveView = selectedView;

            return true;
        }

        /// <summary>
        /// Checks that every id is visible by counting the view's elements with and without them.
        /// For example, a view with 50 elements where excluding 3 ids leaves 47 gives a difference
        /// of 3, which matches; if one id is absent from the view, 48 remain and 2 ≠ 3. Any
        /// exception from the collectors counts as not visible.
        /// </summary>
        private bool AreElementsVisibleInView(View view, ICollection<ElementId> elementIds)
        {
            try
            {
                var totalCount = new FilteredElementCollector(Document, view.Id).GetElementCount();

                var filteredCount = new FilteredElementCollector(Document, view.Id).Excluding(elementIds)
                    .GetElementCount();

                return (totalCount - filteredCount) == elementIds.Count;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Renames the selected spools in the order the user clicks them. A view switch and a name
        /// dialog come first; either can abort before any change is made.
        /// </summary>
        public override void RenameSelectedAssembliesBySelectionOrder(string suggestedName)
        {
            var selectedAssemblies = SelectedSpools.Select(p => p.Assembly).ToList();

            if (!ChangeActiveView(selectedAssemblies.Select(p => p.Id).ToList()))
            {
                return;
            }

            // Type names of every assembly in the document, not only the selected ones, are passed
            // on so the naming dialog and renaming can avoid codes already in use.
            var assignedCodes = new FilteredElementCollector(Document)
                .OfClass(typeof(AssemblyInstance))
                .Cast<AssemblyInstance>()
                .Select(a => a.AssemblyTypeName)
                .ToList();

            var selectedCodes = selectedAssemblies.Select(p => p.AssemblyTypeName).ToList();

            var vm = new RunSpoolNaming_DataModel(suggestedName, assignedCodes, selectedCodes);
            var selectNameDlg = new RunSpoolNamingDlg(vm);

            selectNameDlg.ShowDialog();

            if (selectNameDlg.DialogResult != true)
            {
                return;
            }

            var newSpoolName = vm.SpoolName;

            // Isolating the selected spools limits what the user sees while picking.
            _externalEventHandler.Raise(Document, () => ViewsController.VisibilityIsolate(selectedAssemblies, false));

            var renamingDlg = new SelectionOrderOptionBar(
                "Use this if you want to rename the remaining items automatically",
                "Cancel rename functionality without renaming items", null, false);

            RibbonController.ShowOptionsBar(renamingDlg, true);

            // Holds the click order; an assembly's index here becomes its rename position.
            var pickedItems = new List<ElementId>();

            do
            {
                try
                {
                    // A picked element that is not one of the selected assemblies is ignored, so
                    // it never adds to the count.
                    var r = _uiDoc.Selection.PickObject(ObjectType.Element);
                    var elementId = r.ElementId;

                    // In a do-while, continue jumps to the loop condition. Because the count did
                    // not change, picking simply resumes.
                    if (!selectedAssemblies.Any(a => a.Id == elementId))
                    {
                        continue;
                    }

                    // A second click on an already picked spool unpicks it. Ghosting is cleared
                    // and re-applied to the remaining picks, since a single element cannot be
                    // un-ghosted here.
                    if (pickedItems.Contains(elementId))
                    {
                        pickedItems.Remove(elementId);

                        _externalEventHandler.Raise(Document, () => ViewsController.ResetGhost(false, false));

                        _externalEventHandler.Raise(Document, () => ViewsController.VisibilityGhostElement(pickedItems));
                    }
                    else
                    {
                        pickedItems.Add(elementId);

                        _externalEventHandler.Raise(Document, () => ViewsController.VisibilityGhostElement(new List<ElementId> { elementId }));
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _externalEventHandler.Raise(Document, () => ViewsController.ResetAll(false, false));
                    RibbonController.HideOptionsBar();

                    return;
                }
                catch (Exception)
                {
                    // Other exceptions end the pick, for example when the option bar interrupts
                    // it. If its flag is Finish, the unpicked spools are appended in their
                    // original selection order, which makes the counts match and ends the loop;
                    // any other flag cancels.
                    if (renamingDlg.Flag == SelectionModeState.Finish)
                    {
                        foreach (var item in selectedAssemblies)
                        {
                            if (!pickedItems.Contains(item.Id))
                            {
                                pickedItems.Add(item.Id);
                            }
                        }
                    }
                    else
                    {
                        _externalEventHandler.Raise(Document, () => ViewsController.ResetAll(false, false));
                        RibbonController.HideOptionsBar();

                        return;
                    }
                }
            } while (selectedAssemblies.Count != pickedItems.Count);

            _externalEventHandler.Raise(Document, () => ViewsController.ResetAll(false, false));

            RibbonController.HideOptionsBar();

            // Sorts by pick index. For example, picks B then A over a selection A, B, C give A
            // index 1, B index 0, and C index 2 after Finish, so the order is B, A, C.
            selectedAssemblies = selectedAssemblies
                .OrderBy(d => pickedItems.IndexOf(d.Id))
                .ToList();

            renameSelectedAssemblies(newSpoolName, selectedAssemblies, assignedCodes);

            // The displayed names are refreshed from the assemblies after the rename, and a
            // SpoolName sort is added to the view.
            foreach (var spoolDataModel in SelectedSpools)
            {
                var asmInstance = spoolDataModel.Assembly;
                spoolDataModel.SpoolName = asmInstance.Name;
            }

            SpoolsView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SpoolName",
                System.ComponentModel.ListSortDirection.Ascending));
        }

        /// <summary>
        /// Resolves sheet settings for each group of spools sharing a settings path, then invokes
        /// the action once per group. All of this, including the dialogs, runs inside one external
        /// event.
        /// </summary>
        private void updateSpoolSheets(List<AssemblyDataModel_Revit> spoolsToUpdate,
            Action<List<AssemblyDataModel_Revit>, SpoolSheetSettings> action)
        {
            if (spoolsToUpdate == null || spoolsToUpdate.Count == 0)
            {
                return;
            }

            _externalEventHandler.Raise(Document, () =>
            {
                var spoolsGroupedBySettings = spoolsToUpdate.GroupBy(x => x.SettingsPath).ToDictionary(x => x.Key, x => x.ToList());

                Func<SettingsPath_View, SpoolSheetSettings> getSettings = (path) => SpoolSheetSettings.GetFromModelOrUser(_uiDoc.Document, path.FullPath);

                Dictionary<SettingsPath_View, SpoolSheetSettings> pathToSettingsMap = spoolsGroupedBySettings.Keys.ToDictionary(x => x, x => getSettings.Invoke(x));
                
                // A path whose settings failed to load is treated as missing unless it is the
                // "always ask" entry, which is expected to have no file.
                List<SettingsPath_View> missingOrInvalidSettings = pathToSettingsMap.Where(x => x.Value == null && x.Key.Name != SettingsPath_View.AlwaysAsk).Select(x => x.Key).ToList();

                TaskDialogResult specifyMissing = TaskDialogResult.None;
                
                if (missingOrInvalidSettings.Count > 0)
                {
                    specifyMissing = TaskDialog.Show("Settings Not Found", $"The following settings could not be found or were in valid:\n\n{string.Join("\n", missingOrInvalidSettings.Select(x => x.FullPath))}\n\nWould you like to specify those settings now?\n--> Yes\t\t to launch DIY Spool Sheets settings to choose your settings\n--> No\t\t to skip those spools\n--> Cancel\t\t to go back.", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No | TaskDialogCommonButtons.Cancel);

                    // Cancel abandons the rebuild for all spools, including those whose settings
                    // loaded fine.
                    if (specifyMissing == TaskDialogResult.Cancel)
                    {
                        return;
                    }
                }

                List<AssemblyDataModel_Revit> sheetsForRequiredSetting = getSpoolsThatNeedUserSpecifiedSettings(spoolsGroupedBySettings, missingOrInvalidSettings, specifyMissing);
                    
                // A single prompt supplies one settings path for every spool that needs it,
                // whether it uses "always ask" or had missing settings and the user chose Yes.
                if (sheetsForRequiredSetting.Count > 0)
                {
                    (var confirmedOrCancelled, SettingsPath_View path) = AskUserForSettings();

                    if (confirmedOrCancelled == false)
                    {
                        return;
                    }

                    // Replaces the mapped settings for each such spool's group key. Groups left
                    // null (missing settings after No) still reach the action with null settings.
                    sheetsForRequiredSetting.ForEach(x=>  pathToSettingsMap[x.SettingsPath] = getSettings(path));
                }
               
                if (action != null)
                {
                    // The tracker spans every group's action, so all rebuilt spools are reported
                    // under one "Re-Build Sheets" result.
                    using (new ResultTracker("Re-Build Sheets", spoolsToUpdate))
                    {
                        foreach (KeyValuePair<SettingsPath_View, List<AssemblyDataModel_Revit>> spoolsWithSettings in spoolsGroupedBySettings)
                        {
                            action.Invoke(spoolsWithSettings.Value, pathToSettingsMap[spoolsWithSettings.Key]);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Collects the spools that must get settings from the user. Spools set to "always ask" are
        /// always included; spools whose settings were missing or invalid are added only when the
        /// user answered Yes. Each missing path must exist as a key in the grouping, or the
        /// dictionary lookup throws.
        /// </summary>
        static List<AssemblyDataModel_Revit> getSpoolsThatNeedUserSpecifiedSettings(Dictionary<SettingsPath_View, List<AssemblyDataModel_Revit>> spoolsGroupedBySettings, List<SettingsPath_View> missingOrInvalidSettings, TaskDialogResult specifyMissing)
        {
            List<AssemblyDataModel_Revit> sheetsForRequiredSetting = new List<AssemblyDataModel_Revit>();

            if (spoolsGroupedBySettings.TryGetValue(SettingsPath_View.AlwaysAsk, out var spoolsWithAskSetting))
            {
                sheetsForRequiredSetting.AddRange(spoolsWithAskSetting);
            }

            if (specifyMissing == TaskDialogResult.Yes)
            {
                sheetsForRequiredSetting.AddRange(missingOrInvalidSettings.SelectMany(x => spoolsGroupedBySettings[x]));
            }

            return sheetsForRequiredSetting;
        }
    }
}
