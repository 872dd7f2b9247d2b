/*
 * Shows a hanger report in a window. The constructor makes the given view model the data context
 * and merges a shared resource dictionary before it builds the markup. The four button handlers
 * pass zoom and fit requests, with sender and arguments unchanged, to the hangerReportContent
 * element declared in that markup.
 */
using System.Windows;
using System.Windows.Controls;
using DirectShapeManagement.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for HangerReportDlg.xaml
    /// </summary>
    public partial class HangerReportDlg : BIMProWindow
    {
        private IHangerReportDlg_ViewModel _viewModel;

        public HangerReportDlg(IHangerReportDlg_ViewModel hangerReportDlgViewModel)
        {
            _viewModel = hangerReportDlgViewModel;
            DataContext = _viewModel;
            
            // Merging before InitializeComponent lets static resource references in the markup
            // resolve while it is parsed.
            WPFExtensions.MergeBradeLiaResourceDictionary(this);

            InitializeComponent();
        }

        private void zoomIn(object sender, RoutedEventArgs e)
        {
            hangerReportContent.ZoomIn(sender, e);
        }

        private void zoomOut(object sender, RoutedEventArgs e)
        {
            hangerReportContent.ZoomOut(sender, e);
        }

        private void fitHeightContent(object sender, RoutedEventArgs e)
        {
            hangerReportContent.FitHeightContent(sender, e);
        }

        private void fitWidthContent(object sender, RoutedEventArgs e)
        {
            hangerReportContent.FitWidthContent(sender, e);
        }
    }
}
