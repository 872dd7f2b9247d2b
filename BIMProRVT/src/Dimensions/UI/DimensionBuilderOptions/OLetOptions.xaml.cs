/*
 * Code-behind for an options panel; its constructor only loads the XAML layout.
 */
using BradeLia.Common.Enumerations;
using System.Windows.Controls;

namespace Dimensions.UI.DimensionBuilderOptions
{
    /// <summary>
    /// Interaction logic for OLetOptions.xaml
    /// </summary>
    public partial class OLetOptions : UserControl
    {
        public OLetOptions()
        {
            InitializeComponent();
        }
    }
}
