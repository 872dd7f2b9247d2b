/*
 * Code-behind for the rod coupler settings control, which merges the shared resource dictionary
 * before the XAML loads.
 */
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Views.GlobalSettings.Elements
{
    /// <summary>
    /// Interaction logic for RodCouplerControlsView.xaml
    /// </summary>
    public partial class RodCouplerControlsView : UserControl
    {
        public RodCouplerControlsView()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
