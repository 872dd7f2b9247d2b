using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DirectShapeManagement.Comparers;
using DirectShapeManagement.Events;
using DirectShapeManagement.Models;
using DirectShapeManagement.Utils;
using DirectShapeModel.Hangers;
using ObroLix.Spools.Views;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// HangerManager_ViewModel
    /// </summary>
    /// <typeparam name="T">T inherits Hanger_ViewModel</typeparam>
    public abstract class HangerManager_ViewModel<T> : HangerManager_ViewModel where T : Hanger_ViewModel
    {
        //hanger lists
        protected List<T> _hangers;
        protected List<T> _hangersCollection;


        //hanger view elements
        protected ICollectionView _hangerView;

        /// <summary>
        /// Update Hanger Drawing Graphics Based on Visibility
        /// </summary>
        /// <param name="hangers">viewModels</param>
        public abstract void UpdateVisibilityGraphics(IEnumerable<T> hangers = null);

        /// <summary>
        /// Triggers Revit selection
        /// </summary>
        /// <param name="hangers">viewModels</param>
        public abstract void ReselectHangers(IEnumerable<T> hangers = null);

        #region EventHandlers

        public override event EventHandler<GroupingEventArgs> OnGroupingToggled;
        public override event EventHandler<EventArgs> OnSelectAllTriggered;

        #endregion



        #region Public Properties
        /// <summary>
        /// The list of ViewModels that are selected (checkbox selected property)
        /// </summary>
        public virtual List<T> SelectedHangers
        {
            get
            {
                // Equality here groups identical hangers, so the second pass returns every
                // duplicate of a selected hanger, including copies whose own flag may be unset.
                var selectedHangers = _hangers?.Where(x => x.Selected).ToList();
                if (selectedHangers.IsNullOrEmpty())
                    return new List<T>();

                // Order follows _hangers, not selection order. With three equal hangers where one
                // is selected, all three are returned and the count reads 3.
                return _hangers?.Where(x => selectedHangers.Any(y => y.Equals(x))).ToList() ?? new List<T>();
            }
        }
        /// <summary>
        /// Synchronized selection override
        /// </summary>
        public override void SynchronizeSelection(Hanger_ViewModel viewModel, bool selection)
        {
            // Every copy equal to the toggled hanger gets the same flag, so the single row shown
            // by the distinct filter speaks for all its duplicates.
            var hangers = _hangers.Where(h => h.Equals(viewModel));
            foreach (var h in hangers)
            {
                // Writing only on change avoids raising a change notice on copies that already
                // agree, which could feed back into this method.
                if (h.Selected != selection)
                {
                    h.Selected = selection;
                }
            }
        }

        /// <summary>
        /// The number of hangers selected from the view
        /// </summary>
        public virtual string SelectedHangersCount => $"{SelectedHangers?.Count() ?? 0} hangers selected";

        /// <summary>
        /// The view of all the filtered hangers
        /// </summary>
        public ListCollectionView HangerView => _hangerView as ListCollectionView;

        /// <summary>
        /// Grouping status 
        /// </summary>
        public override bool IsGroupingToggled
        {
            // The flag lives in the shared filter settings, so it outlasts this view model and
            // other managers using the same settings read the same value.
            get => ColumnFilterSettings.IsGroupingToggled;
            set
            {
                //using source object avoids a complete reset of the list UI
                ColumnFilterSettings.IsGroupingToggled = value;
                // Grouping must change before the refresh below, or the view redraws with the old
                // group descriptions.
                ToggleGrouping();
                NotifyPropertyChanged(nameof(IsGroupingToggled), () =>
                {
                    HangerView?.Refresh();
                });
                // Raised after the refresh so listeners see the view already regrouped.
                OnGroupingToggled?.Invoke(this, new GroupingEventArgs(value));
            }
        }


        /// <summary>
        /// The groups in the Hanger View
        /// </summary>
        public override IEnumerable<CollectionViewGroup> HangerViewGroups => HangerView.Groups?.OfType<CollectionViewGroup>();

        /// <summary>
        /// Indicates if any of the hangers are selected
        /// </summary>
        public override bool? AtLeastOneHangerSelected
        {
            get
            {
                if (_hangers == null || !_hangers.Any())
                    return false;

                // Returns only true or false, never null, even though the type allows a third
                // state.
                return _hangers.Any(h => h.Selected) ? true : false;
            }
        }
        /// <summary>
        /// Indicats if any hanger is selected and is pdf exportable (has a sheet available)
        /// </summary>
        public override bool AtLeastOnePdfExportableHangerSelected
        {
            get
            {
                if (_hangers == null || !_hangers.Any())
                    return false;

                return _hangers.Any(h => h.Selected && h.IsSheetAvaliable);
            }
        }


        /// <summary>
        /// Select all state
        /// </summary>
        public override bool? AnyHangerSelected
        {
            get
            {
                // Reads the filtered view, which holds one row per distinct hanger, so duplicates
                // do not sway the all, some or none answer.
                var hangers = HangerView?.OfType<T>().ToList();

                // An empty or missing view counts as none selected, so the select-all box shows
                // unchecked.
                if (hangers == null || !hangers.Any())
                    return false;

                //All 
                if (hangers.All(h => h.Selected))
                    return true;
                //Some
                else if (hangers.Any(h => h.Selected))
                    return null;

                //none selected
                return false;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Base Constructor Hanger Manager
        /// </summary>
        /// <param name="columnFilterSettings">columnFilterSettings</param>
        public HangerManager_ViewModel(HangerManagerColumnFilterSettings columnFilterSettings) : base(columnFilterSettings)
        {
            //initliaize package data view
            CurrentPackages = new System.Collections.ObjectModel.ObservableCollection<CheckBoxPackageViewModel>();
            // The default view is shared by every binding to the same collection, so sorting or
            // filtering it affects all of them.
            CurrentPackagesView = System.Windows.Data.CollectionViewSource.GetDefaultView(CurrentPackages);

        }

        #endregion

        #region Public Methods

        public override void UpdateVisibilityGraphics(IEnumerable<object> hangers = null)
        {
            UpdateVisibilityGraphics(hangers?.OfType<T>()); 
        }

        public override void ReselectHangers(IEnumerable<object> hangers)
        {
            // Unlike the overload above, a null list here throws rather than passing null on.
            ReselectHangers(hangers.OfType<T>());
        }


        /// <summary>
        /// Global Manager Selection update
        /// </summary>
        /// <param name="viewModel"></param>
        public override void UpdateGlobalSelection(object viewModel)
        {
            if (!(viewModel is T typedViewModel))
                return;



            // A quantity of 1 means the hanger has no duplicates, so flipping its own flag is
            // enough.
            if (typedViewModel.ReportHeader.Quantity == 1)
            {
                typedViewModel.Selected = !typedViewModel.Selected;
            }
            else
            {
                // The target is fixed once from the clicked row, so every duplicate ends in the
                // same state even if their flags differed.
                bool desiredSelection = !typedViewModel.Selected;
                var duplicates = _hangers.Where(h => h.Equals(typedViewModel));
                foreach (var item in duplicates)
                {
                    item.Selected = desiredSelection;
                }
            }

            NotifyBindings();
        }

        /// <summary>
        /// Toggles on/off select all
        /// </summary>
        public override bool? ToggleSelectAll()
        {
            // Returns null, the default of bool?, which callers see as the mixed state, and leaves
            // selection unchanged.
            if (HangerView == null || HangerView.Count == 0)
            {
                //we return the current state and do nothing        
                return default;
            }

            bool? selectAllState = AnyHangerSelected;

            //switch from on to off
            if (selectAllState == true || selectAllState == null)
            {
                // Loops over _hangers rather than the view, so duplicates and rows hidden by the
                // filter change too.
                foreach (var item in _hangers)
                {
                    item.Selected = false;
                }

                NotifyBindings();
                return false;
            }
            //switch from off to on
            else
            {
                foreach (var item in _hangers)
                {
                    item.Selected = true;

                }

                NotifyBindings();
                // Raised only when selecting all, not when clearing.
                OnSelectAllTriggered?.Invoke(this, EventArgs.Empty);
                return true;
            }

        }

        /// <summary>
        /// Retrieves selected hangers
        /// </summary>
        /// <returns>selected hangers</returns>
        public override IEnumerable<Hanger_ViewModel> GetSelectedHangers()
        {
            return SelectedHangers;
        }

        /// <summary>
        /// Calculates Quantity property on T child class based on what was passed in 
        /// </summary>
        /// <param name="list">list to filter </param>
        public void CalculateQuantity(List<T> hangers = null)
        {
            IEnumerable<T> hangersCollection;

            if (hangers != null)
            {
                // The set uses the hangers' equality, so any hanger equal to one passed in is
                // counted, not only the same instances.
                var hangerSet = new HashSet<T>(hangers);
                // Keeps the order and the duplicates of _hangers, which the counting below needs.
                hangersCollection = _hangers.Where(x => hangerSet.Contains(x));
            }
            else
            {
                hangersCollection = _hangers;
            }

            // Create a dictionary to store the counts for each item
            var itemCountDictionary = new Dictionary<T, List<T>>();

            // Calculate the counts for each item
            foreach (var item in hangersCollection)
            {
                // Equal hangers share one dictionary key, so each list gathers one group of
                // identical hangers. Five equal pipe hangers give one list of 5.
                if (!itemCountDictionary.TryGetValue(item, out var existingValue))
                {
                    existingValue = new List<T>();
                    itemCountDictionary[item] = existingValue;
                }
                existingValue.Add(item);
            }

            // Update the count property for each item based on the dictionary
            foreach (var itemsSimilar in itemCountDictionary.Values)
            {
                int count = itemsSimilar.Count;

                foreach (var similarItem in itemsSimilar)
                {
                    // Every member of a group gets the same count, so whichever copy the distinct
                    // filter shows carries the full quantity.
                    if (similarItem is Hanger_ViewModel hvModel
                        && hvModel?.ReportHeader?.Quantity != null)
                        similarItem.ReportHeader.Quantity = count;
                }
            }
        }

        public override void NotifyHangerViewCollection()
        {
            // Ends any pending edit or add first, since Refresh throws while the view is editing.
            HangerView.ToggleCollectionEditing();
            NotifyPropertyChanged(nameof(HangerView), () =>
            {
                HangerView.Refresh();
            });
            NotifyBindings();
            NotifyFilters();
        }

        /// <summary>
        /// Updates filter elements on the view
        /// </summary>
        public override void NotifyFilters()
        {
            CommitViewChanges();

            // Looks up every ListCollectionView property by reflection, including those on derived
            // classes, so extra filter views also get notified.
            var properties = GetType().GetProperties().Where(p => p.PropertyType == typeof(ListCollectionView));
            foreach (var property in properties)
            {
                //this only notifies the UI
                NotifyPropertyChanged(property.Name);
            }
        }

        /// <summary>
        /// Notify bindings
        /// </summary>
        public override void NotifyBindings()
        {
            NotifyPropertyChanged(nameof(AnyHangerSelected));
            NotifyPropertyChanged(nameof(AtLeastOneHangerSelected));
            NotifyPropertyChanged(nameof(AtLeastOnePdfExportableHangerSelected));
            NotifyPropertyChanged(nameof(SelectedHangersCount));
        }

        /// <summary>
        /// Refreshes manager with new model
        /// </summary>
        public override void RefreshManager()
        {
            base.RefreshManager();
            NotifyBindings();
        }

        public override void Dispose()
        {
            // The base class is disposed first, then the list is cleared and the view told, so
            // bound lists empty rather than keep stale rows.
            base.Dispose();

            //clear hanger list
            _hangers?.Clear();

            //update hanger view
            UpdateHangerView();
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Updates the Hanger View upon model load or disposal
        /// </summary>

        protected void UpdateHangerView()
        {

            //if no hangers 
            if (_hangers == null)
                return;

            // The view is made once and kept. Later calls only refresh it, so the sort and filter
            // are not added twice.
            if (_hangerView == null)
            {
                _hangerView = CollectionViewSource.GetDefaultView(_hangers);
                // CustomSort replaces any SortDescriptions and needs a ListCollectionView, which
                // is why the cast view is used.
                HangerView.CustomSort = new LiteralNumericalComparer(ListSortDirection.Ascending);
                //only show items not duplicated
                HangerView.Filter = DistinctFilter;
                //apply the saved grouping to the new view
                ToggleGrouping();
            }

            NotifyHangerViewCollection();
        }


        /// <summary>
        /// Collection view filter for distinct operations
        /// </summary>
        protected bool DistinctFilter(object item)
        {
            if (item == null)
                return false;

            // Shows an item only if it is the first entry in _hangers equal to it, so a group of
            // equal hangers shows as one row. Each call scans the list, so filtering costs grow
            // with the square of its size.
            return _hangers.FirstOrDefault(h => h != null && h.Equals(item)) == item;
        }

        /// <summary>
        /// Commits changes from grouping
        /// </summary>
        protected void CommitViewChanges()

        {
            (_hangerView as IEditableCollectionView)?.CommitEdit();
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Toggle the "PackageName" Grouping on Hanger View
        /// </summary>
        protected void ToggleGrouping()
        {
            // Ends any pending edit, since group descriptions cannot change while the view is
            // editing.
            HangerView.ToggleCollectionEditing();

            //apply groupings
            if (IsGroupingToggled)
            {
                // Reads the value already stored by the setter, so the call must follow that
                // assignment.
                HangerView?.GroupDescriptions.Add(new PropertyGroupDescription("PackageName"));
            }
            //clear groupings
            else
            {
                HangerView?.GroupDescriptions.Clear();
            }
        }

        #endregion
    }
}
