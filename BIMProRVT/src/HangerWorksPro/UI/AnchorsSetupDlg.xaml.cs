/*
 * Dialog for editing anchor placement rules, bound to the view model it is given. Each of its
 * three buttons records an ExitState and then closes, so the caller reads ExitState after the
 * window closes to learn whether to do nothing, save and close, or save and run. AddSettingsItem
 * lets the shared settings list box append a blank rule.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using HangerWorksPro.AnchorPlacement;

namespace HangerWorksPro.UI
{
    public sealed partial class AnchorSetupDlg:BIMProWindow, IBIMProSettingsListBoxOperator
    {
        #region Properties
        public AnchorPlacementViewModel ViewModel { get; }
        /// <summary>
        /// Closing the window without one of the buttons leaves this at the enum's default value.
        /// </summary>
        public ExitState ExitState { get; private set; }
        #endregion Properties
        public AnchorSetupDlg(AnchorPlacementViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        private void btn_Cancel_Clicked(object sender, RoutedEventArgs e)
        {
            closeWindow(ExitState.None);
        }

        private void btn_SaveAndClose_Clicked(object sender, RoutedEventArgs e)
        {
            closeWindow(ExitState.SaveAndClose);
        }

        private void btn_SaveAndRun_Clicked(object sender, RoutedEventArgs e)
        {
            closeWindow(ExitState.SaveAndRun);
        }

        private void closeWindow(ExitState exitState)
        {
            ExitState = exitState;
            Close();
        }

        public void AddSettingsItem()
        {
            ViewModel.Rules.Add(new AnchorRule());
        }
    }
}
