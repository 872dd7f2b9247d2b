
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for CableAnchorsView.xaml
    /// </summary>
    public partial class CableAnchorsView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view has no code-behind logic beyond loading its XAML.
        /// </summary>
        public CableAnchorsView()
        {
            this.InitializeComponent();
        }
    }
}
