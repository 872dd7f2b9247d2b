/*
 * Code-behind for a hanger rule view. Once it is loaded, it asks the form data of its hanger rule
 * view model to refresh the hanger supports it offers.
 */
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace HangerWorksPro.UI
{
    public partial class HangerRuleView:UserControl
    {
        #region constructors
        public HangerRuleView()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
            Loaded += HangerRuleView_Loaded;
        }

        #region events
        private void HangerRuleView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModels.HangerRule_ViewModel viewModel = this.DataContext as ViewModels.HangerRule_ViewModel;
            // IsFamilyHanger is passed as a nullable value that is null when the selection has no
            // hanger or hanger type. If DataContext is not a HangerRule_ViewModel, nothing is
            // called.
            viewModel?.HangerSelection_ViewModel.FormData.UpdateHangerSupports(viewModel?.HangerSelection_ViewModel.Hanger?.HangerType?.IsFamilyHanger);
        }
        #endregion events
        #endregion constructors

    }
}
