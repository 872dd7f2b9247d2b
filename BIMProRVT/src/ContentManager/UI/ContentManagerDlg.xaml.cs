/*
 * Hosts the content manager view model in a window whose three buttons close it and record what
 * the caller should do next. Cancel clears Save and Run, Save and Update sets both, and Save and
 * Close sets only Save. Closing the window disposes it and the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.UI;
using ContentManager.UI.ViewModels;


namespace ContentManager.UI
{
    /// <summary>
    /// Interaction logic for ContentManagerDlg.xaml
    /// </summary>
    public partial class ContentManagerDlg : ObroLix.BRADELIA.WPF.Controls.BIMProWindow
    {
        public ContentManager_VM ViewModel { get; }
        /// <summary>
        /// Both stay false if the window is closed without a button, matching Cancel.
        /// </summary>
        public bool Save { get; private set; }
        public bool Run { get; private set; }


        public ContentManagerDlg(ContentManager_VM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            this.DataContext = ViewModel;
        }

        public override void Dispose()
        {
            base.Dispose();
            ViewModel.Dispose();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Run = false;
            Close();
        }

        private void SaveAndUpdate_Click(object sender, RoutedEventArgs e)
        {

            Save = true;
            Run = true;
            Close();
        }

        private void SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            Run = false;
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

    }
}
