/*
 * Code-behind for the rod coupler controls user control; it only merges the BradeLia resource
 * dictionary and loads its XAML.
 */
using DirectShapeControl.UI.ViewModel.GlobalSettings;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.GlobalSettings.Elements
{
    /// <summary>
    /// Логика взаимодействия для RodCouplerControlsView.xaml
    /// </summary>
    public partial class RodCouplerControlsView : UserControl
    {
        public RodCouplerControlsView()
        {
            // Merged before InitializeComponent so the XAML can resolve those resources while
            // loading.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
