/*
 * Hosts the hanger health-check dockable pane. CreateDockablePane registers one static view model
 * with Revit at startup and routes its scan-mode, select and fix events back into this class. A
 * scan collects element ids for the chosen mode and keeps only DirectShapes that HangerUtils
 * reports as hangers. It classifies each hanger from its stored settings, refills the view model's
 * Hangers collection, refreshes filters, status and selection, and logs per-scan counts through a
 * ScanInfo. Members that use HangerHealthCheckViewModel without a null check expect
 * CreateDockablePane to have run first.
 */
namespace DirectShapeControl.DirectDockablePane
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using DirectShapeControl.DirectDockablePane.Events;
    using DirectShapeControl.DirectDockablePane.View;
    using DirectShapeControl.Extensions;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Model.Hangers.Settings;
    using DirectShapeControl.Static;
    using DirectShapeControl.UI.ViewModel.HealthCheck;
    using DirectShapeControl.UI.Views.HealthCheck;
    using DirectShapeControl.Utils;
    using DirectShapeControl.Utils.Cache;

    using ObroLix.HELPERS.Extensions;
    using BRADELIA.WPF.Dialogs;
    using BradeLia.Logging.Analytics;
    using BradeLia.Net.Extensions.Primitives;
    using BradeLia.Revit.Extensions;
    using BradeLia.Revit.PropertyData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public static class HangerHealthCheckDockablePaneUtils
    {
        // ******************** [ Private Consts ] ********************
        private const string WarningPrimaryMessage = "This process may temporarily lock up your Revit machine.";
        /// <summary>
        /// Together with WarningPrimaryMessage, this is the text of the confirmation dialog shown
        /// before the fix external event is raised.
        /// </summary>
        private const string WarningSecondaryMessage = "Do you wish to proceed?";

        /// <summary>
        /// Set once in CreateDockablePane. Raising it lets ApplyActionToFixCorruptionEvent run in
        /// Revit's API context instead of inside the pane's UI callback.
        /// </summary>
        private static ExternalEvent fixExternalEvent;

        // ******************** [ Public Properties ] ********************

        public static HangerHealthCheckViewModel HangerHealthCheckViewModel { get; private set; }

        // ******************** [ Public Methods ] ********************

        public static void CreateDockablePane(UIControlledApplication uiControlApp)
        {
            // The view model doubles as the "already created" flag, so a second call throws
            // instead of registering another pane under the same GUID.
            if (HangerHealthCheckViewModel != null)
            {
                throw new System.InvalidOperationException("Hanger Dockable Panel already exists");
            }

            fixExternalEvent = ExternalEvent.Create(new ApplyActionToFixCorruptionEvent());

            HangerHealthCheckViewModel dataModelView = new HangerHealthCheckViewModel();
            HangerHealthCheckDockableView healthCheckDockablePanel = new HangerHealthCheckDockableView(dataModelView);
            // The pane id comes from a fixed GUID constant; HideIfShown rebuilds the same id to
            // look the pane up.
            DockablePaneId id = new DockablePaneId(new System.Guid(Constants.UI.DOCKABLE_HEALTH_CHECK_ID));
            uiControlApp.RegisterDockablePane(id, Constants.UI.HEALTH_CHECK_PANE_TITLE, healthCheckDockablePanel);

            // Assigned only after RegisterDockablePane returns, so if registration throws, the
            // guard above still allows another attempt.
            HangerHealthCheckViewModel = dataModelView;

            // These handlers make the view model's UI actions trigger rescans, selection changes
            // and fixes in this class.
            HangerHealthCheckViewModel.ScanModeChanged += HangerHealthCheckViewModel_ScanModeChanged;
            HangerHealthCheckViewModel.SelectClicked += HangerHealthCheckViewModel_SelectClicked;
            HangerHealthCheckViewModel.FixHangersClicked += HangerHealthCheckViewModel_FixHangersClicked;
        }

        public static void DisposeDockablePane()
        {
            if (HangerHealthCheckViewModel == null)
            {
                return;
            }

            // Only the handlers are detached. The property stays set, so CreateDockablePane still
            // throws if it is called after disposal.
            HangerHealthCheckViewModel.ScanModeChanged -= HangerHealthCheckViewModel_ScanModeChanged;
            HangerHealthCheckViewModel.SelectClicked -= HangerHealthCheckViewModel_SelectClicked;
            HangerHealthCheckViewModel.FixHangersClicked -= HangerHealthCheckViewModel_FixHangersClicked;
        }

        public static void UpdateHealthChecker()
        {
            if (HangerHealthCheckViewModel == null)
            {
                return;
            }

            // Rescans with the mode currently chosen in the pane. This does nothing before the
            // pane has been created.
            UpdateHealthChecker(HangerHealthCheckViewModel.ScanMode);
        }

        public static void UpdateHealthChecker(ScanMode scanMode)
        {
            // Returns quietly when the feature is disabled, when there is no UI application or
            // when no document is active.
            if (!ObroLix.HELPERS.Updaters.DirectShapeFeatureUpdater.IsFeatureEnabled || BradeLia.Revit.Application.RevitRunTime.UiApp == null)
            {
                return;
            }

            List<ElementId> selectedIds = new List<ElementId>();
            UIDocument uidoc = BradeLia.Revit.Application.RevitRunTime.UiApp.ActiveUIDocument;
            if (uidoc == null)
            {
                return;
            }

            // A mode not listed here leaves the list empty, and the next overload then only clears
            // the pane.
            switch (scanMode)
            {
                case ScanMode.EntireModel:
                    // Takes every non-type element in the document; the filtering down to hangers
                    // happens in the next overload.
                    selectedIds = new FilteredElementCollector(uidoc.Document)
                        .WhereElementIsNotElementType()
                        .ToElementIds()
                        .ToList();
                    break;
                case ScanMode.ActiveView:
                    // Limited to elements visible in the active view.
                    selectedIds = new FilteredElementCollector(uidoc.Document, uidoc.ActiveView.Id)
                        .WhereElementIsNotElementType()
                        .ToElementIds()
                        .ToList();
                    break;
                case ScanMode.SelectedHangers:
                    // Uses the current selection as it stands; any selected non-hangers are
                    // dropped later by the hanger filter.
                    selectedIds = uidoc.Selection
                        .GetElementIds()
                        .ToList();
                    break;
            }

            UpdateHealthChecker(BradeLia.Revit.Application.RevitRunTime.UiApp, selectedIds);
        }

        public static void UpdateHealthChecker(UIApplication uiApp, IEnumerable<ElementId> selectedIds)
        {
            // Both this method and its ScanMode overload end up here; this overload also accepts
            // an id list from other callers.
            Document doc = uiApp?.ActiveUIDocument?.Document;

            if (!ObroLix.HELPERS.Updaters.DirectShapeFeatureUpdater.IsFeatureEnabled || doc == null)
            {
                return;
            }

            try
            {
                // Old rows and the update message are cleared first, so an empty id list leaves an
                // empty pane instead of stale results.
                HangerHealthCheckViewModel.Hangers.Clear();
                ClearUpdateMessage();
                if (!selectedIds.Any())
                {
                    return;
                }

                // This query is lazy, so GetElement runs during the loop. Ids with no element give
                // null, which fails the type pattern and is dropped.
                var directShapes = selectedIds
                    .Select(id => doc.GetElement(id))
                    .Where(e => e is DirectShape ds && DirectShapeControl.Utils.HangerUtils.IsHanger(ds));

                Logs.ScanInfo scanInfo = new Logs.ScanInfo();
                foreach (DirectShape directShape in directShapes)
                {
                    List<HangerIssue> hangerIssues = new List<HangerIssue>();

                    HangerSettings settings = null;
                    // A failed settings read is logged and leaves settings null, so that hanger is
                    // reported as Unknown instead of ending the scan.
                    try
                    {
                        settings = HangerParametersUtils.GetHangerProperties(directShape);
                    }
                    catch (Exception ex)
                    {
                        BradeLia.Logging.Log.Instance.Error(ex, $"Failed to retrieve properties for the hanger {directShape?.Id?.GetValue_Integer().ToString() ?? "Unknown"}.");
                    }

                    // Because && binds tighter than ||, the third clause is one conjunction. For
                    // example, a hanger that is not multi-trade and has two conditions, both
                    // invalid, is Unknown, while a multi-trade trapeze hanger with the same
                    // conditions goes on to the checks below.
                    if (directShape == null
                        || settings == null
                        || !((settings as TrapezeHangerSettings)?.IsMultiTrade ?? false) && settings.Conditions?.Any() == true && settings.Conditions.All(c => c.IsInvalid()))
                    {
                        hangerIssues.Add(HangerIssue.Unknown);
                        scanInfo.AddInfo(HangerIssue.Unknown);
                    }
                    else
                    {
                        // These checks are independent, so one hanger can carry several issues,
                        // for example OutOfDate together with BrokenSnapping.
                        if (!settings.Version.Equals(Compatibility.CompatibilityManager.CurrentVersion))
                        {
                            hangerIssues.Add(HangerIssue.OutOfDate);
                            scanInfo.AddInfo(HangerIssue.OutOfDate);
                        }

                        // A hanger with no stored MEP ids is reported as having lost its snapping.
                        if (settings.MepIds == null || settings.MepIds.Count == 0)
                        {
                            hangerIssues.Add(HangerIssue.BrokenSnapping);
                            scanInfo.AddInfo(HangerIssue.BrokenSnapping);
                        }

                        Transform hangerTransform = DirectShapeControl.Utils.HangerUtils.ExtractHangerTransform(directShape);
                        if (hangerTransform == null)
                        {
                            hangerIssues.Add(HangerIssue.MissedTransform);
                            scanInfo.AddInfo(HangerIssue.MissedTransform);
                        }
                    }

                    // Valid is added only when no check found an issue, so it never appears
                    // together with another issue.
                    if (hangerIssues.Count == 0)
                    {
                        hangerIssues.Add(HangerIssue.Valid);
                        scanInfo.AddInfo(HangerIssue.Valid);
                    }


                    // Hangers whose settings could not be read are counted under the "Unknown"
                    // type. Each hanger adds one to its type count and one to the total.
                    string currentClassHangerType = settings?.ClassHangerType ?? "Unknown";
                    scanInfo.AddInfo(currentClassHangerType);

                    // The name falls back to "Unknown" when the parameter is missing or empty.
                    string hangerName = PropDefs.BIMPro.m_hanger_name.RetrieveProperty(directShape)?.AsString();
                    HangerHealthCheckViewModel.Hangers.Add(new CorruptedHangerViewModel(new CorruptedHanger(string.IsNullOrEmpty(hangerName) ? "Unknown" : hangerName, directShape.Id.GetValue_Integer(), currentClassHangerType, hangerIssues)));
                }

                // The same refresh sequence as ClearHelthChecker, run once after all rows have
                // been added.
                HangerHealthCheckViewModel.RefreshHangersFilterCollections();
                HangerHealthCheckViewModel.ApplyFilters();
                HangerHealthCheckViewModel.UpdateStatus();
                HangerHealthCheckViewModel.SelectionChanged();

                // Logging runs inside RunSafe, apart from the scan itself. The ResultTracker scope
                // carries the ScanInfo and the scan mode description around the status message.
                ExceptionsExtensions.RunSafe(() =>
                {
                    using (new ResultTracker(new Logs.LogScanEventHandler("Scan", doc.Title, doc.Application.VersionNumber, BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct, scanInfo, HangerHealthCheckViewModel.ScanMode.GetDescription())))
                    {
                        BradeLia.Logging.Log.Instance.Info(HangerHealthCheckViewModel.Status);
                    }
                });
            }
            catch (Exception e)
            {
                // A failure here is logged and swallowed. Rows added before it stay in Hangers
                // without the filter and status refresh.
                BradeLia.Logging.Log.Instance.Error(e);
            }
            finally
            {
                // Runs after every scan that gets past the early checks, including the empty-list
                // return and failures, so the document's settings cache never outlives a scan.
                HangerSettingsCache.Instance(doc).ClearCache();
            }
        }

        /// <summary>
        /// Empties the pane without scanning, using the same refresh sequence as a scan.
        /// </summary>
        public static void ClearHelthChecker()
        {
            HangerHealthCheckViewModel.Hangers.Clear();
            HangerHealthCheckViewModel.RefreshHangersFilterCollections();
            HangerHealthCheckViewModel.ApplyFilters();
            HangerHealthCheckViewModel.UpdateStatus();
            HangerHealthCheckViewModel.SelectionChanged();
        }

        public static void SetUpdateMessage(string message)
        {
            HangerHealthCheckViewModel.UpdateMessage = message;
        }

        public static void ClearUpdateMessage()
        {
            HangerHealthCheckViewModel.UpdateMessage = string.Empty;
        }

        internal static void HideIfShown()
        {
            // Finds the pane by the same GUID used at registration. Nothing happens when there is
            // no UI application or the pane is already hidden.
            DockablePaneId id = new DockablePaneId(new System.Guid(Constants.UI.DOCKABLE_HEALTH_CHECK_ID));
            DockablePane pane = BradeLia.Revit.Application.RevitRunTime.UiApp?.GetDockablePane(id);
            if (pane?.IsShown() == true)
            {
                pane.Hide();
            }
        }

        // ******************** [ Private Methods ] ********************

        private static void HangerHealthCheckViewModel_FixHangersClicked(object sender, IEnumerable<CorruptedHangerAction> actions)
        {
            // The dialog returns a nullable bool. Only an explicit true, from Proceed, continues;
            // Cancel or closing the dialog does nothing.
            bool? r = BradeLiaMessageDlg.Show("Hanger Health Check", WarningPrimaryMessage, "Warning", WarningSecondaryMessage, "Proceed", "Cancel");
            if (r == true)
            {
                // Raise only queues the request; the fix handler runs when Revit next processes
                // external events.
                fixExternalEvent?.Raise();
            }
        }

        private static void HangerHealthCheckViewModel_ScanModeChanged(object sender, ScanMode scanMode)
        {
            // Changing the mode in the pane triggers an immediate rescan with the new mode.
            UpdateHealthChecker(scanMode);
        }

        private static void HangerHealthCheckViewModel_SelectClicked(object sender, List<int> hangerIds)
        {
            var doc = BradeLia.Revit.Application.RevitRunTime.UiApp?.ActiveUIDocument;
            if (doc == null)
            {
                return;
            }

            ExceptionsExtensions.RunSafe(() =>
            {
                // Row ids are turned back into ElementIds, replace the current selection and are
                // brought into view; RunSafe wraps any failure.
                List<ElementId> ids = hangerIds.Select(hId => new ElementId(hId)).ToList();
                doc.Selection.SetElementIds(ids);
                doc.ShowElements_Safe(ids);
            });
        }
    }
}
