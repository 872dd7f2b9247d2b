using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.Settings
{
    /// <summary>
    /// Dialog that picks what a hanger rod attaches to; RodAttachmentSettingsController sets its
    /// data context and shows it.
    /// </summary>
    public partial class HangerRodAttachmentDlg : BIMProWindow
    {
        public HangerRodAttachmentDlg()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
