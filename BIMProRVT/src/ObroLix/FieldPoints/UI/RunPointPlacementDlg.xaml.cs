/*
 * A WPF dialog where the user picks a field point type and edits the placement setting stored for
 * that type. The constructor removes double quotes from every setting's description, prefix and
 * suffix, then fills the type and status combo boxes. Choosing a type finds the setting whose
 * display text matches and makes it the window's data context. Every close, whether by OK, Cancel
 * or a key, writes the settings back to XML, and only OK sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObroLix.BRADELIA.WPF.Controls;
using FieldPoints;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;

namespace ObroLix.FieldPoints.UI
{
    public partial class RunPointPlacementDlg : BIMProWindow
    {
        #region Fields
        /// <summary>
        /// The setting last matched by the point-type combo, or null when no setting's
        /// PointTypeDisplay equals the chosen text.
        /// </summary>
        internal PointPlacementSettingView SelectedSetting;

        private PointPlacementSettingsView _settingsView;
        private SettingsXML<PointPlacementSettings> _xmlSettings;
        /// <summary>
        /// Reads through the XML wrapper, so edits land on the same object that is serialized on
        /// close.
        /// </summary>
        private PointPlacementSettings _settings => _xmlSettings.XMLSettings;
        private Autodesk.Revit.DB.FabricationConfiguration _config;
        private string _modelTitle;
        #endregion

        internal RunPointPlacementDlg(Autodesk.Revit.DB.FabricationConfiguration config, SettingsXML<PointPlacementSettings> settings, string title)
        {
            // These are description strings, later compared by plain string equality with each
            // setting's PointTypeDisplay.
            var pointTypeList = new List<string>()
            {
                FieldPointType.Control.GetDescription(),
                FieldPointType.Layout.GetDescription(),
                FieldPointType.Hanger.GetDescription(),
                FieldPointType.Slab.GetDescription(),
                FieldPointType.Sleeve.GetDescription(),
                FieldPointType.Penetration.GetDescription()
            };
            var statusList = new List<string>()
            {
                FieldPointStatus.StakeOut.GetDescription(),
                FieldPointStatus.Staked.GetDescription(),
                FieldPointStatus.Verify.GetDescription(),
                FieldPointStatus.Verified.GetDescription(),
                FieldPointStatus.AsBuilt.GetDescription(),
                FieldPointStatus.Existing.GetDescription(),
                FieldPointStatus.ControlPoint.GetDescription(),
                FieldPointStatus.Monument.GetDescription(),
                FieldPointStatus.Target.GetDescription()
            };

            _config = config;
            _modelTitle = title;
            _xmlSettings = settings;

            // get rid of any quote marks
            foreach (PointPlacementSetting setting in _settings.Settings)
            {
                // Replace is called directly, so Description, Prefix and Suffix must be non-null.
                // For example, 4" Hanger becomes 4 Hanger.
                setting.Description =
                    setting.Description.Replace("\"", string.Empty);
                setting.Prefix =
                    setting.Prefix.Replace("\"", string.Empty);
                setting.Suffix =
                    setting.Suffix.Replace("\"", string.Empty);
            }
            // Built after the cleanup, so the view is created from settings that no longer hold
            // quotes.
            _settingsView = new PointPlacementSettingsView(_settings);

            InitializeComponent();

            cmbPointType.ItemsSource = pointTypeList;
            // The status list is set before the data context, so the combo shows the setting's
            // saved status.
            cmbStatus.ItemsSource = statusList;
            // Index 0 selects the Control type.
            cmbPointType.SelectedIndex = 0;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Return behaves like OK and Escape like Cancel; any other key is ignored.
            switch (e.Key)
            {
                case Key.Return:
                    btnOK_Click(sender, e);
                    break;
                case Key.Escape:
                    btnCancel_Click(sender, e);
                    break;
            }
        }

        private void Win_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including Cancel, so changes made while the dialog is open are
            // saved even when it is cancelled.
            _xmlSettings.SerializeToXML();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so a ShowDialog caller does not get true.
            Close();
        }

        private void PointType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // SelectedIndex is -1 when the selection is cleared, and nothing is rebound then.
            if (cb == null || cb.SelectedIndex == -1)
                return;
            var item = cb.SelectedItem as string;
            var selectedSetting = _settingsView.Settings.FirstOrDefault(p => p.PointTypeDisplay == item);
            // enables a refresh of the visible setting
            this.DataContext = null;
            // Layout always shows the supplement checkbox, and Hanger shows it only when the
            // configuration is valid. Hidden keeps the checkbox's layout space.
            if (
                (item == FieldPointType.Hanger.GetDescription() && _config.HasValidConfiguration())
                || item == FieldPointType.Layout.GetDescription()
            )
                cbSupplementPointDescription.Visibility = Visibility.Visible;
            else
                cbSupplementPointDescription.Visibility = Visibility.Hidden;

            SelectedSetting = selectedSetting;
            // Clearing the context first forces the bindings to refresh even when the same setting
            // is chosen again.
            this.DataContext = SelectedSetting;
        }

        private void stripOutQuotes(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            // This check runs after a key event, so a pasted or typed quote is removed once the
            // key is handled.
            if (null != tb && tb.Text.Contains("\""))
            {
                tb.Text = tb.Text.Replace("\"", string.Empty);
                // Replacing Text resets the caret, so it is moved back to the end to let typing
                // continue.
                tb.SelectionStart = tb.Text.Length;
                tb.SelectionLength = 0;
            }
        }
    }
}
