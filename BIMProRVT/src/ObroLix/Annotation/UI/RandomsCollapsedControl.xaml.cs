/*
 * When the control loads, it takes the enclosing window's DataContext as its data model; when an
 * arrow grid's direction changes, the rule bound to that grid is marked selected.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
// Avoiding Revit API Confilcts

namespace ObroLix.Annotation.UI
{
    using Windows = System.Windows;
    /// <summary>
    /// Interaction logic for RandomsCollapsedControl.xaml
    /// </summary>
    public partial class RandomsCollapsedControl : UserControl
    {
        private IRandomsDataModel DataModel { get; set; }
        
        public RandomsCollapsedControl()
        {
            InitializeComponent();
            this.Loaded += RandomsExpandedControl_Loaded;
        }

        private void RandomsExpandedControl_Loaded(object sender, RoutedEventArgs e)
        {
            Windows.Window window = this.FindParent<Windows.Window>();
            
            // If the DataContext is not an IRandomsDataModel this stays null, and the direction
            // handler then does nothing.
            this.DataModel = window.DataContext as IRandomsDataModel;
        }

        private void ArrowGrid_SelectedDirectionChanged(object sender, ArrowGrid.SelectedDirectionChangedEventArgs e)
        {
            if (this.DataModel == null)
                return;

            // Set this selected
            ArrowGrid arrowGrid = sender as ArrowGrid;
            if (arrowGrid == null)
                return;

            // The grid's DataContext must be a RandomsRule; anything else is ignored.
            RandomsRule rule = arrowGrid.DataContext as RandomsRule;
            if (rule == null)
                return;

            rule.IsSelected = true;
        }

    }
}
