/*
 * Presents the hanger DirectShapes of a Revit model as a filterable, sortable list and acts on the
 * rows the user selects. It collects hangers from the current selection, the active view or the
 * whole document, wraps each as a HangerParameter_ViewModel in _hangers, and shows them through a
 * ListCollectionView. From that list it drives isolate, ghost and section-box display, package
 * assignment, area writing, auto renaming, and PDF, CSV or Excel export. Work that touches the
 * model is queued through externalEventHandler.Raise or the two ExternalEvent fields, so it runs
 * later in Revit API context rather than inside the UI call. The selection is copied into
 * SelectedProcessedHangers before such an event is raised. InitializeProjectManagement must run
 * before package or Excel features, because it creates ProjectManagementContext, ScopeController
 * and _excelExportService.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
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
using DirectShapeRevitManagement.Services;
using DirectShapeRevitManagement.ViewModel;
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
using ZalraVel.Excel;
using CydeVio;
using CydeVio.Dialogs.ViewModels.Message;
using PdfSharp.Xps;
using Revit_Core.Application;
using Revit_Core.ModelMaintenance;
using Revit_Core.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using File = System.IO.File;

namespace DirectShapeRevitManagement.ViewModels
{
  /// <summary>
  /// Revit-side implementation of the generic hanger manager. The constructor taking
  /// UIControlledApplication wires application events and external events for a dockable pane. The
  /// constructor taking a UIDocument only binds the document and the scope controller.
  /// </summary>
  public class HangerManager_RevitViewModel : HangerManager_ViewModel<HangerParameter_ViewModel>
  {
    /// <summary>
    /// Runs InitializeProjectManagement and then TryRefreshManager as its completion action;
    /// RefreshManager raises it. It is assigned only by the UIControlledApplication constructor.
    /// </summary>
    public ExternalEvent InitializeProjectAndRefreshManagerExEvent;
    /// <summary>
    /// Writes the chosen area into the model (SetAreaParameter), then notifies the hanger
    /// collection once that work completes.
    /// </summary>
    public ExternalEvent SetAreaExEvent;
    /// <summary>
    /// Generic queue for one-off actions against Doc, used by most commands here. Being readonly,
    /// it is set only in the UIControlledApplication constructor.
    /// </summary>
    public readonly ActionableEventHandler externalEventHandler;
    /// <summary>
    /// Created in InitializeProjectManagement from the project context; ExportExcel relies on it
    /// having been created first.
    /// </summary>
    private ExcelExportService _excelExportService;
    private ElementsSource _hangersSource;
    private ViewsController _viewController;
    /// <summary>
    /// Stays false until the first time HangersSource is set to something other than None. While it
    /// is false, the setter chooses the source itself, and the field is never set back to false
    /// here.
    /// </summary>
    private bool _isDataLoaded;
    private UIDocument _uiDoc;
    private Document _doc;
    private const ElementsSource DefaultElementsSource = ElementsSource.ActiveView;
    public override event EventHandler<EventArgs> OnSelectAllTriggered;
    public override event EventHandler<EventArgs> OnDataLoaded;
    /// <summary>
    /// Finds views that contain given element ids; ChangeActiveView uses it to decide whether the
    /// user must be moved to another view.
    /// </summary>
    public BradeLia.Revit.Controllers.SelectionScopeController<HangerParameter_ViewModel> ScopeController { get; set; }

    /// <summary>
    /// Ids of the selected rows; null when SelectedHangers is null, and duplicate ids collapse into
    /// one entry.
    /// </summary>
    public HashSet<ElementId> SelectedHangerIds
    {
      get
      {
        return SelectedHangers?.Select((HangerParameter_ViewModel h) => h.Id)?.ToHashSet();
      }
    }

    /// <summary>
    /// Copy of the selection taken before an external event is raised, because the event runs later
    /// and the live selection may have changed by then. RunAutoRename and SetAreaParameter clear it
    /// when they finish.
    /// </summary>
    public List<HangerParameter_ViewModel> SelectedProcessedHangers { get; set; }
    /// <summary>
    /// Section boxes only exist on 3D views, so the scope-box command is offered only when the
    /// controller's original view is a View3D.
    /// </summary>
    public override bool IsScopeBoxable => ViewController != null && ViewController.OriginalView is View3D;

    internal BradeLia.Revit.Controllers.ViewsController ViewController
    {
      get
      {
        return _viewController;
      }
      // IsScopeBoxable is derived from the controller, so both notifications are raised on every
      // assignment.
      set
      {
        _viewController = value;
        NotifyPropertyChanged(nameof (ViewController));
        NotifyPropertyChanged("IsScopeBoxable");
      }
    }

    public override ElementsSource HangersSource
    {
      get
      {
        return _hangersSource;
      }
      // Before the first load, the incoming value is ignored. If the current Revit selection holds
      // any hanger DirectShape the source becomes Selection, otherwise ActiveView; for example,
      // opening the pane with two hangers selected lists only those two.
      set
      {
        if (!_isDataLoaded)
        {
          Document doc = Doc;
          var elements = doc != null ? BradeLia.Revit.Utilities.ElementSelections.GetElements(doc, UIDoc.Selection.GetElementIds()) : null;
          value = elements != null && elements.Any((Element el) => el is DirectShape shape && DirectShapeControl.Utils.HangerUtils.IsHanger(shape)) ? ElementsSource.Selection : DefaultElementsSource;
        }
        // Clears the base state and queues ResetAll on the old controller before any new
        // controller is set up.
        Reset();
        _hangersSource = value;
        if (_hangersSource != ElementsSource.None)
        {
          // Queued, so the new ViewsController is created only when Revit processes the event. The
          // ReloadHangers call that follows runs immediately and does not wait for it.
          externalEventHandler.Raise(Doc, SetViewControllerForActiveView);
          ReloadHangers();
          if (!_isDataLoaded)
          {
            // Raised once per instance, on the first non-None source.
            this.OnDataLoaded?.Invoke(this, EventArgs.Empty);
            _isDataLoaded = true;
          }
        }
        else
        {
          // With source None the list is emptied in place, so the existing view stays bound to the
          // same list instance.
          _hangers?.Clear();
          UpdateHangerView();
        }
        NotifyPropertyChanged(nameof (HangersSource));
      }
    }

    /// <summary>
    /// Evaluated lazily on each enumeration, so it reflects the selection at the time it is read,
    /// not when the property was fetched.
    /// </summary>
    public IEnumerable<DirectShape> SelectedDirectShapes
    {
      get
      {
        return SelectedHangers.Select((HangerParameter_ViewModel h) => h.DirectShape);
      }
    }

    public override ListCollectionView PackageFilterCollection
    {
      get
      {
        // Builds a fresh list on every get, one item per distinct package name and header pair,
        // relying on FilterListItem equality for Distinct. Items are sorted valid first, then by
        // SortValue. When _hangers is null the view wraps an empty list.
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => new FilterListItem(s.ReportHeader.PackageName, s.PackageName, true)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public override ListCollectionView QuantityFilterCollection
    {
      get
      {
        // Quantity is numeric, so it uses the single-value FilterListItem constructor rather than
        // getStringFilterItem.
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => new FilterListItem(s.ReportHeader.Quantity, true)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public override ListCollectionView HangerTypeFilterCollection
    {
      get
      {
        // Blank type values collapse into one "<Not Set>" entry through getStringFilterItem, which
        // hangerMatchFilters then treats as matching empty values.
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => getStringFilterItem(s.ReportHeader.Type)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public override ListCollectionView RodOverallSpanFilterCollection
    {
      get
      {
        // Same construction as the type filter: one distinct entry per span string, with blanks
        // shown as "<Not Set>".
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => getStringFilterItem(s.ReportHeader.RodOverallSpan)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public override ListCollectionView DescriptionFilterCollection
    {
      get
      {
        // One entry per distinct description; empty or whitespace descriptions share the "<Not
        // Set>" entry.
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => getStringFilterItem(s.ReportHeader.Description)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public override ListCollectionView AreaFilterCollection
    {
      get
      {
        // One entry per distinct area string, which lets the area assigned by SetArea be filtered
        // on.
        List<FilterListItem> source = _hangers?.Select((HangerParameter_ViewModel s) => getStringFilterItem(s.ReportHeader.Area)).Distinct()?.ToList<FilterListItem>();
        List<FilterListItem> filterListItemList = source;
        if (source == null)
          filterListItemList = new List<FilterListItem>();
        return new ListCollectionView(filterListItemList)
        {
          SortDescriptions = {
            new SortDescription("IsValid", ListSortDirection.Descending),
            new SortDescription("SortValue", ListSortDirection.Ascending)
          }
        };
      }
    }

    public System.Windows.Visibility SelectButtonVisibility => System.Windows.Visibility.Visible;

    /// <summary>
    /// Stored in the base class property bag through Get and SetNotify, so bindings are notified on
    /// every change. UpdateWindowMessage sets it together with WindowStateMessage.
    /// </summary>
    public bool WindowNeedsRefresh
    {
      get
      {
        return Get<bool>(nameof (WindowNeedsRefresh));
      }
      set
      {
        SetNotify(value, propertyName: nameof (WindowNeedsRefresh));
      }
    }

    public string WindowStateMessage
    {
      get
      {
        return Get<string>(nameof (WindowStateMessage));
      }
      set
      {
        SetNotify(value, propertyName: nameof (WindowStateMessage));
      }
    }

    private ProjectManagementContext ProjectManagementContext { get; set; }

    /// <summary>
    /// Resolved lazily from UIDoc the first time it is read and cached afterwards. Only
    /// RefreshManager, or the UIDocument constructor, replaces it with another document.
    /// </summary>
    private Document Doc
    {
      get
      {
        if (_doc == null)
          Doc = UIDoc?.Document;
        return _doc;
      }
      set
      {
        _doc = value;
      }
    }

    /// <summary>
    /// Falls back to the active UIDocument of the running Revit application and stays null when
    /// there is no application or open document.
    /// </summary>
    private UIDocument UIDoc
    {
      get
      {
        if (_uiDoc == null)
          UIDoc = RevitRunTime.UiApp?.ActiveUIDocument;
        return _uiDoc;
      }
      set
      {
        _uiDoc = value;
      }
    }

    /// <summary>
    /// Subscribes to view activation, so the list refreshes when the user switches views, and to
    /// document closing, which disposes this instance. It also builds the two external events and
    /// the generic handler.
    /// </summary>
    public HangerManager_RevitViewModel(
      UIControlledApplication uiControlApp,
      HangerManagerColumnFilterSettings columnFilterSettings)
      : base(columnFilterSettings)
    {
      uiControlApp.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(UiControlApp_ViewActivated);
      uiControlApp.ControlledApplication.DocumentClosing += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs>(ControlledApplication_DocumentClosing);
      InitializeProjectAndRefreshManagerExEvent = GetActionableEvent(new Action(InitializeProjectManagement), new Action(TryRefreshManager));
      SetAreaExEvent = GetActionableEvent(new Action(SetAreaParameter), new Action(NotifyHangerViewCollection));
      externalEventHandler = ObroLix.HELPERS.ExternalEventUtils.CreateExternalEventHandler();
    }

    /// <summary>
    /// Used where a UIDocument is already at hand. It sets no event subscriptions and leaves
    /// externalEventHandler and both ExternalEvent fields null.
    /// </summary>
    public HangerManager_RevitViewModel(
      UIDocument uiDoc,
      HangerManagerColumnFilterSettings columnFilterSettings)
      : base(columnFilterSettings)
    {
      UIDoc = uiDoc;
      Doc = uiDoc.Document;
      ScopeController = new BradeLia.Revit.Controllers.SelectionScopeController<HangerParameter_ViewModel>(uiDoc, new System.Func<Element, HangerParameter_ViewModel>(HangerParameter_ViewModel.Create), (System.Func<FilteredElementCollector, FilteredElementCollector>) (x => x.OfClass(typeof (DirectShape))));
    }

    /// <summary>
    /// Shows the report modally. GenerateReportViewModel yields null when the id no longer resolves
    /// to a DirectShape, and that null is passed to the dialog.
    /// </summary>
    public static void ShowReport(Document doc, HangerParameter_ViewModel parameterViewModel)
    {
      HangerReportDlg hangerReportDlg = new HangerReportDlg(HangerManager_RevitViewModel.GenerateReportViewModel(doc, parameterViewModel));
      ((Window) hangerReportDlg).ShowDialog();
    }

    public override void ApplyFilter(
      string propertyName,
      string columnName,
      IEnumerable<FilterListItem> filterSelectedItems)
    {
      // The base records the filter selection; the predicate is then rebuilt from all current
      // filters, and the filter-state bindings are refreshed.
      base.ApplyFilter(propertyName, columnName, filterSelectedItems);
      ApplyHangersFiltration();
      NotifyPropertyChanged("AppliedFilters");
      NotifyPropertyChanged("IsFilterApplied");
    }

    public override void Reset()
    {
      base.Reset();
      BradeLia.Revit.Controllers.ViewsController viewController = ViewController;
      // The controller is copied into a local first so that the queued lambda resets the
      // controller current at this moment, even if ViewController is replaced before Revit runs
      // the event.
      externalEventHandler.Raise(Doc, (System.Action) (() => viewController?.ResetAll(false, false)));
    }

    /// <summary>
    /// Lets the user pick hangers in the model. The previous selection and source are remembered so
    /// that a cancelled pick, which PickObjects reports by throwing, restores both in the catch
    /// block.
    /// </summary>
    public override void SelectInModel()
    {
      Selection selection = UIDoc?.Selection;
      ElementsSource hangersSource = HangersSource;
      List<ElementId> previousSelectionIds = selection.GetElementIds().ToList<ElementId>();
      try
      {
        Reset();
        // The Revit selection is emptied before picking, so only the newly picked elements end up
        // selected.
        selection.SetElementIds(new List<ElementId>());
        IList<Reference> pickedReferences = selection.PickObjects(ObjectType.Element, (ISelectionFilter) HangerFilter.GetInstance(false, DirectShapeControl.Model.Enums.HangerAssignmentTypes.MUlTIPLE), "Select hangers and click Finish.");
        if (pickedReferences.Any())
          selection.SetElementIds(pickedReferences.Select((Reference s) => s.ElementId).ToList<ElementId>());
        // Setting the source reloads the list through the setter. When the source changed, that
        // reload is enough; when it was already Selection, the list is reloaded again below.
        HangersSource = ElementsSource.Selection;
        if (HangersSource != hangersSource)
          return;
        this.ReloadHangers();
      }
      catch (Exception)
      {
        selection.SetElementIds(previousSelectionIds);
        HangersSource = hangersSource;
      }
    }

    public override ListSortDirection SortHangerView(
      ListSortDirection? sortDirection = ListSortDirection.Ascending,
      params string[] propertyNames)
    {
      // The base resolves the direction; each named property then sets its comparer inside
      // DeferRefresh, so the view re-sorts once. Each CustomSort assignment replaces the previous
      // one, so with several names the last one's comparer stays.
      ListSortDirection listSortDirection = base.SortHangerView(sortDirection, propertyNames);
      using (HangerView.DeferRefresh())
      {
        foreach (string propertyName in propertyNames)
          AssignCorrectPropertyComparer(propertyName, listSortDirection);
      }
      return listSortDirection;
    }

    public override void ShowHangerReport(IViewModel viewModel)
    {
      try
      {
        // Rows that are not hanger view models are ignored; errors from building or showing the
        // report are logged rather than shown to the user.
        if (!(viewModel is HangerParameter_ViewModel parameterViewModel))
          return;
        ShowReport(parameterViewModel);
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
      }
    }

    public override void AutoRename()
    {
      // Snapshot first, because RunAutoRename runs later from the queued event and reads the
      // snapshot, not the live selection.
      SelectedProcessedHangers = SelectedHangers;
      externalEventHandler.Raise(Doc, new System.Action(RunAutoRename));
    }

    public override void ExportPDF(IList selectedItems)
    {
      string commandName = "Export PDF";
      // When selectedItems is null this shows a message and returns null, and the export stops;
      // an empty list simply exports nothing.
      ICollection<HangerParameter_ViewModel> viewModels = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, commandName);
      if (viewModels == null)
        return;
      // The user picks an output folder; cancelling ends the export before anything is written.
      using (CommonOpenFileDialog commonFileDialog = new CommonOpenFileDialog())
      {
        commonFileDialog.IsFolderPicker = true;
        commonFileDialog.Title = "Select a folder, where PDFs will be saved";
        if (commonFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
          return;
        string directoryPath = commonFileDialog.FileName;
        // The progress total is the count of the raw selectedItems list, and the loop below
        // advances it once per hanger.
        using (ProgressForm progressForm = new ProgressForm("PDF Export", "PDF(s) are being exported", selectedItems.Count, true, true, true))
        {
          progressForm.Current = 0;
          ((Window) progressForm).Show();
          foreach (HangerParameter_ViewModel hanger in viewModels)
          {
            // A cancel returns from inside the using blocks, so the progress form is disposed,
            // already written PDFs remain, and the folder is not opened.
            if (progressForm.IsCancelled)
              return;
            string fileName = FileUtils.RemoveInvalidCharactersFromFileName(hanger.Name);
            string filePathWithoutExtension = Path.Combine(directoryPath, fileName);
            string pdfPath = filePathWithoutExtension + ".pdf";
            string xpsPath = filePathWithoutExtension + ".xps";
            // Removes any XPS left from an earlier run so the new XpsDocument starts empty;
            // File.Delete does not throw when the file is absent.
            File.Delete(xpsPath);
            // The dialog is shown fully transparent and closed straight away so that its visual
            // tree is created and the named report controls can be found below.
            HangerReportDlg hangerReportDlg = new HangerReportDlg(GenerateReportViewModel(hanger));
            ((UIElement) hangerReportDlg).Opacity = 0.0;
            ((Window) hangerReportDlg).Show();
            ((Window) hangerReportDlg).Close();
            // GetControl detaches the report content from the dialog so it can be re-parented into
            // the printable page.
            HangerReportContent reportContent = GetControl<HangerReportContent>((FrameworkElement) hangerReportDlg, "hangerReportContent");
            // Fixes the content's proportions before the page is sized from it.
            reportContent.ApplyAspectRatio(0.6470588235294118);
            Border reportBorder = GetControl<Border>((FrameworkElement) reportContent, "hangerReportBorder");
            FixedPage fixedPage = GetFixedPage(reportBorder);
            // The page is written to XPS first; XpsConverter then turns that file into the PDF,
            // and the intermediate XPS is deleted.
            using (XpsDocument xpsDocument = new XpsDocument(xpsPath, FileAccess.ReadWrite))
              XpsDocument.CreateXpsDocumentWriter(xpsDocument).Write(fixedPage);
            XpsConverter.Convert(xpsPath, pdfPath, 0);
            File.Delete(xpsPath);
            // Detaches the report visual from the finished page after each hanger is written.
            fixedPage.Children.Clear();
            progressForm.Increment();
          }
          ((Window) progressForm).Close();
          // Opens the output folder only after the loop finishes, which a cancel skips.
          Process.Start("explorer.exe", directoryPath);
        }
      }
    }

    /// <summary>
    /// Groups the report view models by serializer setting and writes one CSV file per group, with
    /// a header line followed by one line per hanger in that group.
    /// </summary>
    public override void ExportCSV(IList selectedItems)
    {
      ICollection<HangerParameter_ViewModel> viewModels = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, "Export CSV");
      if (viewModels == null)
        return;
      List<IHangerReportDlg_ViewModel> dlgViewModels = new List<IHangerReportDlg_ViewModel>();
      foreach (HangerParameter_ViewModel hanger in viewModels)
      {
        IHangerReportDlg_ViewModel reportDlgViewModel = GenerateReportViewModel(hanger);
        dlgViewModels.Add(reportDlgViewModel);
      }
      string str = string.Empty;
      foreach (KeyValuePair<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>> serializingSetting in HangerReportSerializingSettings.GetSerializingSettings(dlgViewModels))
      {
        IHangerReportSerializingSettings key = serializingSetting.Key;
        string saveFileFilter = "CSV Files (*.csv)|*.csv";
        string saveFileTitle = "Specify " + key.Description + " hanger file name";
        string filePath = GetFilePath(saveFileFilter, saveFileTitle);
        // Cancelling any save prompt stops the export; files already written for earlier groups
        // stay on disk, and the folder is not opened.
        if (filePath.IsNullOrEmpty())
          return;
        List<string> contents = new List<string>()
        {
          key.GetHeader()
        };
        foreach (IHangerReportDlg_ViewModel reportDlgViewModel in serializingSetting.Value)
          contents.Add(reportDlgViewModel.ToCSV(key));
        File.WriteAllLines(filePath, contents);
        // Only the folder of the last saved file is opened at the end.
        str = Path.GetDirectoryName(filePath);
      }
      Process.Start("explorer.exe", str);
    }

    /// <summary>
    /// Builds BOM tabs followed by per-hanger tabs from the export service that
    /// InitializeProjectManagement creates, and saves them in one workbook.
    /// </summary>
    public override void ExportExcel(IList selectedItems)
    {
      ICollection<HangerParameter_ViewModel> hangerParameterViewModels = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(selectedItems, "Export Excel");
      if (hangerParameterViewModels == null)
        return;
      IEnumerable<Tab> bomTabs = _excelExportService.ExportBOMToExcel(hangerParameterViewModels);
      IEnumerable<Tab> hangerTabs = _excelExportService.ExportHangersToExcel(hangerParameterViewModels);
      IEnumerable<Tab> tabs = bomTabs.Concat<Tab>(hangerTabs);
      string saveFileFilter = "Excel Files (*.xls)|*.xlsx";
      string saveFileTitle = "Specify report.xlsx hanger file name";
      string filePath = GetFilePath(saveFileFilter, saveFileTitle);
      if (filePath.IsNullOrEmpty())
        return;
      // The workbook is saved first; its columns are then auto-fitted in the saved file before it
      // is opened.
      WorkbookBuilder.SaveWorkbook(filePath, tabs);
      WorkbookBuilder.AutoFitColumns(filePath);
      TryOpenSavedWorkbook(filePath);
    }

    public override void ShowHangerSettings()
    {
      externalEventHandler.Raise(this.Doc, new System.Action(this.RunShowHangerSettings));
    }

    /// <summary>
    /// Rebinds to whichever document is active now, so switching documents is picked up, then
    /// queues initialization and refresh. Any exception, such as a missing active document, is
    /// logged.
    /// </summary>
    public override void RefreshManager()
    {
      try
      {
        UIDoc = RevitRunTime.UiApp?.ActiveUIDocument;
        Doc = UIDoc.Document;
        InitializeProjectAndRefreshManagerExEvent.Raise();
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
      }
    }

    /// <summary>
    /// Only refreshes the bound view; the list contents are left as they are.
    /// </summary>
    public override void ClearItems()
    {
      UpdateHangerView();
    }

    public override void ScopeBoxReset()
    {
      // Queued because removing the section box changes the view and must run in API context;
      // nothing happens when no controller exists.
      externalEventHandler.Raise(Doc, (System.Action) (() => ViewController?.ResetSectionBox()));
    }

    public override void ScopeBoxSelection()
    {
      // Isolate, ghost and scope-box selection all run the same routine, and
      // UpdateVisibilityGraphics applies whichever of the IsIsolated, IsGhosted and IsScopeBoxed
      // modes are on.
      externalEventHandler.Raise(Doc, new System.Action(UpdateVisibilityGraphicsByActionBtn));
    }

    public void ClearSelection()
    {
      this.Reset();
    }

    public override void GhostReset()
    {
      // Removes the ghosting applied by VisibilityGhost through the controller; nothing happens
      // when none exists.
      externalEventHandler.Raise(Doc, (System.Action) (() => ViewController?.ResetGhost(false, false)));
    }

    public override void GhostSelection()
    {
      externalEventHandler.Raise(Doc, new System.Action(UpdateVisibilityGraphicsByActionBtn));
    }

    public override void IsolateReset()
    {
      // Undoes isolation on the controller's view; nothing happens when none exists.
      externalEventHandler.Raise(Doc, (System.Action) (() => ViewController?.ResetIsolate(false)));
    }

    public override void IsolateSelection()
    {
      externalEventHandler.Raise(Doc, new System.Action(UpdateVisibilityGraphicsByActionBtn));
    }

    /// <summary>
    /// Selects in Revit every element behind the selected rows, including all identical hangers a
    /// grouped row stands for, after switching to a view that contains them if needed.
    /// </summary>
    public override void SelectInView()
    {
      HashSet<ElementId> elementIds = new HashSet<ElementId>(GetFullListOfSelectedHangers().Select((HangerParameter_ViewModel h) => h.Id));
      // Stops when nothing is selected or when the user declines, or no view is found for, the
      // view switch.
      if (elementIds?.Count <= 0 || !ChangeActiveView(elementIds.ToList<ElementId>()))
        return;
      // Clearing first makes the new set replace the old selection rather than merge with it.
      UIDoc.Selection.SetElementIds(new List<ElementId>());
      UIDoc.Selection.SetElementIds(elementIds);
      // In assembly views the selection is set, but visibility graphics and zooming are skipped.
      if (UIDoc.ActiveView.IsAssemblyView)
        return;
      // Limits the ids to elements the active view actually contains, so ShowElements_Safe
      // receives only elements visible there.
      List<ElementId> idsInActiveView = new FilteredElementCollector(UIDoc.Document, UIDoc.ActiveView.Id).ToElementIds().Where<ElementId>(new System.Func<ElementId, bool>(elementIds.Contains)).ToList<ElementId>();
      UpdateVisibilityGraphics((IEnumerable<HangerParameter_ViewModel>) null);
      UIDoc.ShowElements_Safe(idsInActiveView);
    }

    /// <summary>
    /// Does nothing unless at least one display mode is on. With no hangers passed, or an empty
    /// set, it uses the selected rows' DirectShapes. All enabled modes are applied inside one
    /// transaction.
    /// </summary>
    public override void UpdateVisibilityGraphics(IEnumerable<HangerParameter_ViewModel> hangers = null)
    {
      if (!IsIsolated && !IsGhosted && !IsScopeBoxed)
        return;
      List<DirectShape> directShapes = hangers == null || !hangers.Any<HangerParameter_ViewModel>() ? SelectedDirectShapes.ToList<DirectShape>() : hangers.Select((HangerParameter_ViewModel h) => h.DirectShape).ToList<DirectShape>();
      Doc.WrapInTransaction((System.Action) (() =>
      {
        if (IsIsolated)
        {
          ViewsController viewController = ViewController;
          if (viewController != null)
            viewController.VisibilityIsolate<DirectShape>(directShapes);
        }
        if (IsGhosted)
        {
          ViewsController viewController = ViewController;
          if (viewController != null)
            viewController.VisibilityGhost<DirectShape>(directShapes);
        }
        if (!IsScopeBoxed)
          return;
        ViewsController viewController1 = ViewController;
        if (viewController1 == null)
          return;
        viewController1.SetSectionBox<DirectShape>(directShapes);
      }), "Update Visibility Graphics");
      NotifyPropertyChanged("SelectedHangersCount");
    }

    public override void CreatePackage()
    {
      // Needs a loaded job; without ProjectManagementContext.Job the method returns. A null
      // package from PackageManager ends it without changes.
      if (!(this.ProjectManagementContext.Job?.Id is int id))
        return;
      PriraFen.Controllers_2_5.Package newPackage = PackageManager.CreatePackage(id);
      if (newPackage == null)
        return;
      // The new package is added to the context and to the checkbox list, and SetPackageData then
      // assigns it to the selected hangers.
      this.ProjectManagementContext.Packages.Add(newPackage);
      this.CurrentPackages.Add(new CheckBoxPackageViewModel(newPackage.PackageName, newPackage.Id.ToString()));
      this.SetPackageData(newPackage.Id.ToString());
      this.NotifyPropertyChanged("AvailablePackagesCollection");
    }

    public override void SetPackageData(string packageId)
    {
      // Package ids arrive as strings; a value that is not an integer is ignored and nothing is
      // queued.
      if (!int.TryParse(packageId, out var result))
        return;
      this.ProjectManagementContext.SetPackage(result);
      externalEventHandler.Raise(this.Doc, new System.Action(this.SynchronizeSelectedHangersPackage));
    }

    public override void ReselectHangers(IEnumerable<HangerParameter_ViewModel> hangers)
    {
      this.ReselectHangers(hangers.Select<HangerParameter_ViewModel, ElementId>(h => h.Id));
    }

    public override void SetArea(string area)
    {
      // The snapshot is taken before base.SetArea so the queued SetAreaParameter writes the rows
      // that were selected when the area was chosen.
      SelectedProcessedHangers = SelectedHangers;
      base.SetArea(area);
      SetAreaExEvent.Raise();
    }

    /// <summary>
    /// With no elements the banner is cleared. Otherwise every row equal to a row of a changed
    /// element is flagged NeedsUpdate; for example, a change to one of three identical hangers
    /// flags all three rows. The banner is shown only when some row matched, and an existing
    /// message is left as it is otherwise.
    /// </summary>
    public void UpdateWindowMessage(IEnumerable<DirectShape> elements = null)
    {
      List<ElementId> elementIds = elements?.Select((DirectShape el) => el.Id).ToList<ElementId>();
      if (elementIds == null || !elementIds.Any<ElementId>())
      {
        WindowStateMessage = string.Empty;
        WindowNeedsRefresh = false;
      }
      else
      {
        List<HangerParameter_ViewModel> affectedHangers = _hangers.Where<HangerParameter_ViewModel>(h => elementIds.Contains(h.DirectShape.Id)).ToList<HangerParameter_ViewModel>();
        foreach (HangerParameter_ViewModel hanger in affectedHangers)
        {
          foreach (HangerParameter_ViewModel hangerParameterViewModel in _hangers.Where<HangerParameter_ViewModel>(h => h.Equals(hanger)))
            hangerParameterViewModel.NeedsUpdate = true;
        }
        if (!affectedHangers.Any())
          return;
        WindowStateMessage = "Some hangers were modified, please press \"Refresh\" button.";
        WindowNeedsRefresh = true;
      }
    }

    /// <summary>
    /// Scans every DirectShape in the document, keeps hangers, and counts those equal to the given
    /// row; the hanger itself is counted when it is still in the model.
    /// </summary>
    public static int GetSimilarHangersNumber(
      Document doc,
      HangerParameter_ViewModel parameterViewModel)
    {
      return new FilteredElementCollector(doc).OfClass(typeof (DirectShape)).Cast<DirectShape>().Where<DirectShape>(shape => DirectShapeControl.Utils.HangerUtils.IsHanger(shape)).Select<DirectShape, HangerParameter_ViewModel>(shape => HangerParameter_ViewModel.Create(shape, false)).Where<HangerParameter_ViewModel>(h => h.Equals(parameterViewModel)).Count<HangerParameter_ViewModel>();
    }

    public override void UpdateVisibilityGraphics(IEnumerable<object> hangers = null)
    {
      // Queued so the base implementation runs in API context where transactions are allowed.
      externalEventHandler.Raise(Doc, (System.Action) (() => base.UpdateVisibilityGraphics(hangers)));
    }

    public override void Dispose()
    {
      base.Dispose();
      // Setting the controller to null also raises the ViewController and IsScopeBoxable
      // notifications.
      ViewController?.Dispose();
      ViewController = null;
    }

    public void ResetSource()
    {
      // Writes the field directly, bypassing the setter, so no reload, reset or notification
      // happens.
      _hangersSource = ElementsSource.ActiveView;
    }

    protected override void ApplyHangersFiltration()
    {
      // The selected ids are read before the filter is replaced, so rows still visible afterwards
      // can be marked selected again.
      HashSet<ElementId> elementIds = SelectedHangerIds;
      // Rows that are not hanger view models always pass; hangers must pass the distinct filter,
      // the name search and every column filter.
      _hangerView.Filter = (Predicate<object>) (viewItem => !(viewItem is HangerParameter_ViewModel parameterViewModel) || DistinctFilter(parameterViewModel) && hangerMatchSearch(parameterViewModel) && hangerMatchFilters(parameterViewModel));
      ReselectHangers((IEnumerable<ElementId>) elementIds);
      UpdateHangerView();
    }

    protected override void ReloadHangers()
    {
      // Nothing is loaded without a document or when the source is None.
      if (Doc == null || HangersSource == ElementsSource.None)
        return;
      _ = SelectedHangerIds;
      // The existing list instance is cleared and refilled rather than replaced, keeping the
      // default collection view bound to it; rows for which Create returns null are skipped.
      if (_hangers != null)
        _hangers.Clear();
      IEnumerable<HangerParameter_ViewModel> collection = GetDirectShapes().Select<DirectShape, HangerParameter_ViewModel>(new System.Func<DirectShape, HangerParameter_ViewModel>(HangerParameter_ViewModel.Create)).Where<HangerParameter_ViewModel>((Func<HangerParameter_ViewModel, bool>) (h => h != null));
      if (_hangers == null)
        _hangers = new List<HangerParameter_ViewModel>();
      _hangers.AddRange(collection);
      // Quantities are recomputed over the new rows before the view is refreshed.
      CalculateQuantity();
      UpdateHangerView();
    }

    private void UiControlApp_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
    {
      // Refreshes only while the hanger manager pane is shown, so hidden panes do no work on each
      // view switch.
      DockablePaneId id = new DockablePaneId(new Guid(DirectShapeControl.Static.Constants.UI.HANGER_MANAGER_ID));
      DockablePane pane = RevitRunTime.UiApp?.GetDockablePane(id);
      if (!(pane != null && pane.IsShown()))
        return;
      RefreshManager();
    }

    private void SetAreaParameter()
    {
      // Writes each row's header area into the area parameter in one transaction, then clears the
      // snapshot taken by SetArea.
      Doc.WrapInTransaction((System.Action) (() =>
      {
        foreach (HangerParameter_ViewModel processedHanger in SelectedProcessedHangers)
          processedHanger.DirectShape.get_Parameter(PropDefs.BIMPro.m_area.Guid).Set(processedHanger.ReportHeader.Area);
        SelectedProcessedHangers.Clear();
      }), "Set Hanger area");
    }

    private void SetViewControllerForActiveView()
    {
      // Skipped when there is no active view, for example before a document is open.
      if (UIDoc?.ActiveView == null)
        return;
      SetViewController();
    }

    private void SetViewController()
    {
      // For the ActiveView source the controller is tied to that view; for other sources it is
      // created from the document alone.
      if (HangersSource == ElementsSource.ActiveView)
        ViewController = new BradeLia.Revit.Controllers.ViewsController(UIDoc, UIDoc.ActiveView);
      else
        ViewController = new BradeLia.Revit.Controllers.ViewsController(UIDoc);
    }

    private ExternalEvent GetActionableEvent(System.Action action, System.Action onCompleted = null)
    {
      return DirectShapeRevitManagement.Utils.ExternalEventUtils.CreateActionableExternalEvent(action, onCompleted);
    }

    private List<DirectShape> GetDirectShapes()
    {
      // Selection reads the current Revit selection, ActiveView collects hangers visible in that
      // view, and any other source collects every hanger in the document.
      if (HangersSource == ElementsSource.Selection)
        return DirectShapeControl.Utils.HangerUtils.GetDirectShapeHangersSelectedInView(UIDoc);
      return HangersSource == ElementsSource.ActiveView ? DirectShapeControl.Utils.HangerUtils.GetAllDirectShapeHangersInView(Doc, UIDoc.ActiveView) : DirectShapeControl.Utils.HangerUtils.GetAllDirectShapeHangers(Doc);
    }

    /// <summary>
    /// Finds a named child, removes it from its parent so it can be placed in another tree, and
    /// copies the DataContext because a detached element no longer inherits it.
    /// </summary>
    private T GetControl<T>(FrameworkElement element, string controlName)
      where T : FrameworkElement
    {
      T child = element.FindChild<T>(controlName);
      child.Parent.RemoveChild((UIElement) child);
      child.DataContext = element.DataContext;
      return child;
    }

    /// <summary>
    /// Moves the border's content into a fill-stretched Viewbox inside a Grid on a new FixedPage.
    /// After a measure pass with unlimited space, the child's actual size is copied to the child
    /// width, the grid and the page.
    /// </summary>
    private FixedPage GetFixedPage(Border border)
    {
      FrameworkElement child = border.Child as FrameworkElement;
      border.RemoveChild((UIElement) child);
      child.DataContext = border.DataContext;
      Viewbox viewbox = new Viewbox();
      viewbox.Stretch = Stretch.Fill;
      viewbox.Child = (UIElement) child;
      System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();
      grid.Children.Add((UIElement) viewbox);
      FrameworkElement frameworkElement = (FrameworkElement) new FixedPage()
      {
        Children = {
          (UIElement) grid
        }
      };
      frameworkElement.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
      double actualHeight = child.ActualHeight;
      double actualWidth = child.ActualWidth;
      child.Width = actualWidth;
      grid.Height = actualHeight;
      grid.Width = actualWidth;
      frameworkElement.Height = actualHeight;
      frameworkElement.Width = actualWidth;
      return (FixedPage) frameworkElement;
    }

    private void ShowReport(HangerParameter_ViewModel parameterViewModel)
    {
      HangerManager_RevitViewModel.ShowReport(Doc, parameterViewModel);
    }

    private IHangerReportDlg_ViewModel GenerateReportViewModel(
      HangerParameter_ViewModel viewModel)
    {
      return HangerManager_RevitViewModel.GenerateReportViewModel(Doc, viewModel);
    }

    /// <summary>
    /// Returns an empty string on cancel, which every caller treats as a request to stop.
    /// </summary>
    private string GetFilePath(string saveFileFilter, string saveFileTitle)
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.Filter = saveFileFilter;
        saveFileDialog.FilterIndex = 1;
        saveFileDialog.Title = saveFileTitle;
        return saveFileDialog.ShowDialog() != DialogResult.OK ? string.Empty : saveFileDialog.FileName;
      }
    }

    private static IHangerReportDlg_ViewModel GenerateReportViewModel(
      Document doc,
      HangerParameter_ViewModel hangerParamVM)
    {
      // Null when the id no longer resolves to a DirectShape, for example after the element was
      // deleted.
      if (!(doc.GetElement(hangerParamVM.Id) is DirectShape element))
        return (IHangerReportDlg_ViewModel) null;
      IHangerReportDlg_RevitViewModel dlgRevitViewModel = DirectShapeRevitManagement.ViewModel.HangerReportDlg_RevitViewModel.Create(hangerParamVM);
      dlgRevitViewModel.InitializeViewModel(element, hangerParamVM);
      return dlgRevitViewModel;
    }

    private ICollection<T> GetSelectedItemsWithErrorsHandling<T>(IEnumerable items, string commandName)
    {
      // A null list shows a message and yields null, which makes callers stop; items that are not
      // of type T are dropped silently.
      List<T> objList = items != null ? items.OfType<T>().ToList<T>() : (List<T>) null;
      if (objList == null)
        System.Windows.MessageBox.Show("You should select at least one row to use this feature.", "Hanger Manager - " + commandName);
      return objList;
    }

    private FilterListItem getStringFilterItem(string propertyValue)
    {
      // Blank or whitespace values map to a null-valued "<Not Set>" item, so they can be matched
      // against empty header values.
      return !string.IsNullOrWhiteSpace(propertyValue) ? new FilterListItem(propertyValue, true) : new FilterListItem(null, "<Not Set>", true);
    }

    /// <summary>
    /// Each filter is matched to a public ReportHeader property by name; filters with no items or
    /// no matching property are skipped. A blank value passes when the filter includes a blank
    /// item, a bool is compared as a bool, and anything else must Equal one item. For example, an
    /// Area filter of "A1" and "&lt;Not Set&gt;" keeps areas "A1" and blank, and drops "A2".
    /// </summary>
    private bool hangerMatchFilters(HangerParameter_ViewModel hanger)
    {
      bool matchesAll = true;
      ReportHeader reportHeader = hanger.ReportHeader;
      PropertyInfo[] properties = typeof (ReportHeader).GetProperties(BindingFlags.Instance | BindingFlags.Public);
      foreach (KeyValuePair<FilterLineItem, IEnumerable<FilterListItem>> filter in Filters)
      {
        PropertyInfo propertyInfo = properties.FirstOrDefault<PropertyInfo>(p => p.Name == filter.Key.PropertyName);
        if (propertyInfo != null && filter.Value.Any<FilterListItem>())
        {
          object propertyValue = propertyInfo.GetValue(reportHeader);
          if ((propertyValue == null || propertyInfo.PropertyType == typeof (string) && string.IsNullOrWhiteSpace(propertyValue as string)) && filter.Value.Any<FilterListItem>(listItem => listItem.Value == null || listItem.Value.GetType() == typeof (string) && string.IsNullOrWhiteSpace(listItem.Value as string)))
            continue;
          else if (propertyValue != null && propertyValue is bool && filter.Value.All<FilterListItem>(p => p.Value is bool))
            matchesAll = matchesAll && filter.Value.Any<FilterListItem>(listItem => (bool) listItem.Value == (bool) propertyValue);
          else
            matchesAll = matchesAll && filter.Value.Any<FilterListItem>(listItem => listItem.Value != null && listItem.Value.Equals(propertyValue));
        }
      }
      return matchesAll;
    }

    private bool hangerMatchSearch(HangerParameter_ViewModel parameterViewModel)
    {
      // An empty search matches every row; otherwise the name must contain the text, ignoring
      // case.
      return string.IsNullOrEmpty(SearchText) || parameterViewModel.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase);
    }

    private bool ChangeActiveView(List<ElementId> ids)
    {
      // Returns true without changes when the scope controller reports that the active view
      // already holds the ids.
      if (this.ScopeController.IsViewContatinsTargetElements(UIDoc.ActiveView.Id.GetValue_Integer(), ids))
        return true;
      int containsElements = this.ScopeController.GetViewIdThatContainsElements(ids);
      Element targetView = UIDoc.Document.GetElement(BradeLia.Revit.Utilities.ElementIdUtils.New(containsElements));
      // No view containing the elements means the selection cannot be shown, so false is returned.
      if (targetView == null)
        return false;
      global::BRADELIA.WPF.Dialogs.BradeLiaMessageDlg messageDlg = new global::BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Switching to 3D View", "To select hangers, we need to move you to a 3D view where these elements are visible", "Switching to 3D View", "Proceed?", (string) null, (string) null, (string) null, (System.Action) null), false, TextAlignment.Center);
      messageDlg.ShowDialog();
      // A closed dialog gives a null result, which counts as a refusal.
      if (!messageDlg.DialogResult.GetValueOrDefault())
        return false;
      // The old view's display state is reset before a controller for the target view is created
      // and that view is made active.
      this.Reset();
      this.ViewController = new BradeLia.Revit.Controllers.ViewsController(UIDoc, targetView as Autodesk.Revit.DB.View);
      UIDoc.ActiveView = targetView as Autodesk.Revit.DB.View;
      return true;
    }

    private void UpdateHangerView()
    {
      // When the list is null the view is neither created nor refreshed, so bindings keep
      // showing the previous state.
      if (this._hangers == null)
        return;
      // The view is created once, on the first update with a non-null list, with the
      // literal-numeric name sort and the distinct filter.
      if (_hangerView == null)
      {
        this._hangerView = CollectionViewSource.GetDefaultView(this._hangers);
        HangerView.CustomSort = new DirectShapeManagement.Comparers.LiteralNumericalComparer(ListSortDirection.Ascending);
        HangerView.Filter = new Predicate<object>(DistinctFilter);
        // The saved grouping is applied to the new view, as the Group by Package box shows it.
        ToggleGrouping();
      }
      // Called without elements, so every list update also clears the refresh banner.
      UpdateWindowMessage();
      NotifyPropertyChanged("HangerView", (Action) (() => HangerView.Refresh()));
      NotifyPropertyChanged("HangersSource");
      NotifyPropertyChanged("AtLeastOneHangerSelected");
    }

    private void UpdateVisibilityGraphicsByActionBtn()
    {
      // Applies the display modes only once the selected elements are in the active view; if
      // switching is refused or impossible, everything is reset.
      if (ChangeActiveView(SelectedHangers.Select<HangerParameter_ViewModel, ElementId>(a => a.Id).ToList<ElementId>()))
        UpdateVisibilityGraphics((IEnumerable<HangerParameter_ViewModel>) null);
      else
        Reset();
    }

    private IEnumerable<HangerParameter_ViewModel> GetFullListOfSelectedHangers()
    {
      return SelectedHangers.SelectMany<HangerParameter_ViewModel, HangerParameter_ViewModel>(new Func<HangerParameter_ViewModel, IEnumerable<HangerParameter_ViewModel>>(GetFullListOfHangers));
    }

    private IEnumerable<HangerParameter_ViewModel> GetFullListOfHangers(
      HangerParameter_ViewModel hanger)
    {
      // A row with quantity 1 stands for itself; otherwise every equal row in _hangers is
      // returned, for example three rows for a quantity of 3.
      return hanger.ReportHeader.Quantity == 1 ? (IEnumerable<HangerParameter_ViewModel>) new List<HangerParameter_ViewModel>()
      {
        hanger
      } : _hangers.Where<HangerParameter_ViewModel>(h => h.Equals(hanger));
    }

    private void ReselectHangers(IEnumerable<ElementId> hangerIds)
    {
      // Null or empty input changes nothing. Matching rows are only set to selected and no other
      // row is cleared.
      if (hangerIds.IsNullOrEmpty<ElementId>())
        return;
      HangerView.ToggleCollectionEditing();
      NotifyPropertyChanged("HangerView", (Action) (() => HangerView.Refresh()));
      foreach (HangerParameter_ViewModel hanger in _hangers)
      {
        if (hangerIds.Contains<ElementId>(hanger.Id))
          hanger.Selected = true;
      }
      NotifyBindings();
      NotifyFilters();
    }

    private void RunAutoRename()
    {
      // Uses the snapshot taken by AutoRename; nothing happens when it is null or empty.
      List<HangerParameter_ViewModel> parameterViewModelList = SelectedProcessedHangers;
      if (parameterViewModelList.IsNullOrEmpty<HangerParameter_ViewModel>())
        return;
      try
      {
        string commandName = "Auto rename";
        ICollection<HangerParameter_ViewModel> viewModels = GetSelectedItemsWithErrorsHandling<HangerParameter_ViewModel>(SelectedProcessedHangers, commandName);
        // Every loaded row equal to a selected one is renamed, so identical hangers keep one
        // shared name.
        List<HangerParameter_ViewModel> hangersToRename = _hangers.Where<HangerParameter_ViewModel>(x => viewModels.Any<HangerParameter_ViewModel>(y => y.Equals(x))).ToList<HangerParameter_ViewModel>();
        List<HangerParameter_ViewModel> hangersToRecount = new List<HangerParameter_ViewModel>();
        List<HangerParameter_ViewModel> renamedHangers = HangerNamesCreator.Rename(Doc, hangersToRename).ToList<HangerParameter_ViewModel>();
        hangersToRecount.AddRange(renamedHangers);
        // Quantities are recomputed only for the renamed rows, and the original rows are then
        // selected again.
        CalculateQuantity(hangersToRecount);
        this.ReselectHangers((IEnumerable<HangerParameter_ViewModel>) parameterViewModelList);
        SelectedProcessedHangers.Clear();
        UpdateHangerView();
        // The pane (HangerManagerDlgDockable) subscribes to OnSelectAllTriggered; with no
        // subscriber this would throw, and the catch below would report a failed rename.
        this.OnSelectAllTriggered(this, new EventArgs());
      }
      catch (Exception ex)
      {
        Autodesk.Revit.UI.TaskDialog.Show("Auto Rename", "Auto Rename has been failed");
        Log.Instance.Error(ex);
      }
    }

    private void RunShowHangerSettings()
    {
      // Opens the naming settings modally from the queued event so the dialog can work on the
      // document.
      HangerNamingDlg hangerNamingDlg = new HangerNamingDlg((IHangerNamingViewModel) new HangerNamingRevit_ViewModel(this.Doc));
      hangerNamingDlg.ShowDialog();
    }

    private void AssignCorrectPropertyComparer(string propertyName, ListSortDirection sortDirection)
    {
      ListCollectionView hangerView = HangerView;
      // Names sort in literal-numeric order, and every other property uses the property comparer
      // for the given direction.
      IComparer comparer = propertyName == "Name" ? (IComparer) new DirectShapeManagement.Comparers.LiteralNumericalComparer(sortDirection) : (IComparer) new DirectShapeRevitManagement.Comparers.HangerPropertyComparer(propertyName, sortDirection);
      hangerView.CustomSort = comparer;
    }

    private void RefreshCurrentPackages()
    {
      IEnumerable<CheckBoxPackageViewModel> source = this.ProjectManagementContext.Packages.Select<PriraFen.Controllers_2_5.Package, CheckBoxPackageViewModel>(p => new CheckBoxPackageViewModel(p));
      // When the context has no packages the current list is left unchanged rather than emptied.
      if (source.IsNullOrEmpty<CheckBoxPackageViewModel>())
        return;
      this.CurrentPackages.Clear();
      this.CurrentPackages.AddRange<CheckBoxPackageViewModel>(source);
      this.NotifyPropertyChanged("AvailablePackagesCollection");
      this.NotifyPropertyChanged("CurrentPackagesView", (System.Action) (() => this.CurrentPackagesView.Refresh()));
    }

    private bool ValidateJob()
    {
      // A loaded job is enough; otherwise CommandHelpers checks the document for one.
      return this.ProjectManagementContext?.Job != null || CommandHelpers.ValidateJob(this.UIDoc);
    }

    public override bool ValidateJobForPackageSelection()
    {
      // Without a job it queues initialization and returns false, so the caller has to try again
      // once the event has run.
      if (this.ProjectManagementContext?.Job != null)
        return true;
      this.externalEventHandler.Raise(this.Doc, new System.Action(this.InitializeProjectManagement));
      return false;
    }

    private void InitializeProjectManagement()
    {
      // Stops when no job can be validated, leaving the context, scope controller and export
      // service as they were.
      if (!this.ValidateJob())
        return;
      this.ProjectManagementContext = new ProjectManagementContext(this.Doc);
      // The job id is read from the project's extensible storage through
      // BimProExtensibleStorageManager.
      this.ProjectManagementContext.SetJob(ObroLix.HELPERS.Application.BimProExtensibleStorageManager.JobId);
      this.ScopeController = new BradeLia.Revit.Controllers.SelectionScopeController<HangerParameter_ViewModel>(this.UIDoc, new Func<Element, HangerParameter_ViewModel>(HangerParameter_ViewModel.Create), (Func<FilteredElementCollector, FilteredElementCollector>) (x => x.OfClass(typeof (DirectShape))));
      this.RefreshCurrentPackages();
      this._excelExportService = new ExcelExportService(this.ProjectManagementContext);
    }

    private void SynchronizeSelectedHangersPackage()
    {
      // Every selected row is edited inside one transaction. Rows are deselected, their header and
      // package id updated, and the package parameters written to the DirectShape; the edit is
      // committed after the transaction and the view refreshed.
      PriraFen.Controllers_2_5.Package package = this.ProjectManagementContext.Package;
      IEditableCollectionView editableCollectionView = this.HangerView;
      this.Doc.WrapInTransaction((System.Action) (() =>
      {
        foreach (HangerParameter_ViewModel hangerParameterViewModel in this.SelectedHangers)
        {
          editableCollectionView.EditItem(hangerParameterViewModel);
          hangerParameterViewModel.Selected = false;
          hangerParameterViewModel.ReportHeader.PackageName = package.PackageName;
          hangerParameterViewModel.PackageId = package.Id.ToString();
          package.UpdatePackageParameters(hangerParameterViewModel.DirectShape);
        }
      }), "Update package");
      editableCollectionView.CommitEdit();
      this.HangerView.Refresh();
      this.NotifyPropertyChanged("HangerView");
      this.NotifyPropertyChanged("PackageFilterCollection");
    }

    private void TryRefreshManager()
    {
      // Runs as the completion of the initialization event and refreshes only when parameters are
      // current and a job has been loaded.
      if (!this.ParametersUpToDate() || this.ProjectManagementContext?.Job == null)
        return;
      base.RefreshManager();
    }

    private bool ParametersUpToDate()
    {
      // When parameters are out of date the model maintenance UI opens, and the check is repeated
      // after it.
      if (ModelMaintenanceUtils.ParametersUpToDate(this.Doc))
        return true;
      ModelMaintenanceManager.OpenModelMaintenance(this.Doc);
      return ModelMaintenanceUtils.ParametersUpToDate(this.Doc);
    }

    private void TryOpenSavedWorkbook(string filePath)
    {
      try
      {
        // Opens the workbook with its associated application; if that fails, for example with no
        // associated program, the folder is opened instead.
        Process.Start(new ProcessStartInfo()
        {
          FileName = filePath,
          UseShellExecute = true
        });
      }
      catch (Exception)
      {
        string directoryName = Path.GetDirectoryName(filePath);
        Process.Start("explorer.exe", directoryName);
      }
    }

    private void ControlledApplication_DocumentClosing(
      object sender,
      Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
    {
      // Disposes on every document-closing event, without checking which document is closing.
      Dispose();
    }
  }
}
