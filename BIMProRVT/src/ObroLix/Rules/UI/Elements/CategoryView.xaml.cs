/*
 * Hosts the CategoryView layout and merges the BradeLia resource dictionary before
 * InitializeComponent, so the XAML's resource lookups can already reach its entries.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for CategoryView.xaml
    /// </summary>
    public partial class CategoryView : UserControl
    {
        public CategoryView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
