/*
 * Holds the serialisable settings for a strap hanger around a single round MEP element. It is a
 * standalone subclass of HangerSettings that carries its own size, extension, gauge, depth and
 * single upper attachment fields. Its strap length counts the circumference π × MepSize instead of
 * flat sides. As with the half strap settings, instances come from GetDefault, Clone, the full
 * constructor or the JSON reader, and a "varies" subtype is resolved via ProcessVariesParameters.
 * The rule-matching path goes through GetCorrectCondition, which picks a sizing condition from the
 * given MEP sizes. Hardware counts are fixed rather than computed from geometry.
 */
using DirectShapeModel.Hangers.Settings.Base;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using Galrinix;
using BradeLia.Maths;
using BradeLia.Net.Extensions;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model;

namespace DirectShapeModel.Hangers.Settings
{
    /// <summary>
    /// Reports ROUND as its supported MEP shape and SINGLE as its assignment type, so each hanger
    /// serves one element.
    /// </summary>
    public class RoundStrapHangerSettings : HangerSettings, IStrapHanger
    {
        [Newtonsoft.Json.JsonIgnore]
        public override string ClassHangerType => EnumExtensions.GetDescription(RoundStrapHangerType);
        [Newtonsoft.Json.JsonIgnore]
        public override string Abbreviation => "RS";
        [Newtonsoft.Json.JsonIgnore]
        public override string Base64Preview => string.Empty;
        [Newtonsoft.Json.JsonIgnore]
        public override MepSystemShape MepSupport => MepSystemShape.ROUND;
        [Newtonsoft.Json.JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;
        public override HangerTypes HangerShape => HangerTypes.ROUND_STRAP;
        public override string Name => "Round Strap Hanger";
        public override string HangerVisualName => EnumExtensions.GetDescription(RoundStrapHangerType);

        [DefaultValue(RoundStrapHangerTypes.DEFAULT)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual RoundStrapHangerTypes RoundStrapHangerType { get; set; }
        /// <summary>
        /// Each attributed double gets its DefaultValue from the JSON reader only when the key is
        /// missing. In code, the empty constructor leaves these at 0, while GetDefault supplies
        /// 0.25, 0.25, the gauge value, 1 and 1.
        /// </summary>
        [DefaultValue(0.25)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double TopExtension { get; set; }
        [DefaultValue(0.25)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double BottomExtension { get; set; }
        [DefaultValue(0.0019916666666666668)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double MetalGaugeThickness { get; set; }

        [DefaultValue(1d)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double MepSize { get; set; }

        [DefaultValue(1d)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double Depth { get; set; }

        /// <summary>
        /// Adds both extensions, the depth and the circumference π × MepSize, then subtracts two
        /// gauge thicknesses. With GetDefault's values: 0.25 + 0.25 + 1 + 3.14159 − 0.0039833 ≈
        /// 4.63761. Because of the π term, a change in MepSize has the largest effect.
        /// </summary>
        public double TotalStrapLength => BottomExtension + TopExtension + Depth + Math.PI * MepSize - 2 * MetalGaugeThickness;

        /// <summary>
        /// Null is left out when written, and a JSON null is skipped when read, so the property
        /// keeps its false initializer unless a real value is given.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public virtual bool? IsDepthOverridden { get; set; } = false;

        /// <summary>
        /// A public field, not a property. The initializer guarantees a non-null value only for the
        /// empty constructor, because the full constructor overwrites it with whatever argument it
        /// receives.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings UpperAttachmentSettings = new();

        /// <summary>
        /// Only the field initializers run here: IsDepthOverridden becomes false and
        /// UpperAttachmentSettings gets a new object, and every other value keeps its language
        /// default.
        /// </summary>
        public RoundStrapHangerSettings() { }

        /// <summary>
        /// The shared settings go to the HangerSettings base. The round-specific dimensions,
        /// subtype and upper attachment are assigned below.
        /// </summary>
        public RoundStrapHangerSettings(
            string version,
            double mepSize,
            double topExtension,
            double bottomExtension,
            bool? isDepthOverridden,
            double depth,
            double metalGaugeThickness,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            RoundStrapHangerTypes roundStrapHangerType,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            StrapUpperAttachmentSettings upperAttachmentSettings)
            : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            this.TopExtension = topExtension;
            this.BottomExtension = bottomExtension;
            this.MetalGaugeThickness = metalGaugeThickness;
            this.MepSize = mepSize;
            this.RoundStrapHangerType = roundStrapHangerType;
            this.Depth = depth;
            this.IsDepthOverridden = isDepthOverridden;
            this.UpperAttachmentSettings = upperAttachmentSettings;
        }

        /// <summary>
        /// Runs the base resolution first and then rejects any non-round settings with
        /// ArgumentException. A VARIES subtype is then replaced by the previous hanger's subtype.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is RoundStrapHangerSettings oldStrapHangerSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            if (this.RoundStrapHangerType == RoundStrapHangerTypes.VARIES)
            {
                this.RoundStrapHangerType = oldStrapHangerSettings.RoundStrapHangerType;
            }
        }

        /// <summary>
        /// Every call returns a new instance with its own empty ID and condition lists and new
        /// insulation and attachment objects.
        /// </summary>
        public static RoundStrapHangerSettings GetDefault() => new("0.0.18", 1, 0.25, 0.25, false, 1, 0.0019916666666666668, string.Empty, true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO), new List<string>(), RoundStrapHangerTypes.DEFAULT, false, SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, new StrapUpperAttachmentSettings());

        /// <summary>
        /// Clone copies the same way as the half strap version: new lists for IDs, conditions and
        /// field points, cloned insulation and upper attachment, and RodAttachmentSettings and
        /// RemovedHangers assigned directly.
        /// </summary>
        public override HangerSettings Clone()
        {
            var version = Version;
            var mepSize = MepSize;
            var topExtension = TopExtension;
            var bottomExtension = BottomExtension;
            var isDepthOverridden = IsDepthOverridden;
            var depth = Depth;
            var metalGaugeThickness = MetalGaugeThickness;
            var level = Level;
            var includeInsulation = IncludeInsulation;
            var rodAttachmentSettings = RodAttachmentSettings;
            var mepIds = MepIds.ToList();
            var roundStrapHangerType = RoundStrapHangerType;
            var snappingRequireUpdate = SnappingRequireUpdate;
            var spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            // A null Conditions list on the source becomes an empty list on the clone.
            var conditions = Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();
            var hwQty = this.HardwareQuantity;
            var couplingNutsQty = this.CouplingJamNutQuantity;
            var insulationSpecification = this.InsulationSpecification.Clone();
            var systemAbbreviation = this.SystemAbbreviation;
            var linkedModel = this.LinkedModel;
            var rotation = this.Rotation;
            var upperattachmentsettings = this.UpperAttachmentSettings.Clone();
            var newClone = new RoundStrapHangerSettings(version, mepSize, topExtension, bottomExtension, isDepthOverridden, depth, metalGaugeThickness, level, includeInsulation, rodAttachmentSettings, mepIds, roundStrapHangerType, snappingRequireUpdate, spacingAndOffsets, conditions, hwQty, couplingNutsQty, insulationSpecification, systemAbbreviation, linkedModel, rotation, upperattachmentsettings)
            {
                FieldPoints = this.FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = this.IsExtraHanger,
                RemovedHangers = this.RemovedHangers,
                ElbowEvaluation = this.ElbowEvaluation,
                IsRadius = this.IsRadius,
                IsPositionEvaluated = this.IsPositionEvaluated
            };
            return newClone;
        }

        /// <summary>
        /// Only gauge thickness, MEP size, top extension and bottom extension are compared within
        /// Constants.Geometry.E. Depth and the upper attachment do not affect equality, and any
        /// non-round argument gives false.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is RoundStrapHangerSettings modelToCompare))
                return false;

            if (!MetalGaugeThickness.IsAlmostEqualTo(modelToCompare.MetalGaugeThickness, Constants.Geometry.E))
                return false;
            if (!MepSize.IsAlmostEqualTo(modelToCompare.MepSize, Constants.Geometry.E))
                return false;
            if (!TopExtension.IsAlmostEqualTo(modelToCompare.TopExtension, Constants.Geometry.E))
                return false;
            if (!BottomExtension.IsAlmostEqualTo(modelToCompare.BottomExtension, Constants.Geometry.E))
                return false;

            return true;
        }

        /// <summary>
        /// Fixed at two, whatever the size or attachment settings.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            this.HardwareQuantity = 2;
        }

        /// <summary>
        /// Always zero for this hanger.
        /// </summary>
        public override void RefreshCouplingJamNutsQuantity()
        {
            this.CouplingJamNutQuantity = 0;
        }

        /// <summary>
        /// Returns null when the size list is null or empty.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            if (mepSizes.IsNullOrEmpty())
                return null;

            // The element with the greatest width is chosen, with the first one winning ties. The
            // match then uses the larger of that element's width and height. For example, sizes
            // 1.0×0.5 and 1.5×2.0 give maxWidth 1.5. The second element is chosen, and 2.0 is
            // tested against each condition's range.
            var maxWidth = mepSizes.Select(m => m.Width).Max();
            var mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);

            // Bounds are inclusive, and Conditions is scanned in order, so the first single-type
            // condition whose range holds the size wins. With no match the result is null.
            return Conditions.FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType)
                        && Math.Max(mepSize.Width, mepSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin)
                        && Math.Max(mepSize.Width, mepSize.Height).IsLessThanEqualTo(cond.MepSizeMax));
        }

        /// <summary>
        /// Uses MepSize, the round element's size, as the hanger size.
        /// </summary>
        public override double GetHangerSize()
        {
            return MepSize;
        }
    }
}
