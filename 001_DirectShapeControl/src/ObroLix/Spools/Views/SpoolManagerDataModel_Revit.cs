namespace ObroLix.Spools.Views
{
    #region Namespaces
    using BradeLia.Revit.Extensions;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.UI;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using ObroLix.HELPERS;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using BradeLia.Revit.Controllers;
    using BradeLia.Extensions.Net.System_;
    using BradeLia.Revit.PropertyData;
    using BradeLia.Revit.PropertyData.PropertyDefinitions;
    using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
    using BradeLia.Revit.Graphics;
    using BradeLia.Revit.Utilities;
    using BradeLia.UI.Extensions;
    using BradeLia.XMLSettings;
    using System.Windows.Input;
    using BradeLia.Net.Extensions.System_Classes;
    using PriraFen.Controllers_2_5;
    using BradeLia.Logging.Analytics;
    using System.Reflection;
    using static BradeLia.Logging.Analytics.Results;
    using System.Windows.Controls;
    using CydeVio.UserControls.ViewModels;
    using BradeLia.Data;
    using ObroLix.Spools.UI;
    using ObroLix.ProjectManagement;
    using ViewFrames_Revit.Sheets;
    using System.Management.Instrumentation;
    using TaskDialog = Autodesk.Revit.UI.TaskDialog;
    using TaskDialogResult = Autodesk.Revit.UI.TaskDialogResult;
    #endregion

    /// <summary>
    /// Contains application logic for the <see cref="SpoolManagerWindow"/> Revit data model.
    /// </summary>
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        #region Helpers
        public bool AreAnySelectedSpoolsInvalid()
        {
            // Assemblies deleted from the model while the window is open are no longer valid
            // objects, so the user is told before any action uses them.
            if (SelectedAssemblies.Any(q => !q.IsValidObject))
            {
                TaskDialog.Show("Error", "One or more of the selected spools is not valid");
                return true;
            }
            return false;
        }

        protected ICollection<ElementId> GetSelectedElementIds()
        {
            return _uiDoc.Selection.GetElementIds();
        }

        /// <summary>
        /// Clears the current selection
        /// </summary>
        protected void DeselectAll()
        {
            this.ApplySelection(new List<ElementId>());
        }

        /// <summary>
        /// Applies selection to _uiDoc's selection using a list of element ids
        /// </summary>
        /// <param name="elementIds"></param>
        protected void ApplySelection(ICollection<ElementId> elementIds)
        {
            _uiDoc.Selection.SetElementIds(elementIds);
        }

        protected void setPdfPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string pdfPath, bool wrapInEvent = true)
        {
            // A deleted or invalid assembly is skipped silently, so the saved folder is left
            // unchanged too.
            if (!assemblyDataModel.Assembly.IsValidObject) return;
            ElementProperty fromPropertyData = PropDefs.BIMPro.m_pdf_file.GetProperty(assemblyDataModel.Assembly);
            if (fromPropertyData != null)
            {
                if (wrapInEvent)
                {
                    // By default the write goes through the external event so it can run from the
                    // WPF window. Pass false when the caller is already in a valid API context.
                    _externalEventHandler.Raise(Document, () => Document.WrapInTransaction(() => fromPropertyData.WriteValue(pdfPath, markAsModified: false), "Set Pdf Path to Spool"));
                }
                else
                {
                    Document.WrapInTransaction(() => fromPropertyData.WriteValue(pdfPath, markAsModified: false), "Set Pdf Path to Spool");
                }
            }
            // The folder is remembered even when the spool lacks the pdf parameter and nothing was
            // written.
            _settings.PdfPath = System.IO.Path.GetDirectoryName(pdfPath);
        }

        protected void setMAJPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string majPath)
        {
            // This checks the whole selection, not only assemblyDataModel, so one invalid selected
            // spool blocks this write.
            if (AreAnySelectedSpoolsInvalid()) return;
            ElementProperty fromPropertyData = PropDefs.BIMPro.m_maj_path.GetProperty(assemblyDataModel.Assembly);
            if (fromPropertyData != null)
            {
                Document.WrapInTransaction(() => fromPropertyData.WriteValue(majPath, markAsModified: false), "Set MAJ Path to Spool");
            }
        }

        private string getFolderPath()
        {
            CommonOpenFileDialog commonOpenFileDialog = new CommonOpenFileDialog
            {
                Title = "Select MAJs Folder",
                IsFolderPicker = true
            };
            if (commonOpenFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return null;
            }
            return commonOpenFileDialog.FileName;
        }

        private ICollection<Drawing> fetchData(IEnumerable<AssemblyDataModel_Revit> assemblyDataModels)
        {
            // Spools with no link number, or with 0, have not been uploaded, so they are left out
            // of the server query.
            IEnumerable<int?> ids = assemblyDataModels.Select(m => m.BrimetoLinkNumber).Where(m => m != null && m != 0);
            // If none are left, the user is warned and an empty list comes back instead of a
            // server call.
            if (ids.Count() == 0)
            {
                System.Windows.Forms.MessageBox.Show("Some spools must be uploaded before using FAB Data fetching.");
                return new List<Drawing>();
            }
            return Drawing.GetMany(ids);
        }

        private void setSpoolProperty(AssemblyDataModel_Revit spool, SharedParameterDefinition paramDefinition, string propertyName, string value)
        {
            AssemblyInstance asm = spool.Assembly;
            System.Reflection.PropertyInfo pi = spool.GetType().GetProperty(propertyName);
            // The reflected property is set on the spool before the parameter. A null value or an
            // unknown property name skips both.
            if (pi != null && value != null)
            {
                pi.SetValue(spool, value);
                Document.WrapInTransaction(() => paramDefinition.GetProperty(asm).WriteValue(value, markAsModified: false), "Update " + propertyName);
            }
        }

        private void setSpoolProperty(AssemblyDataModel_Revit spool, SharedParameterDefinition paramDefinition, string propertyName, int? value)
        {
            AssemblyInstance asm = spool.Assembly;
            System.Reflection.PropertyInfo pi = spool.GetType().GetProperty(propertyName);
            if (pi != null && value.HasValue)
            {
                pi.SetValue(spool, value);
                Document.WrapInTransaction(() => paramDefinition.GetProperty(asm).WriteValue(value, markAsModified: false), "Update " + propertyName);
            }
        }

        private void assignParams(AssemblyDataModel spool, AssemblyInstance assembly)
        {
            string pdfPath = assembly.get_Parameter(PropDefs.BIMPro.m_pdf_file.Guid)?.AsString();
            if (!string.IsNullOrEmpty(pdfPath))
            {
                spool.HasPdf = true;
                spool.PdfPath = pdfPath;
            }
            string uploaded = assembly.get_Parameter(PropDefs.BIMPro.m_uploaded_time.Guid)?.AsString();
            if (!string.IsNullOrEmpty(uploaded))
            {
                spool.UploadedDateTime = uploaded;
            }
            string majPath = assembly.get_Parameter(PropDefs.BIMPro.m_maj_path.Guid)?.AsString();
            if (!string.IsNullOrEmpty(majPath))
            {
                spool.MAJPath = majPath;
            }
            // The FAB server values are read every time. Each is set to null when the property is
            // missing or holds another type.
            assignParamsAsProperties(spool, assembly);
        }

        private void assignParamsAsProperties(AssemblyDataModel spool, AssemblyInstance assembly)
        {
            spool.ServerStatus = PropDefs.BIMPro.m_FAB_status.GetProperty(assembly)?.Value as string;
            spool.WorkFlow = PropDefs.BIMPro.m_FAB_workflow.GetProperty(assembly)?.Value as string;
            spool.FpBudget = PropDefs.BIMPro.m_FAB_budget.GetProperty(assembly)?.Value as string;
            spool.HoursLeft = PropDefs.BIMPro.m_FAB_hours_left.GetProperty(assembly)?.Value as string;
            spool.EstimatedTimeLeft = PropDefs.BIMPro.m_FAB_estimated_time_left.GetProperty(assembly)?.Value as string;
            // The work items count is read as a nullable int, unlike the other FAB values, which
            // are strings.
            spool.WorkItemsCount = PropDefs.BIMPro.m_FAB_work_items_count.GetProperty(assembly)?.Value as int?;
            spool.PercentComplete = PropDefs.BIMPro.m_FAB_percent_complete.GetProperty(assembly)?.Value as string;
            spool.FabCompletedOn = PropDefs.BIMPro.m_FAB_completed_on.GetProperty(assembly)?.Value as string;
            spool.DueDate = PropDefs.BIMPro.m_FAB_due_date.GetProperty(assembly)?.Value as string;
        }

        private void initializeJobs(int jobId)
        {
            _jobs = Job.GetMany();
            // _job is null when jobId is not among the jobs returned, and initializePackages then
            // does nothing.
            _job = _jobs.FirstOrDefault(a => a.Id == jobId);
        }

        private void initializePackages(int packageId)
        {
            if (_job == null) return;
            // Active packages are loaded first and archived ones are appended, so FirstOrDefault
            // below prefers an active match.
            _packages = Package.GetMany(_job.Id.Value);
            List<Package> archivedPackages = Package.GetManyArchived(_job.Id.Value);
            if (!archivedPackages.IsNullOrEmpty())
            {
                _packages.AddRange(archivedPackages);
            }
            if (_job != null && _job?.Id != null)
            {
                // CurrentPackages is bound to the UI, so it is filled on the dispatcher thread
                // before the view is refreshed.
                Dispatcher.Invoke(() =>
                {
                    foreach (Package package in _packages)
                    {
                        this.CurrentPackages.Add(new CheckBoxPackageViewModel(package));
                    }
                    NotifyPropertyChanged("CurrentPackagesView", (Action)delegate
                    {
                        this.CurrentPackagesView.Refresh();
                    });
                });
            }
            _package = _packages.FirstOrDefault(a => a.Id == packageId);
        }

        private AssemblyDataModel_Revit buildAssemblyDataModel(Autodesk.Revit.DB.Element element, bool selectOnCreation = true, IEnumerable<ElementId> selectedElementIds = null)
        {
            AssemblyInstance assembly = element as AssemblyInstance;
            if (assembly == null || !assembly.IsValidObject) return null;
            // With no sheets loaded, no assembly is treated as having a spool sheet.
            bool isSpoolSheet = _sheets != null ? (SpoolHelpers_Revit.GetSpoolViewSheet(assembly, _sheets.Values) != null) : false;

            string packageName = assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.AsString();
            string packageID = assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsString();
            // The id is compared as a string because the parameter is read with AsString.
            Package package = _packages?.FirstOrDefault(p => p.PackageName == packageName && p.Id.ToString() == packageID);
            // A spool counts as from this job only when it has a package assigned and that package
            // matches one in _packages by name and id and is not archived. If no package matches,
            // the result is false.
            bool isPackageFromThisJob = packageName != "<No Package Assigned>" && package?.Archived == 0;
            AssemblyDataModel_Revit dataModel = new AssemblyDataModel_Revit(
                assembly,
                _externalEventHandler,
                packageName, packageID,
                isSpoolSheet,
                isUpToDate: true,
                isPackageFromThisJob
                );
            assignParams(dataModel, assembly);
            // The selection state is only set when a non-empty id list is passed, so otherwise the
            // model keeps the default from its constructor.
            if (selectOnCreation && selectedElementIds != null && selectedElementIds.Any())
            {
                // An assembly counts as selected if the assembly itself or any of its members is
                // in the current selection.
                dataModel.Selected = selectedElementIds.Contains(dataModel.AssemblyId)
                        || dataModel.MemberIds.Any(id => selectedElementIds.Contains(id));
            }
            // Each model change raises the window's aggregate selection and sheet properties
            // again, so buttons and labels stay current.
            dataModel.PropertyChanged += dataModel_PropertyChanged;
            return dataModel;
        }

        private void dataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("AnySpoolSelected", null);
            NotifyPropertyChanged("AnySpoolRowSelected", null);
            NotifyPropertyChanged("SelectedSpoolsCount", null);
            NotifyPropertyChanged("BuildSheetsLabel", null);
            NotifyPropertyChanged("AnySpoolSelectedHasSheet", null);
            NotifyPropertyChanged("AnySpoolSelectedReadyToUpload", null);
            NotifyPropertyChanged("SeveralSpoolRowSelected", null);
        }

        private (bool successfullyGotPath, SettingsPath_View path) getSettingsFromUser(string path = null, bool saveAsClose = false, bool saveClose = false, bool saveRun = false)
        {
            if (AreAnySelectedSpoolsInvalid()) return (false, "");
            try
            {
                RunCreateDiySpoolSheetDlg dlg = new RunCreateDiySpoolSheetDlg(_uiDoc, path)
                {
                    ShowCancel = true,
                    ShowSaveAndClose = saveClose,
                    ShowSaveAsClose = saveAsClose,
                    ShowSaveAs = false,
                    ShowOkay = saveRun
                };
                dlg.ShowDialog();
                // Only an explicit Cancel counts as failure. Any other exit state returns the
                // dialog's settings path.
                if (dlg.ExitState == RunDiySpoolUpdaterExitStateEnum.Cancel)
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

        private UploadDrawingsSettings getSettings()
        {
            UploadDrawingsSettings settings = null;
            string modelPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, _uiDoc.Document.PathName);
            string userPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, string.Empty);
            // Settings saved with the model come before user settings. If neither file exists, or
            // reading returns null, defaults are used.
            if (!File.Exists(modelPath) && !File.Exists(userPath))
            {
                settings = new UploadDrawingsSettings();
            }
            else if (File.Exists(modelPath))
            {
                settings = UploadDrawingsSettings.DeSerializeFromXml(modelPath);
            }
            else if (File.Exists(userPath))
            {
                settings = UploadDrawingsSettings.DeSerializeFromXml(userPath);
            }
            if (settings == null)
            {
                settings = new UploadDrawingsSettings();
            }
            // Jobs always come from the current session and replace whatever was deserialized.
            settings.Jobs = _jobs;
            settings.Job = _job;
            return settings;
        }

        private void updateVisibilityGraphics()
        {
            // Nothing is reapplied unless some view mode is on and at least one spool is selected.
            if (!(IsIsolated || IsGhosted || IsScopeBoxed))
            {
                return;
            }
            List<AssemblyInstance> selectedAssembliesList = SelectedAssemblies.ToList();
            if (selectedAssembliesList.Count == 0)
            {
                return;
            }
            // The modes are independent, so several can be applied one after another as separate
            // events.
            if (IsIsolated)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.VisibilityIsolate(selectedAssembliesList, false));
            }
            if (IsGhosted)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.VisibilityGhost<AssemblyInstance>(selectedAssembliesList));
            }
            if (IsScopeBoxed)
            {
                _externalEventHandler.Raise(Document, () => ViewsController.SetSectionBox(selectedAssembliesList));
            }
        }

        private bool AreElementsVisibleInView(View view, ICollection<ElementId> elementIds)
        {
            try
            {
                // Element count in the view, minus the count with the given ids excluded, gives
                // how many of those ids the view shows. Example: 120 in the view and 115 without
                // the ids means 5 are shown, which is true only if elementIds holds 5 ids.
                int count = new FilteredElementCollector(Document, view.Id).GetElementCount();
                int elementsHiddenInView = new FilteredElementCollector(Document, view.Id)
                                                .Excluding(elementIds).GetElementCount();
                return (count - elementsHiddenInView) == elementIds.Count;
            }
            catch
            {
                return false;
            }
        }

        private void updateSpoolSheets(List<AssemblyDataModel_Revit> spoolsToUpdate, Action<List<AssemblyDataModel_Revit>, SpoolSheetSettings> action)
        {
            if (spoolsToUpdate == null || spoolsToUpdate.Count == 0) return;
            // Grouping, settings lookup and the action all run inside the external event, so the
            // model is read and changed from a valid API context.
            _externalEventHandler.Raise(Document, () =>
            {
                Dictionary<SettingsPath_View, List<AssemblyDataModel_Revit>> grouped = spoolsToUpdate.GroupBy(x => x.SettingsPath)
                                                                                .ToDictionary(x => x.Key, x => x.ToList());
                Func<SettingsPath_View, SpoolSheetSettings> getSettings = (path) => SpoolSheetSettings.GetFromModelOrUser(_uiDoc.Document, path.FullPath);
                Dictionary<SettingsPath_View, SpoolSheetSettings> pathToSettingsMap = grouped.Keys.ToDictionary(x => x, x => getSettings(x));
                // Paths that resolve to no settings go into the prompt, except the AlwaysAsk
                // entry, which has no settings of its own and is meant to be chosen by the user
                // further down.
                List<SettingsPath_View> pathsWithMissingData = pathToSettingsMap.Where(x => x.Value == null && x.Key.Name != SettingsPath_View.AlwaysAsk).Select(x => x.Key).ToList();
                TaskDialogResult tdResult = TaskDialogResult.None;
                if (pathsWithMissingData.Count > 0)
                {
                    tdResult = TaskDialog.Show("Settings Not Found", "The following settings could not be found or were in valid:\n\n" + string.Join("\n", pathsWithMissingData.Select(x => x.FullPath)) + "\n\nWould you like to specify those settings now?\n--> Yes\t\t to launch DIY Spool Sheets settings to choose your settings\n--> No\t\t to skip those spools\n--> Cancel\t\t to go back.", TaskDialogCommonButtons.Cancel | TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                    // Cancel quits before anything is rebuilt. Yes or No passes on to
                    // getSpoolsThatNeedUserSpecifiedSettings, which picks the spools to handle
                    // from that answer.
                    if (tdResult == TaskDialogResult.Cancel) return;
                }
                List<AssemblyDataModel_Revit> spoolsWithMissingData = getSpoolsThatNeedUserSpecifiedSettings(
                    grouped,
                    pathsWithMissingData,
                    tdResult);

                if (spoolsWithMissingData.Count > 0)
                {
                    (bool successfullyGotPath, SettingsPath_View settingsPath) = AskUserForSettings();
                    // If the settings dialog is dismissed, the whole rebuild stops, including
                    // spools whose settings were found.
                    if (!successfullyGotPath) return;
                    // Every group that needs a choice is pointed at the one settings file the user
                    // picked. The keys already exist in pathToSettingsMap, so the indexer
                    // overwrites them and never adds one.
                    spoolsWithMissingData.ForEach(x => pathToSettingsMap[x.SettingsPath] = getSettings(settingsPath));
                }

                if (action != null)
                {
                    using (ResultTracker resultTracker = new ResultTracker("Re-Build Sheets", spoolsToUpdate))
                    {
                        foreach (KeyValuePair<SettingsPath_View, List<AssemblyDataModel_Revit>> keyValuePair in grouped)
                        {
                            // The action runs once per settings group, so spools sharing a
                            // SettingsPath are built together. If a key's value is still null, the
                            // action receives null settings.
                            action(keyValuePair.Value, pathToSettingsMap[keyValuePair.Key]);
                        }
                    }
                }
            });
        }
		#endregion Helpers

	}
}
