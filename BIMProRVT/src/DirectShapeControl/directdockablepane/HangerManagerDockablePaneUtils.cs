/*
 * Owns the hanger manager dockable pane. CreateDockablePane loads column filter settings from the
 * settings file, builds the view model and view, and registers the pane under a fixed GUID. The
 * other members react to documents opening and closing and to show and hide requests, and refresh
 * the manager only when the pane is visible. UpdateManagerState, OnDocumentOpened and
 * ShowDockablePane use ViewModel without a null check, so CreateDockablePane must run first;
 * OnDocumentClosing tolerates a missing view model.
 */
namespace DirectShapeControl.DirectDockablePane
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using BradeLia.Revit.Application;
    using BradeLia.XMLSettings;
    using System;
    using System.Diagnostics;

    using DirectShapeControl.DirectDockablePane.View;
    using DirectShapeControl.Static;
    using DirectShapeControl.UI.ViewModel.HealthCheck;
    using System.Collections.Generic;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.ViewModels;

    internal class HangerManagerDockablePaneUtils
    {
        // ******************** [ Private Properties ] ********************

        private static readonly string HangerManagerDockablePaneId
            = Constants.UI.HANGER_MANAGER_ID;

        private static readonly string HangerManagerDockablePaneTitle
            = Constants.UI.HANGER_MANAGER_PANE_TITLE;

        /// <summary>
        /// Set only in CreateDockablePane and shared by every static member here.
        /// </summary>
        private static HangerManager_RevitViewModel ViewModel
        {
            get;
            set;
        }

        private static DockablePane DockablePane
        {
            get
            {
                // The id is rebuilt on each read, and the result is null when there is no UI
                // application.
                DockablePaneId id = new DockablePaneId(new Guid(HangerManagerDockablePaneId));
                return RevitRunTime.UiApp?.GetDockablePane(id);
            }
        }

        // ******************** [ Internal Methods ] ********************

        public static void CreateDockablePane(UIControlledApplication uiControlApp)
        {
            SettingsXML<HangerManagerColumnFilterSettings> filterSettings = new SettingsXML<HangerManagerColumnFilterSettings>(RevitRunTime.SettingsFileLocation);
            // The stopwatch is started before the view model is built and is then handed to the
            // view.
            Stopwatch stopwatch = Stopwatch.StartNew();

            ViewModel = new HangerManager_RevitViewModel(uiControlApp, filterSettings.XMLSettings);
            HangerManagerDockableView hangerManagerDockableView = new HangerManagerDockableView(
                dataModel: ViewModel,
                stopwatch);
            DockablePaneId id = new DockablePaneId(new Guid(HangerManagerDockablePaneId));
            uiControlApp.RegisterDockablePane(id, HangerManagerDockablePaneTitle, hangerManagerDockableView);
        }

        public static void UpdateManagerState(IEnumerable<DirectShape> elements)
        {
            ViewModel.UpdateWindowMessage(elements);
        }

        public static void OnDocumentOpened()
        {
            // The source is always reset. A refresh happens only when the pane is showing; a
            // hidden pane is refreshed later when ShowDockablePane opens it.
            ViewModel.ResetSource();
            if (DockablePane?.IsShown() ?? false)
            {
                ViewModel.RefreshManager();
            }
        }

        public static void ShowDockablePane()
        {
            var pane = DockablePane;
            // This runs only when the pane exists and is hidden, refreshing before Show. A pane
            // that is already showing is left alone, and a null pane does nothing.
            if (pane?.IsShown() == false)
            {
                ViewModel.RefreshManager();
                pane.Show();
            }
        }

        internal static void HideIfShown()
        {
            DockablePane pane = DockablePane;
            if (pane?.IsShown() == true)
            {
                pane.Hide();
            }
        }

        internal static void OnDocumentClosing()
        {
            // Safe to call before CreateDockablePane, because of the null-conditional call.
            ViewModel?.ClearItems();
        }
    }
}
