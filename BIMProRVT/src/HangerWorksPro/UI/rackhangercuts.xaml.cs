using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for RackHangerCuts.xaml
    /// </summary>
    public partial class RackHangerCuts : UserControl
    {
        /// <summary>
        /// Its XAML holds only an empty grid, so it renders nothing.
        /// </summary>
        public RackHangerCuts()
        {
            InitializeComponent();
        }
    }
}
