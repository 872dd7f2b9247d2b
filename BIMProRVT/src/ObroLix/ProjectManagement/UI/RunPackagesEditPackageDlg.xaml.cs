using System.Windows;
using Autodesk.Revit.UI;
using ObroLix.ProjectManagement.Views;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunPackagesEditPackageDlg.xaml: fills a new package of the job.
    /// </summary>
    public partial class RunPackagesEditPackageDlg
    {
        internal Package Package { get; set; }
        internal RunPackagesEditPackageView View { get; set; }

        internal RunPackagesEditPackageDlg(int jobId)
        {
            Package = new Package() { JobId = jobId };
            View = new RunPackagesEditPackageView(Package);
            InitializeComponent();
            tbPackageName.Focus();
            DataContext = View;
        }

        /// <summary>
        /// The package name must pass the view's validation (not empty, no invalid characters).
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (!View.IsPackageValid)
            {
                TaskDialog.Show("Invalid Package Name", string.IsNullOrEmpty(View.WarningText) ? "Please enter a valid Name and try again." : View.WarningText);
                return;
            }

            Package = View.Package;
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
