/*
 * Turns a ComboBox into a toggle list: each pick adds the item to SelectedItems or takes it out,
 * then the single selection is cleared so the same item can be picked again. SelectedItems is a
 * two-way dependency property, and every toggle raises the bubbling SelectedItemsChanged routed
 * event, which carries what was added, what was removed and the whole list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// A drop-down from which several items can be chosen: picking an item adds it to
    /// SelectedItems, picking it again takes it out. DisplayText lists the chosen items.
    /// </summary>
    public class MultiSelectBox : ComboBox
    {
        /// <summary>
        /// Starts null, and the first toggle creates a List&lt;object&gt;. Because it binds two-way
        /// by default, a created list is pushed back to the bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(MultiSelectBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Bubbles, so a handler on any ancestor element also sees toggles from this box.
        /// </summary>
        public static readonly RoutedEvent SelectedItemsChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedItemsChanged), RoutingStrategy.Bubble, typeof(System.EventHandler<SelectedItemsChangedEventArgs>), typeof(MultiSelectBox));

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public event System.EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged
        {
            add => AddHandler(SelectedItemsChangedEvent, value);
            remove => RemoveHandler(SelectedItemsChangedEvent, value);
        }

        /// <summary>
        /// The chosen items, comma separated.
        /// </summary>
        public string DisplayText => string.Join(", ", (SelectedItems ?? new List<object>()).Cast<object>());

        /// <summary>
        /// Runs for every selection change, including the one caused by this method's own reset of
        /// SelectedItem.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var item = SelectedItem;
            // That reset leaves SelectedItem null, so the nested call stops here instead of
            // toggling a second time.
            if (item == null)
                return;

            if (SelectedItems == null)
                SelectedItems = new List<object>();

            var added = new List<object>();
            var removed = new List<object>();
            // Contains and Remove use the list's own equality, so an item equal to one already in
            // the list is taken out rather than added twice.
            if (SelectedItems.Contains(item))
            {
                SelectedItems.Remove(item);
                removed.Add(item);
            }
            else
            {
                SelectedItems.Add(item);
                added.Add(item);
            }

            // Clearing the selection means the next pick of the same item still counts as a
            // change, and that pick toggles the item back out.
            SelectedItem = null;
            RaiseEvent(new SelectedItemsChangedEventArgs(SelectedItemsChangedEvent, added, removed, SelectedItems));
        }
    }
}
