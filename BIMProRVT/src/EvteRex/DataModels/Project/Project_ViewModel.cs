/*
 * Wraps a Job for data binding. Its name, number and id are read from the wrapped Job and written
 * back into it with change notifications, and Model exposes the same Job. Equality and hashing go
 * through the default equality comparer for Job, so two wrappers match when their Jobs are equal.
 * NumberOfPackagesInJob is a plain value that ProjectManager_ViewModel fills when it loads
 * packages.
 */
using BradeLia.ViewModels;
using PriraFen.Controllers_2_5;
using System;
using System.Collections.Generic;

namespace EvteRex.DataModels.Project
{
    public class Project_ViewModel : IViewModel, ViewModel<Job>, IEqualityComparer<Project_ViewModel>, IEquatable<Project_ViewModel>
    {
        #region Properties
        internal Job Job { get; set; }

        public Job Model
        {
            get
            {
                return Job;
            }
        }

        /// <summary>
        /// Reads and writes the same JobName as the JobName property.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return Model.JobName;
            }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.JobName = value;
                });
            }
        }

        public string JobNameDisplay
        {
            // Number, a space, then name; for example, "1024" and "Main" give "1024 Main".
            get { return Model.JobNumber + " " + Model.JobName; }
            set { SetNotify(value); }
        }

        public string JobName
        {
            get { return Model.JobName; }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.JobName = value;
                });
            }
        }

        public string JobNumber
        {
            get { return Model.JobNumber; }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.JobNumber = value;
                });
            }
        }

        public int? JobId
        {
            get
            {
                return Model.Id;
            }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.Id = value;
                });
            }
        }

        public int NumberOfPackagesInJob { get; set; }
        #endregion

        #region Constructor
        public Project_ViewModel(Job job)
        {
            this.Job = job;
        }
        #endregion

        #region Overrides
        public override bool Equals(object obj)
        {
            // Any object that is not a Project_ViewModel, including null, compares unequal.
            return Equals(obj as Project_ViewModel);
        }

        public bool Equals(Project_ViewModel other)
        {
            return other != null &&
                   EqualityComparer<Job>.Default.Equals(Job, other.Job);
        }

        public bool Equals(Project_ViewModel x, Project_ViewModel y)
        {
            return x==y;
        }

        public override int GetHashCode()
        {
            // A null Job hashes as 0, so every wrapper of a null Job gets the same hash.
            return -2113213080 + EqualityComparer<Job>.Default.GetHashCode(Job);
        }

        public int GetHashCode(Project_ViewModel obj)
        {
            return obj.GetHashCode();
        }
        #endregion
    }
}
