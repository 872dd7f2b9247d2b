/*
 * Holds the list of jobs a user can choose from, sorted by job name, along with the chosen job and
 * two option flags. The public constructor loads the list through RefreshJobs and then selects the
 * job whose Id matches the given id. Replacing JobViews raises PropertyChanged so bound lists pick
 * up a refreshed collection, while Job and the flags raise no notification.
 */
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Controllers_2_5;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ObroLix.ProjectManagement.Views
{
    internal class RunJobsView : INotifyPropertyChanged
    {
        #region INOTIFYPROPERTYCHANGED

        public event PropertyChangedEventHandler PropertyChanged;

        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion INOTIFYPROPERTYCHANGED

        #region PROPERTIES

        private ObservableCollection<Job> _jobViews;

        public ObservableCollection<Job> JobViews
        {
            get { return _jobViews; }
            set { _jobViews = value; onChanged("JobViews"); }
        }

        public Job Job { get; set; }
        public bool AssociateWithBim360 { get; set; }
        public bool OverrideProjectInfo { get; set; }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        private RunJobsView()
        {
            JobViews = new ObservableCollection<Job>();
        }

        public RunJobsView(int? jobId)
            : this()
        {
            RefreshJobs();

            // Selection runs after the list is loaded, so a null id or an id with no matching job
            // leaves Job null.
            this.Job = jobId != null && jobId.HasValue
                ? JobViews.FirstOrDefault(p => p.Id == jobId)
                : null;
        }

        #endregion CONSTRUCTORS

        #region METHODS

        public void RefreshJobs()
        {
            // A new collection is assigned rather than the old one being refilled, so the JobViews
            // setter fires its change notification.
            JobViews = new ObservableCollection<Job>(Job.GetMany().OrderBy(p => p.JobName));
        }

        #endregion METHODS
    }
}
