/*
 * Builds the field-cut rules condition view, merging the BradeLia resource dictionary into it
 * before InitializeComponent loads its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for FieldCutRulesConditionView.xaml
    /// </summary>
    public partial class FieldCutRulesConditionView : UserControl
    {
        public FieldCutRulesConditionView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
