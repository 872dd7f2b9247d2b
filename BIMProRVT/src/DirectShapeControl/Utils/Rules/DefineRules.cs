/*
 * Builds ConditionGroup lists, each of which ties a set of MEP elements to the hanger settings
 * conditions that will place hangers on them. TryCombineConditions recursively splits elements by
 * which rule conditions they match. Elements that match a single condition are grouped by size,
 * and elements that match several go into one CombinedConditionGroup.
 * SplitConditionsByDuplicatedGalrinix then moves elements shared between groups into one of them
 * and rebuilds every group that gave elements up, calling TryCombineConditions again. The hanger
 * assignment type passed to the constructor decides only whether duct shape is read from the
 * elements.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Traverse;
using DirectShapeModel.Enums;
using ObroLix.HELPERS.Extensions;
using Galrinix.Revit;
using Rules;
using Rules.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Rules
{
    /// <summary>
    /// This is wrapper class that is dedicated to define and split rules files.
    /// The complexity and crosslies pipelines that relates to combiantion
    /// doens't allow a simple method flow, therefore the logic present here.
    /// </summary>
    internal class DefineRules
    {
        /// <summary>
        /// Read in getHangerSettingsCondition, where the value DUCTS makes each settings condition
        /// take the duct shape of its first element.
        /// </summary>
        protected HangerRuleAssignment CurrentHangerType;

        internal HangerRuleAssignment RuleAssignment
        {
            get
            {
                return CurrentHangerType;
            }
        }

        public DefineRules(HangerRuleAssignment currentHangerType)
        {
            CurrentHangerType = currentHangerType;
        }

        /// <summary>
        /// Recursive. Each rule group from GroupByRules is sorted by how many conditions its
        /// elements match. Exactly one match sends the group to size splitting. A match of all
        /// conditions, or reaching maxDepth, sends it to the combined list. Any other count
        /// recurses with only the matched conditions. For example, with 3 conditions, a group
        /// matching 2 recurses at depth+1 with those 2 conditions and the group's elements.
        /// </summary>
        internal List<ConditionGroup> TryCombineConditions(HangerPlacementRulesModel placementRule, List<HangerPlacementRulesCondition> allConditions, IEnumerable<Element> validGalrinix, int maxDepth, int currentDepth = 0)
        {
            var conditions = new List<ConditionGroup>();
            var combinedCondition = PlacementRulesUtils.CombineConditions(allConditions);

            // With no combined condition nothing can be grouped, so the result is empty.
            if (combinedCondition == null)
                return conditions;

            var ruleGroups = TraverseGroupingUtils.GroupByRules(validGalrinix, combinedCondition.MultiHangersRules, combinedCondition.IncludeInsulation).ToList();
            // One settings condition per entry of allConditions, in the same order. The IndexOf
            // mapping below relies on that order.
            var hangerSettingsConditions = GetHangerSettingsConditions(placementRule, allConditions, validGalrinix);
            var unGroupedGalrinix = new List<Element>();
            var combinedGalrinix = new List<Element>();

            foreach (var cRuleGroup in ruleGroups)
            {
                var allGalrinixInGroup = cRuleGroup.AllGalrinix.ToList();
                var usedConditions = GetUsedConditions(allGalrinixInGroup, hangerSettingsConditions);

                if (usedConditions.Count == 1)
                {
                    unGroupedGalrinix.AddRange(allGalrinixInGroup);
                    continue;
                }

                if (usedConditions.Count == allConditions.Count || currentDepth == maxDepth)
                {
                    combinedGalrinix.AddRange(allGalrinixInGroup);
                    continue;
                }

                // Maps each matched settings condition back to its source condition by position,
                // since both lists line up index for index.
                var usedPlacementConditions = usedConditions.Select(hsc => allConditions[hangerSettingsConditions.IndexOf(hsc)]).ToList();

                // A group that matched no condition at all is added to no result list, so its
                // elements drop out.
                if (usedPlacementConditions.Count == 0)
                {
                    continue;
                }

                conditions.AddRange(TryCombineConditions(placementRule, usedPlacementConditions, allGalrinixInGroup, maxDepth, currentDepth + 1));
            }

            // All fully matched or depth-capped groups share one CombinedConditionGroup that
            // carries every condition of this level.
            if (combinedGalrinix.Any())
                conditions.Add(new CombinedConditionGroup(combinedCondition, hangerSettingsConditions, combinedGalrinix, allConditions));

            // Single-match elements get one group per size-matched condition, always looked up
            // with the MUlTIPLE assignment.
            var splittedConditions = GroupGalrinixByConditionsWithSize(unGroupedGalrinix, placementRule, HangerRuleAssignment.MUlTIPLE);

            if (splittedConditions.Any())
                conditions.AddRange(splittedConditions);

            return conditions;
        }

        /// <summary>
        /// Compares every ordered pair of groups. SplitIfDuplicated changes the Galrinix of both
        /// groups in place and returns the one that lost elements. Each loser is removed and, if it
        /// still has elements, rebuilt through TryCombineConditions with a depth limit of 3. The
        /// ToList copy keeps the caller's list free of these additions and removals, but the groups
        /// themselves are still modified.
        /// </summary>
        internal List<ConditionGroup> SplitConditionsByDuplicatedGalrinix(List<ConditionGroup> conditions, HangerPlacementRulesModel placementRule)
        {
            conditions = conditions.ToList();
            var splittedConditions = new List<ConditionGroup>();

            foreach (var sourceCondition in conditions)
            {
                foreach (var targetCondition in conditions)
                {
                    // Skips comparing a group with itself. This uses the group's own Equals.
                    if (sourceCondition.Equals(targetCondition))
                        continue;

                    var splittedCondition = SplitIfDuplicated(sourceCondition, targetCondition);

                    // A group can lose elements to several others, but it is rebuilt only once.
                    if (splittedCondition != null && !splittedConditions.Contains(splittedCondition))
                        splittedConditions.Add(splittedCondition);
                }
            }

            foreach (var splittedCondition in splittedConditions)
            {
                conditions.Remove(splittedCondition);

                if (splittedCondition.Galrinix.Any())
                    conditions.AddRange(TryCombineConditions(placementRule, splittedCondition.Conditions, splittedCondition.Galrinix, maxDepth: 3));
            }

            return conditions;
        }

        /// <summary>
        /// Two-level grouping. Elements are first grouped by their parent rule, and elements
        /// without one are dropped. Each rule group is then grouped by the condition matching the
        /// element's size. Each resulting group's settings come from all conditions that apply to
        /// its first element.
        /// </summary>
        internal List<ConditionGroup> GroupGalrinixByConditions(IEnumerable<Element> galrinixToGroup, HangerPlacementRulesModel placementRule, HangerRuleAssignment hangerType)
        {
            return galrinixToGroup
                .GroupBy(mep => PlacementRulesUtils.GetParentRule(placementRule, mep, hangerType))
                .Where(ruleGroup => ruleGroup.Key != null)
                .SelectMany(ruleGroup => ruleGroup
                    .GroupBy(mep => PlacementRulesUtils.GetConditionByMepWithSize(placementRule, mep, hangerType), mep => mep)
                    .Select(group => new ConditionGroup(group.Key, GetHangerSettingsConditions(placementRule, PlacementRulesUtils.GetConditionsByMep(placementRule, group.FirstOrDefault(), hangerType), group), group)))
                .ToList();
        }

        /// <summary>
        /// Produces exactly one settings condition per input condition and keeps their order.
        /// TryCombineConditions depends on this.
        /// </summary>
        internal List<HangerSettingsConditions> GetHangerSettingsConditions(HangerPlacementRulesModel placementRule, List<HangerPlacementRulesCondition> conditions, IEnumerable<Element> conditionGalrinix)
        {
            var settingsConditions = new List<HangerSettingsConditions>();

            foreach (var condition in conditions)
            {
                settingsConditions.Add(getHangerSettingsCondition(placementRule, condition, conditionGalrinix));
            }

            return settingsConditions;
        }

        /// <summary>
        /// Takes the crossing elements out of the source through ExceptElements, adds them to the
        /// target through UnionElements, and returns the source, which is the group that gave them
        /// up.
        /// </summary>
        private static ConditionGroup MoveMep(ConditionGroup sourceCondition, ConditionGroup targetCondition, List<Element> sourceCrossGalrinix)
        {
            sourceCondition.Galrinix = sourceCondition.Galrinix.ExceptElements(sourceCrossGalrinix);
            targetCondition.Galrinix = targetCondition.Galrinix.UnionElements(sourceCrossGalrinix);
            return sourceCondition;
        }

        /// <summary>
        /// Returns null when condition1 has no elements crossing condition2. Otherwise the group
        /// with more elements keeps the shared ones. For example, if condition1 has 5 elements and
        /// condition2 has 3, condition2's crossing elements move into condition1. On equal counts a
        /// combined group beats a plain one, and between two combined groups the one with more
        /// conditions wins, with condition1 winning a tie. Between two plain groups condition1
        /// gives way.
        /// </summary>
        private static ConditionGroup SplitIfDuplicated(ConditionGroup condition1, ConditionGroup condition2)
        {
            var crossGalrinix = HangerAlignUtils.GetCrossedGalrinixOnRunsByConditions(condition1.Galrinix, condition2.Galrinix, condition1.SettingsConditions);

            if (!crossGalrinix.Any())
                return null;

            var condition2CrossGalrinix = HangerAlignUtils.GetCrossedGalrinixOnRunsByConditions(condition2.Galrinix, condition1.Galrinix, condition2.SettingsConditions);

            var sourceCondition1Count = condition1.Galrinix.Count();
            var sourceCondition2Count = condition2.Galrinix.Count();

            if (sourceCondition1Count > sourceCondition2Count)
                return MoveMep(condition2, condition1, condition2CrossGalrinix);

            if (sourceCondition1Count < sourceCondition2Count)
                return MoveMep(condition1, condition2, crossGalrinix);

            if (condition1 is CombinedConditionGroup combinedCondition1
                && condition2 is CombinedConditionGroup combinedCondition2)
            {
                if (combinedCondition1.Conditions.Count >= combinedCondition2.Conditions.Count)
                    return MoveMep(condition2, condition1, condition2CrossGalrinix);

                return MoveMep(condition1, condition2, crossGalrinix);
            }

            if (condition1 is CombinedConditionGroup)
                return MoveMep(condition2, condition1, condition2CrossGalrinix);

            return MoveMep(condition1, condition2, crossGalrinix);
        }

        /// <summary>
        /// Collects each condition that at least one element satisfies, in order of first match and
        /// without duplicates. The element size is measured by each condition's own SizeType, so
        /// the count ranges from 0 to allConditions.Count.
        /// </summary>
        private static List<HangerSettingsConditions> GetUsedConditions(IEnumerable<Element> galrinix, List<HangerSettingsConditions> allConditions)
        {
            var usedConditions = new List<HangerSettingsConditions>();

            foreach (var mep in galrinix)
            {
                foreach (var condition in allConditions)
                {
                    double mepSize = PlacementRulesUtils.GetSizeBySizeType(mep.GetMainPrimaryMepSize(), condition.SizeType);

                    var isAlreadyExists = usedConditions.Contains(condition);

                    if (!isAlreadyExists && HangerUtils.AllowCondition(mep, mepSize, condition))
                    {
                        usedConditions.Add(condition);
                    }
                }
            }

            return usedConditions;
        }

        /// <summary>
        /// Groups the galrinix by the condition that matches their size.
        /// </summary>
        private List<ConditionGroup> GroupGalrinixByConditionsWithSize(IEnumerable<Element> galrinixToGroup, HangerPlacementRulesModel placementRule, HangerRuleAssignment hangerType)
        {
            // The group key is the size-matched condition, so each group's settings list holds
            // just that one condition.
            return galrinixToGroup
                .GroupBy(mep => PlacementRulesUtils.GetConditionByMepWithSize(placementRule, mep, hangerType), mep => mep)
                .Select(group => new ConditionGroup(group.Key, GetHangerSettingsConditions(placementRule, new List<HangerPlacementRulesCondition>() { group.Key }, group), group))
                .ToList();
        }

        /// <summary>
        /// Gets HangerSettingsConditions definiton from HangerPlacementRulesCondition.
        /// </summary>
        /// <param name="placementRule">Current placement rules header. Is used for find a place where needs to get the condition.</param>
        /// <param name="condition">A condition that needs to convert.</param>
        /// <param name="conditionGalrinix">A list of valid mep elements for current placement rule definition.</param>
        /// <returns>Returns a definition that can be following to place a hanger.</returns>
        private HangerSettingsConditions getHangerSettingsCondition(HangerPlacementRulesModel placementRule, HangerPlacementRulesCondition condition, IEnumerable<Element> conditionGalrinix)
        {
            // Runs before anything is read, so the condition's empty properties are filled in on
            // the caller's object too.
            condition.TrySetValuesForEmptyProperties();

            var settingsCondition = new HangerSettingsConditions();

            // One fabrication part among the elements makes the whole group fabrication; the rule
            // is then found from the first fabrication part.
            settingsCondition.ConditionType = conditionGalrinix.Any(mep => mep is FabricationPart) ? SettingsConditionType.Fabrication : SettingsConditionType.System;

            if (settingsCondition.ConditionType == SettingsConditionType.Fabrication)
            {
                // The fabrication rule is looked up from the first fabrication part. Services come
                // from the placement rule header, and materials come from that matched rule.
                var rule = PlacementRulesUtils.GetRuleByFabMep(placementRule, conditionGalrinix.OfType<FabricationPart>().FirstOrDefault());

                settingsCondition.FabricationCondition = new HangerSettingsFabricationCondition()
                {
                    Services = placementRule.Services.Select(s => s.Id).ToList(),
                    Materials = rule.PartMaterials.Select(pm => pm.Id).ToList()
                };

                settingsCondition.SizeType = rule.SizeType;
            }
            else
            {
                // The system rule is looked up from the first element of the group, whatever its
                // type.
                var rule = PlacementRulesUtils.GetRuleBySysMep(placementRule, conditionGalrinix.FirstOrDefault());

                settingsCondition.SizeType = rule.SizeType;
                settingsCondition.ConditionType = SettingsConditionType.System;
                settingsCondition.SystemCondition = new HangerSettingsSystemCondition()
                {
                    ParametersValues = rule.Rules.Select(r => r.Clone()).ToList()
                };
            }

            settingsCondition.DuctShapeType = CurrentHangerType == HangerRuleAssignment.DUCTS ?
                PlacementRulesUtils.GetDuctType(conditionGalrinix.FirstOrDefault()) :
                DuctShapeType.All;

            settingsCondition.MepSizeMin = condition.Size[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            // When the operator casts to zero, the upper bound is the nested condition's size;
            // otherwise minimum and maximum are both the condition's own size. All sizes are read
            // in decimal feet.
            settingsCondition.MepSizeMax = (int)condition.Condition.Operator == 0 ? condition.Condition.Size[BradeLia.Maths.Units.LengthUnits.DecimalFeet] : condition.Size[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            settingsCondition.HangerType = condition.HangerType;
            settingsCondition.SpacingAndOffsets = condition.SpacingAndOffsets.Clone();
            // A missing tier size, rod size, rod offset or washer falls back to a new ChannelSize,
            // 0, 0 or an empty name.
            settingsCondition.TierSize = condition.TierSize?.Clone() ?? new DirectShapeModel.ChannelSize();
            settingsCondition.ClampType = condition.PipeClampType;
            settingsCondition.RodDiameter = condition.RodSize?[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? 0;
            settingsCondition.HangerWasher = DirectShapeControl.Model.Hardware.HangerWashers.Management.HangerWasherManager.GetInstance().GetHangerWasherByType(condition.WasherStyle)?.Name ?? string.Empty;
            settingsCondition.IncludeInsulation = condition.IncludeInsulation;
            // Every element gets the same insert, keyed by UniqueId. An element listed twice makes
            // ToDictionary throw.
            settingsCondition.InsulationInserts = conditionGalrinix.ToDictionary(mep => mep.UniqueId, mep => condition.InsulationInsert);
            settingsCondition.InsulationInsert = condition.InsulationInsert;
            settingsCondition.RodOffset = condition.RodOffset?[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? 0;
            settingsCondition.Rule = condition.MultiHangersRules.Clone();
            settingsCondition.TopHardwareDescription = condition.TopHardwareDescription;
            settingsCondition.SecondaryAnchorType = condition.SecondaryAnchorType;
            settingsCondition.SideBeamAttachment = condition.SideBeamClamp;
            settingsCondition.CenterBeamAttachment = condition.CenterBeamClamp;

            return settingsCondition;
        }
    }
}
