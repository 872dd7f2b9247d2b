/*
 * Describes the settings of a split ring hanger configured with one rod: it adds a split ring type
 * to the shared settings, and derives its names and labels from that type. GetDefault builds a
 * starting instance around a default rod. Clone makes a separate copy through the full constructor
 * and then copies the remaining state. ProcessVariesParameters fills a VARIES type from earlier
 * settings after the base class has done its own merging. GetHangerSize looks the stored MEP size
 * up in the split ring dimension table.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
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
    public class SplitRingHangerSettings : MonoHangerSettings
    {
        #region Properties

        [JsonIgnore]
        public override string ClassHangerType => SplitRingHangerType.GetDescription<SplitRingHangerTypes>();

        [JsonIgnore]
        public override string Abbreviation => "SRH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Split Ring Hanger";

        [JsonIgnore]
        public override string HangerVisualName => SplitRingHangerType.GetDescription<SplitRingHangerTypes>();

        /// <summary>
        /// When the JSON has no value for this property, deserialization fills in DEFAULT.
        /// </summary>
        [DefaultValue(SplitRingHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual SplitRingHangerTypes SplitRingHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.SPLIT_RING;
        #endregion


        #region Constructor

        /// <summary>
        /// Passes every shared setting to the base constructor in order and stores only the split
        /// ring type here.
        /// </summary>
        public SplitRingHangerSettings(string version, double mepSize, RodModel rod, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, SplitRingHangerTypes type, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden,
            InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType)
        : base(version, mepSize, rod, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification,systemAbbreviation,linkedModel,rotation, 
            isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            this.SplitRingHangerType = type;
        }

        public SplitRingHangerSettings()
        {

        }
        #endregion

        #region Methods

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs first, so a wrong argument is only caught after it has been
            // processed: a null or non split ring argument makes the as cast yield null and raises
            // ArgumentException.
            base.ProcessVariesParameters(oldHangerSettings);
            SplitRingHangerSettings old = oldHangerSettings as SplitRingHangerSettings ?? throw new ArgumentException("Not valid type of settings");

            // VARIES is replaced by the old type, so the result stays VARIES only if the old
            // settings also held it; any concrete type is kept as set.
            if (SplitRingHangerType == SplitRingHangerTypes.VARIES)
            {
                SplitRingHangerType = old.SplitRingHangerType;
            }
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Rejects any other settings class up front, so matching base dimensions alone never
            // make this hanger equal to a different kind.
            if (hangerSettingsToCompare is not SplitRingHangerSettings)
                return false;

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }
        #endregion

        #region Static Methods
        public static SplitRingHangerSettings GetDefault()
        {
            // The default MEP size is the value of a 3/8 inch length in whatever unit Length.Value
            // reports, and the same number is also handed to the rod.
            Length defMepLength = new("3/8\"", LengthUnits.FractionalFootInches);
            double defMepSize = defMepLength.Value;
            // Default rod named from the rod name pattern with index 1; its other values are fixed
            // literals.
            RodModel FistRod = new(
                string.Format(Constants.Rods.NAME_PATTERN, 1),
                false,
                1, false, defMepSize, "07542-PWR", "Welded Beam Attachment", "", 0,
                DirectShapeModel.Enums.RodTopHardware.Anchor, false, DirectShapeModel.Enums.SideTopClampAttachment.None, DirectShapeModel.Enums.BeamTypes.None);
            // New defaults attach to the nearest structure with the AUTO id, whereas
            // ResetToNearestStructure stores INVALID_GUID instead; lists start empty and
            // quantities and elevations start at zero.
            SplitRingHangerSettings model = new(
                "0.0.18",
                defMepSize, 
                FistRod,
                string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                type: SplitRingHangerTypes.DEFAULT,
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

        public override HangerSettings Clone()
        {
            // The constructor gets a cloned rod, a new id list, cloned conditions, spacing and
            // insulation specification; a null Conditions becomes an empty list, while a null
            // SpacingAndOffsets stays null.
            SplitRingHangerSettings model = new(
                Version,
                MepSize,
                Rod.Clone(),
                Level,
                includeInsulation: IncludeInsulation,
                rodAttachmentSettings: RodAttachmentSettings,
                mepIds: MepIds.ToList(),
                type: SplitRingHangerType,
                snappingRequireUpdate: SnappingRequireUpdate,
                spacingAndOffsets: (SpacingAndOffsets)this.SpacingAndOffsets?.CloneNecessary(),
                conditions: Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(),
                hardwareQuantity: HardwareQuantity,
                couplingJamNutQuantity: CouplingJamNutQuantity,
                insulationSpecification: this.InsulationSpecification.Clone(),
                systemAbbreviation: SystemAbbreviation,
                linkedModel: LinkedModel,
                rotation: this.Rotation,
                isInsulationInsertOverriden: IsInsulationInsertOverriden,
                insulationInsert: InsulationInsert,
                elevationFromStructure: this.ElevationFromStructure,
                elevationFloor: ElevationFloor,
                isHangerTypeOverriden: this.IsHangerTypeOverriden,
                overridenHangerType: OverridenHangerType
                )
            {
                // State the constructor does not take is set afterwards by this initializer; field
                // points are cloned one by one, and a null list stays null.
                FieldPoints = this.FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };

            return model;
        }

        public override void RefreshHardwareQuantity()
        {
            // Sets the quantity to a fixed 0 regardless of size or rod.
            this.HardwareQuantity = 0;
        }
        
        public static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }

        public override double GetHangerSize()
        {
            var hangerDim = DirectShapeControl.Model.Hangers.Dimensions.SplitRingHangerDimensions.GetDimensionsBySize(MepSize);
            // Returns the matched entry's size in decimal feet; when no entry matches MepSize, the
            // stored MepSize comes back unchanged.
            return hangerDim?.MepSize[LengthUnits.DecimalFeet] ?? this.MepSize;
        }

        #endregion
    }
}
