using Dimensions.Common.Interfaces;
using ObroLix.BIMPro.UI.UserControls.SharedRules;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ValueConverters = EvteRex.Extensions.ValueConverters;

namespace Dimensions.UI
{
    /// <summary>
    /// Interaction logic for DimensionRule_Collapsed_Angular.xaml
    /// </summary>
    public partial class DimensionRule_Collapsed_Angular : UserControl
    {
        public DimensionRule_Collapsed_Angular()
        {
            InitializeComponent();
        }
    }
}
