/*
 * Holds the packages of one job for selection, sorted by package name, with the chosen package and
 * two option flags. The public constructor stores the job, loads its packages through
 * RefreshPackages, then picks the package matching the given id. Only replacing PackageViews
 * raises PropertyChanged.
 */
using PriraFen.Controllers_2_5;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ObroLix.ProjectManagement.Views
{
    internal class RunPackagesView : INotifyPropertyChanged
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

        internal Job Job { get; set; }

        public string JobNameNumber
        {
            // Shows the name, two spaces and the number in parentheses, for example "Main  (12)",
            // or an empty string when no job is set.
            get { return Job != null ? Job.JobName + "  (" + Job.JobNumber + ")" : string.Empty; }
        }

        private ObservableCollection<Package> _packageViews;

        public ObservableCollection<Package> PackageViews
        {
            get { return _packageViews; }
            set { _packageViews = value; onChanged("PackageViews"); }
        }

        public Package Package { get; set; }

        public bool OverrideProjectInfo { get; set; }

        /// <summary>
        /// Starts true, unlike OverrideProjectInfo, which starts false.
        /// </summary>
        public bool UpdateElements { get; set; } = true;

        #endregion PROPERTIES

        #region CONSTRUCTORS

        private RunPackagesView()
        {
            PackageViews = new ObservableCollection<Package>();
        }

        public RunPackagesView(Job job, int? packageId) : this()
        {
            Job = job;
            RefreshPackages();
            // A missing job, a null id or an id with no matching package leaves Package null.
            Package = Job != null && packageId != null && packageId.HasValue
                ? PackageViews.FirstOrDefault(p => p.Id == packageId)
                : null;
        }

        #endregion CONSTRUCTORS

        #region METHODS

        public void RefreshPackages()
        {
            // With a job, its packages are queried by the job's Id, which must have a value;
            // without one the list is replaced by an empty collection.
            if (Job != null)
            {
                PackageViews = new ObservableCollection<Package>(Package.GetMany(Job.Id.Value).OrderBy(p => p.PackageName));
                return;
            }

            PackageViews = new ObservableCollection<Package>();
        }

        #endregion METHODS
    }
}
