/*
 * Drives a filter dropdown: a list of candidate values taken from a ListCollectionView, a search
 * box that narrows that view, and buttons to select all or clear. Each change of the list
 * selection is reported as a bubbling SelectionChanged routed event carrying the selected items,
 * and IsFilterApplied and AppliedFiltersCount are updated from the selection count just before the
 * event is raised. The search box can be limited to digits, or to number-like characters, through
 * two flags; the input and paste handlers are detached and reattached whenever a flag changes and
 * again on Loaded. Mouse wheel input over the list is passed to the parent so an outer scroll
 * container keeps scrolling.
 */
using Microsoft.Win32;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CydeVio.UserControls
{
    public partial class FilterButton : UserControl, IFilterButton, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling lets any ancestor, such as a grid header or window, handle filter changes from
        /// every FilterButton it contains.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged",
            RoutingStrategy.Bubble,
            typeof(EventHandler<FilterSelectionEventArgs2>),
            typeof(FilterButton));

        public static readonly DependencyProperty FilterItemSourceProperty = DependencyProperty.Register(
            "FilterItemSource",
            typeof(ListCollectionView),
            typeof(FilterButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty FilterPropertyProperty = DependencyProperty.Register(
            "FilterProperty",
            typeof(string),
            typeof(FilterButton),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register(
            "ColumnName",
            typeof(string),
            typeof(FilterButton),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Changing either flag runs OnValidationPropertyChanged, which rebuilds the search box's
        /// input handlers.
        /// </summary>
        public static readonly DependencyProperty IsDigitsOnlyProperty = DependencyProperty.Register(
            "IsDigitsOnly",
            typeof(bool),
            typeof(FilterButton),
            new PropertyMetadata(false, OnValidationPropertyChanged));

        public static readonly DependencyProperty IsNumericOnlyProperty = DependencyProperty.Register(
            "IsNumericOnly",
            typeof(bool),
            typeof(FilterButton),
            new PropertyMetadata(false, OnValidationPropertyChanged));

        private bool _isFilterApplied;
        private int _appliedFiltersCount;

        public bool IsFilterApplied
        {
            get => _isFilterApplied;
            set
            {
                _isFilterApplied = value;
                NotifyPropertyChanged();
            }
        }

        public int AppliedFiltersCount
        {
            get => _appliedFiltersCount;
            set
            {
                _appliedFiltersCount = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Computed rather than stored, so it only refreshes in bindings when a PropertyChanged for
        /// it is raised, which the search handlers do after each text change. Example: search text
        /// "ab" with 3 items in the view gives true; an empty search gives false however many items
        /// there are.
        /// </summary>
        public bool IsSelectAllEnabled => !string.IsNullOrEmpty(searchBox.Text) && FilterItemSource is not null && FilterItemSource.Count > 0;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsDigitsOnly
        {
            get => (bool)GetValue(IsDigitsOnlyProperty);
            set => SetValue(IsDigitsOnlyProperty, value);
        }

        public bool IsNumericOnly
        {
            get => (bool)GetValue(IsNumericOnlyProperty);
            set => SetValue(IsNumericOnlyProperty, value);
        }

        public event EventHandler<FilterSelectionEventArgs2> SelectionChanged
        {
            add => this.AddHandler(SelectionChangedEvent, value);
            remove => this.RemoveHandler(SelectionChangedEvent, value);
        }

        public ListCollectionView FilterItemSource
        {
            get => (ListCollectionView)GetValue(FilterItemSourceProperty);
            set => SetValue(FilterItemSourceProperty, value);
        }

        public string FilterProperty
        {
            get => (string)GetValue(FilterPropertyProperty);
            set => SetValue(FilterPropertyProperty, value);
        }

        public string ColumnName
        {
            get => (string)GetValue(ColumnNameProperty);
            set => SetValue(ColumnNameProperty, value);
        }

        public FilterButton()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the index empties the selection, then the event is raised with that empty list
        /// so listeners can drop the filter.
        /// </summary>
        public void ClearFilter()
        {
            listBox.SelectedIndex = -1;
            IsFilterApplied = false;
            AppliedFiltersCount = 0;
            RaiseSelectionChangedEvent(this.listBox.SelectedItems);
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, and the optional action runs before
        /// subscribers are told.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            action?.Invoke();
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The applied state is derived from the count before raising, so handlers reading
        /// IsFilterApplied see current values. Example: 3 selected items give IsFilterApplied true
        /// and AppliedFiltersCount 3; 0 gives false and 0.
        /// </summary>
        private void RaiseSelectionChangedEvent(IList selectedItems)
        {
            var args = new FilterSelectionEventArgs2(selectedItems)
            {
                RoutedEvent = SelectionChangedEvent
            };

            var selectedCount = selectedItems.Count;

            IsFilterApplied = selectedCount > 0;
            AppliedFiltersCount = selectedCount;
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Resets the state each time the control loads and re-applies validation, so flags set
        /// while searchBox was still null take effect here.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            IsFilterApplied = false;
            AppliedFiltersCount = 0;
            this.listBox.SelectedIndex = -1;
            ApplyValidation();
        }

        private void ButtonClearFilter_Click(object sender, RoutedEventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// Clears first so that adding every item does not duplicate ones already selected. The
        /// event is then raised with the full selection.
        /// </summary>
        private void ButtonSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox.Items.Count > 0)
            {
                this.listBox.SelectedIndex = -1;
                foreach (var item in this.listBox.Items)
                {
                    this.listBox.SelectedItems.Add(item);
                }
                RaiseSelectionChangedEvent(this.listBox.SelectedItems);
            }
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Check Source is not searchBox, this is to handle mouse click in search box to place cursor in search box
            if (e.Source is Border || e.Source is Grid)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The property change for IsSelectAllEnabled is raised here, so the select-all state is
        /// refreshed once the text is empty.
        /// </summary>
        private void ButtonClearSearch_Click(object sender, RoutedEventArgs e)
        {
            this.searchBox.Text = string.Empty;
            NotifyPropertyChanged(nameof(IsSelectAllEnabled));
        }

        private void FilterItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listbox)
            {
                RaiseSelectionChangedEvent(listbox.SelectedItems);
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                return;
            }

            // The filter is replaced on every text change. Each item is matched by its ToString
            // form, and the lambda reads the box's text each time the view re-evaluates.
            FilterItemSource.Filter = (x) => Search(x.ToString(), textBox.Text);
            NotifyPropertyChanged(nameof(IsSelectAllEnabled));
        }

        /// <summary>
        /// Case-insensitive substring match, and an empty search keeps every item. Example: "Wall
        /// Type" with search "al" returns true.
        /// </summary>
        private bool Search(string item, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return true;
            }

            return item.Contains(
                searchText,
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Forwards a MouseWheelEvent from this FilterList's ItemsControl
        /// to the parent FilterList to scroll the Window properly.
        /// </summary>
        /// <param name="sender">MouseWheelEvent ListView sender.</param>
        /// <param name="e">MouseWheelEvent params.</param>
        private void onListViewPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The original event is marked handled so the list does not scroll itself. A copy is
            // raised on the parent, so already handled events are never forwarded twice.
            if (!e.Handled)
            {
                e.Handled = true;
                var mwe = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender,
                };
                ((sender as Control).Parent as UIElement)?.RaiseEvent(mwe);
            }
        }

        //
        // Validation
        //
        private static void OnValidationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FilterButton control)
            {
                control.ApplyValidation();
            }
        }

        /// <summary>
        /// Applies Digits / Numeric validation to the search box if its enabled using toggles
        /// </summary>
        private void ApplyValidation()
        {
            // The search box is assigned by InitializeComponent, so flag changes arriving before
            // that are skipped until Loaded calls this again.
            if (searchBox is null)
            {
                return;
            }

            // Remove already assigned handlers.
            searchBox.PreviewTextInput -= SearchBox_PreviewTextInput;
            DataObject.RemovePastingHandler(searchBox, SearchBox_Pasting);

            if (IsDigitsOnly || IsNumericOnly)
            {
                // Restrict key presses using preview text input.
                searchBox.PreviewTextInput += SearchBox_PreviewTextInput;

                // Restrict copy-paste using pasting data object.
                DataObject.AddPastingHandler(searchBox, SearchBox_Pasting);
            }
        }

        /// <summary>
        /// Marking the event handled drops the typed text before it reaches the box.
        /// </summary>
        private void SearchBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !ValidateInput(e.Text);
        }

        /// <summary>
        /// Pastes with no text form are cancelled outright, and text that fails the same check as
        /// typing is cancelled as well.
        /// </summary>
        private void SearchBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)))
            {
                e.CancelCommand();
                return;
            }

            if (e.DataObject.GetData(typeof(string)) is string pastedText && !ValidateInput(pastedText))
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// The digits flag wins when both are set. Example: "1.5e-3" passes the numeric check but
        /// fails the digits check. Empty text passes, because All is true for no characters.
        /// </summary>
        private bool ValidateInput(string text)
        {
            if (IsDigitsOnly)
            {
                return text.All(char.IsDigit);
            }

            if (IsNumericOnly)
            {
                return text.All(c => char.IsDigit(c)
                                     || c == '.'
                                     || c == '-'
                                     || c == 'e'
                                     || c == 'E');
            }

            return true;
        }
    }

    /// <summary>
    /// Holds the list reference that was passed in, not a copy, so reading it later shows that
    /// list's contents at that time.
    /// </summary>
    public class FilterSelectionEventArgs2 : RoutedEventArgs
    {
        public IList SelectedItems { get; }

        public FilterSelectionEventArgs2(IList selectedItems) : base()
        {
            this.SelectedItems = selectedItems;
        }
    }
}
