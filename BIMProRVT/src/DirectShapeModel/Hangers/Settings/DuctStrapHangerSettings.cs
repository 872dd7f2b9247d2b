/*
 * Shared base for rectangular, single-assignment duct strap hangers. It holds the strap dimensions
 * for the left and right sides, the left and right upper attachment settings, and flags for
 * whether each side's depth was set by hand. When JSON is read, Json.NET fills missing dimension
 * values from their DefaultValue attributes, and it skips nulls for the override flags and the
 * attachment settings. Hardware and coupling jam nut counts are reset to zero on refresh, and the
 * hanger size is the strap width. Condition matching picks a condition by the largest MEP width,
 * or by the largest width plus height.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeModel.Hangers.Settings.Base;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Galrinix;

namespace DirectShapeModel.Hangers.Settings
{
    public abstract class DuctStrapHangerSettings : HangerSettings
    {

        #region Properties

        [JsonIgnore]
        public override string Base64Preview => string.Empty;
        [JsonIgnore]
        public override MepSystemShape MepSupport => MepSystemShape.RECTANGLE;
        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;


        #region Is Depth Overriden
        /// <summary> When created by default we can assume it to be false. </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual bool? IsDepthOverridden { get; set; } = false;
        /// <summary>
        /// A null in JSON is ignored, so the false from the initializer stays in place.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual bool? IsDepthOverriddenRight { get; set; } = false;
        #endregion

        #region Dimensions
        /// <summary>
        /// The DefaultValue attributes take effect only through Json.NET's Populate handling when a
        /// property is absent from the JSON; an instance built with the parameterless constructor
        /// leaves these dimensions at 0 until they are set.
        /// </summary>
        [DefaultValue(1d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double Width { get; set; }

        [DefaultValue(1d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double Depth { get; set; }

        /// <summary>
        /// Right-side depth; FullStrapHangerSettings adds it to Depth, both top extensions and
        /// Width to get the total strap length.
        /// </summary>
        [DefaultValue(1d)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double RightDepth { get; set; }

        [DefaultValue(0.25)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double TopExtension { get; set; }

        [DefaultValue(0.25)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double RightTopExtension { get; set; }

        [DefaultValue(0.0019916666666666668)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double MetalGaugeThickness { get; set; }

        [DefaultValue(1d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual double MepHeight { get; set; }
        #endregion


        #endregion

        #region Constructors

        public DuctStrapHangerSettings() : base()
        {
        }

        public DuctStrapHangerSettings(string version, double width, double mepHeight, bool? isDepthOverridden, bool? isDepthOverriddenRight, double depth,
            double rightDepth, double topExtension, double rightTopExtension, double metalGaugeThickness, string level,
            bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation,
            StrapUpperAttachmentSettings leftUpperAttachmentSettings, StrapUpperAttachmentSettings rightUpperAttachmentSettings)
            : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate,
                    spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            Width = width;
            IsDepthOverridden = isDepthOverridden;
            IsDepthOverriddenRight = isDepthOverriddenRight;
            Depth = depth;
            RightDepth = rightDepth;
            TopExtension = topExtension;
            RightTopExtension = rightTopExtension;
            MetalGaugeThickness = metalGaugeThickness;
            MepHeight = mepHeight;
            IsExtraHanger = IsExtraHanger;
            RemovedHangers = RemovedHangers;
            LeftUpperAttachmentSettings = leftUpperAttachmentSettings;
            RightUpperAttachmentSettings = rightUpperAttachmentSettings;
        }

        #endregion

        /// <summary>
        /// Strap hangers report no hardware: the count is forced to 0 on every refresh, whatever
        /// value was stored.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            HardwareQuantity = 0;
        }

        /// <summary>
        /// Likewise forced to 0 for coupling jam nuts.
        /// </summary>
        public override void RefreshCouplingJamNutsQuantity()
        {
            CouplingJamNutQuantity = 0;
        }

        #region Base class override methods


        /// <summary>
        /// Example: sizes 3x1 and 2.5x2 under WIDTH select 3x1 and test 3 against each range; under
        /// the sum they select 2.5x2 and test 4.5. Null or empty input, or a size that fits no
        /// condition's inclusive range, gives null.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes) {
            if (mepSizes.IsNullOrEmpty()) return null;

            // Only the first condition decides whether widths or width-plus-height sums are
            // compared.
            var sizeType = Conditions.FirstOrDefault()?.SizeType ?? Rules.SizeType.WIDTH;

            var maxWidth = (sizeType == Rules.SizeType.WIDTH) ? mepSizes.Select(m => m.Width).Max() : mepSizes.Select(m => (m.Width + m.Height)).Max();
            var mepSize = (sizeType == Rules.SizeType.WIDTH) ? mepSizes.FirstOrDefault(m => m.Width == maxWidth) : mepSizes.FirstOrDefault(m => ScalarMath.IsAlmostEqualTo((m.Width + m.Height), maxWidth));
            return Conditions.FirstOrDefault(cond => cond.SizeType == Rules.SizeType.WIDTH ? (ScalarMath.IsGreaterThanEqualTo(mepSize.Width, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(mepSize.Width, cond.MepSizeMax)) : (ScalarMath.IsGreaterThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMax)));
        }


        /// <summary>
        /// These are public fields, which Json.NET serializes like properties; a null in JSON is
        /// skipped, so the instance created by the initializer stays.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings LeftUpperAttachmentSettings = new StrapUpperAttachmentSettings();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings RightUpperAttachmentSettings = new StrapUpperAttachmentSettings();


        /// <summary>
        /// The hanger is sized by its strap width, not by MepHeight or the depths.
        /// </summary>
        public override double GetHangerSize()
        {
            return this.Width;
        }



        #endregion

    }
}
