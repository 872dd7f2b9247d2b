using ObroLix.BIMPro.UI.UserControls.SharedRules;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using ValueConverters = EvteRex.Extensions.ValueConverters;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using BradeLia.Common.Interfaces;
using System.Windows;
using Newtonsoft.Json;
using BIMPro.UI.UserControls.SharedEngine;
using System.Windows.Media.Animation;
using Dimensions.DimensionRules;
using Dimensions;
using BradeLia.Net.Extensions.Collections.Generic;
using System.Runtime.CompilerServices;
using EvteRex.Extensions;

namespace Dimensions.UI
{
    /// <summary>
    /// Interaction logic for DimensionRule_Collapsed_Linear.xaml
    /// </summary> 
    public partial class DimensionRule_Collapsed_Linear : UserControl
    {
        public DimensionRule_Collapsed_Linear()
        {
            InitializeComponent();
        }

    }


}
