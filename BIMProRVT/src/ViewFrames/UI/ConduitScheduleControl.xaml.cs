using System.Windows.Controls;

namespace ViewFrames.UI
{
    /// <summary>
    /// Interaction logic for ConduitScheduleControl.xaml
    /// </summary>
    public partial class ConduitScheduleControl : UserControl
    {
        /// <summary>
        /// The XAML binds one row to each of the six bend-type properties of its DataContext.
        /// </summary>
        public ConduitScheduleControl()
        {
            InitializeComponent();
        }
    }
}
