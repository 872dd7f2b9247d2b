/*
 * Builds and compares the view model for a hanger DirectShape that carries several rods, wires and
 * channel tiers. Create reads the shape's parameters into flat string and int properties. It also
 * builds per-rod, per-wire and per-tier construction lists, rolls them up into bill-of-material
 * totals and places both in a MultipleHangerReportBody_ViewModel held as the report body. The copy
 * constructor, Clone, Equals and the hash code all rely on the same set of properties, so a new
 * property must be added to each of them to stay consistent. The static helpers are pure readers
 * of the shape and its hanger settings.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Clamps;
using HangerWorksPro_Revit.Settings;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;

namespace DirectShapeParameters
{
    /// <summary>
    /// The ViewModel for a Multiple Hanger DirectShapeParameter 
    /// </summary>
    [System.Serializable]
    public class MultipleHangerParameter_ViewModel : HangerParameter_ViewModel
    {
        /// <summary>
        /// Gets or sets the string "n/fl"
        /// Use this property to get and set the string "n/fl"
        /// </summary>
        public string Hardware 
        {
            // Backed by the base class's Get and SetNotify helpers, like every property below;
            // Create fills it with the shape's hardware parameter as a plain string.
            get { return Get(() => Hardware); }
            set { SetNotify(value, propertyName: nameof(Hardware)); }
        }

        /// <summary>
        /// Gets or sets the int "n/fl"
        /// Use this property to get and set the int "n/fl"
        /// </summary>
        public int HardwareQuantity
        {
            // Filled by Create through AsIntegerSafe, so it holds an int even when the shape
            // parameter cannot be read that way.
            get { return Get(() => HardwareQuantity); }
            set { SetNotify(value, propertyName: nameof(HardwareQuantity)); }
        }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public string Size
        {
            // Create stores the hanger size parameter already converted to a fractional foot-inch
            // string; IsPopulated treats a null value here as not populated.
            get { return Get(() => Size); }
            set { SetNotify(value, propertyName: nameof(Size)); }
        }

        /// <summary>
        /// Gets or sets the rod quantity.
        /// </summary>
        /// <value>
        /// The rod quantity.
        /// </value>
        public int RodQuantity
        {
            // A value of 0 makes IsPopulated return false.
            get { return Get(() => RodQuantity); }
            set { SetNotify(value, propertyName: nameof(RodQuantity)); }
        }

        /// <summary>
        /// Gets or sets the size of the rod.
        /// </summary>
        /// <value>
        /// The size of the rod.
        /// </value>
        public string RodSize
        {
            get { return Get(() => RodSize); }
            set { SetNotify(value, propertyName: nameof(RodSize)); }
        }

        /// <summary>
        /// Holds the support length values joined into one string by GetJoinedLengthParameter, in
        /// the same way as the other length properties filled by Create.
        /// </summary>
        public string SupportLength
        {
            get { return Get(() => SupportLength); }
            set { SetNotify(value, propertyName: nameof(SupportLength)); }
        }

        /// <summary>
        /// Gets or sets the length of the rod.
        /// </summary>
        /// <value>
        /// The length of the rod.
        /// </value>
        public string RodLength
        {
            get { return Get(() => RodLength); }
            set { SetNotify(value, propertyName: nameof(RodLength)); }
        }

        /// <summary>
        /// Gets or sets the rod length extension.
        /// </summary>
        /// <value>
        /// The rod length extension.
        /// </value>
        public string RodLengthExtension
        {
            get { return Get(() => RodLengthExtension); }
            set { SetNotify(value, propertyName: nameof(RodLengthExtension)); }
        }

        /// <summary>
        /// Gets or sets the upper attachment.
        /// </summary>
        /// <value>
        /// The upper attachment.
        /// </value>
        public string UpperAttachment
        {
            get { return Get(() => UpperAttachment); }
            set { SetNotify(value, propertyName: nameof(UpperAttachment)); }
        }

        /// <summary>
        /// Support Offset
        /// </summary>
        public string SupportOffset
        {
            get { return Get(() => SupportOffset); }
            set { SetNotify(value, propertyName: nameof(SupportOffset)); }
        }

        /// <summary>
        /// Support Extensions
        /// </summary>
        public string SupportExtensions
        {
            get { return Get(() => SupportExtensions); }
            set { SetNotify(value, propertyName: nameof(SupportExtensions)); }
        }

        /// <summary>
        /// The report body view model
        /// </summary>
        public MultipleHangerReportBody_ViewModel ReportViewModel
        {
            // The cast uses `as`, so this returns null whenever the base ReportBody holds some
            // other report type; GetValues and Equals both depend on it being this type.
            get { return ReportBody as MultipleHangerReportBody_ViewModel; }
            private set { ReportBody = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleHangerParameter_ViewModel"/> class.
        /// </summary>
        public MultipleHangerParameter_ViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleHangerParameter_ViewModel"/> class.
        /// </summary>
        /// <param name="shape">The shape.</param>
        public MultipleHangerParameter_ViewModel(DirectShape shape) : base(shape)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleHangerParameter_ViewModel"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public MultipleHangerParameter_ViewModel(MultipleHangerParameter_ViewModel viewModel) : base(viewModel)
        {
            // The base constructor copies the inherited state first; these lines then copy every
            // property that Equals and the hash code compare, so a copy compares equal to its
            // source.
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
            // The report body is rebuilt through its own copy constructor rather than shared, so
            // later edits to the clone's report do not reach the source.
            ReportViewModel = new MultipleHangerReportBody_ViewModel(viewModel.ReportViewModel);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override HangerParameter_ViewModel Clone()
        {
            // Delegates to the copy constructor, which keeps Clone and copying in step.
            return new MultipleHangerParameter_ViewModel(this);
        }

        /// <summary>
        /// Creates the specified shape.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public static MultipleHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
        {
            // The construction lists are built first because each is used twice: once as report
            // rows and once as input to the matching bill-of-material rollup.
            var channels = GetConstructionChannels(shape);
            var rods = GetConstructionRods(shape);
            var wires = GetConstructionWires(shape);

            // Size and RodSize are single doubles formatted as fractional foot-inches, while the
            // rod and support lengths, extensions, offsets and upper attachment may hold several
            // values joined into one string.
            var viewModel = new MultipleHangerParameter_ViewModel(shape)
            {
                Size = LengthUtils.ConvertToFractionalFootInches(PropDefs.BIMPro.m_hanger_size.RetrieveProperty(shape).AsDoubleSafe()),
                Hardware = PropDefs.BIMPro.m_hanger_hardware.RetrieveProperty(shape).AsStringSafe(),
                HardwareQuantity = PropDefs.BIMPro.m_hanger_hardware_quantity.RetrieveProperty(shape).AsIntegerSafe(),
                RodQuantity = PropDefs.BIMPro.m_hanger_rod_quantity.RetrieveProperty(shape).AsIntegerSafe(),
                RodSize = LengthUtils.ConvertToFractionalFootInches(PropDefs.BIMPro.m_hanger_rod_size.RetrieveProperty(shape).AsDoubleSafe()),
                RodLength = HangerSettingsParameters.GetJoinedLengthParameter(shape, HangerSettingsParameters.Hangers_Rod_Length),
                RodLengthExtension = HangerSettingsParameters.GetJoinedLengthParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension),
                UpperAttachment = HangerSettingsParameters.GetJoinedParameter(shape, HangerSettingsParameters.Hangers_Rod_Upper_Attachement),
                SupportLength = HangerSettingsParameters.GetJoinedLengthParameter(shape, HangerSettingsParameters.Hanger_Support_Length),
                SupportOffset = HangerSettingsParameters.GetJoinedLengthParameter(shape, HangerSettingsParameters.Hanger_Support_Offset),
                SupportExtensions = HangerSettingsParameters.GetJoinedLengthParameter(shape, HangerSettingsParameters.Hanger_Support_Extension)                
            };


            // Channels, rods and wires feed their own bill-of-material lists, while clamps are
            // read straight from the shape and the settings. If the settings do not implement
            // IClampsOwner, the `as` cast passes null.
            viewModel.ReportViewModel = new MultipleHangerReportBody_ViewModel(settings.ClassHangerType)
            {
                Channels = channels,
                Rods = rods,
                Wires = wires,
                BillOfMaterial_Channels = GetBillOfMaterialChannels(channels),
                BillOfMaterial_Rods = GetBillOfMaterialRods(shape, rods),
                BillOfMaterial_Wires = GetBillOfMaterialWires(shape, wires),
                BillOfMaterial_Clamps = GetBillOfMaterialClamps(shape, settings as IClampsOwner)
            };

            // Runs only after ReportViewModel is assigned, so it works on the report body that
            // holds the lists built above.
            viewModel.InitializeReportBody(shape,settings);

            return viewModel;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<ZalraVel.Excel.TabItem> GetValues()
        {
            // Base rows come first and the report rows follow; ReportViewModel must be non-null
            // here, or the call on it throws.
            return base.GetValues().Concat(ReportViewModel.GetValues());
        }

        /// <summary>
        /// Determines whether this instance is populated.
        /// </summary>
        /// <returns></returns>
        public bool IsPopulated()
        {
            // True only when all three hold: RodQuantity is nonzero, Size is not null and the
            // inherited Id is not null.
            return RodQuantity != 0 && Size != null && Id != null;
        }

        /// <summary>
        /// Determines wether the specific hanger is the same as this view model
        /// </summary>
        /// <param name="obj">The hanger to compare</param>
        /// <param name="includeName">The include name.</param>
        /// <returns>
        ///   <c>true</c> if the instance is equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            // Any other hanger type, including a base-class instance, never compares equal to this
            // one.
            if (!(obj is MultipleHangerParameter_ViewModel hanger)) return false;
            // The base comparison runs first and decides whether the name counts. A null
            // ReportViewModel on this side yields false, so two instances without a report body
            // never compare equal. Every string property is compared by value.
            return base.Equals(obj, includeName) 
                && (ReportViewModel?.Equals(hanger.ReportViewModel)??false) 
                && Hardware == hanger.Hardware 
                && HardwareQuantity == hanger.HardwareQuantity 
                && RodLength == hanger.RodLength 
                && RodLengthExtension == hanger.RodLengthExtension 
                && RodQuantity == hanger.RodQuantity 
                && RodSize == hanger.RodSize 
                && UpperAttachment == hanger.UpperAttachment 
                && Size == hanger.Size 
                && SupportExtensions == hanger.SupportExtensions
                && SupportOffset == hanger.SupportOffset 
                && SupportLength == hanger.SupportLength;
        }

        /// <summary>
        /// Gets a hash code for the current object
        /// </summary>
        public override int GetHashCode()
        {
            // The parameterless form always includes the name, which matches an Equals call made
            // with includeName set to true.
            return GetHashCode(true);
        }

        /// <summary>
        /// Gets a hash code for the current object
        /// </summary>
        /// <param name="includeName">Wether or not to include the name in the hash code calculation</param>
        public override int GetHashCode(bool includeName)
        {
            // Combines the inherited hash, which follows includeName, with the hash of this
            // class's own properties by XOR.
            return base.GetHashCode(includeName)
                ^ GetMultipleHangerHashCode();
        }

        /// <summary>
        /// Gets the hash code for the multiple hanger properties
        /// </summary>
        /// <returns></returns>
        private int GetMultipleHangerHashCode()
        {
            // unchecked lets the multiply-and-add arithmetic wrap on overflow instead of throwing,
            // even in a checked build.
            unchecked
            {
                var hash = 19;
                return hash * 23 + ReportViewModel?.GetHashCode()
                    ?? 0 ^ hash * 23 + Hardware?.GetHashCode()
                    ?? 0 ^ hash * 23 + HardwareQuantity.GetHashCode() ^ hash * 23 + RodLength?.GetHashCode()
                    ?? 0 ^ hash * 23 + RodLengthExtension?.GetHashCode()
                    ?? 0 ^ hash * 23 + RodQuantity.GetHashCode() ^ hash * 23 + RodSize?.GetHashCode()
                    ?? 0 ^ hash * 23 + UpperAttachment?.GetHashCode()
                    ?? 0 ^ hash * 23 + Size?.GetHashCode()
                    ?? 0 ^ hash * 23 + SupportExtensions?.GetHashCode()
                    ?? 0 ^ hash * 23 + SupportOffset?.GetHashCode()
                    ?? 0 ^ hash * 23 + SupportLength?.GetHashCode()
                    ?? 0;
            }
        }

        #region Static

        /// <summary>
        /// Gets the construction rods.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <returns></returns>
        private static List<Construction_RodsSettings> GetConstructionRods(DirectShape shape)
        {
            // One entry is built per rod, up to the rod quantity parameter, and each list is
            // indexed by rod position. A quantity of 0 or less leaves the list empty.
            var rods = new List<Construction_RodsSettings>();
            var quantity = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Rod_Quantity).AsIntegerSafe();
            // Rod size is read once and shared by every rod, unlike length, attachment, span and
            // extension, which are read per rod.
            var size = GetFractionalInchesFromDoubleParameter(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size));
            var lengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Length, LengthUnits.FractionalFootInches);
            var descriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name);
            // The anchor name list supplies UpperAttachmentDescription, while the catalog name
            // list supplies UpperAttachment.
            var attachments = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog);
            var extensions = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension, LengthUnits.FractionalFootInches);
            var spans = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hangers_Rod_Span, LengthUnits.FractionalFootInches);

            // Rods are numbered from 1. If the quantity exceeds a list's length,
            // ElementAtOrDefault returns null and the field becomes an empty string. For example,
            // with quantity 3 and two lengths, rod 3 gets Length "".
            for (var i = 0; i < quantity; i++)
            {
                rods.Add(new Construction_RodsSettings
                {
                    Rod = i+1,
                    Length = lengths.ElementAtOrDefault(i) ?? string.Empty,
                    Size = size,
                    UpperAttachment = attachments.ElementAtOrDefault(i) ?? string.Empty,
                    UpperAttachmentDescription = descriptions.ElementAtOrDefault(i) ?? string.Empty,
                    CenterRodSpan = spans.ElementAtOrDefault(i) ?? string.Empty,
                    Extension = extensions.ElementAtOrDefault(i) ?? string.Empty
                });
            }

            return rods;
        }

        /// <summary>
        /// Gets the construction wires.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <returns></returns>
        private static List<Construction_WiresSettings> GetConstructionWires(DirectShape shape)
        {
            var wires = new List<Construction_WiresSettings>();
            // Uses the wire quantity parameter as the count; like rods, a quantity of 0 or less
            // gives an empty list.
            var quantity = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Wire_Quantity).AsIntegerSafe();
            var lengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Toughwire_Length, LengthUnits.FractionalFootInches);
            var descriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name);
            var attachments = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog);
            // Unlike rods, each wire takes its own size from a per-wire list, so wires of
            // different sizes land in separate bill-of-material groups.
            var sizes = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hanger_Toughwire_Size);            

            for (var i = 0; i < quantity; i++)
            {
                // Numbering starts at 1 and a missing list entry becomes an empty string, matching
                // the rod rows.
                wires.Add(new Construction_WiresSettings
                {
                    Wire = i + 1,
                    Length = lengths.ElementAtOrDefault(i) ?? string.Empty,
                    Size = sizes.ElementAtOrDefault(i) ?? string.Empty,
                    UpperAttachment = attachments.ElementAtOrDefault(i) ?? string.Empty,
                    UpperAttachmentDescription = descriptions.ElementAtOrDefault(i) ?? string.Empty
                });
            }

            return wires;
        }

        /// <summary>
        /// Gets the construction channels.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <returns></returns>
        private static List<Construction_ChannelsSettings> GetConstructionChannels(DirectShape shape)
        {
            // The hanger settings read from the shape supply the trapeze tiers, the MEP ids and
            // the detached-rod data; the shape parameters supply names, lengths, offsets and
            // extensions.
            var settings = HangerParametersUtils.GetHangerProperties(shape);
            var channels = new List<Construction_ChannelsSettings>();
            var names = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hanger_Support_Name);
            var descriptions = HangerSettingsParameters.GetListOfStringParameters(shape, HangerSettingsParameters.Hanger_Support_Description);
            var unitLengths = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Support_Length, LengthUnits.FractionalFootInches);
            var unitOffsets = HangerSettingsParameters.GetListOfLengthParameters(shape, HangerSettingsParameters.Hanger_Support_Offset, LengthUnits.FractionalFootInches);
            // Each item here is itself a sequence of parameters for one tier, of which only the
            // first two are read as the tier's two extensions.
            var unitExtensions = HangerSettingsParameters.GetHangerParameters(shape, HangerSettingsParameters.Hanger_Support_Extension);
            // The loop runs once per support length value, so a shape with no lengths yields an
            // empty list without looking at the settings.
            for (var i = 0; i < unitLengths.Count; ++i)
            {
                var unitExtensionsParameter = unitExtensions.ElementAtOrDefault(i);

                var mepIds = new List<string>();
                // This test does not depend on i, so settings without trapezes return on the first
                // pass with an empty list.
                if (!(settings is ITrapezesClampsOwner trapezesSettings)) return channels;
                // Stops at the trapeze count, so the number of tiers is the smaller of the length
                // count and the trapeze count. For example, 3 lengths and 2 trapezes give tiers 1
                // and 2.
                if (i == trapezesSettings.Trapezes.Count) break;
                var trapeze = trapezesSettings.Trapezes.ElementAtOrDefault(i);

                mepIds = trapeze?.MepIds?.ToList();


                // A tier with no MEP ids of its own falls back to all MEP ids on the hanger
                // settings.
                if (mepIds.IsNullOrEmpty()) mepIds = settings.MepIds;
                // Each id is resolved with Document.GetElement by its unique id string, and
                // missing elements are dropped. Each element becomes "diameter family name", with
                // " - insulation" added when insulation text exists. Identical strings are grouped
                // and counted, so two matching pipes give "(2) ...". The query runs lazily when
                // string.Join enumerates it.
                var associatedElementMaterials = mepIds
                        .Select(mep => shape.Document.GetElement(mep))
                        .Where(el => el != null)
                        .Select(m => GetDiameter(m) + " " + (m.Document.GetElement(m.GetTypeId()) as ElementType).FamilyName
                            + (GetInsulation(m, LengthUnits.FractionalFootInches) is string str && !string.IsNullOrEmpty(str) ? " - " + str : ""))
                        .GroupBy(a => a)
                        .Select(a => $"({a.Count()}) {a.Key}");
                // Tier is 1-based. Product, Size and ChannelDepth come from the trapeze settings,
                // while description, length and offset come from the shape lists at the same
                // index, falling back to empty strings when missing.
                var channel = new Construction_ChannelsSettings
                {
                    Tier = i + 1,
                    Product = GetStrut(trapezesSettings, i),
                    Size = GetStrutSize(trapezesSettings, i),
                    ChannelDepth = GetChannelDepth(settings, i),
                    Description = descriptions.ElementAtOrDefault(i) ?? string.Empty,
                    Length = unitLengths.ElementAtOrDefault(i) ?? string.Empty,
                    Offset = unitOffsets.ElementAtOrDefault(i) ?? string.Empty,
                    Extension1 = GetFractionalInchesFromDoubleParameter(unitExtensionsParameter?.ElementAtOrDefault(0)),
                    Extension2 = GetFractionalInchesFromDoubleParameter(unitExtensionsParameter?.ElementAtOrDefault(1)),
                    AssociatedElements = string.Join(",\n", associatedElementMaterials)
                };
                // Strut elevation and detached rods are filled only for TrapezeHangerSettings;
                // other settings types leave those fields at their initial values.
                if (settings is TrapezeHangerSettings tSettings)
                {
                    var trapezeSettings = tSettings.Trapezes.ElementAtOrDefault(i);
                    if (trapezeSettings != null)
                    {
                        // The elevation is set only when a trapeze exists at this index; it is
                        // formatted as fractional foot-inches through Length.DisplayValue.
                        channel.StrutElevation = new Length(trapezeSettings.TopElevation, LengthUnits.FractionalFootInches).DisplayValue;
                    }

                    channel.DetachedRod = GetDetachedRodValue(tSettings, i);
                }
                channels.Add(channel);
            }

            return channels;
        }

        /// <summary>
        /// Converts a double revit parameter to a fractional feet inches string
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// </returns>
        private static string GetFractionalInchesFromDoubleParameter(Autodesk.Revit.DB.Parameter parameter)
        {
            // A null parameter or one without a value becomes an empty string, so callers can pass
            // ElementAtOrDefault results directly.
            return parameter == null || !parameter.HasValue ? string.Empty : LengthUtils.ConvertToFractionalFootInches(parameter.AsDoubleSafe());
        }

        /// <summary>
        /// Gets the channel depth.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="tierNum">The tier number.</param>
        /// <returns></returns>
        private static string GetChannelDepth(HangerSettings settings, int tierNum)
        {
            // Only MultiHangerSettings supply a channel depth; any other settings type gives an
            // empty string.
            var hangerSettings = settings as MultiHangerSettings;
            if (hangerSettings == null) return string.Empty;
            var trapeze = hangerSettings.Trapezes?.ElementAtOrDefault(tierNum);
            if (trapeze == null) return string.Empty;
            // The depth is taken from the tier's size definition and formatted by GetLength.
            return trapeze.TierSize.ChannelDepth.GetLength();
        }

        /// <summary>
        /// Gets the size of the strut.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="tierNum">The tier number.</param>
        /// <returns></returns>
        private static string GetStrutSize(ITrapezesClampsOwner settings, int tierNum)
        {
            // An index past the end, or a null Trapezes list, gives an empty string instead of
            // throwing.
            var trapeze = settings.Trapezes?.ElementAtOrDefault(tierNum);
            if (trapeze == null) return string.Empty;
            return trapeze.TierSize.ChannelDepth.GetLength();
        }

        /// <summary>
        /// Gets the strut.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="tierNum">The tier number.</param>
        /// <returns></returns>
        private static string GetStrut(ITrapezesClampsOwner settings, int tierNum)
        {
            // The product text is the description of the trapeze type, with an empty string when
            // there is no trapeze at this tier.
            var trapeze = settings.Trapezes?.ElementAtOrDefault(tierNum);
            if (trapeze == null) return string.Empty;
            return trapeze.Type.GetDescription();
        }

        /// <summary>
        /// Gets the detached rod value.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="tierIndex">Index of the tier.</param>
        /// <returns></returns>
        private static string GetDetachedRodValue(TrapezeHangerSettings settings, int tierIndex)
        {
            // Collects the names of rods that do not reach this tier, one name per line.
            var rodValue = "";

            //Foreach rod
            foreach (var rod in settings.Rods)
            {
                //If the rod doesn't cover every tier and the tier index is outside its start and cover
                if (rod.TierCover != settings.Trapezes.Count)
                {
                    // A rod spans the tier indices from TierStart up to but not including
                    // TierStart + TierCover. For example, with TierStart 0 and TierCover 2 the rod
                    // covers tiers 0 and 1, so for tier 2 the test 0 + 2 <= 2 holds and the rod is
                    // listed. A rod whose TierCover equals the trapeze count is never listed.
                    if (rod.TierStart > tierIndex || (rod.TierStart + rod.TierCover) <= tierIndex)
                    {
                        rodValue += $"{rod.Name}\n";
                    }
                }

            }

            // When no rod is listed, the result is "NA".
            if (rodValue.IsNullOrEmpty()) rodValue = "NA";
            // Trimming removes the trailing newline left by the last appended name.
            return rodValue.Trim('\n');
        }

        /// <summary>
        /// Gets the diameter as string.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private static string GetDiameter(Element element)
        {
            if (element is FabricationPart part)
            {
                // Fabrication parts report their size as free text; only the "ø" sign is stripped
                // and the rest is kept as-is.
                return part.FreeSize.Replace("ø", "");
            }

            if (element is Autodesk.Revit.DB.Plumbing.Pipe pipe)
            {
                // Pipes use their numeric Diameter, formatted as fractional foot-inches.
                return LengthUtils.ConvertToFractionalFootInches(pipe.Diameter);
            }

            // Any other element type is labelled "0.0" in the associated-elements text.
            return "0.0";
        }
        #endregion

        #region BillOfMaterial

        /// <summary>
        /// Creates the bill of material settings from associated channels
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <returns></returns>
        private static List<BillOfMaterial_ChannelsSettings> GetBillOfMaterialChannels(List<Construction_ChannelsSettings> channels)
        {
            // A null or empty channel list yields an empty bill of material.
            var outList = new List<BillOfMaterial_ChannelsSettings>();

            if (!channels.IsNullOrEmpty())
            {
                // Channels are grouped by StrutType, and groups with a null or empty key are left
                // out of the bill entirely.
                foreach (var channelGroup in channels.GroupBy(c => c.StrutType).Where(c => !string.IsNullOrEmpty(c.Key)))
                {
                    var count = channelGroup.Count();

                    // A single channel keeps its length string exactly as stored, with no parsing
                    // or reformatting.
                    if (count == 1)
                    {
                        outList.Add(new BillOfMaterial_ChannelsSettings
                        {
                            StrutType = channelGroup.Key,
                            TotalSupportLength = channelGroup.FirstOrDefault()?.Length ?? string.Empty
                        });
                    }
                    else if (count > 1)
                    {
                        // Several channels are summed as fractional foot-inch Lengths, skipping
                        // empty length strings. For example, 2 ft and 1 ft 6 in give 3 ft 6 in,
                        // shown in the Length display format.
                        var totalLength = new Length(0, LengthUnits.FractionalFootInches);

                        foreach (var channel in channelGroup)
                        {
                            if (!string.IsNullOrEmpty(channel.Length))
                            {
                                totalLength += new Length(channel.Length, LengthUnits.FractionalFootInches);
                            }
                        }

                        outList.Add(new BillOfMaterial_ChannelsSettings
                        {
                            StrutType = channelGroup.Key,
                            TotalSupportLength = totalLength.DisplayValue
                        });
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// Creates the bill of the material for used rods.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="rods">The rods.</param>
        /// <returns></returns>
        private static List<BillOfMaterial_RodsSettings> GetBillOfMaterialRods(DirectShape shape, List<Construction_RodsSettings> rods)
        {
            // Produces one entry per distinct rod size. Since Create gives all rods one shared
            // size, this is usually a single entry, and an empty rod list gives an empty result.
            var outList = new List<BillOfMaterial_RodsSettings>();

            foreach (var rodGroup in rods.GroupBy(r => r.Size))
            {
                var totalLength = new Length(LengthUnits.FractionalFootInches);

                foreach (var rod in rodGroup)
                {
                    // Unlike the channel rollup, empty length strings are not skipped here; every
                    // rod's Length string goes through the Length constructor.
                    totalLength += new Length(rod.Length);
                }

                outList.Add(new BillOfMaterial_RodsSettings
                {
                    RodSize = rodGroup.Key,
                    TotalRodLength = totalLength.DisplayValue
                });
            }

            return outList;
        }

        /// <summary>
        /// Creates the bill of the material for used wires.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="wires">The wires.</param>
        /// <returns></returns>
        private static List<BillOfMaterial_WiresSettings> GetBillOfMaterialWires(DirectShape shape, List<Construction_WiresSettings> wires)
        {
            // Produces one entry per distinct wire size, each with the summed length of the wires
            // of that size; an empty wire list gives an empty result.
            var outList = new List<BillOfMaterial_WiresSettings>();

            foreach (var rodGroup in wires.GroupBy(r => r.Size))
            {
                var totalLength = new Length(LengthUnits.FractionalFootInches);

                foreach (var rod in rodGroup)
                {
                    // As with rods, every wire length string goes into the sum, including empty
                    // ones.
                    totalLength += new Length(rod.Length);
                }

                outList.Add(new BillOfMaterial_WiresSettings
                {
                    WireSize = rodGroup.Key,
                    TotalWireLength = totalLength.DisplayValue
                });
            }

            return outList;
        }
        #endregion
    }
}
