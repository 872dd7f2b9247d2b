using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for HangerOptions.xaml
    /// </summary>
    public partial class HangerOptions : UserControl
    {
        public HangerOptions()
        {
            InitializeComponent();
        }
    }
}
