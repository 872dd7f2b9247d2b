/*
 * Describes the settings of a split ring strap hanger carried by two rods: it adds a strap type to
 * the shared two-rod settings and derives its names and labels from that type. GetDefault builds a
 * starting instance whose second rod is a renamed copy of the first. Clone rebuilds a separate
 * copy through the full constructor before copying the remaining state, and
 * ProcessVariesParameters fills a VARIES type from earlier settings after the base merge.
 * GetHangerSize resolves its size through the shared catalog register.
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
    public class SplitRingStrapHangerSettings : TwoRodsSinglePipeHangerSettings
    {
        #region Properties

        [JsonIgnore]
        public override string ClassHangerType => SplitRingStrapHangerType.GetDescription<SplitRingStrapHangerTypes>();

        [JsonIgnore]
        public override string Abbreviation => "SRSH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Split Ring Strap Hanger";

        [JsonIgnore]
        public override string HangerVisualName => SplitRingStrapHangerType.GetDescription<SplitRingStrapHangerTypes>();

        /// <summary>
        /// When the JSON has no value for this property, deserialization fills in DEFAULT.
        /// </summary>
        [DefaultValue(SplitRingStrapHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual SplitRingStrapHangerTypes SplitRingStrapHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.SPLIT_RING_STRAP;
        #endregion


        #region Constructor

        /// <summary>
        /// Forwards both rods and every shared setting to the base constructor in order, and keeps
        /// only the strap type here.
        /// </summary>
        public SplitRingStrapHangerSettings(string version, double mepSize, RodModel rod, RodModel secondRod, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, SplitRingStrapHangerTypes type, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation,
            bool? isInsulationInsertOverriden, InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType)
        : base(
            version, 
            mepSize, 
            rod, 
            secondRod, 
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
            isInsulationInsertOverriden, 
            insulationInsert, 
            elevationFromStructure, 
            elevationFloor, 
            isHangerTypeOverriden, 
            overridenHangerType
        )
        {
            this.SplitRingStrapHangerType = type;
        }

        public SplitRingStrapHangerSettings()
        {

        }
        #endregion

        #region Methods

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs first; a null or differently typed argument then makes the as
            // cast yield null and raises ArgumentException.
            base.ProcessVariesParameters(oldHangerSettings);
            SplitRingStrapHangerSettings old = oldHangerSettings as SplitRingStrapHangerSettings ?? throw new ArgumentException("Not valid type of settings");

            // VARIES is swapped for the old type, so it survives only when the old settings were
            // VARIES too; a concrete type is left as set.
            if (SplitRingStrapHangerType == SplitRingStrapHangerTypes.VARIES)
            {
                SplitRingStrapHangerType = old.SplitRingStrapHangerType;
            }
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Any other settings class is rejected before the base comparison, so equal base
            // dimensions alone are not enough.
            if (hangerSettingsToCompare is not SplitRingStrapHangerSettings)
                return false;

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }
        #endregion
        #region Static Methods
        public static SplitRingStrapHangerSettings GetDefault()
        {
            // The default MEP size is the value of a 3/8 inch length in whatever unit Length.Value
            // reports, and that same number is also handed to the first rod.
            Length defMepLength = new("3/8\"", LengthUnits.FractionalFootInches);
            double defMepSize = defMepLength.Value;
            RodModel FistRod = new(
                string.Format(Constants.Rods.NAME_PATTERN, 1),
                false,
                1, false, defMepSize, "07542-PWR", "Welded Beam Attachment", "", 0,
                DirectShapeModel.Enums.RodTopHardware.Anchor, false, DirectShapeModel.Enums.SideTopClampAttachment.None, DirectShapeModel.Enums.BeamTypes.None);
            // Cloning then renaming makes the two default rods the same except for their names,
            // which take index 1 and 2 of the rod name pattern.
            RodModel SecondRod = FistRod.Clone();
            SecondRod.Name = string.Format(Constants.Rods.NAME_PATTERN, 2);
            // The attachment defaults to nearest structure with the AUTO id; the unnamed empty
            // list sits in the mepIds slot, and quantities and elevations start at zero.
            SplitRingStrapHangerSettings model = new(
                "0.0.18",
                defMepSize, 
                FistRod,
                SecondRod,
                string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                type: SplitRingStrapHangerTypes.DEFAULT,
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
            // Both rods are cloned separately and the id list is copied into a new list; a null
            // Conditions becomes an empty list, while a null SpacingAndOffsets stays null.
            SplitRingStrapHangerSettings model = new(
                Version,
                MepSize,
                Rod.Clone(),
                SecondRod.Clone(),
                Level,
                includeInsulation: IncludeInsulation,
                rodAttachmentSettings: RodAttachmentSettings,
                mepIds: MepIds.ToList(),
                type: SplitRingStrapHangerType,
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
                // Properties the constructor does not take are set afterwards here; field points
                // are cloned one by one and a null list stays null.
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
            // Fixed at 4 whatever the size or rods, while the split ring hanger sets 0.
            this.HardwareQuantity = 4;
        }
        
        /// <summary>
        /// Delegates to the shared rod size list, the same one the split ring hanger returns.
        /// </summary>
        public static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }
        public override double GetHangerSize()
        {
            // Asks the catalog register instance for the split ring strap entry matching MepSize
            // and returns its size in decimal feet, or the stored MepSize unchanged when none is
            // found.
            var hangerDim = DirectShapeModel.Hangers.Dimensions.CatalogHangerDimensionsExtensions.GetSplitRingStrapDimensions(DirectShapeModel.Catalogs.CatalogRegister.Instance, MepSize);
            return hangerDim?.MepSize[LengthUnits.DecimalFeet] ?? this.MepSize;
        }
        #endregion
    }
}
