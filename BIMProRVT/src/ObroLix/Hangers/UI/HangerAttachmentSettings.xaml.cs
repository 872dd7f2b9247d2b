/*
 * A WPF user control for hanger attachment settings; its only code loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for HangerAttachmentSettings.xaml
    /// </summary>
    public partial class HangerAttachmentSettings : UserControl
    {
        public HangerAttachmentSettings()
        {
            InitializeComponent();
        }
    }
}
