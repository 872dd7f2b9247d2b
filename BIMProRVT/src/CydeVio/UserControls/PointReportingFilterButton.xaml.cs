/*
 * Filter drop-down control that narrows a bound ListCollectionView by the text typed in its search
 * box. It reports the list box's selection through a bubbling SelectionChanged routed event.
 * Typing replaces the view's Filter predicate, which matches each item's ToString text ignoring
 * case, and an empty search lets every item pass. List box selection changes and the clear button
 * both raise the event with the list box's current SelectedItems. IsOpen is a notifying property
 * for bindings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BradeLia.Net.Extensions.Primitives;

namespace CydeVio.UserControls
{
    public partial class PointReportingFilterButton : UserControl, INotifyPropertyChanged
    {
        private bool _isOpen = false;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The optional action runs first, so listeners see the updated state when PropertyChanged
        /// fires.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            if (action != null) action.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                NotifyPropertyChanged(nameof(IsOpen));
            }
        }

        public PointReportingFilterButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control starts with nothing selected each time it loads.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            listBox.SelectedIndex = -1;
        }

        /// <summary>
        /// The event is raised here explicitly so handlers receive the now-empty selection.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectedIndex = -1;
            raiseSelectionChangedEvent(listBox.SelectedItems);
        }

        private void btnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            searchBox.Text = string.Empty;
        }

        private void Lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb == null) return;
            raiseSelectionChangedEvent(lb.SelectedItems);
        }

        /// <summary>
        /// This is backed by a routed event rather than a delegate field, so it bubbles up the
        /// element tree and handlers can be attached on an ancestor.
        /// </summary>
        public event EventHandler<FilterSelectionEventArgs> SelectionChanged
        {
            add => this.AddHandler(SelectionChangedEvent, value);
            remove => this.RemoveHandler(SelectionChangedEvent, value);
        }

        private void raiseSelectionChangedEvent(IList selectedItems)
        {
            var args = new FilterSelectionEventArgs(selectedItems);
            args.RoutedEvent = PointReportingFilterButton.SelectionChangedEvent;
            this.RaiseEvent(args);
        }

        public ListCollectionView FilterItemSource
        {
            get { return (ListCollectionView)GetValue(FilterItemSourceProperty); }
            set { SetValue(FilterItemSourceProperty, value); }
        }

        public string FilterProperty
        {
            get { return (string)GetValue(FilterPropertyProperty); }
            set { SetValue(FilterPropertyProperty, value); }
        }

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<FilterSelectionEventArgs>),
            typeof(PointReportingFilterButton));

        public static readonly DependencyProperty FilterItemSourceProperty = DependencyProperty.Register(nameof(FilterItemSource), typeof(ListCollectionView), typeof(PointReportingFilterButton), new PropertyMetadata(null));

        public static readonly DependencyProperty FilterPropertyProperty = DependencyProperty.Register(nameof(FilterProperty), typeof(string), typeof(PointReportingFilterButton), new PropertyMetadata(string.Empty));

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null) return;

            // The lambda captures the text box and reads its Text each time the view evaluates it,
            // and assigning Filter refreshes the view, so matches update on each keystroke.
            // FilterItemSource must be set before the user types.
            FilterItemSource.Filter = x => Search(x.ToString(), textBox.Text);
        }

        /// <summary>
        /// Null or empty search text keeps every item; otherwise an item stays only if its text
        /// contains the search text ignoring case, so "Level 2" matches "lev" but not "roof".
        /// </summary>
        private bool Search(string item, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;
            else if (!item.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                return false;

            return true;
        }
    }

    /// <summary>
    /// Carries the list box's SelectedItems list as passed when the event was raised.
    /// </summary>
    public class FilterSelectionEventArgs : RoutedEventArgs
    {
        public FilterSelectionEventArgs(IList selectedItems)
        {
            SelectedItems = selectedItems;
        }
        public IList SelectedItems { get; }
    }
}
