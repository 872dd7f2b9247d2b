/*
 * Dialog for setting up a new clash test. The NewClashTestViewModel passed in is kept in DataModel
 * and set as DataContext, and each list's selection change is forwarded to the matching view model
 * method. The buttons close the window with a dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using ClashDetection.UI.ViewModels;
using BradeLia.UI.Extensions;

namespace ClashDetection.UI.Views
{
    /// <summary>
    /// Interaction logic for NewClashTestView.xaml
    /// </summary>
    public partial class NewClashTestView : ObroLix.BRADELIA.WPF.Controls.BIMProWindow
    {
        #region Properties

        public NewClashTestViewModel DataModel { get; set; }

        #endregion

        #region Constructor
        public NewClashTestView(NewClashTestViewModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();

            this.DataModel = dataModel;
            // Set before InitializeComponent so bindings find the view model while the XAML loads.
            this.DataContext = DataModel;
            
            InitializeComponent();
        }
        #endregion

        private void SourceCategoryGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataModel.SourceCategoryGroupsSelectionChanged();
        }

        private void TargetCategoryGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataModel.TargetCategoryGroupsSelectionChanged();
        }

        private void CategoriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataModel.CategoriesSelectionChanged();
        }

        private void ModelsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataModel.ModelsSelectionChanged();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reports false to the ShowDialog caller.
            DialogResult = false;
            Close();
        }

        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // While IsValid is false, submitting leaves the window open and sets no result.
            if (DataModel.IsValid)
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
