/*
 * Code-behind for a card whose checkbox handlers set whether a bound automation rule takes its
 * source data from values after the command or before it. Both handlers ignore senders that are
 * not checkboxes, and checkboxes whose data context is not a DataMapperAutomationRule.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF;
using BradeLia.UI.Extensions;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;

namespace ObroLix.DrawingAndProductivity.UI
{
    public partial class DataMapperAutomationCollapsedCard : UserControl
    {
        public DataMapperAutomationCollapsedCard()
        {
            InitializeComponent();
        }

        private void UsePostCommandValues(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb)
            {
                if (!(cb.DataContext is DataMapperAutomationRule rule)) return;
                // The flag is set without reading IsChecked, so the XAML event wired to this
                // handler decides when it applies.
                rule.SourceDataUsesPostCommandValues = true;
            }
        }

        private void UsePreCommandValues(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb)
            {
                if (!(cb.DataContext is DataMapperAutomationRule rule)) return;
                rule.SourceDataUsesPostCommandValues = false;
            }
        }
    }

}
