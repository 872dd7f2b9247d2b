using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for OverallRuns.xaml
    /// </summary>
    public partial class OverallRuns : UserControl
    {
        public OverallRuns()
        {
            InitializeComponent();
        }
    }
}
