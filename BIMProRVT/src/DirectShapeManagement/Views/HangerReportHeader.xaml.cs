/*
 * Code-behind for the hanger report header view, which pulls in shared BradeLia styles.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for HangerReportHeader.xaml
    /// </summary>
    public partial class HangerReportHeader : BIMProUserControl
    {
        public HangerReportHeader()
        {
            // Merged before InitializeComponent so the XAML can find these resources while it
            // loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
    }
}
