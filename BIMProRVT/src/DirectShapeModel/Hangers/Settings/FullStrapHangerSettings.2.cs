/*
 * Defines the full strap hanger: strap settings with a selectable type, a total strap length, a
 * deep Clone, and a dimension comparison. ProcessVariesParameters resolves a VARIES type from the
 * previous settings after the base has done its own merge. GetDefault passes the same values that
 * the base DefaultValue attributes give to JSON lacking those fields. HasEqualDimensions compares
 * four of the dimensions within the geometry tolerance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeModel.Hangers.Settings.Base;
using BradeLia.Maths;
using BradeLia.Maths.LinearAlgebra;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings
{
    /// <summary>
    /// Concrete full strap hanger; its abbreviation, name and shape are fixed, and its visual name
    /// comes from the selected type.
    /// </summary>
    public class FullStrapHangerSettings : DuctStrapHangerSettings, IStrapHanger
    {
        /// <summary>
        /// A missing type in JSON is filled with DEFAULT.
        /// </summary>
        [DefaultValue(FullStrapHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual FullStrapHangerTypes FullStrapHangerType { get; set; }

        /// <summary>
        /// The class type string and the visual name both come from the same enum description, so
        /// they always match.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => FullStrapHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "FS";

        [JsonIgnore]
        public override string Name => "Full Strap Hanger";

        [JsonIgnore]
        public override string HangerVisualName => FullStrapHangerType.GetDescription();

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.FULL_STRAP;

        /// <summary>
        /// Covers both top extensions, the left side at Depth, the right side at RightDepth, and the
        /// bottom width; defaults give 0.25 + 0.25 + 1 + 1 + 1 = 3.5.
        /// </summary>
        public double TotalStrapLength => TopExtension + RightTopExtension + Depth + RightDepth + Width;

        /// <summary>
        /// Leaves the dimensions at 0 until Json.NET populates them; use GetDefault for a
        /// ready-made object.
        /// </summary>
        public FullStrapHangerSettings()
        {

        }

        public FullStrapHangerSettings(
            string version,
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
            FullStrapHangerTypes fullStrapHangerType,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            StrapUpperAttachmentSettings leftUpperAttachmentSettings,
            StrapUpperAttachmentSettings rightUpperAttachmentSettings)
            : base(version,
                  width,
                  mepHeight,
                  isDepthOverridden,
                  isDepthOverriddenRight,
                  depth,
                  rightDepth,
                  topExtension,
                  rightTopExtension,
                  metalGaugeThickness,
                  level,
                  includeInsulation,
                  rodAttachmentSettings,
                  mepIds,
                  snappingRequireUpdate,
                  spacingAndOffsets,
                  conditions,
                  hardwareQuantity,
                  couplingJamNutQuantity,
                  insulationSpecification,
                  systemAbbreviation,
                  linkedModel,
                  rotation,
                  leftUpperAttachmentSettings,
                  rightUpperAttachmentSettings)
        {
            // The type is the only value this class stores itself; everything else goes to the
            // strap base.
            FullStrapHangerType = fullStrapHangerType;
        }

        /// <summary>
        /// Runs the base merge first, then checks the type of the old settings.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);

            // A null or differently typed old settings object throws ArgumentException, after the
            // base call has already run.
            if (oldHangerSettings is not FullStrapHangerSettings fullStrapHangerSettings)
                throw new ArgumentException("Not valid type of settings");

            // Only a VARIES type is replaced by the old type; a concrete type is kept even if the
            // old one differs.
            if (FullStrapHangerType == FullStrapHangerTypes.VARIES)
                FullStrapHangerType = fullStrapHangerSettings.FullStrapHangerType;
        }

        /// <summary>
        /// Dimensions 1, 1, 1, 1, 0.25 and 0.25 and the gauge literal equal the base DefaultValue
        /// attributes. Insulation is on, and both attachments are fresh instances.
        /// </summary>
        public static FullStrapHangerSettings GetDefault()
        {
            return new FullStrapHangerSettings(
                  "0.0.16",
                  1d,
                  1d,
                  false,
                  false,
                  1d,
                  1d,
                  0.25d,
                  0.25d,
                  0.0019916666666666668d,
                  string.Empty,
                  true,
                  new RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.AUTO),
                  new List<string>(),
                  FullStrapHangerTypes.DEFAULT,
                  false,
                  SpacingAndOffsets.Default,
                  new List<HangerSettingsConditions>(),
                  0,
                  0,
                  new Galrinix.InsulationSpecification(),
                  string.Empty,
                  null,
                  HangerFittingRotation.NONE,
                  new StrapUpperAttachmentSettings(),
                  new StrapUpperAttachmentSettings());
        }

        /// <summary>
        /// Builds a new object through the full constructor instead of the member-wise copy.
        /// </summary>
        public override HangerSettings Clone()
        {
            // The ID list, conditions, insulation, spacing and both attachments are cloned or
            // rebuilt, while plain values are passed as they are. A null Conditions list becomes
            // an empty one in the clone.
            return new FullStrapHangerSettings(
                Version,
                Width,
                MepHeight,
                IsDepthOverridden,
                IsDepthOverriddenRight,
                Depth,
                RightDepth,
                TopExtension,
                RightTopExtension,
                MetalGaugeThickness,
                Level,
                IncludeInsulation,
                RodAttachmentSettings,
                MepIds.ToList(),
                FullStrapHangerType,
                SnappingRequireUpdate,
                SpacingAndOffsets?.CloneNecessary(),
                Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(),
                HardwareQuantity,
                CouplingJamNutQuantity,
                InsulationSpecification.Clone(),
                SystemAbbreviation,
                LinkedModel,
                Rotation,
                LeftUpperAttachmentSettings.Clone(),
                RightUpperAttachmentSettings.Clone())
            { FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList() };
        }

        /// <summary>
        /// Returns false for null or any other settings type.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (hangerSettingsToCompare is not FullStrapHangerSettings fullStrapHangerSettings)
                return false;

            // Only Width, MepHeight, TopExtension and MetalGaugeThickness are compared, each
            // within Constants.Geometry.E. Two hangers that differ in only Depth, RightDepth,
            // RightTopExtension or type compare as equal.
            if (!Width.IsAlmostEqualTo(fullStrapHangerSettings.Width, Constants.Geometry.E))
                return false;
            if (!MepHeight.IsAlmostEqualTo(fullStrapHangerSettings.MepHeight, Constants.Geometry.E))
                return false;
            if (!TopExtension.IsAlmostEqualTo(fullStrapHangerSettings.TopExtension, Constants.Geometry.E))
                return false;
            if (!MetalGaugeThickness.IsAlmostEqualTo(fullStrapHangerSettings.MetalGaugeThickness, Constants.Geometry.E))
                return false;

            return true;
        }
    }
}
