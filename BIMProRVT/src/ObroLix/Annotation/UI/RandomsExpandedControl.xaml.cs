/*
 * Handles the expanded view of rules. Once loaded, it takes the data model from its parent
 * window's DataContext. Picking a direction on a rule's arrow grid then marks that rule as
 * selected.
 */
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static ObroLix.BRADELIA.WPF.Controls.ArrowGrid;

namespace ObroLix.Annotation.UI
{
    /// <summary>
    /// Interaction logic for RandomsExpandedControl.xaml
    /// </summary>
    public partial class RandomsExpandedControl : UserControl
    {
        private IRandomsDataModel DataModel
        {
            get; set;
        }

        #region Constructor

        public RandomsExpandedControl()
        {
            this.InitializeComponent();

            this.Loaded += RandomsExpandedControl_Loaded;
        }

        private void RandomsExpandedControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded because the parent window can only be found once the control is
            // in the visual tree. If that context is not an IRandomsDataModel, the model stays
            // null.
            DataModel = this.FindParent<Window>().DataContext as IRandomsDataModel;
        }

        private void ArrowGrid_SelectedDirectionChanged(object sender,
            ArrowGrid.SelectedDirectionChangedEventArgs e)
        {
            // Direction changes are ignored until Loaded has set the model.
            if(DataModel == null)
            {
                return;
            }

            // The grid's DataContext is the rule it belongs to, so selecting a direction on it
            // selects that rule.
            if (sender is ArrowGrid arrowGrid && 
                arrowGrid.DataContext is RandomsRule rule)
            {
                rule.IsSelected = true;
            }
        }

        #endregion

    }
}
