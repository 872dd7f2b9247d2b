/*
 * Defines a list box whose generated item containers are MultiSelectListBoxItem instances carrying
 * a two-way IsChecked flag. It also defines routed event arguments that report the added, removed
 * and currently selected items of a selection change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Collections;
using static BradeLia.UI.Extensions.DataGridExtensions;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// Holds the three collections exactly as passed in; the constructor is internal, so only this
    /// assembly creates these arguments.
    /// </summary>
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
        public ICollection Added { get; }
        public ICollection Removed { get; }
        public ICollection Selected { get; }

        internal SelectedItemsChangedEventArgs(RoutedEvent routedEvent, ICollection added, ICollection removed, ICollection selected) : base(routedEvent)
        {
            Added = added;
            Removed = removed;
            Selected = selected;
        }
    }

    public class MultiSelectListBox : ListBox
    {
        /// <summary>
        /// An item that already is a MultiSelectListBoxItem serves as its own container; any other
        /// item gets a fresh one from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is MultiSelectListBoxItem);
        }
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectListBoxItem();
        }
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item as MultiSelectListBoxItem);
        }


    }

    public class MultiSelectListBoxItem : ListBoxItem
    {
        /// <summary>
        /// IsChecked defaults to false and binds two-way by default, so a binding writes changes
        /// back to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool),
                typeof(MultiSelectListBoxItem),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// The empty override does not call the base, so a left press on the item skips
        /// ListBoxItem's own selection handling.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
