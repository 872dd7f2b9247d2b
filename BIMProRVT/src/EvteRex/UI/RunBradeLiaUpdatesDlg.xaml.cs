/*
 * Shows the update notice dialog bound to a supplied BradeLiaUpdates_Model. The confirm button
 * closes it with a true result, and two other buttons open the model's download and release-notes
 * addresses through explorer.exe.
 */
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.DataModels.BradeLiaUpdates;
using System.Diagnostics;
using System.Windows;

namespace EvteRex.UI
{
    public partial class RunBradeLiaUpdatesDlg : BIMProWindow
    {
        internal BradeLiaUpdates_Model DataModel { get; set; }

        internal RunBradeLiaUpdatesDlg(BradeLiaUpdates_Model viewModel)
        {
            InitializeComponent();
            DataModel = viewModel;
            // DataModel and the DataContext are the same instance, so the bindings and the click
            // handlers read the same URLs.
            this.DataContext = DataModel;
        }

        /// <summary>
        /// Returns true to the caller, which saves the reminder interval chosen in the
        /// selectedDays combo box (SelectedDays).
        /// </summary>
        public void confirmSuppressionTime_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void downloads_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", DataModel.DownloadUrl);
        }

        private void releaseNotes_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", DataModel.ReleaseNotesUrl);
        }
    }
}
