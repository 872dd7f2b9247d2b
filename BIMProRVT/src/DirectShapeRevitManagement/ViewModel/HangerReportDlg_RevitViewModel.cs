/*
 * Builds the Revit report dialog view model for a hanger. Create picks the concrete class from the
 * runtime type of the parameter view model. The caller then passes a DirectShape and the same
 * parameter view model to InitializeViewModel to fill the header, body and frame. For a trapeze
 * hanger, the multiple-rod variant also rebuilds the trapeze settings from the shape's rule and
 * properties through TrapezeSettingsController. It then overrides the rod lengths with the values
 * held in the report.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.ViewModels.HangerManagerBody;
using DirectShapeParameters;
using DirectShapeRevitManagement.Utilities;
using HangerWorksPro_Revit.Settings;
using System;
using System.Linq;

namespace DirectShapeRevitManagement.ViewModel
{
    public static class HangerReportDlg_RevitViewModel
    {
        /// <summary>
        /// Checks run in order, so a type matching more than one test gets the first match. A null
        /// argument fails every is test, and then the GetType call in the exception message throws
        /// NullReferenceException.
        /// </summary>
        public static IHangerReportDlg_RevitViewModel Create(HangerParameter_ViewModel parameterViewModel)
        {
            if (parameterViewModel is MonoHangerParameter_ViewModel)
            {
                return new MonoHangerReportDlg_RevitViewModel();
            }
            else if (parameterViewModel is MultipleHangerParameter_ViewModel)
            {
                return new MultipleHangerReportDlg_RevitViewModel();
            }
            else if (parameterViewModel is TwoRodsSinglePipeHangerParameter_ViewModel)
            {
                return new TwoRodsSinglePipeHangerReportDlg_RevitViewModel();
            }
            else if (parameterViewModel is StrapHangerParameter_ViewModel)
            {
                return new StrapHangerReportDlg_RevitViewModel();
            }

            throw new NotImplementedException($"There is no hanger report view model for this type of parameter view model: {parameterViewModel.GetType().Name}");
        }
    }

    public class MonoHangerReportDlg_RevitViewModel : MonoHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(Autodesk.Revit.DB.DirectShape directShape, HangerParameter_ViewModel parameterViewModel)
        {
            // A parameter view model of any other type leaves the dialog's view models unset, with
            // no error.
            if (parameterViewModel is MonoHangerParameter_ViewModel monoHangerParamVM)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(monoHangerParamVM.ReportHeader, true);
                BodyViewModel = monoHangerParamVM.ReportViewModel;
                FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);
            }
        }
    }

    public class MultipleHangerReportDlg_RevitViewModel : MultipleHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(Autodesk.Revit.DB.DirectShape directShape, HangerParameter_ViewModel parameterViewModel)
        {
            // The hanger type is read from the shape itself, not from the parameter view model,
            // and is only consulted after the header, body and frame are set.
            HangerTypes type = HangerUtils.GetHangerType(directShape);
            if (parameterViewModel is MultipleHangerParameter_ViewModel multipleHangerParamVM)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(multipleHangerParamVM.ReportHeader, false);
                BodyViewModel = multipleHangerParamVM.ReportViewModel;
                FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);

                // Non-trapeze multiple hangers stop here, with no trapeze settings view model.
                if (type != HangerTypes.TRAPEZE)
                {
                    return;
                }

                TrapezeHangerViewModel trapezeViewModel = new TrapezeHangerViewModel();
                // The rule and the hanger properties are each taken from a one-element list
                // holding only this shape.
                trapezeViewModel.Rule = HangerUtils.GetRule(new System.Collections.Generic.List<Autodesk.Revit.DB.DirectShape>() { directShape });
                trapezeViewModel.UpdateBySettings(new System.Collections.Generic.List<DirectShapeControl.Model.Hangers.HangerSettings>() { HangerParametersUtils.GetHangerProperties(directShape) });
                ReportBodyViewModel.TrapezeHangerSettingsViewModel = GetTrapezeViewModel(trapezeViewModel, multipleHangerParamVM);
            }
        }

        /// <summary>
        /// Feeds the controller with the model's rods, its trapezes ordered by TierName descending,
        /// the auto-floor flag and the rule's maximum vertical offset in decimal feet. It takes the
        /// controller's resulting DataModel and then replaces rod lengths with those stored in the
        /// report.
        /// </summary>
        protected static TrapezeHangerSettingsViewModel GetTrapezeViewModel(TrapezeHangerViewModel trapezeViewModel, MultipleHangerParameter_ViewModel multipleHangerParamVM)
        {
            MultipleHangerReportBody_ViewModel reportVM = multipleHangerParamVM.ReportViewModel;
            TrapezeSettingsController trapezeSettingsController = TrapezeSettingsController.GetInstance();
            trapezeSettingsController.UpdateData(trapezeViewModel.Model.Rods,
                trapezeViewModel.Model.Trapezes.OrderByDescending(t => t.TierName).ToList(),
                trapezeViewModel.IsAutoFloorModeOff,
                trapezeViewModel.Rule.MaxVerticalOffset[BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
            TrapezeHangerSettingsViewModel reportTrapezeVM = trapezeSettingsController.DataModel;

            System.Collections.Generic.List<RodViewModel> rodViewModels = reportTrapezeVM.RodsViewModel.Rods;
            System.Collections.Generic.List<Construction_RodsSettings> rods = reportVM.Rods;
            // Rods are paired by index. With 3 rod view models and 2 report rods,
            // ElementAtOrDefault returns null for index 2, so the third rod keeps the controller's
            // length, and any extra report rods are ignored.
            for (int i = 0; i < rodViewModels.Count; i++)
            {
                Construction_RodsSettings rod = rods.ElementAtOrDefault(i);
                if (rod != null)
                {
                    rodViewModels[i].LengthLength = new BradeLia.Maths.Units.Length(rod.Length);
                }
            }

            return reportTrapezeVM;
        }
    }

    public class StrapHangerReportDlg_RevitViewModel : StrapHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(Autodesk.Revit.DB.DirectShape directShape, HangerParameter_ViewModel parameterViewModel)
        {
            // The strap dialog sets no frame view model, and its body goes to ReportBodyViewModel
            // rather than BodyViewModel.
            if (parameterViewModel is StrapHangerParameter_ViewModel strapHangerParamVM)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(strapHangerParamVM.ReportHeader, true);
                ReportBodyViewModel = strapHangerParamVM.ReportViewModel;
            }
        }
    }
}
