/*
 * Collects auto-joint rules from the user. The constructor fills the service list with the given
 * names. The OK handler, also reached by pressing Enter, validates the two length boxes and the
 * service selection, then stores an AutoJointRules in Settings and closes with DialogResult true.
 * Escape closes without building anything, so Settings stays null; callers should read it only
 * after a true result.
 */
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunAutoJointDlg.xaml
    /// </summary>
    public partial class RunAutoJointDlg : BIMProWindow
    {
        internal AutoJointRules Settings { get; set; } = null;
        List<string> m_lServices = null;

        internal RunAutoJointDlg(List<string> lServiceNames)
        {
            m_lServices = lServiceNames;

            this.InitializeComponent();

            this.lstServices.ItemsSource = m_lServices;

            // With a single service there is nothing to choose, so it is preselected and OK passes
            // the selection check without a click.
            if (m_lServices.Count == 1)
            {
                lstServices.SelectedIndex = 0;
            }
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            List<string> lsErrors = new List<string>();

            // A failed parse leaves the out value at 0, so the range checks below still run
            // against 0 and can add more messages next to the parse error.
            if (!double.TryParse(tbMaxLength.Text, out var maxLength))
                lsErrors.Add("Invalid Max Length, must be in decimal feet.");

            if (!double.TryParse(tbMinLength.Text, out var minLength))
                lsErrors.Add("Invalid Min Length, must be in decimal feet.");

            if (lstServices.SelectedItems == null || lstServices.SelectedItems.Count == 0)
                lsErrors.Add("No Services selected.");

            if (maxLength > 50)
                lsErrors.Add("Max Length cannot be greater than 50 ft.");

            if (minLength < 1)
                lsErrors.Add("Min Length cannot be less than 1 ft.");

            // Example: a min of 10 ft needs a max of at least 20 ft, so a max of 15 fails here;
            // min 5 with max 12 passes every check.
            if (maxLength < minLength * 2)
                lsErrors.Add("Max Length cannot be less than 2x Min Length.");

            if (minLength > maxLength)
                lsErrors.Add("Min Length cannot be greater than Max Length.");

            // All problems are gathered first and shown in one dialog, and the window stays open
            // so the user can correct them.
            if (lsErrors.Count > 0)
            {
                TaskDialog.Show("Error(s) Encountered", string.Join(Environment.NewLine, lsErrors));
                return;
            }

            List<string> lselectedServices = new List<string>();

            foreach (var x in lstServices.SelectedItems)
            {
                // The items are the strings from the constructor's list, so the cast keeps each
                // name as given.
                lselectedServices.Add(x as string);
            }

            this.Settings = new AutoJointRules()
            { 
                MaxLengthInFeet = maxLength,
                MinLengthInFeet = minLength,
                InsertCouplings = radJointAndCouple.IsChecked ?? false,
                AllowedServiceNames = lselectedServices
            };

            this.DialogResult = true;
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    btnOK_Click(sender, e);
                    break;
                case Key.Escape:
                    this.Close();
                    break;
            }
        }
    }
}
