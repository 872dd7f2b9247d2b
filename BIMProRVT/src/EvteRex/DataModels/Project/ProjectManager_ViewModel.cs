/*
 * Backs a form for picking a job and a package, with search text and options to update project
 * information and package elements. The constructor takes the preselected job and package from the
 * form data and loads that job's packages and the full job list through the controller. It fills
 * the display collections Jobs and Packages and the full lists AllJobs and AllPackages, which
 * start as the same instances. Workflows is set first because package view models are built with
 * it. SelectedProject is set before GetPackages, which writes the package count onto it.
 */
using BradeLia.ViewModels;
using PriraFen.Controllers_2_5;
using ProjectManager_Revit.DataModels.Project;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvteRex.DataModels.Project
{
    public class ProjectManager_ViewModel: IViewModel
    {
        #region Fields
        /// <summary>
        /// Fixed tooltip texts shared by all instances.
        /// </summary>
        public static readonly string UpdateProjectInformationToolTip = "Update Project Information:\r\nSelect this checkbox to apply the BRADELIA Job Information to the native Revit Project Information Parameters. This includes updating the Project Name, Project Number.";
        public static readonly string UpdatePackageElementsToolTip = "Update Package Elements:\r\nSelect this checkbox to add all selected elements or all visible elements in the active view to the selected package. This saves you time by automating the process of adding elements to your package and ensures that all relevant items are included.";
        public static readonly string CreateNewBRADELIAJobToolTip = "Create New BRADELIA Job:\r\nName your Job and Job number, and BRADELIA BIM will automatically create a job in BRADELIA FAB.";
        public static readonly string CreateNewBRADELIAPackageToolTip = "Create New BRADELIA Package:\r\nQuickly create a new package within an associated job in BRADELIA.";

        /// <summary>
        /// These are plain fields, so replacing them raises no change notification.
        /// </summary>
        public ObservableCollection<Package_ViewModel> AllPackages = new ObservableCollection<Package_ViewModel>();

		public ObservableCollection<Project_ViewModel> AllJobs = new ObservableCollection<Project_ViewModel>();
        #endregion

        #region Properties
        public bool UpdateProjectInformation
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public bool UpdateElements
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }
        public Project_ViewModel SelectedProject
        {
            get { return Get<Project_ViewModel>(); }
            set
            {
                // After storing the project, the setter raises a second notification and one for
                // Packages. The package list itself is not reloaded here.
                SetNotify(value);
				NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(Packages));
            }
        }
        public string JobNameDisplay
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public string PackageNameDisplay
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public string SelectedPackage_PackageName
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public ObservableCollection<Package_ViewModel> Packages
        {
            get { return Get<ObservableCollection<Package_ViewModel>>(); }
            set
            {
                SetNotify(value);
				NotifyPropertyChanged();
            }
        }

        public ObservableCollection<Project_ViewModel> Jobs
        {
            get { return Get<ObservableCollection<Project_ViewModel>>(); }
            set { SetNotify(value); }
        }

        public Package_ViewModel SelectedPackage
        {
            get { return Get<Package_ViewModel>(); }
            set
            {
                SetNotify(value);

                // The package name is stored separately, and this setter only announces it without
                // updating it.
                NotifyPropertyChanged(nameof(SelectedPackage_PackageName));
			}
		}

        internal List<Workflow> Workflows
        {
            get;
            set;
        }

        public string JobNameSearchText
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }
        public string PackageNameSearchText
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }
        #endregion

        #region Dependencies
        internal IProjectManager_Controller Controller { get; set; }
        #endregion

        #region Constructor
        public ProjectManager_ViewModel(IProjectManager_FormData formData, IProjectManager_Controller controller)
        {
            Controller = controller;

            Workflows = formData.Workflows;

			if (formData.SelectedJob != null)
            {
                SelectedProject = new Project_ViewModel(formData.SelectedJob);
                // For job number "1024" and name "Main", this shows "1024 Main".
                JobNameDisplay = SelectedProject?.JobNumber + " " + SelectedProject?.JobName;
            }
            if (SelectedProject != null)
            {
                // GetPackages is only called when a project is selected, because it stores the
                // package count on that project.
                AllPackages = Packages = GetPackages(SelectedProject.JobId);
            }

            if (formData.SelectedPackage != null)
            {
                SelectedPackage = new Package_ViewModel(formData.SelectedPackage, Workflows);
                SelectedPackage_PackageName = SelectedPackage?.PackageName;
                // For Id 57 and name "Level 2", this shows "57 Level 2".
                PackageNameDisplay = $"{SelectedPackage?.Id} {SelectedPackage?.PackageName}";
            }
            Jobs = AllJobs = GetJobs();
        }

        private ObservableCollection<Project_ViewModel> GetJobs()
        {
            return new ObservableCollection<Project_ViewModel>(Controller.GetJobs().Select(x => new Project_ViewModel(x)));
        }

        public ObservableCollection<Package_ViewModel> GetPackages(int? jobId)
        {
            // With no job id, an empty list is returned and the package count stays as it was.
            if (jobId == null)
            {
                return new ObservableCollection<Package_ViewModel>();
            }

            var packages = Controller.GetPackages(jobId);
            // SelectedProject must be set here, because the count is recorded on it.
            SelectedProject.NumberOfPackagesInJob = packages.Count();

			// Each controller result is a pair whose second item is the package. Every package
			// view model gets its own copy of the workflow list.
			return new ObservableCollection<Package_ViewModel>(packages.Select(x => new Package_ViewModel(x.Item2, Workflows.ToList())));
        }
        #endregion
    }
}
