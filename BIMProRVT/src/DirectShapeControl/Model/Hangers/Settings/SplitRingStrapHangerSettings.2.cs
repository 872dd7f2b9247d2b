/*
 * Describes a split ring strap hanger carrying two rods, with a fixed abbreviation, name and
 * shape, plus a strap type enum whose description serves as the class type and visual name. The
 * constructor passes both rods and all shared values to TwoRodsSinglePipeHangerSettings and stores
 * only the type. GetDefault and Clone both go through that constructor, and Clone then sets field
 * points, the extra-hanger flag and removed hangers in an initializer. ProcessVariesParameters
 * fills a VARIES type from earlier settings, and RefreshHardwareQuantity sets the hardware count
 * to four.
 */
using BIM.ExtensionMethods.System.Collections;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Galrinix;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class SplitRingStrapHangerSettings : TwoRodsSinglePipeHangerSettings
    {
        /// <summary>
        /// Read from SplitRingStrapHangerType each time and excluded from JSON, so it always
        /// follows the current type.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => SplitRingStrapHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "SRSH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Split Ring Strap Hanger";

        [JsonIgnore]
        public override string HangerVisualName => SplitRingStrapHangerType.GetDescription();

        /// <summary>
        /// The value is omitted from serialized output when it equals DEFAULT.
        /// </summary>
        [System.ComponentModel.DefaultValue(SplitRingStrapHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual SplitRingStrapHangerTypes SplitRingStrapHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.SPLIT_RING_STRAP;

        /// <summary>
        /// Leaves every property at its type default, including both rods; GetDefault supplies
        /// populated settings.
        /// </summary>
        public SplitRingStrapHangerSettings() { }

        public SplitRingStrapHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            RodModel secondRod,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            SplitRingStrapHangerTypes type,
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
            string overridenHangerType) :
            base(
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
                overridenHangerType)
        {
            SplitRingStrapHangerType = type;
        }

        /// <summary>
        /// Base processing runs before the type check, so shared parameters are already resolved
        /// when a wrong type, or null, then raises ArgumentException. Only VARIES is overwritten
        /// with the old type; any concrete type is kept as it is.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is SplitRingStrapHangerSettings oldSettings))
                throw new ArgumentException("Not valid type of settings");
            if (SplitRingStrapHangerType == SplitRingStrapHangerTypes.VARIES)
                SplitRingStrapHangerType = oldSettings.SplitRingStrapHangerType;
        }

        /// <summary>
        /// A single-rod split ring or a null argument returns false without reaching the base
        /// dimension comparison.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is SplitRingStrapHangerSettings))
                return false;
            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public static SplitRingStrapHangerSettings GetDefault()
        {
            // A 3/8 inch size is parsed as fractional foot-inch text and used for both the MEP
            // size and the first rod.
            double size = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The first rod's name is NAME_PATTERN with index 1, and the other arguments are fixed
            // defaults in the constructor's order.
            RodModel rod = new RodModel(
                string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 1),
                false,
                1d,
                false,
                size,
                "07542-PWR",
                "Welded Beam Attachment",
                "",
                0d,
                DirectShapeModel.Enums.RodTopHardware.Anchor,
                false,
                DirectShapeModel.Enums.SideTopClampAttachment.None,
                DirectShapeModel.Enums.BeamTypes.None,
                0d,
                0d);
            // The second rod starts as a clone of the first and differs only in its name, which
            // uses index 2, so the two defaults have matching sizes and hardware.
            RodModel secondRod = rod.Clone();
            secondRod.Name = string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 2);
            // Attachment defaults to the nearest structure with Constants.AUTO as its id. The
            // linked model is null, and both quantities start at zero until
            // RefreshHardwareQuantity sets the hardware count.
            return new SplitRingStrapHangerSettings(
                "0.0.16", //Update Versions also on static Getter Settings.
                size,
                rod,
                secondRod,
                string.Empty,
                true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                SplitRingStrapHangerTypes.DEFAULT,
                false,
                SpacingAndOffsets.Default,
                new List<HangerSettingsConditions>(),
                0,
                0,
                new InsulationSpecification(),
                string.Empty,
                null,
                HangerFittingRotation.NONE,
                false,
                InsulationInsertsTypes.None,
                0,
                0,
                false,
                string.Empty);
        }

        public override HangerSettings Clone()
        {
            // Both rods, MepIds and InsulationSpecification are dereferenced directly, so none may
            // be null. Conditions are cloned per item, with null turning into an empty list, while
            // a null SpacingAndOffsets passes through as null.
            var clone = new SplitRingStrapHangerSettings(
                Version,
                MepSize,
                Rod.Clone(),
                SecondRod.Clone(),
                Level,
                IncludeInsulation,
                RodAttachmentSettings,
                MepIds.ToList(),
                SplitRingStrapHangerType,
                SnappingRequireUpdate,
                SpacingAndOffsets?.CloneNecessary(),
                Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(),
                HardwareQuantity,
                CouplingJamNutQuantity,
                InsulationSpecification.Clone(),
                SystemAbbreviation,
                LinkedModel,
                Rotation,
                IsInsulationInsertOverriden,
                InsulationInsert,
                ElevationFromStructure,
                ElevationFloor,
                IsHangerTypeOverriden,
                OverridenHangerType)
            {
                // These three properties have no constructor parameters and are set here. Each
                // field point is cloned, a null list stays null, and RemovedHangers is assigned
                // directly.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers
            };
            return clone;
        }

        #region Hardware Methods

        /// <summary>
        /// Sets the hardware quantity for the split ring strap type.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            // The count of four ignores every other setting, including rod sizes and the strap
            // type.
            HardwareQuantity = 4;
        }
        #endregion

        /// <summary>
        /// This is a static method rather than an override; it passes on the shared list from
        /// HangerModelUtils.
        /// </summary>
        public static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }

    }
}
