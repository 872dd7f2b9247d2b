using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Shows the hanger report and the rod and bearer report of the active view, one tab each.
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
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
