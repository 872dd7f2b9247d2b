/*
 * Code-behind for a hanger spacing window that does nothing beyond merging the shared BradeLia
 * resource dictionary before loading its XAML.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.Rules
{
    /// <summary>
    /// Interaction logic for EditHangerSpacingWindow.xaml
    /// </summary>
    public partial class EditHangerSpacingWindow : BIMProWindow
    {

        public EditHangerSpacingWindow()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
