/*
 * Collapsed card that GetCollapsedCard returns for IDimensionOptions_Angular rules; its layout
 * comes from the XAML markup.
 */
using Dimensions.Common.Interfaces;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace Dimensions.UI
{
    /// <summary>
    /// Interaction logic for DimensionRule_Collapsed_Angular.xaml
    /// </summary>
    public partial class DimensionRule_Collapsed_Angular : UserControl
    {
        public DimensionRule_Collapsed_Angular()
        {
            // Builds the controls declared in the XAML; without it the card is empty.
            InitializeComponent();
        }
    }
}
