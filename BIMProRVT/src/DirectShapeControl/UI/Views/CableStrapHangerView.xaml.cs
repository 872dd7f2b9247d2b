
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for CableStrapHangerView.xaml
    /// </summary>
    public partial class CableStrapHangerView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view has no code-behind logic beyond loading its XAML.
        /// </summary>
        public CableStrapHangerView()
        {
            this.InitializeComponent();
        }
    }
}
