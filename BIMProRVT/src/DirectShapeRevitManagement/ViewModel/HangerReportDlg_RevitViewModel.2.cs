/*
 * Picks and fills the Revit report-dialog view model that matches a hanger's parameter view model.
 * The factory chooses a class from the runtime type name. The caller then passes the DirectShape
 * and the parameter view model to InitializeViewModel, which sets the header, body and frame. For
 * trapeze hangers it also builds trapeze settings from the shape's rule and properties. Rod
 * lengths from the report body are then copied into those settings by position.
 */
using DirectShapeManagement.Managements;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeManagement.ViewModels;
using DirectShapeParameters;
using DirectShapeRevitManagement.Utilities;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using System;
using System.Linq;

namespace DirectShapeRevitManagement.ViewModel
{
    public static class HangerReportDlg_RevitViewModel
    {
        public static IHangerReportDlg_RevitViewModel Create(HangerParameter_ViewModel parameterViewModel)
        {
            // The match is on the exact runtime class name. A subclass with a different name, even
            // one derived from a listed type, falls through to the exception.
            switch (parameterViewModel.GetType().Name)
            {
                case "MonoHangerParameter_ViewModel":
                    return new MonoHangerReportDlg_RevitViewModel();
                case "MultipleHangerParameter_ViewModel":
                    return new MultipleHangerReportDlg_RevitViewModel();
                case "TwoRodsSinglePipeHangerParameter_ViewModel":
                    return new TwoRodsSinglePipeHangerReportDlg_ViewModel();
                default:
                    throw new NotImplementedException("There is no hanger report view model for this type of parameter view model.");
            }
        }
    }

    public class MonoHangerReportDlg_RevitViewModel : MonoHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(DirectShape directShape,
                                        HangerParameter_ViewModel parameterViewModel)
        {
            // If the parameter view model is of another type, nothing is assigned and the dialog
            // keeps its defaults.
            if (parameterViewModel is MonoHangerParameter_ViewModel monoHangerViewModel)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(monoHangerViewModel.ReportHeader, true);
                BodyViewModel = monoHangerViewModel.ReportViewModel;
                FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);
            }
        }
    }

    public class MultipleHangerReportDlg_RevitViewModel : MultipleHangerReportDlg_ViewModel, IHangerReportDlg_RevitViewModel
    {
        public void InitializeViewModel(DirectShape directShape,
                                        HangerParameter_ViewModel parameterViewModel)
        {
            // The hanger type is read before the parameter type check, so it is computed even when
            // that check then fails.
            HangerTypes hangerType = DirectShapeControl.Utils.HangerUtils.GetHangerType(directShape);
         
            if (parameterViewModel is MultipleHangerParameter_ViewModel multipleHangerParamVM)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(multipleHangerParamVM.ReportHeader, false);
                BodyViewModel = multipleHangerParamVM.ReportViewModel;
                FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);

                // Non-trapeze hangers stop here with only the header, body and frame set.
                if (hangerType != HangerTypes.TRAPEZE)
                    return;

                DirectShapeControl.UI.ViewModel.TrapezeHangerViewModel trapezeViewModel = new DirectShapeControl.UI.ViewModel.TrapezeHangerViewModel();
                trapezeViewModel.Rule = DirectShapeControl.Utils.HangerUtils.GetRule(new System.Collections.Generic.List<DirectShape>() { directShape });
                trapezeViewModel.UpdateBySettings(new System.Collections.Generic.List<DirectShapeControl.Model.Hangers.HangerSettings>() { DirectShapeControl.Utils.HangerParametersUtils.GetHangerProperties(directShape) });
                ReportBodyViewModel.TrapezeHangerSettingsViewModel = GetTrapezeViewModel(trapezeViewModel, multipleHangerParamVM);
            }
        }
        protected static DirectShapeControl.UI.ViewModel.TrapezeHangerSettingsViewModel GetTrapezeViewModel(DirectShapeControl.UI.ViewModel.TrapezeHangerViewModel trapezeViewModel, 
                                                                                                            MultipleHangerParameter_ViewModel multipleHangerParamVM)
        {
            MultipleHangerReportBody_ViewModel reportBody = multipleHangerParamVM.ReportViewModel;

            // GetInstance gives one shared controller. UpdateData overwrites its data, so the
            // returned DataModel reflects the most recent call.
            DirectShapeControl.UI.ViewModel.Dialogs.TrapezeSettingsController settingsController = DirectShapeControl.UI.ViewModel.Dialogs.TrapezeSettingsController.GetInstance();

            // Trapezes are passed in descending TierName order. The rule's maximum vertical offset
            // is passed in decimal feet.
            settingsController.UpdateData(trapezeViewModel.Model.Rods, trapezeViewModel.Model.Trapezes.OrderByDescending(t => t.TierName).ToList(),
                                          trapezeViewModel.IsAutoFloorModeOff, trapezeViewModel.Rule.MaxVerticalOffset[BradeLia.Maths.Units.LengthUnits.DecimalFeet]);

            DirectShapeControl.UI.ViewModel.TrapezeHangerSettingsViewModel trapezeSettingsViewModel = settingsController.DataModel;

            var rodVMs = trapezeSettingsViewModel.RodsViewModel.Rods;
            var bIMPro_Rods = reportBody.Rods;

            // Rod lengths are matched by index. For example, with three rod view models and two
            // report rods, the first two get the report lengths. The third keeps its own, because
            // ElementAtOrDefault returns null past the end. Extra report rods are ignored.
            for (int i = 0; i < rodVMs.Count; i++)
            {
                var bimProRod = bIMPro_Rods.ElementAtOrDefault(i);
                if (bimProRod != null)
                    rodVMs[i].LengthLength = new BradeLia.Maths.Units.Length(bimProRod.Length);
            }
            return trapezeSettingsViewModel;
        }
    }
}
