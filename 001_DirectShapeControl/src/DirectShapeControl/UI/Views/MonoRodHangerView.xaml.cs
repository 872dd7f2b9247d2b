using DirectShapeControl.Model.CableHangerSystems.Components.MonoCables;
using DirectShapeControl.Model.CableHangerSystems.Components;
using DirectShapeControl.Model.CableHangerSystems.Rods;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.CableHangerSystems.Components.MonoCables.MonoRodHangers;


namespace DirectShapeControl.UI.Views
{
    /// <summary>
    /// Interaction logic for MonoRodHangerView.xaml
    /// </summary>
    public partial class MonoRodHangerView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view has no code-behind logic beyond loading its XAML.
        /// </summary>
        public MonoRodHangerView()
        {
            this.InitializeComponent();
        }
    }
}
