/*
 * Code-behind for the prompt about manually moved hangers, which loads the shared resource
 * dictionary before InitializeComponent builds the window.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.Windows;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    /// <summary>
    /// Interaction logic for ManuallyMovedHangersPrompt.xaml
    /// </summary>
    public partial class ManuallyMovedHangersPrompt : BIMProWindow
    {
        public ManuallyMovedHangersPrompt()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
