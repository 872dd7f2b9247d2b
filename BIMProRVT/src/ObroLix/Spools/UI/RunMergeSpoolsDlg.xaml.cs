/*
 * A dialog that lets the user pick a target spool from a list and passes the choice to the shared
 * view model, which is also the binding context. OK closes with a true result and merges into the
 * selected spool. The select-spools button also closes with true, but asks the model to gather
 * more spools instead. Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;

using Spooling;

using BradeLia.UI.Extensions;

namespace ObroLix.Spools.UI {
    public partial class RunMergeSpoolsDlg : BRADELIA.WPF.Controls.BIMProWindow {

        SpoolMergerViewModel _dataModel;

        public RunMergeSpoolsDlg(SpoolMergerViewModel dataModel) {
            _dataModel = dataModel;
            DataContext = dataModel;
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }



        void ok_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            // SelectedItem is null when no row is selected or the item is not a string, and that
            // null is passed straight to MergeSpools.
            var selectedSpool = spoolNamesList.SelectedItem as string;
            _dataModel.MergeSpools(selectedSpool);
        }

        void selectSpools_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            _dataModel.SelectAdditionalSpools();
        }

        void cancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            this.Close();
        }

    }   
}
