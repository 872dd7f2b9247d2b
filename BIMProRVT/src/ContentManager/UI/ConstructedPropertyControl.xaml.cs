/*
 * Backs a user control that adds and removes property items in its view model. It also passes
 * mouse-wheel scrolling from a list box up to its parent, unless an open drop-down, or an inner
 * list or grid under the mouse, should scroll instead. A converter shows an element only when its
 * bound operator is Multiply or Sum.
 */
using ContentManager.UI.ViewModels;
using ContentManager.Settings;
using BradeLia.Common.Enumerations;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace ContentManager.UI
{
    /// <summary>
    /// Interaction logic for ConstructedPropertyControl.xaml
    /// </summary>
    public partial class ConstructedPropertyControl : UserControl
    {
        /// <summary>
        /// Read from DataContext on every access, so it is null whenever the DataContext is not a
        /// ConstructedProperty_VM.
        /// </summary>
        public ConstructedProperty_VM ViewModel => DataContext as ConstructedProperty_VM;
        public ConstructedPropertyControl()
        {
            // Merging the shared resources before InitializeComponent lets resource lookups made
            // while the XAML loads find them.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
        private void listBox_PropertyOverrides_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListBox source = sender as ListBox;
            if (source == null) return;

            // Check if descendant dropdown is open before scrolling
            var anyDropDowns = source.FindVisualChildren<ComboBox>().Any(x => x.IsDropDownOpen);
            if (anyDropDowns) return;

            // Check if descendant listbox has scrollviewer that is being scrolled
            var anyListBoxes = source.FindVisualChildren<ListBox>().Any(x => x.IsMouseOver && x.FindVisualChildren<ScrollViewer>().Any(y => y.ComputedVerticalScrollBarVisibility == Visibility.Visible));
            // An inner list box counts only when the mouse is over it and it shows a vertical
            // scrollbar, so an inner list that cannot scroll still lets the outer list scroll.
            if (anyListBoxes) return;

            // Check if descendant datagrid has scrollviewer that is being scrolled
            var anyDataGrids = source.FindVisualChildren<DataGrid>().Any(x => x.IsMouseOver && x.FindVisualChildren<ScrollViewer>().Any(y => y.ComputedVerticalScrollBarVisibility == Visibility.Visible));
            if (anyDataGrids) return;

            // Marking the original event handled keeps the list box from scrolling itself. A fresh
            // copy with the same delta is raised on the parent so an outer scroller moves instead.
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.PropertyItems.Add(new PropertyItem() { IsTextEntry = true });
        }

        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            var button = sender as Button;
            if (button == null)
                return;

            // The button's DataContext names the item to remove; any other DataContext leaves the
            // list unchanged.
            var value = button?.DataContext as PropertyItem_VM;
            if (value == null)
                return;
            ViewModel.PropertyItems.Remove(value);
        }
    }

    public class MathematicalOperatorToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not an Operator becomes null, which matches neither case and gives
            // Collapsed.
            var op = value as Operator?;

            return op == Operator.Multiply || op == Operator.Sum ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue writes nothing back to the source, so the binding works one way
            // only.
            return DependencyProperty.UnsetValue;
        }
    }
}
