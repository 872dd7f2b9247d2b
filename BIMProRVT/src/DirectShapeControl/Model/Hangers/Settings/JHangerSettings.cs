/*
 * Holds the settings for a J-shaped hanger by adding a J subtype to the washer-styled
 * single-hanger base settings. The display properties are computed and kept out of JSON, while
 * JType is serialized. GetDefault builds a starter instance with a 3/8" size and a single rod.
 * Clone rebuilds the object through the full constructor and then sets the remaining properties.
 * ProcessVariesParameters lets the base class resolve its fields first, then replaces a VARIES
 * subtype with the one from the previous settings.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Static;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class JHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <inheritdoc />
        [JsonIgnore]
        public override string ClassHangerType => JType.GetDescription();

        /// <summary>
        /// Abbreviation of hanger settings for displaying
        /// </summary>
        [JsonIgnore]
        public override string Abbreviation => "JH";

        /// <inheritdoc />
        [JsonIgnore]
        public override string Base64Preview => EmbeddedResource.J_Hanger.ByteArray.AsBase64();

        /// <summary>
        /// Name of hanger for displaying
        /// </summary>
        [JsonIgnore]
        public override string Name => "J Hanger";

        /// <inheritdoc />
        [JsonIgnore]
        public override string HangerVisualName => JType.GetDescription();

        /// <inheritdoc />
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.J;

        /// <summary>
        /// When JSON has no JType property, the DefaultValue and Populate pair makes
        /// deserialization assign DEFAULT instead of the enum's zero value.
        /// </summary>
        [DefaultValue(JHangerTypes.DEFAULT), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual JHangerTypes JType { get; set; }

        /// <summary>
        /// Leaves every property at its default, so Newtonsoft.Json can construct the object and
        /// then fill properties from JSON.
        /// </summary>
        public JHangerSettings()
        {

        }

        /// <summary>
        /// Every argument except type goes to the base constructor in the same order, and only
        /// JType is stored by this class.
        /// </summary>
        public JHangerSettings(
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
            JHangerTypes type,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<Rules.HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation,
            string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden,
            InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType) : base(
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
                snappingRequireUpdate,
                spacingAndOffsets,
                conditions,
                hardwareQuantity,
                couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            this.JType = type;
        }

        public static JHangerSettings GetDefault()
        {
            // Parses the fractional foot-inch text and keeps its numeric Value, which serves as
            // the MEP size and is also passed into the rod.
            var mepSize = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The rod name comes from formatting NAME_PATTERN with 1.
            var rod = new RodModel(String.Format(Constants.Rods.NAME_PATTERN, 1), false, 1, false, mepSize, "07542-PWR", "Welded Beam Attachment", "", 0D, DirectShapeModel.Enums.RodTopHardware.Anchor,
               
                false, DirectShapeModel.Enums.SideTopClampAttachment.None, DirectShapeModel.Enums.BeamTypes.None, 0D, 0D);
            // The defaults include no MEP ids, no conditions, zero hardware and jam nut
            // quantities, a null linked model and no rotation.
            return new JHangerSettings("0.0.18",
                mepSize,
                rod,
                false,
                "Flat Washer",
                "Hex Nut",
                string.Empty,
                true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                JHangerTypes.DEFAULT,
                false,
                SpacingAndOffsets.Default,
                new List<Rules.HangerSettingsConditions>(),
                0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, false, InsulationInsertsTypes.None, 0, 0, false, string.Empty);
        }

        public override  void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base call runs before the type check, so its changes are already applied if the
            // exception below is thrown.
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is JHangerSettings typedOldHangerSettings)) throw new ArgumentException("Not valid type of settings");
            // Only a VARIES subtype is replaced; for example, VARIES with an old subtype of
            // DEFAULT becomes DEFAULT, while any other value is kept.
            if (JType == JHangerTypes.VARIES) JType = typedOldHangerSettings.JType;
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Any other settings type is unequal at once. JType itself is not compared here, so
            // only the base dimensions decide.
            if (!(hangerSettingsToCompare is JHangerSettings)) return false;
            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        /// <summary>
        /// Rod, MEP ids, conditions and the insulation specification get fresh copies.
        /// RodAttachmentSettings is passed as is, a null SpacingAndOffsets stays null, and null
        /// Conditions become an empty list.
        /// </summary>
        public override HangerSettings Clone() =>
            new JHangerSettings(
                Version,
                MepSize,
                Rod.Clone(),
                IsHangerWasherOverriden,
                HangerWasher,
                HangerNut,
                Level,
                IncludeInsulation,
                RodAttachmentSettings,
                MepIds.ToList(),
                JType,
                SnappingRequireUpdate,
                SpacingAndOffsets?.CloneNecessary(),
                Conditions?.Select(c => c.Clone()).ToList() ?? new List<Rules.HangerSettingsConditions>(),
                HardwareQuantity,
                CouplingJamNutQuantity,
                InsulationSpecification.Clone(), SystemAbbreviation, LinkedModel, Rotation, IsInsulationInsertOverriden,
                InsulationInsert, ElevationFromStructure, ElevationFloor, IsHangerTypeOverriden, OverridenHangerType)
            {
                // Properties outside the constructor are set here. FieldPoints is copied point by
                // point, while RemovedHangers keeps the same reference.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };

        /// <summary>
        /// Hides the base static of the same name and delegates to the shared hanger utility.
        /// </summary>
        internal new static List<Length> GetPossibleRodSizes() =>
            Utils.HangerModelUtils.GetPossibleRodSizes();

        /// <summary>
        /// Only the Round washer style is offered for this hanger.
        /// </summary>
        internal new static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles() => new List<DirectShapeModel.Enums.WasherTypes>()
        {
            DirectShapeModel.Enums.WasherTypes.Round
        };

        public override double GetHangerSize()
        {
            // Looks up the dimension entry for MepSize and returns its MepSize in decimal feet.
            // When the lookup yields null, the hanger's own MepSize is returned unchanged.
            var miniumMepSize = JHangerDimensions.GetDimensionsBySize(MepSize)?.MepSize[LengthUnits.DecimalFeet] ?? MepSize;
            return miniumMepSize;
        }
    }
}
