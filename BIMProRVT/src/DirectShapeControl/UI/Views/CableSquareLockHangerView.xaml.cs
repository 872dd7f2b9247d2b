
/*
 * Code-behind of a WPF user control whose content is declared in its XAML.
 */
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for CableSquareLockHangerView.xaml
    /// </summary>
    public partial class CableSquareLockHangerView : System.Windows.Controls.UserControl
    {
        public CableSquareLockHangerView()
        {
            // Loads the XAML content into the control.
            this.InitializeComponent();
        }
    }
}
