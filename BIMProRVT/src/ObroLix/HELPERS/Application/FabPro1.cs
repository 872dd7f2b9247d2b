/*
 * Brings the add-in up inside Revit and tears it down again. OnStartup builds the ribbon,
 * subscribes the document, idling and ribbon handlers, registers the dynamic model updaters and
 * creates the dockable panes. OnShutdown unsubscribes those handlers and unregisters updaters
 * before closing the log. The event handlers mostly log what happened in the model or selection,
 * reset the static DocumentEdited flag, or raise BIMProUpdater.IsDisabled around save and sync
 * work. Other code hands work to QueueAction, and the Idling handler runs it later on Revit's API
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Windows;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using Microsoft.Win32;
using BradeLia.Common.Products;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

using ObroLix.HELPERS.Updaters;
using ObroLix.Spools.Utils;
using Autodesk.Windows;
using System.ComponentModel;
using Autodesk.Revit.Attributes;
using ClashDetection.Revit.DockablePanes;
using DirectShapeControl.DirectDockablePane;
using DirectShapeControl.Utils;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using DirectShapeControl.Init;
using DirectShapeParameters;
using FieldPoints.Revit.FieldPointsControl;
using System.Diagnostics;
using BradeLia.Fab.Authentication;

namespace ObroLix.HELPERS.Application
{
    // ReSharper disable once InconsistentNaming
    class FabPro1
    {
        /// <summary>
        /// Builds the usage tracker each event handler wraps in a using block. The document title
        /// goes through null-conditional access, so with no application, no active view or no
        /// document the title is simply null rather than an exception.
        /// </summary>
        private ResultTracker createEventTracker(string eventHandlerName)
        {
            IMSuiteCommand command = new LogEventHandler
                                                  (eventHandlerName,
                                                   RevitRunTime.UiApp?.ActiveUIDocument?.Document?.Title,
                                                   Log.ApplicationYear,
                                                   BradeLiaProducts.ApplicationProduct,
                                                   "Event Handler");
            return new ResultTracker(command);
        }

        // ReSharper disable once InconsistentNaming
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressCreateSpoolWarning(object sender, FailuresProcessingEventArgs e)
        {
            // Forwards unchanged to WarningSuppressions, so a failure-processing handler
            // subscribed through this class behaves exactly like one subscribed there; the three
            // wrappers below do the same.
            WarningSuppressions.SuppressCreateSpoolWarning(sender, e);
        }

        // ReSharper disable once InconsistentNaming
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressSetParametersWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressSetParametersWarning(sender, e);
        }

        // ReSharper disable once InconsistentNaming
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressCreateSpoolSheetWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressCreateSpoolSheetWarning(sender, e);
        }

        // ReSharper disable once InconsistentNaming
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressDuplicateValueWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressDuplicateValueWarning(sender, e);
        }

        //FAB-13257 - With BIMpro installation transitioning to a single install, when
        //BIMpro 9.1 environment is fully phased out, SubPaths will go back to a single path.
        //Using two separate paths to support this transition period.
        static string InstallSubPath => BradeLiaProducts.ApplicationProduct.InstallSubPath;
        static string BimProInstallSubPath => BradeLiaProducts.ApplicationProduct.InstallSubPath;
        public static string RevitVersionNumber => RevitRunTime.BradeLiaApp.RevitVersionNumber;
        public static double RevitSubVersionNumber => RevitRunTime.BradeLiaApp.RevitSubVersionNumber;
        /// <summary>
        /// Reads RevitRunTime on every access rather than caching, so these always reflect whatever
        /// RevitRunTime currently holds, including null before it is set.
        /// </summary>
        private static UIApplication UiApp => RevitRunTime.UiApp;
        private static UIControlledApplication _uiControlledApp => RevitRunTime.UiControlledApp;

        // ReSharper disable once InconsistentNaming
        public static bool SchemaUpdated { get; set; }
        // ReSharper disable once InconsistentNaming
        public static bool DocumentEdited { get; set; }
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once StringLiteralTypo
        public static string ServiceColorsJson { get; set; }
        // ReSharper disable once InconsistentNaming
        public static bool ConvertedValuesInAutoSpoolProcess { get; set; }
        // ReSharper disable once InconsistentNaming
        public static bool ConvertedValuesInAutoSpoolDialog { get; set; }
        // ReSharper disable once InconsistentNaming
        public static DateTime LastLogin { get; set; }

        // ReSharper disable once InconsistentNaming
        private static Queue<Action> _postponeActions { get; set; }

        /// <summary>
        /// Set by OnStartup before any ribbon work; onStartupBIMPro reads it, so it must be
        /// assigned first.
        /// </summary>
        protected RibbonBuilder RibbonBuilder { get; set; }

        /// <summary>
        /// Entry point for startup. The ribbon activation handler is hooked before anything else so
        /// clicks are recorded even if later setup fails. The notification check runs only when the
        /// product's version check is on and the user is authenticated. The rest of startup runs
        /// inside a ResultTracker tagged with the Revit model year, name "OnStartUp" and subgroup
        /// "EventHandler". Any exception from onStartupBIMPro propagates out after the tracker is
        /// disposed; otherwise Succeeded is returned.
        /// </summary>
        public Result OnStartup(RibbonBuilder ribbonBuilder)
        {
            ComponentManager.UIElementActivated += OnUiElementActivated;

            RibbonBuilder = ribbonBuilder;

            if (BradeLiaProducts.BIMPro.VersionCheck && RevitRunTime.IsAuthenticated)
            {
                BradeLiaUpdateUtils.CheckNotifications(IBradeliaCommand_Revit.ProductVersions);
            }

            BradeLiaCommand command = new BradeLiaCommand(BradeLiaProducts.ApplicationProduct);
            command.ModelYear = RevitVersionNumber;
            command.Name = "OnStartUp";
            command.SubGroup = "EventHandler";

            using (new ResultTracker(command))
            {
                onStartupBIMPro(ribbonBuilder.UiApp);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Logs Revit name, number and build plus the add-in assembly version, with " beta features
        /// enabled" appended when the ribbon builder reports beta on. It then creates buttons and
        /// applies visibility with a null argument, subscribes handlers, registers updaters and
        /// creates panes. Events are attached through RibbonRunTime's UiControlledApp property,
        /// while the panes and field-point setup use the uiControlApp argument passed from the
        /// ribbon builder.
        /// </summary>
        private void onStartupBIMPro(UIControlledApplication uiControlApp)
        {
            Log.Instance.Info($"{BradeLiaProducts.ApplicationProduct.Name} OnStartUp start");
            Log.Instance.Info("RevitVersionName: " + uiControlApp.ControlledApplication.VersionName);
            Log.Instance.Info("RevitVersionNumber: " + uiControlApp.ControlledApplication.VersionNumber);
            Log.Instance.Info("RevitVersionBuild: " + uiControlApp.ControlledApplication.VersionBuild);
            string betaFeaturesEnabled = RibbonBuilder.IsBetaEnabled ? " beta features enabled" : string.Empty;
            Log.Instance.Info("BIMProVersion: " + Assembly.GetExecutingAssembly().GetName().Version + betaFeaturesEnabled);
            Log.Instance.Debug("Ribbon Setup");

            RibbonBuilder.CreateButtons();
            RibbonBuilder.SetButtonVisibility(null);

            Log.Instance.Debug("Event Registration");

            // Document Events
            _uiControlledApp.ControlledApplication.DocumentChanged += onDocumentChanged;
            _uiControlledApp.ControlledApplication.DocumentClosing += onDocumentClosing;
            _uiControlledApp.ControlledApplication.DocumentSaved += onDocumentSaved;
            _uiControlledApp.ControlledApplication.DocumentSavedAs += onDocumentSavedAs;
            _uiControlledApp.ControlledApplication.DocumentSynchronizedWithCentral += onDocumentSynchronizedWithCentral;

            // The Idling handler is what drains the QueueAction queue; without it queued actions
            // never run.
            _uiControlledApp.Idling += fabPro1IdleThread;

            // Every opened document goes through the weight pass below.
            _uiControlledApp.ControlledApplication.DocumentOpened += set_m_weight_from_SQ_weight;

            // Only the first tab whose Id is "Modify" is watched; its Title changes drive the
            // selection logging in onModifyPanelChanged.
            foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
            {
                if (tab.Id == "Modify")
                {
                    tab.PropertyChanged += onModifyPanelChanged;
                    break;
                }
            }

            // Updater Registration
            Log.Instance.Debug("Updater Registration");
            // The same add-in id is used for the real updaters and for the placeholder ones below.
            AddInId addInId = _uiControlledApp.ActiveAddInId;
            // Registers this add-in's own updaters and their triggers; see registerUpdaters for
            // the filters.
            registerUpdaters(addInId);
            FieldPointsController.Initialize(uiControlApp);
            // Register empty dummy updaters to suppress updater-related errors caused by outdated BIMprojects
            new List<EmptyUpdaterForMissingUpdaterSuppression>()
            {
                //RevitAddinError on Field Points Updater
                new EmptyUpdaterForMissingUpdaterSuppression("Field Point Updater", addInId, new Guid("3664A354-25E5-4B8F-8211-636418D612C8")),
                //RevitAddinError on Hanger Attachment Updater
                new EmptyUpdaterForMissingUpdaterSuppression("Hanger Attachment Updater", addInId, new Guid("DC042632-9828-48E7-94BB-3792EA4A896A")),
                //RevitAddinError on Reference Point Updater
                new EmptyUpdaterForMissingUpdaterSuppression("Reference Point Updater", addInId, new Guid("CD79CEB5-9FE6-4ADD-9AC4-AED4FEBBE804")),
                //RevitAddinError on Spool Sheet Updater
                new EmptyUpdaterForMissingUpdaterSuppression("Spool Sheet Updater", addInId, new Guid("E8AAF4CE-00C5-4CB6-8275-F0B8DEA76F4E"))

            }.ForEach(x => UpdaterRegistry.RegisterUpdater(x, true));

            // DirectShapes Init Tasks
            initializeDirectShape(uiControlApp);

            // Dockable Panels
            ManageSpoolsUtils.RegisterDockablePane(uiControlApp);

            //Clash Detection
            ClashDetectionDockablePaneUtils.CreateDockablePane(uiControlApp);
            Log.Instance.Debug("Update Available Check");

            Log.Instance.Debug($"{BradeLiaProducts.ApplicationProduct.Name} OnStartUp End");
        }

        /// <summary>
        /// Runs on every DocumentOpened and recalculates the m_weight shared parameter for pipes
        /// and for family instances in the Generic Model or Pipe Accessory categories. The two
        /// collections are gathered first so no transaction is opened when the model has neither.
        /// All writes share one transaction named "Set m_weight", committed once after both loops.
        /// </summary>
        private void set_m_weight_from_SQ_weight(object sender, DocumentOpenedEventArgs e)
        {
            var doc = e.Document;
            var pipes = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe))
                .Cast<Autodesk.Revit.DB.Plumbing.Pipe>()
                .ToList();
            var hangers = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .WherePasses(new ElementMulticategoryFilter(new List<BuiltInCategory> {
                    BuiltInCategory.OST_GenericModel,
                    BuiltInCategory.OST_PipeAccessory
                }))
                .Cast<FamilyInstance>()
                .ToList();

            // A document with, say, 0 pipes and 3 such family instances still opens the
            // transaction; only when both counts are 0 is it skipped.
            if (pipes.Count > 0 || hangers.Count > 0)
            {
                // transaction
                using (var transaction = new Transaction(doc, "Set m_weight"))
                {
                    transaction.Start();
                    foreach (var pipe in pipes)
                    {
                        var weightParameter = pipe.get_Parameter(KeyDefs.BIMPro.m_weight.GUID);
                        // A pipe without the m_weight parameter ends the pipe loop; the pipes
                        // after it are not visited, though the hanger loop still runs.
                        if (weightParameter == null)
                        {
                            break;
                        }
                        double weight = HangerUtils.GetPipeWeightFromSQWeight(pipe);
                        // A computed weight of 0 or less leaves the existing parameter value
                        // untouched rather than overwriting it.
                        if (weight > 0)
                        {
                            weightParameter.Set(weight);
                        }
                    }
                    foreach (var hanger in hangers)
                    {
                        var weightParameter = hanger.get_Parameter(KeyDefs.BIMPro.m_weight.GUID);
                        // Unlike the pipe loop, a family instance without the parameter is skipped
                        // and the loop moves on to the next one.
                        if (weightParameter != null)
                        {
                            double weight = HangerUtils.GetInstanceWeightFromSQWeight(hanger);
                            if (weight > 0)
                            {
                                weightParameter.Set(weight);
                            }
                        }
                    }
                    transaction.Commit();
                }

            }

        }

        public enum DialogResult
        {
            Ok, Cancel
        }

        
        /// <summary>
        /// Holds the last ribbon item reported by ComponentManager.UIElementActivated; static so
        /// other code can read which button was pressed.
        /// </summary>
        public static Autodesk.Windows.RibbonItem ClickedButton { get; set; }

        /// <summary>
        /// Called when a ribbon element is activated, stores the activated item.
        /// </summary>
        private void OnUiElementActivated(object sender, UIElementActivatedEventArgs e)
        {
            // Assigned before the try so the item is stored even if creating the tracker throws.
            ClickedButton = e.Item;
            try
            {
                using (ResultTracker eventTracker = createEventTracker("OnUiElementActivated"))
                {
                    // This tracker still records the event, but these two outputs are switched off
                    // for it.
                    eventTracker.PostToChurn = false;
                    eventTracker.PostToDataDog = false;
                    ClickedButton = e.Item;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        // ReSharper disable once InconsistentNaming
        public Result OnShutdown(UIControlledApplication application)
        {
            Log.Instance.Debug("OnShutdown start");

            using (createEventTracker("OnShutDown"))
            {
                // Code to run when Revit closes (stop event handlers, etc)

                shutDownBimPro();
            }

            Log.Instance.Debug("OnShutdown end");
            Log.Instance.ShutDown();

            return Result.Succeeded;
        }

        /// <summary>
        /// Sets up the direct-shape hangers and their three dockable panes, then asks the REST
        /// client whether the DirectShapesHangers feature lock is enabled and hands that flag to
        /// DirectShapeFeatureUpdater.
        /// </summary>
        private void initializeDirectShape(UIControlledApplication uiControlApp)
        {
            DirectShapeHangersInitialization.Initialize(uiControlApp);
            DirectHangerDockablePaneUtils.CreateDockablePane(uiControlApp);
            HangerHealthCheckDockablePaneUtils.CreateDockablePane(uiControlApp);
            HangerManagerDockablePaneUtils.CreateDockablePane(uiControlApp);
            var isEnabled = BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.DirectShapesHangers);
            DirectShapeFeatureUpdater.SetIsFeatureEnabled(isEnabled);
        }

        /// <summary>
        /// Registers three updaters as optional (the true argument), so Revit does not warn about
        /// them when a document is opened where they are not present. Both spool updaters fire only
        /// on addition of an AssemblyInstance.
        /// </summary>
        private void registerUpdaters(AddInId _addInId)
        {
            BIMProUpdater updater = new BIMProUpdater(_addInId);
            UpdaterRegistry.RegisterUpdater(updater, true);

            // ElementIsElementTypeFilter(true) is inverted, so it matches instances rather than
            // element types.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                new ElementIsElementTypeFilter(true),
                Element.GetChangeTypeAny());

            // Deletion is registered as its own trigger on the same instance filter.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                new ElementIsElementTypeFilter(true),
                Element.GetChangeTypeElementDeletion());



            SpoolUniqueIdUpdater suU = new SpoolUniqueIdUpdater(_addInId);
            UpdaterRegistry.RegisterUpdater(suU, true);
            UpdaterRegistry.AddTrigger(suU.GetUpdaterId(),
                new ElementClassFilter(typeof(AssemblyInstance)),
                Element.GetChangeTypeElementAddition());

            SpoolsFabDataUpdater fabDataUpdater = new SpoolsFabDataUpdater(_addInId);
            UpdaterRegistry.RegisterUpdater(fabDataUpdater, true);
            UpdaterRegistry.AddTrigger(fabDataUpdater.GetUpdaterId(),
                new ElementClassFilter(typeof(AssemblyInstance)),
                Element.GetChangeTypeElementAddition());


            // These two check IsUpdaterRegistered first, which keeps a second registration with
            // the same id from being attempted.
            registerSharedParametersFabricationUpdater(_addInId);
            registerSharedParametersElementUpdater(_addInId);
        }

        /// <summary>
        /// Watches cable tray, conduit, duct, flex duct, flex pipe and pipe curves. All three
        /// triggers share one OR filter, so an element of any of those six categories fires the
        /// updater on addition, on any change, or on a geometry change.
        /// </summary>
        private void registerSharedParametersElementUpdater(AddInId addInId)
        {
            SharedParametersElementUpdater updater = new SharedParametersElementUpdater(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
                LogicalOrFilter spCategoryFilter = new LogicalOrFilter(
                    new List<ElementFilter>()
                    {
                        new ElementCategoryFilter(BuiltInCategory.OST_CableTray),
                        new ElementCategoryFilter(BuiltInCategory.OST_Conduit),
                        new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves)
                    }
                );

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeAny());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeGeometry());
            }
        }
        /// <summary>
        /// Same pattern as the element updater, with the four fabrication categories (ductwork,
        /// pipework, containment, hangers) added to the same six MEP curve categories, for ten
        /// categories in one OR filter.
        /// </summary>
        private void registerSharedParametersFabricationUpdater(AddInId addInId)
        {
            SharedParametersFabricationUpdater updater = new SharedParametersFabricationUpdater(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
                LogicalOrFilter spCategoryFilter = new LogicalOrFilter(
                    new List<ElementFilter>()
                    {
                        new ElementCategoryFilter(BuiltInCategory.OST_FabricationDuctwork),
                        new ElementCategoryFilter(BuiltInCategory.OST_FabricationPipework),
                        new ElementCategoryFilter(BuiltInCategory.OST_FabricationContainment),
                        new ElementCategoryFilter(BuiltInCategory.OST_FabricationHangers),
                        new ElementCategoryFilter(BuiltInCategory.OST_CableTray),
                        new ElementCategoryFilter(BuiltInCategory.OST_Conduit),
                        new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves),
                        new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves)
                    }
                );

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeAny());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), spCategoryFilter,
                    Element.GetChangeTypeGeometry());
            }

        }

        /// <summary>
        /// Reverses the subscriptions made in onStartupBIMPro, unregisters updaters and disposes
        /// the health-check pane and field-point controller. Any exception is logged and swallowed,
        /// so OnShutdown still finishes and shuts down the log.
        /// </summary>
        private void shutDownBimPro()
        {

            try
            {
                // Document Events
                _uiControlledApp.ControlledApplication.DocumentChanged -= onDocumentChanged;
                _uiControlledApp.ControlledApplication.DocumentClosing -= onDocumentClosing;
                _uiControlledApp.ControlledApplication.DocumentSaved -= onDocumentSaved;
                _uiControlledApp.ControlledApplication.DocumentSavedAs -= onDocumentSavedAs;
                _uiControlledApp.ControlledApplication.DocumentSynchronizedWithCentral -= onDocumentSynchronizedWithCentral;

                _uiControlledApp.Idling -= fabPro1IdleThread;

                unregisterUpdaters();

                HangerHealthCheckDockablePaneUtils.DisposeDockablePane();
                FieldPointsController.Dispose();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        internal static bool IsIdlingCommand { get; set; }

        /// <summary>
        /// The queue is created on first use and is static, so actions from any caller share one
        /// FIFO order. Nothing runs here; fabPro1IdleThread executes them on a later Idling event.
        /// </summary>
        public static void QueueAction(Action a)
        {
            if (_postponeActions == null)
            {
                _postponeActions = new Queue<Action>();
            }
            _postponeActions.Enqueue(a);
        }

        /// <summary>
        /// Formats an element as "UniqueId|ClassName|" followed by "FamilyName: TypeName" when the
        /// element has a type. For a FamilyInstance whose type is "Clevis" in family "Hanger" this
        /// gives "&lt;UniqueId&gt;|FamilyInstance|Hanger: Clevis"; an element without an
        /// ElementType ends at the second bar.
        /// </summary>
        private string getElementInfo(Autodesk.Revit.DB.Element element)
        {
            var elementType = element.Document.GetElement(element.GetTypeId()) as ElementType;
            var info = element.UniqueId + "|" + element.GetType()?.Name + "|";
            if(elementType != null)
            {
                info += elementType.FamilyName + ": " + elementType.Name;
            }
            return info;
        }
        /// <summary>
        /// Deleted elements can no longer be fetched, so only the id is formatted. GetType() here
        /// is always ElementId, so id 12345 gives "12345|ElementId|".
        /// </summary>
        private string getElementIdInfo(ElementId elementId)
        {
            return elementId.GetValue_Integer() + "|" + elementId.GetType()?.Name + "|";
        }
        /// <summary>
        /// Builds one log record per model change, with the operation, the comma-joined transaction
        /// names and formatted lists of added, modified and deleted elements. It also hands the
        /// record to TransactionHistory. Everything is logged, so it returns early when there is no
        /// log.
        /// </summary>
        private void onDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            using (createEventTracker("onDocumentChanged"))
            {
                if (Log.Instance == null)
                    return;
                try
                {
                    var doc = e.GetDocument();
                    var added = new List<string>();
                    foreach (var id in e.GetAddedElementIds())
                    {
                        // Invalid ids and elements that no longer exist or are no longer valid are
                        // skipped rather than failing the whole record.
                        if (id == null || id == ElementId.InvalidElementId)
                            continue;
                        var element = doc.GetElement(id);
                        if(element == null || !element.IsValidObject)
                            continue;
                        added.Add(getElementInfo(element));
                    }

                    var modified = new List<string>();
                    foreach (var id in e.GetModifiedElementIds())
                    {
                        if (id == null || id == ElementId.InvalidElementId)
                            continue;
                        var element = doc.GetElement(id);
                        if (element == null || !element.IsValidObject)
                            continue;
                        modified.Add(getElementInfo(element));
                    }

                    var deleted = new List<string>();
                    foreach (var id in e.GetDeletedElementIds())
                    {
                        if (id == null || id == ElementId.InvalidElementId)
                            continue;
                        // Deleted ids are also dropped from the hanger-name cache so stale names
                        // are not reused.
                        HangerNamesCreator.TryRemoveFromCache(id);
                        deleted.Add(getElementIdInfo(id));
                    }
                    var tData = new TransactionData(e?.Operation.ToString(), string.Join(",", e.GetTransactionNames()), added, modified, deleted);
                    // default to false unless explicitely set
                    var value = BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.AssociatedWithBim360) as bool?;
                    // The stored setting may be missing; a null reads as false, so ids are tracked
                    // only when AssociatedWithBim360 is explicitly true.
                    TransactionHistory.Instance.TrackAddedOrModifiedIds = value.HasValue && value.Value;
                    // The history receives the record before it is serialized and logged.
                    TransactionHistory.Instance.SetPreviousTransaction(tData);
                    var info = tData.SerializeOneToJSON();
                    Log.Instance.Info("Document Changed: " + info);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, nameof(onDocumentChanged));
                }
            }
        }

        /// <summary>
        /// The tracker records only the closing event. BIMProUpdater.IsDisabled is raised just for
        /// the duration of this handler and cleared before it returns.
        /// </summary>
        private void onDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentClosing"))
            {
            }

            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Saving clears DocumentEdited. IsDisabled is raised before the tracker and cleared after
        /// it, so it is back to false even when the inner block catches an exception.
        /// </summary>
        private void onDocumentSaved(object sender, DocumentSavedEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSaved"))
            {
                try
                {
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
            BIMProUpdater.IsDisabled = false;
        }

        private void onDocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSavedAs"))
            {
                try
                {
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Raises IsDisabled and leaves it raised. Clearing it is left to
        /// onDocumentSynchronizedWithCentral.
        /// </summary>
        private void onDocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSynchronizingWithCentral"))
            {
                try
                {
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Clears DocumentEdited after a sync and clears the IsDisabled flag that the synchronizing
        /// handler leaves raised.
        /// </summary>
        private void onDocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            using (createEventTracker("onDocumentSynchronizedWithCentral"))
            {
                try
                {
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Treats a Title change on the Modify tab as a selection change. It reads the current
        /// selection of the active document, formats each valid element like the change log, and
        /// writes one "Selection Changed" record. It returns quietly when there is no application
        /// or active document.
        /// </summary>
        private void onModifyPanelChanged(object sender, PropertyChangedEventArgs e)
        {
            using (createEventTracker("onModifyPanelChanged"))
            {
                try
                {
                    // Only Title changes count; other property changes on the tab are ignored.
                    if (sender is RibbonTab && e.PropertyName == "Title")
                    {
                        try
                        {
                            if (UiApp == null)
                                return;
                            UIDocument uidoc = UiApp.ActiveUIDocument;
                            if (uidoc == null)
                                return;
                            var added = new List<string>();

                            foreach (var id in uidoc.Selection.GetElementIds())
                            {
                                if (id == null || id == ElementId.InvalidElementId)
                                    continue;
                                var element = uidoc.Document.GetElement(id);
                                if (element == null || !element.IsValidObject)
                                    continue;
                                added.Add(getElementInfo(element));
                            }

                            var selectionData = new SelectionData(added);
                            var info = selectionData.SerializeOneToJSON();
                            Log.Instance.Info("Selection Changed: " + info);
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs every queued action in FIFO order, on Revit's API thread. The while loop re-checks
        /// Count, so actions queued by an earlier action in the same pass also run now. An action
        /// that throws has already been dequeued and is lost; the ones after it stay queued until
        /// the next Idling event.
        /// </summary>
        private void fabPro1IdleThread(object sender, IdlingEventArgs e)
        {
            using (createEventTracker("fabPro1IdleThread"))
            {
                try
                {
                    //Execute all postponed actions
                    if (_postponeActions != null)
                    {
                        while (_postponeActions.Count > 0)
                        {
                            Action act = _postponeActions.Dequeue();
                            act();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Builds updater objects only to get their ids, and unregisters each one only if it is
        /// currently registered.
        /// </summary>
        private void unregisterUpdaters()
        {
            AddInId _addInId = _uiControlledApp.ActiveAddInId;
            BIMProUpdater updater = new BIMProUpdater(_addInId);
            SharedParametersFabricationUpdater updater2 = new SharedParametersFabricationUpdater(_addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
            if (UpdaterRegistry.IsUpdaterRegistered(updater2.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater2.GetUpdaterId());
            }
        }

        internal static void PreLoadDependenciesFromPluginFolder(Uri assemblyUri)
        {
            try
            {
                FileInfo fi = new FileInfo(assemblyUri.LocalPath);

                List<string> filesToPreload = new List<string>();
                filesToPreload.Add("DocumentFormat.OpenXml.dll");
                filesToPreload.Add("ImageProcessor.dll");
                filesToPreload.Add("OpenXmlPowerTools.dll");
                filesToPreload.Add("System.IO.Packaging.dll");
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Exception in PreLoadDependenciesFromPluginFolder.");
            }

        }

    }
}
