using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.Settings
{
    /// <summary>
    /// Window of the advanced trapeze hanger settings; TrapezeSettingsController sets its data
    /// context and opens and closes it.
    /// </summary>
    public partial class TrapezeHangerSettingsWindow : BIMProWindow
    {
        public TrapezeHangerSettingsWindow()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
