
/*
 * Code-behind that only loads the control's XAML markup.
 */
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for SplitRingStrapHangerView.xaml
    /// </summary>
    public partial class SplitRingStrapHangerView : System.Windows.Controls.UserControl
    {
        public SplitRingStrapHangerView()
        {
            // Without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
