/*
 * Code-behind for a WPF user control, which applies the extension setup when built and then builds
 * the XAML content.
 */
using DirectShapeManagement.Services;
using DirectShapeManagement.ViewModels;
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeManagement.Views
{
    public partial class HangerManagerMultipleRodHangerControl : UserControl
    {
        public HangerManagerMultipleRodHangerControl()
        {
            // Order matters, because lookups made during InitializeComponent see only what is
            // already set up on the control.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
