/*
 * Lets the user pick one rule from those already selected. The constructor copies the selected
 * rules into a new collection and preselects the first one. The buttons close the dialog with
 * DialogResult set.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI;
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.Annotation.UI
{
    /// <summary>
    /// Interaction logic for RuleSelectionDlg.xaml
    /// </summary>
    public partial class RuleSelectionDlg : BIMProWindow
    {
        public ObservableCollection<RandomsRule> Rules { get; }
        public RandomsRule SelectedRule { get; set; }

        #region Constructor

        public RuleSelectionDlg(ObservableCollection<RandomsRule> rules)
        {
            InitializeComponent();

            // A new collection is built, so changes to this list do not affect the caller's
            // collection, although the rule objects are shared.
            Rules = new ObservableCollection<RandomsRule>(rules.Where(r => r.IsSelected).ToList());
            SelectedRule = Rules.FirstOrDefault();
            // DataContext is set after Rules and SelectedRule are filled, so the bindings see the
            // populated values.
            DataContext = this;
        }

        #endregion

        #region Events

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog. It is true only when a
            // rule is chosen, so an empty list returns false.
            DialogResult = SelectedRule != null;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        #endregion

    }
}
