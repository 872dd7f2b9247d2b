/*
 * Code-behind for the user schedule list: buttons add and remove definitions in the bound
 * OtherTab_VM, and loading refreshes its error message when any definition has errors. Each
 * handler logs its start and logs, rather than rethrows, any exception.
 */
using BradeLia.Logging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ViewFrames.UI.ViewModels;

namespace ViewFrames.UI
{
    /// <summary>
    /// Interaction logic for OtherScheduleControl.xaml
    /// </summary>
    public partial class OtherScheduleControl : UserControl
    {
        /// <summary>
        /// Null when DataContext is not an OtherTab_VM.
        /// </summary>
        public OtherTab_VM ViewModel => DataContext as OtherTab_VM;

        public OtherScheduleControl()
        {
            InitializeComponent();
        }

        private void AddSchedule_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info($"{nameof(AddSchedule_Click)} start");

            try
            {
                if (ViewModel == null)
                {
                    return;
                }
                // The new definition takes its defaults: no name or template, unassigned, TopRight
                // position and the default ScheduleType.
                Schedules.OtherScheduleDefinition newSchedule = new Schedules.OtherScheduleDefinition();
                ViewModel.ScheduleDefinitions.Add(newSchedule);
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void RemoveSchedule_Button(object sender, RoutedEventArgs e)
        {
            // Only a Button whose DataContext is an OtherScheduleDefinition_VM removes anything;
            // the row's own data context identifies which entry to drop.
            if (!(sender is Button button))
            {
                return;
            }
            if (!(button.DataContext is OtherScheduleDefinition_VM reference))
            {
                return;
            }
            Log.Instance.Info("RemoveSchedule_Click start");

            try
            {
                ViewModel.ScheduleDefinitions.Remove(reference);
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }

        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info($"{nameof(OnLoad)} Error Message Visibility");

            try
            {
                // The error message is refreshed only when at least one definition reports errors.
                if (ViewModel.ScheduleDefinitions.Any(x => x.HasErrors))
                {
                    ViewModel.UpdateErrorMessage();
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }


    }
}
