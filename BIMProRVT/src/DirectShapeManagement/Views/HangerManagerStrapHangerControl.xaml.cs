/*
 * WPF user control built in two steps: an extension call on the control, then loading of its XAML
 * markup.
 */
using System.Windows.Controls;
using DirectShapeManagement.Services;
using DirectShapeManagement.ViewModels;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for HangerManagerStrapHangerControl.xaml
    /// </summary>
    public partial class HangerManagerStrapHangerControl : UserControl
    {
        public HangerManagerStrapHangerControl()
        {
            // Must come before InitializeComponent, because any static resource reference in the
            // markup is resolved while it loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

    }
}
