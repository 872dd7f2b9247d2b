/*
 * A modal WPF dialog that lists the quick tag rules passed in and lets the user pick one. The
 * caller reads SelectedRule after ShowDialog returns true. The window is its own DataContext, so
 * the XAML binds directly to Rules and SelectedRule.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ObroLix.BRADELIA.WPF.Controls;
using Tags.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using MessageBox = System.Windows.MessageBox;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for ImportQuickTagRuleDlg.xaml
    /// </summary>
    public partial class ImportQuickTagRuleDlg : BIMProWindow
    {
        public ObservableCollection<QuickTagRule> Rules { get; set; }

        public QuickTagRule SelectedRule
        {
            get;
            set;
        }


        public ImportQuickTagRuleDlg(List<QuickTagRule> rules)
        {
            // The caller's list is copied into a new observable collection, so later changes to
            // that list do not reach this dialog.
            Rules = new ObservableCollection<QuickTagRule>(rules);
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

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape is marked handled so later handlers of this key event treat it as already
            // consumed.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }
        }
    }
}
