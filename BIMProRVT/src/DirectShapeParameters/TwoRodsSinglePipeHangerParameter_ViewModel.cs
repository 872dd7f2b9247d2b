/*
 * View model for a two-rod, single-pipe hanger's parameters that adds a report body with
 * beam-clamp, rod, wire, hanger and construction sections to the base hanger view model. Create
 * fills most sections from the shape's hanger parameters and the construction section from the
 * settings' MEP elements. It then runs the base InitializeReportBody. The rod and wire sections
 * read only the first entry of each indexed parameter name. Equality and hashing combine the base
 * result with the report body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Settings;
using HangerWorksPro_Revit.Settings;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using EvteRex;
using BradeLia.UI.Extensions;

namespace DirectShapeParameters
{
    internal class TwoRodsSinglePipeHangerParameter_ViewModel : HangerParameter_ViewModel
    {
        /// <summary>
        /// Typed view of the base ReportBody; it is null when ReportBody holds another report type.
        /// </summary>
        public new TwoRodsSinglePipeHangerReportBody_ViewModel ReportViewModel
        {
            get => ReportBody as TwoRodsSinglePipeHangerReportBody_ViewModel;
            private set => ReportBody = value;
        }

        public override bool IsSheetAvaliable => false;

        public TwoRodsSinglePipeHangerParameter_ViewModel() { }

        public TwoRodsSinglePipeHangerParameter_ViewModel(DirectShape shape) : base(shape) { }

        public TwoRodsSinglePipeHangerParameter_ViewModel(TwoRodsSinglePipeHangerParameter_ViewModel viewModel) : base(viewModel)
        {
            // A new report body is built from the source's, so the copy does not share the report
            // object.
            ReportViewModel = new TwoRodsSinglePipeHangerReportBody_ViewModel(viewModel.ReportViewModel);
        }

        public override HangerParameter_ViewModel Clone() => new TwoRodsSinglePipeHangerParameter_ViewModel(this);

        public static TwoRodsSinglePipeHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
        {
            var hanger = new TwoRodsSinglePipeHangerParameter_ViewModel(shape)
            {
                ReportViewModel = new TwoRodsSinglePipeHangerReportBody_ViewModel
                {
                    BillOfMaterial_BeamClamps = GetBillOfMaterialBeamClamps(shape),
                    BillOfMaterial_Rods = GetRodsReportBody(shape),
                    Wires = GetWiresReportBody(shape),
                    Hanger = GetHangersReportBody(shape),
                    Construction = GetConstructionReportBody(shape, settings)
                }
            };
            // Runs after all report sections have been set in the initializer above.
            hanger.InitializeReportBody(shape, settings);
            return hanger;
        }

        public override int GetHashCode() => GetHashCode(true);

        public override bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            if (!(obj is TwoRodsSinglePipeHangerParameter_ViewModel state))
                return false;
            // False when this instance's report body is null, because null == true is false.
            return base.Equals(obj, includeName) && this.ReportViewModel?.Equals(state.ReportViewModel) == true;
        }

        public override int GetHashCode(bool includeName)
        {
            int hashCode = 19;
            int? baseHash = new int?(base.GetHashCode(includeName));
            int? reportHash = ReportViewModel?.GetHashCode();
            // Report hash 100 and base hash 7 give 19*23 + 100 = 537, then 7 XOR 537 = 542; a null
            // report body yields 0.
            int? reportPart = reportHash.HasValue ? new int?(hashCode * 23 + reportHash.GetValueOrDefault()) : new int?();
            int? combinedHash = reportPart.HasValue ? new int?(baseHash.GetValueOrDefault() ^ reportPart.GetValueOrDefault()) : new int?();
            return combinedHash.GetValueOrDefault();
        }

        private static List<BillOfMaterial_RodsSettings> GetRodsReportBody(DirectShape shape)
        {
            var result = new List<BillOfMaterial_RodsSettings>();

            // Only index 0 of the anchor, rod length and extension name arrays is read, so at most
            // one rod row is produced.
            var rodSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size);
            var anchorName = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
            var totalRodLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length[0]);
            var rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);

            // A missing or valueless rod size means no rod row, and the list is returned empty
            // rather than null.
            if (rodSize == null || !rodSize.HasValue)
                return result;

            // Rod size, total length and extension are each converted from the stored double to
            // fractional inches.
            result.Add(new BillOfMaterial_RodsSettings
            {
                RodAnchorDescription = anchorName.AsStringSafe(),
                RodSize = LengthUtils.ConvertTo(rodSize.AsDoubleSafe(), LengthUnits.FractionalInches),
                TotalRodLength = LengthUtils.ConvertTo(totalRodLength.AsDoubleSafe(), LengthUnits.FractionalInches),
                RodExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), LengthUnits.FractionalInches)
            });

            return result;
        }

        private static List<BillOfMaterial_WiresMonoSettings> GetWiresReportBody(DirectShape shape)
        {
            var result = new List<BillOfMaterial_WiresMonoSettings>();

            var toughwireSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);

            // A toughwire size that is missing or has no value leaves the wire list empty.
            if (toughwireSize == null || !toughwireSize.HasValue)
                return result;

            result.Add(new BillOfMaterial_WiresMonoSettings
            {
                WireSize = toughwireSize.AsStringSafe(),
                TotalWireLength = LengthUtils.ConvertToFractionalInches(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Length[0]).AsDoubleSafe()),
                WireExtension = LengthUtils.ConvertToFractionalInches(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]).AsDoubleSafe())
            });

            return result;
        }

        private static List<BillOfMaterial_HangerMonoSettings> GetHangersReportBody(DirectShape shape)
        {
            return new List<BillOfMaterial_HangerMonoSettings>
            {
                new BillOfMaterial_HangerMonoSettings
                {
                    // There is always exactly one hanger row, holding the type text and the size
                    // from HangerSettingsParameters.GetHangerSize.
                    HangerType = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Type).AsStringSafe(),
                    HangerSize = HangerSettingsParameters.GetHangerSize(shape)
                }
            };
        }

        private static List<Construction_MonoSettings> GetConstructionReportBody(DirectShape shape, HangerSettings settings)
        {
            // MEP ids that resolve to no element are dropped. Each remaining element becomes a
            // title made of its diameter and type family name, with its fractional-inch insulation
            // appended after a dash when present.
            var constructionSetting = settings.MepIds.Select(mep => shape.Document.GetElement(mep)).Where(el => el != null).Select(m =>
            {
                var title = GetDiameter(m) + " " + (m.Document.GetElement(m.GetTypeId()) as ElementType).FamilyName;
                var insulation = GetInsulation(m, LengthUnits.FractionalInches);
                if (!string.IsNullOrEmpty(insulation))
                    title = $"{title} - {insulation}";
                return title;
            }).GroupBy(a => a).Select(a => $"({a.Count()}) {a.Key}");

            // Identical titles are counted in first-seen order, and each row is prefixed with its
            // count; rows are joined by a comma and a line break. For example, titles A, A, B
            // become (2) A, then a line break, then (1) B. With no MEP elements the text is empty.
            return new List<Construction_MonoSettings>
            {
                new Construction_MonoSettings
                {
                    AssociatedElements =  string.Join(",\n", constructionSetting)
                }
            };
        }

        private static string GetDiameter(Element element)
        {
            // Fabrication parts use their FreeSize text with the diameter sign removed, pipes
            // format their Diameter, and any other element gives the literal 0.0.
            if (element is FabricationPart part)
                return part.FreeSize.Replace("ø", "");
            if (element is Autodesk.Revit.DB.Plumbing.Pipe pipe)
                return GetDisplayValueInFractionalInches(pipe.Diameter);

            return "0.0";
        }

        private static string GetDisplayValueInFractionalInches(double value)
        {
            // The value is converted to fractional inches and wrapped in a new Length of that unit
            // only to obtain its display text.
            return new Length(new Length(value).ConvertTo(LengthUnits.FractionalInches), LengthUnits.FractionalInches).DisplayValue;
        }
    }
}
