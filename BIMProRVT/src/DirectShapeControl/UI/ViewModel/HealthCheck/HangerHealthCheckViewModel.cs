/*
 * Drives a hanger health check screen: it holds the scanned hangers, a filtered and sorted view
 * over them, and the repair actions offered for the current selection. The view's filter predicate
 * reads shared state, SearchText and the Filters dictionary, so changing either only shows up
 * after the view is refreshed. Search typing is debounced and marshalled back to the dispatcher
 * captured at construction. Changing hanger selection must be followed by SelectionChanged, which
 * rebuilds the action list. The commands do no work themselves and only raise events for a host to
 * scan, select or fix.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Data;
using DirectShapeControl.Model.Comparers.CorruptedHanger;
using DirectShapeControl.Model.Enums;
using BradeLia;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.ViewModels;
using EvteRex.Commands;
using CydeVio;

namespace DirectShapeControl.UI.ViewModel.HealthCheck
{
    public class HangerHealthCheckViewModel : IViewModel
    {
        #region CONSTANTS

        /// <summary>
        /// Milliseconds to wait after a search text change before refreshing the view, so that a
        /// burst of keystrokes leads to a single refresh.
        /// </summary>
        private const int HangerSearchBoxDelay = 250;
        /// <summary>
        /// Label shown in filter lists for blank or whitespace cell values.
        /// </summary>
        private const string EmptyFilterItemValue = "<Not Set>";

        #endregion CONSTANTS

        #region EVENTS

        public event EventHandler<ScanMode> ScanModeChanged;
        public event EventHandler<List<int>> SelectClicked;
        /// <summary>
        /// Carries the data model of every listed action, selected or not.
        /// </summary>
        public event EventHandler<IEnumerable<Model.CorruptedHangerAction>> FixHangersClicked;

        #endregion EVENTS

        #region COMMANDS

        public ICommand ScanCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand FixHangersCommand { get; private set; }

        #endregion COMMANDS

        #region FIELDS

        private ObservableCollection<CorruptedHangerActionViewModel> _actions;
        private ObservableCollection<CorruptedHangerViewModel> _hangers;
        private ICollectionView _hangersView;
        /// <summary>
        /// Belongs to the pending debounced search, and each new search cancels and replaces it.
        /// </summary>
        private CancellationTokenSource tokenSource;

        #endregion FIELDS

        #region PROPERTIES

        #region COMMON

        /// <summary>
        /// Has no storage of its own and is true whenever UpdateMessage is non-empty, which is why
        /// the UpdateMessage setter names it when notifying.
        /// </summary>
        public bool IsUpdateRequired { get => !String.IsNullOrEmpty(UpdateMessage); }
        public string UpdateMessage { get => Get<string>(); set => SetNotify(value, nameof(IsUpdateRequired)); }
        public bool IsEnabled { get => Get(defaultValue: false); set => SetNotify(value); }
        /// <summary>
        /// Counts a hanger as an error when its Issues lack Valid, so 10 hangers with 3 lacking
        /// Valid read "10 Hangers Scanned | 3 Errors Detected". It is recomputed on every read, and
        /// UpdateStatus raises its change.
        /// </summary>
        public string Status => $"{Hangers.Count} Hangers Scanned | {Hangers.Where(h => !h.DataModel.Issues.Contains(HangerIssue.Valid)).Count()} Errors Detected";
        /// <summary>
        /// True only when at least one action is selected and no selected action depends on the
        /// issue of another action that is unselected. Example: if A is selected, its
        /// DependentIssues contain B's issue, and B is unselected, this is false.
        /// </summary>
        public bool IsFixHangersEnabled => Actions.Any(a => a.IsSelected) && Actions.All(a => !a.IsSelected || Actions.All(reqA => a.Equals(reqA) || reqA.IsSelected || !a.DataModel.DependentIssues.Contains(reqA.Issue)));

        #endregion COMMON

        #region HANGER ACTIONS

        public ObservableCollection<CorruptedHangerActionViewModel> Actions => _actions;

        #endregion HANGER ACTIONS

        #region HANGERS

        public ObservableCollection<CorruptedHangerViewModel> Hangers => _hangers;
        public ICollectionView HangersView => _hangersView;
        public bool IsHangersViewEmpty => HangersView.IsEmpty;
        public bool IsDataAlreadyLoaded => true;

        #endregion HANGERS

        #region FILTERS

        /// <summary>
        /// ApplyFilter removes keys whose selection is empty, so these keys are the active column
        /// filters.
        /// </summary>
        public IList<FilterLineItem> AppliedFilters => Filters.Keys.ToList();
        public bool IsFilterApplied => Filters.Any(f => f.Value.Any());
        public bool IsDataGridEmptyAfterFiterApplied => IsHangersViewEmpty && IsFilterApplied;
        public IEnumerable<CorruptedHangerViewModel> SelectedHangers => Hangers.Where(p => p.IsSelected);
        /// <summary>
        /// Keyed by column name and rebuilt by RefreshHangersFilterCollections from the current
        /// hangers.
        /// </summary>
        public IDictionary<string, ListCollectionView> HangersFilterCollections { get; }
        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> Filters { get; }
        /// <summary>
        /// Used by the debounced search to run the refresh back on the thread that built this view
        /// model.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        #endregion FILTERS

        public ScanMode ScanMode { get => Get(defaultValue: ScanMode.EntireModel); set => SetNotify(value); }
        public string SearchText { get => Get<string>(); set { SetNotify(value); FilterHangers(); } }
        public bool IsSelectVisible => SelectedHangers?.Any() == true;
        /// <summary>
        /// Three-state value for a select-all box: false when none are selected, true when all are,
        /// and null when only some are.
        /// </summary>
        public bool? AnyHangerSelected
        {
            get
            {
                int count = SelectedHangers.Count();

                if (count == 0)
                    return false;

                if (count == Hangers.Count)
                    return true;

                return null;
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public HangerHealthCheckViewModel()
        {
            IsEnabled = true;
            #region INIT FIELDS

            Filters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();
            HangersFilterCollections = new Dictionary<string, ListCollectionView>();

            _hangers = new ObservableCollection<CorruptedHangerViewModel>();
            _actions = new ObservableCollection<CorruptedHangerActionViewModel>();

            _hangersView = CollectionViewSource.GetDefaultView(_hangers);
            // Items that are not hangers always pass, and a hanger is shown only if it matches
            // both the search text and every column filter.
            _hangersView.Filter = (_viewItem) =>
            {
                CorruptedHangerViewModel _hanger = _viewItem as CorruptedHangerViewModel;

                return _hanger == null
                    || (HangerMatchSearch(_hanger) && HangerMatchFilters(_hanger));
            };

            // The constructor must run on the UI thread, because the debounced filtration is
            // invoked on this dispatcher.
            Dispatcher = Dispatcher.CurrentDispatcher;

            #endregion INIT FIELDS

            ScanCommand = new Command(_ => ScanModeChanged?.Invoke(this, ScanMode));
            SelectCommand = new Command(_ => SelectClicked?.Invoke(this, SelectedHangers.Select(h => h.ElementId).ToList()));
            FixHangersCommand = new Command(_ => FixHangersClicked?.Invoke(this, Actions.Select(b => b.DataModel).ToList()));
            // Hangers is still empty at this point, so the filter lists start empty and must be
            // rebuilt after hangers are loaded.
            RefreshHangersFilterCollections();
        }

        #endregion CONSTRUCTORS

        #region METHODS

        #region COMMON GUI METHODS

        /// <summary>
        /// An empty selection removes that column's filter instead of storing it, so that column
        /// then shows every value.
        /// </summary>
        public void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            FilterLineItem filterKey = new FilterLineItem(propertyName, columnName);

            if (filterSelectedItems.Any())
            {
                if (Filters.ContainsKey(filterKey))
                    Filters[filterKey] = filterSelectedItems;
                else
                    Filters.Add(filterKey, filterSelectedItems);
            }
            else
            {
                if (Filters.ContainsKey(filterKey))
                    Filters.Remove(filterKey);
            }

            ApplyFilters();
        }

        public void ApplyFilters()
        {
            ApplyHangersFiltration();

            NotifyPropertyChanged(nameof(AppliedFilters));
            NotifyPropertyChanged(nameof(IsHangersViewEmpty));
            NotifyPropertyChanged(nameof(IsFilterApplied));
            NotifyPropertyChanged(nameof(IsDataGridEmptyAfterFiterApplied));
        }

        public void RefreshHangersFilterCollections()
        {
            // Each list holds one item per distinct value, and blank values become the "<Not Set>"
            // item through GetStringFilterItem.
            HangersFilterCollections["Name"] = new ListCollectionView(Hangers.Select(p => GetStringFilterItem(p.Name)).Distinct().ToList());
            HangersFilterCollections["ElementId"] = new ListCollectionView(Hangers.Select(p => GetStringFilterItem(p.ElementId.ToString())).Distinct().ToList());
            HangersFilterCollections["Type"] = new ListCollectionView(Hangers.Select(p => GetStringFilterItem(p.Type)).Distinct().ToList());
            HangersFilterCollections["Status"] = new ListCollectionView(Hangers.Select(p => GetStringFilterItem(p.Status)).Distinct().ToList());
            HangersFilterCollections["Issue"] = new ListCollectionView(Hangers.Select(p => GetStringFilterItem(p.Issue)).Distinct().ToList());

            NotifyPropertyChanged(nameof(HangersFilterCollections));
        }

        /// <summary>
        /// Returns the opposite of the direction passed in, so a caller can pass the current
        /// direction and store the result. Ascending gives Descending, Descending gives Ascending,
        /// and null gives Descending. DeferRefresh makes the view re-sort once, after all property
        /// names are applied.
        /// </summary>
        public ListSortDirection SortHangersView(ListSortDirection? sortDirection = ListSortDirection.Ascending, params string[] propertyNames)
        {
            ListSortDirection _sortDirection =
                !sortDirection.HasValue ? ListSortDirection.Descending :
                (sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending);

            using (HangersView.DeferRefresh())
            {
                HangersView.SortDescriptions.Clear();
                foreach (string _propertyName in propertyNames)
                {
                    // Name is sorted with a custom comparer, while other columns use a plain
                    // property sort description.
                    if (_propertyName == "Name")
                    {
                        (HangersView as ListCollectionView).CustomSort = new CorruptedHangerViewModelComparer(_sortDirection);
                    }
                    else
                    {
                        HangersView.SortDescriptions.Add(new SortDescription(_propertyName, _sortDirection));
                    }
                }
            }

            return _sortDirection;
        }

        /// <summary>
        /// Must be called after hanger selection changes, since selection-dependent properties and
        /// the action list are not updated otherwise.
        /// </summary>
        public virtual void SelectionChanged()
        {
            NotifyPropertyChanged(nameof(AnyHangerSelected));
            NotifyPropertyChanged(nameof(IsSelectVisible));

            UpdateActions();
        }

        internal void UpdateStatus() => NotifyPropertyChanged(nameof(Status));

        #endregion COMMON GUI METHODS

        #region SPECIFIC METHODS

        /// <summary>
        /// Builds one action per distinct issue across the selected hangers, skipping Unknown. A
        /// new action is inserted ahead of any existing action whose DependentIssues contain its
        /// issue. Example: with [X], where X depends on issue Y, adding Y gives [Y, X].
        /// </summary>
        private void UpdateActions()
        {
            List<CorruptedHangerActionViewModel> actions = new List<CorruptedHangerActionViewModel>();

            foreach (CorruptedHangerViewModel hanger in SelectedHangers)
            {
                foreach (HangerIssue issue in hanger.DataModel.Issues)
                {
                    if (issue == HangerIssue.Unknown) continue;

                    if (actions.FirstOrDefault(a => a.Issue == issue) == null)
                    {
                        CorruptedHangerActionViewModel dependentAction = actions.FirstOrDefault(a => a.DataModel.DependentIssues.Contains(issue));
                        CorruptedHangerActionViewModel newAction = new CorruptedHangerActionViewModel(new Model.CorruptedHangerAction(issue));
                        newAction.OnIsSelectedChanged += OnActionSelectionChanged;

                        #region Lets place dependent action higher

                        if (dependentAction == null)
                            actions.Add(newAction);
                        else
                            actions.Insert(actions.IndexOf(dependentAction), newAction);

                        #endregion Lets place dependent action higher
                    }
                }
            }

            // Handlers are detached from the old actions before they are dropped, so that they no
            // longer trigger selection cascades.
            foreach (CorruptedHangerActionViewModel action in _actions)
                action.OnIsSelectedChanged -= OnActionSelectionChanged;

            _actions.Clear();
            _actions.AddRange(actions);

            NotifyPropertyChanged(nameof(IsFixHangersEnabled));
        }

        /// <summary>
        /// Selecting an action also selects the actions it depends on, and deselecting one also
        /// deselects the actions that depend on it. This handler reaches only direct dependencies
        /// and sets them through SetIsSelectedSilent.
        /// </summary>
        private void OnActionSelectionChanged(object sender, EventArgs args)
        {
            if (sender is CorruptedHangerActionViewModel senderAction)
            {
                var otherActions = senderAction.IsSelected ?
                    Actions.Where(a => senderAction.DataModel.DependentIssues.Contains(a.Issue)) :
                    Actions.Where(a => a.DataModel.DependentIssues.Contains(senderAction.Issue));

                foreach (CorruptedHangerActionViewModel action in otherActions)
                    action.SetIsSelectedSilent(senderAction.IsSelected);

                NotifyPropertyChanged(nameof(IsFixHangersEnabled));
            }
        }

        /// <summary>
        /// Case-insensitive substring match on Name, where an empty search matches every hanger.
        /// </summary>
        private bool HangerMatchSearch(CorruptedHangerViewModel hanger)
        {
            if (String.IsNullOrEmpty(SearchText))
                return true;

            return hanger.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Finds properties by reflection using the filter's property name. Filters are combined
        /// with AND, and items within one filter with OR. A filter naming no public property is
        /// ignored.
        /// </summary>
        private bool HangerMatchFilters(CorruptedHangerViewModel hanger)
        {
            bool _resultFlag = true;

            PropertyInfo[] _propertyInfos = hanger.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (KeyValuePair<FilterLineItem, IEnumerable<FilterListItem>> _filter in Filters)
            {
                if (_filter.Value.Any())
                {
                    PropertyInfo _propertyInfo = _propertyInfos.FirstOrDefault(p => p.Name == _filter.Key.PropertyName);

                    if (_propertyInfo != null)
                    {
                        object _propertyValue = _propertyInfo.GetValue(hanger);

                        #region CHECK IF EMPTY CELL

                        // A blank cell passes a filter that contains a null or blank item, which
                        // is what GetStringFilterItem builds for blank values.
                        if (_propertyValue == null || (_propertyInfo.PropertyType == typeof(string) && String.IsNullOrWhiteSpace(_propertyValue as string)))
                        {
                            if (_filter.Value.Any(f => f.Value == null || (f.Value.GetType() == typeof(string) && String.IsNullOrWhiteSpace(f.Value as string))))
                                continue;
                        }

                        #endregion CHECK IF EMPTY CELL

                        if (_propertyValue != null)
                        {
                            #region HACK - CHECK IF CELL VALUE SHOULD BE INT

                            // An int cell is compared as text when all filter items are strings,
                            // so a value of 305 matches a filter item "305".
                            if (_propertyValue is int)
                            {
                                if (_filter.Value.All(p => p.Value is string))
                                {
                                    _resultFlag &= _filter.Value.Any(f => f.Value.ToString() == _propertyValue.ToString());
                                    continue;
                                }
                            }

                            #endregion HACK - CHECK IF CELL VALUE SHOULD BE INT
                        }

                        // A null cell with no blank item selected fails here, because null filter
                        // values are excluded.
                        _resultFlag &= _filter.Value.Any(f => f.Value != null && f.Value.Equals(_propertyValue));
                    }
                }
            }

            return _resultFlag;
        }

        /// <summary>
        /// Each call cancels the previous pending refresh, so when typing "ab" within 250 ms only
        /// the refresh started after "b" runs. The continuation runs off the UI thread and uses
        /// Dispatcher.Invoke to refresh the view.
        /// </summary>
        private void FilterHangers()
        {
            tokenSource?.Cancel();
            tokenSource?.Dispose();
            tokenSource = new CancellationTokenSource();
            CancellationToken token = tokenSource.Token;
            Task.Delay(HangerSearchBoxDelay).ContinueWith(_ =>
                Dispatcher.Invoke(() => ApplyHangersFiltration(token))
            );
        }

        /// <summary>
        /// The default token is never cancelled, so direct calls refresh immediately.
        /// </summary>
        private void ApplyHangersFiltration(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            _hangersView.Refresh();
            NotifyPropertyChanged(nameof(IsHangersViewEmpty));
            NotifyPropertyChanged(nameof(IsDataGridEmptyAfterFiterApplied));
        }

        /// <summary>
        /// Blank values become an item whose value is an empty string and whose label is "&lt;Not
        /// Set&gt;", and the label is passed separately from the value.
        /// </summary>
        private FilterListItem GetStringFilterItem(string propertyValue)
        {
            if (String.IsNullOrWhiteSpace(propertyValue))
                return new FilterListItem(string.Empty, EmptyFilterItemValue, true);

            return new FilterListItem(propertyValue, true);
        }

        #endregion SPECIFIC METHODS

        #endregion METHODS
    }
}
