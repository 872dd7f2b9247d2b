/*
 * Describes a single-rod tear drop hanger with a fixed abbreviation, name and shape, plus a tear
 * drop type enum whose description doubles as the class type and visual name. Its constructor
 * forwards all shared values to MonoHangerSettings and stores only the type. GetDefault and Clone
 * both construct through it, and Clone then fills field points, the extra-hanger flag and removed
 * hangers through an initializer. ProcessVariesParameters replaces a VARIES type with the earlier
 * one, and RefreshHardwareQuantity sets the hardware count to two.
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
    public class TearDropHangerSettings : MonoHangerSettings
    {
        /// <summary>
        /// Derived from TearDropHangerType on each read and ignored by JSON, so it tracks the
        /// current type.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => TearDropHangerType.GetDescription();

        [JsonIgnore]
        public override string Abbreviation => "TD";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name => "Tear Drop Hanger";

        [JsonIgnore]
        public override string HangerVisualName => TearDropHangerType.GetDescription();

        /// <summary>
        /// The property is left out of serialized JSON when its value equals DEFAULT.
        /// </summary>
        [System.ComponentModel.DefaultValue(TearDropHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual TearDropHangerTypes TearDropHangerType { get; set; }

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.TEAR_DROP;

        /// <summary>
        /// Leaves all properties at their type defaults; GetDefault provides filled-in settings
        /// instead.
        /// </summary>
        public TearDropHangerSettings() { }

        public TearDropHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            TearDropHangerTypes type,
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
            TearDropHangerType = type;
        }

        /// <summary>
        /// The base method runs first, so its changes stand even when the check below throws
        /// ArgumentException for a null or different settings type. A VARIES type takes the old
        /// settings' type, for example DEFAULT, while any other type is left alone.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is TearDropHangerSettings oldSettings))
                throw new ArgumentException("Not valid type of settings");
            if (TearDropHangerType == TearDropHangerTypes.VARIES)
                TearDropHangerType = oldSettings.TearDropHangerType;
        }

        /// <summary>
        /// Settings of any other hanger class, or null, compare as unequal before the base
        /// dimension check is reached.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is TearDropHangerSettings))
                return false;
            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public static TearDropHangerSettings GetDefault()
        {
            // The 3/8 inch size is parsed from fractional foot-inch text and serves as both the
            // MEP size and the rod size.
            double size = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The rod is named with NAME_PATTERN and index 1, and the remaining arguments are
            // fixed defaults given in the constructor's order.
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
            // Attachment defaults to the nearest structure with Constants.AUTO as its id, with a
            // null linked model and zero hardware and coupling jam nut quantities.
            return new TearDropHangerSettings(
                "0.0.16", //Update Versions also on static Getter Settings.
                size,
                rod,
                string.Empty,
                true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                TearDropHangerTypes.DEFAULT,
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
            // Rod, MepIds and InsulationSpecification are used without null checks and must be
            // set. The clone gets its own id list and individually cloned conditions, with null
            // conditions becoming an empty list and a null SpacingAndOffsets staying null.
            var clone = new TearDropHangerSettings(
                Version,
                MepSize,
                Rod.Clone(),
                Level,
                IncludeInsulation,
                RodAttachmentSettings,
                MepIds.ToList(),
                TearDropHangerType,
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
                // Set after construction because the constructor has no slots for them. Each field
                // point is cloned, a null list remains null, and RemovedHangers is assigned
                // unchanged.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers
            };
            return clone;
        }

        #region Hardware Methods

        /// <summary>
        /// Sets the hardware quantity for the tear drop type.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            // The count of two is fixed and does not depend on the tear drop type or any size.
            HardwareQuantity = 2;
        }

        #endregion

        /// <summary>
        /// This is static, not an override, and returns the same shared list from HangerModelUtils
        /// that the other hanger settings use.
        /// </summary>
        public static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }
    }
}
