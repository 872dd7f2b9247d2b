/*
 * Code-behind for a WPF user control. Its constructor only loads the XAML and adds no behaviour.
 */
using DirectShapeControl.Model.Anchors;


namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for MonoRodHangerView.xaml
    /// </summary>
    public partial class MonoRodHangerView : System.Windows.Controls.UserControl
    {
        public MonoRodHangerView()
        {
            this.InitializeComponent();
        }
    }
}
