/*
 * Holds the serialisable settings for a half strap hanger on top of the duct strap settings. It
 * adds a bottom extension and a half-strap subtype, and derives from them a cap on the bottom
 * extension and a total strap length. A new instance comes from the long constructor (used by
 * GetDefault and Clone) or from the empty one plus the JSON reader. Before use, a settings object
 * edited as "varies" is resolved against the previous settings through ProcessVariesParameters.
 * HasEqualDimensions lets two half strap settings be matched on size within a geometric tolerance.
 */
using DirectShapeModel.Hangers.Settings.Base;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeControl.Model.Rules;
using Galrinix;
using BradeLia.Maths;
using BradeLia.Net.Extensions;
using BradeLia.Net.Extensions.Primitives;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model;

namespace DirectShapeModel.Hangers.Settings
{
    /// <summary>
    /// Shares the width, height, depth and extension members of the duct strap base and reuses its
    /// constructor, adding only the bottom extension and the half-strap type.
    /// </summary>
    public class HalfStrapHangerSettings : DuctStrapHangerSettings, IStrapHanger
    {
        [Newtonsoft.Json.JsonIgnore]
        public override string ClassHangerType => EnumExtensions.GetDescription(HalfStrapHangerType);
        [Newtonsoft.Json.JsonIgnore]
        public override string Abbreviation => "HS";
        [Newtonsoft.Json.JsonIgnore]
        public override string Name => "Half Strap Hanger";
        [Newtonsoft.Json.JsonIgnore]
        public override string HangerVisualName => EnumExtensions.GetDescription(HalfStrapHangerType);
        /// <summary>
        /// With Populate, the JSON reader writes the DefaultValue into this property when the JSON
        /// has no entry for it. The attribute alone does not set it in code: the empty constructor
        /// leaves it at the enum's zero value.
        /// </summary>
        [DefaultValue(HalfStrapHangerTypes.DEFAULT)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual HalfStrapHangerTypes HalfStrapHangerType { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.HALF_STRAP;

        /// <summary>
        /// Deserialisation fills in 0.25 when the key is absent, but new HalfStrapHangerSettings()
        /// starts at 0, unlike GetDefault, which passes 0.25.
        /// </summary>
        [DefaultValue(0.25)]
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        public virtual double BottomExtension { get; set; }
        /// <summary>
        /// Half the width less a small fixed margin, capped at 0.5. For example, Width 1 gives 0.5
        /// × (1 − 1/384) ≈ 0.4987, which is below the cap. Width 2 gives ≈ 0.9987, so the result is
        /// 0.5. Nothing in this class clamps BottomExtension to this value.
        /// </summary>
        public double MaxBottomExtension => Math.Min(0.5, 0.5 * (Width - (double)1 / 384));
        /// <summary>
        /// Sums both top extensions, the depth and the bottom extension, less one metal gauge
        /// thickness. With GetDefault's values: 0.25 + 0.25 + 1 + 0.25 − 0.0019917 ≈ 1.74801.
        /// </summary>
        public double TotalStrapLength => this.TopExtension + (this.RightTopExtension) + (this.Depth) + (this.BottomExtension) - (this.MetalGaugeThickness);

        /// <summary>
        /// Leaves every property at its language default rather than its DefaultValue attribute, so
        /// callers wanting usable values should go through GetDefault or the JSON reader.
        /// </summary>
        public HalfStrapHangerSettings() { }

        /// <summary>
        /// Every argument except bottomExtension and halfStrapHangerType is passed straight to the
        /// duct strap base constructor, so the argument order must line up with that signature.
        /// </summary>
        public HalfStrapHangerSettings(
            string version,
            double bottomExtension,
            double width,
            double mepHeight,
            bool? isDepthOverridden,
            bool? isDepthOverriddenRight,
            double depth,
            double rightDepth,
            double topExtension,
            double rightTopExtension,
            double metalGaugeThickness,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            HalfStrapHangerTypes halfStrapHangerType,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            StrapUpperAttachmentSettings leftUpperAttachmentSettings,
            StrapUpperAttachmentSettings rightUpperAttachmentSettings)
            : base(version, width, mepHeight, isDepthOverridden, isDepthOverriddenRight, depth, rightDepth, topExtension, rightTopExtension, metalGaugeThickness, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, leftUpperAttachmentSettings, rightUpperAttachmentSettings)
        {
            this.BottomExtension = bottomExtension;
            this.HalfStrapHangerType = halfStrapHangerType;
        }

        /// <summary>
        /// The base class resolves its own shared "varies" fields first, before the type check. A
        /// mismatched argument therefore still reaches the base before ArgumentException is thrown.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is HalfStrapHangerSettings oldStrapHangerSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // VARIES is a placeholder meaning "keep what the earlier settings had", so it is
            // swapped for the old hanger's concrete subtype.
            if (this.HalfStrapHangerType == HalfStrapHangerTypes.VARIES)
            {
                this.HalfStrapHangerType = oldStrapHangerSettings.HalfStrapHangerType;
            }
        }

        /// <summary>
        /// Every call builds a new instance with its own lists and attachment objects, so callers
        /// can change the result without affecting later defaults.
        /// </summary>
        public static HalfStrapHangerSettings GetDefault() => new("0.0.18", 0.25, 1, 1, false, false, 1, 1, 0.25, 0.25, 0.0019916666666666668, string.Empty, true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO), new List<string>(), HalfStrapHangerTypes.DEFAULT, false, SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, new StrapUpperAttachmentSettings(), new StrapUpperAttachmentSettings());

