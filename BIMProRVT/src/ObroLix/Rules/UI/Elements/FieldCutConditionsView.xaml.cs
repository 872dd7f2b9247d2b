/*
 * Builds the field-cut conditions view, merging the BradeLia resource dictionary into it before
 * InitializeComponent loads its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for FieldCutConditionsView.xaml
    /// </summary>
    public partial class FieldCutConditionsView : UserControl
    {
        public FieldCutConditionsView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
