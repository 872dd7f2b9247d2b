/*
 * User control code-behind that only merges the shared BradeLia resource dictionary, then loads
 * the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.Rules
{
    /// <summary>
    /// Interaction logic for TierStrutAttachmentSettings.xaml
    /// </summary>
    public partial class TierStrutAttachmentSettings : UserControl
    {
        public TierStrutAttachmentSettings()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

    }
}
