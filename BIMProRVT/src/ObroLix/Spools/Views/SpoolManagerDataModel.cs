namespace ObroLix.Spools.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;

    using BradeLia.UI.Extensions;
    using BradeLia.ViewModels;

    using CydeVio;
    using CydeVio.UserControls.ViewModels;

    using PriraFen.Controllers_2_5;

    /// <summary>
    /// The spool manager of one project: the spools, the job and package they belong to, the
    /// search, column filters and grouping of the spool list, and the view graphics toggles. The
    /// model access is left to the host-specific subclass.
    /// </summary>
    public abstract class SpoolManagerDataModel
        : IViewModel, ITemporaryIsolateController, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// The delay after the last search keystroke before the list is filtered again.
        /// </summary>
        protected const int SearchBoxDelay = 250;

        #region Fields

        protected List<Job> _jobs;
        protected Job _job;
        protected List<Package> _packages;
        protected Package _package;
        protected bool packageIsNew;

        /// <summary>
        /// The running load, cancelled through _cts when a new load starts. BuildJobs checks
        /// token between its stages.
        /// </summary>
        protected Task _loadTask;
        protected CancellationTokenSource _cts;
        protected CancellationToken token;

        private CancellationTokenSource _searchTokenSource;
        private readonly object _collectionsLock = new object();

        #endregion

        protected SpoolManagerDataModel()
        {
            Spools = new ObservableCollection<AssemblyDataModel>();
            SpoolsView = CollectionViewSource.GetDefaultView(Spools);
            // A spool is listed only if it matches the search text and every applied filter.
            SpoolsView.Filter = item => !(item is AssemblyDataModel spool) || (spoolMatchSearch(spool) && spoolMatchFilters(spool));

            CurrentPackages = new ObservableCollection<CheckBoxPackageViewModel>();
            CurrentPackagesView = CollectionViewSource.GetDefaultView(CurrentPackages);

            PrintSettings = new ObservableCollection<string>();
            // The loads add spools and print settings from worker threads.
            BindingOperations.EnableCollectionSynchronization(Spools, _collectionsLock);
            BindingOperations.EnableCollectionSynchronization(PrintSettings, _collectionsLock);
            Filters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();

            // The whole model is listed until the user picks another source.
            SpoolSource = SpoolSource.Model;

            // Loads run on worker threads and report back through this dispatcher, so the model
            // must be created on the UI thread.
            Dispatcher = Dispatcher.CurrentDispatcher;

            // The two action entries of the settings column: a new settings file, or an existing
            // one picked by the user.
            SpecialSelectionActionMap = new Dictionary<string, Func<Task<(bool Proceed, SettingsPath_View packageSettings)>>>
            {
                { SettingsPath_View.CreateNew, () => Task.FromResult(AskUserForSettings(createNew: true)) },
                { SettingsPath_View.OpenExisting, () => Task.FromResult(AskUserForSettings(createNew: false)) },
            };
        }

        #region Spools

        public ObservableCollection<AssemblyDataModel> Spools { get; }

        public ICollectionView SpoolsView { get; }

        public IEnumerable<AssemblyDataModel> SelectedSpools => Spools.Where(s => s.Selected);

        public ObservableCollection<string> PrintSettings { get; }

        /// <summary>
        /// The settings column's choices: the action entries, then Always Ask, then the settings
        /// the listed spools use.
        /// </summary>
        public IEnumerable<SettingsPath_View> SettingsPaths =>
            new[] { new SettingsPath_View { Name = SettingsPath_View.CreateNew, FullPath = SettingsPath_View.CreateNew },
                    new SettingsPath_View { Name = SettingsPath_View.OpenExisting, FullPath = SettingsPath_View.OpenExisting },
                    new SettingsPath_View(SettingsPath_View.AlwaysAsk) }
            .Concat(Spools.Select(s => s.SettingsPath).Where(p => p != null && !p.AskEveryTime))
            .Distinct(new SettingsPath_View())
            .ToList();

        public Dictionary<string, Func<Task<(bool Proceed, SettingsPath_View packageSettings)>>> SpecialSelectionActionMap { get; }

        public SpoolSource SpoolSource
        {
            get => Get<SpoolSource>();
            set => SetNotify(value);
        }

        public bool IsBusy
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsDataAlreadyLoaded
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsExportActive
        {
            get => Get<bool>(nameof(IsExportActive), null, true);
            set => SetNotify(value);
        }

        public bool IsExportMAJActive
        {
            get => Get<bool>(nameof(IsExportMAJActive), null, true);
            set => SetNotify(value);
        }

        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// Called on the UI thread once a load has added its spools.
        /// </summary>
        public EventHandler<EventArgs> OnDataLoaded;

        #endregion

        #region Job and package

        public Job CurrentJob
        {
            get => Get<Job>();
            set => SetNotify(value);
        }

        public Package CurrentPackage
        {
            get => Get<Package>();
            set => SetNotify(value);
        }

        public string JobName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public string PackageName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public ObservableCollection<CheckBoxPackageViewModel> CurrentPackages { get; }

        public ICollectionView CurrentPackagesView { get; }

        #endregion

        #region Search, filters and grouping

        public string SearchText
        {
            get => Get<string>();
            set
            {
                SetNotify(value);
                filterSpools();
            }
        }

        /// <summary>
        /// Groups the list by package when on.
        /// </summary>
        public bool IsGroupingToggled
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                SpoolsView.GroupDescriptions.Clear();
                if (value)
                {
                    SpoolsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(AssemblyDataModel.PackageName)));
                }
            }
        }

        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> Filters { get; }

        public IEnumerable<FilterLineItem> AppliedFilters => Filters.Keys.ToList();

        /// <summary>
        /// An empty selection removes the column's filter.
        /// </summary>
        public void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            var filterKey = new FilterLineItem(propertyName, columnName);
            if (filterSelectedItems.Any())
            {
                Filters[filterKey] = filterSelectedItems.ToList();
            }
            else
            {
                Filters.Remove(filterKey);
            }

            ApplyFilters();
        }

        public void ApplyFilters()
        {
            applySpoolsFiltration();
            NotifyPropertyChanged(nameof(AppliedFilters));
        }

        /// <summary>
        /// Commits an open row edit, since the list cannot be refreshed during an edit, then
        /// filters it again.
        /// </summary>
        public void UpdateFilters()
        {
            var editableView = SpoolsView as IEditableCollectionView;
            if (editableView != null && editableView.IsEditingItem)
            {
                editableView.CommitEdit();
            }

            applySpoolsFiltration();
            NotifyPropertyChanged(nameof(SettingsPaths));
        }

        /// <summary>
        /// Sorts the list by the property, turning the column's current direction around; the
        /// first sort is ascending. Returns the direction applied.
        /// </summary>
        public ListSortDirection SortSpoolsView(ListSortDirection? currentDirection, string propertyName)
        {
            var direction = currentDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            using (SpoolsView.DeferRefresh())
            {
                SpoolsView.SortDescriptions.Clear();
                SpoolsView.SortDescriptions.Add(new SortDescription(propertyName, direction));
            }

            return direction;
        }

        private void filterSpools()
        {
            // Each keystroke cancels the refresh the previous one scheduled, so fast typing ends
            // in a single refresh.
            _searchTokenSource?.Cancel();
            _searchTokenSource = new CancellationTokenSource();
            var searchToken = _searchTokenSource.Token;

            Task.Delay(SearchBoxDelay).ContinueWith(_ => Dispatcher.Invoke(() => applySpoolsFiltration(searchToken)));
        }

        private void applySpoolsFiltration(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            SpoolsView.Refresh();
        }

        private bool spoolMatchSearch(AssemblyDataModel spool)
        {
            if (string.IsNullOrEmpty(SearchText))
                return true;

            return (spool.SpoolName?.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) ?? false)
                || (spool.PackageName?.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) ?? false);
        }

        /// <summary>
        /// Columns combine with AND, the values picked in one column with OR. A property that
        /// AssemblyDataModel does not have filters nothing.
        /// </summary>
        private bool spoolMatchFilters(AssemblyDataModel spool)
        {
            foreach (var filter in Filters.Where(f => f.Value.Any()))
            {
                var property = typeof(AssemblyDataModel).GetProperty(filter.Key.PropertyName);
                if (property == null)
                    continue;

                var value = property.GetValue(spool);
                if (!filter.Value.Any(f => Equals(f.Value, value) || (f.Value as string) == value?.ToString()))
                    return false;
            }

            return true;
        }

        #endregion

        #region Selection

        /// <summary>
        /// The selection properties are read from the spools, so the owner calls this after
        /// changing Selected.
        /// </summary>
        public void SelectionChanged()
        {
            NotifyPropertyChanged(nameof(SelectedSpools));
            updateVisibilityGraphicsOnSelection();
        }

        /// <summary>
        /// Called once a load has finished, to refresh what the list shows.
        /// </summary>
        protected virtual void UpdateAfterDataLoaded()
        {
            UpdateFilters();
            SelectionChanged();
        }

        protected virtual void updateVisibilityGraphicsOnSelection() { }

        #endregion

        #region View graphics

        public bool IsSelectToggleable => true;

        public bool IsHighlighted
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsIsolated
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsGhosted
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsScopeBoxed
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public virtual bool IsScopeBoxable => true;

        public bool RetainVisibilityGraphics
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public Visibility SelectButtonVisibility => Visibility.Visible;

        public Visibility RetainButtonVisibility => Visibility.Collapsed;

        public virtual void Reset()
        {
            IsGhosted = false;
            IsIsolated = false;
            IsScopeBoxed = false;
        }

        public virtual void ClearSelection() { }

        public virtual void SelectInView() { }

        public virtual void GhostReset() { }

        public virtual void GhostSelection() { }

        public virtual void ScopeBoxReset() { }

        public virtual void ScopeBoxSelection() { }

        public virtual void IsolateReset() { }

        public virtual void IsolateSelection() { }

        #endregion

        #region Spool actions

        /// <summary>
        /// Loads the job, its packages and the spools, using the object's JobId, PackageId and
        /// ActiveView.
        /// </summary>
        public abstract void BuildJobs(object jobObject);

        /// <summary>
        /// Records the print setting on the spool; the subclass writes it to the model first.
        /// </summary>
        protected internal virtual void UpdatePrintSetting(AssemblyDataModel assemblyDataModel, string settingName)
        {
            assemblyDataModel.PrintSetting = settingName;
        }

        /// <summary>
        /// Asks for spool sheet settings; false when the user cancels.
        /// </summary>
        protected abstract (bool Proceed, SettingsPath_View packageSettings) AskUserForSettings(bool createNew = false);

        public abstract void RefreshData();

        /// <summary>
        /// Reloads the spools of the project.
        /// </summary>
        public abstract void InitializeData();

        /// <summary>
        /// Opens the Create Spool settings.
        /// </summary>
        public abstract void RunSpoolSetup();

        /// <summary>
        /// Opens model maintenance for the project.
        /// </summary>
        public abstract void ShowModelMaintenance();

        public abstract void SelectInModel();

        public abstract void SelectSpoolsInModel();

        public abstract void OpenSelectedSheets();

        public abstract void OpenSelectedPdfs();

        public abstract void UpdateSheets(bool recreate, IEnumerable<AssemblyDataModel> spools);

        public abstract Task ModifySettings(string settingsPath);

        public abstract void BulkRename(string newName);

        public abstract void RenameSelectedAssembliesBySelectionOrder(string suggestedName);

        public abstract void SetPackageData(List<AssemblyDataModel> spools, string packageName, string packageId);

        public abstract void CreatePackage();

        public abstract void FetchData();

        public abstract void UploadSelectedSheets();

        public abstract void ExportMAJs();

        /// <summary>
        /// The product-specific subclass exports and links the files.
        /// </summary>
        public virtual void ExportSelectedSheets() { }

        public virtual void AddPdfForSelectedSpools() { }

        public virtual void AddMAJForSelectedSpools() { }

        /// <summary>
        /// Clears the view graphics when the window closes.
        /// </summary>
        public virtual void Window_Closing(object sender, CancelEventArgs e)
        {
            Reset();
        }

        #endregion
    }
}
