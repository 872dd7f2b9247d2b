using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Shows the hanger report and the rod and bearer report of the active view, one tab each. The
    /// columns take the saved layout (or the default one), and the layout is saved on close.
    /// </summary>
    public partial class RunHangerReportingDlg : BIMProWindow
    {
        internal RunHangerReportingDlg(HangerReport report, HangerRodAndBearerReport rodAndBearerReport, Document doc, SettingsXML<HangerReportFormSettings> settings)
        {
            // Merged before InitializeComponent so the XAML's resource lookups can resolve.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();

            // Each hanger is wrapped for display, so blank values show "No Data".
            tblHangers.ItemsSource = report.Report.Select(x => new HangerView(x)).ToList();
            tblRodsAndBearers.ItemsSource = rodAndBearerReport.RodsAndBearers;

            var formSettings = settings.XMLSettings;
            if (!formSettings.HangerReportSettings.Settings.Any())
                formSettings.HangerReportSettings.Settings = HangerReportSettings.GetDefaultSettings();
            if (!formSettings.HangerRodAndBearerReportSettings.Settings.Any())
                formSettings.HangerRodAndBearerReportSettings.Settings = HangerRodAndBearerReportSettings.GetDefaultSettings();
            applyColumnSettings(tblHangers, formSettings.HangerReportSettings.Settings);
            applyColumnSettings(tblRodsAndBearers, formSettings.HangerRodAndBearerReportSettings.Settings);

            Closing += (sender, e) =>
            {
                saveColumnSettings(tblHangers, formSettings.HangerReportSettings.Settings);
                saveColumnSettings(tblRodsAndBearers, formSettings.HangerRodAndBearerReportSettings.Settings);
                settings.SerializeToXML();
            };
        }

        /// <summary>
        /// Puts the columns in the order of the settings' display indexes and hides the hidden ones;
        /// a column is matched to its setting by header.
        /// </summary>
        private static void applyColumnSettings(DataGrid grid, List<HangerReportsSetting> columnSettings)
        {
            int displayIndex = 0;
            foreach (var setting in columnSettings.OrderBy(x => x.DisplayIndex))
            {
                var column = grid.Columns.FirstOrDefault(x => x.Header as string == setting.Header);
                if (column == null)
                    continue;
                column.DisplayIndex = displayIndex++;
                column.Visibility = setting.IsHidden ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        private static void saveColumnSettings(DataGrid grid, List<HangerReportsSetting> columnSettings)
        {
            foreach (var setting in columnSettings)
            {
                var column = grid.Columns.FirstOrDefault(x => x.Header as string == setting.Header);
                if (column != null)
                    setting.DisplayIndex = column.DisplayIndex;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
