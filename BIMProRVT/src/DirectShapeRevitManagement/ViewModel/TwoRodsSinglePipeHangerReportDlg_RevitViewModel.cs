/*
 * Fills a report view model's header, body and frame: the header and body come from a two-rod
 * single-pipe hanger parameter view model, and the frame is derived from a Revit DirectShape.
 */
using Autodesk.Revit.DB;
using DirectShapeManagement.ViewModels;
using DirectShapeParameters;
using DirectShapeRevitManagement.Utilities;

namespace DirectShapeRevitManagement.ViewModel
{
    public class TwoRodsSinglePipeHangerReportDlg_RevitViewModel : TwoRodsSinglePipeHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(DirectShape directShape, HangerParameter_ViewModel parameterViewModel)
        {
            // A null or differently typed parameter view model leaves all three properties
            // unchanged.
            if (parameterViewModel is TwoRodsSinglePipeHangerParameter_ViewModel twoRodsSinglePipeHangerParameterViewModel)
            {
                this.HeaderViewModel = new HangerReportHeader_ViewModel(twoRodsSinglePipeHangerParameterViewModel.ReportHeader, true);
                this.ReportBodyViewModel = twoRodsSinglePipeHangerParameterViewModel.ReportViewModel;
                // The frame is the only part taken from the DirectShape itself.
                this.FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);
            }
        }
    }
}
