/*
 * Dialog for choosing a job and a package, driven by a ProjectManager_ViewModel and its
 * IProjectManager_Controller. The job and package combo boxes write the picked item into
 * SelectedProject or SelectedPackage, together with display text. Picking a job that differs from
 * the selected package's job clears the package state and reloads packages for that job. The add
 * buttons create a job or package through the controller, rebuild the matching list from the
 * controller and select the new item. The search boxes refilter from AllJobs or AllPackages, and
 * OK sets DialogResult to true only once a job is selected.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using PriraFen.Controllers_2_5;
using EvteRex.DataModels.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace EvteRex.UI.Project
{
    /// <summary>
    /// Interaction logic for ProjectManagerDlg.xaml
    /// </summary>
    public partial class ProjectManagerDlg : BIMProWindow
    {
        internal ProjectManager_ViewModel ProjectManagerViewModel { get; set; }
        public IProjectManager_Controller ProjectManagerController { get; set; }

        public ProjectManagerDlg(ProjectManager_ViewModel viewModel)
        {
            this.ProjectManagerViewModel = viewModel;
            this.ProjectManagerController = viewModel.Controller;

            this.DataContext = this.ProjectManagerViewModel;

            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void okay_Click(object sender, RoutedEventArgs e)
        {
            // The command assigns the chosen job, so OK needs one.
            if (this.ProjectManagerViewModel.SelectedProject == null)
                return;

            this.DialogResult = true;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false to the caller.
            this.Close();
        }

        private void addJob_Click(object sender, RoutedEventArgs e)
        {
            // A null from AddJob stops here, leaving the current lists and selection unchanged.
            var newJob = this.ProjectManagerController.AddJob();
            if (newJob == null)
                return;

            var newProject = new Project_ViewModel(newJob);

            // Jobs is rebuilt from a fresh GetJobs call so the new job appears in the list, and
            // the new job's wrapper then becomes the selection.
            var jobs = new ObservableCollection<Project_ViewModel>(this.ProjectManagerController.GetJobs()
                .Select(x => new Project_ViewModel(x)));

            this.ProjectManagerViewModel.Jobs = jobs;
            this.ProjectManagerViewModel.SelectedProject = newProject;
        }

        private void addPackage_Click(object sender, RoutedEventArgs e)
        {
            // A package is added under the selected job, so nothing happens until a job is chosen.
            if(this.ProjectManagerViewModel.SelectedProject == null)
                return;

            var newPackage = this.ProjectManagerController.AddPackage(this.ProjectManagerViewModel.SelectedProject.Job);
            if (newPackage == null)
                return;

            // The new package's view model is built before the list refresh and becomes
            // SelectedPackage afterwards.
            var packageViewModel = new Package_ViewModel(newPackage, this.ProjectManagerViewModel.Workflows);

            var packages = this.ProjectManagerController.GetPackages(newPackage.JobId);

            // Keeps only tuples whose Item1 equals the new package's JobId and wraps each Item2; a
            // null result from GetPackages leaves Packages null.
            this.ProjectManagerViewModel.Packages = packages != null ? new ObservableCollection<Package_ViewModel>(packages.Where(x => x.Item1.Equals(newPackage.JobId)).Select(x => new Package_ViewModel(x.Item2, this.ProjectManagerViewModel.Workflows.ToList()))) : null;
            this.ProjectManagerViewModel.SelectedPackage = packageViewModel;
        }

        private void SearchTextChanged_Packages(object sender, TextChangedEventArgs e)
        {
            // Package search needs a selected job, because AllPackages is loaded per job in
            // jobs_SelectionChanged.
            if (this.ProjectManagerViewModel.SelectedProject == null)
                return;

            this.ProjectManagerViewModel.Packages = FilterItems(this.ProjectManagerViewModel.AllPackages, 
                this.ProjectManagerViewModel.PackageNameSearchText, 
                item => item.PackageNameDisplay);
        }

        private void SearchTextChanged_Jobs(object sender, TextChangedEventArgs e)
        {
            this.ProjectManagerViewModel.Jobs = FilterItems(this.ProjectManagerViewModel.AllJobs, 
                this.ProjectManagerViewModel.JobNameSearchText,
                item => item.JobNameDisplay);
        }

        /// <summary>
        /// Empty search text restores the whole list; otherwise this keeps a case-insensitive
        /// substring match on the chosen name, so "12" keeps "1203 Tower" and "A-12".
        /// </summary>
        private ObservableCollection<T> FilterItems<T>(IEnumerable<T> allItems, string searchText, Func<T, string> nameSelector)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return new ObservableCollection<T>(allItems);
            }

            return new ObservableCollection<T>(allItems.Where(item => nameSelector(item).ToLower().Contains(searchText.ToLower())));
        }

        private void jobs_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var jobComboBox = sender as ComboBox;
            // An index of -1 or a value that is not a Project_ViewModel is ignored, leaving
            // selection and dropdown state as they were.
            if (jobComboBox == null || jobComboBox.SelectedIndex == -1)
                return;

            var selected = jobComboBox.SelectedValue as Project_ViewModel;
            if (selected == null)
                return;

            this.ProjectManagerViewModel.SelectedProject = selected;
            // Display text is the job number and name joined by a space, so 1203 and Tower give
            // "1203 Tower".
            this.ProjectManagerViewModel.JobNameDisplay = $"{selected?.JobNumber} {selected?.JobName}";

            // With no package selected, the left side is null, so any job with a non-null JobId
            // counts as a change and triggers the reset.
            if (this.ProjectManagerViewModel?.SelectedPackage?.JobId != this.ProjectManagerViewModel?.SelectedProject?.JobId)
            {
                //clear package selection since new job was chosen and package selection is for other non selected job
                this.ProjectManagerViewModel.SelectedPackage = null;
                this.ProjectManagerViewModel.SelectedPackage_PackageName = string.Empty;
                this.ProjectManagerViewModel.PackageNameSearchText = string.Empty;
                this.ProjectManagerViewModel.PackageNameDisplay = string.Empty;

                // The chained assignment points both AllPackages and the visible Packages at the
                // same freshly loaded list for the chosen job, which later package searches filter
                // from.
                this.ProjectManagerViewModel.AllPackages = this.ProjectManagerViewModel.Packages =
                    this.ProjectManagerViewModel.GetPackages(this.ProjectManagerViewModel?.SelectedProject?.JobId);
            }

            // The dropdown closes only after a real job pick.
            jobComboBox.IsDropDownOpen = false;
        }

        private void packages_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var packageComboBox = sender as ComboBox;
            if (packageComboBox == null || packageComboBox.SelectedIndex == -1)
                return;

            var selected = packageComboBox.SelectedValue as Package_ViewModel;
            if (selected == null)
                return;

            this.ProjectManagerViewModel.SelectedPackage = selected;
            // Shows id and name, so 7 and Steel give "7 Steel"; the bare name is kept separately
            // in SelectedPackage_PackageName.
            this.ProjectManagerViewModel.PackageNameDisplay = $"{selected?.Id} {selected?.PackageName}";
            this.ProjectManagerViewModel.SelectedPackage_PackageName = selected?.PackageName;
            packageComboBox.IsDropDownOpen = false;
        }
    }
}
