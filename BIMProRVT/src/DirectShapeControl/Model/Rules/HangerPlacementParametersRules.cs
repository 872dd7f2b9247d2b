/*
 * Holds hanger placement rules in two parallel sets of dictionaries. One set is keyed by single or
 * multiple assignment: the base Conditions and OffsetOptions. The other is keyed by duct shape:
 * DuctConditions and DuctOffsetOptions. The property initializers give each dictionary one entry
 * per listed key, so a new instance already has an empty condition list and default offsets for
 * every key. The constructors chain. The six-argument one first runs the four-argument one, which
 * hands rules, conditions and size type to the base and sets DuctConditions. It then replaces both
 * offset dictionaries. Clone copies every dictionary entry by entry and rebuilds through that same
 * six-argument path.
 */
using Rules;
using Rules.Model;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DirectShapeControl.Model.Rules
{
    public class HangerPlacementParametersRules : ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
    {
        /// <summary>
        /// Newtonsoft skips null values here, so a null in the JSON leaves the seeded per-shape
        /// defaults in place, and a null property is left out of the output.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DuctShapeType, OffsetsOptions> DuctOffsetOptions { get; set; } = new Dictionary<DuctShapeType, OffsetsOptions>
        {
            { DuctShapeType.SQUARE, new OffsetsOptions() },
            { DuctShapeType.ROUND, new OffsetsOptions() },
            { DuctShapeType.OVAL, new OffsetsOptions() },
            { DuctShapeType.FLEX, new OffsetsOptions() }
        };

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<HangerRuleAssignment, OffsetsOptions> OffsetOptions { get; set; } = new Dictionary<HangerRuleAssignment, OffsetsOptions>
        {
            { HangerRuleAssignment.SINGLE, new OffsetsOptions() },
            { HangerRuleAssignment.MUlTIPLE, new OffsetsOptions() }
        };

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> DuctConditions { get; set; } = new Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>>
        {
            { DuctShapeType.SQUARE, new List<HangerPlacementRulesCondition>() },
            { DuctShapeType.ROUND, new List<HangerPlacementRulesCondition>() },
            { DuctShapeType.OVAL, new List<HangerPlacementRulesCondition>() },
            { DuctShapeType.FLEX, new List<HangerPlacementRulesCondition>() }
        };

        /// <summary>
        /// Overrides the base conditions and seeds them the same way: an empty list for SINGLE and
        /// one for MUlTIPLE.
        /// </summary>
        public override Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>> Conditions { get; set; } = new Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>
        {
            { HangerRuleAssignment.SINGLE, new List<HangerPlacementRulesCondition>() },
            { HangerRuleAssignment.MUlTIPLE, new List<HangerPlacementRulesCondition>() }
        };

        public HangerPlacementParametersRules() { }

        /// <summary>
        /// OffsetOptions and DuctOffsetOptions keep their seeded defaults on this path. Only the
        /// condition dictionaries and the size type come from the caller.
        /// </summary>
        public HangerPlacementParametersRules(List<ParametersRule> parametersRules, Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, SizeType sizeType)
            : base(parametersRules, conditions, sizeType)
        {
            // Stored as passed. Clone enumerates this dictionary, so it must not be null.
            DuctConditions = ductConditions;
        }

        /// <summary>
        /// Same as the six-argument constructor with SizeType.WIDTH as the size type.
        /// </summary>
        public HangerPlacementParametersRules(List<ParametersRule> parametersRules, Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<HangerRuleAssignment, OffsetsOptions> offsetOptions,
            Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, Dictionary<DuctShapeType, OffsetsOptions> ductOffsetOptions)
            : this(parametersRules, conditions, offsetOptions, ductConditions, ductOffsetOptions, SizeType.WIDTH)
        { }

        /// <summary>
        /// The chained constructor runs first, so the two assignments below overwrite the seeded
        /// offset dictionaries after the base and DuctConditions are set.
        /// </summary>
        public HangerPlacementParametersRules(List<ParametersRule> parametersRules, Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<HangerRuleAssignment, OffsetsOptions> offsetOptions,
            Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, Dictionary<DuctShapeType, OffsetsOptions> ductOffsetOptions, SizeType sizeType)
            : this(parametersRules, conditions, ductConditions, sizeType)
        {
            OffsetOptions = offsetOptions;
            DuctOffsetOptions = ductOffsetOptions;
        }

        /// <summary>
        /// Builds new dictionaries rather than reusing the current ones, so edits to the copy's
        /// lists or entries do not reach back into this instance.
        /// </summary>
        public override ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> Clone()
        {
            var conditions = new Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>();
            foreach (var item in Conditions)
            {
                // Each condition's Clone result is cast back with as. The copied list keeps the
                // original order and count.
                conditions.Add(item.Key, item.Value.Select(c => c.Clone() as HangerPlacementRulesCondition).ToList());
            }

            var ductsConditions = new Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>>();
            foreach (var item in DuctConditions)
            {
                ductsConditions.Add(item.Key, item.Value.Select(c => c.Clone() as HangerPlacementRulesCondition).ToList());
            }

            var offsetOptions = new Dictionary<HangerRuleAssignment, OffsetsOptions>();
            foreach (var item in OffsetOptions)
            {
                offsetOptions.Add(item.Key, item.Value.Clone());
            }

            var ductOffsetOptions = new Dictionary<DuctShapeType, OffsetsOptions>();
            foreach (var item in DuctOffsetOptions)
            {
                ductOffsetOptions.Add(item.Key, item.Value.Clone());
            }

            // Passes the copied rules and all four copied dictionaries through the full
            // constructor, and keeps the current SizeType.
            return new HangerPlacementParametersRules(Rules.Select(pr => pr.Clone()).ToList(), conditions, offsetOptions, ductsConditions, ductOffsetOptions, SizeType);
        }
    }
}
