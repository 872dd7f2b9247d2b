/*
 * Shows the export dialog for an export data model that is set as the data context after
 * InitializeComponent, so the bindings resolve once it is assigned; the export button closes the
 * window with a true dialog result.
 */
using EvteRex.DataModels.DrawingAndProductivity;
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunExportMAJDlg.xaml
    /// </summary>
    public partial class RunExportMAJDlg : BIMProWindow
    {
        public ExportMAJDataModel DataModel { get; set; }

        internal RunExportMAJDlg(ExportMAJDataModel dataModel):base()
        {
            InitializeComponent();
            DataModel = dataModel;
            DataContext = DataModel;
        }

        private void btn_ExportMAJ_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
