/*
 * Links a Revit project document to the spool manager list: it builds one row model per assembly
 * instance, reads and writes spool data kept in shared parameters, and carries out the list's
 * commands against the model. A load starts in InitializeData, which reads the stored job and
 * package ids, runs BuildJobs on a worker thread and then refreshes the list on the dispatcher
 * thread. Model edits either run directly in a transaction or are queued through
 * _externalEventHandler.Raise so they run inside a Revit API context. The cached job, the
 * packages, the upload settings and the UI document are shared by these members. While auto
 * refresh is on, DocumentChanged events for this document feed deletions, modifications and
 * additions back into the list.
 */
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
    using BradeLia.Revit.PropertyData;
    using BradeLia.Revit.PropertyData.PropertyDefinitions;
    using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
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
    using ObroLix.DrawingAndProductivity.UI;
    using Autodesk.Revit.UI.Selection;
    using global::BRADELIA.WPF.Dialogs;
    using CydeVio.Dialogs.ViewModels.Message;
    using ObroLix.ProjectManagement;
    using ObroLix.ProjectManagement.Views;
    using ViewFrames_Revit.Sheets;
    using TaskDialog = Autodesk.Revit.UI.TaskDialog;
    using TaskDialogResult = Autodesk.Revit.UI.TaskDialogResult;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using EvteRex.DataModels.DrawingAndProductivity;
    using Spooling;
    using Revit_Core.Controllers;
    using ObroLix.HELPERS.Application;
    using ObroLix.HELPERS.Creation;
    using BradeLia.Net.Extensions.Primitives;
    #endregion

    /// <summary>
    /// Contains application logic for the <see cref="SpoolManagerWindow"/> Revit data model.
    /// </summary>
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        #region Helpers
        /// <summary>
        /// Returns true, after showing an error dialog, when any selected row's assembly is no
        /// longer a valid Revit object, for example because it was deleted. Callers stop their
        /// action on true. With no rows selected, Any finds nothing and the result is false.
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
        /// Gives the element ids selected in the Revit UI, which may be members or other elements
        /// rather than the spool rows.
        /// </summary>
        protected ICollection<ElementId> GetSelectedElementIds()
        {
            return _uiDoc.Selection.GetElementIds();
        }

        /// <summary>
        /// Clears the current selection
        /// </summary>
        protected void DeselectAll()
        {
            // Passing an empty collection to SetElementIds leaves Revit with nothing selected.
            this.ApplySelection(new List<ElementId>());
        }

        /// <summary>
        /// Applies selection to _uiDoc's selection using a list of element ids
        /// </summary>
        /// <param name="elementIds"></param>
        protected void ApplySelection(ICollection<ElementId> elementIds)
        {
            // The whole Revit selection is replaced, not added to.
            _uiDoc.Selection.SetElementIds(elementIds);
        }

        /// <summary>
        /// With wrapInEvent true, the write is queued on the external event handler, so it can be
        /// called from the WPF side. With false, it opens the transaction at once, which needs the
        /// caller to already be in a Revit API context. Example: pdfPath "C:\Out\S-01.pdf" stores
        /// the full path on the spool and "C:\Out" as the settings' PdfPath.
        /// </summary>
        protected void setPdfPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string pdfPath, bool wrapInEvent = true)
        {
            // An invalid assembly returns before the property is read, so the remembered PDF
            // folder is left as it was.
            if (!assemblyDataModel.Assembly.IsValidObject) return;
            ElementProperty fromPropertyData = PropDefs.BIMPro.m_pdf_file.GetProperty(assemblyDataModel.Assembly);
            if (fromPropertyData != null)
            {
                if (wrapInEvent)
                {
                    _externalEventHandler.Raise(Document, () => Document.WrapInTransaction(() => fromPropertyData.WriteValue(pdfPath), "Set Pdf Path to Spool"));
                }
                else
                {
                    Document.WrapInTransaction(() => fromPropertyData.WriteValue(pdfPath), "Set Pdf Path to Spool");
                }
            }
            // The folder is remembered even when the spool lacks the pdf property, so the next PDF
            // prompt can start there.
            _settings.PdfPath = System.IO.Path.GetDirectoryName(pdfPath);
        }

        /// <summary>
        /// Writes in a transaction at once, so the caller must already be in a Revit API context,
        /// as SaveMAJFile is. The guard checks the selected rows, not only the spool passed in.
        /// </summary>
        protected void setMAJPathToSpool(AssemblyDataModel_Revit assemblyDataModel, string majPath)
        {
            if (AreAnySelectedSpoolsInvalid()) return;
            ElementProperty fromPropertyData = PropDefs.BIMPro.m_maj_path.GetProperty(assemblyDataModel.Assembly);
            if (fromPropertyData != null)
            {
                Document.WrapInTransaction(() => fromPropertyData.WriteValue(majPath), "Set MAJ Path to Spool");
            }
        }

        /// <summary>
        /// Folder picker; returns null when the user closes or cancels it, and the chosen folder
        /// path otherwise.
        /// </summary>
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

        /// <summary>
        /// Only spools with a BrimetoLinkNumber that is neither null nor 0 count as uploaded. Their
        /// drawings are requested in one GetMany call. The query is deferred, so Count and GetMany
        /// each enumerate it. With no uploaded spool, the user is told and an empty list is
        /// returned, so FetchData's loop runs zero times.
        /// </summary>
        private ICollection<Drawing> fetchData(IEnumerable<AssemblyDataModel_Revit> assemblyDataModels)
        {
            IEnumerable<int?> ids = assemblyDataModels.Select(m => m.BrimetoLinkNumber).Where(m => m != null && m != 0);
            if (ids.Count() == 0)
            {
                System.Windows.Forms.MessageBox.Show("Some spools must be uploaded before using FAB Data fetching.");
                return new List<Drawing>();
            }
            return Drawing.GetMany(ids);
        }

        /// <summary>
        /// Sets the row property named propertyName through reflection, then writes the same value
        /// to the assembly parameter in its own transaction. Nothing happens when the row type has
        /// no such property or the value is null, so a missing server value keeps the old value in
        /// both places.
        /// </summary>
        private void setSpoolProperty(AssemblyDataModel_Revit spool, SharedParameterDefinition paramDefinition, string propertyName, string value)
        {
            AssemblyInstance asm = spool.Assembly;
            System.Reflection.PropertyInfo pi = spool.GetType().GetProperty(propertyName);
            if (pi != null && value != null)
            {
                pi.SetValue(spool, value);
                Document.WrapInTransaction(() => paramDefinition.GetProperty(asm).WriteValue(value), "Update " + propertyName);
            }
        }

        /// <summary>
        /// Integer variant: a null value skips both the row and the parameter write, in the same
        /// way as the string overload.
        /// </summary>
        private void setSpoolProperty(AssemblyDataModel_Revit spool, SharedParameterDefinition paramDefinition, string propertyName, int? value)
        {
            AssemblyInstance asm = spool.Assembly;
            System.Reflection.PropertyInfo pi = spool.GetType().GetProperty(propertyName);
            if (pi != null && value.HasValue)
            {
                pi.SetValue(spool, value);
                Document.WrapInTransaction(() => paramDefinition.GetProperty(asm).WriteValue(value), "Update " + propertyName);
            }
        }

        /// <summary>
        /// Missing or empty parameters leave the row's defaults untouched. HasPdf is set only when
        /// a non-empty path is found. Example: a pdf parameter holding "" leaves HasPdf and PdfPath
        /// as they were.
        /// </summary>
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
            // The FAB fields are read after the three path and time fields, through the property
            // definitions instead of raw GUID lookups.
            assignParamsAsProperties(spool, assembly);
        }

        /// <summary>
        /// Unlike assignParams, each field is overwritten here. A missing property, or a value of a
        /// different type, turns into null through the as-casts. The work items count is the only
        /// field read as int?.
        /// </summary>
        private void assignParamsAsProperties(AssemblyDataModel spool, AssemblyInstance assembly)
        {
            spool.ServerStatus = PropDefs.BIMPro.m_FAB_status.GetProperty(assembly)?.Value as string;
            spool.WorkFlow = PropDefs.BIMPro.m_FAB_workflow.GetProperty(assembly)?.Value as string;
            spool.FpBudget = PropDefs.BIMPro.m_FAB_budget.GetProperty(assembly)?.Value as string;
            spool.HoursLeft = PropDefs.BIMPro.m_FAB_hours_left.GetProperty(assembly)?.Value as string;
            spool.EstimatedTimeLeft = PropDefs.BIMPro.m_FAB_estimated_time_left.GetProperty(assembly)?.Value as string;
            spool.WorkItemsCount = PropDefs.BIMPro.m_FAB_work_items_count.GetProperty(assembly)?.Value as int?;
            spool.PercentComplete = PropDefs.BIMPro.m_FAB_percent_complete.GetProperty(assembly)?.Value as string;
            spool.FabCompletedOn = PropDefs.BIMPro.m_FAB_completed_on.GetProperty(assembly)?.Value as string;
            spool.DueDate = PropDefs.BIMPro.m_FAB_due_date.GetProperty(assembly)?.Value as string;
        }

        /// <summary>
        /// With no stored job id (0) or no matching job, _job stays null, and initializePackages
        /// then returns without loading packages.
        /// </summary>
        private void initializeJobs(int jobId)
        {
            _jobs = Job.GetMany();
            _job = _jobs.FirstOrDefault(a => a.Id == jobId);
        }

        /// <summary>
        /// Merges the job's active packages with its archived ones into _packages, then adds a
        /// checkbox row for each package to CurrentPackages on the UI thread. Dispatcher.Invoke
        /// blocks until that is done, so the rows exist before _package is chosen. CurrentPackages
        /// is appended to here, not cleared.
        /// </summary>
        private void initializePackages(int packageId)
        {
            if (_job == null) return;
            _packages = Package.GetMany(_job.Id.Value);
            List<Package> archivedPackages = Package.GetManyArchived(_job.Id.Value);
            if (!archivedPackages.IsNullOrEmpty())
            {
                _packages.AddRange(archivedPackages);
            }
            // Beyond the null check above, this also requires the job to carry an Id before any
            // rows are added.
            if (_job != null && _job?.Id != null)
            {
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
            // A packageId of 0, or one not found among active and archived packages, leaves
            // _package null.
            _package = _packages.FirstOrDefault(a => a.Id == packageId);
        }

        /// <summary>
        /// Returns null for elements that are not valid assembly instances, so callers must skip
        /// nulls. The sheet flag is false whenever _sheets has not been loaded.
        /// </summary>
        private AssemblyDataModel_Revit buildAssemblyDataModel(Autodesk.Revit.DB.Element element, bool selectOnCreation = true, IEnumerable<ElementId> selectedElementIds = null)
        {
            AssemblyInstance assembly = element as AssemblyInstance;
            if (assembly == null || !assembly.IsValidObject) return null;
            bool isSpoolSheet = _sheets != null ? (SpoolHelpers_Revit.GetSpoolViewSheet(assembly, _sheets.Values) != null) : false;

            string packageName = assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.AsString();
            string packageID = assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsString();
            // A package matches only when both its name and its id text equal the parameters.
            // Example: name "P1" with id "12" matches a package named "P1" whose Id prints as
            // "12".
            Package package = _packages?.FirstOrDefault(p => p.PackageName == packageName && p.Id.ToString() == packageID);
            // A null package makes package?.Archived == 0 false, so spools pointing at a package
            // not loaded for this job are marked as from another job, as are archived packages and
            // the unassigned placeholder.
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
            // A row is marked selected when the assembly itself or any of its members is in the
            // Revit selection. A null or empty selection leaves Selected at its default.
            if (selectOnCreation && selectedElementIds != null && selectedElementIds.Any())
            {
                dataModel.Selected = selectedElementIds.Contains(dataModel.AssemblyId)
                        || dataModel.MemberIds.Any(id => selectedElementIds.Contains(id));
            }
            // The handler ties each row back to this model, so any row change refreshes the
            // aggregate bindings below.
            dataModel.PropertyChanged += dataModel_PropertyChanged;
            return dataModel;
        }

        /// <summary>
        /// Runs on any property change of any row, without checking which property changed, so
        /// counts, labels and button states stay current after each edit.
        /// </summary>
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

        /// <summary>
        /// Opens the DIY spool sheet settings dialog with only the buttons the caller asks for,
        /// plus Cancel. It returns false without a path when a selected spool is invalid, when the
        /// dialog ends with ExitState.None, or when building or showing the dialog throws.
        /// </summary>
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
                if (dlg.ExitState == ObroLix.BRADELIA.WPF.Controls.BIMProWindow.ExitState.None)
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
        /// Prefers the model's settings file, then the user's, then defaults. A file that
        /// deserializes to null also falls back to defaults. The job list and current job are
        /// attached on each call, so they reflect the last initializeJobs.
        /// </summary>
        private UploadDrawingsSettings getSettings()
        {
            UploadDrawingsSettings settings = null;
            string modelPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, _uiDoc.Document.PathName);
            string userPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, string.Empty);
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
            settings.Jobs = _jobs;
            settings.Job = _job;
            return settings;
        }

        /// <summary>
        /// The upload options of the upload settings; each change is saved with the model's
        /// settings, which the upload reads first.
        /// </summary>
        public bool UploadFamilyInstanceSubComponents
        {
            get => uploadSettings.UploadFamilyInstanceSubComponents;
            set { uploadSettings.UploadFamilyInstanceSubComponents = value; saveUploadSettings(); }
        }

        public bool UploadFabricationAncillaries
        {
            get => uploadSettings.UploadFabricationAncillaries;
            set { uploadSettings.UploadFabricationAncillaries = value; saveUploadSettings(); }
        }

        public bool UploadHangerCuts
        {
            get => uploadSettings.UploadHangerCuts;
            set { uploadSettings.UploadHangerCuts = value; saveUploadSettings(); }
        }

        /// <summary>
        /// Reads through this getter, as the setters above do, so _settings is loaded before
        /// saveUploadSettings uses it.
        /// </summary>
        private UploadDrawingsSettings uploadSettings => _settings ??= getSettings();

        /// <summary>
        /// Saves to the model-level path for this document, which getSettings checks first. An
        /// option changed while the user file was in use is therefore read back from the model file
        /// next time.
        /// </summary>
        private void saveUploadSettings() =>
            _settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, _uiDoc.Document.PathName));

        /// <summary>
        /// Reapplies whichever isolate, ghost or section-box modes are on to the current selection.
        /// Each mode is a separate queued event, run in that order. With no mode on, or no spool
        /// selected, the view is left as it was, so clearing the selection keeps the last graphics.
        /// </summary>
        private void updateVisibilityGraphics()
        {
            if (!(IsIsolated || IsGhosted || IsScopeBoxed))
            {
                return;
            }
            List<AssemblyInstance> selectedAssembliesList = SelectedAssemblies.ToList();
            if (selectedAssembliesList.Count == 0)
            {
                return;
            }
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

        /// <summary>
        /// Base-class hook for selection changes; it just reapplies the active view modes.
        /// </summary>
        protected override void updateVisibilityGraphicsOnSelection() => updateVisibilityGraphics();

        /// <summary>
        /// Counts everything the view's collector returns, then what remains after excluding the
        /// ids. The difference is how many of the ids the view returns. Example: 120 elements, 117
        /// after excluding 3 ids, gives 3 == 3 and true. If one id is not in the view, 118 remain
        /// and 2 ≠ 3. Any exception from the collectors gives false.
        /// </summary>
        private bool AreElementsVisibleInView(View view, ICollection<ElementId> elementIds)
        {
            try
            {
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

        /// <summary>
        /// Everything runs in one queued external event, so the dialogs appear from inside the
        /// Revit event. Spools are grouped by their settings path, and each path's settings are
        /// loaded once. Cancel on the missing-settings prompt drops the whole update. An empty or
        /// null list returns before anything is queued.
        /// </summary>
        private void updateSpoolSheets(List<AssemblyDataModel_Revit> spoolsToUpdate, Action<List<AssemblyDataModel_Revit>, SpoolSheetSettings> action)
        {
            if (spoolsToUpdate == null || spoolsToUpdate.Count == 0) return;
            _externalEventHandler.Raise(Document, () =>
            {
                Dictionary<SettingsPath_View, List<AssemblyDataModel_Revit>> grouped = spoolsToUpdate.GroupBy(x => x.SettingsPath)
                                                                                .ToDictionary(x => x.Key, x => x.ToList());
                Func<SettingsPath_View, SpoolSheetSettings> getSettings = (path) => SpoolSheetSettings.GetFromModelOrUser(_uiDoc.Document, path.FullPath);
                Dictionary<SettingsPath_View, SpoolSheetSettings> pathToSettingsMap = grouped.Keys.ToDictionary(x => x, x => getSettings(x));
                // Paths named AlwaysAsk are never listed as missing, even when their settings are
                // null.
                List<SettingsPath_View> pathsWithMissingData = pathToSettingsMap.Where(x => x.Value == null && x.Key.Name != SettingsPath_View.AlwaysAsk).Select(x => x.Key).ToList();
                TaskDialogResult tdResult = TaskDialogResult.None;
                if (pathsWithMissingData.Count > 0)
                {
                    tdResult = TaskDialog.Show("Settings Not Found", "The following settings could not be found or were in valid:\n\n" + string.Join("\n", pathsWithMissingData.Select(x => x.FullPath)) + "\n\nWould you like to specify those settings now?\n--> Yes\t\t to launch DIY Spool Sheets settings to choose your settings\n--> No\t\t to skip those spools\n--> Cancel\t\t to go back.", TaskDialogCommonButtons.Cancel | TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                    if (tdResult == TaskDialogResult.Cancel) return;
                }
                List<AssemblyDataModel_Revit> spoolsWithMissingData = getSpoolsThatNeedUserSpecifiedSettings(
                    grouped,
                    pathsWithMissingData,
                    tdResult);

                // A single settings choice from the user covers every spool that still needs
                // settings; closing that dialog without a path stops the update.
                if (spoolsWithMissingData.Count > 0)
                {
                    (bool successfullyGotPath, SettingsPath_View settingsPath) = AskUserForSettings();
                    if (!successfullyGotPath) return;
                    // The map is keyed by path, so each spool overwrites the entry for its own
                    // path. Every group sharing that path then gets the chosen settings.
                    spoolsWithMissingData.ForEach(x => pathToSettingsMap[x.SettingsPath] = getSettings(settingsPath));
                }

                if (action != null)
                {
                    // The action runs once per settings-path group, with that group's settings,
                    // and all groups share one result tracker over the full spool list.
                    using (ResultTracker resultTracker = new ResultTracker("Re-Build Sheets", spoolsToUpdate))
                    {
                        foreach (KeyValuePair<SettingsPath_View, List<AssemblyDataModel_Revit>> keyValuePair in grouped)
                        {
                            action(keyValuePair.Value, pathToSettingsMap[keyValuePair.Key]);
                        }
                    }
                }
            });
        }
		#endregion Helpers

		#region Document, settings and loading

		/// <summary>
		/// Used only to add and remove the DocumentChanged handler for auto refresh.
		/// </summary>
		private readonly UIControlledApplication uiControlApp;
		protected UIDocument _uiDoc;
		/// <summary>
		/// Queues work to run inside a Revit API context; most model edits in this class go through
		/// it.
		/// </summary>
		protected ActionableEventHandler _externalEventHandler;
		protected string _settingFolderPath;
		private SpoolManagerSettings _spoolManagerSettings;
		/// <summary>
		/// Cached upload settings; null until uploadSettings is first read.
		/// </summary>
		private UploadDrawingsSettings _settings;
		/// <summary>
		/// Sheets by id; while null, no row is marked as having a spool sheet.
		/// </summary>
		private Dictionary<ElementId, ViewSheet> _sheets;
		private string lastVisitedMajExportFolderPath;
		/// <summary>
		/// Mirrors whether application_DocumentChanged is subscribed, so it is never added or
		/// removed twice.
		/// </summary>
		private bool _autoRefreshSpools;
		/// <summary>
		/// Backing field for Factory; null until first use.
		/// </summary>
		private FabProObjectFactory _factory;

		/// <summary>
		/// The Create Spool settings are saved only when the dialog closes through Save &amp; Close.
		/// </summary>
		public override void RunSpoolSetup()
		{
			var settingsXML = new SettingsXML<CreateSpoolSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, null, null, true);
			var setupDlg = new RunCreateSpoolSetupDlg(settingsXML.XMLSettings, Document);
			setupDlg.ShowDialog();
			if (setupDlg.ExitState == ObroLix.BRADELIA.WPF.Controls.BIMProWindow.ExitState.SaveAndClose)
			{
				settingsXML.SerializeToXML();
			}
		}

		public override void ShowModelMaintenance()
		{
			Revit_Core.ModelMaintenance.ModelMaintenanceManager.OpenModelMaintenance(Document);
		}
		/// <summary>
		/// Backing field for ViewsController; null until first read.
		/// </summary>
		private ViewsController _viewsController;

		/// <summary>
		/// Isolates, ghosts and section-boxes spools in the active view; made on first use.
		/// </summary>
		internal ViewsController ViewsController => _viewsController ??= new ViewsController(_uiDoc);

		/// <summary>
		/// One model per project document; the event handler is shared by all of them.
		/// </summary>
		internal SpoolManagerDataModel_Revit(Document document, UIControlledApplication uiControlApplication, ActionableEventHandler actionableEventHandler, SpoolManagerSettings settings, ColumnFilterSettings columnFilterSettings, ExportMAJSettings exportMAJSettings, string settingFolderPath)
		{
			Document = document;
			uiControlApp = uiControlApplication;
			_uiDoc = new UIDocument(document);
			_externalEventHandler = actionableEventHandler;
			_spoolManagerSettings = settings;
			ColumnFilterSettings = columnFilterSettings;
			ExportMAJSettings = exportMAJSettings;
			_settingFolderPath = settingFolderPath;
		}

		/// <summary>
		/// The project this model serves; DocumentChanged events are matched against it.
		/// </summary>
		public Document Document { get; }

		public ColumnFilterSettings ColumnFilterSettings { get; }

		public ExportMAJSettings ExportMAJSettings { get; }

		/// <summary>
		/// Hides the base list with a typed view; rows of any other type are left out.
		/// </summary>
		public new IEnumerable<AssemblyDataModel_Revit> SelectedSpools => base.SelectedSpools.OfType<AssemblyDataModel_Revit>();

		/// <summary>
		/// Re-evaluated on each enumeration, so it follows changes to row selection.
		/// </summary>
		public IEnumerable<AssemblyInstance> SelectedAssemblies => SelectedSpools.Select(s => s.Assembly);

		/// <summary>
		/// Built on first use, with default object settings.
		/// </summary>
		private FabProObjectFactory Factory => _factory ??= new FabProObjectFactory(Document, new Creation.FabProObjectSettings());

		/// <summary>
		/// Reading the pool creates the factory if needed.
		/// </summary>
		private Creation.ObjectPool<BradeLia.Data.ITraversable> ElementPool => Factory.ElementPool;

		/// <summary>
		/// Reloads the spools: a load still running is cancelled, the list is emptied, and
		/// BuildJobs runs on a worker thread with the job and package stored in the model. Only a
		/// load that was not cancelled reports back.
		/// </summary>
		public override void InitializeData()
		{
			// Cancelling the previous source makes an earlier load's task return before it touches
			// the view.
			_cts?.Cancel();
			_cts = new CancellationTokenSource();
			token = _cts.Token;
			// Copied to a local so this load's closure keeps checking its own token after a later
			// call replaces the field.
			var loadToken = token;

			IsBusy = true;
			IsDataAlreadyLoaded = false;
			// Rows are cleared on the calling thread before the worker starts, so the list shows
			// empty while IsBusy is set.
			Spools.Clear();

			// A missing or non-numeric stored job id leaves jobId at 0; a stored package id that
			// is not an int gives 0.
			int.TryParse(BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID) as string, out int jobId);
			int packageId = BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.PackageID) is int storedPackageId ? storedPackageId : 0;
			// The ids and the active view are captured here, before Task.Run, so the worker
			// receives plain values.
			var jobObject = new { JobId = jobId, PackageId = packageId, ActiveView = Document.ActiveView };

			// Passing the token to Task.Run only keeps the task from starting if it is already
			// cancelled; BuildJobs itself runs without checking it here.
			_loadTask = Task.Run(() =>
			{
				BuildJobs(jobObject);
				if (loadToken.IsCancellationRequested)
					return;

				// View refresh, the loaded event and the loaded flag are set on the dispatcher
				// thread, in that order.
				Dispatcher.Invoke(() =>
				{
					NotifyPropertyChanged("SpoolsView", () => SpoolsView.Refresh());
					OnDataLoaded?.Invoke(this, EventArgs.Empty);
					IsDataAlreadyLoaded = true;
					UpdateAfterDataLoaded();
				});
			}, loadToken);
		}

		/// <summary>
		/// While on, spools added, changed or deleted in this document update the list.
		/// </summary>
		public void SetAutoRefreshSpools(bool autoRefresh)
		{
			// An unchanged value returns early, so the handler is never subscribed twice.
			if (_autoRefreshSpools == autoRefresh)
				return;

			_autoRefreshSpools = autoRefresh;
			if (autoRefresh)
				uiControlApp.ControlledApplication.DocumentChanged += application_DocumentChanged;
			else
				uiControlApp.ControlledApplication.DocumentChanged -= application_DocumentChanged;
		}

		/// <summary>
		/// Handles deleted ids first, then modified, then added, for each change event of this
		/// document.
		/// </summary>
		private void application_DocumentChanged(object sender, DocumentChangedEventArgs e)
		{
			// Changes of other open documents belong to their own models.
			if (e.GetDocument()?.GetHashCode() != Document.GetHashCode())
				return;

			foreach (var deletedId in e.GetDeletedElementIds())
				RemoveDeletedSpool(deletedId);
			foreach (var modifiedId in e.GetModifiedElementIds())
				UpdateModifiedSpool(modifiedId);
			foreach (var addedId in e.GetAddedElementIds())
				AddAsSpool(addedId);
		}

		/// <summary>
		/// Stops any load and the auto refresh, and clears the view graphics.
		/// </summary>
		public void Dispose()
		{
			// Cancels any load before unsubscribing and resetting, so a pending load does not
			// report after disposal.
			_cts?.Cancel();
			SetAutoRefreshSpools(false);
			Reset();
		}

		/// <summary>
		/// Shorthand that always marks rows from the given selection.
		/// </summary>
		private AssemblyDataModel_Revit buildAssemblyDataModel(Autodesk.Revit.DB.Element element, IEnumerable<ElementId> selectedElementIds) => buildAssemblyDataModel(element, true, selectedElementIds);

		/// <summary>
		/// Same source as GetSelectedElementIds, typed as a sequence.
		/// </summary>
		protected IEnumerable<ElementId> IdsFromModelSelection() => _uiDoc.Selection.GetElementIds();

		/// <summary>
		/// The spool's unique id is kept on its first family instance member, where the spool
		/// unique id updater writes it.
		/// </summary>
		protected Parameter GetSpoolUniqueIdParameter(AssemblyInstance assembly)
		{
			return ElementSelections.GetMembers(assembly, Document, false)
				.OfType<FamilyInstance>()
				.FirstOrDefault()?
				.get_Parameter(KeyDefs.BIMPro.FpSpoolUniqueId.GUID);
		}

		/// <summary>
		/// Null when the assembly has no family instance member or that member lacks the parameter.
		/// </summary>
		protected string GetSpoolUniqueId(AssemblyInstance assembly) => GetSpoolUniqueIdParameter(assembly)?.AsString();

		/// <summary>
		/// The parameter on the first selected spool; null when no spool is selected or the
		/// project lacks the parameter.
		/// </summary>
		protected Parameter GetSpoolParameter(SharedParameterDefinition definition)
		{
			// Only the first selected spool is read, even when several are selected.
			var assembly = SelectedAssemblies.FirstOrDefault();
			return assembly == null ? null : definition.RetrieveProperty(assembly);
		}

		/// <summary>
		/// Adds the shared text parameter to the project for assemblies.
		/// </summary>
		protected void AddSpoolParameter(SharedParameterDefinition definition)
		{
			// Opens its own transaction, so the caller must be in a Revit API context. The
			// parameter is a text parameter bound to the Assemblies category only, in the "BIMPro"
			// group.
			TransactionUtils.WrapInTransaction(Document, () =>
			{
				var categories = Document.Application.Create.NewCategorySet();
				categories.Insert(Document.Settings.Categories.get_Item(BuiltInCategory.OST_Assemblies));
				MelleVik.Common.ParameterHelper.CreateParameter(Document, definition.PropertyName, "BIMPro", SpecTypeId.String.Text, definition.Guid, string.Empty, true, true, categories);
			}, "Add Spool Parameter");
		}

		/// <summary>
		/// Makes the job the model's job, which also clears its package.
		/// </summary>
		protected void WriteJobToXML(Job job)
		{
			// The model is assigned first, then both cached copies are set, so _job and CurrentJob
			// agree.
			new ProjectManager_Controller_Revit(_uiDoc).AssignJobToModel(job, false);
			_job = job;
			CurrentJob = job;
		}

		/// <summary>
		/// Assigns the package to the model, then keeps _package and CurrentPackage in step with
		/// it.
		/// </summary>
		protected void WritePackageToXML(Package package)
		{
			new ProjectManager_Controller_Revit(_uiDoc).AssignPackageToModel(package);
			_package = package;
			CurrentPackage = package;
		}

		/// <summary>
		/// Writes each part's spool name into its fabrication notes; false when a part of the spool
		/// has no notes to write.
		/// </summary>
		private bool writeToFabricationNotes(IEnumerable<FabricationPart> fabricationParts)
		{
			// The parts are listed once. An empty list returns false, and nothing is written.
			var parts = fabricationParts.ToList();
			if (parts.Count == 0)
				return false;

			foreach (var part in parts)
			{
				// Returns on the first part whose notes are missing or read-only, so parts before
				// it already hold their new notes.
				var notes = part.get_Parameter(BuiltInParameter.FABRICATION_PART_NOTES);
				if (notes == null || notes.IsReadOnly)
					return false;
				// A part without a spool name gets empty notes.
				notes.Set(part.get_Parameter(KeyDefs.BIMPro.FpSpoolName.GUID)?.AsString() ?? string.Empty);
			}

			return true;
		}

		/// <summary>
		/// Saves each spool's fabrication parts as one MAJ file named after the spool, and records
		/// the file on the spool.
		/// </summary>
		private void SaveMAJFile(Document document, List<AssemblyDataModel_Revit> spools, string folderPath)
		{
			// Spools with no fabrication parts get no file. The file name is the spool name, so
			// two spools with the same name write the same path in folderPath.
			foreach (var spool in spools)
			{
				var partIds = spool.MemberIds.Where(id => document.GetElement(id) is FabricationPart).ToList();
				if (partIds.Count == 0)
					continue;

				var majPath = Path.Combine(folderPath, spool.SpoolName + ".maj");
				FabricationPart.SaveAsFabricationJob(document, new HashSet<ElementId>(partIds), majPath, new Autodesk.Revit.DB.Fabrication.FabricationSaveJobOptions(ExportMAJSettings.IncludeDynamicHoles));
				spool.MAJPath = majPath;
				// Records the path in the spool's parameter in its own transaction, after the file
				// is saved.
				setMAJPathToSpool(spool, majPath);
			}
		}

		/// <summary>
		/// createNew shows Save As &amp; Close instead of Save &amp; Close; the run button stays
		/// hidden.
		/// </summary>
		protected override (bool Proceed, SettingsPath_View packageSettings) AskUserForSettings(bool createNew = false)
		{
			return getSettingsFromUser(saveAsClose: createNew, saveClose: !createNew);
		}

		#endregion

		#region Spool actions

		/// <summary>
		/// Same as InitializeData: any load in progress is cancelled and the list reloads.
		/// </summary>
		public override void RefreshData()
		{
			InitializeData();
		}

		public override void SelectInModel()
		{
			if (AreAnySelectedSpoolsInvalid()) return;
			// Selects the assemblies themselves, not their members.
			ApplySelection(SelectedAssemblies.Select(a => a.Id).ToList());
		}

		/// <summary>
		/// The user picks spools in the model; the picked ones become the selected rows.
		/// </summary>
		public override void SelectSpoolsInModel()
		{
			// A null result leaves every row unchanged. Otherwise each row is selected exactly
			// when its assembly was picked, so unpicked rows are deselected.
			var pickedIds = getPickedItemIds()?.ToList();
			if (pickedIds == null)
				return;

			foreach (var spool in Spools.OfType<AssemblyDataModel_Revit>())
			{
				spool.Selected = pickedIds.Contains(spool.AssemblyId);
			}
			SelectionChanged();
		}

		/// <summary>
		/// Makes the sheet of each selected spool that has one an open view.
		/// </summary>
		public override void OpenSelectedSheets()
		{
			if (AreAnySelectedSpoolsInvalid()) return;
			// Sheets are collected once for all selected spools; spools without a sheet are
			// skipped.
			var sheets = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
			foreach (var assembly in SelectedAssemblies)
			{
				var sheet = SpoolHelpers_Revit.GetSpoolViewSheet(assembly, sheets);
				if (sheet != null)
					_uiDoc.RequestViewChange(sheet);
			}
		}

		public override void OpenSelectedPdfs()
		{
			// Spools whose PDF file does not exist on disk are skipped. Each file opens in the
			// shell's default application.
			foreach (var spool in SelectedSpools.Where(s => File.Exists(s.PdfPath)))
			{
				Process.Start(new ProcessStartInfo(spool.PdfPath) { UseShellExecute = true });
			}
		}

		/// <summary>
		/// Rebuilds the sheets of the spools from their settings: recreated from scratch, or
		/// updated in place.
		/// </summary>
		public override void UpdateSheets(bool recreate, IEnumerable<AssemblyDataModel> spools)
		{
			// Rows that are not Revit spool rows are dropped before the update.
			var spoolsToUpdate = spools.OfType<AssemblyDataModel_Revit>().ToList();
			if (recreate)
				updateSpoolSheets(spoolsToUpdate, deleteAndRecreateSheets);
			else
				updateSpoolSheets(spoolsToUpdate, updateExistingSheets);
		}

		/// <summary>
		/// Opens the sheet settings (those given, or new ones) and gives the selected spools the
		/// settings the user saved.
		/// </summary>
		public override Task ModifySettings(string settingsPath)
		{
			// On cancel nothing changes. On save, the path is set on the selected rows only and
			// then the filters refresh.
			var (successfullyGotPath, path) = getSettingsFromUser(settingsPath, saveClose: true);
			if (successfullyGotPath)
			{
				foreach (var spool in SelectedSpools)
					spool.SettingsPath = path;
				UpdateFilters();
			}
			return Task.CompletedTask;
		}

		public override void BulkRename(string newName)
		{
			// Type names of every assembly in the document, selected ones included, are passed
			// with the selection.
			var existingNames = new FilteredElementCollector(Document).OfClass(typeof(AssemblyInstance))
				.Cast<AssemblyInstance>().Select(a => a.AssemblyTypeName).ToList();
			renameSelectedAssemblies(newName, SelectedAssemblies.ToList(), existingNames);
			// Row names are refreshed from the assemblies after the rename.
			foreach (var spool in SelectedSpools)
				spool.SpoolName = spool.Assembly.Name;
			UpdateFilters();
		}

		/// <summary>
		/// Writes the package into the spools' package parameters.
		/// </summary>
		public override void SetPackageData(List<AssemblyDataModel> spools, string packageName, string packageId)
		{
			// The parameter writes are queued as one transaction, but the rows below change at
			// once, before the queued event runs. A missing parameter is skipped by the
			// null-conditional call.
			var revitSpools = spools.OfType<AssemblyDataModel_Revit>().ToList();
			_externalEventHandler.Raise(Document, () => Document.WrapInTransaction(() =>
			{
				foreach (var spool in revitSpools)
				{
					spool.Assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.SetParameterValue(packageName);
					spool.Assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.SetParameterValue(packageId);
				}
			}, "Set Spool Package"));

			foreach (var spool in revitSpools)
			{
				spool.PackageName = packageName;
				spool.PackageID = packageId;
			}
		}

		/// <summary>
		/// Lets the user add a package to the current job and lists it.
		/// </summary>
		public override void CreatePackage()
		{
			// The displayed job is used first; the cached job only when none is displayed.
			var job = CurrentJob ?? _job;
			if (job == null) return;

			var package = new ProjectManager_Controller_Revit(_uiDoc).AddPackage(job);
			// A null result adds nothing to the lists.
			if (package == null) return;

			_packages?.Add(package);
			CurrentPackages.Add(new CheckBoxPackageViewModel(package));
			CurrentPackagesView.Refresh();
		}

		/// <summary>
		/// Reads the uploaded spools' values from the FAB server into the spools and their
		/// parameters.
		/// </summary>
		public override void FetchData()
		{
			// With no rows selected, every Revit row is fetched.
			var spools = SelectedSpools.Any() ? SelectedSpools.ToList() : Spools.OfType<AssemblyDataModel_Revit>().ToList();
			foreach (var drawing in fetchData(spools))
			{
				// Every row with the drawing's link number gets the same values, each written in
				// its own transaction.
				foreach (var spool in spools.Where(s => s.BrimetoLinkNumber == drawing.Id))
				{
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_status, nameof(AssemblyDataModel.ServerStatus), drawing.DrawingStatus);
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_workflow, nameof(AssemblyDataModel.WorkFlow), drawing.WorkFlowName);
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_budget, nameof(AssemblyDataModel.FpBudget), drawing.FpBudget?.ToString());
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_hours_left, nameof(AssemblyDataModel.HoursLeft), drawing.HoursAheadBehind?.ToString());
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_estimated_time_left, nameof(AssemblyDataModel.EstimatedTimeLeft), drawing.EstTimeLeft?.ToString());
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_work_items_count, nameof(AssemblyDataModel.WorkItemsCount), drawing.WorkItemCount);
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_percent_complete, nameof(AssemblyDataModel.PercentComplete), drawing.PercentComplete?.ToString());
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_completed_on, nameof(AssemblyDataModel.FabCompletedOn), drawing.FabCompletedOn);
					setSpoolProperty(spool, PropDefs.BIMPro.m_FAB_due_date, nameof(AssemblyDataModel.DueDate), drawing.DueDate?.ToString());
				}
			}
		}

		/// <summary>
		/// Uploads the selected spools with the upload settings of this model or user.
		/// </summary>
		public override void UploadSelectedSheets()
		{
			if (AreAnySelectedSpoolsInvalid()) return;
			// Read fresh from the settings files, not from the cached _settings.
			var settings = getSettings();
			foreach (var spool in SelectedSpools)
			{
				// Keyed by spool name, so a later selected spool with the same name replaces an
				// earlier one.
				settings.SelectedSpoolViews[spool.SpoolName] = new SpoolView_Revit(spool.Assembly);
			}
			_ = new Spooling_Revit.SpoolManagerUploader_Revit(_externalEventHandler).Execute(_uiDoc, settings);
		}

		// Ported from the other version (SpoolManagerDataModel_Revit.7.cs, kept out): the spool dialog renames by pick order.
        private bool ChangeActiveView(List<ElementId> ids)
        {
            // Returns true at once when the active view shows all the ids. Otherwise, after the
            // user confirms, it opens the first non-template, non-assembly 3D view that shows them
            // all. It returns false if the user declines or no such view exists.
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

            // View modes are reset before the switch, so the new view starts without isolate,
            // ghost or section box.
            _externalEventHandler.Raise(Document, () => ViewsController.ResetAll(false, false));

            _uiDoc.ActiveView = selectedView;

            return true;
        }

        /// <summary>
        /// Renames the selected spools in the order the user clicks them. The flow is: ensure a
        /// view showing them, ask for the base name, isolate them, then collect picks until each
        /// selected assembly has been picked once.
        /// </summary>
        public override void RenameSelectedAssembliesBySelectionOrder(string suggestedName)
        {
            var selectedAssemblies = SelectedSpools.Select(p => p.Assembly).ToList();

            if (!ChangeActiveView(selectedAssemblies.Select(p => p.Id).ToList()))
            {
                return;
            }

            // Type names of every assembly in the document go to the naming dialog along with the
            // selected ones.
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

            // Isolating the selection makes only the spools being renamed pickable in the view.
            _externalEventHandler.Raise(Document, () => ViewsController.VisibilityIsolate(selectedAssemblies, false));

            var renamingDlg = new SelectionOrderOptionBar(
                "Use this if you want to rename the remaining items automatically",
                "Cancel rename functionality without renaming items", null, false);

            RibbonController.ShowOptionsBar(renamingDlg, true);

            var pickedItems = new List<ElementId>();

            do
            {
                try
                {
                    // A picked element that is not one of the selected assemblies is ignored, so
                    // it never adds to the count.
                    var r = _uiDoc.Selection.PickObject(ObjectType.Element);
                    var elementId = r.ElementId;

                    if (!selectedAssemblies.Any(a => a.Id == elementId))
                    {
                        continue;
                    }

                    // Picking an already picked spool removes it. The ghosting is then reset and
                    // reapplied to the spools still picked.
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
                    // Other exceptions end picking. With the option bar set to Finish, unpicked
                    // spools are appended in their original order; otherwise the rename is
                    // abandoned.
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

            // Sorts by pick position. Example: A, B, C with picks C then A and then Finish gives
            // pickedItems C, A, B, so the order is C, A, B.
            selectedAssemblies = selectedAssemblies
                .OrderBy(d => pickedItems.IndexOf(d.Id))
                .ToList();

            renameSelectedAssemblies(newSpoolName, selectedAssemblies, assignedCodes);

            foreach (var spoolDataModel in SelectedSpools)
            {
                var asmInstance = spoolDataModel.Assembly;
                spoolDataModel.SpoolName = asmInstance.Name;
            }

            // Re-sorts the list by spool name so the new names show in order.
            SpoolsView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SpoolName",
                System.ComponentModel.ListSortDirection.Ascending));
        }

		/// <summary>
		/// Export goes through CreateMAJ.
		/// </summary>
		public override void ExportMAJs()
		{
			CreateMAJ();
		}

		#endregion

	}
}
