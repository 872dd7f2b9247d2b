/*
 * Sends a query built from its Search_ViewModel's settings to the interaction model of the
 * enclosing SelectAllLikeDlg, to filter the selection to it, add to it or remove from it. The
 * query is rebuilt when DataContext becomes a Search_ViewModel, and the dialog is looked up from
 * the visual tree on first use and then cached.
 */
using BradeLia.UI.Extensions;
using SelectAllLike.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SelectAllLike.View
{
    /// <summary>
    /// Interaction logic for Search_Collapsed.xaml
    /// </summary>
    public sealed partial class Search_Collapsed : UserControl
    {
        private SelectAllLikeDlg _mainWindow;

        public SAL_Query Query { get; private set; }

        public ISelectAllLikeInteractionModel Searcher
        {
            get
            {

                // Cached only once found; while no parent dialog is found, each read searches
                // again.
                if (_mainWindow == null) { _mainWindow = this.FindParent<SelectAllLikeDlg>(); }
                // With no parent dialog or no interaction model this is null, and every button
                // handler does nothing.
                return _mainWindow?.InteractionModel;
            }
        }

        public Search_Collapsed()
        {
            InitializeComponent();
            DataContextChanged += search_Collapsed_DataContextChanged;
        }

        private void search_Collapsed_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is Search_ViewModel vm)
            {
                // A DataContext that is not a Search_ViewModel leaves the previous Query in place.
                Query = new SAL_Query(vm.Settings);
            }
        }

        private void btn_Filter_Click(object sender, RoutedEventArgs e)
        {
            // Query is still null if DataContext has never been a Search_ViewModel, and is passed
            // on as it is.
            Searcher?.FilterSelectionTo(Query);
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.AddToSelection(Query);
        }

        private void btn_Subtract_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.RemoveFromSelection(Query);
        }
    }

}
