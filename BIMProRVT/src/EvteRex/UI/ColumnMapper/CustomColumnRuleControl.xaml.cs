/*
 * Code-behind for one column-map rule row, with a CustomColumnMapRule_ViewModel as its
 * DataContext. Picking a FAB column sets SelectedFabColumn and closes the dropdown. Typing in the
 * search box rebuilds FilteredFABColumns from AllFABColumns by case-insensitive substring match.
 * The delete handler resets both sides of the rule to their entries named "<None>".
 */
using BradeLia.UI.Extensions;
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for CustomColumnRuleControl.xaml
    /// </summary>
    public partial class CustomColumnRuleControl : UserControl
    {
        public CustomColumnRuleControl()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void deleteBIMParamFabSelection(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
            // If either list has no "<None>" entry, FirstOrDefault yields null and that side's
            // selection is cleared instead.
            dataContext.SelectedBIMParameter = dataContext.AllBIMParameters.Where(x => x.BIMParamName == "<None>").FirstOrDefault();
            dataContext.SelectedFabColumn = dataContext.AllFABColumns.Where(x => x.FabColumnName == "<None>").FirstOrDefault();
        }

        private void FABColumn_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var fabColumnComboBox = sender as ComboBox;
            // Index -1 means nothing is selected, so the handler leaves both the view model and
            // the dropdown untouched.
            if (fabColumnComboBox == null || fabColumnComboBox.SelectedIndex == -1)
                return;

            var selected = fabColumnComboBox.SelectedValue as FabColumnParameter;
            var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
            if (dataContext != null)
                dataContext.SelectedFabColumn = selected;

            // The dropdown is closed even when no view model is attached.
            this.RightFabComboBox.IsDropDownOpen = false;
        }

        private void SearchTextChanged_FABColumns(object sender, TextChangedEventArgs e)
        {
            var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
            if (dataContext != null)
            {
                // The search text is read from the view model's FABColumnSearchText rather than
                // from the TextBox that raised the event.
                dataContext.FilteredFABColumns = this.FilterItems(dataContext.AllFABColumns,
                    dataContext.FABColumnSearchText,
                    (item) => item.FabColumnName);
            }
        }

        private ObservableCollection<T> FilterItems<T>(IEnumerable<T> allItems, string searchText, Func<T, string> nameSelector)
        {
            // Null or empty search text returns a new collection holding the full list. Otherwise
            // both sides are lowercased before Contains, so "pipe" matches "Pipe Length" and
            // "PIPE".
            if (string.IsNullOrEmpty(searchText))
            {
                return new ObservableCollection<T>(allItems);
            }

            return new ObservableCollection<T>(allItems.Where(item => nameSelector(item).ToLower().Contains(searchText.ToLower())));
        }
    }
}
