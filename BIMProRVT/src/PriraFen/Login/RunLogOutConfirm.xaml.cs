/*
 * Confirms log-out for the current user: the label takes the user name from the view model, Log
 * Out de-authenticates and closes, and Cancel only closes.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using BradeLia;
using BradeLia.ViewModels;

namespace PriraFen.Login
{
    public partial class RunLogOutConfirm : BIMProWindow
    {
        internal ILoginDataModel DataModel { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        internal RunLogOutConfirm(ILoginDataModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            // Appends the user name to whatever text the label already has in the XAML.
            UserNameText.Text = UserNameText.Text + " " + viewModel.UserName;
        }

        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LoginDataModel).DeAuthenticate();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
