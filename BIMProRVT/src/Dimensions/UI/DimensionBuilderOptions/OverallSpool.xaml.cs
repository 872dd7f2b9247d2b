using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for OverallSpool.xaml
    /// </summary>
    public partial class OverallSpool : UserControl
    {
        public OverallSpool()
        {
            InitializeComponent();
        }
    }
}
