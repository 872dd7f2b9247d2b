/*
 * Holds the placement settings for one band hanger. It builds on the washer-styled single-hanger
 * base, which takes washer and nut names, and adds only the band subtype enum. Computed identity
 * members are JsonIgnore, so JSON carries the base data plus BandHangerType, which is populated
 * with DEFAULT when absent. GetDefault seeds an instance with flat washer and hex nut names. Clone
 * copies through the full constructor and then sets the members that constructor does not take.
 * This class also fixes the hardware count at one and offers only the round washer style.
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
    /// The parameterless constructor leaves BandHangerType at the enum's zero value. The DEFAULT
    /// from the attribute is applied only by Json.NET's Populate handling while reading JSON.
    /// </summary>
    public class BandHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Taken from the band subtype's description on each read, so ClassHangerType and
        /// HangerVisualName change together whenever BandHangerType is reassigned.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType =>
            BandHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "BH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Band Hanger";

        [JsonIgnore]
        public override string HangerVisualName => BandHangerType.GetDescription();

        /// <summary>
        /// Constant for the class; the band subtype has no effect on the reported shape.
        /// </summary>
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.BAND;

        /// <summary>
        /// Different types for the Band hangers supported in Direct Shape
        /// </summary>
        [DefaultValue(BandHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual BandHangerTypes BandHangerType { get; set; }

        /// <summary>
        /// BandHangerSettings default constructor for reflection purposes.
        /// </summary>
        public BandHangerSettings()
        {
        }

        /// <summary>
        /// BandHangerSettings full constructor
        /// </summary>
        public BandHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            bool? isHangerWasherOverriden,
            string hangerWasher,
            string hangerNut,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            BandHangerTypes type,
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
                isHangerWasherOverriden,
                hangerWasher,
                hangerNut,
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
            // The washer, nut and all other shared values have already been stored by the base
            // constructor, so only the subtype remains.
            BandHangerType = type;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge happens first, so if the type check below throws, the base values
            // have already been taken from the mismatched object.
            base.ProcessVariesParameters(oldHangerSettings);

            if (!(oldHangerSettings is BandHangerSettings bandSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // A VARIES band type is resolved from the old settings, while any concrete type on
            // this instance wins. For example, VARIES with old=DEFAULT yields DEFAULT.
            if (BandHangerType == BandHangerTypes.VARIES)
            {
                BandHangerType = bandSettings.BandHangerType;
            }
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Settings of any other class, washer-styled or not, never count as dimensionally
            // equal.
            if (!(hangerSettingsToCompare is BandHangerSettings hangerToCompare))
            {
                return false;
            }

            // The band subtype is not compared, so instances that differ only in BandHangerType
            // are equal as far as this method is concerned.
            return base.HasEqualDimensions(hangerToCompare);
        }

        public static BandHangerSettings GetDefault()
        {
            // The 3/8 inch text is parsed once, and its Value feeds both the MEP size and the rod
            // size argument, so both defaults match.
            Length tempMepSize = new Length(
                "3/8\"",
                LengthUnits.FractionalFootInches
            );

            // Positional rod arguments, with the rod name built from the rods name pattern and
            // index 1.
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

            // The washer is not marked as overridden and starts with the flat washer and hex nut
            // names. Empty MepIds and condition lists are passed rather than null, which Clone
            // relies on when it copies them.
            return new BandHangerSettings(
                version: "0.0.16",
                mepSize: tempMepSize.Value,
                rod: tempRod,
                isHangerWasherOverriden: false,
                hangerWasher: "Flat Washer",
                hangerNut: "Hex Nut",
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                type: BandHangerTypes.DEFAULT,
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
            // The washer override flag and the washer and nut names are plain values copied
            // straight across. Rod, InsulationSpecification, conditions and spacing go through
            // Clone calls, and MepIds gets a new list. Rod, MepIds and InsulationSpecification
            // have no null check, so they must be set first.
            string version = Version;
            double mepSize = MepSize;
            RodModel rod = Rod.Clone();
            bool? isHangerWasherOverriden = IsHangerWasherOverriden;
            string hangerWasher = HangerWasher;
            string hangerNut = HangerNut;
            string level = Level;
            bool? includeInsulation = IncludeInsulation;
            RodAttachmentSettings rodAttachmentSettings = RodAttachmentSettings;
            List<string> mepIds = MepIds.ToList();
            BandHangerTypes type = BandHangerType;
            bool snappingRequireUpdate = SnappingRequireUpdate;
            // A null SpacingAndOffsets remains null in the copy through the null-conditional call.
            SpacingAndOffsets spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            // Each condition is cloned individually, and a missing list is replaced by an empty
            // one.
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

            var clone = new BandHangerSettings(
                version,
                mepSize,
                rod,
                isHangerWasherOverriden,
                hangerWasher,
                hangerNut,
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
            // These members are not accepted by the constructor and are copied here. Field points
            // are cloned item by item and a null list stays null, whereas RemovedHangers shares
            // the original reference.
            clone.FieldPoints = FieldPoints?.Select(p => p.Clone())?.ToList();
            clone.IsExtraHanger = IsExtraHanger;
            clone.RemovedHangers = RemovedHangers;
            return clone;
        }

        public override void RefreshHardwareQuantity()
        {
            // Sets the count to one regardless of any other setting, where the swivel ring hanger
            // sets zero.
            HardwareQuantity = 1;
        }

        internal static List<Length> GetPossibleRodSizes()
        {
            // Uses the same shared rod size list as the swivel ring hanger.
            return HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<WasherTypes> GetPossibleWasherStyles() 
        {
            // Only the round washer style is offered. A new list is built on each call, so a
            // caller's changes to it do not reach later calls.
            return new List<WasherTypes>() { WasherTypes.Round };
        }
    }
}
