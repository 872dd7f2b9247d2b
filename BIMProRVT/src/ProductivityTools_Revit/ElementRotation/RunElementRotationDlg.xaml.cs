using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;

namespace ProductivityTools_Revit.ElementRotation
{
    /// <summary>
    /// Turns the picked element by the typed angle as often as asked. OK keeps the turns, Cancel
    /// or closing the window lets the command roll them back.
    /// </summary>
    public partial class RunElementRotationDlg : BIMProWindow
    {
        internal ElementRotationDataModel_Revit DataModel { get; }

        internal RunElementRotationDlg(ElementRotationDataModel_Revit dataModel)
        {
            DataModel = dataModel;
            DataContext = dataModel;
            InitializeComponent();
        }

        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            DataModel.Rotate();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
