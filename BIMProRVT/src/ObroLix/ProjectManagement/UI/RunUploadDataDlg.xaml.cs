using System.Windows;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunUploadDataDlg.xaml: the 3D views whose items are uploaded for Cloud
    /// Spooling.
    /// </summary>
    public partial class RunUploadDataDlg
    {
        internal UploadDataDataModel_Revit DataModel { get; }

        internal RunUploadDataDlg(UploadDataDataModel_Revit dataModel)
        {
            DataModel = dataModel;
            InitializeComponent();
            DataContext = DataModel;
        }

        /// <summary>
        /// The checked views are saved for the next upload before the dialog closes.
        /// </summary>
        private void upload_Click(object sender, RoutedEventArgs e)
        {
            DataModel.SaveSettings();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// DialogResult is left unset, and the caller treats that as cancelled.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
