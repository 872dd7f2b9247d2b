using System.Windows.Controls;

namespace ViewFrames.UI
{
    /// <summary>
    /// Interaction logic for TemplateScheduleControl.xaml
    /// </summary>
    public partial class TemplateScheduleControl : UserControl
    {
        /// <summary>
        /// Shows one bend schedule row; the position box is enabled only while Place on Sheet is
        /// checked.
        /// </summary>
        public TemplateScheduleControl()
        {
            InitializeComponent();


        }
    }
}
