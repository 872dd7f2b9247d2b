using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for RollingOffsets.xaml
    /// </summary>
    public partial class RollingOffsets : UserControl
    {
        public RollingOffsets()
        {
            InitializeComponent();
        }
    }
}
