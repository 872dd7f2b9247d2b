/*
 * Hosts the model maintenance view: the window binds to the supplied view model, runs its Update
 * on the update button, and closes on the close button.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;

namespace EvteRex.Utilities.ModelMaintenance
{
    /// <summary>
    /// Interaction logic for ModelMaintanceDlg.xaml
    /// </summary>
    public partial class ModelMaintenanceDlg : BIMProWindow
    {
        public ModelMaintenance_ViewModel FormData { get; }

        public ModelMaintenanceDlg(ModelMaintenance_ViewModel modelMaintenanceViewModel) : base()
        {
            // Subscribed before InitializeComponent; WindowStateChanged undoes any minimize by
            // setting the state back to Normal.
            StateChanged += WindowStateChanged;
            InitializeComponent();
            FormData = modelMaintenanceViewModel;
            this.DataContext = modelMaintenanceViewModel;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            FormData.Update();
        }

        private void WindowStateChanged(object sender, System.EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }
    }
}
