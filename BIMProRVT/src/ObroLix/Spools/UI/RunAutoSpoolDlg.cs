/*
 * Builds a dialog that shows one auto-spool settings row per service, taken from the
 * service-to-elements map passed to the constructor, and exposes the edited set through Settings.
 * During construction it restores the global options, and the rows whose services are still
 * present, from a static copy of the last accepted settings. It then adds a row for each remaining
 * service holding that service's smallest and largest element diameters, may rescale all
 * diameters, and binds the rows to the grid sorted by name. Accepting reads the controls back into
 * the settings and stores them as the previous set for the next dialog.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.Spools.UI
{
    /// <summary>
    /// Interaction logic for RunAutoSpoolDlg.xaml
    /// </summary>
    public partial class RunAutoSpoolDlg : BIMProWindow
    {
        /// <summary>
        /// Records what the last Select All click did to the rows. It starts true, so the first
        /// click clears every row's check.
        /// </summary>
        bool m_bSelectAll;
        
        AutoSpoolSettingSet m_pSettings;

        internal AutoSpoolSettingSet Settings { get => m_pSettings; }

        /// <summary>
        /// Static, so it outlives this window. loadSettings copies from it, and saveSettings
        /// replaces it with the accepted set.
        /// </summary>
        static AutoSpoolSettingSet m_pPrevSettings;

        List<string> m_lServices;

        Dictionary<string, List<Element>> m_dServiceElements;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal RunAutoSpoolDlg(Dictionary<string, List<Element>> serviceBimProElements)
        {
            BradeLia.Logging.Log.Instance.Debug("RunAutoSpoolDlg start");

            m_dServiceElements = serviceBimProElements;
            // These names decide which previous rows are kept and which new rows are built.
            m_lServices = m_dServiceElements.Keys.ToList();

            // This must run before populateTable, because loadSettings writes into the radio
            // buttons, the text box and the check boxes.
            InitializeComponent();

            m_bSelectAll = true;

            // This creates m_pSettings, which loadSettings and populateTable fill.
            initializeLists();

            populateTable();

            BradeLia.Logging.Log.Instance.Debug("RunAutoSpoolDlg end");
        }

        private void adjustDiameterValues()
        {
            // Diameters are rescaled only when the process flag is set and the dialog flag is not.
            // Window_Closed sets both flags the other way, so this check fails until they are
            // changed again.
            if (ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess &&
                !ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog)
            {
                foreach(AutoSpoolSetting pSetting in m_pSettings.AutoSpoolSettings)
                {
                    // This is multiplied by 12, snapped to an eighth, then rounded to 3 places.
                    // For example, 0.26 becomes 3.12, and 3.12 × 8 = 24.96, which rounds to 25 and
                    // gives 3.125.
                    pSetting.MaxDiameter =
                        Math.Round(roundToNearestEighth(pSetting.MaxDiameter * 12.0), 3);
                    pSetting.MinDiameter =
                        Math.Round(roundToNearestEighth(pSetting.MinDiameter * 12.0), 3);
                }
            }
        }

        private double getMaxDiameterForService(string sService)
        {
            // Starting at 0 means a service with no elements reports a maximum of 0.
            double dMax = 0;

            // The key always exists here, because callers pass names taken from the same
            // dictionary's keys.
            foreach (Element elt in m_dServiceElements[sService])
            {
                double dDia = ElementUtils.GetDiameter(elt);

                if (dDia > dMax)
                {
                    dMax = dDia;
                }
            }

            return dMax;
        }

        private double getMinDiameterForService(string sService)
        {
            // Starting at double.MaxValue means a service with no elements reports that value as
            // its minimum.
            double dMin = double.MaxValue;

            foreach (Element elt in m_dServiceElements[sService])
            {
                double dDia = ElementUtils.GetDiameter(elt);

                if (dDia < dMin)
                {
                    dMin = dDia;
                }
            }

            return dMin;
        }

        private void initializeLists()
        {
            m_pSettings = new AutoSpoolSettingSet();

            // Only the first dialog in the process creates an empty previous set; later dialogs
            // reuse the last accepted one.
            if (m_pPrevSettings == null)
            {
                m_pPrevSettings = new AutoSpoolSettingSet();
            }
        }

        private void loadSettings()
        {
            if (m_pPrevSettings != null)
            {
                m_pSettings.CreateSheets = m_pPrevSettings.CreateSheets;
                m_pSettings.CutPipeMin = m_pPrevSettings.CutPipeMin;
                m_pSettings.IfSpoolMaxReached = m_pPrevSettings.IfSpoolMaxReached;
                m_pSettings.PipeCutPlacementOpt = m_pPrevSettings.PipeCutPlacementOpt;

                // Rows for services no longer in the map are dropped, so the grid lists only
                // current services.
                foreach (AutoSpoolSetting pSetting in m_pPrevSettings.AutoSpoolSettings)
                {
                    if (m_lServices.Contains(pSetting.SystemName))
                    {
                        m_pSettings.AutoSpoolSettings.Add(pSetting);
                    }
                }
            }

            switch (m_pSettings.IfSpoolMaxReached)
            {
                case AutoSpoolSettingSet.SplitPipeSelect.CutPipe:
                    radioCutPipe.IsChecked = true;
                    break;
                case AutoSpoolSettingSet.SplitPipeSelect.TakePipe:
                    radioTakeEntirePipe.IsChecked = true;
                    break;
                case AutoSpoolSettingSet.SplitPipeSelect.ExcludePipe:
                // Any value other than CutPipe or TakePipe falls through to the leave-pipe option.
                default:
                    radioLeavePipe.IsChecked = true;
                    break;
            }

            switch (m_pSettings.PipeCutPlacementOpt)
            {
                case AutoSpoolSettingSet.SplitPipeJoint.Coupling:
                    radioPlaceCoupling.IsChecked = true;
                    break;
                case AutoSpoolSettingSet.SplitPipeJoint.Joint:
                default:
                    radioPlaceJoint.IsChecked = true;
                    break;
            }

            tbMinimumCutLength.Text = m_pSettings.CutPipeMin.ToString();
            cbCreateSingleEltSpool_FitAcc.IsChecked = m_pSettings.SingleEltSpoolsFitAcc;
            cbCreateSheets.IsChecked = m_pSettings.CreateSheets;
        }

        private void populateTable()
        {
            loadSettings();

            // A computed row is added only when no restored row already has the service name, so
            // restored rows keep their earlier values.
            foreach (string service in m_lServices)
            {
                AutoSpoolSetting pSetting = new AutoSpoolSetting
                {
                    SystemName = service,
                    MaxDiameter = getMaxDiameterForService(service),
                    MinDiameter = getMinDiameterForService(service)
                };

                if (!settingExists(pSetting))
                {
                    m_pSettings.AutoSpoolSettings.Add(pSetting);
                }
            }

            // This runs after all rows exist, so it scales both restored and newly computed rows.
            adjustDiameterValues();

            refresh();
        }

        private void refresh()
        {
            // Sorts the rows by SystemName and replaces the collection with the sorted copy.
            var pSettings = new ObservableCollection<AutoSpoolSetting>(
                from p in m_pSettings.AutoSpoolSettings
                orderby p.SystemName
                select p);

            m_pSettings.AutoSpoolSettings = pSettings;

            // Clearing ItemsSource first makes the grid rebind even though it gets a collection
            // again.
            pDataGrid.ItemsSource = null;
            pDataGrid.ItemsSource = m_pSettings.AutoSpoolSettings;
        }

        private double roundToNearestEighth(double rValue)
        {
            // Snaps the value to a multiple of 0.125. Math.Round rounds halves to even, so 2.0625
            // gives 16.5, then 16, then 2.0.
            return Math.Round(rValue * 8.0) / 8.0;
        }

        private void saveSettings()
        {
            // The radio buttons are checked in order: take entire pipe, then leave pipe. Anything
            // else counts as cut pipe.
            if (radioTakeEntirePipe.IsChecked.GetValueOrDefault())
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.TakePipe;
            }
            else if (radioLeavePipe.IsChecked.GetValueOrDefault())
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.ExcludePipe;
            }
            else
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.CutPipe;
            }

            // If the text does not parse, CutPipeMin keeps the value that loadSettings restored.
            if (double.TryParse(tbMinimumCutLength.Text, out double dCutPipeMin))
            {
                m_pSettings.CutPipeMin = dCutPipeMin;
            }

            // If the joint radio button is not checked, Coupling is chosen.
            if (radioPlaceJoint.IsChecked.GetValueOrDefault())
            {
                m_pSettings.PipeCutPlacementOpt = AutoSpoolSettingSet.SplitPipeJoint.Joint;
            }
            else
            {
                m_pSettings.PipeCutPlacementOpt = AutoSpoolSettingSet.SplitPipeJoint.Coupling;
            }

            m_pSettings.SingleEltSpoolsFitAcc = (bool)cbCreateSingleEltSpool_FitAcc.IsChecked;

            // Copies the dialog-wide single-element option onto every row.
            foreach (AutoSpoolSetting pSetting in m_pSettings.AutoSpoolSettings)
            {
                pSetting.SingleEltSpoolsFitAcc = m_pSettings.SingleEltSpoolsFitAcc;
            }

            m_pSettings.CreateSheets = (bool)cbCreateSheets.IsChecked;

            // The next dialog in this process starts from this set.
            m_pPrevSettings = m_pSettings;
        }

        private bool settingExists(AutoSpoolSetting pSetting)
        {
            foreach (AutoSpoolSetting pTmp in m_pSettings.AutoSpoolSettings)
            {
                // Names are compared with exact, case-sensitive string equality.
                if (pTmp.SystemName == pSetting.SystemName)
                    return true;
            }
            return false;
        }

        #region Events
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter accepts the dialog and Escape cancels it, through the same handlers as the
            // buttons.
            switch (e.Key)
            {
                case Key.Return:
                    btnAccept_Click(sender, e);
                    break;
                case Key.Escape:
                    btnCancel_Click(sender, e);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// This runs on every close, whether the dialog was accepted, cancelled or closed by the
        /// window frame.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog = true;
            ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess = false;
        }
        #endregion

        #region Button Events
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Clears ConvertedInDialog on both the current and the previous sets. DialogResult is
            // left unset, so the dialog reports that it was not accepted.
            Settings.ConvertedInDialog = m_pPrevSettings.ConvertedInDialog = false;
            this.Close();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before saving and closing, so the caller sees acceptance.
            DialogResult = true;
            saveSettings();
            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flips the state and applies it to every row. From the initial true, the first
                // click unchecks all rows and the button then reads "Select All Systems".
                m_bSelectAll = !m_bSelectAll;

                btnSelectAll.Content = m_bSelectAll ? "Select None" : "Select All Systems";

                foreach (AutoSpoolSetting pSystem in m_pSettings.AutoSpoolSettings)
                {
                    pSystem.IsChecked = m_bSelectAll;
                }

                // Rebinds the grid so it shows the changed check states.
                refresh();
            }
            catch (Exception ex)
            {
                // Errors are logged, and the dialog stays open.
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }
        #endregion

        #region DataGridColumn Events
        private void DataGrid_MultiRowEdit_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // These handlers pass grid events to extension methods that apply an edit to all
            // selected rows. The KeyDown handler accepts any DependencyObject as the sender.
            if (!(sender is DataGrid dataGrid)) return;

            dataGrid.UpdateSelectedRows_CellEditEnding(e);
        }

        private void DataGrid_MultiRowEdit_Click(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid dataGrid)) return;

            dataGrid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void DataGrid_MultiRowEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DependencyObject dataGrid)) return;

            dataGrid.UpdateSelectedRows_KeyDown(e);
        }
        #endregion
    }
}
