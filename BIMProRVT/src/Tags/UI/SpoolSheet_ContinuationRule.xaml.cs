/*
 * Code-behind for the spool sheet continuation rule editor; it merges shared resources, then loads
 * its XAML.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_ContinuationRule.xaml
    /// </summary>
    public partial class SpoolSheet_ContinuationRule : SpoolSheetTagRuleControl
    {
        public SpoolSheet_ContinuationRule()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
