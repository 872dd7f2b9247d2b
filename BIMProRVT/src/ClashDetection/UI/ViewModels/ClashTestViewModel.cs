/*
 * Holds the shared state and behaviour of one clash test behind a WPF view: a synchronised
 * collection of clash rows, the filtered and grouped view over them, row selection and
 * graphic-mode flags. Derived classes supply the model and the run, cancel and edit actions. The
 * view's filter predicate combines a debounced text search with column list filters and range
 * filters. Filters take effect in a fixed order: ApplyFilter or ApplyRangeFilter stores the
 * selection, ApplyFilters refreshes the view, and then dependent properties are re-announced.
 * UpdateFilterCollections rebuilds the choices each column filter can offer from the current
 * clashes.
 */
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using EvteRex.Commands;
using CydeVio;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace ClashDetection.UI.ViewModels
{
    /// <summary>
    /// Two tests are equal when their Guid values match; GetHashCode uses the same Guid, so the two
    /// stay consistent in hashed collections.
    /// </summary>
    public abstract class ClashTestViewModel
        : IViewModel,
            ViewModel<ClashTestModel>
    {
        /// <summary>
        /// Token source for a running test; only derived classes use it.
        /// </summary>
        protected CancellationTokenSource testTokenSource;
        private readonly ObservableCollection<ClashViewModel> clashes;
        private readonly ICollectionView clashesView;
        /// <summary>
        /// Token source for the pending search refresh; FilterClashes replaces it on every change
        /// to SearchText.
        /// </summary>
        private CancellationTokenSource filterTokenSource;

        public ClashTestViewModel(ClashTestModel clashTestDataModel)
        {
            clashes = new ObservableCollection<ClashViewModel>();
            clashesView = CollectionViewSource.GetDefaultView(clashes);
            // Rows that are not ClashViewModel always pass; a clash shows only if it matches both
            // the search text and every active filter.
            clashesView.Filter = viewItem =>
            {
                if (viewItem is ClashViewModel item)
                {
                    return ClashMatchSearch(item) && ClashMatchFilters(item);
                }
                return true;
            };

            // clashesLock is a field initializer, so it is already set when this constructor body
            // runs. With the lock registered, WPF can take it when the collection changes from a
            // thread other than the UI thread.
            BindingOperations.EnableCollectionSynchronization(clashes, clashesLock);

            ShowWarning = false;
            IsDataLoading = false;
            IsDataAlreadyLoaded = false;

            CalculationStatus = ClashCalculationStatus.None;
            CalculationStatusMessage = string.Empty;

            DocumentName = clashTestDataModel.DocumentName;
            ViewName = clashTestDataModel.ViewName;

            // Captures the dispatcher of the constructing thread, normally the UI thread;
            // FilterClashes uses it to bring the delayed refresh back to that thread.
            Dispatcher = Dispatcher.CurrentDispatcher;

            ModelUniqueIds = clashTestDataModel.ModelUniqueIds;

            ClashesFilterCollections = new Dictionary<string, ListCollectionView>();
            ClashesRangeFilter = new Dictionary<string, FilterRangeItem>();
            ListFilters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();
            RangeFilters = new Dictionary<FilterLineItem, FilterRangeItem>();

            Guid = clashTestDataModel.Guid;
            RunClashTestCommand = new Command(_ => RunClashTest());
            CancelClashTestCommand = new Command(_ => CancelClashTest());
            EditClashTestCommand = new Command(_ => EditClashTest());
            ElementsSource = clashTestDataModel.ElementsSource;
            IconSymbol = clashTestDataModel.IconSymbol;
            Name = clashTestDataModel.Name;
            CriticalSeverity = clashTestDataModel.ClashRulesDataModel.CriticalSeverity;
            MinorSeverity = clashTestDataModel.ClashRulesDataModel.MinorSeverity;
        }

        /// <inheritdoc />
        public abstract ClashTestModel Model { get; }

        /// <summary>
        /// Replaces the contents of ModelUniqueIds in place instead of swapping the list, so
        /// existing holders of the list see the new ids.
        /// </summary>
        public void SetRevitModels(IEnumerable<ClashDocumentViewModel> revitModels)
        {
            ModelUniqueIds.Clear();
            foreach (var model in revitModels)
            {
                ModelUniqueIds.Add(model.UniqueId);
            }
        }

        public Guid Guid { get; protected set; }

        public string IconSymbol
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public string Name
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public ObservableCollection<ClashViewModel> Clashes => clashes;

        public ICollectionView ClashesView => clashesView;

        public ClashElementsSource ElementsSource
        {
            get => Get<ClashElementsSource>(nameof(ElementsSource), null, ClashElementsSource.Model);
            set => SetNotify(value);
        }

        public string DocumentName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public string ViewName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public Length CriticalSeverity { get; set; }

        public Length MinorSeverity { get; set; }

        public IList<string> ModelUniqueIds { get; protected set; }

        public Dispatcher Dispatcher { get; private set; }

        public event EventHandler<EventArgs> OnSelectionChanged;

        /// <inheritdoc />
        public virtual event EventHandler TestRunned;

        public IDictionary<string, ListCollectionView> ClashesFilterCollections { get; }

        public IDictionary<string, FilterRangeItem> ClashesRangeFilter { get; }

        public bool IsClashesViewEmpty => ClashesView.IsEmpty;

        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> ListFilters { get; }

        public IDictionary<FilterLineItem, FilterRangeItem> RangeFilters { get; }

        /// <summary>
        /// Builds a new list on each read: list-filter keys first, then range-filter keys.
        /// </summary>
        public IList<FilterLineItem> AppliedFilters =>
            ListFilters.Keys.Concat(RangeFilters.Keys).ToList();

        /// <summary>
        /// A list filter counts only when it holds at least one item; any stored range filter
        /// counts.
        /// </summary>
        public bool IsFilterApplied =>
            ListFilters.Any(f => f.Value.Any()) || RangeFilters.Any();

        public bool IsDataGridEmptyAfterFiterApplied => IsClashesViewEmpty && IsFilterApplied;

        public bool IsDataLoading
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsDataAlreadyLoaded
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        /// <summary>
        /// Every change starts a delayed refresh through FilterClashes instead of filtering at
        /// once, so fast typing leads to one refresh.
        /// </summary>
        public string SearchText
        {
            get => Get<string>();
            set
            {
                SetNotify(value);
                FilterClashes();
            }
        }

        public string CalculationStatusMessage
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public IEnumerable<ClashViewModel> SelectedClashes =>
            Clashes.Where(p => p.IsSelected);

        public bool AnyClashRowSelected => SelectedClashes.Any();

        /// <summary>
        /// Tri-state value for a select-all check box. With 10 clashes, 0 selected gives false, 10
        /// selected gives true, and 3 selected gives null.
        /// </summary>
        public bool? AnyClashSelected
        {
            get
            {
                var selectedClashesCount = SelectedClashes.Count();
                if (selectedClashesCount == 0)
                {
                    return false;
                }

                var totalClashesCount = Clashes.Count;
                if (selectedClashesCount == totalClashesCount)
                {
                    return true;
                }

                return null;
            }
        }

        public string SelectedClashesCount =>
            $"{SelectedClashes.Count()} clashes selected";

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

        public bool AnyGraphicModeApplied => IsHighlighted || IsIsolated || IsGhosted || IsScopeBoxed;

        /// <summary>
        /// The grouping is changed before Refresh, so the view regroups with the new descriptions.
        /// </summary>
        public bool IsGroupingToggled
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                ToggleGrouping();
                ClashesView.Refresh();
            }
        }

        public bool ShowWarning
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public ClashCalculationStatus CalculationStatus { get; protected set; }

        public ICommand RunClashTestCommand { get; private set; }

        public ICommand CancelClashTestCommand { get; private set; }

        public ICommand EditClashTestCommand { get; private set; }

        public abstract void SetElementCategories(IEnumerable<ClashElementCategoryViewModel> sourceCategories, IEnumerable<ClashElementCategoryViewModel> targetCategories);

        public abstract void RunClashTest(bool silent = false);

        public abstract void CancelClashTest();

        protected abstract void EditClashTest();

        /// <summary>
        /// Casting with as turns a non-ClashTestViewModel into null, which the typed overload
        /// treats as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ClashTestViewModel);
        }

        public bool Equals(ClashTestViewModel otherClashTest)
        {
            if (otherClashTest is null)
            {
                return false;
            }

            return Guid == otherClashTest.Guid;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        /// <summary>
        /// Call after any row's IsSelected changes, because the selection properties are computed
        /// from Clashes and raise no notifications of their own.
        /// </summary>
        public virtual void SelectionChanged()
        {
            NotifyPropertyChanged(nameof(AnyClashSelected));
            NotifyPropertyChanged(nameof(AnyClashRowSelected));
            NotifyPropertyChanged(nameof(SelectedClashesCount));
            OnSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ResetGraphics()
        {
            IsHighlighted = false;
            IsIsolated = false;
            IsGhosted = false;
            IsScopeBoxed = false;
        }

        /// <summary>
        /// Rebuilds the choices for each column filter from the current clashes. Empty or blank
        /// Level and Location values become one "&lt;Not Set&gt;" item with an empty value, which
        /// ClashMatchFilters matches against null or blank properties.
        /// </summary>
        public void UpdateFilterCollections()
        {
            ClashesFilterCollections["Level"] = new ListCollectionView(
                Clashes.Select(c => GetStringFilterItem(c.Level)).Distinct().ToList());
            ClashesFilterCollections["Severity"] = new ListCollectionView(
                Clashes.Select(c => GetEnumFilterItem(c.Severity)).Distinct().ToList());
            ClashesFilterCollections["Location"] = new ListCollectionView(
                Clashes.Select(c => GetStringFilterItem(c.Location)).Distinct().ToList());
            ClashesFilterCollections["Reviewed"] = new ListCollectionView(
                Clashes.Select(c => new FilterListItem(c.Reviewed, c.Reviewed ? "Is Reviewed" : "Not Reviewed")).Distinct().ToList());
            // This range is null when there are no clashes.
            ClashesRangeFilter["Distance"] = GetMeasurementFilterItem(Clashes.Select(c => c.Distance));

            NotifyPropertyChanged(nameof(ClashesFilterCollections));
            NotifyPropertyChanged(nameof(ClashesRangeFilter));
        }

        /// <summary>
        /// An empty selection removes the column's filter entirely instead of storing an empty one;
        /// either way, the view is then refreshed.
        /// </summary>
        public void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            var key = new FilterLineItem(propertyName, columnName);
            if (filterSelectedItems.Any())
            {
                if (ListFilters.ContainsKey(key))
                {
                    ListFilters[key] = filterSelectedItems;
                }
                else
                {
                    ListFilters.Add(key, filterSelectedItems);
                }
            }
            else if (ListFilters.ContainsKey(key))
            {
                ListFilters.Remove(key);
            }

            ApplyFilters();
        }

        /// <summary>
        /// A null range removes the column's range filter; otherwise the new range replaces any
        /// earlier one for the same key.
        /// </summary>
        public void ApplyRangeFilter(string propertyName, string columnName, FilterRangeItem rangeFilter)
        {
            var key = new FilterLineItem(propertyName, columnName);
            if (rangeFilter != null)
            {
                if (RangeFilters.ContainsKey(key))
                {
                    RangeFilters[key] = rangeFilter;
                }
                else
                {
                    RangeFilters.Add(key, rangeFilter);
                }
            }
            else if (RangeFilters.ContainsKey(key))
            {
                RangeFilters.Remove(key);
            }

            ApplyFilters();
        }

        /// <summary>
        /// Refreshes without a token, so the refresh always runs, and then re-announces every
        /// property derived from the filter dictionaries.
        /// </summary>
        public void ApplyFilters()
        {
            ApplyClashesFiltration();

            NotifyPropertyChanged(nameof(AppliedFilters));
            NotifyPropertyChanged(nameof(IsClashesViewEmpty));
            NotifyPropertyChanged(nameof(IsFilterApplied));
            NotifyPropertyChanged(nameof(IsDataGridEmptyAfterFiterApplied));
        }

        /// <summary>
        /// Commits any pending edit first, because WPF's collection view does not allow Refresh
        /// during an edit transaction.
        /// </summary>
        public void UpdateFilters(bool refreshView = false)
        {
            CommitViewChanges();
            if (refreshView)
            {
                ClashesView.Refresh();
            }
            UpdateFilterCollections();
        }

        /// <summary>
        /// Debounces the search. Each call cancels the previous token, so when several calls fall
        /// within SearchBoxDelay, only the refresh holding the latest token runs.
        /// </summary>
        private void FilterClashes()
        {
            filterTokenSource?.Cancel();
            filterTokenSource?.Dispose();
            filterTokenSource = new CancellationTokenSource();
            var token = filterTokenSource.Token;

            // The delay continuation runs on a pool thread, so Dispatcher.Invoke moves the view
            // refresh onto the dispatcher's thread.
            _ = Task.Delay(millisecondsDelay: ClashConstants.SearchBoxDelay)
                .ContinueWith(_ =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        ApplyClashesFiltration(token);
                    });
                });
        }

        /// <summary>
        /// A cancelled token means a newer search has replaced this one, so the refresh is skipped.
        /// </summary>
        private void ApplyClashesFiltration(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            ClashesView.Refresh();
            NotifyPropertyChanged(nameof(IsClashesViewEmpty));
            NotifyPropertyChanged(nameof(IsDataGridEmptyAfterFiterApplied));
        }

        private bool ClashMatchSearch(ClashViewModel clash)
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            return clash.MatchSearch(SearchText);
        }

        /// <summary>
        /// Filters are combined with AND, while the items within one list filter are combined with
        /// OR. A filter whose PropertyName matches no public instance property on the clash is
        /// ignored, and so is a range filter whose values are neither all Measurement nor all
        /// double.
        /// </summary>
        private bool ClashMatchFilters(ClashViewModel clash)
        {
            var matchFilters = true;
            var clashProperties = clash.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var filter in ListFilters)
            {
                if (filter.Value.Any())
                {
                    var propertyKey = clashProperties.FirstOrDefault(p => p.Name == filter.Key.PropertyName);
                    if (propertyKey != null)
                    {
                        var propertyValue = propertyKey.GetValue(clash);
                        // A null or blank value passes this filter when the selection contains a
                        // null or blank item, such as the "<Not Set>" entry.
                        if ((propertyValue == null
                            || (propertyKey.PropertyType == typeof(string) && string.IsNullOrWhiteSpace(propertyValue as string)))
                            && filter.Value.Any(f => f.Value == null || (f.Value.GetType() == typeof(string) && string.IsNullOrWhiteSpace(f.Value as string))))
                        {
                            continue;
                        }

                        // Booleans are compared by unboxed value, but only when every selected
                        // item also holds a bool.
                        if (propertyValue != null && propertyValue is bool && filter.Value.All(p => p.Value is bool))
                        {
                            matchFilters = matchFilters && filter.Value.Any(f => (bool)f.Value == (bool)propertyValue);
                            continue;
                        }

                        // Any other value must equal one selected item. A null property value
                        // fails here unless the previous check let it through.
                        matchFilters = matchFilters && filter.Value.Any(f => f.Value != null && f.Value.Equals(propertyValue));
                    }
                }
            }

            foreach (var filter in RangeFilters)
            {
                if (filter.Value != null)
                {
                    var propertyKey = clashProperties.FirstOrDefault(p => p.Name == filter.Key.PropertyName);
                    if (propertyKey != null)
                    {
                        var propertyValue = propertyKey.GetValue(clash);
                        // A clash with no value for a range-filtered property is not excluded by
                        // that filter.
                        if (propertyValue is null)
                        {
                            continue;
                        }

                        // Bounds are inclusive. For example, a range of 1 to 3 keeps clash values
                        // 1 and 3 and drops 3.5. Measurements are compared by their raw Value,
                        // without converting units.
                        if ((propertyValue as Measurement) != null
                            && (filter.Value.Start as Measurement) != null
                            && (filter.Value.End as Measurement) != null)
                        {
                            var clashValueMeasurement = propertyValue as Measurement;
                            var startMeasurement = filter.Value.Start as Measurement;
                            var endMeasurement = filter.Value.End as Measurement;
                            matchFilters = matchFilters && clashValueMeasurement.Value >= startMeasurement.Value && clashValueMeasurement.Value <= endMeasurement.Value;

                            continue;
                        }

                        if (propertyValue is double clashValue
                            && filter.Value.Start is double start
                            && filter.Value.End is double end)
                        {
                            matchFilters = matchFilters && (clashValue >= start && clashValue <= end);
                        }
                    }
                }
            }

            return matchFilters;
        }

        private void CommitViewChanges()
        {
            (ClashesView as IEditableCollectionView)?.CommitEdit();
        }

        /// <summary>
        /// Blank strings map to an item with an empty value and the "&lt;Not Set&gt;" label, so
        /// every unset value falls into one choice.
        /// </summary>
        private FilterListItem GetStringFilterItem(string propertyValue)
        {
            if (string.IsNullOrWhiteSpace(propertyValue))
            {
                return new FilterListItem(string.Empty, "<Not Set>");
            }
            else
            {
                return new FilterListItem(propertyValue);
            }
        }

        /// <summary>
        /// Uses the value's description as the label and falls back to ToString when the
        /// description is blank.
        /// </summary>
        private FilterListItem GetEnumFilterItem<T>(T propertyValue)
            where T : IConvertible
        {
            var filterText = propertyValue.GetDescription();

            if (string.IsNullOrWhiteSpace(filterText))
            {
                return new FilterListItem(propertyValue, propertyValue.ToString());
            }
            else
            {
                return new FilterListItem(propertyValue, filterText);
            }
        }

        /// <summary>
        /// Finds the smallest and largest Value in one pass. For example, the distances 2, 5 and 1
        /// give a minimum of 1 and a maximum of 5. Each bound is cloned twice, so every one of the
        /// four range arguments is its own instance, and the fifth argument is a value of 1 in the
        /// minimum's units.
        /// </summary>
        private FilterRangeItem GetMeasurementFilterItem(IEnumerable<Measurement> measurements)
        {
            if (measurements is null || !measurements.Any())
            {
                return null;
            }

            var minMeasurement = measurements.First();
            var maxMeasurement = measurements.First();
            foreach (var measurement in measurements)
            {
                if (measurement.Value < minMeasurement.Value)
                {
                    minMeasurement = measurement;
                }

                if (measurement.Value > maxMeasurement.Value)
                {
                    maxMeasurement = measurement;
                }
            }

            // A Weight or Angle range is built only when both the minimum and the maximum are that
            // type; otherwise the range is built as Length.
            if (minMeasurement is Weight minWeight && maxMeasurement is Weight maxWeight)
            {
                return new FilterRangeItem(minWeight.Clone(), maxWeight.Clone(), minWeight.Clone(), maxWeight.Clone(), new Weight(1d, minWeight.Units));
            }
            else if (minMeasurement is Angle minAngle && maxMeasurement is Angle maxAngle)
            {
                return new FilterRangeItem(minAngle.Clone(), maxAngle.Clone(), minAngle.Clone(), maxAngle.Clone(), new Angle(1d, minAngle.Units));
            }

            return new FilterRangeItem(
                minMeasurement.Clone<Length>(),
                maxMeasurement.Clone<Length>(),
                minMeasurement.Clone<Length>(),
                maxMeasurement.Clone<Length>(),
                new Length(1d, (LengthUnits)minMeasurement.Units));
        }

        /// <summary>
        /// Turning grouping on adds a grouping by the nested path ItemDetails.Name; turning it off
        /// clears every group description on the view.
        /// </summary>
        private void ToggleGrouping()
        {
            if (IsGroupingToggled)
            {
                clashesView.GroupDescriptions.Add(new PropertyGroupDescription("ItemDetails.Name"));
            }
            else
            {
                clashesView.GroupDescriptions.Clear();
            }
        }

        /// <summary>
        /// Shared lock for cross-thread access to the clashes collection, registered in the
        /// constructor.
        /// </summary>
        private readonly object clashesLock = new object();
    }
}
