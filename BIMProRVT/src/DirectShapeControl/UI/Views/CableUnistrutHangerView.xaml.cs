
/*
 * WPF user control code-behind; everything it shows is declared in the paired XAML.
 */
namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for CableUnistrutHangerView.xaml
    /// </summary>
    public partial class CableUnistrutHangerView : System.Windows.Controls.UserControl
    {
        public CableUnistrutHangerView()
        {
            // Builds the declared elements.
            this.InitializeComponent();
        }
    }
}
