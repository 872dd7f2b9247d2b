/*
 * View model for a strap hanger's parameters that adds a strap report body to the base hanger view
 * model. Create reads the shape's hanger parameters into one fabrication strap row and one
 * bill-of-materials strap row and stores them in the base ReportBody. It then runs the base
 * InitializeReportBody. Equality and hashing combine the base result with the report body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Models.Settings.Straps;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Settings;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using EvteRex;
using BradeLia.UI.Extensions;
using ZalraVel.Excel;

namespace DirectShapeParameters
{
    [Serializable]
    public class StrapHangerParameter_ViewModel : HangerParameter_ViewModel
    {
        /// <summary>
        /// Typed view of the base ReportBody; it reads as null when ReportBody holds some other
        /// report type.
        /// </summary>
        public new StrapHangerReportBody_ViewModel ReportViewModel
        {
            get => ReportBody as StrapHangerReportBody_ViewModel;
            private set => ReportBody = value;
        }

        public override bool IsSheetAvaliable => false;

        public StrapHangerParameter_ViewModel() { }

        public StrapHangerParameter_ViewModel(DirectShape shape) : base(shape) { }

        public StrapHangerParameter_ViewModel(StrapHangerParameter_ViewModel viewModel) : base(viewModel)
        {
            // A new report body is built from the source's, so the copy does not hold the same
            // report object.
            ReportViewModel = new StrapHangerReportBody_ViewModel(viewModel.ReportViewModel);
        }

        public override HangerParameter_ViewModel Clone() => new StrapHangerParameter_ViewModel(this);

        public static StrapHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
        {
            var hanger = new StrapHangerParameter_ViewModel(shape)
            {
                ReportViewModel = new StrapHangerReportBody_ViewModel(settings.ClassHangerType)
                {
                    Straps = GetFabricationStraps(shape, settings),
                    BillOfMaterial_Straps = GetBOMStraps(shape, settings)
                }
            };
            // The report body is set in the initializer above, before InitializeReportBody runs
            // with the shape and settings.
            hanger.InitializeReportBody(shape, settings);
            return hanger;
        }

        public override IEnumerable<TabItem> GetValues()
        {
            // The base view model's tabs come first, followed by the report body's tabs.
            return base.GetValues().Concat(ReportViewModel.GetValues());
        }

        public override bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            if (!(obj is StrapHangerParameter_ViewModel state))
                return false;
            // A null report body on this instance makes the result false, because null == true is
            // false.
            return base.Equals(obj, includeName) && ReportViewModel?.Equals(state.ReportViewModel) == true;
        }

        public override int GetHashCode() => GetHashCode(true);

        public override int GetHashCode(bool includeName)
        {
            int hashCode = 19;
            int? baseHash = new int?(base.GetHashCode(includeName));
            int? reportHash = ReportViewModel?.GetHashCode();
            // With report hash 100 and base hash 7: 19*23 + 100 = 537, and 7 XOR 537 = 542.
            int? reportPart = reportHash.HasValue ? new int?(hashCode * 23 + reportHash.GetValueOrDefault()) : new int?();
            int? combinedHash = reportPart.HasValue ? new int?(baseHash.GetValueOrDefault() ^ reportPart.GetValueOrDefault()) : new int?();
            // A null report body makes the whole hash 0, discarding the base hash.
            return combinedHash.GetValueOrDefault();
        }

        private static List<BillOfMaterial_StrapSettings> GetBOMStraps(DirectShape shape, HangerSettings settings)
        {
            // Half-strap settings count as two straps; every other settings type counts as one.
            var quantity = GetStrapsQuantity(settings);

            var gauge = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Part_Gauge);
            // Total strap length is read as a double and formatted as fractional feet and inches.
            var length = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Total_Strap_Length);

            var result = new List<BillOfMaterial_StrapSettings>
            {
                new BillOfMaterial_StrapSettings
                {
                    Quantity = quantity,
                    Gauge = gauge.AsStringSafe(),
                    Length = LengthUtils.ConvertToFractionalFootInches(length.AsDoubleSafe())
                }
            };

            return result;
        }

        private static List<Fabrication_StrapsSettings> GetFabricationStraps(DirectShape shape, HangerSettings settings)
        {
            var type = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Type);
            // The part gauge parameter read here is shown as the strap description.
            var description = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Part_Gauge);

            var result = new List<Fabrication_StrapsSettings>
            {
                new Fabrication_StrapsSettings
                {
                    Type = type.AsStringSafe(),
                    Size = HangerSettingsParameters.GetHangerSize(shape),
                    Description = description.AsStringSafe(),
                    AssociatedElements = GetAssociatedElements(shape, settings)
                }
            };

            return result;
        }

        private static int GetStrapsQuantity(HangerSettings settings) => settings is HalfStrapHangerSettings ? 2 : 1;
    }
}
