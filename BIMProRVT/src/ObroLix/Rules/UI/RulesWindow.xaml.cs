using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.Rules.UI
{
    /// <summary>
    /// Interaction logic for RulesWindow.xaml
    /// </summary>
    public partial class RulesWindow : BIMProWindow
    {
        public RulesWindow()
        {
            // Merging before InitializeComponent lets the window's XAML find the shared resources.
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        /// <summary>
        /// A rule's name box and check box take the click that would select its row, so the row
        /// is selected when focus enters it: the card beside the list shows the selected rule.
        /// </summary>
        private void RuleItem_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((ListBoxItem)sender).IsSelected = true;
        }
    }
}
