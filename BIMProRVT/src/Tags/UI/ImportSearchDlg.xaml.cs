/*
 * A modal WPF dialog that lists saved searches and lets the user pick one, read from
 * SelectedSearch after ShowDialog returns true. The window binds to itself, and OK and Cancel only
 * set DialogResult and close, so the choice arrives solely through the SelectedSearch binding.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ObroLix.BRADELIA.WPF.Controls;
using Tags.Model;
using SelectAllLike.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using MessageBox = System.Windows.MessageBox;

namespace Tags.UI
{
    public partial class ImportSearchDlg : BIMProWindow
    {
        public ObservableCollection<SelectAllLike.Model.Search> Searches { get; set; }

        public SelectAllLike.Model.Search SelectedSearch
        {
            get;
            set;
        }


        public ImportSearchDlg(List<SelectAllLike.Model.Search> searches)
        {
            // The items are copied into an observable collection that the list binds to.
            Searches = new ObservableCollection<SelectAllLike.Model.Search>(searches);
            this.InitializeComponent();
            this.DataContext = this;
        }

        private void btn_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btn_Ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
