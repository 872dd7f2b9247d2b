/*
 * Code-behind for the collapsed view of a quick tag rule, which only loads shared resources and
 * its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using DragEventArgs = System.Windows.DragEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for QuickTagCollapsed.xaml
    /// </summary>
    public partial class QuickTagCollapsed: UserControl
    {
        public QuickTagCollapsed()
        {
            // Merged before InitializeComponent so resource references in the XAML resolve while
            // it is parsed.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
