/*
 * Adds a washer and nut to mono-rod hanger settings and adds the washer to each condition step of
 * the base class. Each override calls the base version first and then handles the washer, so the
 * rod and insulation steps run before it. The washer is checked, applied, carried to new settings
 * and written into a matched condition. Like the rod fields, it follows the condition unless
 * IsHangerWasherOverriden is true.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using DirectShapeControl.Model.Hangers.Rods;
using Galrinix;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers
{
    /// <summary>
    /// Representa las configuraciones de mono-colgante con placa de ajuste.
    /// </summary>
    public abstract class WasherStyledMonoHangerSettings : MonoHangerSettings, IWasherStyled
    {
        #region New Properties
        /// <summary>
        /// A missing washer or nut in JSON is populated with its DefaultValue.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Square Washer")]
        public string HangerWasher { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Hex Nut")]
        public string HangerNut { get; set; }

        /// <summary>
        /// Nullable: the methods below test == true or == false, so null counts as neither.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsHangerWasherOverriden { get; set; } = false;
        #endregion

        #region Constructors
        public WasherStyledMonoHangerSettings() { }

        /// <summary>
        /// Forwards every shared argument to the mono constructor, then sets the washer, the nut
        /// and the washer override flag.
        /// </summary>
        public WasherStyledMonoHangerSettings(string version, double mepSize = 0.03, RodModel rod = null, bool? isHangerWasherOverriden = false,
            string hangerWasher = "Square Washer", string hangerNut = "Hex Nut", string level = null, bool? includeInsulation = false,
            RodAttachmentSettings rodAttachmentSettings = null, List<string> mepIds = null, bool snappingRequireUpdate = true,
            SpacingAndOffsets spacingAndOffsets = null, List<HangerSettingsConditions> conditions = null, int hardwareQuantity = 2,
            int couplingJamNutQuantity = 2, InsulationSpecification insulationSpecification = null, string systemAbbreviation = null,
            string linkedModel = null, HangerFittingRotation rotation = HangerFittingRotation.DEFAULT, bool? isInsulationInsertOverriden = false,
            InsulationInsertsTypes insulationInsert = InsulationInsertsTypes.None, double elevationFromStructure = 0.05, double elevationFloor = 0.0,
            bool? isHangerTypeOverriden = false, string overridenHangerType = "") : base(version, mepSize, rod, level, includeInsulation,
                      rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity,
                      couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, isInsulationInsertOverriden,
                      insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            this.IsHangerWasherOverriden = isHangerWasherOverriden;
            this.HangerWasher = hangerWasher;
            this.HangerNut = hangerNut;
        }
        #endregion

        /// <summary>
        /// Indicar si la condición actual es correcta.
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            // A missing condition is accepted as correct.
            if (condition is null) return true;

            // The washer is checked only after all base checks pass. A different washer, compared
            // as an exact case-sensitive string, passes only when the washer override is true; for
            // example, Square Washer against Round Washer fails unless the washer is overridden.
            if (base.HasCorrectCondition(condition))
                if (!string.Equals(HangerWasher, condition.HangerWasher))
                    return IsHangerWasherOverriden == true;
                else return true;

            return false;
        }

        /// <summary>
        /// Asignar los parámetros desde el argumento a las propiedades correspondientes (de la 
        /// actual instancia) al aplicar una nueva condición.
        /// </summary>
        /// <param name="condition"></param>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);

            // The washer follows the condition only when the flag is an explicit false. Null and
            // true both keep the current washer.
            if (IsHangerWasherOverriden == false) HangerWasher = condition.HangerWasher;
            // Runs after the base call and takes the condition's insert only when
            // IsInsulationInsertOverriden is an explicit false.
            if (IsInsulationInsertOverriden == false) InsulationInsert = condition.InsulationInsert;
        }

        /// <summary>
        /// Asignar los parámetros desde el argumento a las propiedades correspondientes (de la 
        /// instancia devuelta) al aplicar una nueva condición.
        /// </summary>
        /// <param name="condition"></param>
        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            // The mono base has already applied the condition to the new object, so the override
            // flag copied afterwards plays no part in that step.
            var newSettings = base.GenerateNewSettingsByCondition(condition);

            if (newSettings is WasherStyledMonoHangerSettings settings)
                settings.IsHangerWasherOverriden = IsHangerWasherOverriden;

            return newSettings;
        }

        /// <summary>
        /// Buscar la condición del pedido correspondiente a estas configuraciones de colgante.
        /// </summary>
        /// <param name="mepSizes"></param>
        /// <returns></returns>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            // The base clones the matched condition when any of its overrides apply.
            var condition = base.GetCorrectCondition(mepSizes);


            // Fills in the washer only when the matched condition has none and the washer is
            // overridden. The clone keeps the entry in Conditions unchanged, and a condition with
            // its own washer is returned as found.
            if (condition != null && string.IsNullOrEmpty(condition.HangerWasher))
                if (IsHangerWasherOverriden == true)
                {
                    condition = condition.Clone();
                    condition.HangerWasher = HangerWasher;
                }

            return condition;
        }

        internal static List<InsulationInsertsTypes> GetPossibleInsulationInserts()
        {
            // Lists every InsulationInsertsTypes member in numeric order, leaving out the one with
            // the lowest numeric value.
            return Enum.GetValues(typeof(InsulationInsertsTypes)).Cast<InsulationInsertsTypes>()
                       .OrderBy(e => (int)e).Skip(1).ToList();
        }
    }
}
