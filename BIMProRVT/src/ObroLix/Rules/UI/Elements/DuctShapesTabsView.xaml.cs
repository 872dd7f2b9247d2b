/*
 * Builds the duct-shapes tabs view, merging the BradeLia resource dictionary into it before
 * InitializeComponent loads its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for DuctShapesTabsView.xaml
    /// </summary>
    public partial class DuctShapesTabsView : UserControl
    {
        public DuctShapesTabsView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
