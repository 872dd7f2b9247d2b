/*
 * Holds settings for a single-rod hanger that also records a washer and a nut, and keeps the
 * washer in step with the rule condition that matches it. HasCorrectCondition checks a condition's
 * washer against this one. ApplyConditionParameters copies the washer and the insulation insert
 * from a condition. GenerateNewSettingsByCondition carries the override flag over to the new
 * settings. GetCorrectCondition fills an empty rule washer with the user's washer. The nullable
 * IsHangerWasherOverriden flag gates each step, and a null flag counts as neither overridden nor
 * not overridden.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using Galrinix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeControl.Model.Hangers
{
    /// <summary>
    /// A mono hanger that also carries a washer and a nut. The washer follows the rule unless the
    /// user has overridden it.
    /// </summary>
    public abstract class WasherStyledMonoHangerSettings : MonoHangerSettings, IWasherStyled
    {
        public WasherStyledMonoHangerSettings() { }

        public WasherStyledMonoHangerSettings(string version, double mepSize, RodModel rod, bool? isHangerWasherOverriden, string hangerWasher, string hangerNut, string level,
            bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, InsulationSpecification insulationSpecification, 
            string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden, InsulationInsertsTypes insulationInsert, 
            double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType) : base(version, mepSize, rod, level, includeInsulation, rodAttachmentSettings,
            mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation,
            linkedModel, rotation, isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            // The washer values are set here because the base constructor receives none of these
            // three arguments.
            IsHangerWasherOverriden = isHangerWasherOverriden;
            HangerWasher = hangerWasher;
            HangerNut = hangerNut;
        }

        /// <summary>
        /// When JSON lacks this property, Json.NET fills in the DefaultValue. An explicit null in
        /// the JSON is ignored, so the current value stays.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Square Washer")] public string HangerWasher { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Hex Nut")]public string HangerNut { get; set; }
        /// <summary>
        /// There is no DefaultValue attribute, so a missing or null JSON value leaves the
        /// initializer's false in place.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsHangerWasherOverriden { get; set; } = false;

        public override bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            // A null condition counts as a match and returns before the base check runs.
            if (condition == null)
            {
                return true;
            }

            var baseEquals = base.HasCorrectCondition(condition);
            // A null HangerWasher compares as unequal to a named washer instead of throwing.
            var washerEquals = string.Equals(HangerWasher, condition.HangerWasher);
            // For example, a "Square Washer" hanger tested against a condition with "Round Washer"
            // still passes here when the flag is true. The result then depends on baseEquals.
            var firstVal = washerEquals || IsHangerWasherOverriden == true;

            return baseEquals && firstVal;
        }
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            // The comparison is with an explicit false, so a null flag leaves the washer
            // unchanged.
            if (IsHangerWasherOverriden == false)
            {
                HangerWasher = condition.HangerWasher;
            }
            // The insulation insert is taken from the condition only when
            // IsInsulationInsertOverriden is an explicit false.
            if (IsInsulationInsertOverriden == false)
            {
                InsulationInsert = condition.InsulationInsert;
            }
        }

        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            var newHangerSettings = base.GenerateNewSettingsByCondition(condition);

            // The base may return settings that are not washer-styled, and then no flag is copied.
            if (newHangerSettings is WasherStyledMonoHangerSettings washer)
            {
                // The new settings keep this override state, so their later condition checks and
                // updates treat the washer the same way.
                washer.IsHangerWasherOverriden = IsHangerWasherOverriden;
            }
            return newHangerSettings;
        }

        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            var condition = base.GetCorrectCondition(mepSizes);

            // A user washer is put in only when the rule leaves its washer empty. It is written to
            // a clone so the shared condition stays unchanged.
            if (condition != null && string.IsNullOrEmpty(condition.HangerWasher))
            {
                // When the flag is false or null, the rule's empty washer is returned as it is.
                if (IsHangerWasherOverriden == true)
                {
                    condition = condition.Clone();
                    condition.HangerWasher = HangerWasher;
                }
            }
            return condition;
        }
        /// <summary>
        /// The remaining enum members are returned in ascending numeric order.
        /// </summary>
        internal static List<InsulationInsertsTypes> GetPossibleInsulationInserts()
        {
            // Skip(1) drops the enum member with the lowest numeric value from the choices.
            return ((InsulationInsertsTypes[])InsulationInsertsTypes.GetValues(typeof(InsulationInsertsTypes))).OrderBy(e => (int)e).Skip(1).ToList();
        }
    }
}
