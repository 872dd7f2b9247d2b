/*
 * A drop-down over an ItemsSource IList that it edits in place: a popup text box adds entries, and
 * a remove handler deletes the item behind the clicked element. New text is accepted with Return
 * or the accept button. If every item is a string the text itself is added; otherwise
 * ReturnObjectFromText is raised so that a handler can build an object from it. The new entry is
 * added when not already present and is selected in comboBox, whose SelectionChanged is re-raised
 * as this control's own bubbling routed event. Each time the popup closes its text box is cleared.
 */
using BradeLia.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ObroLix.BRADELIA.WPF.Controls
{
    public partial class DynamicListDropDown : UserControl
    {
        /// <summary>
        /// Carries the typed text to handlers of ReturnObjectFromText; a handler sets ReturnObject
        /// to the object that should be added.
        /// </summary>
        public class ReturnObjectFromTextEventArgs : RoutedEventArgs
        {
            public string TextEntry { get; }
            public object ReturnObject { get; set; }
            public ReturnObjectFromTextEventArgs(RoutedEvent routedEvent, string textEntry) : base(routedEvent)
            {
                TextEntry = textEntry;
            }
        }

        /// <summary>
        /// Typed as IList because addNewEntry and btn_RemoveFromList_Click call Add and Remove on
        /// it directly, so the list must accept both.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IList), typeof(DynamicListDropDown));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DynamicListDropDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(DynamicListDropDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DisplayMememberPathProperty = DependencyProperty.Register("DisplayMememberPath", typeof(string), typeof(DynamicListDropDown));
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(DynamicListDropDown));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(DynamicListDropDown), new PropertyMetadata(VerticalAlignment.Top));
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(DynamicListDropDown), new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Bubbles with the standard SelectionChangedEventHandler signature, so containers can
        /// handle it like any selector's SelectionChanged.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DynamicListDropDown));
        public static readonly RoutedEvent ReturnObjectFromTextEvent = EventManager.RegisterRoutedEvent("ReturnObjectFromText", RoutingStrategy.Bubble, typeof(EventHandler<ReturnObjectFromTextEventArgs>), typeof(DynamicListDropDown));

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public string DisplayMememberPath { get => (string)GetValue(DisplayMememberPathProperty); set => SetValue(DisplayMememberPathProperty, value); }
        public string SelectedValuePath { get => (string)GetValue(SelectedValuePathProperty); set => SetValue(SelectedValuePathProperty, value); }
        public VerticalAlignment VerticalContentAlignment { get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); set => SetValue(VerticalContentAlignmentProperty, value); }
        public HorizontalAlignment HorizontalContentAlignment { get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        /// <summary>
        /// Tells addNewEntry whether a handler can supply objects; any add sets it to true and any
        /// remove sets it to false.
        /// </summary>
        private bool returnObjectFromTextEventSubscribed = false;
        public event EventHandler<ReturnObjectFromTextEventArgs> ReturnObjectFromText
        {
            add
            {
                AddHandler(ReturnObjectFromTextEvent, value);
                returnObjectFromTextEventSubscribed = true;
            }
            remove
            {
                RemoveHandler(ReturnObjectFromTextEvent, value);
                returnObjectFromTextEventSubscribed = false;
            }
        }

        /// <summary>
        /// RaiseEvent runs the handlers synchronously, so the returned args already hold any
        /// ReturnObject a handler set.
        /// </summary>
        private ReturnObjectFromTextEventArgs raiseReturnObjectFromTextEvent(string textEntry)
        {
            var args = new ReturnObjectFromTextEventArgs(ReturnObjectFromTextEvent, textEntry);
            RaiseEvent(args);
            return args;
        }

        public DynamicListDropDown()
        {
            InitializeComponent();
        }

        private void btn_AddNewEntry_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
            // The focus call is queued at ContextIdle priority, so it runs after the pending
            // layout and rendering work caused by opening the popup.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => {
                txtBox.Focus();
            }));
        }

        private void txtBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                addNewEntry();
            }
        }

        private void btn_AcceptNewEntry_Click(object sender, RoutedEventArgs e)
        {
            addNewEntry();
        }

        private void addNewEntry()
        {
            // A null list or empty text closes the popup without adding anything.
            if (ItemsSource == null) { popup.IsOpen = false; return; }
            if (string.IsNullOrEmpty(txtBox.Text)) { popup.IsOpen = false; return; }

            // With non-string items and no handler, nothing can build an entry, so the method
            // returns and the popup stays open.
            if (!itemsSourceItemsAreStrings && !returnObjectFromTextEventSubscribed) { return; }
            // The event is raised for all-string lists too, but there the typed text is used and
            // ReturnObject is ignored.
            var returnObjectFromTextEventArgs = raiseReturnObjectFromTextEvent(txtBox.Text);
            var newEntry = itemsSourceItemsAreStrings ? txtBox.Text : returnObjectFromTextEventArgs.ReturnObject;

            // A handler that leaves ReturnObject null cancels the addition and closes the popup.
            if (newEntry == null) { popup.IsOpen = false; return; }
            // Contains uses the list's own equality, so entering "A" twice into a string list adds
            // it once and then just selects it.
            if (!ItemsSource.Contains(newEntry))
            {
                ItemsSource.Add(newEntry);
            }
            popup.IsOpen = false;
            // Setting the combo's selection fires comboBox_SelectionChanged, which raises this
            // control's SelectionChanged.
            comboBox.SelectedItem = newEntry;

        }
        /// <summary>
        /// Compares the number of strings with the total count. For example, ["a","b"] gives 2 ==
        /// 2, which is true; ["a", 5] gives 1 != 2, which is false; an empty list gives 0 == 0, so
        /// text is added as a string. ItemsSource must be non-null, which addNewEntry checks first.
        /// </summary>
        private bool itemsSourceItemsAreStrings
        {
            get { return ItemsSource.OfType<string>().Count() == ItemsSource.Count; }
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            txtBox.Text = "";
        }

        private void btn_RemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            var frmwrkElm = sender as FrameworkElement;
            if (frmwrkElm == null) { return; }
            // The clicked element's DataContext is the list item it displays, and that item is
            // what gets removed.
            var item = frmwrkElm.DataContext;
            if (item == null) { return; }
            ItemsSource.Remove(item);
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The event is re-created with this control's routed event so that it bubbles from
            // here, carrying the same removed and added items.
            var args = new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems);
            RaiseEvent(args);
        }
    }
}
