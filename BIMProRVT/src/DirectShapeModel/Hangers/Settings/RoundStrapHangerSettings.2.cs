/*
 * Holds settings for a strap hanger around a single round MEP element, keeping its own extensions,
 * gauge, size, depth and a single upper attachment directly on top of the common HangerSettings.
 * Values arrive through the full constructor, JSON defaults, GetDefault or Clone, and feed the
 * derived TotalStrapLength. ProcessVariesParameters resolves a VARIES subtype from earlier
 * settings, and HasEqualDimensions compares size values within a tolerance. GetCorrectCondition
 * picks the first rule whose size range holds the largest side of the widest profile.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings {
    /// <summary>
    /// Derives straight from HangerSettings, so it declares TopExtension, Depth,
    /// MetalGaugeThickness and IsDepthOverridden itself instead of inheriting them from the duct
    /// strap settings.
    /// </summary>
    public class RoundStrapHangerSettings : DirectShapeControl.Model.Hangers.HangerSettings, Base.IStrapHanger {
        [JsonIgnore]
        public override string ClassHangerType {
            get {
                return RoundStrapHangerType.GetDescription();
            }
        }
        [JsonIgnore]
        public override string Abbreviation {
            get {
                return "RS";
            }
        }
        [JsonIgnore]
        public override string Base64Preview {
            get {
                return string.Empty;
            }
        }
        [JsonIgnore]
        public override Galrinix.MepSystemShape MepSupport {
            get {
                return Galrinix.MepSystemShape.ROUND;
            }
        }
        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType {
            get {
                return HangerAssignmentTypes.SINGLE;
            }
        }
        /// <summary>
        /// HangerShape, Name and HangerVisualName lack JsonIgnore, so Json.NET writes them when
        /// serializing even though they cannot be read back.
        /// </summary>
        public override HangerTypes HangerShape {
            get {
                return HangerTypes.ROUND_STRAP;
            }
        }
        public override string Name {
            get {
                return "Round Strap Hanger";
            }
        }
        public override string HangerVisualName {
            get {
                return this.RoundStrapHangerType.GetDescription();
            }
        }
        [DefaultValue(typeof(RoundStrapHangerTypes), "DEFAULT"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual RoundStrapHangerTypes RoundStrapHangerType { get; set; }
        /// <summary>
        /// Each of these values falls back to its DefaultValue when JSON omits it, because of the
        /// Populate handling.
        /// </summary>
        [DefaultValue(typeof(double), "0.25"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double TopExtension { get; set; }
        [DefaultValue(typeof(double), "0.25"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double BottomExtension { get; set; }
        [DefaultValue(typeof(double), "0.0019916666666666668"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double MetalGaugeThickness { get; set; }
        [DefaultValue(typeof(double), "1"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double MepSize { get; set; }
        [DefaultValue(typeof(double), "1"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double Depth { get; set; }
        /// <summary>
        /// Adds both extensions, Depth and π times MepSize, then removes two gauge thicknesses.
        /// With GetDefault values: 0.25 + 0.25 + 1 + π·1 − 2·0.0019917 ≈ 4.63761.
        /// </summary>
        public double TotalStrapLength {
            get {
                return BottomExtension + TopExtension + Depth + Math.PI * MepSize - 2 * MetalGaugeThickness;
            }
        }
        /// <summary>
        /// Starts as false; a null value is left out when writing JSON.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual bool? IsDepthOverridden { get; set; } = new bool?(false);
        /// <summary>
        /// A public field rather than a property, which Json.NET still serializes, skipping it when
        /// null. The full constructor replaces this initial object with its argument, which may be
        /// null, and Clone then calls Clone on it.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings UpperAttachmentSettings = new StrapUpperAttachmentSettings();
        public RoundStrapHangerSettings() : base() {

        }
        /// <summary>
        /// Shared values go to HangerSettings; the round strap values, including the passed upper
        /// attachment, are set in the body.
        /// </summary>
        public RoundStrapHangerSettings(string version, double mepSize, double topExtension, double bottomExtension, bool? isDepthOverridden, double depth, double metalGaugeThickness, string level, bool? includeInsulation, DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, RoundStrapHangerTypes roundStrapHangerType, bool snappingRequireUpdate, DirectShapeControl.Model.SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, StrapUpperAttachmentSettings upperAttachmentSettings)
            : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation) {
            TopExtension = topExtension;
            BottomExtension = bottomExtension;
            MetalGaugeThickness = metalGaugeThickness;
            MepSize = mepSize;
            RoundStrapHangerType = roundStrapHangerType;
            Depth = depth;
            IsDepthOverridden = isDepthOverridden;
            UpperAttachmentSettings = upperAttachmentSettings;
        }
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings) {
            // The base pass runs first, so its changes stay applied even when the type check then
            // throws.
            base.ProcessVariesParameters(oldHangerSettings);
            if (!((oldHangerSettings is RoundStrapHangerSettings))) {
                throw new ArgumentException("Not valid type of settings");
            }
            var oldSettingsHangerSettings = oldHangerSettings as RoundStrapHangerSettings;
            // Only a VARIES subtype is taken from the old settings; a concrete subtype set here is
            // kept.
            if ((RoundStrapHangerType == RoundStrapHangerTypes.VARIES)) {
                RoundStrapHangerType = oldSettingsHangerSettings.RoundStrapHangerType;
            }
        }
        public static RoundStrapHangerSettings GetDefault() {
            return new RoundStrapHangerSettings("0.0.16", 1, 0.25, 0.25, false, 1, 0.0019916666666666668, string.Empty, true, new DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.AUTO), new List<string>(), RoundStrapHangerTypes.DEFAULT, false, DirectShapeControl.Model.SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, new StrapUpperAttachmentSettings());
        }
        public override HangerSettings Clone() {
            // Collections and nested settings are copied the same way as in the half strap Clone;
            // MepIds, InsulationSpecification and UpperAttachmentSettings must be non-null here.
            var result = new RoundStrapHangerSettings(Version, MepSize, TopExtension, BottomExtension, IsDepthOverridden, Depth, MetalGaugeThickness, Level, IncludeInsulation, RodAttachmentSettings, MepIds.ToList(), RoundStrapHangerType, SnappingRequireUpdate, SpacingAndOffsets?.CloneNecessary() ?? null, Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(), HardwareQuantity, CouplingJamNutQuantity, InsulationSpecification.Clone(), SystemAbbreviation, LinkedModel, Rotation, UpperAttachmentSettings.Clone()) {
                // Set after construction because the constructor takes no parameters for them;
                // RemovedHangers is assigned without copying.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
            };

            return result;
        }
        /// <summary>
        /// Compares gauge, MepSize and both extensions within Geometry.E, stopping at the first
        /// mismatch; Depth, IsDepthOverridden and the subtype are not compared, and another type or
        /// null gives false.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare) {
            if (!((hangerSettingsToCompare is RoundStrapHangerSettings))) {
                return false;
            }
            var strapTrapezeSettings = hangerSettingsToCompare as RoundStrapHangerSettings;
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MetalGaugeThickness, strapTrapezeSettings.MetalGaugeThickness, DirectShapeControl.Static.Constants.Geometry.E) == false) {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MepSize, strapTrapezeSettings.MepSize, DirectShapeControl.Static.Constants.Geometry.E) == false) {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(TopExtension, strapTrapezeSettings.TopExtension, DirectShapeControl.Static.Constants.Geometry.E) == false) {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(BottomExtension, strapTrapezeSettings.BottomExtension, DirectShapeControl.Static.Constants.Geometry.E) == false) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fixed counts for this shape, independent of any setting: two hardware items and no
        /// coupling jam nuts.
        /// </summary>
        public override void RefreshHardwareQuantity() {
            HardwareQuantity = 2;
        }
        public override void RefreshCouplingJamNutsQuantity() {
            CouplingJamNutQuantity = 0;
        }
        /// <summary>
        /// Returns null when the IsNullOrEmpty check holds, or when no condition matches.
        /// Conditions is read without a null check.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes) {
            if (mepSizes.IsNullOrEmpty()) {
                return null;
            }
            double maxWidth = mepSizes.Select(m => m.Width).Max();
            // The exact comparison is sound because maxWidth comes from these same values; ties
            // keep the first profile in list order.
            Galrinix.MepSize widestProfile = mepSizes.FirstOrDefault(m => m.Width == maxWidth);
            // Both range ends are inclusive within 1e-06, and the first match in Conditions order
            // wins. Example: profiles (width 0.5, height 0.8) and (width 0.6, height 0.4) pick the
            // second as widest; its larger side, 0.6, matches a single-type condition with range
            // 0.5 to 0.6.
            var selectCondition = Conditions.FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType)
               && ScalarMath.IsGreaterThanEqualTo(Math.Max(widestProfile.Width, widestProfile.Height), cond.MepSizeMin, 1e-06)
               && ScalarMath.IsLessThanEqualTo(Math.Max(widestProfile.Width, widestProfile.Height), cond.MepSizeMax, 1e-06));
            return selectCondition;
        }
    }
}
