/*
 * Lets the user pick a job, refresh the list or add a new one. The choice and two flags are handed
 * back through properties that are set only when OK succeeds. A newly added job is posted, given
 * the returned id, appended to the view's list and selected.
 */
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using ObroLix.ProjectManagement.Views;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobsDlg.xaml
    /// </summary>
    public partial class RunJobsDlg
    {
        internal RunJobsView View { get; set; }
        internal Job SelectedJob { get; set; }
        internal bool AssociateWithBim360 { get; set; }
        internal bool OverrideProjectInfo { get; set; }

        internal RunJobsDlg(Job job, bool isBIM360Project)
        {
            // The stored setting is read and cast to bool only for a BIM 360 project; otherwise
            // the value is false.
            var associatedWithBim360 = isBIM360Project
                ? (bool) BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.AssociatedWithBim360)
                : false;

            View = new RunJobsView(job?.Id) {AssociateWithBim360 = associatedWithBim360};
            InitializeComponent();

            // The check box is enabled only for BIM 360 projects, but it is hidden in every case.
            associateWithBim360.IsEnabled = isBIM360Project;
            associateWithBim360.Visibility = Visibility.Hidden;

            DataContext = View;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Only Escape is handled here; Enter does nothing.
                case Key.Escape:
                    Close();
                    break;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // An index of -1 means nothing is selected, so OK is refused.
            if (jobs.SelectedIndex == -1)
            {
                TaskDialog.Show("Job Not Selected", "Pick a Job and try again");
                return;
            }

            // A selected item that is not a Job leaves SelectedJob null.
            SelectedJob = jobs.SelectedItem as Job;
            AssociateWithBim360 = View.AssociateWithBim360;
            OverrideProjectInfo = View.OverrideProjectInfo;
            DialogResult = true;
            Close();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            View.RefreshJobs();
        }

        private void addJob_Click(object sender, RoutedEventArgs e)
        {
            var addJobDlg = new RunJobsAddJobDlg();
            addJobDlg.ShowDialog();

            // A null result, as when the add dialog is closed by Cancel or Escape, counts as
            // cancelled.
            if (!(addJobDlg.DialogResult ?? false))
            { return; }

            // If PostOne returns null, an error is shown and the job is not listed.
            var job = Job.PostOne(addJobDlg.Job);
            if (job == null)
            {
                TaskDialog.Show("Job Not Created", "The job could not be created. Try again");
                return;
            }
            // Copies the id of the returned job onto the local job, which is then listed and
            // selected.
            addJobDlg.Job.Id = job.Id;
            View.JobViews.Add(addJobDlg.Job);
            jobs.SelectedItem = addJobDlg.Job;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // An explicit false makes ShowDialog return false rather than null.
            DialogResult = false;
            Close();
        }
    }
}
