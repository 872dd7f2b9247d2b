/*
 * A user control whose only code merges a shared resource dictionary into itself before building
 * its markup, so the markup can resolve those resources.
 */
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for TrapezeHangerReport.xaml
    /// </summary>
    public partial class TrapezeHangerReport : UserControl
    {
        public TrapezeHangerReport()
        {
            WPFExtensions.MergeBradeLiaResourceDictionary(this);
            InitializeComponent();
        }
    }
}
