/*
 * Keeps one Revit document's clash tests in a view model and links them to the model views. On
 * construction it loads the tests saved in the document's extensible storage. After a test is
 * created, removed or run it writes them back. Highlight, ghost, isolate and section-box requests
 * go to `ViewsController` as actions raised through the external event handler.
 * `previousSelectedElementInfos` remembers which elements were last coloured so those colours can
 * be undone. `DocumentChanged` events add element ids to modified and deleted sets, and a
 * background dispatcher pass later uses those sets to mark clash elements as Deleted or Modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Microsoft.WindowsAPICodePack.Dialogs;
using ClashDetection.Revit.DockablePanes.Models;
using ClashDetection.Revit.ExtensibleStorage;
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using ClashDetection.UI.Views;
using BradeLia.Common.Interfaces;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Revit.Application;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS;

namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    public class ClashDetectionDocumentViewModel_Revit : ClashDetectionDocumentViewModel
    {
        /// <summary>
        /// Every view or storage change in this class is passed to this handler's `Raise` together
        /// with `Document`, instead of being applied inline.
        /// </summary>
        private readonly ActionableEventHandler externalEventHandler;

        internal ViewsController ViewsController { get => Get<ViewsController>(nameof(ViewsController)); set => SetNotify(value); }

        protected Document Document { get; private set; }

        protected UIDocument UiDocument { get; private set; }

        protected UIControlledApplication UiControlApplication { get; private set; }

        private UIApplication UiApp => RevitRunTime.UiApp;

        /// <summary>
        /// Colour for the parent (item) side of a selected clash: green, 20% surface transparency,
        /// with surfaces and lines both coloured.
        /// </summary>
        private static readonly IColorSetting clashParentElementColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 20,
            R = 25,
            G = 200,
            B = 25,
            ColorSurfaces = true,
            ColorLines = true
        };

        /// <summary>
        /// Colour for the child (clash information) side: red, with the same transparency and
        /// surface and line settings as the parent colour.
        /// </summary>
        private static readonly IColorSetting clashChildElementColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 20,
            R = 225,
            G = 50,
            B = 50,
            ColorSurfaces = true,
            ColorLines = true
        };

        /// <summary>
        /// Colour for ghosted elements: halftone grey with no surface transparency.
        /// </summary>
        private static readonly IColorSetting ghostElementColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 0,
            R = 200,
            G = 200,
            B = 200,
            ColorSurfaces = true,
            ColorLines = true,
            Halftone = true
        };

        public override ClashTestViewModel ActiveClashTest
        {
            get => Get<ClashTestViewModel>(nameof(ActiveClashTest));
            set
            {
                // View state is cleared only when switching between two different tests, compared
                // by Guid. The first assignment in the constructor, where the current test is
                // null, and assigning null both skip the reset.
                if (ActiveClashTest != null && value != null && ActiveClashTest.Guid != value.Guid)
                {
                    IsGhosted = false;
                    IsIsolated = false;
                    IsScopeBoxed = false;
                    ResetAll();
                }

                // `AnyClashSelected` is notified as well because it depends on the new test's
                // selection. `UpdateActiveTestGraphics` then loads the new test's saved isolate,
                // ghost and section-box flags and reapplies them.
                SetNotify(value, nameof(AnyClashSelected));
                UpdateActiveTestGraphics();
            }
        }

        public override bool IsScopeBoxable => true;

        /// <summary>
        /// Evaluated lazily, so a raised action that enumerates it sees the selection as it is when
        /// the action runs. Deleted elements and non-Revit element models are skipped. With no
        /// active test or no selection the result is empty.
        /// </summary>
        protected IEnumerable<ClashElementViewModel_Revit> SelectedClashParentElementInfos => ActiveClashTest?.SelectedClashes?.Select(c => c.ItemDetails).Where(e => e.Status != ClashElementStatus.Deleted).OfType<ClashElementViewModel_Revit>() ?? Enumerable.Empty<ClashElementViewModel_Revit>();

        protected IEnumerable<ClashElementViewModel_Revit> SelectedClashChildElementInfos => ActiveClashTest?.SelectedClashes?.Select(c => c.ClashInformation).Where(e => e.Status != ClashElementStatus.Deleted).OfType<ClashElementViewModel_Revit>() ?? Enumerable.Empty<ClashElementViewModel_Revit>();

        /// <summary>
        /// `Union` yields each element once, so an element that is both a parent and a child of the
        /// selected clashes is not processed twice.
        /// </summary>
        protected IEnumerable<ClashElementViewModel_Revit> SelectedClashElementInfos => SelectedClashParentElementInfos.Union(SelectedClashChildElementInfos).Distinct();

        /// <summary>
        /// Stored as a list when elements are highlighted, so a later reset undoes exactly those
        /// elements even after the selection has changed.
        /// </summary>
        private IEnumerable<ClashElementViewModel_Revit> previousSelectedElementInfos;

        /// <summary>
        /// Ids collected from change events until the next processing pass. An id in the deleted
        /// set is never kept in the modified set.
        /// </summary>
        private readonly HashSet<int> accumulatedModifiedIds = new HashSet<int>();
        private readonly HashSet<int> accumulatedDeletedIds = new HashSet<int>();
        private readonly object syncLock = new object();
        private DateTime lastCheckTime = DateTime.MinValue;
        private readonly TimeSpan checkInterval = TimeSpan.FromMilliseconds(800);
        /// <summary>
        /// Set while a dispatcher pass is pending, so a burst of change events schedules only one
        /// pass.
        /// </summary>
        private bool isUpdateScheduled = false;

        public ClashDetectionDocumentViewModel_Revit(Document document, UIControlledApplication uiControlApplication, ActionableEventHandler actionableEventHandler)
        {
            Document = document;
            UiDocument = new UIDocument(Document);
            // Subscribes to application-wide changes. `Application_DocumentChanged` ignores
            // changes from other documents, and `Dispose` removes the subscription.
            UiApp.Application.DocumentChanged += this.Application_DocumentChanged;
            UiControlApplication = uiControlApplication;
            // `UiDocument` has to exist before the controller is built from it.
            ViewsController = new ViewsController(UiDocument, clashParentElementColor, clashChildElementColor, ghostElementColor, false, true);
            externalEventHandler = actionableEventHandler;
            ClashTestExtensibleStorage.GetClashTests(Document).ForEach(ct => ImportClashTest(ct));
            // Becomes null when the document has no stored tests.
            ActiveClashTest = ClashTests.FirstOrDefault();
        }

        public override void Dispose()
        {
            base.Dispose();
            ViewsController?.Dispose();
            ViewsController = null;
            // After disposal the controller is null, so every guarded method below returns without
            // acting.
            UiApp.Application.DocumentChanged -= this.Application_DocumentChanged;
        }

        public override void Reset()
        {
            base.Reset();
            ResetAll();
        }

        public override void ClearSelection()
        {
            if (ViewsController == null) { return; }

            externalEventHandler.Raise(Document, () =>
            {
                if (previousSelectedElementInfos != null)
                {
                    // Undoes only what the last highlight coloured. Nulling the field inside the
                    // action keeps a second clear from resetting the same elements again.
                    ViewsController.ResetColorChanges(previousSelectedElementInfos.Select(info => (info.Element, info.LinkInstance)), true);
                    previousSelectedElementInfos = null;
                }
            });

            // The test's flag is cleared at once, before the raised action has necessarily run.
            if (ActiveClashTest != null) { ActiveClashTest.IsHighlighted = false; }
        }

        public override void SelectInView()
        {
            SelectElementsInModel();
        }

        public override void GhostReset()
        {
            if (ViewsController == null) { return; }

            // The active test's flags record each view mode, so `UpdateActiveTestGraphics` can
            // restore it when the test becomes active again.
            externalEventHandler.Raise(Document, () => { ViewsController.ResetGhost(false, true); });

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsGhosted = false;
                ActiveClashTest.IsHighlighted = false;
            }
        }

        public override void GhostSelection()
        {
            if (ViewsController == null) { return; }

            // `UpdateVisibilityGraphics` reads this view model's own `IsGhosted`, `IsIsolated` and
            // `IsScopeBoxed` flags, not the active test's. This method sets only the test's flags.
            externalEventHandler.Raise(Document, () => UpdateVisibilityGraphics());

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsGhosted = true;
                ActiveClashTest.IsHighlighted = true;
            }
        }

        public override void ScopeBoxReset()
        {
            if (ViewsController == null) { return; }

            externalEventHandler.Raise(Document, () => ViewsController.ResetSectionBox());

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsScopeBoxed = false;
            }
        }

        public override void ScopeBoxSelection()
        {
            if (ViewsController == null) { return; }

            externalEventHandler.Raise(Document, () => UpdateVisibilityGraphics());

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsScopeBoxed = true;
            }
        }

        public override void IsolateReset()
        {
            if (ViewsController == null) { return; }

            externalEventHandler.Raise(Document, () => ViewsController.ResetIsolate(true));

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsIsolated = false;
            }
        }

        public override void IsolateSelection()
        {
            if (ViewsController == null) { return; }

            externalEventHandler.Raise(Document, () => UpdateVisibilityGraphics());

            if (ActiveClashTest != null)
            {
                ActiveClashTest.IsIsolated = true;
            }
        }

        public void UpdateClashTestsStorage()
        {
            // Passes the storage model of every Revit clash test in the list in a single call.
            externalEventHandler.Raise(Document, () => ClashTestExtensibleStorage.UpdateClashTests(Document, ClashTests.OfType<ClashTestViewModel_Revit>().Select(ct => ct.StorageModel).ToList()));
        }

        protected override void AddNewClashTest()
        {
            // Does nothing without authentication, and no dialog is shown.
            if (!RevitRunTime.IsAuthenticated) { return; }

            var newClashTest = new NewClashTestViewModel_Revit(Document);
            var newClashTestView = new NewClashTestView(newClashTest);
            newClashTestView.ShowDialog();

            // `ShowDialog` blocks until the dialog closes. Only a true result creates a test, so
            // cancelling or closing leaves everything unchanged.
            if (newClashTestView.DialogResult == true)
            {
                using (new ResultTracker(new ClashDetection.Revit.Logs.LogClashRuleEventHandler($"Create New Clash Test: {newClashTest.Name}", Document.Title, Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, newClashTest, "Clash Detection"), null))
                {

                    var clashTestStorageModel = new ClashTestStorageDataModel()
                    {
                        IconSymbol = newClashTest.IconSymbol,
                        Name = newClashTest.Name,
                        ClashRulesDataModel = new ClashRulesDataModel()
                        {
                            CriticalSeverity = newClashTest.CriticalSeverity.Clone(),
                            MinorSeverity = newClashTest.MinorSeverity.Clone(),
                        }
                    };

                    var clashTest = new ClashTestViewModel_Revit(Document, clashTestStorageModel);
                    clashTest.SetElementCategories(newClashTest.SelectedSourceCategories, newClashTest.SelectedTargetCategories);
                    clashTest.SetRevitModels(newClashTest.SelectedRevitModels);
                    // Same event wiring as `ImportClashTest`. Here the new test is also made
                    // active and saved straight away.
                    clashTest.OnSelectionChanged += this.ClashTest_OnSelectionChanged;
                    clashTest.TestRunned += this.ClashTest_TestRunned;
                    ClashTests.Add(clashTest);
                    // If a different test was active, this assignment resets the view graphics
                    // before the new test's flags are applied.
                    ActiveClashTest = clashTest;

                    NotifyPropertyChanged(nameof(AnyClashTestAvailable));
                    NotifyPropertyChanged(nameof(AnyClashSelected));
                    UpdateClashTestsStorage();
                    Log.Instance.Info("Create a new clash test: " + clashTest.Name);
                }
            }
        }

        /// <summary>
        /// Saves the tests after every run so the stored results match the view model.
        /// </summary>
        protected override void ClashTest_TestRunned(object sender, EventArgs e)
        {
            UpdateClashTestsStorage();
        }

        protected override void RemoveClashTest(ClashTestViewModel clashTestToRemove)
        {
            using (new ResultTracker(new LogEventHandler($"Remove Clash Test: {clashTestToRemove.Name}", Document.Title, Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, "Clash Detection"), null))
            {
                base.RemoveClashTest(clashTestToRemove);
                // Storage is rewritten only for a non-null test.
                if (clashTestToRemove != null) { UpdateClashTestsStorage(); }
                Log.Instance.Info("Remove clash test: " + clashTestToRemove.Name);
            }
        }

        protected override void RunAllClashTests()
        {
            if (!RevitRunTime.IsAuthenticated) { return; }

            // The tracker scope wraps only the log entry. The run and the save happen after it
            // closes.
            using (new ResultTracker(new LogEventHandler("Run All Clash Detection Tests", Document.Title, Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, "Clash Detection"), null))
            {
                Log.Instance.Info("Run All Clash Tests");
            }
            
            // Runs are saved only after the base class returns.
            base.RunAllClashTests();
            UpdateClashTestsStorage();
        }

        /// <summary>
        /// Used while loading stored tests. It neither activates the test nor writes storage,
        /// because the data already comes from storage.
        /// </summary>
        protected void ImportClashTest(ClashTestStorageDataModel clashTestStorageData)
        {
            var clashTest = new ClashTestViewModel_Revit(Document, clashTestStorageData);
            clashTest.OnSelectionChanged += this.ClashTest_OnSelectionChanged;
            clashTest.TestRunned += this.ClashTest_TestRunned;
            ClashTests.Add(clashTest);

            NotifyPropertyChanged(nameof(AnyClashTestAvailable));
            NotifyPropertyChanged(nameof(AnyClashSelected));
        }

        protected override void ClashTest_OnSelectionChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(AnyClashSelected));
        }

        /// <summary>
        /// Runs on every document change in the application, so it only gathers ids and leaves the
        /// real work to `ProcessAccumulatedChanges`.
        /// </summary>
        private void Application_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (ClashTests.Count == 0) { return; }

            var modified = e.GetModifiedElementIds();
            var deleted = e.GetDeletedElementIds();

            if (modified.Count == 0 && deleted.Count == 0) { return; }

            // Changes to other open documents are ignored.
            if (e.GetDocument() == null || !e.GetDocument().Equals(Document)) { return; };

            if (modified.Count > 0 || deleted.Count > 0)
            {
                // A deletion removes any earlier modification of the same id. For example, id 5
                // modified in one event and deleted in the next ends up as deleted {5} and
                // modified {}.
                foreach (var id in deleted)
                {
                    int idValue = id.GetValue_Integer();
                    accumulatedDeletedIds.Add(idValue);
                    accumulatedModifiedIds.Remove(idValue);
                }
                foreach (var id in modified)
                {
                    int idValue = id.GetValue_Integer();
                    // Once an id is deleted, later modifications of it are not recorded.
                    if (!accumulatedDeletedIds.Contains(idValue))
                        accumulatedModifiedIds.Add(idValue);
                }
                if (!isUpdateScheduled)
                {
                    isUpdateScheduled = true;
                    // Background priority lets the dispatcher handle more important work before
                    // this pass runs.
                    Dispatcher.InvokeAsync(new Func<Task>(ProcessAccumulatedChanges), DispatcherPriority.Background);
                }

            }
        }

        /// <summary>
        /// Does nothing when no Revit element is selected on either side. `zoomToElements` controls
        /// whether the elements are also selected in the model.
        /// </summary>
        private void SelectElementsInModel(bool zoomToElements = true)
        {
            if (ViewsController == null) { return; }

            if (SelectedClashParentElementInfos.Any() || SelectedClashChildElementInfos.Any())
            {
                externalEventHandler.Raise(Document, () =>
                {
                    if (previousSelectedElementInfos != null)
                    {
                        // Previous colours are undone first so only the current selection stays
                        // highlighted.
                        ViewsController.ResetColorChanges(previousSelectedElementInfos.Select(info => (info.Element, info.LinkInstance)), false);
                    }

                    ViewsController.HighlightPrimaryElement(SelectedClashParentElementInfos.Select(info => (info.Element, info.LinkInstance)), SelectedClashChildElementInfos.Select(info => (info.Element, info.LinkInstance)));

                    if (zoomToElements)
                    {
                        ViewsController.SelectElementsInModel(SelectedClashElementInfos.Select(info => (info.Element, info.LinkInstance)));
                    }

                    if (ActiveClashTest != null) { ActiveClashTest.IsHighlighted = true; }

                    // Recorded after highlighting so the next clear or highlight knows what to
                    // undo.
                    previousSelectedElementInfos = SelectedClashElementInfos.ToList();
                });
            }
        }

        /// <summary>
        /// With no view given, the `ViewsController` overloads without a view are used. It is only
        /// called from inside raised actions.
        /// </summary>
        private void UpdateVisibilityGraphics(View targetView = null)
        {
            if (ViewsController == null) { return; }

            // Nothing happens unless at least one of isolate, ghost or section box is on.
            if (IsIsolated || IsGhosted || IsScopeBoxed)
            {
                if (SelectedClashParentElementInfos.Any() || SelectedClashChildElementInfos.Any())
                {
                    // Materialised once so isolate and section box use the same element list.
                    var selectedClashElementInfos = SelectedClashElementInfos.Select(info => (info.Element, info.LinkInstance)).ToList();

                    // The requested modes run together in one transaction named "Update Visibility
                    // Graphics", applied in the order isolate, ghost, section box.
                    TransactionUtils.WrapInTransaction(Document, () =>
                    {
                        if (IsIsolated)
                        {
                            if (targetView != null)
                            {
                                ViewsController.VisibilityIsolate(targetView, selectedClashElementInfos);
                            }
                            else
                            {
                                ViewsController.VisibilityIsolate(selectedClashElementInfos);
                            }
                        }

                        if (IsGhosted)
                        {
                            if (targetView != null)
                            {
                                // Ghosting takes parents and children separately so they keep
                                // their own colours.
                                ViewsController.VisibilityGhost(targetView, SelectedClashParentElementInfos.Select(info => (info.Element, info.LinkInstance)), SelectedClashChildElementInfos.Select(info => (info.Element, info.LinkInstance)));
                            }
                            else
                            {
                                ViewsController.VisibilityGhost(SelectedClashParentElementInfos.Select(info => (info.Element, info.LinkInstance)), SelectedClashChildElementInfos.Select(info => (info.Element, info.LinkInstance)));
                            }
                        }

                        if (IsScopeBoxed)
                        {
                            if (targetView != null)
                            {
                                ViewsController.SetSectionBox(targetView, selectedClashElementInfos);
                            }
                            else
                            {
                                ViewsController.SetSectionBox(selectedClashElementInfos);
                            }
                        }
                    }, "Update Visibility Graphics");
                }
            }
        }

        private void ResetAll()
        {
            if (ViewsController == null) { return; }

            // The stored selection is cleared at once, while the view reset itself waits until the
            // raised action runs.
            externalEventHandler.Raise(Document, () => ViewsController.ResetAll(true, true));

            previousSelectedElementInfos = null;
        }

        private void UpdateActiveTestGraphics()
        {
            if (ActiveClashTest == null) { return; }

            // The view model's flags are copied from the test because `UpdateVisibilityGraphics`
            // reads them.
            IsIsolated = ActiveClashTest.IsIsolated;
            IsGhosted = ActiveClashTest.IsGhosted;
            IsScopeBoxed = ActiveClashTest.IsScopeBoxed;

            // A test that was highlighted is highlighted again without zooming.
            if (ActiveClashTest.IsHighlighted) { SelectElementsInModel(false); }
            externalEventHandler.Raise(Document, () => UpdateVisibilityGraphics());
        }

        /// <summary>
        /// Snapshots and clears the collected ids, then updates each test's clash element statuses.
        /// </summary>
        private async Task ProcessAccumulatedChanges()
        {
            if (accumulatedModifiedIds.Count == 0 && accumulatedDeletedIds.Count == 0)
            {
                isUpdateScheduled = false;
                return;
            }

            // Copies are taken before clearing, and the flag is reset, so events that arrive
            // during this pass start a fresh collection and schedule another pass.
            HashSet<int> modifiedToProcess = new HashSet<int>(accumulatedModifiedIds);
            HashSet<int> deletedToProcess = new HashSet<int>(accumulatedDeletedIds);

            accumulatedModifiedIds.Clear();
            accumulatedDeletedIds.Clear();
            isUpdateScheduled = false;

            foreach (var clashTest in ClashTests.ToList())
            {
                // A Revit test that is still loading gets the ids as pending changes and is
                // skipped for now.
                if (clashTest.IsDataLoading && clashTest is ClashTestViewModel_Revit testRvt)
                {
                    testRvt.AddPendingChanges(deletedToProcess, modifiedToProcess);
                    continue;
                }

                // Only completed tests are scanned. Tests with any other status are left
                // untouched.
                if (clashTest.CalculationStatus == ClashCalculationStatus.Completed)
                {
                    bool needsUpdate = false;
                    // Both sides of every clash are checked, without stopping at the first change,
                    // so every affected element gets its status.
                    foreach (var clash in clashTest.Clashes.ToList())
                    {
                        if (UpdateElementStatus(clash.ItemDetails, deletedToProcess, modifiedToProcess))
                            needsUpdate = true;

                        if (UpdateElementStatus(clash.ClashInformation, deletedToProcess, modifiedToProcess))
                            needsUpdate = true;
                    }

                    // The warning is only ever turned on here, never off.
                    if (needsUpdate)
                        clashTest.ShowWarning = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the status actually changes. Elements that are not Revit element
        /// models always return false.
        /// </summary>
        private bool UpdateElementStatus(ClashElementViewModel elementModel, HashSet<int> deletedToProcess, HashSet<int> modifiedToProcess)
        {
            if (elementModel is ClashElementViewModel_Revit rvtElement)
            {
                bool wasDeletedPreviously = elementModel.Status == ClashElementStatus.Deleted;
                // An element matches on its own id or on its link instance id, unless that is
                // `InvalidId`. For example, an element with link instance 3 is marked Deleted when
                // id 3 is deleted.
                if ((deletedToProcess.Contains(rvtElement.Id) || (rvtElement.LinkInstanceId != ElementInfoModel.InvalidId && deletedToProcess.Contains(rvtElement.LinkInstanceId))) && !wasDeletedPreviously)
                {
                    elementModel.Status = ClashElementStatus.Deleted;
                    return true;
                }
                else if ((modifiedToProcess.Contains(rvtElement.Id) || (rvtElement.LinkInstanceId != ElementInfoModel.InvalidId && modifiedToProcess.Contains(rvtElement.LinkInstanceId))) && !wasDeletedPreviously && elementModel.Status != ClashElementStatus.Modified)
                {
                    elementModel.Status = ClashElementStatus.Modified;
                    return true;
                }
            }

            return false;
        }

    }
}
