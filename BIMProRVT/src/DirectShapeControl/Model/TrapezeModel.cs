/*
 * Describes one tier of a trapeze hanger as a bindable view model that round-trips through
 * Newtonsoft.Json: its type, channel size, elevations, offsets, rod layout, hardware names and
 * combine and split bookkeeping. Default-value attributes decide which members are dropped on
 * write and which are filled in on read. ProcessVariesParameters replaces placeholder values with
 * those of an older model. The comparison helpers test two tiers for matching structure within
 * tolerance E. The geometry helpers turn channel depth, type and inversion into a total height and
 * attachment distances.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeModel;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using static DirectShapeControl.Static.Constants.Geometry;
using static DirectShapeControl.Static.Constants.Geometry.Trapeze;

namespace DirectShapeControl.Model
{
    public partial class TrapezeModel : ViewModelBase, IWasherStyled
    {
        /// <summary>
        /// Newtonsoft serializes this public field like a property. It has no DefaultValue
        /// attribute, so Ignore drops it on write whenever it is 0.
        /// </summary>
        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public double ChannelDepth;

        /// <summary>
        /// IsInvertible and IsDoubleSided are exact opposites. DoubleStrut and StrongBack are
        /// double-sided and not invertible, and every other type, VARIES included, is invertible.
        /// Both derive from Type, so neither is serialized.
        /// </summary>
        [JsonIgnore]
        public bool IsInvertible
            => Type != TrapezeHangerTierTypes.DoubleStrut && Type != TrapezeHangerTierTypes.StrongBack;

        [JsonIgnore]
        public bool IsDoubleSided
            => Type == TrapezeHangerTierTypes.DoubleStrut || Type == TrapezeHangerTierTypes.StrongBack;

        public virtual double Offset { get; set; }

        [DefaultValue(0d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual double TopElevation { get; set; }

        [DefaultValue(0d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual double BotElevation { get; set; }

        /// <summary>
        /// The JSON default is -1, but the CLR default of an unset property is 0. An object
        /// restored from JSON without this key is populated with -1 on reading.
        /// </summary>
        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                      NullValueHandling = NullValueHandling.Ignore)]
        public double LeftOffset { get; set; }

        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                      NullValueHandling = NullValueHandling.Ignore)]
        public double RightOffset { get; set; }

        /// <summary>
        /// On read a missing key becomes 2, and a width of exactly 2 is omitted on write. The
        /// parameterless constructor, however, leaves the width at 0.
        /// </summary>
        [DefaultValue(2d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual double TrapezeWidth { get; set; }

        [DefaultValue("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual string TierName { get; set; }

        /// <summary>
        /// Ignore only affects writing, so a Strut value is dropped from the JSON. On read a
        /// missing key leaves whatever the parameterless constructor set; the value is not taken
        /// from this attribute.
        /// </summary>
        [DefaultValue(TrapezeHangerTierTypes.Strut)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual TrapezeHangerTierTypes Type { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual IEnumerable<string> MepIds { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public virtual ChannelSize TierSize { get; set; } = new ChannelSize();

        /// <summary>
        /// Unlike LeftOffset, RodCover and RodStart use Ignore rather than IgnoreAndPopulate. A
        /// value of -1 is dropped on write, and a missing key then reads back as 0, so -1 does not
        /// survive a round trip.
        /// </summary>
        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual int RodCover { get; set; }

        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual int RodStart { get; set; }

        /// <summary>
        /// False and null are both omitted on write, so either reads back as null. The geometry
        /// code tests with == true or != true, so null acts like false there.
        /// HasSameChannelStructure compares with ==, so null and false count as different there.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                      NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsInverted { get; set; }

        /// <summary>
        /// A missing key is filled with Square Washer on read. The parameterless constructor alone
        /// leaves HangerWasher null; HangerNut behaves the same way with Hex Nut.
        /// </summary>
        [DefaultValue("Square Washer")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
            NullValueHandling = NullValueHandling.Ignore)]
        public string HangerWasher { get; set; }

        [DefaultValue("Hex Nut")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
            NullValueHandling = NullValueHandling.Ignore)]
        public string HangerNut { get; set; }

        /// <summary>
        /// Starts as a new instance so SetupDefaultCombineInfo can dereference it. The full
        /// constructor overwrites it with its argument, even when that argument is null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public virtual TierCombineInfo TierCombineInfo { get; set; } = new TierCombineInfo();

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public virtual TierSplitInfo TierSplitInfo { get; set; } = new TierSplitInfo();
        
        public TrapezeModel()
        {
        }

        public TrapezeModel(
            TrapezeHangerTierTypes type,
            double offset,
            double topElevation,
            double botElevation,
            double leftOffset,
            double rightOffset,
            double trapezeWidth,
            string tierName,
            int rodCover,
            int rodStart,
            string hangerWasher,
            string hangerNut,
            ChannelSize channelSize,
            bool? isInverted,
            TierCombineInfo tierCombineInfo,
            TierSplitInfo tierSplitInfo,
            IEnumerable<string> mepIds = null)
        {
            MepIds = mepIds;
            Type = type;
            Offset = offset;
            TopElevation = topElevation;
            BotElevation = botElevation;
            TierName = tierName;
            LeftOffset = leftOffset;
            RightOffset = rightOffset;
            TrapezeWidth = trapezeWidth;
            RodCover = rodCover;
            RodStart = rodStart;
            IsInverted = isInverted;
            HangerWasher = hangerWasher;
            HangerNut = hangerNut;
            TierSize = channelSize;
            TierCombineInfo = tierCombineInfo;
            TierSplitInfo = tierSplitInfo;
        }

        /// <summary>
        /// Seeds the combine list with this tier's own name only when the list is empty, so
        /// repeated calls add nothing. The name is copied at call time, so renaming the tier later
        /// does not update the list.
        /// </summary>
        public void SetupDefaultCombineInfo()
        {
            if (TierCombineInfo.CombinedTiers.Count == 0)
            {
                TierCombineInfo.CombinedTiers.Add(TierName);
            }
        }

        internal void SetupDefaultSplitInfo()
        {
            if (string.IsNullOrEmpty(TierSplitInfo.SplitTier))
            {
                TierSplitInfo.SplitTier = TierName;
            }
        }

        /// <summary>
        /// Call this on the new model and pass the old one. Each writable public property that the
        /// three varies checks flag on this instance takes the old model's value. Type and MepIds
        /// are then handled on their own. A null old model leaves everything unchanged, VARIES
        /// markers included.
        /// </summary>
        public void ProcessVariesParameters(TrapezeModel oldTrapezeModel)
        {
            if (oldTrapezeModel == null)
            {
                return;
            }

            PropertyInfo[] properties = GetType().GetProperties();
            foreach (PropertyInfo item in properties)
            {
                // Computed properties such as IsInvertible have no setter, and
                // PropertyInfo.SetValue would throw on them.
                if (!item.CanWrite)
                {
                    continue;
                }

                if (item.IsNumberVaries(this, Constants.VARIES_VALUE, Constants.Geometry.E_DIGIT) ||
                    item.IsStringVaries(this, Constants.DIFFERENT_VALUES) ||
                    item.IsBoolVaries(this))
                {
                    // The old value is copied as is, so a flagged reference-type property such as
                    // TierSize ends up shared with the old model.
                    item.SetValue(this, item.GetValue(oldTrapezeModel));
                }
            }

            if (Type == TrapezeHangerTierTypes.VARIES)
            {
                Type = oldTrapezeModel.Type;
            }

            // MepIds always comes from the old model, replacing whatever this instance held, even
            // when nothing was flagged.
            MepIds = oldTrapezeModel.MepIds;
        }

        /// <summary>
        /// Rod counts must match exactly and widths within E; then depth, inversion and type are
        /// checked through HasSameChannelStructure. The &amp;&amp; chain stops at the first
        /// mismatch. A null otherTier throws.
        /// </summary>
        public bool HasSameStructure(TrapezeModel otherTier)
        {
            return RodStart == otherTier.RodStart &&
                   RodCover == otherTier.RodCover &&
                   Math.Abs(TrapezeWidth - otherTier.TrapezeWidth) <= E &&
                   HasSameChannelStructure(otherTier);
        }

        public bool HasSameChannelStructure(TrapezeModel otherTier)
        {
            return Math.Abs(TierSize.ChannelDepth - otherTier.TierSize.ChannelDepth) <= E &&
                   IsInverted == otherTier.IsInverted &&
                   Type == otherTier.Type;
        }

        public TrapezeModel Clone()
            => new TrapezeModel(this);

        /// <summary>
        /// rodCover 2 and rodStart 0 differ from their -1 JSON defaults, so they are written out.
        /// Width 2 and the washer and nut names match their defaults, so they are omitted.
        /// </summary>
        public static TrapezeModel GetDefault(TrapezeHangerTierTypes tierType)
            => new TrapezeModel(
                tierType,
                offset: 0d,
                topElevation: 0,
                botElevation: 0,
                leftOffset: 1d / 12,
                rightOffset: 1d / 12,
                trapezeWidth: 2,
                tierName: string.Format(Static.Constants.UI.Properties.TIER_NUMBER, 1),
                rodCover: 2,
                rodStart: 0,
                hangerWasher: "Square Washer",
                hangerNut: "Hex Nut",
                channelSize: new ChannelSize(),
                isInverted: false,
                tierCombineInfo: new TierCombineInfo(),
                tierSplitInfo: new TierSplitInfo());

        /// <summary>
        /// A VARIES depth or a VARIES type returns the VARIES value unchanged. DoubleStrut stacks
        /// two channels, and every other type uses one. Example: a depth of 0.125 gives 0.25 for
        /// DoubleStrut and 0.125 for Strut, StrongBack or LAngle.
        /// </summary>
        public double GetTotalChannelHeight()
        {
            if (TierSize.ChannelDepth == Constants.VARIES_VALUE)
            {
                return Constants.VARIES_VALUE;
            }

            return Type switch
            {
                TrapezeHangerTierTypes.VARIES => Constants.VARIES_VALUE,
                TrapezeHangerTierTypes.DoubleStrut => 2 * TierSize.ChannelDepth,
                TrapezeHangerTierTypes.Strut => TierSize.ChannelDepth,
                _ => TierSize.ChannelDepth,
            };
        }

        /// <summary>
        /// Gets the attachment point for struts and nuts by providing strut depth and mode.
        /// </summary>
        /// <param name="isStrutNutConnection">
        /// true if trapeze's struts are connected to nuts and nuts are connected to structural framing
        /// false if trapeze's struts are connected to structural framing
        /// </param>
        public (double Distance, double Offset) GetStrutNutAttachmentPoint(double hardwareOffset, bool isStrutNutConnection)
        {
            double tierMaterialThickness = Trapeze.TIER_MATERIAL_THICKNESS;
            double kinkHeight = Trapeze.KINK_HEIGHT;
            double x = 0;
            double y = 0;
            switch (Type)
            {
                case TrapezeHangerTierTypes.Strut:
                    if (!isStrutNutConnection)
                    {
                        x = TierSize.ChannelDepth + hardwareOffset;
                        // Strut on framing: x is the depth plus the hardware offset. y uses the
                        // depth unless the tier is inverted, in which case it uses the material
                        // thickness; null counts as not inverted. Example: depth 0.125 and offset
                        // 0.01 give x = 0.135 and, when not inverted, y = 0.135.
                        y = hardwareOffset + (IsInverted != true ? TierSize.ChannelDepth : tierMaterialThickness);
                    }
                    else
                    {
                        // Strut on nuts: when inverted, x adds the kink height instead of the
                        // thickness, and y's offset term becomes the kink height minus the depth
                        // plus the offset.
                        x = hardwareOffset + (IsInverted == true ? kinkHeight : tierMaterialThickness);
                        y = tierMaterialThickness + (IsInverted == true ? kinkHeight - TierSize.ChannelDepth + hardwareOffset : hardwareOffset);
                    }
                    break;
                case TrapezeHangerTierTypes.LAngle:
                    if (!isStrutNutConnection)
                    {
                        // LAngle on framing uses the thickness plus the offset on both axes and
                        // ignores inversion. A nut connection returns (0, 0).
                        x = tierMaterialThickness + hardwareOffset;
                        y = x;
                        break;
                    }
                    return (0, 0);
                case TrapezeHangerTierTypes.DoubleStrut:
                    if (!isStrutNutConnection)
                    {
                        x = 2 * TierSize.ChannelDepth + hardwareOffset;
                        y = TierSize.ChannelDepth + tierMaterialThickness + hardwareOffset;
                    }
                    else
                    {
                        // DoubleStrut on nuts does not use hardwareOffset: x is the thickness, and
                        // y is twice the thickness minus the depth.
                        x = tierMaterialThickness;
                        y = 2 * tierMaterialThickness - TierSize.ChannelDepth;
                    }
                    break;
                // StrongBack, VARIES and any other type get (0, 0).
                default:
                    return (0, 0);
            }
            // The pair is swapped here: Distance receives y and Offset receives x.
            return (y, x);
        }
    }
}
