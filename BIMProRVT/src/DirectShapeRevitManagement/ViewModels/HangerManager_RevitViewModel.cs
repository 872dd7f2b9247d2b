/*
 * Presents DirectShape hangers from the Revit model as a filterable, sortable list and applies
 * Revit actions to the rows the user picks: selection, isolate, ghost, section box, package and
 * area assignment, auto-rename and exports. Setting HangersSource is the main entry point. It
 * resets view overrides, queues creation of a ViewsController, reloads `_hangers` from the
 * selection, the active view or the whole document, and refreshes the shared `_hangerView`. Work
 * that edits the model or views is queued through external events, so it runs later in a Revit API
 * context. Each column's filter option list is built lazily from `_hangers` and rebuilt only after
 * InvalidateFilterCaches clears it.
 */
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Filters;
using DirectShapeManagement.Comparers;
using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.Views;
using DirectShapeModel.Enums;
using DirectShapeParameters;
using DirectShapeRevitManagement.Comparers;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.BRADELIA.WPF;
using ObroLix.Spools.Views;
using Microsoft.WindowsAPICodePack.Dialogs;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Application;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BRADELIA.WPF.Dialogs;
using CydeVio;
using CydeVio.Dialogs.ViewModels.Message;
using Revit_Core.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DirectShapeRevitManagement.ViewModels
{
    /// <summary>
    /// Revit-specific hanger manager view model.
    /// </summary>
    public class HangerManager_RevitViewModel :HangerManager_ViewModel<HangerParameter_ViewModel>
    {
        /// <summary>
        /// Default elements source for this class.
        /// </summary>
        private const ElementsSource DefaultElementsSource = ElementsSource.ActiveView;

        #region Callbacks
        /// <summary>
        /// Raised at the end of RunAutoRename, after the renamed hangers are reselected and the
        /// view is refreshed.
        /// </summary>
        public override event EventHandler<EventArgs> OnSelectAllTriggered;
        /// <summary>
        /// Raised only on the first HangersSource assignment whose source is not None, after the
        /// first reload; `_isDataLoaded` keeps it from firing again.
        /// </summary>
        public override event EventHandler<EventArgs> OnDataLoaded;
        #endregion Callbacks

        /// <summary>
        /// Scope controller used to isolate the current hanging elements and hide distractions from the rest of the model.
        /// </summary>
        public SelectionScopeController<HangerParameter_ViewModel> ScopeController { get; set; }

        #region Hangers

        /// <summary>
        /// Null when SelectedHangers is null. The hash set gives fast Contains checks when
        /// ReloadHangers and ApplyHangersFiltration restore selection after rebuilding the list.
        /// </summary>
        public HashSet<ElementId> SelectedHangerIds => SelectedHangers?.Select(h => h.Id)?.ToHashSet();

        /// <summary>
        /// Holds the selection as it stood when AutoRename or SetArea was called, because their
        /// external events run later. RunAutoRename and SetAreaParameter clear it once they finish.
        /// </summary>
        public List<HangerParameter_ViewModel> SelectedProcessedHangers { get; set; }
        #endregion Hangers

        #region Scope Settings
        /// <summary>
        /// Gets value indicating whether or not the current context allows using <see cref="BradeLia.Revit.Controllers.ViewsController.SetSectionBox{T}(IEnumerable{T}, BradeLia.Revit.Models.Enums.SectioningBehavior)"/>.
        /// </summary>
        public override bool IsScopeBoxable => ViewController is not null && ViewController.OriginalView is View3D;

        /// <summary>
        /// Controller used to manage the state of the view where all touchable elements are located.
        /// </summary>
        internal ViewsController ViewController
        {
            // Replaced by SetViewController and ChangeActiveView, and set to null by Dispose.
            get => _viewController;
            set
            {
                // Every assignment raises change notifications, including assignment to null.
                _viewController = value;
                // Notify properties
                NotifyPropertyChanged(nameof(ViewController));
                // IsScopeBoxable is derived from the controller, so bindings to it must be told
                // when the controller changes.
                NotifyPropertyChanged(nameof(IsScopeBoxable));
            }
        }
        private ViewsController _viewController;
        #endregion Scope Settings

        #region Hangers View
        /// <summary>
        /// The setter runs the whole reload cycle: reset overrides, store the source, build the
        /// controller, reload, refresh the view and notify.
        /// </summary>
        public override ElementsSource HangersSource
        {
            get => _hangersSource;
            set
            {
                // A reload is about to happen, so the stale marker that UiControlApp_ViewActivated
                // sets is cleared first.
                IsDataStale = false;
                // On the first assignment the incoming value is ignored and the source is chosen
                // from the current Revit selection.
                if (!_isDataLoaded)
                {
                    // Example: if the user selected two hanger DirectShapes before opening the
                    // pane, the source becomes Selection. With no hanger selected, or with no
                    // document, it becomes ActiveView.
                    value = Doc?.GetElements(UIDoc.Selection.GetElementIds())?.Any(el => el is DirectShape shape && HangerUtils.IsHanger(shape)) == true
                        ? ElementsSource.Selection
                        : ElementsSource.ActiveView;
                }

                // Runs before the new source is stored, so overrides made through the previous
                // ViewController are cleared.
                Reset();
                _hangersSource = value;
                if (_hangersSource is not ElementsSource.None)
                {
                    // Creating a ViewsController needs the API context, so it goes through the
                    // external handler. SetViewController reads HangersSource, which by then holds
                    // the new value.
                    externalEventHandler.Raise(Doc, SetViewControllerForActiveView);
                    // Loads hangers for the new source now, without waiting for the queued
                    // controller creation.
                    ReloadHangers();

                    if (!_isDataLoaded)
                    {
                        // The event is raised before `_isDataLoaded` is set, so handlers still see
                        // the first-load state.
                        OnDataLoaded?.Invoke(this, EventArgs.Empty);
                        _isDataLoaded = true;
                    }
                }
                else if (_hangers is not null)
                {
                    // A None source empties the list in place, and the refresh shows an empty view
                    // with empty filter caches.
                    _hangers.Clear();
                    UpdateHangerView();
                }

                // Raised on every assignment, even when the value did not change.
                NotifyPropertyChanged(nameof(HangersSource));
            }
        }
        private ElementsSource _hangersSource;
        /// <summary>
        /// Stays false until the first non-None source is loaded. It changes how the HangersSource
        /// setter picks its value and how UiControlApp_ViewActivated reacts.
        /// </summary>
        private bool _isDataLoaded;

        /// <summary>
        /// The Revit elements behind the selected rows. UpdateVisibilityGraphics uses them when no
        /// explicit hanger list is passed.
        /// </summary>
        public IEnumerable<DirectShape> SelectedDirectShapes => SelectedHangers.Select(h => h.DirectShape);
        #endregion Hangers View

        #region Filter collection
        /// <summary>
        /// Built on first read from the current `_hangers` and reused until InvalidateFilterCaches
        /// with the Package flag sets it back to null.
        /// </summary>
        public override ListCollectionView PackageFilterCollection
        {
            get
            {
                // A null cache means the list of hangers or their package values changed since the
                // last build.
                if (_packageFilterCollectionCache == null)
                {
                    // Distinct leaves one entry per equal FilterListItem. With no hangers loaded
                    // the list is empty, not null.
                    List<FilterListItem> filters = _hangers?.Select(s => new FilterListItem(s.ReportHeader.PackageName, s.PackageName, true))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    // Valid entries sort first, then entries are ordered by SortValue. All six
                    // filter collections share this two-key sort.
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _packageFilterCollectionCache = collection;
                }
                return _packageFilterCollectionCache;
            }
        }
        private ListCollectionView _packageFilterCollectionCache;

        /// <summary>
        /// Same lazy cache pattern, invalidated by the Quantity flag, which RunAutoRename sets
        /// after renaming changes how hangers group.
        /// </summary>
        public override ListCollectionView QuantityFilterCollection
        {
            get
            {
                if (_quantityFilterCollectionCache == null)
                {
                    // Quantity is wrapped directly, not through getStringFilterItem, so it never
                    // produces a "<Not Set>" entry.
                    List<FilterListItem> filters = _hangers?.Select(s => new FilterListItem(s.ReportHeader.Quantity, true))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _quantityFilterCollectionCache = collection;
                }
                return _quantityFilterCollectionCache;
            }
        }
        private ListCollectionView _quantityFilterCollectionCache;

        /// <summary>
        /// Type values pass through getStringFilterItem, so a blank type becomes a "&lt;Not
        /// Set&gt;" entry.
        /// </summary>
        public override ListCollectionView HangerTypeFilterCollection
        {
            get
            {
                if (_hangerTypeFilterCollectionCache == null)
                {
                    // A blank or whitespace Type becomes an item with a null value, which
                    // hangerMatchFilters treats as matching blank properties.
                    List<FilterListItem> filters = _hangers?.Select(s => getStringFilterItem(s.ReportHeader.Type))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _hangerTypeFilterCollectionCache = collection;
                }
                return _hangerTypeFilterCollectionCache;
            }
        }
        private ListCollectionView _hangerTypeFilterCollectionCache;

        /// <summary>
        /// Rod overall span is filtered as text, with blanks shown as "&lt;Not Set&gt;".
        /// </summary>
        public override ListCollectionView RodOverallSpanFilterCollection
        {
            get
            {
                if (_rodOverallSpanFilterCollectionCache == null)
                {
                    List<FilterListItem> filters = _hangers?.Select(s => getStringFilterItem(s.ReportHeader.RodOverallSpan))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _rodOverallSpanFilterCollectionCache = collection;
                }
                return _rodOverallSpanFilterCollectionCache;
            }
        }
        private ListCollectionView _rodOverallSpanFilterCollectionCache;

        /// <summary>
        /// Description values use the same string mapping and the same cache pattern.
        /// </summary>
        public override ListCollectionView DescriptionFilterCollection
        {
            get
            {
                if (_descriptionFilterCollectionCache == null)
                {
                    List<FilterListItem> filters = _hangers?.Select(s => getStringFilterItem(s.ReportHeader.Description))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _descriptionFilterCollectionCache = collection;
                }
                return _descriptionFilterCollectionCache;
            }
        }
        private ListCollectionView _descriptionFilterCollectionCache;

        /// <summary>
        /// SetAreaParameter invalidates only this cache after writing areas to the model, leaving
        /// the other five collections cached.
        /// </summary>
        public override ListCollectionView AreaFilterCollection
        {
            get
            {
                if (_areaFilterCollectionCache == null)
                {
                    List<FilterListItem> filters = _hangers?.Select(s => getStringFilterItem(s.ReportHeader.Area))
                        .Distinct().ToList() ?? new List<FilterListItem>();

                    ListCollectionView collection = new ListCollectionView(filters);
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                    collection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                    _areaFilterCollectionCache = collection;
                }
                return _areaFilterCollectionCache;
            }
        }
        private ListCollectionView _areaFilterCollectionCache;

        /// <summary>
        /// Always Visible in this Revit view model.
        /// </summary>
        public Visibility SelectButtonVisibility => Visibility.Visible;
        #endregion Filter Collection

        #region Properties
        /// <summary>
        /// Null until InitializeProjectManagement runs. Package creation, package assignment, Excel
        /// export and TryRefreshManager all read it.
        /// </summary>
        private ProjectManagementContext ProjectManagementContext { get; set; }
        #endregion Properties

        #region Revit Context
        /// <summary>
        /// Falls back to the document of UIDoc the first time it is read, then stays cached until
        /// it is reassigned.
        /// </summary>
        private Document Doc
        {
            get => _doc ??=
                UIDoc?.Document;
            set => _doc = value;
        }
        private Document _doc;

        private UIDocument UIDoc
        {
            // Resolved from the active UI document at first use and then cached. RefreshManager
            // reassigns UIDoc and Doc so that they follow the document that is currently active.
            get => _uiDoc ??= BradeLia.Revit.Application.RevitRunTime.UiApp?.ActiveUIDocument;
            set => _uiDoc = value;
        }
        private UIDocument _uiDoc;
        #endregion Revit Context

        #region Events
        /// <summary>
        /// Runs InitializeProjectManagement, then TryRefreshManager as its completion callback, so
        /// a refresh happens only after the project context exists.
        /// </summary>
        public ExternalEvent InitializeProjectAndRefreshManagerExEvent;
        /// <summary>
        /// Writes areas to the model through SetAreaParameter, then runs NotifyHangerViewCollection
        /// when that finishes.
        /// </summary>
        public ExternalEvent SetAreaExEvent;
        /// <summary>
        /// A shared handler whose Raise(Doc, action) runs an arbitrary action in a Revit API
        /// context. Scope buttons, resets, auto-rename and package sync use it.
        /// </summary>
        public readonly ActionableEventHandler externalEventHandler;
        #endregion
        /// <summary>
        /// Subscribes to view activation, so the pane can mark data stale or refresh, and to
        /// document closing, which disposes this view model.
        /// </summary>
        public HangerManager_RevitViewModel(UIControlledApplication uiControlApp, HangerManagerColumnFilterSettings columnFilterSettings) : base(columnFilterSettings)
        {
            uiControlApp.ViewActivated += UiControlApp_ViewActivated;
            uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;

            // External events are created here, at application start, before any document is open.
            InitializeProjectAndRefreshManagerExEvent = GetActionableEvent(InitializeProjectManagement, TryRefreshManager);
            SetAreaExEvent = GetActionableEvent(SetAreaParameter, NotifyHangerViewCollection);
            externalEventHandler = ObroLix.HELPERS.ExternalEventUtils.CreateExternalEventHandler();
        }
        /// <summary>
        /// Binds directly to a known UI document and builds the scope controller right away.
        /// </summary>
        public HangerManager_RevitViewModel(UIDocument uiDoc, HangerManagerColumnFilterSettings columnFilterSettings) : base(columnFilterSettings)
        {
            UIDoc = uiDoc;
            Doc = uiDoc.Document;
            InitializeScopeController();
        }

        #region Command Methods

      
        /// <summary>
        /// Opens the report modally. The report view model is null when the hanger id no longer
        /// resolves to a DirectShape.
        /// </summary>
        public static void ShowReport(Document doc, HangerParameter_ViewModel parameterViewModel)
        {
            HangerReportDlg reportWindow = new HangerReportDlg(GenerateReportViewModel(doc, parameterViewModel));
            reportWindow.ShowDialog();
        }

        /// <summary>
        /// The base call records the column filter. The lambda installed by ApplyHangersFiltration
        /// then reads those filters through hangerMatchFilters.
        /// </summary>
        public override void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            base.ApplyFilter(propertyName, columnName, filterSelectedItems);
            ApplyHangersFiltration();

            NotifyPropertyChanged(nameof(AppliedFilters));
            NotifyPropertyChanged(nameof(IsFilterApplied));
        }

        /// <summary>
        /// Base state is reset at once, and the view override reset is queued to the API context.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // The controller is copied into a local so the queued lambda resets the one current
            // now. ChangeActiveView calls Reset and then replaces ViewController before the queued
            // action can run.
            var viewController = ViewController;
            externalEventHandler.Raise(Doc, () => viewController?.ResetAll(false, false));
        }

        /// <summary>
        /// Lets the user pick hangers in the model and then shows that selection as the list
        /// source.
        /// </summary>
        public override void SelectInModel()
        {
            var selection = UIDoc?.Selection;
            var source = HangersSource;
            // The prior selection and source are saved so the catch block can put both back.
            var previousSelected = selection.GetElementIds().ToList();
            try
            {
                // Reset previous state
                Reset();
                // Clears the Revit selection so the pick starts empty.
                selection.SetElementIds(new List<ElementId>());

                // Receive new elements
                var filter = HangerFilter.GetInstance(includeOrDelete: false, HangerAssignmentTypes.MUlTIPLE);
                // Only elements accepted by the hanger filter can be picked. Cancelling the pick
                // in Revit throws, which sends control to the catch block.
                var selectionList = selection.PickObjects(
                    ObjectType.Element,
                    filter,
                    "Select hangers and click Finish.");

                // Update selection
                if (selectionList.Any())
                {
                    // An empty pick leaves the Revit selection empty, so the Selection source
                    // loads no hangers.
                    selection.SetElementIds(selectionList.Select(s => s.ElementId).ToList());
                }

                // Reload hangers if source from view
                HangersSource = ElementsSource.Selection;
                if (HangersSource == source)
                {
                    ReloadHangers();
                }
            }
            catch (Exception)
            {
                // Any failure, including a cancelled pick, restores the earlier selection and
                // reapplies the earlier source, which triggers a reload through the setter.
                selection.SetElementIds(previousSelected);
                HangersSource = source;
            }
        }

        /// <summary>
        /// The base call decides the direction, for example toggling the current one, and this
        /// override installs a matching comparer.
        /// </summary>
        public override ListSortDirection SortHangerView(ListSortDirection? sortDirection = ListSortDirection.Ascending, params string[] propertyNames)
        {
            var direction = base.SortHangerView(sortDirection, propertyNames);
            // Choose the correct sort comparer for the provided property name
            using (HangerView.DeferRefresh())
            {
                // Each property name replaces CustomSort, so when several names are passed the
                // last one sets the order.
                foreach (var propName in propertyNames)
                {
                    AssignCorrectPropertyComparer(propName, direction);
                }
            }
            return direction;
        }

        public override void ShowHangerReport(IViewModel viewModel)
        {
            try
            {
                // Rows of any other view model type are ignored.
                if (viewModel is not HangerParameter_ViewModel hangerParameterVM)
                    return;

                ShowReport(hangerParameterVM);
            }
            catch (Exception ex)
            {
                // A failure to open the report is logged, not rethrown, so the pane stays usable.
                Log.Instance.Error(ex);
            }
        }

        public override void AutoRename()
        {
            // Snapshot taken now, because RunAutoRename runs later through the external handler.
            SelectedProcessedHangers = SelectedHangers;
            externalEventHandler.Raise(Doc, RunAutoRename);
        }

        public override void ExportPDF(IList selectedItems)
        {
            var command = "Export PDF";
            // Only hanger rows count, and a null selection shows the "select at least one row"
            // message and returns null.
            ICollection<HangerParameter_ViewModel> models = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, command);
            // Rows without an available sheet are skipped. If none remain, the export stops before
            // any dialog is shown.
            List<HangerParameter_ViewModel> elements = models?.Where(h => h.IsSheetAvaliable).ToList();
            if (elements == null || !elements.Any()) return;

            using (CommonOpenFileDialog dlg = new CommonOpenFileDialog())
            {
                dlg.IsFolderPicker = true;
                dlg.Title = "Select a folder, where PDFs will be saved";
                if (dlg.ShowDialog() != CommonFileDialogResult.Ok) return;

                string dirPath = dlg.FileName;

                // The progress form shows one step per exported hanger and can be cancelled.
                using (ProgressForm progressForm = new ProgressForm("PDF Export", "PDF(s) are being exported", elements.Count(), true,
                    true, true))
                {
                    progressForm.Current = 0;
                    progressForm.Show();
                    foreach (var hanger in elements)
                    {
                        // A cancel stops at the next hanger. Files already written stay on disk,
                        // and the using block disposes the form.
                        if (progressForm.IsCancelled) return;

                        // Hangers whose names clean up to the same text write to the same path, so
                        // the later file replaces the earlier one.
                        var hangerName = FileUtils.RemoveInvalidCharactersFromFileName(hanger.Name);
                        string filePath = Path.Combine(dirPath, hangerName);
                        string pdfPath = filePath + ".pdf";
                        string xpsPath = filePath + ".xps";

                        // Removes any XPS file left at this path before a new one is written.
                        File.Delete(xpsPath);

                        // pre-generate data view
                        HangerReportDlg report = new HangerReportDlg(GenerateReportViewModel(hanger));
                        report.Opacity = 0;
                        report.Show();
                        report.Close();

                        // The named content is detached from the closed window so it can be placed
                        // on a FixedPage.
                        HangerReportContent content = GetControl<HangerReportContent>(report, "hangerReportContent");
                        content.ApplyAspectRatio(0.6470588235294118);
                        Border border = GetControl<Border>(content, "hangerReportBorder");
                        FixedPage fixedPage = GetFixedPage(border);
                        // The page is written to a temporary XPS file, and that file is converted
                        // to PDF once it is closed.
                        using (XpsDocument doc = new XpsDocument(xpsPath, FileAccess.ReadWrite))
                        {
                            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                            writer.Write(fixedPage);
                        }

                        // PdfSharp converts the XPS file to a PDF at the same base path, after
                        // which the XPS file is deleted.
                        PdfSharp.Xps.XpsConverter.Convert(xpsPath, pdfPath, 0);
                        File.Delete(xpsPath);
                        // Detaches the report visuals from the page once the PDF is written.
                        fixedPage.Children.Clear();

                        progressForm.Increment();
                    }

                    progressForm.Close();
                    // Opens the target folder in Explorer after all hangers have been exported.
                    Process.Start("explorer.exe",dirPath);
                }
            }
        }

        public override void ExportCSV(IList selectedItems)
        {
            // The result is null only when selectedItems is null; the message box has then been
            // shown and the export stops.
            var hangers = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, "Export CSV");
            if (hangers == null) return;

            // Generate report VM
            List<IHangerReportDlg_ViewModel> viewModels = new List<IHangerReportDlg_ViewModel>();
            // One report view model is built per selected hanger.
            foreach (HangerParameter_ViewModel item in hangers)
            {
                IHangerReportDlg_ViewModel viewModel = GenerateReportViewModel(item);
                viewModels.Add(viewModel);
            }

            string lastPath = string.Empty;
            //split entities by different serialization settings
            foreach (var kvp in HangerReportSerializingSettings.GetSerializingSettings(viewModels))
            {
                var csvSerializingSettings = kvp.Key;
                string filter = "CSV Files (*.csv)|*.csv";
                string dialogTitle = $"Specify {csvSerializingSettings.Description} hanger file name";
                string filePath = GetFilePath(filter, dialogTitle);
                // Cancelling the dialog for any group stops the whole export. Files written for
                // earlier groups remain.
                if (filePath.IsNullOrEmpty()) return;

                // The first line is the group's header, followed by one line per report in that
                // group.
                var csvItems = new List<string> { csvSerializingSettings.GetHeader() };
                foreach (IHangerReportDlg_ViewModel report in kvp.Value) csvItems.Add(report.ToCSV(csvSerializingSettings));
                File.WriteAllLines(filePath, csvItems);
                // Only the folder of the last file written is kept, and Explorer is opened there.
                lastPath = Path.GetDirectoryName(filePath);
            }

            Process.Start("explorer.exe", lastPath);
        }

        public override void ExportExcel(IList selectedItems)
        {
            // A null selection ends the export after the message. An empty selection still goes on
            // to build tabs.
            var hangers = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, "Export Excel");
            if (hangers == null) return;

            // The tabs are built before the save dialog, using the service created in
            // InitializeProjectManagement.
            var bomTabs = _excelExportService.ExportBOMToExcel(hangers);
            var hangerTabs = _excelExportService.ExportHangersToExcel(hangers);
            // BOM tabs come first in the workbook, followed by the hanger tabs.
            var allTabs = bomTabs.Concat(hangerTabs);

            string filter = "Excel Files (*.xls)|*.xlsx";
            string dialogTitle = "Specify report.xlsx hanger file name";
            string filePath = GetFilePath(filter, dialogTitle);
            if (string.IsNullOrEmpty(filePath)) return;

            ZalraVel.Excel.WorkbookBuilder.SaveWorkbook(filePath, allTabs);
            // Columns are auto-fitted in a second pass over the file after it has been saved.
            ZalraVel.Excel.WorkbookBuilder.AutoFitColumns(filePath);
            TryOpenSavedWorkbook(filePath);
        }

        public override void ShowHangerSettings()
        {
            // The naming settings dialog opens from the API context, since its view model reads
            // the document.
            externalEventHandler.Raise(Doc, RunShowHangerSettings);
        }
        #endregion
        #region Accessors
        /// <inheritdoc/>
        public override void RefreshManager()
        {
            // refresh data variables from project
            try
            {
                // Re-resolves the active UI document on every refresh, so the manager follows
                // document switches. With no active document the next line throws, and the error
                // is only logged.
                UIDoc=RevitRunTime.UiApp?.ActiveUIDocument;
                Doc=UIDoc.Document;
                // The actual initialization and reload run later, inside
                // InitializeProjectAndRefreshManagerExEvent.
                InitializeProjectAndRefreshManagerExEvent.Raise();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        public override void ClearItems()
        {
            // Only refreshes the view and clears the filter caches. `_hangers` keeps its contents.
            UpdateHangerView();
        }
        #endregion
        #region Scope Controllers
        /// <summary>
        /// Resets the section box on the current <see cref="ScopeController.ScopedView"/>.
        /// </summary>
        public override void ScopeBoxReset() => externalEventHandler.Raise(Doc, () => ViewController?.ResetSectionBox());

        /// <summary>
        /// Sets a section box to only show the target <see cref="UIDocument.ActiveView"/> or <see cref="UIDocument.Selection"/>.
        /// </summary>
        public override void ScopeBoxSelection() => externalEventHandler.Raise(Doc, UpdateVisibilityGraphicsByActionBtn);

        /// <summary>
        /// Refreshes target <see cref="UIDocument.ActiveView"/> elements state and clears <see cref="UIDocument.Selection"/>.
        /// </summary>
        public void ClearSelection() => Reset();

        /// <summary>
        /// Resets the ghost mode on the current <see cref="ScopeController.ScopedView"/>.
        /// </summary>
        public override void GhostReset() => externalEventHandler.Raise(Doc, () => ViewController?.ResetGhost(false, false));

        /// <summary>
        /// Puts everything else in a light grey (ghosted) on the current <see cref="ScopeController.ScopedView"/>.
        /// </summary>
        public override void GhostSelection() => externalEventHandler.Raise(Doc, UpdateVisibilityGraphicsByActionBtn);

        /// <summary>
        /// Resets the isolation on the current <see cref="ScopeController.ScopedView"/>.
        /// </summary>
        public override void IsolateReset() => externalEventHandler.Raise(Doc, () => ViewController?.ResetIsolate(false));

        /// <summary>
        /// Isolates all elements except the currently selected elements in our current <see cref="UIDocument.ActiveView"/>.
        /// </summary>
        public override void IsolateSelection() => externalEventHandler.Raise(Doc, UpdateVisibilityGraphicsByActionBtn);

        /// <summary>
        /// Changes the active view and selects the filtered hangers in the <see cref="UIDocument.ActiveDocument"/>.
        /// </summary>
        public override void SelectInView()
        {
            // Grouped rows are expanded so that every hanger equal to a selected one is included,
            // not only the visible representative.
            HashSet<ElementId> ids = new (GetFullListOfSelectedHangers().Select(h => h.Id));
            // The set is never null, so this returns only when it is empty.
            if (ids?.Count <= 0) return;
            // May ask the user to switch to a 3D view. A refusal, or no suitable view, stops the
            // command.
            if (!ChangeActiveView(ids.ToList())) return;
            // The selection is cleared before the new ids are set.
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            UIDoc.Selection.SetElementIds(ids);

            // In an assembly view the selection is set, but overrides and zoom are skipped.
            if (UIDoc.ActiveView.IsAssemblyView) return;

            // Only the target ids that the active view's collector returns are zoomed to.
            List<ElementId> visibleIds = new FilteredElementCollector(UIDoc.Document, UIDoc.ActiveView.Id).ToElementIds().Where(ids.Contains).ToList();

            // Reapplies isolate, ghost or section box to the current selection before zooming.
            UpdateVisibilityGraphics();
            UIDoc.ShowElements_Safe(visibleIds);
        }

        public override void UpdateVisibilityGraphics(IEnumerable<HangerParameter_ViewModel> hangers = null)
        {
            // Does nothing unless at least one of isolate, ghost or section box is on.
            if (!IsIsolated && !IsGhosted && !IsScopeBoxed) return;

            // An explicit non-empty list takes precedence. Otherwise the selected rows'
            // DirectShapes are used.
            List<DirectShape> directShapes = hangers != null && hangers.Any()
                ? hangers.Select(h => h.DirectShape).ToList()
                : SelectedDirectShapes.ToList();

            // All active modes are applied inside one transaction, in the order isolate, ghost,
            // section box.
            Doc.WrapInTransaction(() =>
            {
                if (IsIsolated) ViewController?.VisibilityIsolate<DirectShape>(directShapes, false);
                if (IsGhosted) ViewController?.VisibilityGhost<DirectShape>(directShapes);
                if (IsScopeBoxed) ViewController?.SetSectionBox<DirectShape>(directShapes);
            }, "Update Visibility Graphics");

            // Bindings to SelectedHangersCount are notified after the overrides are applied.
            NotifyPropertyChanged(nameof(SelectedHangersCount));
        }
        #endregion Scope Controllers

        #region Package Methods
        /// <summary>
        /// Creates a package for the current job and immediately assigns it to the selected
        /// hangers.
        /// </summary>
        public override void CreatePackage()
        {
            var jobId = this.ProjectManagementContext.Job?.Id;

            // Without a job on the project context no package is created.
            if (!jobId.HasValue) return;

            var newPackage = Revit_Core.Application.PackageManager.CreatePackage(jobId.Value);
            if (newPackage == null) return;

            this.ProjectManagementContext.Packages.Add(newPackage);
            // The new package is added to the check-box list unchecked, keyed by its id as a
            // string.
            CurrentPackages.Add(new CheckBoxPackageViewModel(newPackage.PackageName, newPackage.Id.ToString(), false));

            // Passes the id as a string, which SetPackageData parses back into an int.
            SetPackageData(newPackage.Id.ToString());
            NotifyPropertyChanged(nameof(AvailablePackagesCollection));
        }

        public override void SetPackageData(string packageId)
        {
            // Ids that do not parse as an int are ignored without any message.
            if (!int.TryParse(packageId, out int id)) return;
            this.ProjectManagementContext.SetPackage(id);

            // The package is applied to the elements later, inside a transaction run by the
            // external handler.
            externalEventHandler.Raise(Doc, SynchronizeSelectedHangersPackage);
        }
        #endregion

        #region Selection
        /// <summary>
        /// Reselects the provided <paramref name="hangers"/>.
        /// </summary>
        /// <param name="hangers">Hangers to reselect.</param>
        public override void ReselectHangers(IEnumerable<HangerParameter_ViewModel> hangers) => ReselectHangers(hangers.Select(h => h.Id));

        public override void SetArea(string area)
        {
            // Snapshot taken before the base call. SetAreaParameter later writes each snapshot
            // hanger's ReportHeader.Area to its element.
            SelectedProcessedHangers = SelectedHangers;
            base.SetArea(area);
            // The model write runs through SetAreaExEvent, and NotifyHangerViewCollection runs
            // after it completes.
            SetAreaExEvent.Raise();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds view models for newly found shapes. Shapes for which Create returns null are
        /// skipped.
        /// </summary>
        public void AddNewHangers(IEnumerable<DirectShape> shapes)
        {
            foreach (DirectShape shape in shapes)
            {
                var hanger = HangerParameter_ViewModel.Create(shape);
                if (hanger == null) continue;

                _hangers.Add(hanger);
            }

            // Quantities are recalculated across the whole list, because a new hanger can join an
            // existing group.
            CalculateQuantity(_hangers);
            // The scope controller is rebuilt after every change to the list.
            InitializeScopeController();
            UpdateHangerView();
        }

        /// <summary>
        /// Removes hangers by element id and recalculates groups and the view.
        /// </summary>
        public void RemoveHangers(IEnumerable<ElementId> ids)
        {
            var idSet = new HashSet<ElementId>(ids);

            // With nothing loaded there is nothing to remove, and the view is not refreshed.
            if (_hangers.IsNullOrEmpty()) return;
            // Null entries are dropped together with the matching ids.
            _hangers.RemoveAll(h => h == null || idSet.Contains(h.Id));

            CalculateQuantity(_hangers);
            InitializeScopeController();
            UpdateHangerView();
        }

        public void UpdateHangers(IEnumerable<DirectShape> elements = null)
        {
            // Stops when no elements are given or no hangers are loaded.
            var elementIds = elements?.Select(el => el.Id).ToList();
            if (elementIds == null || !elementIds.Any() || _hangers == null) return;
            // Hangers that already exist are removed and then re-created from the current element
            // state. As in AddNewHangers, a null result from Create is skipped.
            _hangers.RemoveAll(h => h == null || elementIds.Contains(h.Id));

            foreach (DirectShape directShape in elements)
            {
                var hanger = HangerParameter_ViewModel.Create(directShape);
                if (hanger == null) continue;

                _hangers.Add(hanger);
            }

            // Groups, the scope controller and the view are rebuilt, just as in AddNewHangers.
            CalculateQuantity(_hangers);
            InitializeScopeController();
            UpdateHangerView();
        }

        /// <summary>
        /// Counts every hanger in the whole document that is equal to the given one, so the cost
        /// grows with the number of DirectShapes.
        /// </summary>
        public static int GetSimilarHangersNumber(Document doc, HangerParameter_ViewModel parameterViewModel)
        {
            FilteredElementCollector fc = new FilteredElementCollector(doc);

            var numberOfSimilarHangers = fc
                    .OfClass(typeof(DirectShape))
                    .Cast<DirectShape>()
                    .Where(shape => HangerUtils.IsHanger(shape))
                    .Select(shape => HangerParameter_ViewModel.Create(shape))
                    .Where(h => h != null && h.Equals(parameterViewModel))
                    .Count();
            return numberOfSimilarHangers;
        }

        /// <summary>
        /// The object-typed overload sends the base implementation through the external handler, so
        /// model changes happen in an API context.
        /// </summary>
        public override void UpdateVisibilityGraphics(IEnumerable<object> hangers = null)
        {
            externalEventHandler.Raise(Doc, () => base.UpdateVisibilityGraphics(hangers));
        }
        /// <summary>
        /// Disposes base state, then the view controller. Setting the property to null also
        /// notifies IsScopeBoxable.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Reset ScopeController
            ViewController?.Dispose();
            ViewController = null;
        }

        /// <summary>
        /// Allows us to start the selection process from <see cref="UiControlApp_ViewActivated(object, ViewActivatedEventArgs)"/>. The selected values will not be changed.
        /// </summary>
        public void ResetSource() => _hangersSource = ElementsSource.ActiveView;

        /// <summary>
        /// Applies hangers filtration based on searchText as well as the current selected filters.
        /// </summary>
        protected override void ApplyHangersFiltration()
        {
            // Selected ids are captured before the filter is replaced, so they can be reselected
            // once the rows are filtered again.
            var selectedIds = SelectedHangerIds;

            // The view shows a row only if it passes all three checks: DistinctFilter, the search
            // text and the column filters.
            _hangerView.Filter = viewItem =>
            {
                // Items that are not hanger view models are always shown.
                if (!(viewItem is HangerParameter_ViewModel hangerParameterVM)) return true;

                return DistinctFilter(hangerParameterVM) && hangerMatchSearch(hangerParameterVM) && hangerMatchFilters(hangerParameterVM);
            };

            // Restores selected flags on rows that match the captured ids.
            ReselectHangers(selectedIds);

            UpdateHangerView();
        }

        /// <summary>
        /// Checks source of hangers and loads them
        /// </summary>
        protected override void ReloadHangers()
        {
            // Needs a document and a real source. Otherwise the current list stays as it is.
            if (Doc == null || HangersSource == ElementsSource.None) return;
            // The selection is saved before the list is cleared and rebuilt.
            HashSet<ElementId> selectedHangerIds = SelectedHangerIds;

            // The existing list is cleared rather than replaced, because `_hangerView` was created
            // from this list instance.
            if (_hangers != null) _hangers.Clear();

            // Shapes for which Create returns null are dropped. The query is evaluated when
            // AddRange runs.
            IEnumerable<HangerParameter_ViewModel> hangerParamerters = GetDirectShapes().Select(HangerParameter_ViewModel.Create).Where(h => h != null);

            if (_hangers == null) _hangers = new List<HangerParameter_ViewModel>();
            _hangers.AddRange(hangerParamerters);

            // Rows whose element id was selected before the reload are marked selected again.
            if (selectedHangerIds?.Any() == true)
                foreach (HangerParameter_ViewModel hanger in _hangers.Where(h => selectedHangerIds.Contains(h.Id))) hanger.Selected = true;

            // Quantities are recalculated before the view refresh rebuilds the filter caches.
            CalculateQuantity();
            UpdateHangerView();
        }
        #endregion

        #region events
        /// <summary>
        /// Reacts only when the hanger pane is registered, exists and is shown.
        /// </summary>
        private void UiControlApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            if (!DockablePane.PaneIsRegistered(new DockablePaneId(new Guid(Constants.UI.HANGER_MANAGER_ID))))
                return;

            if (!DockablePane.PaneExists((new DockablePaneId(new Guid(Constants.UI.HANGER_MANAGER_ID)))))
                return;

            if (RevitRunTime.UiApp?.GetDockablePane(new DockablePaneId(new Guid(Constants.UI.HANGER_MANAGER_ID)))?.IsShown() == true)
            {
                // For the ActiveView source the data is only marked stale once it has loaded. Any
                // other source triggers a full refresh.
                if (_hangersSource == ElementsSource.ActiveView)
                {
                    if (_isDataLoaded)
                        IsDataStale = true;
                }
                else //refresh manager again
                    RefreshManager();
            }
        }
        /// <summary>
        /// Writes the area of each snapshot hanger to its element's area parameter, looked up by
        /// GUID, in one transaction.
        /// </summary>
        private void SetAreaParameter()
        {
            Doc.WrapInTransaction(() =>
            {
                foreach (var modifiedHanger in SelectedProcessedHangers)
                {
                    modifiedHanger.DirectShape.get_Parameter(PropDefs.BIMPro.m_area.Guid)
                        .Set(modifiedHanger.ReportHeader.Area);
                }
                // The snapshot is cleared inside the transaction action once every hanger has been
                // written.
                SelectedProcessedHangers.Clear();
            }, "Set Hanger area");
            // Only the area filter list changes, so the other caches are kept.
            InvalidateFilterCaches(FilterCacheTargets.Area);
        }
        #endregion

        private void SetViewControllerForActiveView()
        {
            // With no active view, no controller is created and ViewController keeps its previous
            // value.
            if (UIDoc?.ActiveView == null) return;

            SetViewController();
        }

        private void SetViewController()
        {
            // The ActiveView source binds the controller to the active view. Other sources use the
            // overload that takes no view.
            if (HangersSource == ElementsSource.ActiveView)
            {
                ViewController = new ViewsController(UIDoc, UIDoc.ActiveView, null, null, null, false, false);
            }
            else
            {
                ViewController = new ViewsController(UIDoc, null, null, null, false, false);
            }
        }

        private ExternalEvent GetActionableEvent(Action action, Action onCompleted = null)
        {
            // Wraps the action in an external event. The optional callback runs after the action.
            return Utils.ExternalEventUtils.CreateActionableExternalEvent(action, onCompleted);
        }
        private List<DirectShape> GetDirectShapes()
        {
            // Selection reads the selected hangers, and ActiveView reads all hangers in the active
            // view. Any other source, including None, falls back to every hanger in the document.
            switch (HangersSource)
            {
                case ElementsSource.Selection:
                    return HangerUtils.GetDirectShapeHangersSelectedInView(UIDoc);

                case ElementsSource.ActiveView:
                    return HangerUtils.GetAllDirectShapeHangersInView(Doc, UIDoc.ActiveView);

                default:
                    return HangerUtils.GetAllDirectShapeHangers(Doc);
            }
        }

        #region element copying
        /// <summary>
        /// Finds a named descendant and detaches it from its parent so that it can be placed in a
        /// new tree.
        /// </summary>
        T GetControl<T>(FrameworkElement element, string controlName)
            where T : FrameworkElement
        {
            var control = element.FindChild<T>(controlName);
            control.Parent.RemoveChild(control);
            // The DataContext is copied so bindings still resolve once the control leaves its
            // original tree.
            control.DataContext = element.DataContext;
            return control;
        }
        /// <summary>
        /// Builds a single fixed page that holds the report border's child, for writing to XPS.
        /// </summary>
        private FixedPage GetFixedPage(Border border)
        {
            var content = border.Child as FrameworkElement;
            border.RemoveChild(content);
            content.DataContext = border.DataContext;

            var viewbox = new Viewbox();
            // The viewbox stretches the content to fill the grid.
            viewbox.Stretch = Stretch.Fill;
            viewbox.Child = content;

            var grid = new System.Windows.Controls.Grid();
            grid.Children.Add(viewbox);

            FixedPage fixedPage = new FixedPage()
            {
                Children = { grid },
            };

            // The page is measured with unlimited space before sizes are read.
            fixedPage.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // The content's size is then set on the content, the grid and the page, so the page
            // matches the report.
            var h = content.ActualHeight;
            var w = content.ActualWidth;
            content.Width = w;
            grid.Height = h;
            grid.Width = w;
            fixedPage.Height = h;
            fixedPage.Width = w;

            return fixedPage;
        }
        #endregion
        private void ShowReport(HangerParameter_ViewModel parameterViewModel)
        {
            ShowReport(Doc, parameterViewModel);
        }
        private IHangerReportDlg_ViewModel GenerateReportViewModel(HangerParameter_ViewModel viewModel)
        {
            return GenerateReportViewModel(Doc, viewModel);
        }
        /// <summary>
        /// Returns an empty string when the dialog is cancelled, and every caller stops on that.
        /// </summary>
        private string GetFilePath(string saveFileFilter, string saveFileTitle)
        {
            using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog
            {
                Filter = saveFileFilter,
                FilterIndex = 1,
                Title = saveFileTitle
            })
            {
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return string.Empty;
                return dlg.FileName;
            }
        }

        private static IHangerReportDlg_ViewModel GenerateReportViewModel(Document doc, HangerParameter_ViewModel hangerParamVM)
        {
            // Returns null when the id no longer resolves to a DirectShape, for example after the
            // element was deleted.
            if (!(doc.GetElement(hangerParamVM.Id) is DirectShape shape)) return null;
            var viewModel = DirectShapeRevitManagement.ViewModel.HangerReportDlg_RevitViewModel.Create(hangerParamVM);
            // The view model is created from the hanger, then initialized with both the element
            // and the hanger.
            viewModel.InitializeViewModel(shape, hangerParamVM);

            return viewModel;
        }
        private ICollection<T> GetSelectedItemsWithErrorsHandling<T>(IEnumerable items, string commandName)
        {
            // Items that are not of type T are dropped. The result is null only when `items` is
            // null.
            var viewModels = items?.OfType<T>().ToList();
            if (viewModels == null)
            {
                // The message is shown only for a null list. An empty list is returned without any
                // message.
                System.Windows.MessageBox.Show("You should select at least one row to use this feature.",
                    $"Hanger Manager - {commandName}");
            }

            return viewModels;
        }

        /// <summary>
        /// Maps each public instance property of ReportHeader by name once. hangerMatchFilters
        /// looks up filter column names here, so a column whose name matches no property is
        /// skipped.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> _reportHeaderProperties = typeof(DirectShapeManagement.Models.ReportHeader)
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .ToDictionary(p => p.Name);
        /// <summary>
        /// Blank or whitespace values become a "&lt;Not Set&gt;" item with a null value, so they
        /// can be filtered as a group.
        /// </summary>
        private FilterListItem getStringFilterItem(string propertyValue)
        {
            if (string.IsNullOrWhiteSpace(propertyValue))
                return new FilterListItem(null, "<Not Set>", true);
            return new FilterListItem(propertyValue, true);
        }
        /// <summary>
        /// Columns are combined with AND and a column's selected values with OR. Example: Area
        /// filter {null, "A1"} with Type filter {"X"} keeps a hanger whose area is blank and type
        /// is "X", but drops one whose area is "A2".
        /// </summary>
        private bool hangerMatchFilters(HangerParameter_ViewModel hanger)
        {
            bool isMatched = true;
            var reportHeader = hanger.ReportHeader;

            foreach (var kvp in Filters)
            {
                // Columns with no matching ReportHeader property, or with no selected values, do
                // not restrict the result.
                _reportHeaderProperties.TryGetValue(kvp.Key.PropertyName, out PropertyInfo property);

                if (property == null) continue;
                if (!kvp.Value.Any()) continue;

                var propertyValue = property.GetValue(reportHeader);
                // A blank property matches when the column's selected values include a null or
                // blank entry, such as "<Not Set>".
                if (propertyValue == null || property.PropertyType == typeof(string) && string.IsNullOrWhiteSpace(propertyValue as string))
                {
                    if (kvp.Value.Any(f => f.Value == null || f.Value.GetType() == typeof(string) && string.IsNullOrWhiteSpace(f.Value as string)))
                    {
                        continue;
                    }
                }

                if (propertyValue != null)
                {
                    if (propertyValue is bool propValueBool)
                    {
                        // Boolean properties are compared as booleans only when every selected
                        // value is a bool.
                        if (kvp.Value.All(p => p.Value is bool))
                        {
                            isMatched &= kvp.Value.Any(f => (bool)f.Value == propValueBool);
                            continue;
                        }
                    }
                }

                // In all other cases the property value must equal one of the selected non-null
                // values.
                isMatched &= kvp.Value.Any(f => f.Value != null && f.Value.Equals(propertyValue));
            }
            return isMatched;
        }

        private bool hangerMatchSearch(HangerParameter_ViewModel parameterViewModel)
        {
            // An empty search shows every row. Otherwise Name must contain the text, ignoring case
            // and using the invariant culture.
            if (string.IsNullOrEmpty(SearchText))
                return true;
            return parameterViewModel.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Tries to change active view to filter hangers and sets highlighted elements after changing view.
        /// </summary>
        /// <param name="ids">List of filtered hangers.</param>
        /// <returns>False if the operation was cancelled.</returns>
        private bool ChangeActiveView(List<ElementId> ids)
        {
            // No switch is needed when the scope controller reports that the active view already
            // contains the target elements.
            if (ScopeController.IsViewContatinsTargetElements(UIDoc.ActiveView.Id.GetValue_Integer(), ids))
                return true;
            
            // get 3D view which contains selected hangers.
            int viewId = ScopeController.GetViewIdThatContainsElements(ids);
            var newView = UIDoc.Document.GetElement(ElementIdUtils.New(viewId));
            // Fails when the scope controller returns no view that can be resolved.
            if (newView == null) return false;

            BradeLiaMessageDlg messageWindow = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Switching to 3D View",
                "To select hangers, we need to move you to a 3D view where these elements are visible",
                "Switching to 3D View", "Proceed?"), false, TextAlignment.Center);
            messageWindow.ShowDialog();

            var dialogResult = messageWindow.DialogResult;
            // A closed or declined dialog returns false, and the caller stops.
            if (!dialogResult.GetValueOrDefault()) return false;

            // Reset runs before the new controller is assigned, so the queued reset clears
            // overrides on the previous view.
            Reset();
            ViewController = new ViewsController(UIDoc, newView as View, null, null, null, false, false);
            // The controller is built for the new view before that view becomes active.
            UIDoc.ActiveView = newView as View;
            return true;
        }

        private void UpdateHangerView(FilterCacheTargets targets = FilterCacheTargets.All)
        {
            // Nothing happens until a hanger list exists.
            if (_hangers == default) return;
            if (_hangerView == null)
            {
                // Created once from `_hangers`, with a literal-numerical name sort and the
                // distinct filter. ApplyHangersFiltration later replaces that filter.
                _hangerView = CollectionViewSource.GetDefaultView(_hangers);
                HangerView.CustomSort = new LiteralNumericalComparer(ListSortDirection.Ascending);
                HangerView.Filter = DistinctFilter;
            }
            // All caches are cleared by default. Callers pass narrower flags when only one column
            // changed.
            InvalidateFilterCaches(targets);
            // The view is refreshed inside the notification so bindings see the current filter and
            // sort.
            NotifyPropertyChanged(nameof(HangerView), () => HangerView.Refresh());
            NotifyPropertyChanged(nameof(HangersSource));
            NotifyPropertyChanged(nameof(AtLeastOneHangerSelected));
        }

        private void InvalidateFilterCaches(FilterCacheTargets targets = FilterCacheTargets.All)
        {
            // Each flag clears one cache. The next read of that collection rebuilds it from
            // `_hangers`.
            if (targets.HasFlag(FilterCacheTargets.Package)) _packageFilterCollectionCache = null;
            if (targets.HasFlag(FilterCacheTargets.Quantity)) _quantityFilterCollectionCache = null;
            if (targets.HasFlag(FilterCacheTargets.HangerType)) _hangerTypeFilterCollectionCache = null;
            if (targets.HasFlag(FilterCacheTargets.RodOverallSpan)) _rodOverallSpanFilterCollectionCache = null;
            if (targets.HasFlag(FilterCacheTargets.Description)) _descriptionFilterCollectionCache = null;
            if (targets.HasFlag(FilterCacheTargets.Area)) _areaFilterCollectionCache = null;
        }

        /// <summary>
        /// Moves to a view showing the selected hangers and updates the visibility; resets if the view change was cancelled.
        /// </summary>
        private void UpdateVisibilityGraphicsByActionBtn()
        {
            // Only the rows shown as selected are used, without expanding groups.
            var hangerIds = SelectedHangers.Select(a => a.Id).ToList();
            var sucess = ChangeActiveView(hangerIds);

            if (!sucess)
            {
                Reset();
                return;
            }
            // The active view has changed or was already correct, so the overrides apply to the
            // selection.
            UpdateVisibilityGraphics();
        }

        /// <summary>
        /// Flattens each selected row into every hanger of its group.
        /// </summary>
        private IEnumerable<HangerParameter_ViewModel> GetFullListOfSelectedHangers()
            => SelectedHangers.SelectMany(GetFullListOfHangers);

        /// <summary>
        /// Expands hanger to list of similar grouped hangers
        /// </summary>
        /// <param name="hanger">Hanger to check</param>
        /// <returns>Enumerable of similiar hangers</returns>
        private IEnumerable<HangerParameter_ViewModel> GetFullListOfHangers(HangerParameter_ViewModel hanger)
        {
            // A row with quantity 1 stands for itself. Otherwise every loaded hanger equal to it
            // is returned, for example three hangers for a row whose quantity is 3.
            if (hanger.ReportHeader.Quantity == 1)
                return new List<HangerParameter_ViewModel> { hanger };
            return _hangers.Where(h => h.Equals(hanger));
        }

        #region Hanger Manager Selection methods...
        private void ReselectHangers(IEnumerable<ElementId> hangerIds)
        {
            // A null or empty id list leaves the selection unchanged.
            if (hangerIds.IsNullOrEmpty()) return;

            HangerView.ToggleCollectionEditing();

            // Re-run the filter for each hanger to make sure checkbox state is properly updated
            NotifyPropertyChanged(nameof(HangerView), () => HangerView.Refresh());

            // I.e. select items based on current selection
            foreach (HangerParameter_ViewModel hanger in _hangers)
            {
                // Only sets Selected to true. Hangers already selected but absent from the ids
                // keep their state.
                if (hangerIds.Contains(hanger.Id))
                {
                    hanger.Selected = true;
                }
            }

            // Update binding labels
            NotifyBindings();
            // Labels and filter bindings are notified after the selected flags change.
            NotifyFilters();
        }

        private void RunAutoRename()
        {
            var selectedHangersRef = SelectedProcessedHangers;
            // Runs in the API context from AutoRename and uses the snapshot taken there.
            if (selectedHangersRef.IsNullOrEmpty()) return;

            try
            {
                var command = "Auto rename";

                ICollection<HangerParameter_ViewModel> viewModels = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedHangersRef, command);
                // Every loaded hanger equal to a selected one is included, so grouped duplicates
                // are renamed together.
                List<HangerParameter_ViewModel> filteredHangers = _hangers.Where(x => viewModels.Any(y => y.Equals(x))).ToList();

                var selectedAndQuantifiedHangers = new List<HangerParameter_ViewModel>();
                selectedAndQuantifiedHangers.AddRange(HangerNamesCreator.Rename(Doc, filteredHangers).ToList());

                // Quantities are recalculated only for the hangers that Rename returns.
                CalculateQuantity(selectedAndQuantifiedHangers);
                // Reselects the snapshot rows by element id. The snapshot list is then cleared.
                ReselectHangers(selectedHangersRef);
                SelectedProcessedHangers.Clear();
                // Renaming can change grouping, so only the Quantity filter cache is cleared.
                UpdateHangerView(FilterCacheTargets.Quantity);
                OnSelectAllTriggered(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // Any failure shows a Revit task dialog and is logged. The snapshot is then not
                // cleared.
                Autodesk.Revit.UI.TaskDialog.Show("Auto Rename", "Auto Rename has been failed");
                Log.Instance.Error(ex);
            }
        }

        private void RunShowHangerSettings()
        {
            HangerNamingDlg settings = new HangerNamingDlg(new DirectShapeRevitManagement.ViewModel.HangerNamingRevit_ViewModel(Doc));
            settings.ShowDialog();
        }
        #endregion Hanger Manager Selection methods
        private void AssignCorrectPropertyComparer(string propertyName, ListSortDirection sortDirection)
        {
            // Name sorts with a comparer that handles numeric parts. Other columns use
            // HangerPropertyComparer keyed by the property name.
            HangerView.CustomSort = propertyName == nameof(HangerParameter_ViewModel.Name)
                ? new LiteralNumericalComparer(sortDirection)
                : new HangerPropertyComparer(propertyName, sortDirection);
        }

        private void RefreshCurrentPackages()
        {
            var currentPackages = this.ProjectManagementContext.Packages.Select(p => new CheckBoxPackageViewModel(p));

            // When the project has no packages, the existing list is left untouched.
            if (currentPackages.IsNullOrEmpty()) return;

            CurrentPackages.Clear();
            CurrentPackages.AddRange(currentPackages);

            NotifyPropertyChanged(nameof(AvailablePackagesCollection));
            // The package view is refreshed inside the notification so the replaced items show.
            NotifyPropertyChanged(nameof(CurrentPackagesView), () => CurrentPackagesView.Refresh());
        }

        private bool ValidateJob()
        {
            // A job already on the context is enough. Otherwise CommandHelpers decides from the
            // document.
            if (this.ProjectManagementContext?.Job != null) return true;
            return CommandHelpers.ValidateJob(UIDoc, false);
        }

        public override bool ValidateJobForPackageSelection()
        {
            // Returns false at once and queues project initialization, so the caller can only
            // succeed on a later call.
            if (this.ProjectManagementContext?.Job != null) return true;

            externalEventHandler.Raise(Doc, InitializeProjectManagement);
            return false;
        }

        private void InitializeProjectManagement()
        {
            // Without a valid job nothing is initialized, and ProjectManagementContext keeps its
            // previous value.
            if (!ValidateJob()) return;

            this.ProjectManagementContext = new ProjectManagementContext(this.Doc);
            // The job id is read from the shared extensible storage manager.
            this.ProjectManagementContext.SetJob(ObroLix.HELPERS.Application.BimProExtensibleStorageManager.JobId);

            InitializeScopeController();
            RefreshCurrentPackages();
            // The Excel export service depends on this context, so ExportExcel needs
            // initialization to have run first.
            _excelExportService = new Services.ExcelExportService(this.ProjectManagementContext);
        }

        private Services.ExcelExportService _excelExportService;

        private void SynchronizeSelectedHangersPackage()
        {
            // The package chosen through SetPackageData is applied to every selected hanger.
            var currentPackage = this.ProjectManagementContext.Package;
            IEditableCollectionView collectionView = HangerView;

            Doc.WrapInTransaction(() =>
            {
                foreach (var hanger in SelectedHangers)
                {
                    // Each row is edited through IEditableCollectionView, so the view applies the
                    // changes when the edit is committed.
                    collectionView.EditItem(hanger);

                    // Assigned hangers are deselected as part of the update.
                    hanger.Selected = false;
                    hanger.ReportHeader.PackageName = currentPackage.PackageName;
                    hanger.PackageId = currentPackage.Id.ToString();

                    // The element's package parameters are written inside the same transaction.
                    Revit_Core.Application.PackageManager_Extensions.UpdatePackageParameters(currentPackage, hanger.DirectShape);

                    collectionView.CommitEdit();
                }
            },
            "Package update");

            // Only the package filter list is rebuilt. Sort and filter are refreshed through the
            // view.
            InvalidateFilterCaches(FilterCacheTargets.Package);
            HangerView.Refresh();
            NotifyPropertyChanged(nameof(HangerView));
            NotifyPropertyChanged(nameof(PackageFilterCollection));
            NotifyBindings();
        }

        private void TryRefreshManager()
        {
            // Stops if parameters are still out of date after maintenance, or if no job was set
            // during initialization.
            if (!ParametersUpToDate()) return;
            if (this.ProjectManagementContext?.Job == null) return;

            base.RefreshManager();
            // The base refresh reloads data, after which the stale marker is cleared.
            IsDataStale = false;
        }

        private bool ParametersUpToDate()
        {
            // When parameters are outdated, model maintenance is opened and the check is repeated,
            // so the result reflects what maintenance did.
            if (ModelMaintenanceUtils.ParametersUpToDate(Doc)) return true;
            Revit_Core.ModelMaintenance.ModelMaintenanceManager.OpenModelMaintenance(Doc);
            return ModelMaintenanceUtils.ParametersUpToDate(Doc);
        }

        private void TryOpenSavedWorkbook(string filePath)
        {
            try
            {
                // Opens the workbook with the application registered for it through the shell.
                var startInfo = new ProcessStartInfo { FileName = filePath, UseShellExecute = true };
                Process.Start(startInfo);
            }
            catch (Exception)
            {
                // If opening fails, the containing folder is opened instead.
                string path = Path.GetDirectoryName(filePath);
                Process.Start("explorer.exe", path);
            }
        }

        /// <summary>
        /// Rebuilt whenever hangers or the project change, limited to DirectShape elements and
        /// using the same factory as the list.
        /// </summary>
        private void InitializeScopeController() => ScopeController = new SelectionScopeController<HangerParameter_ViewModel>(UIDoc, HangerParameter_ViewModel.Create, m => m.OfClass(typeof(DirectShape)));

        private void ControlledApplication_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            // Runs on every document closing event and disposes this view model with its view
            // controller.
            this.Dispose();
        }
    }
}
