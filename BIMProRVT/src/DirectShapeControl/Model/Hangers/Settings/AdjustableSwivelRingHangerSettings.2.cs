/*
 * Holds the placement settings for one adjustable swivel ring hanger, adding only its subtype enum
 * to the single-hanger settings base. The identity members (type description, abbreviation, name
 * and shape) are computed and marked JsonIgnore. Serialization therefore carries the base data
 * plus AdjustableSwivelRingHangerType, which Populate fills with DEFAULT when the JSON lacks it.
 * GetDefault builds a seed instance through the full constructor. Clone rebuilds a copy through
 * that same constructor and then sets the three members the constructor does not take.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using RevitMEPModelManager.MEP_Model;

namespace DirectShapeControl.Model.Hangers.Settings
{
    /// <summary>
    /// The parameterless constructor leaves AdjustableSwivelRingHangerType at the enum's zero
    /// value. The DefaultValue attribute does not set it in code; only Json.NET's Populate handling
    /// applies that value while reading JSON.
    /// </summary>
    public class AdjustableSwivelRingHangerSettings : MonoHangerSettings
    {
        /// <summary>
        /// Read from the subtype's description on every access, so ClassHangerType and
        /// HangerVisualName both follow any change to AdjustableSwivelRingHangerType.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType =>
            AdjustableSwivelRingHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "ASRH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Adjustable Swivel Ring Hanger";

        [JsonIgnore]
        public override string HangerVisualName => AdjustableSwivelRingHangerType.GetDescription();


        /// <summary>
        /// Different types for the Adjustable Swivel Ring hangers supported in Direct Shape
        /// </summary>
        [DefaultValue(AdjustableSwivelRingHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual AdjustableSwivelRingHangerTypes AdjustableSwivelRingHangerType { get; set; }

        /// <summary>
        /// Fixed for the class, so every subtype, VARIES included, reports the same shape.
        /// </summary>
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.ADJUSTABLE_SWIVEL_RING;

        /// <summary>
        /// AdjustableSwivelRingHangerSettings default constructor for reflection purposes.
        /// </summary>
        public AdjustableSwivelRingHangerSettings()
        {
        }

        /// <summary>
        /// AdjustableSwivelRingHangerSettings full constructor
        /// </summary>
        public AdjustableSwivelRingHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            AdjustableSwivelRingHangerTypes type,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            bool? isInsulationInsertOverriden,
            InsulationInsertsTypes insulationInsert,
            double elevationFromStructure,
            double elevationFloor,
            bool? isHangerTypeOverriden,
            string overridenHangerType)
            : base(version,
                mepSize,
                rod,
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
            // The base constructor has already stored every shared value, so only the subtype is
            // left to assign here.
            AdjustableSwivelRingHangerType = type;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base pass runs before the type check below. If a mismatched settings object is
            // passed, its base values are already merged when the ArgumentException is thrown.
            base.ProcessVariesParameters(oldHangerSettings);

            if (!(oldHangerSettings is AdjustableSwivelRingHangerSettings adjSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // Only a VARIES subtype is replaced from the old settings, and any concrete value on
            // this instance is kept. For example, this=VARIES with old=DEFAULT gives DEFAULT,
            // while this=DEFAULT stays DEFAULT whatever the old value is.
            if (AdjustableSwivelRingHangerType == AdjustableSwivelRingHangerTypes.VARIES)
            {
                AdjustableSwivelRingHangerType = adjSettings.AdjustableSwivelRingHangerType;
            }
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // A settings object of another class never counts as having equal dimensions, even
            // when its base values match.
            if (!(hangerSettingsToCompare is AdjustableSwivelRingHangerSettings hangerToCompare))
            {
                return false;
            }

            // No subtype comparison is added, so two instances that differ only in
            // AdjustableSwivelRingHangerType still compare as equal here.
            return base.HasEqualDimensions(hangerToCompare);
        }

        public static AdjustableSwivelRingHangerSettings GetDefault()
        {
            // The fractional inch text is parsed into a Length. Its Value is passed both as the
            // MEP size and as the rod size argument below, so the two start out equal.
            Length tempMepSize = new Length(
                "3/8\"",
                LengthUnits.FractionalFootInches
            );

            // Rod arguments are positional; the rod name comes from the rods name pattern filled
            // with index 1.
            RodModel tempRod = new RodModel(
                string.Format(
                    Constants.Rods.NAME_PATTERN,
                    1
                ),
                false,
                1,
                false,
                tempMepSize.Value,
                "07542-PWR",
                "Welded Beam Attachment",
                "",
                0,
                DirectShapeModel.Enums.RodTopHardware.Anchor,
                false,
                DirectShapeModel.Enums.SideTopClampAttachment.None,
                DirectShapeModel.Enums.BeamTypes.None,
                0, 0
            );

            // MepIds and conditions are seeded as empty lists rather than null, so a later Clone
            // has lists to copy.
            return new AdjustableSwivelRingHangerSettings(
                version: "0.0.16",
                mepSize: tempMepSize.Value,
                rod: tempRod,
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                type: AdjustableSwivelRingHangerTypes.DEFAULT,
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
        }

        public override HangerSettings Clone()
        {
            // Members copied through a Clone call, along with the new MepIds list, are not shared
            // with the copy, while RodAttachmentSettings is assigned without a Clone call. Rod,
            // MepIds and InsulationSpecification are dereferenced with no null check, so all three
            // must be set before cloning.
            string version = Version;
            double mepSize = MepSize;
            RodModel rod = Rod.Clone();
            string level = Level;
            bool? includeInsulation = IncludeInsulation;
            RodAttachmentSettings rodAttachmentSettings = RodAttachmentSettings;
            List<string> mepIds = MepIds.ToList();
            AdjustableSwivelRingHangerTypes type = AdjustableSwivelRingHangerType;
            bool snappingRequireUpdate = SnappingRequireUpdate;
            // Because of the null-conditional call, a null SpacingAndOffsets stays null in the
            // copy.
            SpacingAndOffsets spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            // A null Conditions list becomes an empty list in the copy instead of staying null.
            List<HangerSettingsConditions> conditions = Conditions?.Select(c => c.Clone()).ToList()
                ?? new List<HangerSettingsConditions>();
            int hardwareQuantity = HardwareQuantity;
            int couplingJamNutQuantity = CouplingJamNutQuantity;
            InsulationSpecification insulationSpecification = InsulationSpecification.Clone();
            string systemAbreviation = SystemAbbreviation;
            string linkedModel = LinkedModel;
            HangerFittingRotation rotation = Rotation;
            bool? isInsulationInsertOverriden = IsInsulationInsertOverriden;
            InsulationInsertsTypes insulationInsert = InsulationInsert;
            double elevationFromStructure = ElevationFromStructure;
            double elevationFloor = ElevationFloor;
            bool? isHangerTypeOverriden = IsHangerTypeOverriden;
            string overridenHangerType = OverridenHangerType;

            var clone = new AdjustableSwivelRingHangerSettings(
                version,
                mepSize,
                rod,
                level,
                includeInsulation,
                rodAttachmentSettings,
                mepIds,
                type,
                snappingRequireUpdate,
                spacingAndOffsets,
                conditions,
                hardwareQuantity,
                couplingJamNutQuantity,
                insulationSpecification,
                systemAbreviation,
                linkedModel,
                rotation,
                isInsulationInsertOverriden,
                insulationInsert, 
                elevationFromStructure,
                elevationFloor,
                isHangerTypeOverriden,
                overridenHangerType
            );
            // These three members are not constructor parameters, so they are set after
            // construction. FieldPoints items are cloned one by one and a null list stays null,
            // while RemovedHangers is assigned as the same reference.
            clone.FieldPoints = FieldPoints?.Select(p => p.Clone())?.ToList();
            clone.IsExtraHanger = IsExtraHanger;
            clone.RemovedHangers = RemovedHangers;
            return clone;
        }

        public override void RefreshHardwareQuantity()
        {
            // This hanger counts no hardware; the band hanger sets its count to one instead.
            HardwareQuantity = 0;
        }

        internal static List<Length> GetPossibleRodSizes()
        {
            // Delegates to the shared rod size list, so this hanger offers exactly the rod sizes
            // the band hanger offers.
            return HangerModelUtils.GetPossibleRodSizes();
        }
    }
}
