/*
 * Code-behind for the expanded card view of an attachment rule; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for HangerAttachmentRules_ExpandedCard.xaml
    /// </summary>
    public partial class HangerAttachmentRules_ExpandedCard : UserControl
    {
        public HangerAttachmentRules_ExpandedCard()
        {
            InitializeComponent();
        }
    }
}
