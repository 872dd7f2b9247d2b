/*
 * Holds the settings for a single-rod tear drop hanger, built on MonoHangerSettings. Its display
 * name, class text and shape come from constants or from the current subtype and are kept out of
 * JSON, so only the subtype itself is saved. ProcessVariesParameters runs the base resolution
 * first and then swaps a VARIES subtype for the old concrete one. GetDefault and Clone both go
 * through the full constructor, which hands every shared value to the base before setting the
 * subtype. RefreshHardwareQuantity and GetHangerSize give the fixed hardware count and the
 * catalog-based size used for this hanger type.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using Galrinix;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Settings
{
    /// <summary>
    /// Settings for a single-rod tear drop hanger. Holds the subtype and fixes the shape, name and
    /// abbreviation.
    /// </summary>
    public class TearDropHangerSettings : MonoHangerSettings
    {
        #region Properties

        /// <summary>
        /// Computed from the current subtype each time it is read, so changing TearDropHangerType
        /// changes this text at once.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => TearDropHangerType.GetDescription<TearDropHangerTypes>();

        [JsonIgnore]
        public override string Abbreviation => "TD";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Tear Drop Hanger";

        /// <summary>
        /// Returns the same description text as ClassHangerType, so both follow the subtype
        /// together.
        /// </summary>
        [JsonIgnore]
        public override string HangerVisualName => TearDropHangerType.GetDescription<TearDropHangerTypes>();

        /// <summary>
        /// A missing subtype in JSON is populated with DEFAULT.
        /// </summary>
        [DefaultValue(TearDropHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual TearDropHangerTypes TearDropHangerType { get; set; }

        /// <summary>
        /// Because it is ignored in JSON, the shape always comes from the class and is never read
        /// back from stored data.
        /// </summary>
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.TEAR_DROP;
        #endregion


        #region Constructor

        /// <summary>
        /// All arguments except type are passed to the base by position, so their order must match
        /// the base constructor's parameter list.
        /// </summary>
        public TearDropHangerSettings(string version, double mepSize, RodModel rod, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, TearDropHangerTypes type, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden,
            InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType)
        : base(version, mepSize, rod, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation,
                  isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            // Set after the base constructor has finished, so nothing in the base can see the
            // subtype while it builds.
            this.TearDropHangerType = type;
        }

        /// <summary>
        /// Leaves the subtype at the enum's zero value unless it is set afterward or populated with
        /// DEFAULT while reading JSON.
        /// </summary>
        public TearDropHangerSettings()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Base values are resolved first. The old settings must be tear drop settings, or an
        /// ArgumentException is thrown.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base runs before the type check, so a wrong-typed old settings object throws
            // only after the base values have been resolved.
            base.ProcessVariesParameters(oldHangerSettings);
            // A null old settings object also fails the cast and throws the same
            // ArgumentException.
            TearDropHangerSettings old = oldHangerSettings as TearDropHangerSettings ?? throw new ArgumentException("Not valid type of settings");

            // A VARIES subtype is replaced by the old concrete subtype.
            if (TearDropHangerType == TearDropHangerTypes.VARIES)
            {
                // For example, new VARIES with old DEFAULT leaves this settings object holding
                // DEFAULT.
                TearDropHangerType = old.TearDropHangerType;
            }
        }

        /// <summary>
        /// Settings of any other hanger class never count as equal here.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // A null argument also fails the type test, so the method returns false instead of
            // calling the base.
            if (hangerSettingsToCompare is not TearDropHangerSettings)
                return false;

            // Reached only when both objects are tear drop settings, so the base compares two
            // settings of the same class.
            return base.HasEqualDimensions(hangerSettingsToCompare);
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Factory defaults: a 3/8" size, one rod named by pattern index 1, auto nearest-structure
        /// attachment, and zero hardware until it is refreshed.
        /// </summary>
        public static TearDropHangerSettings GetDefault()
        {
            // The text is read as fractional feet and inches, and Value gives the size in the
            // Length type's own stored unit.
            Length defMepLength = new("3/8\"", LengthUnits.FractionalFootInches);
            double defMepSize = defMepLength.Value;
            // The first rod is named with pattern index 1 and uses the same default size as the
            // hanger.
            RodModel FistRod = new(
                string.Format(Constants.Rods.NAME_PATTERN, 1),
                false,
                1, false, defMepSize, "07542-PWR", "Welded Beam Attachment", "", 0,
                DirectShapeModel.Enums.RodTopHardware.Anchor, false, DirectShapeModel.Enums.SideTopClampAttachment.None, DirectShapeModel.Enums.BeamTypes.None);
            // The level and system abbreviation start empty and the linked model starts null, so
            // callers must fill them before placing a hanger.
            TearDropHangerSettings model = new(
                "0.0.18",
                defMepSize, 
                FistRod,
                string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                type: TearDropHangerTypes.DEFAULT,
                snappingRequireUpdate: false,
                spacingAndOffsets: SpacingAndOffsets.Default,
                conditions: new List<HangerSettingsConditions>(),
                hardwareQuantity: 0,
                couplingJamNutQuantity: 0,
                insulationSpecification: new InsulationSpecification(),
                systemAbbreviation: string.Empty,
                linkedModel: null,
                rotation: HangerFittingRotation.NONE,
                isInsulationInsertOverriden: false,
                insulationInsert: InsulationInsertsTypes.None,
                elevationFromStructure: 0,
                elevationFloor: 0,
                isHangerTypeOverriden: false,
                overridenHangerType: string.Empty
                );
            return model;
        }

        /// <summary>
        /// Rod, lists, spacing and insulation are copied. RodAttachmentSettings and RemovedHangers
        /// stay shared with the source.
        /// </summary>
        public override HangerSettings Clone()
        {
            // MepIds is copied into a new list, and a null Conditions list becomes an empty list,
            // so the clone always has a Conditions list. A null SpacingAndOffsets stays null.
            TearDropHangerSettings model = new(
                Version,
                MepSize,
                Rod.Clone(),
                Level,
                includeInsulation: IncludeInsulation,
                rodAttachmentSettings: RodAttachmentSettings,
                mepIds: MepIds.ToList(),
                type: TearDropHangerType,
                snappingRequireUpdate: SnappingRequireUpdate,
                spacingAndOffsets: (SpacingAndOffsets)this.SpacingAndOffsets?.CloneNecessary(),
                conditions: Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(),
                hardwareQuantity: HardwareQuantity,
                couplingJamNutQuantity: CouplingJamNutQuantity,
                insulationSpecification: this.InsulationSpecification.Clone(),
                systemAbbreviation: SystemAbbreviation,
                linkedModel: LinkedModel,
                rotation: this.Rotation,
                isInsulationInsertOverriden: this.IsInsulationInsertOverriden,
                insulationInsert: this.InsulationInsert,
                elevationFromStructure: this.ElevationFromStructure,
                elevationFloor: this.ElevationFloor,
                isHangerTypeOverriden: this.IsHangerTypeOverriden,
                overridenHangerType: this.OverridenHangerType
                )
            {
                // Each field point is cloned one by one, and a null list stays null. The flags
                // that follow are copied as plain values.
                FieldPoints = this.FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };

            return model;
        }

        /// <summary>
        /// Hardware count for this type is always 2.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            // Overwrites any count given to the constructor or read from JSON whenever a refresh
            // runs.
            this.HardwareQuantity = 2;
        }

        public static List<Length> GetPossibleRodSizes()
        {
            // Hands the call straight to the shared HangerModelUtils helper and returns its list
            // unchanged.
            return HangerModelUtils.GetPossibleRodSizes();
        }

        /// <summary>
        /// Returns the catalog tear drop size for MepSize in decimal feet, or MepSize when the
        /// catalog has no entry.
        /// </summary>
        public override double GetHangerSize()
        {
            // The tear drop entry for MepSize is looked up through the shared catalog register
            // instance.
            var hangerDim = DirectShapeModel.Hangers.Dimensions.CatalogHangerDimensionsExtensions.GetTearDropDimensions(DirectShapeModel.Catalogs.CatalogRegister.Instance, MepSize);
            // A found entry's size is read in decimal feet. With no entry, MepSize is returned as
            // it is, so a size missing from the catalog passes through unchanged.
            return hangerDim?.MepSize[LengthUnits.DecimalFeet] ?? this.MepSize;
        }
        #endregion
    }
}
