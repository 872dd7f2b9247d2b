using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DirectShapeManagement.Events;
using DirectShapeManagement.Models;
using DirectShapeModel.Enums;
using ObroLix.Spools.Views;
using BradeLia.ViewModels;
using CydeVio;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// What the hanger manager pane binds to, whatever the row type: the hanger source, the
    /// column filters and search, the selection state, the isolate, ghost and section-box
    /// switches, packages, and the export and naming commands. <see cref="HangerManager_ViewModel{T}"/>
    /// holds the rows.
    /// </summary>
    public abstract class HangerManager_ViewModel : IViewModel, IDisposable
    {
        #region Constructors

        protected HangerManager_ViewModel(HangerManagerColumnFilterSettings columnFilterSettings)
        {
            ColumnFilterSettings = columnFilterSettings ?? new HangerManagerColumnFilterSettings();
            Filters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();
        }

        #endregion

        #region EventHandlers

        public abstract event EventHandler<GroupingEventArgs> OnGroupingToggled;
        public abstract event EventHandler<EventArgs> OnSelectAllTriggered;
        public abstract event EventHandler<EventArgs> OnDataLoaded;

        #endregion

        #region Public Properties

        /// <summary>
        /// The saved column visibility and grouping of the manager.
        /// </summary>
        public HangerManagerColumnFilterSettings ColumnFilterSettings { get; }

        /// <summary>
        /// The packages of the current job.
        /// </summary>
        public ObservableCollection<CheckBoxPackageViewModel> CurrentPackages { get; protected set; }

        public ICollectionView CurrentPackagesView { get; protected set; }

        /// <summary>
        /// Where the listed hangers come from: the selection, the active view or the whole model.
        /// </summary>
        public abstract ElementsSource HangersSource { get; set; }

        public abstract bool IsGroupingToggled { get; set; }

        public abstract IEnumerable<CollectionViewGroup> HangerViewGroups { get; }

        public abstract bool? AtLeastOneHangerSelected { get; }

        public abstract bool AtLeastOnePdfExportableHangerSelected { get; }

        public abstract bool? AnyHangerSelected { get; }

        /// <summary>
        /// Whether a section box can be drawn around the selection in the current view.
        /// </summary>
        public virtual bool IsScopeBoxable => false;

        public bool IsIsolated
        {
            get => Get<bool>(nameof(IsIsolated));
            set => SetNotify(value, propertyName: nameof(IsIsolated));
        }

        public bool IsGhosted
        {
            get => Get<bool>(nameof(IsGhosted));
            set => SetNotify(value, propertyName: nameof(IsGhosted));
        }

        public bool IsScopeBoxed
        {
            get => Get<bool>(nameof(IsScopeBoxed));
            set => SetNotify(value, propertyName: nameof(IsScopeBoxed));
        }

        /// <summary>
        /// The column filters, keyed by the filtered column; each holds the values a row may have.
        /// </summary>
        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> Filters { get; }

        public IList<FilterLineItem> AppliedFilters => Filters.Keys.ToList();

        public bool IsFilterApplied => Filters.Any(f => f.Value.Any());

        /// <summary>
        /// Rows whose name holds this text are shown; setting it filters the rows again.
        /// </summary>
        public string SearchText
        {
            get => Get<string>(nameof(SearchText));
            set
            {
                SetNotify(value, propertyName: nameof(SearchText));
                ApplyHangersFiltration();
            }
        }

        public abstract ListCollectionView PackageFilterCollection { get; }
        public abstract ListCollectionView QuantityFilterCollection { get; }
        public abstract ListCollectionView HangerTypeFilterCollection { get; }
        public abstract ListCollectionView RodOverallSpanFilterCollection { get; }
        public abstract ListCollectionView DescriptionFilterCollection { get; }
        public abstract ListCollectionView AreaFilterCollection { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the values chosen for a column; an empty choice removes the column's filter.
        /// </summary>
        public virtual void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            var filterKey = new FilterLineItem(propertyName, columnName);

            if (filterSelectedItems.Any())
            {
                Filters[filterKey] = filterSelectedItems;
            }
            else
            {
                Filters.Remove(filterKey);
            }
        }

        /// <summary>
        /// The argument is the current direction and the result is the flipped one to apply:
        /// Ascending gives Descending, Descending gives Ascending, null gives Descending.
        /// </summary>
        public virtual ListSortDirection SortHangerView(ListSortDirection? sortDirection = ListSortDirection.Ascending, params string[] propertyNames)
        {
            return !sortDirection.HasValue || sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
        }

        /// <summary>
        /// Turns the isolate, ghost and section-box switches off.
        /// </summary>
        public virtual void Reset()
        {
            IsIsolated = false;
            IsGhosted = false;
            IsScopeBoxed = false;
        }

        /// <summary>
        /// Gives the selected hangers the area; writing it to the model is left to the caller.
        /// </summary>
        public virtual void SetArea(string area)
        {
            foreach (var hanger in GetSelectedHangers())
            {
                if (hanger.ReportHeader != null)
                {
                    hanger.ReportHeader.Area = area;
                }
            }
        }

        /// <summary>
        /// Loads the hangers of the current source again.
        /// </summary>
        public virtual void RefreshManager()
        {
            ReloadHangers();
        }

        public virtual void Dispose()
        {
        }

        public abstract void SynchronizeSelection(Hanger_ViewModel viewModel, bool selection);
        public abstract void UpdateVisibilityGraphics(IEnumerable<object> hangers = null);
        public abstract void ReselectHangers(IEnumerable<object> hangers);
        public abstract void UpdateGlobalSelection(object viewModel);
        public abstract bool? ToggleSelectAll();
        public abstract IEnumerable<Hanger_ViewModel> GetSelectedHangers();
        public abstract void NotifyHangerViewCollection();
        public abstract void NotifyFilters();
        public abstract void NotifyBindings();

        public abstract void SelectInModel();
        public abstract void SelectInView();
        public abstract void ShowHangerReport(IViewModel viewModel);
        public abstract void ShowHangerSettings();
        public abstract void AutoRename();
        public abstract void ExportPDF(IList selectedItems);
        public abstract void ExportCSV(IList selectedItems);
        public abstract void ExportExcel(IList selectedItems);
        public abstract void ClearItems();

        public abstract void ScopeBoxReset();
        public abstract void ScopeBoxSelection();
        public abstract void GhostReset();
        public abstract void GhostSelection();
        public abstract void IsolateReset();
        public abstract void IsolateSelection();

        public abstract void CreatePackage();
        public abstract void SetPackageData(string packageId);
        public abstract bool ValidateJobForPackageSelection();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Applies the search text and the column filters to the rows.
        /// </summary>
        protected abstract void ApplyHangersFiltration();

        /// <summary>
        /// Reads the hangers of the current source into the rows.
        /// </summary>
        protected abstract void ReloadHangers();

        #endregion
    }
}
