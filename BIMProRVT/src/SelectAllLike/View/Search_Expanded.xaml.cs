/*
 * Code-behind for an expanded search editor bound to a Search_ViewModel. A change of DataContext
 * builds a SAL_Query from the view model's settings. The filter, add and subtract buttons pass
 * that query to the interaction model of the enclosing SelectAllLikeDlg. Other buttons add or
 * remove criteria view models and set the match-all flag on the bound search.
 */
using BradeLia.UI.Extensions;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelectAllLike.View
{
    /// <summary>
    /// Interaction logic for Search_Expanded.xaml
    /// </summary>
    public partial class Search_Expanded : UserControl
    {
        /// <summary>
        /// Holds the parent dialog once found, so the tree walk runs only until it succeeds.
        /// </summary>
        private SelectAllLikeDlg _mainWindow;

        public Search_Expanded()
        {
            InitializeComponent();
            this.DataContextChanged += search_Collapsed_DataContextChanged;
        }

        #region DataContext Changing
        public SAL_Query Query { get; private set; }

        /// <summary>
        /// Query is rebuilt only when the new DataContext is a Search_ViewModel. Otherwise the
        /// previous Query is kept.
        /// </summary>
        private void search_Collapsed_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is Search_ViewModel searchVM)
                Query = new SAL_Query(searchVM.Settings);
        }
        #endregion

        #region App Reference and Search
        /// <summary>
        /// Returns null while no SelectAllLikeDlg parent is found. The search buttons then do
        /// nothing, because they call through "?.".
        /// </summary>
        public ISelectAllLikeInteractionModel Searcher
        {
            get
            {
                if (_mainWindow == null)
                    _mainWindow = this.FindParent<SelectAllLikeDlg>();

                return _mainWindow?.InteractionModel;
            }
        }
        #endregion

        #region WPF helper
        internal Search_ViewModel Search => this.DataContext as Search_ViewModel;
        public ISelectAllLike_FormData SearchData => Search?.FormViewModel;
        /// <summary>
        /// Leaves 100 units of the control's width for other content. LayoutUpdated republishes it
        /// whenever layout changes.
        /// </summary>
        public double GridWidth => this.ActualWidth - 100;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            action?.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void LayoutUpdated(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(GridWidth));
        }

        #endregion

        #region Search Criteria Add Delete
        /// <summary>
        /// The new criterion is marked as being edited before it is added, so it enters the list
        /// already in edit mode and shares the search's form data.
        /// </summary>
        private void btn_AddCriteria_Click(object sender, RoutedEventArgs e)
        {
            SearchCriteria_ViewModel newCriteria =
                new SearchCriteria_ViewModel(
                    SearchData,
                    new SearchCriteria() { });

            newCriteria.IsBeingEdited = true;
            Search.SearchCriteria.Add(newCriteria);
        }

        /// <summary>
        /// Removal happens only when the selected item is in this search's criteria. With no
        /// selection, nothing is removed.
        /// </summary>
        private void btn_DeleteCriteria_Cick(object sender, RoutedEventArgs e)
        {
            SearchCriteria_ViewModel selectedItem = listBox_SearchCriteria.SelectedItem as SearchCriteria_ViewModel;
            if (Search.SearchCriteria.Contains(selectedItem))
                Search.SearchCriteria.Remove(selectedItem);
        }
        #endregion
        #region matches all any

        private void btn_MatchesAny_click(object sender, RoutedEventArgs e)
        {
            Search.MatchesAllCriteria = false;
        }

        private void btn_MatchesAll_click(object sender, RoutedEventArgs e)
        {
            Search.MatchesAllCriteria = true;
        }
        #endregion

        #region Search Actions
        /// <summary>
        /// Filter, add and subtract all use the Query built at the last DataContext change.
        /// </summary>
        private void btn_Filter_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.FilterSelectionTo(Query);
        }

        // Adds to current selection
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.AddToSelection(Query);
        }

        // Removes from current selection
        private void btn_Subtract_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.RemoveFromSelection(Query);
        }
        #endregion
    }
}
