using Autodesk.Revit.DB;
using BradeLia.Revit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for RunSeismicBracingPlacementDlg.xaml
    /// </summary>
    public partial class RunSeismicBracingPlacementDlg : BRADELIA.WPF.Controls.BIMProWindow
    {
        /// <summary>
        /// The same instance is used as the DataContext, so the checkbox changes are seen on it
        /// through the binding.
        /// </summary>
        public DataModel.SeismicPlacementDataModel DataModel { get; set; }

        /// <summary>
        /// User wants to save and close with current settings
        /// </summary>
        public bool Save { get; private set; } = false;

        /// <summary>
        /// User wants to save and place bracing with current settings
        /// </summary>
        public bool Run { get; private set; } = false;
        /// <summary>
        /// The caller reads Save and Run after the dialog closes to decide whether to place
        /// bracing.
        /// </summary>
        internal RunSeismicBracingPlacementDlg(DataModel.SeismicPlacementDataModel dataModel)
        {
            InitializeComponent();
            DataModel = dataModel;
            DataContext = DataModel;
        }

        /// <summary>
        /// Close Dialog and save new settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Save is set before Close, so it is already true when the caller checks it after the
            // dialog returns.
            Save = true;
            DataModel.Settings.SerializeToXML();
            this.Close();
        }

        /// <summary>
        /// Close Dialog, save new settings, and place bracing based on new settings. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveAndPlaceBracing_Click(object sender, RoutedEventArgs e)
        {
            // Run is only ever set together with Save, so a run always follows a saved settings
            // file.
            Save = true;
            Run = true;
            DataModel.Settings.SerializeToXML();
            this.Close();
        }
    }
}