        /// <summary>
        /// Copies value fields and rebuilds through the full constructor. The ID list, conditions,
        /// insulation specification, both upper attachments and field points get new copies.
        /// RodAttachmentSettings and RemovedHangers are assigned as is.
        /// </summary>
        public override HangerSettings Clone()
        {
            var version = Version;
            var bottomExtension = BottomExtension;
            var width = Width;
            var mepHeight = MepHeight;
            var isDepthOverridden = IsDepthOverridden;
            var isDepthOverriddenRight = IsDepthOverriddenRight;
            var depth = Depth;
            var rightDepth = RightDepth;
            var topExtension = TopExtension;
            var rightTopExtension = RightTopExtension;
            var metalGaugeThickness = MetalGaugeThickness;
            var level = Level;
            var includeInsulation = IncludeInsulation;
            var rodAttachmentSettings = RodAttachmentSettings;
            var mepIds = MepIds.ToList();
            var halfStrapHangerType = HalfStrapHangerType;
            var snappingRequireUpdate = SnappingRequireUpdate;
            // The null-conditional keeps a missing SpacingAndOffsets as null in the copy.
            var spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            // A null Conditions list on the source becomes an empty list on the clone, never null.
            var conditions = Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();
            var hwQty = this.HardwareQuantity;
            var couplingNutsQty = this.CouplingJamNutQuantity;
            var insulationSpecification = this.InsulationSpecification.Clone();
            var systemAbbreviation = this.SystemAbbreviation;
            var linkedModel = this.LinkedModel;
            var rotation = this.Rotation;
            var leftupperattachmentsettings = this.LeftUpperAttachmentSettings.Clone();
            var rightupperattachmentsettings = this.RightUpperAttachmentSettings.Clone();
            // These members are not constructor parameters, so the initializer copies them after
            // construction; a null FieldPoints stays null.
            var newClone = new HalfStrapHangerSettings(version, bottomExtension, width, mepHeight, isDepthOverridden, isDepthOverriddenRight, depth, rightDepth, topExtension, rightTopExtension, metalGaugeThickness, level, includeInsulation, rodAttachmentSettings, mepIds, halfStrapHangerType, snappingRequireUpdate, spacingAndOffsets, conditions, hwQty, couplingNutsQty, insulationSpecification, systemAbbreviation, linkedModel, rotation, leftupperattachmentsettings, rightupperattachmentsettings)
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
        /// Any other settings type returns false. Within the type, only width, MEP height, top
        /// extension, bottom extension and gauge thickness are compared, each within
        /// Constants.Geometry.E. Depth, right depth and right top extension can differ and still
        /// count as equal.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is HalfStrapHangerSettings modelToCompare))
                return false;

            if (!Width.IsAlmostEqualTo(modelToCompare.Width, Constants.Geometry.E))
                return false;
            if (!MepHeight.IsAlmostEqualTo(modelToCompare.MepHeight, Constants.Geometry.E))
                return false;
            if (!TopExtension.IsAlmostEqualTo(modelToCompare.TopExtension, Constants.Geometry.E))
                return false;
            if (!BottomExtension.IsAlmostEqualTo(modelToCompare.BottomExtension, Constants.Geometry.E))
                return false;
            if (!MetalGaugeThickness.IsAlmostEqualTo(modelToCompare.MetalGaugeThickness, Constants.Geometry.E))
                return false;

            return true;
        }
    }
}
