namespace ObroLix.Hangers.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using System.Windows.Threading;

    using BradeLia.Net.Extensions.Primitives;
    using BradeLia.ViewModels;

    using CydeVio;

    /// <summary>
    /// The hanger clashes data model.
    /// </summary>
    public abstract class HangerClashesDataModel : IViewModel
    {
        /// <summary>
        /// The empty filter item value.
        /// </summary>
        protected const string EmptyFilterItemValue = "<Not Set>";

        /// <summary>
        /// The point search box delay.
        /// </summary>
        protected const int PointSearchBoxDelay = 250;

        /// <summary>
        /// The hanger clashes.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<HangerClash> _hangerClashes;

        /// <summary>
        /// The _hanger clashes view.
        /// </summary>
        private readonly ICollectionView _hangerClashesView;

        /// <summary>
        /// The _token source.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerClashesDataModel"/> class.
        /// </summary>
        public HangerClashesDataModel()
        {
            _hangerClashes = new System.Collections.ObjectModel.ObservableCollection<HangerClash>();
            _hangerClashesView = CollectionViewSource.GetDefaultView( _hangerClashes );

            // A row is shown only if it matches the search text and every applied filter. Items
            // that are not a HangerClash are never hidden.
            _hangerClashesView.Filter = viewItem =>
            {
                var hangerClash = viewItem as HangerClash;

                // clashMatchSearch runs first, so the filter loop is skipped for rows the search
                // text already excludes.
                return hangerClash == null || ( clashMatchSearch( hangerClash ) && clashMatchFilters( hangerClash ) );
            };

            IsDataLoading = false;
            // Every later refresh is dispatched to this dispatcher. The model must therefore be
            // created on the UI thread that owns the grid bound to HangerClashesView.
            Dispatcher = Dispatcher.CurrentDispatcher;

            PreviousSelectedIds = new List<int>();

            ClashesFilterCollections = new Dictionary<string, ListCollectionView>();
            Filters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();

            // Called with an empty collection, this creates empty lists under all three keys, so
            // bindings find every key from the start.
            UpdateFilterCollections();
        }

        /// <summary>
        /// Gets the hanger clashes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<HangerClash> HangerClashes => _hangerClashes;

        /// <summary>
        /// Gets the hanger clashes view.
        /// </summary>
        public ICollectionView HangerClashesView => _hangerClashesView;

        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// Gets the clashes filter collections.
        /// </summary>
        public IDictionary<string, ListCollectionView> ClashesFilterCollections { get; }

        /// <summary>
        /// Gets a value indicating whether is clashes view empty.
        /// </summary>
        public bool IsClashesViewEmpty => HangerClashesView.IsEmpty;

        /// <summary>
        /// Gets the filters.
        /// </summary>
        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> Filters { get; }

        /// <summary>
        /// Gets the applied filters.
        /// </summary>
        public IEnumerable<FilterLineItem> AppliedFilters => Filters.Keys.ToList();

        /// <summary>
        /// Gets a value indicating whether is filter applied.
        /// </summary>
        public bool IsFilterApplied => Filters.Any( f => f.Value.Any() );

        /// <summary>
        /// Gets a value indicating whether is data grid empty after filer applying.
        /// </summary>
        public bool IsDataGridEmptyAfterFiterApplied =>
            IsClashesViewEmpty && IsFilterApplied;

        /// <summary>
        /// Gets or sets a value indicating whether is data loading.
        /// </summary>
        public bool IsDataLoading
        {
            get => this.Get<bool>( nameof(IsDataLoading), null, false );
            set => SetNotify( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether is transparency toggled.
        /// </summary>
        public virtual bool IsTransparencyToggled
        {
            get => this.Get<bool>( nameof(IsTransparencyToggled), null, false );
            set => SetNotify( value );
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get => this.Get<string>();
            set
            {
                // The value is stored and announced at once, while the grid refresh is delayed by
                // filterClashes.
                SetNotify( value );
                filterClashes();
            }
        }

        /// <summary>
        /// Gets the selected clashes.
        /// </summary>
        public IEnumerable<HangerClash> SelectedClashes => HangerClashes.Where( c => c.IsSelected );

        /// <summary>
        /// Gets the selected hanger ids.
        /// </summary>
        public IEnumerable<int> SelectedHangerIds => SelectedClashes.Select( x => x.HangerId );

        /// <summary>
        /// Gets the selected clashing ids.
        /// </summary>
        public IEnumerable<int> SelectedClashingIds => SelectedClashes.SelectMany( x => x.ClashingElementIds );

        /// <summary>
        /// Gets the selected element ids.
        /// </summary>
        public IEnumerable<int> SelectedElementIds => SelectedHangerIds.Union( SelectedClashingIds );

        /// <summary>
        /// Gets a value indicating whether any clash selected.
        /// </summary>
        public bool AnyClashSelected => SelectedClashes.Any();

        /// <summary>
        /// Gets the previous selected ids.
        /// </summary>
        public IEnumerable<int> PreviousSelectedIds { get; protected set; }

        /// <summary>
        /// The update filter collections.
        /// </summary>
        public void UpdateFilterCollections()
        {
            // The three filter lists are rebuilt from the current clashes each time. Any values
            // picked from the old lists stay in Filters and are not pruned here.
            ClashesFilterCollections[nameof(HangerClash.ClashingElementCount)] = new ListCollectionView(
                HangerClashes.Select( p => getStringFilterItem( p.ClashingElementCount.ToString() ) ).Distinct().ToList() );

            // One item is created per clashing group, so a clash with several groups appears under
            // each of them.
            ClashesFilterCollections[nameof(HangerClash.ClashingElementDetailsSummary)] = new ListCollectionView(
                HangerClashes.SelectMany( p => getClashingElementDetailsFilterItems( p ) ).Distinct().ToList() );

            ClashesFilterCollections[nameof(HangerClash.Reviewed)] = new ListCollectionView(
                HangerClashes.Select( p => new FilterListItem( p.Reviewed, p.Reviewed ? "Reviewed" : "Not Reviewed" ) ).Distinct().ToList() );

            // The dictionary instance stays the same while its entries are replaced, so a change
            // is raised for the whole property to make bindings re-read the lists.
            NotifyPropertyChanged( nameof(ClashesFilterCollections) );
        }

        /// <summary>
        /// The selection changed.
        /// </summary>
        public void SelectionChanged()
        {
            // The selection properties are computed from IsSelected on each read, so the owner
            // must call this after toggling selection for bindings to update.
            NotifyPropertyChanged( nameof(SelectedClashes) );
            NotifyPropertyChanged( nameof(SelectedHangerIds) );
            NotifyPropertyChanged( nameof(SelectedClashingIds) );
            // Union drops duplicates, so an id that is both a hanger and a clashing element, or is
            // shared by two clashes, appears once.
            NotifyPropertyChanged( nameof(SelectedElementIds) );
            NotifyPropertyChanged( nameof(AnyClashSelected) );
        }

        /// <summary>
        /// The apply filter.
        /// </summary>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <param name="columnName">
        /// The column name.
        /// </param>
        /// <param name="filterSelectedItems">
        /// The filter selected items.
        /// </param>
        public void ApplyFilter( string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems )
        {
            var filterKey = new FilterLineItem( propertyName, columnName );

            // An empty selection removes the column's filter rather than storing an empty list.
            // This keeps AppliedFilters limited to columns that actually filter.
            if( filterSelectedItems.Any() )
            {
                if( Filters.ContainsKey( filterKey ) )
                {
                    Filters[filterKey] = filterSelectedItems;
                }
                else
                {
                    Filters.Add( filterKey, filterSelectedItems );
                }
            }
            else if( Filters.ContainsKey( filterKey ) )
            {
                Filters.Remove( filterKey );
            }

            // Always refreshes, even when nothing changed, so the empty-state flags stay current.
            ApplyFilters();
        }

        /// <summary>
        /// The apply filters.
        /// </summary>
        public void ApplyFilters()
        {
            applyClashesFiltration();

            // These flags are computed, not stored, so each one must be announced after the view
            // changes.
            NotifyPropertyChanged( nameof(AppliedFilters) );
            NotifyPropertyChanged( nameof(IsClashesViewEmpty) );
            NotifyPropertyChanged( nameof(IsFilterApplied) );
            NotifyPropertyChanged( nameof(IsDataGridEmptyAfterFiterApplied) );
        }

        /// <summary>
        /// The update filters.
        /// </summary>
        public void UpdateFilters()
        {
            // An open row edit is committed first, because a WPF collection view cannot be
            // refreshed while an edit is in progress.
            сommitViewChanges();
            UpdateFilterCollections();
        }

        /// <summary>
        /// The run clash detection.
        /// </summary>
        public abstract void RunClashDetection();

        /// <summary>
        /// The export clashes to csv.
        /// </summary>
        public abstract void ExportClashesToCsv();

        /// <summary>
        /// The select clashes in model.
        /// </summary>
        public abstract void SelectClashesInModel();

        /// <summary>
        /// The show clashes in model.
        /// </summary>
        public abstract void ShowClashesInModel();

        /// <summary>
        /// The color.
        /// </summary>
        /// <param name="previousSelectedIds">
        /// The previous selected ids.
        /// </param>
        /// <param name="selectedHangerIds">
        /// The selected hanger ids.
        /// </param>
        /// <param name="selectedClashingIds">
        /// The selected clashing ids.
        /// </param>
        public abstract void Color( IEnumerable<int> previousSelectedIds, IEnumerable<int> selectedHangerIds, IEnumerable<int> selectedClashingIds );

        /// <summary>
        /// The set selection.
        /// </summary>
        /// <param name="selectedHangerIds">
        /// The selected hanger ids.
        /// </param>
        public abstract void SetSelection( IEnumerable<int> selectedHangerIds );

        /// <summary>
        /// The set section box.
        /// </summary>
        /// <param name="selectedHangerIds">
        /// The selected hanger ids.
        /// </param>
        public abstract void SetSectionBox( IEnumerable<int> selectedHangerIds );

        /// <summary>
        /// The reset camera view.
        /// </summary>
        public abstract void ResetCameraView();

        /// <summary>
        /// The reset section box.
        /// </summary>
        public abstract void ResetSectionBox();

        /// <summary>
        /// The filter clashes.
        /// </summary>
        private void filterClashes()
        {
            // Cancels the pending refresh from the previous keystroke before a new one is
            // scheduled. This turns rapid typing into a single view refresh.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();

            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            // The delay runs on a worker thread, so the refresh is marshalled back to the
            // dispatcher captured in the constructor. The token was taken before the delay, so any
            // keystroke typed within 250 ms cancels this refresh and only the last one runs.
            Task.Delay( PointSearchBoxDelay ).ContinueWith( _ =>
            {
                Dispatcher.Invoke( () => applyClashesFiltration( token ) );
            } );
        }

        /// <summary>
        /// The apply clashes filtration.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        private void applyClashesFiltration( CancellationToken cancellationToken = default )
        {
            // The default token never signals cancellation, so direct calls from ApplyFilters
            // always refresh. Only debounced search calls can be skipped here.
            if( cancellationToken.IsCancellationRequested )
                return;

            _hangerClashesView.Refresh();

            NotifyPropertyChanged( nameof(IsClashesViewEmpty) );
            NotifyPropertyChanged( nameof(IsDataGridEmptyAfterFiterApplied) );
        }

        /// <summary>
        /// The clash match search.
        /// </summary>
        /// <param name="hangerClash">
        /// The hanger clash.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool clashMatchSearch( HangerClash hangerClash )
        {
            // A null or empty search text keeps every clash. Otherwise a case-insensitive
            // substring match in the hanger name, the mark or any clashing group name is enough.
            if( string.IsNullOrEmpty( SearchText ) )
                return true;

            return hangerClash.HangerName.Contains( SearchText, StringComparison.InvariantCultureIgnoreCase ) ||
                   hangerClash.Mark.Contains( SearchText, StringComparison.InvariantCultureIgnoreCase ) ||
                   hangerClash.ClashingElementDetails.Any( d => d.GroupName.Contains( SearchText, StringComparison.InvariantCultureIgnoreCase ) );
        }

        /// <summary>
        /// The clash match filters.
        /// </summary>
        /// <param name="hangerClash">
        /// The hanger clash.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool clashMatchFilters( HangerClash hangerClash )
        {
            var match = true;

            // Filters combine with AND across columns and OR within one column. For example, Count
            // {1, 2} with Reviewed {true} keeps reviewed clashes with one or two clashing
            // elements. A column with no values selected does not restrict anything.
            foreach( var filter in Filters )
            {
                var key = filter.Key;
                var value = filter.Value;

                if( value.Any() )
                {
                    if( key.PropertyName == nameof(HangerClash.ClashingElementCount) )
                    {
                        // The count is compared as text, because the filter items are built from
                        // ClashingElementCount.ToString() in UpdateFilterCollections.
                        match = match && value.Any( f => f.Value != null && f.Value.Equals( hangerClash.ClashingElementCount.ToString() ) );
                    }
                    else if( key.PropertyName == nameof(HangerClash.ClashingElementDetailsSummary) )
                    {
                        // A clash with a blank summary matches only the "<Not Set>" item. That
                        // item's value is an empty string, as built in
                        // getClashingElementDetailsFilterItems.
                        if( string.IsNullOrWhiteSpace( hangerClash.ClashingElementDetailsSummary ) )
                        {
                            match = match && value.Any( f => string.IsNullOrWhiteSpace( f.Value as string ) );
                        }
                        else
                        {
                            var isClashingElementDetailsMatch = false;

                            foreach( var filterValue in value )
                            {
                                // A clash matches when any of its clashing element groups equals
                                // any selected group name, ignoring case. The loop stops at the
                                // first match.
                                isClashingElementDetailsMatch = hangerClash.ClashingElementDetails.Any( e => string.Equals( e.GroupName, filterValue.Value as string, StringComparison.OrdinalIgnoreCase ) );

                                if( isClashingElementDetailsMatch )
                                    break;
                            }

                            // With no selected group found, the flag stays false and the clash is
                            // excluded.
                            match &= isClashingElementDetailsMatch;
                        }
                    }
                    else if( key.PropertyName == nameof(HangerClash.Reviewed) )
                    {
                        // Reviewed filter items hold a boxed bool, so this cast relies on the
                        // items built in UpdateFilterCollections.
                        match = match && value.Any( f => (bool)f.Value == hangerClash.Reviewed );
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// The сommit view changes.
        /// </summary>
        private void сommitViewChanges()
        {
            (_hangerClashesView as IEditableCollectionView)?.CommitEdit();
            _hangerClashesView.Refresh();
        }

        /// <summary>
        /// The get filter item.
        /// </summary>
        /// <param name="propertyValue">
        /// The property value.
        /// </param>
        /// <returns>
        /// The <see cref="FilterListItem"/>.
        /// </returns>
        private FilterListItem getStringFilterItem( string propertyValue )
        {
            if( string.IsNullOrWhiteSpace( propertyValue ) )
            {
                // A blank value is displayed as "<Not Set>" but stored as an empty string.
                // clashMatchFilters relies on that empty string for blank summaries.
                return new FilterListItem( string.Empty, EmptyFilterItemValue );
            }

            return new FilterListItem( propertyValue );
        }

        /// <summary>
        /// The get clashing element details filter items.
        /// </summary>
        /// <param name="hangerClash">
        /// The hanger clash.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        private IEnumerable<FilterListItem> getClashingElementDetailsFilterItems( HangerClash hangerClash )
        {
            // A blank summary yields one "<Not Set>" item instead of the group names, matching the
            // check in clashMatchFilters.
            if( string.IsNullOrWhiteSpace( hangerClash.ClashingElementDetailsSummary ) )
            {
                return new List<FilterListItem>
                {
                    new FilterListItem( string.Empty, EmptyFilterItemValue )
                };
            }

            return hangerClash.ClashingElementDetails.Select( e => new FilterListItem( e.GroupName ) );
        }
    }
}
