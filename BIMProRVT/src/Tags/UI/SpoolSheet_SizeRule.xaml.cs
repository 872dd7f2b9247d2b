/*
 * Code-behind for the spool sheet size rule editor; shared resources are merged before its XAML
 * loads.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;
using Tags.UI.ViewModel;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_SizeRule.xaml
    /// </summary>
    public partial class SpoolSheet_SizeRule : SpoolSheetTagRuleControl
    {
        public SpoolSheet_SizeRule()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
