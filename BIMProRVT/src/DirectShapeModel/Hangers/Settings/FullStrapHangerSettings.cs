/*
 * Settings for a full strap hanger. They add a strap kind and a total strap length across both
 * sides to the shared duct strap dimensions. GetDefault builds a one-by-one strap with 0.25 top
 * extensions and no conditions, and Clone rebuilds an instance through the full constructor,
 * copying lists and cloning nested settings. HasEqualDimensions compares four dimensions within a
 * geometric tolerance. ProcessVariesParameters replaces a VARIES kind with the kind from older
 * settings, after the base class has handled its own fields.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeModel.Hangers.Settings.Base;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Galrinix;

namespace DirectShapeModel.Hangers.Settings
{
    public class FullStrapHangerSettings : DuctStrapHangerSettings, IStrapHanger
    {

        #region Properties
        /// <summary>
        /// Both the class hanger type and the visual name come from FullStrapHangerType's
        /// description, so changing the kind changes both.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => FullStrapHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "FS";

        [JsonIgnore]
        public override string Name => "Full Strap Hanger";

        [JsonIgnore]
        public override string HangerVisualName => FullStrapHangerType.GetDescription();
        /// <summary>
        /// Json.NET populates DEFAULT when this property is absent from the JSON.
        /// </summary>
        [DefaultValue(FullStrapHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual FullStrapHangerTypes FullStrapHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.FULL_STRAP;
        #endregion

        /// <summary>
        /// Depth is the left side and RightDepth the right side. With width 1, both depths 1 and
        /// extensions of 0.25 each: 0.25 + 0.25 + 1 + 1 + 1 = 3.5.
        /// </summary>
        public double TotalStrapLength
        {
            get
            {
                return TopExtension + RightTopExtension + Depth + RightDepth + Width;
            }
        }

        #region Constructors

        public FullStrapHangerSettings() : base()
        {
        }

        public FullStrapHangerSettings(string version, double width, double mepHeight, bool? isDepthOverridden, bool? isDepthOverriddenRight, double depth,
            double rightDepth, double topExtension, double rightTopExtension, double metalGaugeThickness, string level,
            bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, FullStrapHangerTypes fullStrapHangerType, bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation,
            StrapUpperAttachmentSettings leftUpperAttachmentSettings, StrapUpperAttachmentSettings rightUpperAttachmentSettings)
            : base(version, width, mepHeight, isDepthOverridden, isDepthOverriddenRight, depth, rightDepth, topExtension,
                  rightTopExtension, metalGaugeThickness, level, includeInsulation,
                    rodAttachmentSettings, mepIds, snappingRequireUpdate,
                    spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
                    insulationSpecification, systemAbbreviation, linkedModel,
                    rotation, leftUpperAttachmentSettings, rightUpperAttachmentSettings)
        {
            FullStrapHangerType = fullStrapHangerType;
        }

        #endregion

        /// <summary>
        /// The base processing runs before the type check, so when oldHangerSettings is null or not
        /// full strap settings, the base changes are already made when ArgumentException is thrown.
        /// Only a VARIES kind is replaced; a concrete kind on this instance is kept.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            FullStrapHangerSettings? documentHangerSettings = oldHangerSettings as FullStrapHangerSettings;
            if (documentHangerSettings == null)
                throw new ArgumentException("Not valid type of settings");
            if (FullStrapHangerType == FullStrapHangerTypes.VARIES)
                FullStrapHangerType = documentHangerSettings.FullStrapHangerType;
        }

        public static FullStrapHangerSettings GetDefault()
        {
            // Argument order: version, width 1, MepHeight 1, no depth overrides, depths 1 and 1,
            // top extensions 0.25 and 0.25, gauge thickness, then an empty level with insulation
            // included; MEP ids, conditions and hardware counts start empty or zero.
            return new FullStrapHangerSettings("0.0.18", 1, 1, false, false, 1, 1, 0.25, 0.25, 0.0019916666666666668, string.Empty, true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
               new List<string>(), FullStrapHangerTypes.DEFAULT, false, SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0,
               new InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, new StrapUpperAttachmentSettings(), new StrapUpperAttachmentSettings());
        }

        public override HangerSettings Clone()
        {
            // MEP ids go into a new list and conditions are cloned one by one, with a null list
            // becoming an empty one, while a null SpacingAndOffsets stays null; the insulation
            // specification and both attachment settings are cloned and so must be non-null.
            var clone = new FullStrapHangerSettings(Version, Width, MepHeight, IsDepthOverridden, IsDepthOverriddenRight, Depth, RightDepth, TopExtension, RightTopExtension,
                MetalGaugeThickness, Level, IncludeInsulation, RodAttachmentSettings, MepIds.ToList(), FullStrapHangerType, SnappingRequireUpdate,
                SpacingAndOffsets?.CloneNecessary(),
                Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(), HardwareQuantity, CouplingJamNutQuantity,
                InsulationSpecification.Clone(), SystemAbbreviation, LinkedModel, Rotation, LeftUpperAttachmentSettings.Clone(), RightUpperAttachmentSettings.Clone())
            {
                // These are set after construction because the constructor takes no parameters for
                // them; a null FieldPoints stays null.
                FieldPoints = FieldPoints?.Select(p => p.Clone())?.ToList(),
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };

            return clone;
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // A null argument or any other settings type gives false, because the as-cast yields
            // null and the property pattern does not match null.
            if (hangerSettingsToCompare as FullStrapHangerSettings is not { } fullStrapHangerSettings) return false;

            // Only Width, MepHeight, TopExtension and MetalGaugeThickness are compared, each
            // within Constants.Geometry.E; Depth, RightDepth, RightTopExtension and the strap kind
            // play no part, so settings that differ only in those count as equal.
            if (!BradeLia.Maths.ScalarMath.IsAlmostEqualTo(Width, fullStrapHangerSettings.Width, Constants.Geometry.E))
                return false;

            if (!BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MepHeight, fullStrapHangerSettings.MepHeight, Constants.Geometry.E))
                return false;

            if (!BradeLia.Maths.ScalarMath.IsAlmostEqualTo(TopExtension, fullStrapHangerSettings.TopExtension, Constants.Geometry.E))
                return false;

            if (!BradeLia.Maths.ScalarMath.IsAlmostEqualTo(MetalGaugeThickness, fullStrapHangerSettings.MetalGaugeThickness, Constants.Geometry.E))
                return false;


            return true;
        }
    }
}
