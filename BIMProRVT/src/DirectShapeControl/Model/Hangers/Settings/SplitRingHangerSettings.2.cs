/*
 * Describes a single-rod split ring hanger with a fixed abbreviation, name and shape, plus a split
 * ring type enum whose description also serves as the class type and visual name. The long
 * constructor hands every shared value to MonoHangerSettings and keeps only the type. GetDefault
 * and Clone both build through that constructor, and Clone then sets field points, the
 * extra-hanger flag and removed hangers in an initializer because the constructor has no
 * parameters for them. ProcessVariesParameters resolves a VARIES type from earlier settings, and
 * RefreshHardwareQuantity fixes the hardware count at zero.
 */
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
    public class SplitRingHangerSettings : MonoHangerSettings
    {
        /// <summary>
        /// Computed from SplitRingHangerType on every read and kept out of JSON, so changing the
        /// type changes this string as well.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => SplitRingHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "SRH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Split Ring Hanger";

        [JsonIgnore]
        public override string HangerVisualName => SplitRingHangerType.GetDescription();

        /// <summary>
        /// Serialization leaves the property out when it equals DEFAULT.
        /// </summary>
        [System.ComponentModel.DefaultValue(SplitRingHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual SplitRingHangerTypes SplitRingHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.SPLIT_RING;

        /// <summary>
        /// Leaves all properties at their type defaults; use GetDefault to get populated default
        /// settings.
        /// </summary>
        public SplitRingHangerSettings() { }

        public SplitRingHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            SplitRingHangerTypes type,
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
            SplitRingHangerType = type;
        }

        /// <summary>
        /// The base handling runs first, so its changes to shared parameters take effect even if
        /// the type check below then throws. Any other settings type, or null, raises
        /// ArgumentException. Only a VARIES type is replaced: VARIES with an old DEFAULT becomes
        /// DEFAULT, while a concrete type stays unchanged.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is SplitRingHangerSettings oldSettings))
                throw new ArgumentException("Not valid type of settings");
            if (SplitRingHangerType == SplitRingHangerTypes.VARIES)
                SplitRingHangerType = oldSettings.SplitRingHangerType;
        }

        /// <summary>
        /// Any other settings type, including the strap variant or null, yields false before the
        /// base comparison of shared dimensions runs.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is SplitRingHangerSettings))
                return false;
            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public static SplitRingHangerSettings GetDefault()
        {
            // The 3/8 inch size is parsed from fractional foot-inch text and used both as the MEP
            // size and as the rod size.
            double size = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The rod name is NAME_PATTERN formatted with index 1, and the remaining arguments are
            // fixed defaults in the constructor's order.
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
            // Attachment defaults to the nearest structure with Constants.AUTO as its id, the
            // linked model is null, and the hardware and coupling jam nut quantities start at
            // zero.
            return new SplitRingHangerSettings(
                "0.0.16", //Update Versions also on static Getter Settings.
                size,
                rod,
                string.Empty,
                true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                SplitRingHangerTypes.DEFAULT,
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
            // Rod, MepIds and InsulationSpecification are called without null checks, so they must
            // be set. ToList gives the clone its own id list, and each condition is cloned
            // separately. A null Conditions becomes an empty list, while a null SpacingAndOffsets
            // stays null.
            var clone = new SplitRingHangerSettings(
                Version,
                MepSize,
                Rod.Clone(),
                Level,
                IncludeInsulation,
                RodAttachmentSettings,
                MepIds.ToList(),
                SplitRingHangerType,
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
                // Field points are cloned one by one and stay null when the source has none, while
                // RemovedHangers is assigned as it is.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers
            };
            return clone;
        }

        #region Hardware Methods

        /// <summary>
        /// Split ring type does not install any hardware, so the hardware quantity is set to zero.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            HardwareQuantity = 0;
        }

        #endregion

        /// <summary>
        /// This is static rather than an override, so callers use the class name; it returns
        /// whatever the shared HangerModelUtils list gives.
        /// </summary>
        public static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }

    }
}
