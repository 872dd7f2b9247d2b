/*
 * Holds the shared settings of hangers that carry several MEP runs on tiers or trapezes: a
 * placement rule, a strut value, a clamp type and a clamp list. Derived types supply the storage
 * for Rule, Trapezes, Strut and MepGroupSettings, and the constructors here fill them.
 * ApplyConditionParameters pushes a condition's rule, rod offset, clamp type and tier values onto
 * every trapeze. GetTrapezesOffsets turns each tier's own offset into a running total per tier
 * name.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using DirectShapeModel.Clamps;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DirectShapeModel.Hangers.Clamps;
using Galrinix;

namespace DirectShapeControl.Model.Hangers
{
    /// <summary>
    /// Representa generalidades de las configuraciones de los colgantes múltiples (data-funcional).
    /// Multiples:
    /// - Manual
    /// - Bracket
    /// - Rectangular
    /// - Panel
    /// - Trapeze
    /// </summary>
    public abstract class MultiHangerSettings : HangerSettings, IMultiHangerSettings, IClampsOwner
    {
        public abstract DirectHangerPlacementRuleModel Rule { get; set; }

        public abstract List<TrapezeModel> Trapezes { get; set; }

        public abstract double Strut { get; set; }

        public abstract MepGroupSettings MepGroupSettings { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PipeClampTypes ClampType { get; set; } = PipeClampTypes.UBolt;

        /// <summary>
        /// Getter only, so the list can be replaced only in the constructors below.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<ClampModel> Clamps { get; } = new List<ClampModel>();

        #region Constructors

        public MultiHangerSettings() 
        {
            // Assigned through the derived type's Trapezes property.
            this.Trapezes = new List<TrapezeModel>();
        }

        public MultiHangerSettings(string version = null,
            string level = null,
            bool? includeInsulation = false,
            RodAttachmentSettings rodAttachmentSettings = null,
            List<string> mepIds = null,
            bool snappingRequireUpdate = true,
            SpacingAndOffsets spacingAndOffsets = null,
            List<HangerSettingsConditions> conditions = null,
            int hardwareQuantity = 2,
            int couplingJamNutQuantity = 2,
            InsulationSpecification insulationSpecification = null,
            string systemAbbreviation = null,
            string linkedModel = null,
            HangerFittingRotation rotation = HangerFittingRotation.DEFAULT,
            List<ClampModel> clamps = null,
            PipeClampTypes clampType = PipeClampTypes.UBolt) : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate,
                   spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
                 insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            // Stores the passed list reference as is, replacing the initializer's empty list.
            Clamps = clamps;
            ClampType = clampType;
        }

        public MultiHangerSettings(MultiHangerSettings multiHangerSettings) : base(multiHangerSettings)
        {
            // Clamps, MepGroupSettings and Rule are assigned straight from the source, so the
            // Clamps list is shared with it. Trapezes are cloned one by one, so tier edits do not
            // reach the source.
            this.Clamps = multiHangerSettings.Clamps;
            this.ClampType = multiHangerSettings.ClampType;
            this.MepGroupSettings = multiHangerSettings.MepGroupSettings;
            this.Strut = multiHangerSettings.Strut;
            this.Trapezes = multiHangerSettings.Trapezes.Select(tm => tm.Clone()).ToList();
            this.Rule = multiHangerSettings.Rule;
        }
        #endregion

        /// <summary>
        /// Obtener las elevaciones para cada canal.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, double> GetTrapezesOffsets()
        {
            // Offsets accumulate in list order. Example: tiers A 1.0, B 0.5 and C 0.75 give A 1.0,
            // B 1.5 and C 2.25.
            double offset = 0;
            var result = new Dictionary<string, double>();
            foreach (TrapezeModel trapezeModel in Trapezes)
            {
                offset += trapezeModel.Offset;
                // Dictionary.Add throws ArgumentException if two tiers share a TierName.
                result.Add(trapezeModel.TierName, offset);
            }
            return result;
        }

        /// <summary>
        /// Asignar los parámetros desde el argumento a las propiedades correspondientes (de la 
        /// actual instancia) al aplicar una nueva condición.
        /// </summary>
        /// <param name="condition"></param>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);

            // The strut value is taken from the condition's RodOffset.
            this.Strut = condition.RodOffset;
            this.ClampType = condition.ClampType;
            this.Rule = condition.Rule;
            // Every tier receives the same type, channel depth and washer from the one condition.
            this.Trapezes.ForEach(tier =>
            {
                // The tier type is the enum member whose description equals the condition's
                // HangerType. With no match, FirstOrDefault gives the enum's default value.
                tier.Type = EnumExtensions.GetEnumValues<TrapezeHangerTierTypes>().FirstOrDefault(tt => tt.GetDescription() == condition.HangerType);
                tier.ChannelDepth = condition.ChannelDepth;
                tier.HangerWasher = condition.HangerWasher;
            });
        }

        public override double GetHangerSize()
        {
            // Always 0 here, for any multi hanger that does not override it.
            return 0;
        }
    }
}
