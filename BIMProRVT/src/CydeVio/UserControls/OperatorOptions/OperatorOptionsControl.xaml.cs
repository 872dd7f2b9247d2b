/*
 * Code-behind for the operator options control, which takes its view model from the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CydeVio.UserControls.OperatorOptions
{
    /// <summary>
    /// Interaction logic for OperatorOptionsControl.xaml
    /// </summary>
    public partial class OperatorOptionsControl : UserControl
    {
        public OperatorOptions_VM ViewModel { get; set; }
        public OperatorOptionsControl()
        {
            InitializeComponent();
            // Read once here; it is null if the DataContext is not an OperatorOptions_VM at this
            // point, and it is not refreshed later.
            ViewModel = DataContext as OperatorOptions_VM;
        }
    }
}
