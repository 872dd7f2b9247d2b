using System.Windows;
using Autodesk.Revit.UI;
using ObroLix.ProjectManagement.Views;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunPackagesDlg.xaml: picks one package of the job, and whether the
    /// project information and the elements take its values.
    /// </summary>
    public partial class RunPackagesDlg
    {
        internal RunPackagesView View { get; set; }
        internal Job Job { get; set; }
        internal Package SelectedPackage { get; set; }
        internal bool OverrideProjectInfo { get; set; }

        internal RunPackagesDlg(Job job, Package package)
        {
            Job = job;
            // The package already assigned to the model is preselected when the job still has it.
            View = new RunPackagesView(job, package?.Id);
            InitializeComponent();

            // Without a job there are no packages to pick or add to.
            addPackage.IsEnabled = job?.Id != null;

            DataContext = View;
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (packages.SelectedIndex == -1)
            {
                TaskDialog.Show("Package Not Selected", "Pick a Package and try again");
                return;
            }

            SelectedPackage = packages.SelectedItem as Package;
            OverrideProjectInfo = View.OverrideProjectInfo;
            DialogResult = true;
            Close();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            View.RefreshPackages();
        }

        private void addPackage_Click(object sender, RoutedEventArgs e)
        {
            var addPackageDlg = new RunPackagesEditPackageDlg(Job.Id.Value);
            addPackageDlg.ShowDialog();

            if (!(addPackageDlg.DialogResult ?? false))
            { return; }

            // If PostOne returns null, an error is shown and the package is not listed.
            var package = Package.PostOne(addPackageDlg.Package);
            if (package == null)
            {
                TaskDialog.Show("Package Not Created", "The package could not be created. Try again");
                return;
            }
            addPackageDlg.Package.Id = package.Id;
            View.PackageViews.Add(addPackageDlg.Package);
            packages.SelectedItem = addPackageDlg.Package;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
