/*
 * Dialog for upgrading saved settings and project parameters, bound to the view model passed in.
 * The settings button upgrades every selected entry after a confirmation that lists their names,
 * does nothing when none is selected, and logs any exception through Log.Instance.Error. The
 * project-data button asks for confirmation and then calls UpdateProjectData on the injected
 * updater.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.ParametersTransition.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BradeLia.ParametersTransition.UI;
/// <summary>
/// Interaction logic for UpdateProjectParametersDlg.xaml
/// </summary>
public partial class UpdateProjectParametersDlg : BIMProWindow
{
    public ProjectParameterUpgrade_ViewModel FormData { get; }

    public IParamDataUpdater ParamUpdater { get; }

    public UpdateProjectParametersDlg(ProjectParameterUpgrade_ViewModel formData, IParamDataUpdater paramUpdater)
    {

        InitializeComponent();

        FormData = formData;
        ParamUpdater = paramUpdater;
        DataContext = FormData;

    }

    private void btn_UpgradeSettings_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The selection is copied to a list first so the count check, the confirmation text
            // and the upgrade loop all use the same entries.
            List<UpgradableSettings_ViewModel> selected = FormData.SettingsToUpdate.Where(x => x.IsSelected).ToList();

            if (selected.Count == 0)
            {
                return;
            }

            if (MessageBox.Show($"Upgrade the following settings?\n\n{string.Join(",\n", selected.Select(x => x.SettingsName))}",
                    "Update Settings?",
                    MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Upgrades run in list order; if one throws, earlier ones stay upgraded, later
                // ones are skipped and no success message appears.
                foreach (UpgradableSettings_ViewModel setting in selected)
                {
                    setting.UpgradeSettings();
                }

                _ = MessageBox.Show($"The selected settings are successfully updated.");
            }
            
        }
        catch (Exception ex)
        {
            Log.Instance.Error(ex);
        }
    }

    private void btn_UpdateProjectData_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show(@"This will update BradeLia families and overwrite new parameters" + System.Environment.NewLine +
                                "with old parameters data.", "Project Update", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
        {
            ParamUpdater.UpdateProjectData();
        }
    }
}
