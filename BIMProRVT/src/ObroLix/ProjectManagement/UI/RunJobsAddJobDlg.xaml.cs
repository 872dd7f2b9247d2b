/*
 * Collects a new job's name and number in a dialog bound to a view that wraps a fresh Job. The job
 * is accepted only when the view reports it valid and no existing job has the same name and
 * number.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using ObroLix.ProjectManagement.Views;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobsAddJobDlg.xaml
    /// </summary>
    public partial class RunJobsAddJobDlg
    {
        internal Job Job { get; set; }
        internal RunJobsAddJobView View { get; set; }

        internal RunJobsAddJobDlg()
        {
            Job = new Job();
            View = new RunJobsAddJobView(Job);
            InitializeComponent();
            tbJobTitle.Focus();
            DataContext = View;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    ok_Click(sender, e);
                    break;
                case Key.Escape:
                    cancel_Click(sender, e);
                    break;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // These are read before validation so the duplicate check below can use them.
            var jobName = Job.JobName;
            var jobNumber = Job.JobNumber;

            if (!View.IsJobValid)
            {
                TaskDialog.Show("Invalid Job Name or Number", "Please enter a valid Name and Number and try again.");
                return;
            }

            // Fetches all jobs and rejects only an exact, case-sensitive match of both name and
            // number; the same name with a different number passes.
            if (Job.GetMany().Any(p => p.JobName.Equals(jobName) && p.JobNumber.Equals(jobNumber)))
            {
                TaskDialog.Show("Duplicate Job Name and Number", "Another Job with the same name and number already exists, please pick a new Name or Number and try again.");
                return;
            }

            // The caller reads Job only after DialogResult is true.
            Job = View.Job;
            DialogResult = true;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult leaves it null, which RunJobsDlg treats as
            // cancelled.
            Close();
        }
    }
}
