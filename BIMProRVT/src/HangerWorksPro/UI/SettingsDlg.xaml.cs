/*
 * Settings dialog that binds a Settings_ViewModel as its DataContext, lets the user add and delete
 * service definitions through buttons, and closes through save or cancel buttons. The caller
 * constructs it with a view model, shows it, and then reads Save after it closes to learn which
 * button closed it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using HangerWorksPro.Settings;
using HangerWorksPro.ViewModels;

namespace HangerWorksPro.UI
{
    /// <summary>
    ///     Interaction logic for settingsdlg.xaml
    /// </summary>
    public partial class SettingsDlg : BIMProWindow
    {
        /// <summary>
        ///     Flag if the dialog was cancelled or saved by the user.
        /// </summary>
        public bool Save { get; private set; }

        private Settings_ViewModel Settings_ViewModel { get; }

        public SettingsDlg(Settings_ViewModel settings_ViewModel)
        {
            InitializeComponent();

            Settings_ViewModel = settings_ViewModel;
            // Setting the view model as DataContext is what the XAML bindings resolve against.
            DataContext        = settings_ViewModel;
        }

        private void btn_AddCustomService_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the clicked button's DataContext is a Settings_ViewModel; the
            // handler works on that instance, not on the stored property.
            if ((sender as Button)?.DataContext is not Settings_ViewModel settings_ViewModel)
                return;

            // A new row starts from a default ServiceDefinition_Settings wrapped in its own view
            // model.
            ServiceDefinition_ViewModel serviceDefinition_ViewModel =
                new ServiceDefinition_ViewModel(new ServiceDefinition_Settings());
            
            settings_ViewModel.ServiceDefinitions.Add(serviceDefinition_ViewModel);
        }
        
        private void btn_DeleteCustomService_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.DataContext is not Settings_ViewModel settings_ViewModel)
                return;

            // ToList takes a snapshot of the selection first, because removing rows can change
            // SelectedItems while it is being enumerated.
            List<ServiceDefinition_ViewModel> items
                = serviceDefinitions_dataGrid.SelectedItems.Cast<ServiceDefinition_ViewModel>().ToList();

            foreach (ServiceDefinition_ViewModel serviceDefinition_ViewModel in items)
            {
                // Removes the item from FormData.ServiceDefinitions; an item not found there is
                // left alone.
                settings_ViewModel.FormData.ServiceDefinitions.Remove(serviceDefinition_ViewModel);
            }
        }
        
        public void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Save stays false unless this button closes the dialog, so closing by any other means
            // counts as not saved.
            Save = true;
            Close();
        }

        public void btn_CancelAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Close();
        }
    }
}
