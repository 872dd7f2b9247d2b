using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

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
    }
}
