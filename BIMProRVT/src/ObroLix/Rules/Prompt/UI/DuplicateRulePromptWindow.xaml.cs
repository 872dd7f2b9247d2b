/*
 * Builds the duplicate-rule prompt window, merging the BradeLia resource dictionary into it before
 * InitializeComponent loads the XAML.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.Rules.Prompt.UI
{
    /// <summary>
    /// Interaction logic for DuplicateRulePromptWindow.xaml
    /// </summary>
    public partial class DuplicateRulePromptWindow : BIMProWindow
    {
        public DuplicateRulePromptWindow()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
