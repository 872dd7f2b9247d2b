/*
 * A card that embeds whatever options control the caller passes in.
 */
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows.Media.Effects;
using Dimensions.UI.DimensionBuilderOptions;
using Dimensions.UI;
using BradeLia.Net.Extensions.Primitives;
using System.Windows;

namespace Dimensions.UI
{
    /// <summary>
    /// Interaction logic for DimensionRule_Expanded_Linear.xaml
    /// </summary>
    public partial class DimensionRule_Expanded_Linear : UserControl
    {
        public DimensionRule_Expanded_Linear(UserControl dimensionBuilderOptionsControl)
        {
            InitializeComponent();


            // The control goes into row 1, column 0 of OptionContentGrid. It must not already have
            // a parent, because WPF allows an element only one logical parent.
            OptionContentGrid.Children.Add(dimensionBuilderOptionsControl);
            Grid.SetRow(dimensionBuilderOptionsControl, 1);
            Grid.SetColumn(dimensionBuilderOptionsControl, 0);
        }
    }
}
