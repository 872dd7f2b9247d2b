/*
 * Code-behind for the expanded editor of one DataMapperRule, which is the control's data context.
 * Button handlers move properties between the rule's available and selected source lists, add text
 * entries and assign a target. They keep each selected item's Order equal to its one-based
 * position. Drag and drop reorders the selected list. Changes to map type, component, search text
 * or slicers replace the filter predicate on the rule's source or target collection view.
 * DataModel is set only when the control loads, from the parent window's data context, and the
 * add-search button relies on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF;
using System.Linq;
using BradeLia.UI.Extensions;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;
using BradeLia.Data;
using System.Windows.Input;
using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Expanded control for proper rule mapping
    /// </summary>
    public partial class DataMapperExpandedControl : UserControl
    {
        /// <summary>
        /// Current Data Model for this section
        /// </summary>
        public DataMapperDataModel DataModel { get; private set; }

        /// <summary>
        /// Expanded control for proper rule mapping
        /// </summary>
        public DataMapperExpandedControl()
        {
            InitializeComponent();
            Loaded += DataMapperExpandedControl_Loaded;
        }

        private void DataMapperExpandedControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If the window's data context is not a DataMapperDataModel, DataModel becomes null.
            DataModel = this.FindParent<Window>().DataContext as DataMapperDataModel;
        }

        private void btn_AddSearch_Click(object sender, RoutedEventArgs e)
        {
            DataModel.EditSearches();
        }

        private void btn_AddSourceData_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid_AvailableSourceItems.SelectedItems.Count == 0) return;
            var rule = (sender as Button)?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;
            // The selection is copied to a list first, because removing items from
            // AvailableSourceItems can change the grid's SelectedItems during the loop.
            var selectedItems = dataGrid_AvailableSourceItems.SelectedItems.Cast<PropertyOrTextView>().ToList();

            foreach (var selectedItem in selectedItems)
            {
                rule.AvailableSourceItems.Remove(selectedItem);
                // Order is set before Add. With three items already selected, the next one gets 4.
                selectedItem.Order = rule.SourceItems.Count() + 1;
                rule.SourceItems.Add(selectedItem);
            }
        }

        private void btn_AddTextEntry_Click(object sender, RoutedEventArgs e)
        {
            var rule = (sender as Button)?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;
            // A text entry starts with empty text and goes to the end of the list. With two items
            // present, it gets Order 3.
            var textViewEntry = new PropertyOrTextView("") { Order = rule.SourceItems.Count() + 1 };
            rule.SourceItems.Add(textViewEntry);
        }

        private void btn_DeleteSourceData_Click(object sender, RoutedEventArgs e)
        {
            var rule = (sender as Button)?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;
            if (!(listBox_SelectedSourceProperties.SelectedItem is PropertyOrTextView selectedItem)) return;

            // Only property items return to the available list, and text entries are discarded.
            // The removal leaves a gap in Order, which reorderSourceItems closes.
            if (!selectedItem.IsTextEntry) rule.AvailableSourceItems.Add(selectedItem);
            rule.SourceItems.Remove(selectedItem);
            reorderSourceItems(rule);
        }

        private void reorderSourceItems(DataMapperRule rule)
        {
            // Numbering follows position, so indices 0, 1 and 2 get Order 1, 2 and 3.
            for (int i = 0; i < rule.SourceItems.Count; i++)
            {
                rule.SourceItems[i].Order = i + 1;
            }
        }

        private void textBlock_SourceItemReorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var listBoxItem = (sender as DependencyObject)?.FindParent<ListBoxItem>();

            // A drag starts only while the left button is held. DoDragDrop blocks until the drop
            // completes, and then the dragged row is selected.
            if (listBoxItem != null && e.LeftButton == MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop(listBoxItem, listBoxItem.DataContext, DragDropEffects.Move);
                listBoxItem.IsSelected = true;
            }
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            var listBox = listBoxItem?.FindParent<ListBox>();

            // The list box's data context must be the rule, because its Items indices are applied
            // directly to rule.SourceItems.
            if (!(listBox?.DataContext is DataMapperRule rule)) return;

            var targetItem = listBoxItem.DataContext as PropertyOrTextView;
            var draggedItem = e.Data.GetData(typeof(PropertyOrTextView)) as PropertyOrTextView;

            var oldIndex = listBox.Items.IndexOf(draggedItem);
            var newIndex = listBox.Items.IndexOf(targetItem);
            // If either item is not in the list, the drop is abandoned. Otherwise, dropping index
            // 3 onto index 0 moves that item to the front and shifts the others down by one.
            if (oldIndex < 0 || newIndex < 0) return;
            rule.SourceItems.Move(oldIndex, newIndex);

            int index = 1;

            // Order is renumbered in displayed order after the move.
            foreach (var item in listBox.Items)
            {
                ((PropertyOrTextView)item).Order = index;
                index++;
            }

            return;
        }

        /// <summary>
        /// Map type feeds passesComponentFilters in both predicates, so both views are refreshed.
        /// </summary>
        private void combox_MapType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterSourceItems();
            filterTargetItems();
        }

        private void comboBox_Component_Source_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void txtBox_PropertySerach_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void msb_SourceFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void comboBox_Component_Target_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void txtBox_PropertySerach_Target_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void msb_SourceFilter_Target_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void filterTargetItems()
        {
            if (!(DataContext is DataMapperRule rule)) return;
            if (rule.TargetItemsCollectionView == null) return;
            // The search text is captured now. The rule's MapType, TargetComponent and
            // SelectedTargetFilters are read each time the predicate runs.
            var searchText = txtBox_PropertySerach_Target.Text;

            // Only PropertyView items can pass, and they must pass all three tests.
            rule.TargetItemsCollectionView.Filter =
                x => x is PropertyView prop
                     && passesComponentFilters(prop, rule.MapType, rule.TargetComponent)
                     && passesSourceSlicers(prop, rule.SelectedTargetFilters)
                     && passesSearchFilter(prop, searchText);
        }

        private void filterSourceItems()
        {
            try
            {
                if (!(DataContext is DataMapperRule rule)) return;
                if (rule.SourceItemsCollectionView == null) return;
                var searchText = txtBox_PropertySerach.Text;

                // Items that are not PropertyOrTextView, or whose Property is not a PropertyView,
                // are hidden from the source view.
                rule.SourceItemsCollectionView.Filter =
                    x => (x as PropertyOrTextView)?.Property is PropertyView prop
                         && passesComponentFilters(prop, rule.MapType, rule.SourceComponent)
                         && passesSourceSlicers(prop, rule.SelectedSourceFilters)
                         && passesSearchFilter(prop, searchText);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a selection or text change does not
                // raise an error out of the event handler.
                BradeLia.Logging.Log.Instance.Error(e, "Failed to filter DataMapper properties.");
                return;
            }
        }

        private bool passesComponentFilters(PropertyView prop, DataMapperMapTypes mapType, DataComponent component)
        {
            // A self-updating rule with no component chosen shows every property. Otherwise the
            // property must list the component, and a property with null Components passes.
            if (component == DataComponent.None && mapType == DataMapperMapTypes.SelfUpdating) return true;
            return prop?.Components?.Contains(component) ?? true;
        }

        private bool passesSourceSlicers(PropertyView prop, IEnumerable<string> selectedFilters)
        {
            // With no slicers selected, nothing is excluded. Otherwise some slicer must contain
            // the property's Source as a case-sensitive substring, so Source "Type" matches the
            // slicer "Type Parameters".
            if (selectedFilters == null || selectedFilters.Count() == 0) return true;
            return !string.IsNullOrEmpty(prop?.Source)
                && selectedFilters.Any(x => x.Contains(prop.Source));
        }

        private bool passesSearchFilter(PropertyView prop, string searchText)
        {
            // Both sides are lowercased before the substring test. An empty search passes
            // everything, while a null PropertyName fails any non-empty search.
            return !string.IsNullOrEmpty(searchText) ? prop?.PropertyName?.ToLower().Contains(searchText.ToLower()) == true : true;
        }

        private void selectAllText(object sender, KeyboardFocusChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox == null) return;
            // SelectAll is queued on the dispatcher, so it runs after the current focus handling
            // finishes.
            txtBox.Dispatcher.BeginInvoke(new Action(() => { txtBox?.SelectAll(); }));
        }

        private void btn_AssignTarget_Click(object sender, RoutedEventArgs e)
        {
            var rule = DataContext as DataMapperRule;
            if (rule == null) return;
            var selectedProp = dataGrid_AvailableTargetItems.SelectedItem as PropertyView;
            if (selectedProp == null) return;
            // Only the grid's single SelectedItem is used. With no selection, the target stays
            // unchanged.
            rule.Target = selectedProp;
        }
    }

}
