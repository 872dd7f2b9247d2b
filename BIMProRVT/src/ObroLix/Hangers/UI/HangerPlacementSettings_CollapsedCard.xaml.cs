/*
 * Collapsed card view of a hanger placement rule; the code only loads its XAML.
 */
using System.Windows.Controls;

namespace ObroLix.Hangers.UI
{
    public partial class HangerPlacementSettings_CollapsedCard : UserControl
    {
        public HangerPlacementSettings_CollapsedCard()
        {
            InitializeComponent();
        }
    }
}
