/*
 * Code-behind for the spool sheet joint rule editor; it merges shared resources, then loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_JointRule.xaml
    /// </summary>
    public partial class SpoolSheet_JointRule : SpoolSheetTagRuleControl
    {
        public SpoolSheet_JointRule()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
