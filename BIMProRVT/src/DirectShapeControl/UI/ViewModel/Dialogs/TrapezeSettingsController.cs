/*
 * Process-wide singleton that manages one advanced trapeze-hanger settings window at a time,
 * either modal or modeless. OpenAdvancedSettings builds Save, Apply and Close commands on the
 * shared view model, capturing the caller's callbacks and the dialog flag, and then shows the
 * window. Window being non-null marks an open window, and the Closed handler clears it and runs
 * the caller's close action. UpdateData and DisableSettingsWindow switch the view model's enabled
 * state while the window stays open.
 */
using DirectShapeControl.Model;
using DirectShapeControl.UI.Views.Settings;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel.Dialogs
{
    public class TrapezeSettingsController
    {
        private static TrapezeSettingsController _instance;
        private Action onCloseAction;

        internal TrapezeHangerSettingsViewModel DataModel { get; }

        internal TrapezeHangerSettingsWindow Window { get; private set; }

        private TrapezeSettingsController()
        {
            DataModel = new TrapezeHangerSettingsViewModel();
        }

        public static TrapezeSettingsController GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TrapezeSettingsController();
            }

            return _instance;
        }

        public void OpenAdvancedSettings(Action<List<TrapezeRodModel>, List<TrapezeModel>, Length> onSuccess, bool isDialog = false)
        {
            // Overload for callers that need no close notification; it passes a no-op close
            // action.
            OpenAdvancedSettings(onSuccess, () => { }, isDialog);
        }

        public void OpenAdvancedSettings(Action<List<TrapezeRodModel>, List<TrapezeModel>, Length> onSuccess, Action onClose, bool isDialog = false)
        {
            // Only one window can be open at a time, and Window is reset to null by the Closed
            // handler, or by CloseAdvancedSettings when closing fails.
            if (Window != null)
            {
                throw new InvalidOperationException("Advanced Trapeze Hanger Settings Window is already opened.");
            }
            onCloseAction = onClose;

            Window = new TrapezeHangerSettingsWindow();
            DataModel.IsDialog = isDialog;

            // Save reads DataModel.ApplyCommand when it runs, so it uses the Apply command
            // assigned below. In modeless mode Apply keeps the window open and Save then closes
            // it; in dialog mode Apply closes the window itself and Save does not close it a
            // second time.
            DataModel.SaveCommand = new Command(_ =>
            {
                // Apply and Save settings
                DataModel.ApplyCommand.Execute(Window);
                if (!isDialog)
                {
                    DataModel.CloseCommand.Execute(Window);
                }
            });

            DataModel.ApplyCommand = new Command(_ =>
            {
                // Apply settings
                onSuccess(DataModel.RodsViewModel.Rods.Select(rod => rod.Clone() as TrapezeRodModel).ToList(),
                    DataModel.TiersViewModel.Tiers.OrderBy(tier => tier.TierName).Select(tier => new TrapezeModel(tier)).ToList(),
                    DataModel.MaxVerticalOffset);
                if (isDialog)
                {
                    DataModel.CloseCommand.Execute(Window);
                }
            });

            DataModel.CloseCommand = new Command(_ =>
            {
                // Close
                CloseAdvancedSettings();
            });

            Window.DataContext = DataModel;
            Window.Closed += TrapezeHangerSettingsWindow_Closed;

            // ShowDialog blocks until the window closes, while Show returns at once and leaves the
            // window open alongside the caller.
            if (isDialog)
            {
                Window.ShowDialog();
            } 
            else
            {
                Window.Show();
            }
        }

        public void CloseAdvancedSettings()
        {
            if (Window == null)
            {
                return;
            }

            try
            {
                // A normal close raises Closed, which clears Window. If Close throws, the error is
                // logged and Window is cleared here so that a later open is not refused.
                Window.Close();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                Window = null;
            }
        }


        public void UpdateData(List<TrapezeRodModel> rods, List<TrapezeModel> tiers, bool isAutoFloorModeOff, double verticalOffset)
        {
            DataModel.UpdateData(rods, tiers, isAutoFloorModeOff, verticalOffset);
            DataModel.IsEnabled = true;
        }

        /// <summary>
        /// Used to disable the advanced settings window. (can be reenabled by calling UpdateData)
        /// </summary>
        public void DisableSettingsWindow()
        {
            DataModel.IsEnabled = false;
        }

        /// <summary>
        /// Unsubscribes before clearing Window so that this window's handler does not stay
        /// attached, then notifies the caller through the close action stored at open time.
        /// </summary>
        private void TrapezeHangerSettingsWindow_Closed(object sender, EventArgs e)
        {
            if (sender is TrapezeHangerSettingsWindow window)
            {
                window.Closed -= TrapezeHangerSettingsWindow_Closed;
                Window = null;

                onCloseAction?.Invoke();
            }
        }
    }
}
