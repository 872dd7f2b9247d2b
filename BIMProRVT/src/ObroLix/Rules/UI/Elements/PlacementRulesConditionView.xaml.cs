/*
 * Builds the placement rules condition view, merging the BradeLia resource dictionary into it
 * before InitializeComponent loads its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for PlacementRulesConditionView.xaml
    /// </summary>
    public partial class PlacementRulesConditionView : UserControl
    {
        public PlacementRulesConditionView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
