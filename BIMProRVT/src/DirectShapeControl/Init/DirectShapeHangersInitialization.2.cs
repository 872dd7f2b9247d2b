/*
 * Connects Revit application events to hanger behaviour. Startup subscribes handlers for selection
 * changes, idling, failure processing, and document open, create, close and change events, and it
 * registers two dynamic updaters once the application is initialized. Opening or creating a
 * project resets the tracked active document, adds updater triggers, refreshes the panes and, when
 * authenticated, fills the hanger reference cache; closing clears per-document caches and removes
 * those triggers. The static _lastActiveDoc is shared by the idling and open handlers to detect
 * when the active document switches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Galrinix.Revit.Filters;
using BradeLia.Revit.Utilities;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using DirectShapeControl.Init.FailureDefinitions;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Updaters;
using DirectShapeControl.Routing;
using DirectShapeControl.DirectDockablePane;
using DirectShapeControl.ExtensibleStorage.Cache;
using DirectShapeControl.Compatibility;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Cache.Managers;
using DirectShapeControl.Extensions;
using DirectShapeParameters;
using ObroLix.HELPERS.Updaters;
using BradeLia.Revit.Application;

namespace DirectShapeControl.Init
{
    public class DirectShapeHangersInitialization
    {
        /// <summary>
        /// Last document the idling handler saw as active; null means none recorded yet or reset by
        /// a document open, so the next idle records the document without showing the switch
        /// message.
        /// </summary>
        static Document _lastActiveDoc;
        /// <summary>
        /// Each call subscribes every handler again, so a second call would run each handler twice
        /// per event.
        /// </summary>
        public static void Initialize(UIControlledApplication uiControlApp)
        {
            uiControlApp.SelectionChanged += selectionChangedHandler;
            var routingController = RoutingController.GetInstance();
            if(!routingController.IsTrackingActivated)
            {
                routingController.TurnOnRoutingTracking();
            }

            FailureController.Initialize();
            uiControlApp.Idling += UiControlApp_Idling;
            uiControlApp.ControlledApplication.FailuresProcessing += ControlledApplication_FailuresProcessing;
            uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // New documents reuse the open handler, so they get the same triggers, pane refresh
            // and cache setup as opened ones.
            uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
            uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
            uiControlApp.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
            uiControlApp.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized_Updaters;
        }

        private static void UiControlApp_Idling(object sender, IdlingEventArgs e)
        {
            var uiApp = sender as UIApplication;
            var currentDoc = uiApp?.ActiveUIDocument?.Document;
            if (currentDoc == null || !currentDoc.IsValidObject) return;

            // With _lastActiveDoc null, the first operand is false and Equals(null) is false, so
            // the branch runs and only records the document; it also runs when the previous
            // document became invalid or a different document is active.
            if ((_lastActiveDoc?.IsValidObject ?? true) == false || !currentDoc.Equals(_lastActiveDoc))
            {
                // The health check is cleared only on a real switch from an earlier document, not
                // on the first record after an open.
                if (_lastActiveDoc != null)
                {
                    HangerHealthCheckDockablePaneUtils.ClearHelthChecker();
                    HangerHealthCheckDockablePaneUtils.SetUpdateMessage("The active document switched. Re-scan to update hanger list.");
                }

                _lastActiveDoc = currentDoc;
            }
        }

        /// <summary>
        /// Only warnings whose definition id is known to FailureController are deleted; errors and
        /// other warnings are left alone, and the processing result is set only when something was
        /// deleted.
        /// </summary>
        private static void ControlledApplication_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            if (failuresAccessor == null) return;

            var moveWarnings = failuresAccessor.GetFailureMessages().ToList()
                .Where(message =>
                {
                    var severity = message.GetSeverity();
                    var defenitionId = message.GetFailureDefinitionId();
                    return severity == FailureSeverity.Warning
                        && defenitionId != null
                        && FailureController.FailureControllerExists(defenitionId.Guid);
                })
                .ToList();
            if (!moveWarnings.Any()) return;

            moveWarnings.ForEach(warning => failuresAccessor.DeleteWarning(warning));
            // After the matching warnings are removed, the transaction is asked to commit.
            e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
        }

        private static void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Family documents are skipped here because the open handler never set them up.
            if (e.Document.IsFamilyDocument)
            {
                return;
            }

            // Updater instances are built only to obtain the ids whose document triggers are
            // removed below.
            var hangerUpdater = new DirectShapeHangerUpdater(e.Document.Application.ActiveAddInId);
            var attachmentUpdater = new StructureAttachmentUpdater(e.Document.Application.ActiveAddInId);
            // This cache is cleared without a document argument, unlike the per-document caches
            // that follow.
            HangerNamesCreator.ClearCache();
            GraphicStylesCache.Instance(e.Document).ClearCache();
			ExtensibleStorageCache.Instance(e.Document).ClearCache();
            CompatibilityManagerCache.Instance(e.Document).ClearCache();
            HangerSelectionCache.Instance(e.Document).ClearCache();
            HangerReferenceCache.Instance(e.Document).ClearCache();

            UpdaterRegistry.RemoveDocumentTriggers(hangerUpdater.GetUpdaterId(), e.Document);
            UpdaterRegistry.RemoveDocumentTriggers(attachmentUpdater.GetUpdaterId(), e.Document);

            HangerManagerDockablePaneUtils.OnDocumentClosing();

        }

        private static void selectionChangedHandler(object sender, SelectionChangedEventArgs args)
        {
            // When the feature is off, the panes are not touched on selection.
            if (!DirectShapeFeatureUpdater.IsFeatureEnabled)
            {
                return;
            }

            var uiApp = sender as UIApplication;

            if (uiApp?.ActiveUIDocument?.Document == null || uiApp.ActiveUIDocument.Document.IsFamilyDocument)
            {
                return;
            }

            var seletctedElemIds = args.GetSelectedElements().ToList();
            // If group selection handles the selection, the dockable pane is not updated for it.
            if(HangerSelectionUtils.RunGroupSelection(uiApp.ActiveUIDocument, seletctedElemIds))
            {
                return;
            }

            DirectHangerDockablePaneUtils.UpdateDockablePane(uiApp, seletctedElemIds, true);
        }

        private static void ControlledApplication_ApplicationInitialized_Updaters(object sender, ApplicationInitializedEventArgs e)
        {
            var app = sender as Autodesk.Revit.ApplicationServices.Application;
            // Registering at application initialization happens before addTriggers attaches
            // triggers to these updaters when documents open, and Revit accepts triggers only for
            // registered updaters.
            registerMoveUpdater(app);
        }

        private static void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            if (doc.IsFamilyDocument) return;

            // Added, modified and deleted ids are passed together; whatever
            // ElementSelections.GetElements returns is narrowed to DirectShapes that report
            // IsHanger.
            IEnumerable<DirectShape> modifiedElements = ElementSelections.GetElements(doc, e.GetAddedElementIds()
                .Concat(e.GetModifiedElementIds()).Concat(e.GetDeletedElementIds()), false)
                .OfType<DirectShape>().Where(shape => shape.IsHanger());

            if (modifiedElements.Any())
            {
                HangerManagerDockablePaneUtils.UpdateManagerState(modifiedElements);
            }

            // The reference cache is updated on every project change, even when no hanger was
            // among the changed elements.
            UpdateGalrinixDataCache(doc, e);
        }

        private static void UpdateGalrinixDataCache(Document document, DocumentChangedEventArgs e)
        {
            // The cache manager is created per call, and the work runs through RunSafe with a
            // message naming the failed step.
            ExceptionsExtensions.RunSafe(() =>
            {
                var cacheProvider = new HangerReferenceCacheManager(document);
                cacheProvider.UpdateCache(e);
            }, "DSHI: Failed to update HangerReferenceCache on document changed");
        }

        private static void FillGalrinixDataCache(Document document)
        {
            ExceptionsExtensions.RunSafe(() =>
            {
                var cacheProvider = new HangerReferenceCacheManager(document);
                cacheProvider.FillCache();
            }, "DSHI: Error filling HangerReferenceCache");
        }

        static void ControlledApplication_DocumentOpened(object sender, Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs e)
        {
            if (e.Document.IsFamilyDocument)
            {
                return;
            }

            // With the feature disabled, the panes are hidden, but triggers and caches are still
            // set up below.
            if (!DirectShapeFeatureUpdater.IsFeatureEnabled)
            {
                DirectHangerDockablePaneUtils.HideIfShown();
                HangerHealthCheckDockablePaneUtils.HideIfShown();
                HangerManagerDockablePaneUtils.HideIfShown();
            }

            // Reset so the next idle records the active document without reporting a switch.
            _lastActiveDoc = null;

            DirectShapeHangerTypeUtils.DefineTypesIfExists(e.Document);
            addTriggers(e.Document);
            HangerManagerDockablePaneUtils.OnDocumentOpened();
            HangerHealthCheckDockablePaneUtils.UpdateHealthChecker();

            // Without authentication, the cache is not filled here, although change events still
            // call UpdateCache later.
            if (RevitRunTime.IsAuthenticated)
            {
                FillGalrinixDataCache(e.Document);
            }
        }

        /// <summary>
        /// Both updaters must already be registered; registerMoveUpdater does this at application
        /// initialization.
        /// </summary>
        internal static void addTriggers(Document document)
        {
            var hangerUpdater = new DirectShapeHangerUpdater(document.Application.ActiveAddInId);
            var attachmentUpdater = new StructureAttachmentUpdater(document.Application.ActiveAddInId);
            
            ElementFilter hangerFilter = DirectShapeHangerTypeUtils.DirectShapeHangerFilter;
            // One category filter for each category in MepFilter.SUPPORTED_GALRINIX, combined so
            // that any of them matches.
            ElementFilter mepFilter = new LogicalOrFilter(MepFilter.SUPPORTED_GALRINIX.Select(cat => new ElementCategoryFilter(cat)).ToList<ElementFilter>());
            ElementFilter floorFilter = new LogicalOrFilter(new List<ElementFilter> {    new ElementCategoryFilter(BuiltInCategory.OST_Floors) });
            ElementFilter movedModelFilter = new ElementClassFilter(typeof(RevitLinkInstance));
            // Changes to links, reference planes, levels and floors can affect hangers that rest
            // on them.
            ElementFilter supportFilter = new LogicalOrFilter(new List<ElementFilter> { movedModelFilter,
                                                            new ElementClassFilter(typeof(ReferencePlane)),
                                                            new ElementClassFilter(typeof(Level)),
                                                            floorFilter });
            // Deleting a hanger, a support element or an MEP element triggers the hanger updater.
            ElementFilter deleteFilter = new LogicalOrFilter(new List<ElementFilter> { hangerFilter, supportFilter, mepFilter });
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, hangerFilter, Element.GetChangeTypeGeometry());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, hangerFilter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, mepFilter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, mepFilter, Element.GetChangeTypeGeometry());
            // On MEP elements the hanger updater fires on any change, in addition to the geometry
            // and addition triggers above.
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, mepFilter, Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, movedModelFilter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, movedModelFilter, Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, deleteFilter, Element.GetChangeTypeElementDeletion());
            UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, supportFilter, Element.GetChangeTypeGeometry());
            // The attachment updater listens only for floor deletion.
            UpdaterRegistry.AddTrigger(attachmentUpdater.GetUpdaterId(), document, floorFilter, Element.GetChangeTypeElementDeletion());
            // The first hanger instance found is used to resolve the hanger type property, so the
            // parameter trigger needs at least one hanger already present.
            var hanger = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(DirectShapeHangerTypeUtils.DirectShapeHangerFilter)
                .OfClass(typeof(DirectShape)).FirstElement();
            if (hanger != null)
            {
                var hangerTypeProperty = directShapeProperties.RetrieveProperty(hanger);
                // In a document with no hangers at open, or where the property is not found, no
                // parameter-change trigger is added.
                if (hangerTypeProperty != null)
                {
                    UpdaterRegistry.AddTrigger(hangerUpdater.GetUpdaterId(), document, hangerFilter, Element.GetChangeTypeParameter(hangerTypeProperty.Id));
                }
            }
        }

        private static void registerMoveUpdater(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Updater instances are built from the application's active add-in id, and each is
            // registered only if its id is not yet registered.
            var hangerUpdater = new DirectShapeHangerUpdater(app.ActiveAddInId);
            var attachmentUpdater = new StructureAttachmentUpdater(app.ActiveAddInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(hangerUpdater.GetUpdaterId()))
            {
                // The true argument registers the updater as optional, so documents with its
                // triggers can open when it is not loaded.
                UpdaterRegistry.RegisterUpdater(hangerUpdater, true);
            }
            if (!UpdaterRegistry.IsUpdaterRegistered(attachmentUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(attachmentUpdater, true);
            }
        }
    }
}
