/*
 * Code-behind for the manually moved hangers prompt window; it merges the BradeLia resources and
 * then loads its XAML.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    /// <summary>
    /// Логика взаимодействия для ManuallyMovedHangersPrompt.xaml
    /// </summary>
    public partial class ManuallyMovedHangersPrompt : BIMProWindow
    {
        public ManuallyMovedHangersPrompt()
        {
            // Must come before InitializeComponent so the XAML can resolve these resources.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
