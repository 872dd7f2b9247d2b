/*
 * Code-behind for the spool sheet cut and material rule editor; shared resources are merged before
 * the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_CutAndMaterialRule.xaml
    /// </summary>
    public partial class SpoolSheet_CutAndMaterialRule : SpoolSheetTagRuleControl
    {
        public SpoolSheet_CutAndMaterialRule()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
