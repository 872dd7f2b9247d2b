using Autodesk.Revit.DB;
using DirectShapeManagement.Comparers;
using DirectShapeManagement.Events;
using DirectShapeManagement.Models;
using DirectShapeManagement.Utils;
using DirectShapeModel.Hangers;
using DirectShapeModel.Runs;
using ObroLix.Spools.Views;
using BradeLia.Revit.Extensions;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// ViewModel that holds all data for the <see cref="Hanger_ViewModel"/>
    /// </summary>
    public abstract class HangerManager_ViewModel<T> : HangerManager_ViewModel where T : Hanger_ViewModel
    {
        #region Private Members

        /// <summary>
        /// Backing field for <see cref="SelectedHangers"/>
        /// </summary>
        protected List<T> _hangers;

        /// <summary>
        /// Holds the full hanger list, but nothing in this class reads or writes it; the view and
        /// every selection rule use _hangers instead.
        /// </summary>
        protected List<T> _hangersCollection;

        /// <summary>
        /// Backing field for <see cref="HangerView"/>
        /// </summary>
        protected ICollectionView _hangerView;

        #endregion //Private Members

        #region Public Members

        #region Events

        /// <inheritdoc/>
        public override event EventHandler<GroupingEventArgs> OnGroupingToggled;

        #endregion //Events

        #region Properties

        /// <summary>
        /// Property holding every selected <typeparamref name="T"/>
        /// </summary>
        public virtual List<T> SelectedHangers
        {
            get
            {
                // Equal hangers can appear more than once in _hangers, so a hanger whose Selected
                // flag is set pulls in every equal entry, not just itself.
                var selectedHangers = _hangers?.Where(x => x.Selected).ToList();
                if (selectedHangers.IsNullOrEmpty())
                    return new List<T>();

                // The result can hold several entries that are equal, so its count is the number
                // of physical hangers, not the number of distinct rows.
                return _hangers?.Where( x => selectedHangers.Any(y => y.Equals(x))).ToList() ?? new List<T>();
            }
        }

        /// <inheritdoc/>
        public override void SynchronizeSelection(Hanger_ViewModel viewModel, bool selection)
        {
            // Every entry equal to the given one is updated, so copies that the distinct filter
            // hides stay in step with the visible row.
            foreach (T hanger in _hangers.Where(h => h.Equals(viewModel)))
            {
                // Setting only on a change avoids a property-changed notice that would call back
                // into this method for an equal entry.
                if (hanger.Selected != selection)
                    hanger.Selected = selection;
            }
        }

        /// <summary>
        /// Property holding the number of selected hangers
        /// </summary>
        public virtual string SelectedHangersCount => $"{SelectedHangers?.Count() ?? 0} hangers selected";

        /// <summary>
        /// Property holding the <see cref="ListCollectionView"/> that displays the given <typeparamref name="T"/>
        /// </summary>
        public ListCollectionView HangerView => _hangerView as ListCollectionView;

        /// <inheritdoc/>
        public override bool IsGroupingToggled
        {
            // The grouping flag lives in the column filter settings, so it carries over wherever
            // those settings are kept.
            get => ColumnFilterSettings.IsGroupingToggled;
            set
            {
                // The flag is stored before ToggleGrouping runs, because ToggleGrouping reads
                // IsGroupingToggled to decide whether to add or clear groups.
                ColumnFilterSettings.IsGroupingToggled = value;
                ToggleGrouping();
                // The view is refreshed only after the group descriptions change, so the grid
                // redraws with the new grouping.
                NotifyPropertyChanged(nameof(IsGroupingToggled), () => HangerView.Refresh());
                OnGroupingToggled?.Invoke(this, new GroupingEventArgs(value));
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<CollectionViewGroup> HangerViewGroups => HangerView.Groups?.OfType<CollectionViewGroup>();

        /// <summary>
        /// Property holding True if at least one <typeparamref name="T"/> is selected
        /// </summary>
        public override bool? AtLeastOneHangerSelected
        {
            get
            {
                // An empty or unset list counts as nothing selected rather than as all selected.
                if (_hangers is null || !_hangers.Any())
                    return false;

                if (_hangers.Any(h => h.Selected))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Property holding True if all <typeparamref name="T"/> are selected
        /// </summary>
        public override bool? AnyHangerSelected
        {
            // Tri-state for a header checkbox: true when all are selected, null when only some
            // are, false when none are or the list is empty.
            get
            {
                if (_hangers is null || !_hangers.Any())
                    return false;

                if (_hangers.All(h => h.Selected))
                    return true;

                if (_hangers.Any(h => h.Selected))
                    return null;

                return false;
            }
        }

        #endregion //Properties

        #region Constructor

        /// <inheritdoc/>
        public HangerManager_ViewModel(HangerManagerColumnFilterSettings columnFilterSettings) : base(columnFilterSettings)
        {
            // The packages view is made once here, so bindings to CurrentPackagesView follow later
            // changes to CurrentPackages.
            CurrentPackages = new ObservableCollection<CheckBoxPackageViewModel>();
            CurrentPackagesView = CollectionViewSource.GetDefaultView(CurrentPackages);
        }

        #endregion //Constructor

        #region Methods

        /// <inheritdoc/>
        public override void UpdateVisibilityGraphics(IEnumerable<object> hangers = null)
        {
            // A null argument is passed on as null, so the typed overload treats it as the whole list.
            UpdateVisibilityGraphics(hangers?.OfType<T>());
        }

        /// <summary>
        /// Update the visibility of the given <typeparamref name="T"/>
        /// </summary>
        /// <param name="hangers"><typeparamref name="T"/>s to be updated</param>
        /// <remarks>If <typeparamref name="T"/>s not given, entire list is updated</remarks>
        public abstract void UpdateVisibilityGraphics(IEnumerable<T> hangers = null);

        /// <inheritdoc/>
        public override void ReselectHangers(IEnumerable<object> hangers)
        {
            ReselectHangers(hangers.OfType<T>());
        }

        /// <summary>
        /// Re-selects the given <typeparamref name="T"/>s in the Revit UI
        /// </summary>
        /// <param name="hangers"><typeparamref name="T"/>s to re-select</param>
        public abstract void ReselectHangers(IEnumerable<T> hangers = null);

        /// <inheritdoc/>
        public override void UpdateGlobalSelection(object viewModel)
        {
            if (!(viewModel is T typedViewModel))
                return;

            // With a quantity of 1 only this row is toggled; otherwise every equal entry gets the
            // same new state, so hidden copies never drift apart.
            if (typedViewModel.ReportHeader.Quantity == 1)
                typedViewModel.Selected = !typedViewModel.Selected;
            else
            {
                // The new state is read once before the loop, since the loop changes
                // typedViewModel itself.
                var selected = !typedViewModel.Selected;
                foreach (T h in _hangers.Where(h => h.Equals(typedViewModel)))
                    h.Selected = selected;
            }

            // The selection counters and checkbox states are computed values, so their bindings
            // must be told to re-read them.
            NotifyBindings();
        }

        /// <inheritdoc/>
        public override IEnumerable<Hanger_ViewModel> GetSelectedHangers()
        {
            return SelectedHangers;
        }

        /// <summary>
        /// Calculates the quantity of <typeparamref name="T"/> in the given list
        /// </summary>
        /// <param name="hangers">The list of <typeparamref name="T"/> to calculate the quantity for</param>
        /// <remarks>If not list is provided, the entire list of <typeparamref name="T"/> will be used.</remarks>
        public void CalculateQuantity(List<T> hangers = null)
        {
            // With a subset given, entries come from _hangers, so the quantity counts every equal
            // entry in the full list, not just the ones passed in.
            IEnumerable<T> content = (hangers is null) ? _hangers : _hangers.Where(x => hangers.Any(y => y.Equals(x)));
               
            // Grouping uses the hangers' own equality. For example, three equal entries each get a
            // Quantity of 3.
            var grouping = content.GroupBy(x => x);
            foreach (var group in grouping)
            {
                foreach (T vm in group)
                    vm.ReportHeader.Quantity = group.Count();
            }
        }

        /// <inheritdoc/>
        public override void NotifyHangerViewCollection()
        {
            // Editing is toggled before the refresh, since a ListCollectionView throws if it is
            // refreshed while an add or edit is still open.
            HangerView.ToggleCollectionEditing();
            NotifyPropertyChanged(nameof(HangerView), () => HangerView.Refresh());
            NotifyBindings();
            NotifyFilters();
        }

        /// <inheritdoc/>
        public override void NotifyFilters()
        {
            // Pending edits are committed first, because re-reading the views while an edit is
            // open would fail.
            CommitViewChanges();
            //Notifies every ListCollectionView property of this view model so that its filter updates.
            foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.PropertyType == typeof(ListCollectionView)))
                NotifyPropertyChanged(property.Name);
        }

        /// <inheritdoc/>
        public override void NotifyBindings()
        {
            // AnyHangerSelected and AtLeastOneHangerSelected have no setters, so bindings only
            // update when told to here.
            NotifyPropertyChanged(nameof(AnyHangerSelected));
            NotifyPropertyChanged(nameof(AtLeastOneHangerSelected));
            NotifyPropertyChanged(nameof(SelectedHangersCount));
        }

        /// <inheritdoc/>
        public override void RefreshManager()
        {
            // The base refresh runs first so the counts and checkbox states read the refreshed
            // data.
            base.RefreshManager();
            NotifyBindings();
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            base.Dispose();
            // The list is cleared in place rather than set to null, so UpdateHangerView still runs
            // and the view shows an empty list.
            _hangers?.Clear();
            UpdateHangerView();
        }

        /// <summary>
        /// Updates the <see cref="HangerView"/> that observes the given <typeparamref name="T"/>
        /// </summary>
        protected void UpdateHangerView()
        {
            // Nothing is done until the hangers are loaded; the view is built on first use.
            if (_hangers is null)
                return;

            if (_hangerView is null)
            {
                // The view wraps _hangers itself, so replacing _hangers with a new list would
                // leave this view showing the old one.
                _hangerView = CollectionViewSource.GetDefaultView(_hangers);
                // The sort and distinct filter are set once, only when the view is first made.
                HangerView.CustomSort = new LiteralNumericalComparer(ListSortDirection.Ascending);
                HangerView.Filter = DistinctFilter;
            }

            NotifyHangerViewCollection();
        }

        /// <summary>
        /// Filters <typeparamref name="T"/>s to distinct.
        /// </summary>
        /// <param name="item"><typeparamref name="T"/> to compare</param>
        protected bool DistinctFilter(object item)
        {
            // Null entries are always hidden.
            if (item is null)
                return false;

            // Equal entries then show as one row. Cost grows with list size, because every test
            // scans _hangers from the start.
            return _hangers.FirstOrDefault(h => h != null && h.Equals(item)) == item; //True only for the first instance among equal items
        }

        /// <summary>
        /// Commits the edits made to the <see cref="HangerView"/>
        /// </summary>
        protected void CommitViewChanges()
        {
            (_hangerView as IEditableCollectionView)?.CommitEdit();
        }

        #endregion //Methods

        #region Private Methods

        /// <summary>
        /// Toggles the grouping of the given <typeparamref name="T"/> in the <see cref="HangerView"/>
        /// </summary>
        private void ToggleGrouping()
        {
            // Group descriptions can't change while an edit is still open in the view, so editing
            // is ended first.
            HangerView.ToggleCollectionEditing();
            if (IsGroupingToggled)
                HangerView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Hanger_ViewModel.PackageName)));
            else
                HangerView.GroupDescriptions.Clear();
        }

        #endregion //Private Methods
        #endregion //Public Members
    } // class
} // namespace
