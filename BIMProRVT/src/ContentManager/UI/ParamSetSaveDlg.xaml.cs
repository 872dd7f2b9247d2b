using ContentManager.UI.ViewModels;
using System.Windows;

namespace ContentManager.UI
{
    /// <summary>
    /// Asks for the name of a new parameter set, or for the existing set to overwrite.
    /// </summary>
    public partial class ParamSetSaveDlg : ObroLix.BRADELIA.WPF.Controls.BIMProWindow
    {
        public ParamSetSave_VM ViewModel { get; }

        public ParamSetSaveDlg(ParamSetSave_VM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Saving clears Canceled; closing any other way leaves it set.
        /// </summary>
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.SafeToSave)
                return;

            ViewModel.Canceled = false;
            Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Canceled = true;
            Close();
        }
    }
}
