/*
 * Revit-side hanger report dialog view model, adding initialization from a DirectShape and its
 * parameter view model.
 */
using Autodesk.Revit.DB;
using DirectShapeManagement.ViewModels;
using DirectShapeParameters;

namespace DirectShapeRevitManagement.ViewModel;

public interface IHangerReportDlg_RevitViewModel : IHangerReportDlg_ViewModel
{
    void InitializeViewModel(DirectShape directShape, HangerParameter_ViewModel parameterViewModel);
}
