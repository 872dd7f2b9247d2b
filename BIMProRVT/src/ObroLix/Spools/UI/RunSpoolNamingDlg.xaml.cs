/*
 * A modal dialog that asks for a spool name and binds to RunSpoolNaming_DataModel. OK trims the
 * text and checks it against the model's existing spools, skipping any ignorable names. A
 * duplicate shows a warning and leaves the dialog open. Any other name is stored in the model and
 * the dialog closes with a true result. Escape and Return are routed through the same button
 * handlers.
 */
using System.Windows;
using System.Windows.Input;

using BradeLia.UI.Extensions;

namespace ObroLix.Spools.UI {
    /// <summary>
    /// Interaction logic for RunSpoolNamingDlg.xaml
    /// </summary>
    public partial class RunSpoolNamingDlg : BRADELIA.WPF.Controls.BIMProWindow {
        internal RunSpoolNaming_DataModel DataModel { get; set; }
        internal RunSpoolNamingDlg(RunSpoolNaming_DataModel dataModel) {
            DataModel = dataModel;
            InitializeComponent();
            tbSpoolName.Focus();
            DataContext = DataModel;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            var spoolName = tbSpoolName.Text.Trim();
            if (spoolName != null && Spooling.SpoolHelpers.IsSpoolNameInUse(DataModel.ExistingSpools, DataModel.IgnorableNames, spoolName)) {
                MessageBox.Show($"Spool name ({spoolName}) already exists!  Please use a different name.", "Invalid Spool Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            DataModel.SpoolName = spoolName;
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
           // Closing without setting DialogResult makes ShowDialog return false, so cancel leaves
           // DataModel.SpoolName untouched.
           Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.Escape: btnCancel_Click(sender, e); break;
                // Return submits only while the model reports the name as valid, so the keyboard
                // cannot submit a name the model rejects.
                case Key.Return: if (DataModel.IsSpoolNameValid) btnOK_Click(sender, e); break;
            }
        }
    }
}
