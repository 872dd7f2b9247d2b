/*
 * Registers and drives the dockable Spool Manager pane inside Revit. RegisterDockablePane must run
 * exactly once: it hooks document open/create and pane-visibility events, creates the single
 * shared view model and registers the view under a fixed pane id, and a second call throws.
 * Whether the feature is enabled follows authentication on every non-family document open or
 * create, or an explicit SetIsFeatureEnabled call, and disabling also hides the pane. Showing the
 * pane refreshes its spool data, and hiding it turns auto-refresh off.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Net.Extensions.Primitives;
using ObroLix.Spools.Views;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using System;
using System.Windows;

namespace ObroLix.Spools.Utils
{
    /// <summary>
    /// Methods for managing the Spool Manager dockable pane.
    /// </summary>
    internal static class ManageSpoolsUtils
    {

        /// <summary>
        /// Every method rebuilds its DockablePaneId from this same string, so they all address the
        /// one registered pane.
        /// </summary>
        internal const string GUID = "CA726A52-CFAA-4466-AB3E-0E67C67898DD";

        /// <summary>
        /// Null until RegisterDockablePane runs, which is why each caller checks it first.
        /// </summary>
        internal static SpoolManagerDockableViewModel SpoolManagerViewModel { get; private set; }

        internal static void RegisterDockablePane(UIControlledApplication uiControlApp)
        {
            // One handler serves both events because both event-argument types derive from
            // RevitAPIPostDocEventArgs, the parameter type the handler accepts.
            uiControlApp.ControlledApplication.DocumentOpened += new EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs>(ControlledApplication_DocumentOpened);
            uiControlApp.ControlledApplication.DocumentCreated += new EventHandler<Autodesk.Revit.DB.Events.DocumentCreatedEventArgs>(ControlledApplication_DocumentOpened);

            uiControlApp.DockableFrameVisibilityChanged += new EventHandler<Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs>(UiControlApp_DockableFrameVisibilityChanged);

            if (SpoolManagerViewModel == null)
            {
                SpoolManagerViewModel = new SpoolManagerDockableViewModel(uiControlApp);
                var spoolmanager = new SpoolManagerDockableView(SpoolManagerViewModel);

                Guid paneGuid = new Guid(GUID);
                DockablePaneId mDockableId = new DockablePaneId(paneGuid);

                uiControlApp.RegisterDockablePane(mDockableId, "Spool Manager", spoolmanager);
            }
            else
            {
                throw new InvalidOperationException("Spool Manager dockable pane already exists.");
            }
        }

        /// <summary>
        /// Disabling hides the pane even when no view model exists yet. Enabling only updates the
        /// view model and does not show the pane.
        /// </summary>
        internal static void SetIsFeatureEnabled(bool isEnabled)
        {
            if (SpoolManagerViewModel != null)
            {
                SpoolManagerViewModel.SetIsFeatureEnabled(isEnabled);
            }

            if (!isEnabled)
            {
                HideIfShown();
            }
        }

        /// <summary>
        /// Does nothing when RevitRunTime.UiApp is not yet available or the pane is already hidden.
        /// </summary>
        internal static void HideIfShown()
        {
            Guid paneGuid = new Guid(GUID);
            DockablePaneId mDockableId = new DockablePaneId(paneGuid);

            var revit = RevitRunTime.UiApp;
            if (revit != null)
            {
                DockablePane pane = revit.GetDockablePane(mDockableId);

                if (pane != null && pane.IsShown())
                {
                    pane.Hide();
                }
            }

        }
        

        /// <summary>
        /// Family documents are ignored, so opening one leaves the current enabled state unchanged.
        /// Project documents re-read authentication each time.
        /// </summary>
        private static void ControlledApplication_DocumentOpened(object sender, Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs e)
        {
            if (e.Document.IsFamilyDocument)
                return;

            var isAuthenticated = RevitRunTime.IsAuthenticated;
            if (SpoolManagerViewModel != null)
            {
                SpoolManagerViewModel.SetIsFeatureEnabled(isAuthenticated);
            }
            
            if (!isAuthenticated)
            {
                HideIfShown();
            }
        }

        /// <summary>
        /// Reacts only to this pane's id and only after the view model exists; events for other
        /// dockable panes pass through untouched.
        /// </summary>
        private static void UiControlApp_DockableFrameVisibilityChanged(object sender, Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs e)
        {
            Guid paneGuid = new Guid(GUID);
            DockablePaneId mDockableId = new DockablePaneId(paneGuid);

            if (e.PaneId == mDockableId && SpoolManagerViewModel != null)
            {
                if (e.DockableFrameShown)
                {
                    SpoolManagerViewModel.RefreshSpoolsData();
                }
                else
                {
                    //We want to stop refreshing the data when the window is hidden for performance reasons
                    SpoolManagerViewModel.SetAutoRefreshSpools(false);
                }
            }
        }

   }
}
