using DirectShapeControl.UI.Bars;
using DirectShapeControl.UI.Views.GlobalSettings;
using DirectShapeControl.UI.ViewModel.GlobalSettings;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Entry point that opens the global hanger settings dialog and wires its save, apply and
    /// cancel flows.
    /// </summary>
    public static class PlacementSetupUtils
    {
        #region Methods

        public static void GlobalPlacementSetup()
        {
            var globalSettingsUtils = new GlobalHangerSettingStoringUtils(true);

            var settingsWindow = new GlobalHangerSettingsWindow();

            // The view model edits whatever GetSettings returns, so when no file exists yet the
            // first save writes out the defaults with the user's edits.
            var viewModel = new GlobalHangerSettings_ViewModel(globalSettingsUtils.GetSettings());
            settingsWindow.DataContext = viewModel;
            // Attach eventhandlers for manipulation window states.
            viewModel.Canceled += (sender, args) =>
            {
                // Close the settings window if canceled event has been fired
                settingsWindow.Close();
            };
            // Apply saves but leaves the window open, so the popup is owned by the settings
            // window.
            viewModel.Applied += (sender, args) =>
            {
                // Save settings
                globalSettingsUtils.SaveSettings(viewModel.Model);

                // Notify the user with pop up window.
                CydeVio.Utils.DialogUtils.DisplayNotificationPopUp("Hanger settings have been successfully saved", 2, 100, 75, settingsWindow);
            };
            // Closing saves before closing the window; the popup is given no owner because its
            // owner window is about to go away.
            viewModel.Closed += (sender, args) =>
            {
                // Save settings
                globalSettingsUtils.SaveSettings(viewModel.Model);

                // Notify the user with pop up window.
                CydeVio.Utils.DialogUtils.DisplayNotificationPopUp("Hanger settings have been successfully saved", 2, 100, 75, null);

                // Close the window
                settingsWindow.Close();
            };

            // Open as modal dialog
            settingsWindow.ShowDialog();
        }

        #endregion
    }
}
