using BradeLia.Net.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tags.UI.ViewModel;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for QuickTagListCtrl.xaml
    /// </summary>
    public partial class QuickTagListCtrl : UserControl, BradeLia.UI.Extensions.IBIMProSettingsListBoxOperator
    {
        /// <summary>
        /// Read from DataContext on every use, so Add goes into the rules shown, also after an
        /// import replaces the view model.
        /// </summary>
        private QuickTag_ViewModel viewModel;

        public QuickTag_ViewModel ViewModel
        {
            get
            {
                viewModel = this.DataContext as QuickTag_ViewModel;

                return viewModel;
            }
        }

        public QuickTagListCtrl()
        {
            // Shared resources are merged before InitializeComponent so the XAML can resolve them
            // while it loads.
            BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(this);

            InitializeComponent();
        }

        public void AddSettingsItem()
        {
            // The name is chosen against every existing rule name, so repeated adds give distinct
            // names.
            var newRuleName = ViewModel.QuickTagRules.Select(x => x.RuleName).GetNextAvailableName("New Quick Tag Rule", " ");
            var newRule = new Model.QuickTagRule
            {
                RuleName = newRuleName,
                IsBySearch = true
            };
            // A new rule starts by search with one empty criterion, so the search editor opens
            // with a row to fill in.
            newRule.SALRule.SearchCriteria.Add(new SelectAllLike.Model.SearchCriteria());
            ViewModel.QuickTagRules.Add(newRule);
        }
    }
}
