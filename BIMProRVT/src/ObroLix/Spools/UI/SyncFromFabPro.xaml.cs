/*
 * A window over SyncFabProModel<object> that forwards its buttons to the model. Select All runs a
 * command looked up by name in the model's Commands dictionary. Export and resolve pass the
 * click's sender and arguments to the model's own handlers. After resolving, the window closes
 * when the model returns false and stays open when it returns true.
 */
using System.Windows;
using BradeLia.UI.Extensions;
using Spooling;
using System.Windows.Interop;
using System.Windows.Forms;
using ObroLix.HELPERS;



namespace ObroLix.Spools.UI {
    /// <summary>
    /// Interaction logic for SyncFromFabPro.xaml
    /// </summary>
    public partial class SyncFromFabPro : BRADELIA.WPF.Controls.BIMProWindow {
        public SyncFabProModel<object> DataModel;

        public SyncFromFabPro(SyncFabProModel<object> model) {
            InitializeComponent();

            DataModel = model;
            DataContext = DataModel;
        }

        private void selectAll_Click(object sender, RoutedEventArgs e) {
            var cmd = "Select All";
            // If the model has no "Select All" entry, the button does nothing.
            if (DataModel.Commands.ContainsKey(cmd)) {
                DataModel.Commands[cmd]();
            }
        }

        private void close_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void exportToCSV_Click(object sender, RoutedEventArgs e) {
            DataModel.exportToCSV(sender, e);
        }

        private void resolveSelectedConflicts_Click(object sender, RoutedEventArgs e) {
            bool exit = DataModel.resolveSelectedConflicts(sender, e);
            if (!exit) this.Close();
        }
    }
}
