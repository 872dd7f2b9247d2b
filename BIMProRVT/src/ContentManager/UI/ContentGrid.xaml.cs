/*
 * Shows the view model's content items in a grid through a collection view that is sorted and
 * grouped by category and filtered by search text and an edits-only check box. Setup runs when the
 * control loads. Typing or clicking the check box refreshes the view, which re-runs the filter
 * against the current control values. Selecting a row finds or makes that item's override and
 * shows it in the override control.
 */
using ContentManager.UI.ViewModels;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;


namespace ContentManager.UI
{
    /// <summary>
    /// Interaction logic for ContentGrid.xaml
    /// </summary>
    public partial class ContentGrid : UserControl
    {
        /// <summary>
        /// Caches the first DataContext that is a ContentGrid_VM. A null result is retried on the
        /// next read, but a later DataContext change is not picked up.
        /// </summary>
        public ContentGrid_VM ViewModel => viewModel ?? (viewModel = DataContext as ContentGrid_VM);
        private ContentGrid_VM viewModel;


        public ContentGrid()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
            // Sort, filter and grouping are applied in the Loaded handler, once the control is in
            // the tree, rather than in the constructor.
            this.Loaded += ContentGrid_Loaded;

        }

        /// <summary>
        /// Collapses only when the view is grouped, closing each Expander found in the grid's
        /// visual tree.
        /// </summary>
        private void collapseAll_Clicked(object sender, RoutedEventArgs e)
        {

            var lsItems = dataGrid_Content?.ItemsSource as ListCollectionView;
            if (lsItems == null)
                return;
            if (lsItems.GroupDescriptions.Count > 0)
            {
                foreach (var item in dataGrid_Content.FindVisualChildren<Expander>())
                {
                    item.IsExpanded = false;
                }
            }


        }

        private void ContentGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel?.ContentView == null)
            {
                return;
            }
            if (ViewModel?.ContentView != null)
                ViewModel.ContentView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            ViewModel.ContentView.Filter = new Predicate<object>(filterContent);
            ViewModel.GroupByCategory = true;
        }

        /// <summary>
        /// Shows the selected content's property overrides; each content's override is made once
        /// and kept in the grid data's ContentOverrides.
        /// </summary>
        private void dataGrid_Content_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, item is null and no new override is made. The lookup then matches
            // only an override whose ContentItem is null, so the override control is usually
            // cleared.
            var item = dataGrid_Content.SelectedItem as ContentItem_VM;
            var contentOverride = ViewModel.ContentGridData.ContentOverrides.FirstOrDefault(x => x.ContentItem == item);
            if (item != null && contentOverride == null)
            {
                // The cast throws if the grid data does not implement IContentOverrideData.
                contentOverride = new ContentOverride_VM(item, (FormData.IContentOverrideData)ViewModel.ContentGridData);
                ViewModel.ContentGridData.ContentOverrides.Add(contentOverride);
            }
            contentOverrideControl.DataContext = contentOverride;
        }

        /// <summary>
        /// The grid keeps a row in edit when focus leaves it, and the view's Refresh and grouping
        /// throw while a row is in edit, so the row is committed as focus leaves the grid.
        /// </summary>
        private void dataGrid_Content_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!dataGrid_Content.IsKeyboardFocusWithin)
                dataGrid_Content.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void TxtBox_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.ContentView.Refresh();
        }

        private void CheckBox_ShowEditsOnly_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ContentView.Refresh();
        }

        /// <summary>
        /// Items that are not ContentItem_VM are hidden, and an item shows only if both filters
        /// pass.
        /// </summary>
        private bool filterContent(object x)
        {
            var content = x as ContentItem_VM;
            if (content == null)
                return false;

            return passesSearchFilter(content) && passesEditsOnlyFilter(content);
        }

        private bool passesSearchFilter(ContentItem_VM content)
        {
            var searchText = txtBox_Search.Text;
            if (string.IsNullOrEmpty(searchText))
                return true;

            // Matches anywhere in the name, ignoring case: searching "elb" in "Elbow 90" gives
            // index 0, which is not below 0, so the item passes.
            return string.IsNullOrEmpty(searchText) ? true : !(content.ContentName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) < 0);
        }

        private bool passesEditsOnlyFilter(ContentItem_VM content)
        {
            // An unchecked or indeterminate (null) check box shows every item.
            if (!checkBox_ShowEditsOnly.IsChecked.GetValueOrDefault()) return true;

            return content.EditsMade;
        }
    }
}
