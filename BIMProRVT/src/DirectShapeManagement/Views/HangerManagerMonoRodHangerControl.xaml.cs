/*
 * WPF user control whose constructor sets up the control and then loads its XAML-defined content.
 */
using System.Windows.Controls;
using DirectShapeManagement.Services;
using DirectShapeManagement.ViewModels;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for HangerManagerMonoRodHangerControl.xaml
    /// </summary>
    public partial class HangerManagerMonoRodHangerControl : UserControl
    {
        public HangerManagerMonoRodHangerControl()
        {
            // Called before InitializeComponent, so its setup is already on the control while the
            // XAML loads.
            this.MergeBradeLiaResourceDictionary(); 
            InitializeComponent();
        }
    }
}
