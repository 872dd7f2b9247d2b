/*
 * Connects a Revit add-in's hanger features to application and document events. Initialize
 * subscribes every handler at startup. ApplicationInitialized registers two dynamic updaters, then
 * each opened or created project document gets its triggers, its pane setup and, when
 * authenticated, a filled reference cache, while DocumentClosing removes that document's triggers
 * and clears its caches. Selection and DocumentChanged events feed the dockable panes, and Idling
 * watches for a switch of active document through the static _lastActiveDoc that DocumentOpened
 * resets. FailuresProcessing deletes warnings whose definition FailureController knows.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DirectShapeControl.Compatibility;
using DirectShapeControl.DirectDockablePane;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeControl.Init.FailureDefinitions;
using DirectShapeControl.Routing;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Cache.Managers;
using DirectShapeControl.Utils.Updaters;
using DirectShapeParameters;
using ObroLix.HELPERS.Updaters;
using BradeLia.Revit.Application;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using BradeLia.Revit.Utilities;
using Galrinix.Revit.Filters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DirectShapeControl.ExtensibleStorage.Cache;

namespace DirectShapeControl.Init
{
    /// <summary>
    /// All members are static, so the fields below are shared by every document open in the
    /// session.
    /// </summary>
    public class DirectShapeHangersInitialization
    {
        /// <summary>
        /// Document seen on the previous Idling pass; DocumentOpened sets it to null so that the
        /// next Idling pass records the new document without posting the switch message.
        /// </summary>
        private static Document? _lastActiveDoc = null;
        /// <summary>
        /// Overwritten by each FillGalrinixDataCache call, so it holds only the time of the last
        /// document that was filled.
        /// </summary>
        public static TimeSpan _galrinixDataCacheExecutionTime = TimeSpan.Zero;
        /// <summary>
        /// Call once at startup: each call subscribes every handler again, and each added
        /// subscription makes that handler run one more time per event.
        /// </summary>
        public static void Initialize(UIControlledApplication uiControlApp)
        {
            // initialize routing controller which needs to watch for changed elements
            uiControlApp.SelectionChanged += selectionChangedHandler;
            // Tracking is turned on only when it is not already active, so the routing controller
            // is not switched on a second time.
            RoutingController routingController = RoutingController.GetInstance();
            if (!routingController.IsTrackingActivated)
            {
                routingController.TurnOnRoutingTracking();
            }

            //Init failure definitions
            FailureController.Initialize();


            // FailureController is initialized before this subscription because the
            // FailuresProcessing handler asks it which failure definitions exist.
            uiControlApp.Idling += UiControlApp_Idling;
            uiControlApp.ControlledApplication.FailuresProcessing += ControlledApplication_FailuresProcessing;
            uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // New documents share the opened handler, so they get the same triggers, pane setup
            // and cache fill as opened ones.
            uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
            uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
            uiControlApp.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;

            // Updater registration waits for ApplicationInitialized, whose sender supplies the
            // Application and its ActiveAddInId.
            uiControlApp.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized_Updaters;
        }

        private static void UiControlApp_Idling(object? sender, IdlingEventArgs e)
        {
            var newDocument = (sender as UIApplication)?.ActiveUIDocument?.Document;
            if (newDocument != null)
            {
                // workaround for a bug in version 2024-2025 when the plugin loading sequence is broken

                if (newDocument.IsValidObject)
                {
                    // Cases: previous document closed and invalid gives true; a different valid
                    // document gives true; the same valid document skips. With _lastActiveDoc
                    // null, the ?? true makes the first test false, but Equals(null) is false, so
                    // the branch still runs and just records the document.
                    if (!(_lastActiveDoc?.IsValidObject ?? true) || !newDocument.Equals(_lastActiveDoc))
                    {
                        // Only a real switch from an earlier document clears the health checker;
                        // the first document after an open is only recorded.
                        if (_lastActiveDoc != null)
                        {
                            HangerHealthCheckDockablePaneUtils.ClearHelthChecker();
                            HangerHealthCheckDockablePaneUtils.SetUpdateMessage("The active document switched. Re-scan to update hanger list.");
                        }
                        _lastActiveDoc = newDocument;
                    }
                }

            }
        }

        private static void ControlledApplication_FailuresProcessing(object? sender, FailuresProcessingEventArgs e)
        {
            var failuresAccessor = e.GetFailuresAccessor();
            if (failuresAccessor != null)
            {
                // Copied with ToList before the loop, because DeleteWarning changes the accessor's
                // message set.
                var failureMessages = failuresAccessor.GetFailureMessages().ToList();
                foreach (var failureMessage in failureMessages)
                {
                    var severity = failureMessage.GetSeverity();
                    var failureDefinitionId = failureMessage.GetFailureDefinitionId();
                    // Only warnings from this add-in's registered definitions are removed; errors
                    // and warnings from other sources are left alone, and no processing result is
                    // set for them.
                    if (severity == FailureSeverity.Warning
                        && failureDefinitionId != null
                        && FailureController.FailureControllerExists(failureDefinitionId.Guid))
                    {
                        failuresAccessor.DeleteWarning(failureMessage);
                        // After at least one warning is deleted, ProceedWithCommit lets the
                        // transaction commit without showing it.
                        e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                        continue;
                    }
                }
            }
        }

        private static void ControlledApplication_DocumentClosing(object? sender, DocumentClosingEventArgs e)
        {
            // Family documents are skipped here just as DocumentOpened skips them, so none of
            // their caches or triggers were set up.
            if (!e.Document.IsFamilyDocument)
            {
                // These updater instances are built only to read their ids, which must match the
                // ids registered at startup and used by addTriggers.
                var directShapeHangerUpdater = new DirectShapeHangerUpdater(e.Document.Application.ActiveAddInId);

                var attachmentUpdater = new StructureAttachmentUpdater(e.Document.Application.ActiveAddInId);

                HangerNamesCreator.ClearCache();

                GraphicStylesCache.Instance(e.Document).ClearCache();

                ExtensibleStorageCache.Instance(e.Document).ClearCache();

                CompatibilityManagerCache.Instance(e.Document).ClearCache();

                HangerSelectionCache.Instance(e.Document).ClearCache();

                HangerReferenceCache.Instance(e.Document).ClearCache();

                // Only this document's triggers are removed; the updater registrations stay in
                // place for other open documents.
                UpdaterRegistry.RemoveDocumentTriggers(directShapeHangerUpdater.GetUpdaterId(), e.Document);
                UpdaterRegistry.RemoveDocumentTriggers(attachmentUpdater.GetUpdaterId(), e.Document);

                HangerManagerDockablePaneUtils.OnDocumentClosing();
            }
        }

        private static void selectionChangedHandler(object? sender, SelectionChangedEventArgs args)
        {
            // With the feature off, selection changes neither run group selection nor update the
            // pane.
            if (!DirectShapeFeatureUpdater.IsFeatureEnabled)
            {
                return;
            }

            var uiApp = sender as UIApplication;
            if (uiApp?.ActiveUIDocument?.Document != null &&
                !uiApp.ActiveUIDocument.Document.IsFamilyDocument)
            {
                var selectedElementIds = args.GetSelectedElements().ToList();
                // The pane is updated with the new selection only when RunGroupSelection returns
                // false.
                if (!HangerSelectionUtils.RunGroupSelection(uiApp.ActiveUIDocument, selectedElementIds))
                {
                    DirectHangerDockablePaneUtils.UpdateDockablePane(uiApp, selectedElementIds, true);
                }
            }
        }

        private static void ControlledApplication_ApplicationInitialized_Updaters(object? sender, ApplicationInitializedEventArgs e)
        {
            registerMoveUpdater(sender as Application);
        }

        private static void ControlledApplication_DocumentChanged(object? sender, DocumentChangedEventArgs e)
        {
            var document = e.GetDocument();
            // All work stops while the Hanger Manager pane is hidden, and that includes the
            // reference cache update at the end.
            if (document == null || document.IsFamilyDocument ||
                !HangerManagerDockablePaneUtils.IsDockablePaneShown)
            {
                return;
            }

            // Use OfType to filter DirectShape, then keep only hangers
            var addedElementIds = e.GetAddedElementIds();
            // These queries are deferred, so the Any check and the pane call below each enumerate
            // them and fetch the elements again.
            var addedHangers = document
                .GetElements(addedElementIds)
                .OfType<DirectShape>()
                .Where(shape => HangerUtils.IsHanger(shape));
            var deletedElementIds = e.GetDeletedElementIds();
            // Deleted ids go to the pane unfiltered, since deleted elements can no longer be
            // fetched to check whether they were hangers.
            var modifiedElementIds = e.GetModifiedElementIds();
            var modifiedHangers = document
                .GetElements(modifiedElementIds)
                .OfType<DirectShape>()
                .Where(shape => HangerUtils.IsHanger(shape));

            // Modified hangers are applied first, then deletions, then additions; each pane call
            // runs only when its set is non-empty.
            if (modifiedHangers.Any())
            {
                HangerManagerDockablePaneUtils.UpdateHangers(modifiedHangers);
            }

            if (deletedElementIds.Any())
            {
                HangerManagerDockablePaneUtils.RemoveHangers(deletedElementIds);
            }

            if (addedHangers.Any())
            {
                HangerManagerDockablePaneUtils.AddNewHangers(addedHangers);
            }
            
            // Runs on every change that reaches this point, even when none of the three sets held
            // hangers.
            UpdateGalrinixDataCache(document, e);
        }

        private static void UpdateGalrinixDataCache(Document document, DocumentChangedEventArgs e)
        {
            // The error text passed to RunSafe identifies this step among the handler's logged
            // failures.
            ExceptionsExtensions.RunSafe(() =>
            {
                var cacheProvider = new HangerReferenceCacheManager(document);
                cacheProvider.UpdateCache(e);
            }, "DSHI: Failed to update HangerReferenceCache on document changed");
        }

        private static void FillGalrinixDataCache(Document document)
        {
            // The stopwatch wraps the whole RunSafe call, so the stored time covers only the fill
            // of this one document.
            var stopwatch = Stopwatch.StartNew();
            ExceptionsExtensions.RunSafe(() =>
            {
                var cacheProvider = new HangerReferenceCacheManager(document);
                cacheProvider.FillCache();
            }, "DSHI: Error filling HangerReferenceCache");
            stopwatch.Stop();
            _galrinixDataCacheExecutionTime = stopwatch.Elapsed;
        }

        private static void ControlledApplication_DocumentOpened(object? sender, RevitAPIPostDocEventArgs e)
        {
            if (e.Document.IsFamilyDocument)
            {
                return;
            }
            // A disabled feature hides the three panes, but triggers, pane setup and cache filling
            // below still run for the document.
            if (!DirectShapeFeatureUpdater.IsFeatureEnabled)
            {
                DirectHangerDockablePaneUtils.HideIfShown();
                HangerHealthCheckDockablePaneUtils.HideIfShown();
                HangerManagerDockablePaneUtils.HideIfShown();
            }
            _lastActiveDoc = null;
            // Hanger types are defined before triggers are added; addTriggers later reads
            // DirectShapeHangerFilter from the same utility class.
            DirectShapeHangerTypeUtils.DefineTypesIfExists(e.Document);

            //Init dss document triggers
            addTriggers(e.Document);

            //Init Hanger Manager pane events
            HangerManagerDockablePaneUtils.OnDocumentOpened();

            //Init Hanger Healthcheck pane events and set update message if saved data exists
            HangerHealthCheckDockablePaneUtils.UpdateHealthChecker();

            // The reference cache is filled only in authenticated sessions; otherwise it stays
            // empty until DocumentChanged updates reach it.
            if (RevitRunTime.IsAuthenticated)
            {
                FillGalrinixDataCache(e.Document);
            }
        }

        /// <summary>
        /// Also reachable from inside the assembly, so triggers can be added for a document again
        /// after the open handler has run.
        /// </summary>
        internal static void addTriggers(Document document)
        {

            var addinId = document.Application.ActiveAddInId;

            // initialize updaters as local variables // if some updater wasn't added as trigger, they won't be called automatically
            // added as a trigger whenever initializing a document

            var directShapeHangerUpdater = new DirectShapeHangerUpdater(addinId);

            var attachmentUpdater = new StructureAttachmentUpdater(addinId);



            // add triggers for the directshape updater
            // whenever they're either added/moved/deleted or parameters of this object were changed
            var directShapeHangerFilter = DirectShapeHangerTypeUtils.DirectShapeHangerFilter;

            // One category filter per entry of MepFilter.SUPPORTED_GALRINIX, combined below into
            // one OR filter.
            var supportedMepCategoryFilters = MepFilter.SUPPORTED_GALRINIX
                .Select(cat => new ElementCategoryFilter(cat))
                .ToList<ElementFilter>();

            // categories of all supported elements to track location changes of them removing/adding attached hanger
            // tracking deletion of the attached hangers

            // collect filters of all supported categories
            var supportedMepCatFilter = new LogicalOrFilter(supportedMepCategoryFilters);

            // filter for structure attachments to track if they're deleted and remove attached elements
            var structureAttachmentsFilter = new LogicalOrFilter(new List<ElementFilter>()
            {
                new ElementCategoryFilter(BuiltInCategory.OST_Floors)
            });

            // filter for links and linked objects
            var linkedObjectsFilter = new ElementClassFilter(typeof(RevitLinkInstance));

            // filter for elements that structures could be attached to
            var hangerSupportElementsFilter = new LogicalOrFilter(new List<ElementFilter>()
            {
                linkedObjectsFilter,
                new ElementClassFilter(typeof(ReferencePlane)),
                new ElementClassFilter(typeof(Level)),
                structureAttachmentsFilter,
            });

            // global filter which contains filters for all kinds of elements to track
            var hangerTracksLocationAnywereFilter = new LogicalOrFilter(new List<ElementFilter>()
            {
                directShapeHangerFilter,
                hangerSupportElementsFilter,
                supportedMepCatFilter
            });

            // The hanger updater is triggered when hangers are added or change geometry.
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document, 
                directShapeHangerFilter, 
                Element.GetChangeTypeGeometry());

            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document, 
                directShapeHangerFilter, 
                Element.GetChangeTypeElementAddition());

            // Supported MEP elements trigger the hanger updater on addition, on geometry change
            // and on any change.
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document, 
                supportedMepCatFilter, 
                Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document,
                supportedMepCatFilter,
                Element.GetChangeTypeGeometry());
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document,
				supportedMepCatFilter,
	            Element.GetChangeTypeAny());

			// Link instances trigger the hanger updater both when added and on any change.
			UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document,
                linkedObjectsFilter,
                Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document,
                linkedObjectsFilter,
                Element.GetChangeTypeAny());
            
            // Deleting a hanger, a support element or a supported MEP element triggers the hanger
            // updater through the combined filter.
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document, 
                hangerTracksLocationAnywereFilter, 
                Element.GetChangeTypeElementDeletion());

            // Geometry changes of links, reference planes, levels and floors also trigger the
            // hanger updater.
            UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document, 
                hangerSupportElementsFilter, 
                Element.GetChangeTypeGeometry());

            // The attachment updater has one trigger only: deletion of floors.
            UpdaterRegistry.AddTrigger(attachmentUpdater.GetUpdaterId(), document,
                structureAttachmentsFilter,
                Element.GetChangeTypeElementDeletion());

            // A parameter trigger needs a parameter id, so it is read from the first hanger
            // DirectShape found in the document.
            var directShape = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(DirectShapeHangerTypeUtils.DirectShapeHangerFilter)
                .OfClass(typeof(DirectShape))
                .FirstElement();

            // When the document has no hanger yet, no parameter trigger is added, and parameter
            // edits do not trigger the updater until addTriggers runs again.
            if (directShape is not null)
            {
                var param = directShapeProperties.RetrieveProperty(directShape);
                if (param is not null)
                {
                    UpdaterRegistry.AddTrigger(directShapeHangerUpdater.GetUpdaterId(), document,
                        directShapeHangerFilter, 
                        Element.GetChangeTypeParameter(param.Id));
                }
            }
        }

        private static void registerMoveUpdater(Application? app)
        {
            var directShapeHangerUpdater = new DirectShapeHangerUpdater(app.ActiveAddInId);

            var attachmentUpdater = new StructureAttachmentUpdater(app.ActiveAddInId);

            // Each updater is registered only once per session, because registering an id that is
            // already registered throws.
            if (!UpdaterRegistry.IsUpdaterRegistered(directShapeHangerUpdater.GetUpdaterId()))
            {
                // Passing true registers the updater as optional, so documents can open without a
                // warning when the add-in is absent.
                UpdaterRegistry.RegisterUpdater(directShapeHangerUpdater, true);
            }

            if (!UpdaterRegistry.IsUpdaterRegistered(attachmentUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(attachmentUpdater, true);
            }
        }
    }
}
