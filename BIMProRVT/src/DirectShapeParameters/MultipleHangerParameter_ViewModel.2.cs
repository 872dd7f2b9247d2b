/*
 * Builds and compares the view model for a hanger with several rods, wires and support channel
 * tiers, reading its data from a Revit DirectShape. Create reads scalar properties through
 * PropDefs and HangerSettingsParameters and builds per-rod, per-wire and per-tier construction
 * rows. It then condenses those rows into bill-of-material totals inside a
 * MultipleHangerReportBody_ViewModel, which is kept in the inherited ReportBody. The copy
 * constructor and Clone duplicate this state, and GetValues appends the report's tabs to the base
 * tabs. Equals and GetHashCode extend the base comparison with the report and each hanger field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.ReportBody;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Clamps;
using HangerWorksPro_Revit.Settings;
using BradeLia.Core.General.Extensions.System_Classes_Extensions;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using ZalraVel.Excel;

namespace DirectShapeParameters
{
    [Serializable]
    public class MultipleHangerParameter_ViewModel : HangerParameter_ViewModel
    {
        #region Properties

        /// <summary>
        /// Like the other properties in this region, it keeps its value through the inherited Get
        /// and SetNotify helpers instead of a backing field. Hardware is text read from the shape,
        /// while HardwareQuantity and RodQuantity are counts.
        /// </summary>
        public String Hardware
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public Int32 HardwareQuantity
        {
            get { return Get<Int32>(); }
            set { SetNotify(value); }
        }

        public String Size
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public Int32 RodQuantity
        {
            get { return Get<Int32>(); }
            set { SetNotify(value); }
        }

        public String RodSize
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String SupportLength
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String RodLength
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String RodLengthExtension
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String UpperAttachment
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String SupportOffset
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        public String SupportExtensions
        {
            get { return Get<String>(); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// Typed view of the inherited ReportBody with no field of its own. The getter returns null
        /// when ReportBody holds some other type, and the private setter writes straight into
        /// ReportBody.
        /// </summary>
        public MultipleHangerReportBody_ViewModel ReportViewModel
        {
            get => ReportBody as MultipleHangerReportBody_ViewModel;
            private set => ReportBody = value;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Leaves every property at its default; Create fills the instance through an object
        /// initializer that depends on this constructor.
        /// </summary>
        public MultipleHangerParameter_ViewModel()
        {
            
        }

        /// <summary>
        /// The base constructor copies the shared hanger fields, then each field of this class is
        /// copied. The report body is built anew from the source's report, so the copy gets its own
        /// report object rather than the source's instance.
        /// </summary>
        public MultipleHangerParameter_ViewModel(MultipleHangerParameter_ViewModel viewModel) : base(viewModel)
        {
            Size = viewModel.Size;
            Hardware = viewModel.Hardware;
            HardwareQuantity = viewModel.HardwareQuantity;
            RodQuantity = viewModel.RodQuantity;
            RodSize = viewModel.RodSize;
            RodLength = viewModel.RodLength;
            RodLengthExtension = viewModel.RodLengthExtension;
            UpperAttachment = viewModel.UpperAttachment;
            SupportLength = viewModel.SupportLength;
            SupportOffset = viewModel.SupportOffset;
            SupportExtensions = viewModel.SupportExtensions;
            ReportViewModel = new MultipleHangerReportBody_ViewModel(viewModel.ReportViewModel);
        }

        #endregion

        #region HangerParameter_ViewModel

        /// <summary>
        /// Goes through the copy constructor, so the result keeps this concrete type even when
        /// called through the base type.
        /// </summary>
        public override HangerParameter_ViewModel Clone()
        {
            return new MultipleHangerParameter_ViewModel(this);
        }

        /// <summary>
        /// The hanger settings are read once and shared by the hardware, insulation and clamp
        /// bill-of-material steps. Channels, rods and wires are built before the view model because
        /// the report needs both those rows and the totals computed from them. Size and RodSize are
        /// double properties converted to fractional feet-inches text, while the rod and support
        /// lengths come through GetJoinedLengthParameter. Clamps receive the settings only when
        /// they implement IClampsOwner; otherwise they receive null.
        /// </summary>
        public static MultipleHangerParameter_ViewModel Create(DirectShape shape)
        {
            var settings = shape.GetHangerProperties();
            List<Construction_ChannelsSettings> channels = GetConstructionChannels(shape);
            List<Construction_RodsSettings> rods = GetConstructionRods(shape);
            List<Construction_WiresSettings> wires = GetConstructionWires(shape);
            var name = PropDefs.BIMPro.m_hanger_name.RetrieveProperty(shape).AsStringSafe();

            var packageName = PropDefs.BIMPro.m_package_name.RetrieveProperty(shape).AsStringSafe();
            var area = PropDefs.BIMPro.m_area.RetrieveProperty(shape).AsStringSafe();
            var type = PropDefs.BIMPro.m_hanger_type.RetrieveProperty(shape).AsStringSafe();
            var rodOverallSpan = PropDefs.BIMPro.m_hanger_rod_overall_span.RetrieveProperty(shape)
                .AsDoubleSafe().ConvertToFractionalFootInches();
            // The header carries name, description, package, area, type and overall rod span for
            // the report, and the view model's PackageName is copied from it.
            var reportHeader = new ReportHeader
            {
                Name = name,
                Description = PropDefs.BIMPro.m_hanger_description.RetrieveProperty(shape).AsStringSafe(),
                PackageName = packageName,
                Area = area,
                Type = type,
                RodOverallSpan = rodOverallSpan
            };

            return new MultipleHangerParameter_ViewModel
            {
                Id = shape.Id,
                DirectShape = shape,
                Name = name,
                Selected = false,
                PackageName = reportHeader.PackageName,
                Size = PropDefs.BIMPro.m_hanger_size.RetrieveProperty(shape)
                    .AsDoubleSafe().ConvertToFractionalFootInches(),
                Hardware = PropDefs.BIMPro.m_hanger_hardware.RetrieveProperty(shape).AsStringSafe(),
                HardwareQuantity = PropDefs.BIMPro.m_hanger_hardware_quantity.RetrieveProperty(shape).AsIntegerSafe(),
                RodQuantity = PropDefs.BIMPro.m_hanger_rod_quantity.RetrieveProperty(shape).AsIntegerSafe(),
                RodSize = PropDefs.BIMPro.m_hanger_rod_size.RetrieveProperty(shape).AsDoubleSafe()
                    .ConvertToFractionalFootInches(),
                RodLength = shape.GetJoinedLengthParameter(HangerSettingsParameters.Hangers_Rod_Length),
                RodLengthExtension =
                    shape.GetJoinedLengthParameter(HangerSettingsParameters.Hangers_Rod_Length_Extension),
                UpperAttachment = shape.GetJoinedParameter(HangerSettingsParameters.Hangers_Rod_Upper_Attachement),
                SupportLength = shape.GetJoinedLengthParameter(HangerSettingsParameters.Hanger_Support_Length),
                SupportOffset = shape.GetJoinedLengthParameter(HangerSettingsParameters.Hanger_Support_Offset),
                SupportExtensions = shape.GetJoinedLengthParameter(HangerSettingsParameters.Hanger_Support_Extension),
                ReportHeader = reportHeader,
                ReportViewModel = new MultipleHangerReportBody_ViewModel(settings.ClassHangerType)
                {
                    Channels = channels,
                    Rods = rods,
                    Wires = wires,
                    BillOfMaterial_BeamClamps = GetBillOfMaterialBeamClamps(shape),
                    BillOfMaterial_Channels = GetBillOfMaterialChannels(channels),
                    BillOfMaterial_Rods = GetBillOfMaterialRods(shape, rods),
                    BillOfMaterial_Wires = GetBillOfMaterialWires(shape, wires),
                    BillOfMaterial_Hardware = GetBillOfMaterialHardware(shape, settings),
                    BillOfMaterial_Insulation = GetBillOfMaterialInsulation(shape, settings),
                    BillOfMaterial_UpperAttachment = GetBillOfMaterialUpperAttachment(shape),
                    BillOfMaterial_WireLockingDevice = GetBillOfMaterialLockingDevice(shape),
                    BillOfMaterial_WireComponent = GetBillOfMaterialWireComponent(shape),
                    BillOfMaterial_Clamps = GetBillOfMaterialClamps(shape, settings as IClampsOwner),
                }
            };
        }

        /// <summary>
        /// Yields the base tab items first, then the report's items; ReportViewModel must be set,
        /// because its GetValues is called without a null check.
        /// </summary>
        public override IEnumerable<TabItem> GetValues()
        {
            return base.GetValues().Concat(ReportViewModel.GetValues());
        }

        /// <summary>
        /// Populated means a nonzero rod count, a non-null Size and a non-null Id; a hanger with
        /// RodQuantity 0 counts as not populated whatever else is set.
        /// </summary>
        public bool IsPopulated()
        {
            return RodQuantity != 0 &&
                   Size != null &&
                   Id != null;
        }

        /// <summary>
        /// True only when the other object is this type, the base fields match (with or without the
        /// name, as asked), both reports compare equal and every hanger field matches. A null
        /// ReportViewModel on this side gives false, because the null-conditional yields null
        /// rather than true. Strings are compared ordinally, and two nulls match.
        /// </summary>
        public override bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            return obj is MultipleHangerParameter_ViewModel x &&
                   base.Equals(obj, includeName) &&
                   ReportViewModel?.Equals(x.ReportViewModel) == true &&
                   string.Equals(Hardware, x.Hardware) &&
                   HardwareQuantity.Equals(x.HardwareQuantity) &&
                   string.Equals(RodLength, x.RodLength) &&
                   string.Equals(RodLengthExtension, x.RodLengthExtension) &&
                   RodQuantity.Equals(x.RodQuantity) &&
                   string.Equals(RodSize, x.RodSize) &&
                   string.Equals(UpperAttachment, x.UpperAttachment) &&
                   string.Equals(Size, x.Size) &&
                   string.Equals(SupportExtensions, x.SupportExtensions) &&
                   string.Equals(SupportOffset, x.SupportOffset) &&
                   string.Equals(SupportLength, x.SupportLength);
        }

        /// <summary>
        /// Includes the name, so it matches GetHashCode(true).
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(true);
        }

        /// <summary>
        /// XORs the base hash for the same includeName choice with the hash of this class's fields.
        /// </summary>
        public override int GetHashCode(bool includeName)
        {
            return base.GetHashCode(includeName) ^ GetMultipleHangerHashCode();
        }

        /// <summary>
        /// Each term in the chain is an int? that becomes null when its reference field is null, so
        /// ?? returns the term for the first non-null field in the listed order and ignores every
        /// later field.
        /// </summary>
        private int GetMultipleHangerHashCode()
        {
            unchecked
            {
                const int hash = 19;
                // 19 * 23 = 437. With ReportViewModel null and Hardware set, the result is 437 +
                // Hardware.GetHashCode(). HardwareQuantity and RodQuantity count only when
                // RodLength or RodSize is non-null, since XOR with a null int? is null. With all
                // fields null the result is 0, and unchecked lets the additions wrap instead of
                // throwing.
                return (hash * 23 + ReportViewModel?.GetHashCode())
                       ?? (hash * 23 + Hardware?.GetHashCode())
                       ?? ((hash * 23 + HardwareQuantity.GetHashCode()) ^ (hash * 23 + RodLength?.GetHashCode()))
                       ?? (hash * 23 + RodLengthExtension?.GetHashCode())
                       ?? ((hash * 23 + RodQuantity.GetHashCode()) ^ (hash * 23 + RodSize?.GetHashCode()))
                       ?? (hash * 23 + UpperAttachment?.GetHashCode())
                       ?? (hash * 23 + Size?.GetHashCode())
                       ?? (hash * 23 + SupportExtensions?.GetHashCode())
                       ?? (hash * 23 + SupportOffset?.GetHashCode())
                       ?? (hash * 23 + SupportLength?.GetHashCode())
                       ?? 0;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Builds one row per rod, numbered from 1, with the count taken from Hanger_Rod_Quantity;
        /// a count of 0 or less gives an empty list. Every rod gets the single rod size, while
        /// lengths, anchors, extensions and spans come from per-rod list parameters matched by
        /// position.
        /// </summary>
        private static List<Construction_RodsSettings> GetConstructionRods(DirectShape shape)
        {
            var rods = new List<Construction_RodsSettings>();
            var quantity = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Rod_Quantity).AsIntegerSafe();
            var rodSize = GetFractionalInchesFromDoubleParameter(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size));
            var rodLengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Length, LengthUnits.FractionalFootInches);
            var upperAttachmentDescriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name);
            var upperAttachments = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog);
            var extensions = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension, LengthUnits.FractionalFootInches);
            var rodSpans = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Span, LengthUnits.FractionalFootInches);
            // When a list is shorter than the count, ElementAtOrDefault gives null and the row
            // gets an empty string; for example, a quantity of 3 with two lengths leaves the third
            // rod's Length empty.
            for (var i = 0; i < quantity; i++)
                rods.Add(new Construction_RodsSettings
                {
                    Rod = i + 1,
                    Length = rodLengths.ElementAtOrDefault(i) ?? string.Empty,
                    Size = rodSize,
                    UpperAttachment = upperAttachments.ElementAtOrDefault(i) ?? string.Empty,
                    UpperAttachmentDescription = upperAttachmentDescriptions.ElementAtOrDefault(i) ?? string.Empty,
                    CenterRodSpan = rodSpans.ElementAtOrDefault(i) ?? string.Empty,
                    Extension = extensions.ElementAtOrDefault(i) ?? string.Empty,
                });
            return rods;
        }

        /// <summary>
        /// Builds one row per wire in the same way as the rods, numbered from 1, with missing list
        /// entries turned into empty strings. Unlike rods, each wire reads its size from its own
        /// entry Hanger_Toughwire_Size[i], so wires can differ in size.
        /// </summary>
        private static List<Construction_WiresSettings> GetConstructionWires(DirectShape shape)
        {
            var wires = new List<Construction_WiresSettings>();
            var quantity = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Wire_Quantity).AsIntegerSafe();
            var wireLengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Toughwire_Length, LengthUnits.FractionalFootInches);
            var upperAttachmentDescriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name);
            var upperAttachments = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog);
            var extensions = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension, LengthUnits.FractionalFootInches);
            var rodSpans = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Span, LengthUnits.FractionalFootInches);
            for (var i = 0; i < quantity; i++)
                wires.Add(new Construction_WiresSettings
                {
                    Wire = i + 1,
                    Length = wireLengths.ElementAtOrDefault(i) ?? string.Empty,
                    Size = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Size[i]).AsStringSafe(),
                    UpperAttachment = upperAttachments.ElementAtOrDefault(i) ?? string.Empty,
                    UpperAttachmentDescription = upperAttachmentDescriptions.ElementAtOrDefault(i) ?? string.Empty,
                });
            return wires;
        }

        /// <summary>
        /// Builds one row per support tier. The loop runs over the support lengths but stops at the
        /// number of trapezes in the settings. Each row lists the MEP elements the tier carries,
        /// its strut product and size, and its description, length, offset and two end extensions.
        /// Trapeze hanger settings also add a strut elevation and a detached-rod summary.
        /// </summary>
        private static List<Construction_ChannelsSettings> GetConstructionChannels(DirectShape shape)
        {
            var settings = HangerParametersUtils.GetHangerProperties(shape);
            var channels = new List<Construction_ChannelsSettings>();
            var names = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hanger_Support_Name);
            var descriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hanger_Support_Description);
            var lengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Support_Length, LengthUnits.FractionalFootInches);
            var offsets = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Support_Offset, LengthUnits.FractionalFootInches);
            var extensions = HangerSettingsParameters.GetHangerParameters(shape, HangerSettingsParameters.Hanger_Support_Extension);
            for (var i = 0; i < lengths.Count; ++i)
            {
                // The extension parameters for tier i; the first and second entries become
                // Extension1 and Extension2, and a missing group or entry yields an empty string.
                var exts = extensions.ElementAtOrDefault(i);
                var ass = new List<string>();
                // This type test sits inside the loop, so settings that are not an
                // ITrapezesClampsOwner make the method return an empty list on the first pass;
                // with no lengths the loop never runs and the list is also empty.
                if (!(settings is ITrapezesClampsOwner multiSettings))
                    return channels;

                // Once every trapeze has a row, extra support lengths are ignored; with 3 lengths
                // and 2 trapezes only tiers 1 and 2 are built. This also keeps i a valid index for
                // GetDetachedRodValue.
                if (i == multiSettings.Trapezes.Count)
                    break;

                var dash = multiSettings.Trapezes.ElementAtOrDefault(i);
                ass = dash?.MepIds?.ToList();
                // Falls back to the hanger-wide MEP ids when the tier has none of its own.
                if (ass.IsNullOrEmpty())
                    ass = settings.MepIds;
                // Ids that no longer resolve to an element are dropped. Each remaining element
                // becomes a label of diameter and family name, plus " - " and its insulation when
                // there is any, and identical labels are counted. GroupBy keeps first-seen order,
                // so labels A, B, A give "(2) A" and "(1) B", joined as "(2) A, (1) B".
                var mepElements = ass
                    .Select(mep => shape.Document.GetElement(mep))
                    .Where(el => el != null)
                    .Select(m =>
                    {
                        var val = GetDiameter(m) + " " + (m.Document.GetElement(m.GetTypeId()) as ElementType).FamilyName;
                        var insulation = GetInsulation(m);
                        if (!string.IsNullOrEmpty(insulation))
                            val += " - " + insulation;
                        return val;
                    })
                    .GroupBy(a => a).Select(a => $"({a.Count()}) {a.Key}");
                // Size and ChannelDepth both come from the tier's TierSize.ChannelDepth, but
                // ChannelDepth is filled only when the settings are MultiHangerSettings.
                var channel = new Construction_ChannelsSettings
                {
                    Tier = i + 1,
                    Product = GetStrut(multiSettings, i),
                    Size = GetStrutSize(multiSettings, i),
                    ChannelDepth = GetChannelDepth(settings, i),
                    Description = descriptions.ElementAtOrDefault(i) ?? string.Empty,
                    Length = lengths.ElementAtOrDefault(i) ?? string.Empty,
                    Offset = offsets.ElementAtOrDefault(i) ?? string.Empty,
                    Extension1 = GetFractionalInchesFromDoubleParameter(exts?.ElementAtOrDefault(0)),
                    Extension2 = GetFractionalInchesFromDoubleParameter(exts?.ElementAtOrDefault(1)),
                    AssociatedElements = string.Join(", ", mepElements)
                };
                // Only trapeze hanger settings carry the top elevation and rod list used here, so
                // StrutElevation and DetachedRod stay unset for any other settings type.
                if (settings is TrapezeHangerSettings trapSettings)
                {
                    var detachedRodMod = trapSettings.Trapezes.ElementAtOrDefault(i);
                    if (detachedRodMod != null)
                        channel.StrutElevation =
                            new Length(detachedRodMod.TopElevation, LengthUnits.FractionalFootInches)
                                .DisplayValue;
                    channel.DetachedRod = GetDetachedRodValue(trapSettings, i);
                }

                channels.Add(channel);
            }
            return channels;
        }

        /// <summary>
        /// A missing parameter or one without a value gives an empty string, so callers can pass an
        /// ElementAtOrDefault result directly; otherwise the double is formatted as fractional
        /// feet-inches.
        /// </summary>
        private static string GetFractionalInchesFromDoubleParameter(Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
                return string.Empty;

            return parameter.AsDoubleSafe().ConvertToFractionalFootInches();
        }

        /// <summary>
        /// Gives the tier's channel depth as length text. It returns an empty string when the
        /// settings are not MultiHangerSettings or when tierNum is past the last tier.
        /// </summary>
        private static string GetChannelDepth(HangerSettings settings, Int32 tierNum)
        {
            if (!(settings is MultiHangerSettings multiSettings))
                return string.Empty;

            var tier = multiSettings.Trapezes.ElementAtOrDefault(tierNum);

            if (tier == null)
                return string.Empty;

            return tier.TierSize.ChannelDepth.GetLength();
        }

        /// <summary>
        /// Same lookup as GetChannelDepth, reached through the ITrapezesClampsOwner interface; a
        /// missing tier gives an empty string.
        /// </summary>
        private static string GetStrutSize(ITrapezesClampsOwner settings, Int32 tierNum)
        {
            var tier = settings.Trapezes.ElementAtOrDefault(tierNum);

            if (tier == null)
                return string.Empty;

            return tier.TierSize.ChannelDepth.GetLength();
        }

        /// <summary>
        /// The description of the tier's Type, or an empty string when the index has no tier.
        /// </summary>
        private static string GetStrut(ITrapezesClampsOwner settings, int tierNum)
        {
            var tier = settings.Trapezes.ElementAtOrDefault(tierNum);

            if (tier == null)
                return string.Empty;

            return tier.Type.GetDescription();
        }

        /// <summary>
        /// Names the rods the trapeze does not cover: first those before its RodStart, then those
        /// from RodStart + RodCover on, one per line. trapezeIndex indexes Trapezes directly, so it
        /// must be in range. For example, with rods R1 to R4, RodStart 1 and RodCover 2, the result
        /// is R1, then R4 on the next line.
        /// </summary>
        private static string GetDetachedRodValue(TrapezeHangerSettings settings, int trapezeIndex)
        {
            var returnString = "";
            var totalRods = settings.Rods.Count;
            var end = settings.Trapezes[trapezeIndex].RodCover;

            // We don't need to display anything if all the rods are attached
            if (totalRods - end == 0) return "NA";

            returnString += GetBeginingDetachment(settings, trapezeIndex);
            returnString += GetEndingDetachment(settings, trapezeIndex);

            // Trim removes the newline left after the last name, so no trailing line break reaches
            // the report.
            return returnString.Trim('\n');
        }

        /// <summary>
        /// Each rod with an index below RodStart contributes its name and a newline; a RodStart of
        /// 0 gives an empty string.
        /// </summary>
        private static string GetBeginingDetachment(TrapezeHangerSettings settings, int trapezeIndex)
        {
            var nonConfirgurationValue = "";
            for (int i = 0; i < settings.Trapezes[trapezeIndex].RodStart; i++)
                nonConfirgurationValue += settings.Rods[i].Name + "\n";
            return nonConfirgurationValue;
        }

        /// <summary>
        /// Each rod from index RodStart + RodCover up to the last contributes its name and a
        /// newline; nothing is added when the trapeze reaches the last rod.
        /// </summary>
        private static string GetEndingDetachment(TrapezeHangerSettings settings, int trapezeIndex)
        {
            var nonConfirgurationValue = "";
            var totalRods = settings.Rods.Count;
            var tier = settings.Trapezes[trapezeIndex];
            var end = settings.Trapezes[trapezeIndex].RodCover;
            for (int i = tier.RodStart + end; i < totalRods; i++)
                nonConfirgurationValue += settings.Rods[i].Name + "\n";
            return nonConfirgurationValue;
        }

        /// <summary>
        /// A fabrication part with a non-empty insulation type reports its insulation thickness and
        /// its part name. A pipe reports the thickness and name of the first PipeInsulation found
        /// for it. Any other element, or a pipe with no insulation, gives an empty string, which
        /// the caller treats as no insulation.
        /// </summary>
        private static string GetInsulation(Element element)
        {
            var doc = element.Document;
            if (element is FabricationPart fab && fab.InsulationType != string.Empty)
                return fab.InsulationThickness.ConvertToFractionalFootInches() + " " + fab.Name;
            if (element is Pipe)
            {
                var insulations = InsulationLiningBase.GetInsulationIds(doc, element.Id)
                    .Select(id => doc.GetElement(id)).OfType<PipeInsulation>();
                var pipeInsulation = insulations?.FirstOrDefault();
                if (pipeInsulation != null)
                    return pipeInsulation.Thickness.ConvertToFractionalFootInches() + " " + pipeInsulation.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Diameter text for channel labels: a fabrication part's FreeSize with the diameter sign
        /// removed, a pipe's diameter in fractional feet-inches, or "0.0" for any other element.
        /// </summary>
        private static string GetDiameter(Element element)
        {
            if (element is FabricationPart fab)
                return fab.FreeSize.Replace("ø", "");
            if (element is Pipe pipe)
                return pipe.Diameter.ConvertToFractionalFootInches();
            return "0.0";
        }

        /// <summary>
        /// Totals support lengths per strut type and skips channels whose StrutType is null or
        /// empty; a null or empty input gives an empty list.
        /// </summary>
        private static List<BillOfMaterial_ChannelsSettings> GetBillOfMaterialChannels(List<Construction_ChannelsSettings> channels)
        {
            var returnChannels = new List<BillOfMaterial_ChannelsSettings>();

            if (channels.IsNullOrEmpty())return returnChannels;

            var grouped = channels.GroupBy(c => c.StrutType).Where(c => !string.IsNullOrEmpty(c.Key));

            foreach (var group in grouped)
            {
                var numItems = group.Count();
                // A lone channel keeps its length text as it is, with nothing parsed; groups of
                // two or more are summed below.
                if (numItems == 1)
                {
                    returnChannels.Add(new BillOfMaterial_ChannelsSettings
                    {
                        StrutType = group.Key,
                        TotalSupportLength = group.FirstOrDefault()?.Length ?? string.Empty
                    });
                    continue;
                }

                if (numItems <= 1) continue;

                // Empty lengths are skipped, so a group with lengths of 4 ft, 2 ft and an empty
                // entry totals 6 ft, shown in fractional feet-inches.
                var total = new Length(0, LengthUnits.FractionalFootInches, true);
                foreach (var c in @group)
                    if (!string.IsNullOrEmpty(c.Length))
                        total += new Length(c.Length, LengthUnits.FractionalFootInches, true);
                returnChannels.Add(new BillOfMaterial_ChannelsSettings
                {
                    StrutType = group.Key,
                    TotalSupportLength = total.DisplayValue
                });
            }

            return returnChannels;
        }

        /// <summary>
        /// Gives one row per distinct rod size holding the sum of that size's lengths. Every rod
        /// row from GetConstructionRods shares one size, so a non-empty list gives a single row;
        /// rods of 2, 3 and 4 ft give one total of 9 ft. An empty list gives no rows.
        /// </summary>
        private static List<BillOfMaterial_RodsSettings> GetBillOfMaterialRods(DirectShape shape, List<Construction_RodsSettings> rods)
        {
            var returnRods = new List<BillOfMaterial_RodsSettings>();

            var grouped = rods.GroupBy(r => r.Size);

            foreach (var group in grouped)
            {
                var total = new Length(LengthUnits.FractionalFootInches);
                foreach (var c in @group)
                    total += new Length(c.Length);
                returnRods.Add(new BillOfMaterial_RodsSettings
                {
                    RodSize = group.Key,
                    TotalRodLength = total.DisplayValue
                });
            }

            return returnRods;
        }

        /// <summary>
        /// Totals lengths the same way as the rods, keyed by wire size; since each wire reads its
        /// own size, wires of different sizes produce separate rows.
        /// </summary>
        private static List<BillOfMaterial_WiresSettings> GetBillOfMaterialWires(DirectShape shape, List<Construction_WiresSettings> wires)
        {
            var returnWires = new List<BillOfMaterial_WiresSettings>();

            var grouped = wires.GroupBy(r => r.Size);

            foreach (var group in grouped)
            {
                var total = new Length(LengthUnits.FractionalFootInches);
                foreach (var c in @group)
                    total += new Length(c.Length);
                returnWires.Add(new BillOfMaterial_WiresSettings
                {
                    WireSize = group.Key,
                    TotalWireLength = total.DisplayValue
                });
            }

            return returnWires;
        }

        #endregion
    }
}
