/*
 * Collapsed card that GetCollapsedCard returns for rules implementing IDimensionOptions_Linear;
 * its content is defined in the paired XAML.
 */
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using BradeLia.Common.Interfaces;
using System.Windows;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using Dimensions.DimensionRules;
using Dimensions;
using System.Runtime.CompilerServices;
using BradeLia.UI.Extensions;

namespace Dimensions.UI
{
    /// <summary>
    /// Interaction logic for DimensionRule_Collapsed_Linear.xaml
    /// </summary> 
    public partial class DimensionRule_Collapsed_Linear : UserControl
    {
        public DimensionRule_Collapsed_Linear()
        {
            // Creates the elements declared in the XAML, so any code that uses named elements must
            // come after this call.
            InitializeComponent();
        }

    }


}
