/*
 * Holds the settings for a half strap hanger on top of the duct strap settings it extends: a
 * subtype and a bottom extension, from which it derives a maximum bottom extension and a total
 * strap length. GetDefault and Clone both build instances through the full constructor, which
 * hands the shared values to the base and sets the two local ones. ProcessVariesParameters and
 * HasEqualDimensions both work against another settings object of this same type: the first fills
 * a VARIES subtype from it, the second compares dimensions within a tolerance.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings
{
    public class HalfStrapHangerSettings : DuctStrapHangerSettings, Base.IStrapHanger
    {
        [JsonIgnore]
        public override string ClassHangerType => HalfStrapHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "HS";

        [JsonIgnore]
        public override string Name => "Half Strap Hanger";

        [JsonIgnore]
        public override string HangerVisualName => HalfStrapHangerType.GetDescription();

        /// <summary>
        /// When JSON omits this property, Json.NET fills it with DEFAULT because of the Populate
        /// handling.
        /// </summary>
        [DefaultValue(typeof(HalfStrapHangerTypes), "DEFAULT"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual HalfStrapHangerTypes HalfStrapHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.HALF_STRAP;

        /// <summary>
        /// Missing from JSON means 0.25 after deserialization; the setter does not clamp to
        /// MaxBottomExtension.
        /// </summary>
        [DefaultValue(typeof(double), "0.25"), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double BottomExtension { get; set; }

        /// <summary>
        /// Half the width less a small constant, capped at 0.5. Width 1 gives 0.5 × (1 − 0.0026) ≈
        /// 0.4987, while Width 2 gives about 0.9987 and is cut to 0.5. A Width at or below the
        /// constant yields zero or a negative value.
        /// </summary>
        public double MaxBottomExtension
        {
            get
            {
                return Math.Min(0.5, 0.5 * (Width - 0.0026041666666666665));
            }
        }
        /// <summary>
        /// With GetDefault values this is 0.25 + 0.25 + 0.25 − 0.0019917 ≈ 0.74801.
        /// </summary>
        public double TotalStrapLength
        {
            get
            {
                return TopExtension + RightTopExtension + BottomExtension - MetalGaugeThickness;
            }
        }
        public HalfStrapHangerSettings() : base()
        {

        }

        /// <summary>
        /// Every shared value goes to DuctStrapHangerSettings in the base signature's order; only
        /// BottomExtension and HalfStrapHangerType are set here.
        /// </summary>
        public HalfStrapHangerSettings(string version, double bottomExtension, double width, double mepHeight, bool? isDepthOverridden, bool? isDepthOverriddenRight, double depth, double rightDepth, double topExtension, double rightTopExtension, double metalGaugeThickness, string level, bool? includeInsulation, DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, HalfStrapHangerTypes halfStrapHangerType, bool snappingRequireUpdate, DirectShapeControl.Model.SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, StrapUpperAttachmentSettings leftUpperAttachmentSettings, StrapUpperAttachmentSettings rightUpperAttachmentSettings)
           : base(version, width, mepHeight, isDepthOverridden, isDepthOverriddenRight, depth, rightDepth, topExtension, rightTopExtension, metalGaugeThickness, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, leftUpperAttachmentSettings, rightUpperAttachmentSettings)
        {
            BottomExtension = bottomExtension;
            HalfStrapHangerType = halfStrapHangerType;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base pass runs before the type check, so its changes are already applied when
            // the ArgumentException is thrown, including for a null argument.
            base.ProcessVariesParameters(oldHangerSettings);
            if (!((oldHangerSettings is HalfStrapHangerSettings)))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            var oldSettingsHangerSettings = oldHangerSettings as HalfStrapHangerSettings;
            if (this.HalfStrapHangerType == HalfStrapHangerTypes.VARIES)
                this.HalfStrapHangerType = oldSettingsHangerSettings.HalfStrapHangerType;
        }

        public static HalfStrapHangerSettings GetDefault()
        {
            return new HalfStrapHangerSettings("0.0.16", 0.25, 1, 1, false, false, 1, 1, 0.25, 0.25, 0.0019916666666666668, string.Empty, true, new DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.AUTO), new List<string>(), HalfStrapHangerTypes.DEFAULT, false, DirectShapeControl.Model.SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, new StrapUpperAttachmentSettings(), new StrapUpperAttachmentSettings());
        }

        public override HangerSettings Clone()
        {
            // MepIds and Conditions become new lists, and SpacingAndOffsets, insulation and both
            // upper attachments are cloned. A null SpacingAndOffsets stays null and null
            // Conditions become an empty list. MepIds, InsulationSpecification and both attachment
            // settings must be non-null or this line throws.
            var result = new HalfStrapHangerSettings(Version, BottomExtension, Width, MepHeight, IsDepthOverridden, IsDepthOverriddenRight, Depth, RightDepth, TopExtension, RightTopExtension, MetalGaugeThickness, Level, IncludeInsulation, RodAttachmentSettings, MepIds.ToList(), HalfStrapHangerType, SnappingRequireUpdate, SpacingAndOffsets?.CloneNecessary() ?? null, Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(), HardwareQuantity, CouplingJamNutQuantity, InsulationSpecification.Clone(), SystemAbbreviation, LinkedModel, Rotation, LeftUpperAttachmentSettings.Clone(), RightUpperAttachmentSettings.Clone())
            {
                // These are set after construction because the constructor has no parameters for
                // them; RemovedHangers is assigned without copying.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
            };

            return result;
        }

        /// <summary>
        /// Returns false for another type or null, then checks five values in turn within
        /// Geometry.E, stopping at the first mismatch; RightTopExtension, the depths and the
        /// subtype are not compared.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!((hangerSettingsToCompare is HalfStrapHangerSettings)))
            {
                return false;
            }
            var triaTrapezeSettings = hangerSettingsToCompare as HalfStrapHangerSettings;
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(Width, triaTrapezeSettings.Width, DirectShapeControl.Static.Constants.Geometry.E) == false)
            {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MepHeight, triaTrapezeSettings.MepHeight, DirectShapeControl.Static.Constants.Geometry.E) == false)
            {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(TopExtension, triaTrapezeSettings.TopExtension, DirectShapeControl.Static.Constants.Geometry.E) == false)
            {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(BottomExtension, triaTrapezeSettings.BottomExtension, DirectShapeControl.Static.Constants.Geometry.E) == false)
            {
                return false;
            }
            if (BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MetalGaugeThickness, triaTrapezeSettings.MetalGaugeThickness, DirectShapeControl.Static.Constants.Geometry.E) == false)
            {
                return false;
            }
            return true;
        }
    }
}
