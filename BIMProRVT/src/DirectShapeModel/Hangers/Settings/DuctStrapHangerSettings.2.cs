/*
 * Holds the settings for duct strap hangers and SquareLock cable hangers as Json.NET-serialized
 * property bags, and picks the placement condition that fits a set of MEP sizes. The abstract
 * strap base keeps the left and right strap dimensions plus two upper-attachment objects, and
 * subclasses pass every value up through its long constructor. The cable class keeps its duct size
 * in DuctWidth and DuctHeight, exposes them through the Mep overrides, and whenever a condition is
 * applied it resets each wire's locking-device SKU from the catalog register. Both classes pick a
 * condition the same way: find the largest size by the first condition's measure, then return the
 * first condition whose range contains it.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.SprinklerSystems;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using BradeLia.Maths.LinearAlgebra;
using BradeLia.Net.Charts;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia_Data;
using IxviDex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings
{
    /// <summary>
    /// Base for strap hangers on rectangular MEP runs; the shape, assignment type and empty preview
    /// are fixed and kept out of JSON.
    /// </summary>
    public abstract class DuctStrapHangerSettings : DirectShapeControl.Model.Hangers.HangerSettings
    {
        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override Galrinix.MepSystemShape MepSupport => Galrinix.MepSystemShape.RECTANGLE;

        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        /// <summary>
        /// With Populate and DefaultValue, Json.NET writes 1 into this property when the JSON lacks
        /// it. The same applies to the other dimension properties below, each with its own
        /// attribute value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1d)]
        public virtual double Width { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1d)]
        public virtual double Depth { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DefaultValue(1d)]
        public virtual double RightDepth { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(0.25d)]
        public virtual double TopExtension { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DefaultValue(0.25d)]
        public virtual double RightTopExtension { get; set; }

        /// <summary>
        /// The default is the same literal that FullStrapHangerSettings.GetDefault passes, so
        /// deserialized and default-built hangers agree.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(0.0019916666666666668d)]
        public virtual double MetalGaugeThickness { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1d)]
        public virtual double MepHeight { get; set; }

        /// <summary>
        /// Nullable flags start as false through their initializers; the full constructor replaces
        /// them with whatever is passed, null included.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsDepthOverridden { get; set; } = false;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsDepthOverriddenRight { get; set; } = false;

        /// <summary>
        /// Initialized so an object made by the parameterless constructor has non-null attachments;
        /// FullStrapHangerSettings.Clone calls Clone on both, so they must not be null by then.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings LeftUpperAttachmentSettings = new StrapUpperAttachmentSettings();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrapUpperAttachmentSettings RightUpperAttachmentSettings = new StrapUpperAttachmentSettings();

        /// <summary>
        /// DefaultValue attributes do not set properties here, so a plain new instance has 0 for
        /// each dimension until Json.NET populates it.
        /// </summary>
        public DuctStrapHangerSettings()
        {

        }

        public DuctStrapHangerSettings(string version, double width, double mepHeight, bool? isDepthOverridden, bool? isDepthOverriddenRight, double depth, double rightDepth, double topExtension, double rightTopExtension, double metalGaugeThickness, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, StrapUpperAttachmentSettings leftUpperAttachmentSettings, StrapUpperAttachmentSettings rightUpperAttachmentSettings) : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            // Values are stored as given, with no range checks.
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
            // The initializer instances are replaced by the arguments, so passing null leaves the
            // attachment null.
            LeftUpperAttachmentSettings = leftUpperAttachmentSettings;
            RightUpperAttachmentSettings = rightUpperAttachmentSettings;
        }

        /// <summary>
        /// Strap hangers report no hardware, whatever the other settings hold.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            HardwareQuantity = 0;
        }

        /// <summary>
        /// Likewise, no coupling jam nuts are counted for strap hangers.
        /// </summary>
        public override void RefreshCouplingJamNutsQuantity()
        {
            CouplingJamNutQuantity = 0;
        }

        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            // A null or empty size list yields no condition, so callers must handle null.
            if (mepSizes.IsNullOrEmpty())
                return null;

            // The first condition decides which measure ranks the sizes; with no conditions this
            // falls back to width.
            var sizeType = Conditions.FirstOrDefault()?.SizeType ?? SizeType.WIDTH;
            // Example: sizes 12×8 and 10×14 give max width 12 under WIDTH, but max width+height 24
            // under the summed measure.
            double maxWidth = sizeType == SizeType.WIDTH
                ? mepSizes.Select(m => m.Width).Max()
                : mepSizes.Select(m => m.Width + m.Height).Max();

            // Exact equality is enough for width because the maximum came from these same values;
            // the summed measure is matched within tolerance instead.
            var maxSize = sizeType == SizeType.WIDTH
                ? mepSizes.FirstOrDefault(m => m.Width == maxWidth)
                : mepSizes.FirstOrDefault(m => (m.Width + m.Height).IsAlmostEqualTo(maxWidth));

            // Each condition is tested with its own SizeType against inclusive bounds, using
            // tolerant comparisons. With 12×8 under WIDTH, a 10–20 condition matches; if none
            // match, the result is null.
            return Conditions
                .FirstOrDefault(cond =>
                    cond.SizeType == SizeType.WIDTH
                        ? (maxSize.Width).IsGreaterThanEqualTo(cond.MepSizeMin) && (maxSize.Width).IsLessThanEqualTo(cond.MepSizeMax)
                        : (maxSize.Width + maxSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin) && (maxSize.Width + maxSize.Height).IsLessThanEqualTo(cond.MepSizeMax));
        }
    }

    /// <summary>
    /// SquareLock cable hanger that fits any MEP shape. Its duct size is kept here, and wire setup
    /// comes from the cable base.
    /// </summary>
    public class CableSquareLockHangerSettings : CableHangerSettings, DirectShapeControl.Model.IWireBased, IPlacementConditionUpdateable
    {

        public override string Abbreviation => "DTH";

        public override string Name => "SquareLock Hanger";

        public override string HangerVisualName => "SquareLock Hanger";

        public override string ClassHangerType => SquareLockHangerType.GetDescription();

        public override Galrinix.MepSystemShape MepSupport => Galrinix.MepSystemShape.ANY;

        public override HangerTypes HangerShape => HangerTypes.SQUARELOCK;

        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        /// <summary>
        /// The type is stored as a general Enum and left out of JSON. SquareLockHangerType below is
        /// the typed view that gets serialized.
        /// </summary>
        [JsonIgnore]
        public override Enum CableHangerType { get; set; } = CableSquareLockHangerTypes.DEFAULT;

        /// <summary>
        /// MepSize reads and writes DuctWidth, so setting either changes both.
        /// </summary>
        [JsonIgnore]
        public override double MepSize { get => DuctWidth; set => DuctWidth = value; }

        [JsonIgnore]
        public override double MepWidth => DuctWidth;

        [JsonIgnore]
        public override double MepHeight => DuctHeight;

        /// <summary>
        /// The getter casts, so CableHangerType must hold a CableSquareLockHangerTypes value or
        /// reading this throws.
        /// </summary>
        public CableSquareLockHangerTypes SquareLockHangerType { get => (CableSquareLockHangerTypes)CableHangerType; set => CableHangerType = value; }

        public double DuctWidth { get; set; }

        public double DuctHeight { get; set; }

        public CableSquareLockHangerSettings()
        {

        }

        public CableSquareLockHangerSettings(
            string version,
            string level,
            bool includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            double ductSize,
            double ductHeight,
            double totalWireLength,
            DirectShapeModel.Enums.CableSquareLockHangerTypes squareLockHangerTypes,
            List<TrapezeWireModel> trapezeWireModels)
            : base(version,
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
                  ductSize,
                  squareLockHangerTypes,
                  totalWireLength,
                  trapezeWireModels)
        {
            // ductSize also went to the base as its size argument; here it sets the width, and the
            // height is kept separately.
            DuctWidth = ductSize;
            DuctHeight = ductHeight;
        }

        /// <summary>
        /// Copy constructor used by Clone; each wire is copied, so editing a wire on the clone
        /// leaves the original as it was.
        /// </summary>
        public CableSquareLockHangerSettings(CableSquareLockHangerSettings settings)
            : base(settings)
        {
            DuctHeight = settings.DuctHeight;
            DuctWidth = settings.DuctWidth;
            // Restores the typed hanger type after the base copy, through the Enum-typed property.
            CableHangerType = settings.SquareLockHangerType;
            TrapezeWireModels = settings.TrapezeWireModels.Select(twm => twm.Clone() as TrapezeWireModel).ToList();
        }

        /// <summary>
        /// Delegates to the copy constructor, so the clone gets its own wire list.
        /// </summary>
        public override HangerSettings Clone()
        {
            return new CableSquareLockHangerSettings(this);
        }

        public static CableSquareLockHangerSettings GetDefault(DirectShapeModel.Enums.CableSquareLockHangerTypes squareLockHangerTypes = DirectShapeModel.Enums.CableSquareLockHangerTypes.DEFAULT)
        {
            // Two wire entries are built from the same name pattern index, count, codes and
            // secondary anchor type.
            List<TrapezeWireModel> wireModels = new List<TrapezeWireModel>()
            {

                new TrapezeWireModel(string.Format(DirectShapeControl.Static.Constants.Wires.NAME_PATTERN, 1),
                 1,
                 "DW1",
                 "DTWTOUGHLOCK01",
                 "Bang-It+ 1/4\"",
                 WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY),

                new TrapezeWireModel(string.Format(DirectShapeControl.Static.Constants.Wires.NAME_PATTERN, 1),
                 1,
                 "DW1",
                 "DTWTOUGHLOCK01",
                 "Bang-It+ 1/4\"",
                 WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY),
            };

            // Defaults give a 2.00 × 1.00 duct, a total wire length of 3.00, zero hardware and
            // jam-nut counts (via default), and no linked model.
            return new CableSquareLockHangerSettings(
                "0.0.16",
                string.Empty,
                true,
                new RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.AUTO),
                new List<string>(),
                false,
                SpacingAndOffsets.Default,
                new List<HangerSettingsConditions>(),
                default,
                default,
                new Galrinix.InsulationSpecification(),
                string.Empty,
                null,
                HangerFittingRotation.NONE,
                2.00d,
                1.00d,
                3.00d,
                squareLockHangerTypes,
                wireModels);
        }

        /// <summary>
        /// The base applies the condition first, then each wire's locking device is chosen from the
        /// condition's hanger type.
        /// </summary>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);

            TrapezeWireModels.ForEach(wire =>
            {
                // Plain SquareLock is the fallback; only an exact, case-sensitive match of
                // "SquareLock Pad" selects the pad device.
                WireLockingDeviceTypes type = WireLockingDeviceTypes.SQUARELOCK;

                if (condition.HangerType.Equals("SquareLock Pad"))
                    type = WireLockingDeviceTypes.SQUARELOCKPAD;

                // The catalog picks the SKU for the chosen device type and this wire's diameter.
                wire.WireLockingDeviceSKU = DirectShapeModel.Catalogs.CatalogRegister.Instance.GetWireLockingDevice(type, wire.Diameter);
            });
        }

        /// <summary>
        /// Makes the same device-type choice as ApplyConditionParameters, but looks the device up
        /// through a list query.
        /// </summary>
        public override void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            base.UpdateByCondition(condition);

            TrapezeWireModels.ForEach(wire =>
            {
                WireLockingDeviceTypes type = WireLockingDeviceTypes.SQUARELOCK;
                if (condition.HangerType.Equals("SquareLock Pad"))
                {
                    type = WireLockingDeviceTypes.SQUARELOCKPAD;
                }

                // Takes the first matching device's Name; if the query returns null or nothing,
                // the SKU becomes an empty string.
                wire.WireLockingDeviceSKU = DirectShapeModel.Catalogs.CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(type, wire.Diameter)?.FirstOrDefault()?.Name ?? string.Empty;
            });
        }

        /// <summary>
        /// Same selection rule as the strap version; a null or empty size list gives no condition.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            if (mepSizes.IsNullOrEmpty())
                return null;

            // As in the strap base, an empty Conditions list falls back to width ranking.
            var sizeType = Conditions.FirstOrDefault()?.SizeType ?? SizeType.WIDTH;
            double maxWidth = sizeType == SizeType.WIDTH
                ? mepSizes.Select(m => m.Width).Max()
                : mepSizes.Select(m => m.Width + m.Height).Max();

            // Exact match for width, tolerant match for the sum, since the sum is a computed
            // value.
            var maxSize = sizeType == SizeType.WIDTH
                ? mepSizes.FirstOrDefault(m => m.Width == maxWidth)
                : mepSizes.FirstOrDefault(m => (m.Width + m.Height).IsAlmostEqualTo(maxWidth));

            // Conditions are tried in list order, so when ranges overlap the earlier one wins.
            return Conditions
                .FirstOrDefault(cond =>
                    cond.SizeType == SizeType.WIDTH
                        ? (maxSize.Width).IsGreaterThanEqualTo(cond.MepSizeMin) && (maxSize.Width).IsLessThanEqualTo(cond.MepSizeMax)
                        : (maxSize.Width + maxSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin) && (maxSize.Width + maxSize.Height).IsLessThanEqualTo(cond.MepSizeMax));
        }
    }
}
