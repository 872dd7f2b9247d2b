
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for DuctStrapHangerView.xaml
    /// </summary>
    public partial class DuctStrapHangerView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view has no code-behind logic beyond loading its XAML.
        /// </summary>
        public DuctStrapHangerView()
        {
            this.InitializeComponent();
        }
    }
}
