using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for RollingOffsets.xaml
    /// </summary>
    public partial class RollingOffsets : UserControl
    {
        /// <summary>
        /// The XAML declares only an empty radioButtonPanel, so any options shown here must be
        /// added to that panel in code.
        /// </summary>
        public RollingOffsets()
        {
            InitializeComponent();
        }
    }
}
