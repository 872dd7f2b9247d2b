/*
 * Registers the clash detection dockable pane with Revit at startup and keeps its enabled state in
 * step with authentication. CreateDockablePane builds the one shared view model, wraps it in the
 * view and registers that view under a fixed pane id; HideIfShown looks the pane up again by the
 * same id. Document opened and created events and SetIsFeatureEnabled calls both push the enabled
 * state into the view model and hide the pane when the feature is off.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ClashDetection.Revit.DockablePanes.ViewModels;
using ClashDetection.Revit.DockablePanes.Views;
using ObroLix.HELPERS;
using BradeLia.Revit.Application;

namespace ClashDetection.Revit.DockablePanes
{
  public static class ClashDetectionDockablePaneUtils
  {
    public static ClashDetectionDockableViewModel ClashDetectionViewModel { get; private set; }

    public static void CreateDockablePane(UIControlledApplication uiControlApp)
    {
      uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
      uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
      // The shared view model can only be set by this class, so a second registration attempt
      // stops here.
      if (ClashDetectionViewModel is not null) throw new InvalidOperationException("Clash Detection dockable pane already exists.");

      ClashDetectionViewModel = new ClashDetectionDockableViewModel(uiControlApp);
      ClashDetectionDockableView clashDetection = new(ClashDetectionViewModel);
      DockablePaneId dockPaneId = new(new Guid("{94F00336-BE7E-4C90-BB57-C6BF278E9AD0}"));
      uiControlApp.RegisterDockablePane(dockPaneId, "Clash Detection", clashDetection);
    }

    internal static void SetIsFeatureEnabled(bool isEnabled)
    {
      if (ClashDetectionViewModel != null)
        ClashDetectionViewModel.SetIsFeatureEnabled(isEnabled);

      if (!isEnabled)
        HideIfShown();
    }

    internal static void HideIfShown()
    {
      DockablePaneId dpId = new(new Guid("{94F00336-BE7E-4C90-BB57-C6BF278E9AD0}"));
      // With no UI application the lookup yields null and nothing is hidden.
      DockablePane dockablePane = RevitRunTime.UiApp?.GetDockablePane(dpId);
      if (dockablePane is not null && dockablePane.IsShown())
        dockablePane.Hide();
    }

    private static void ControlledApplication_DocumentOpened(object sender, RevitAPIPostDocEventArgs e)
    {
      // Family documents are skipped, as in the view model, which builds no clash model for them.
      if (e.Document.IsFamilyDocument) return;

      bool isAuthenticated = RevitRunTime.IsAuthenticated;
      if (ClashDetectionViewModel != null)
        ClashDetectionViewModel.SetIsFeatureEnabled(isAuthenticated);
      
      if (!isAuthenticated)
        HideIfShown();
    }
  }
}
