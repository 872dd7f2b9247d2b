/*
 * Starts, runs and stops the BIMPro Revit add-in. On startup it adds assembly-resolve handlers,
 * creates the shared FabPro1 instance and the ribbon builder, and hooks ribbon-click and dialog
 * events. It then passes startup on to FabPro1.OnStartup with that ribbon builder. Shutdown goes
 * to the same FabPro1 instance, so OnRevitStart must have run first. Sign-in and sign-out events
 * switch the direct-shape, clash-detection and spool features and refresh button visibility.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI.Events;
using BIMPro.Application;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using ClashDetection.Revit.DockablePanes;
using ObroLix.HELPERS.Updaters;
using BradeLia.Revit.Utilities;
using System.IO;
using System.Reflection;
using ObroLix.Spools.Utils;
using ObroLix.RIBBONUI.BIMProRibbon;

namespace ObroLix.HELPERS.Application
{
    public class BIMProRVT : IMSuiteRevitApp
    {
        #region FIELDS AND PROPERTIES

        /// <summary>
        /// Casts the running app held by RevitRunTime, and gives null if that app is not a
        /// BIMProRVT.
        /// </summary>
        internal static BIMProRVT BradeLiaApp => RevitRunTime.BradeLiaApp as BIMProRVT;
        /// <summary>
        /// Set once in OnRevitStart and read again in OnRevitShutdown, so startup and shutdown work
        /// on the same instance.
        /// </summary>
        internal static FabPro1 FabPro1 { get; private set; }

        public override BradeLiaProduct Product => BradeLiaProducts.BIMPro;
        #endregion

        #region CONSTRUCTOR

        public BIMProRVT()
        { }

        #endregion
        /// <summary>
        /// Built in OnRevitStart; the authentication handlers and InitializeTabs call it to show or
        /// hide buttons.
        /// </summary>
        protected RibbonBuilder RibbonBuilder { get; set; }

        #region OVERRIDE METHODS

        private protected override Autodesk.Revit.UI.Result OnRevitStart(Autodesk.Revit.UI.UIControlledApplication uiControlApp)
        {
            try
            {
                // Both handlers stay attached for the add-in's lifetime, and each returns null
                // when it cannot supply the requested assembly.
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => ResolveEmbeddedResourceAssemblies(args);
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => ResolveDependenciesAssemblies(args);
                
                FabPro1 = new FabPro1();

                RibbonBuilder = new BIMProRibbonBuilder(uiControlApp);

                Autodesk.Windows.ComponentManager.UIElementActivated += ModifyContextClick.FP_ContextualButtons_Click;

                uiControlApp.DialogBoxShowing += handleDialogShowing;
                
                // Any exception thrown before this point or inside FabPro1.OnStartup is logged and
                // becomes Result.Failed.
                return FabPro1.OnStartup(RibbonBuilder);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                Log.Instance.Error(ex);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        /// <summary>
        /// Answers the missing third-party updater task dialog with OK so it does not block the
        /// user; every other dialog passes through unchanged.
        /// </summary>
        void handleDialogShowing(object sender, DialogBoxShowingEventArgs e)
        {
            TaskDialogShowingEventArgs args = e as TaskDialogShowingEventArgs;

            if (args != null && args.DialogId == "TaskDialog_Missing_Third_Party_Updater")
            {
                args.OverrideResult((int)Autodesk.Revit.UI.TaskDialogResult.Ok);
            }
        }

        internal static Assembly ResolveEmbeddedResourceAssemblies(ResolveEventArgs args) 
        { 
            return null;
        }
        
        /// <summary>
        /// Looks in the folder that holds this add-in's own assembly. A request whose name contains
        /// System.Text.Json is served from System.Text.Json.dll in that folder if the file exists.
        /// Any other request loads a file named exactly args.Name from that folder, if there is
        /// one.
        /// </summary>
        internal static Assembly ResolveDependenciesAssemblies(ResolveEventArgs args) 
        { 
            string targetDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (string.IsNullOrEmpty(targetDirectory) || !Directory.Exists(targetDirectory))
            { 
                return null;
            }

            if (args.Name.Contains("System.Text.Json"))
            {
                string textJson = Path.Combine(targetDirectory, "System.Text.Json.dll");
                if (File.Exists(textJson))
                    return Assembly.LoadFrom(textJson);
            }

            string dllToLoad = Path.Combine(targetDirectory, args.Name);
            if (File.Exists(dllToLoad))
            {
                return Assembly.LoadFrom(dllToLoad);
            }

            return null;
            
        }
        private protected override Autodesk.Revit.UI.Result OnRevitShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return FabPro1.OnShutdown(application);
        }

        #endregion

        #region OnAuthenticated/OnDeAuthenticated

        /// <summary>
        /// Passing null to SetButtonVisibility refreshes the ribbon without a document, and all
        /// three features are turned off.
        /// </summary>
        private protected override void OnDeAuthenticated(object sender, EventArgs e)
        {
            RibbonBuilder.SetButtonVisibility(null);

            DirectShapeFeatureUpdater.SetIsFeatureEnabled(false);

            ClashDetectionDockablePaneUtils.SetIsFeatureEnabled(false);

            ManageSpoolsUtils.SetIsFeatureEnabled(false);
        }

        /// <summary>
        /// Direct-shape hangers and spool management follow the server's feature locks, while clash
        /// detection is turned on for every signed-in session.
        /// </summary>
        private protected override void OnAuthenticated(object sender, BradeLiaAuthArgs e)
        {
            RibbonBuilder.SetButtonVisibility(null);

            DirectShapeFeatureUpdater.SetIsFeatureEnabled(BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.DirectShapesHangers));

            ClashDetectionDockablePaneUtils.SetIsFeatureEnabled(true);

            ManageSpoolsUtils.SetIsFeatureEnabled(BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.BimProClassic));
        }

        #endregion

        #region METHODS
        internal override void InitializeTabs(Autodesk.Revit.DB.Document doc)
        {
            RibbonBuilder.SetButtonVisibility(doc);
        }
        #endregion
    }

}
