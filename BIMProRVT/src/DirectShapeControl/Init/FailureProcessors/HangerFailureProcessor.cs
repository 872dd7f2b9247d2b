/*
 * Reapplies hanger placement rules in a loop until the hangers are valid or a failure is accepted.
 * Each pass gathers the elements named in the hangers' MepIds and lets the subclass attach
 * messages to a failure controller. It then asks the controller to process the failure, with a
 * callback that reapplies the rules. Rule reapplication walks each element and picks the hangers
 * aligned to it, then chooses single, multiple or duct assignment. It turns each matching rule
 * into condition groups and writes the resulting settings onto the hanger. Elements claimed by one
 * rule or element are tracked, so later rules and elements skip them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Rules;
using BradeLia.Revit.ElementDistillation;
using DirectShapeControl.Init.FailureDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Net.Extensions.Primitives;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Traverse;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using Rules;

namespace DirectShapeControl.Init.FailureProcessors
{
    /// <summary>
    /// Base for steps that keep warning and reapplying placement rules until the hangers in
    /// _hangers pass IsValid or the failure is accepted. Subclasses must fill _hangers before Run
    /// is called, since CollectSnappedGalrinix reads it on every pass.
    /// </summary>
    internal abstract class HangerFailureProcessor
    {
        /// <summary>
        /// Read on every pass of Run, both to collect elements and as the hanger list handed to
        /// SetConditions.
        /// </summary>
        protected List<DirectShape> _hangers;

        protected Document Document { get; }
        /// <summary>
        /// Selects which controller FailureController.GetFailureController returns on each pass of
        /// Run.
        /// </summary>
        protected FailureTypes FailureType { get; }

        /// <summary>
        /// Handed to RunSafe as the message used when Run fails.
        /// </summary>
        protected abstract string ErrorMessage { get; }


        protected HangerFailureProcessor(Document document, FailureTypes failureType)
        {
            Document = document;
            FailureType = failureType;
        }


        /// <summary>
        /// The loop ends only when IsValid returns true or the controller reports the failure
        /// processed. If IsValid is already true, no controller is created and nothing is written.
        /// </summary>
        public void Run()
        {
            ExceptionsExtensions.RunSafe(() =>
            {
                while (!IsValid())
                {
                    // GalriNix are collected again on each pass because the previous pass may have
                    // rewritten the hanger's MepIds.
                    List<Element> galrinix = CollectSnappedGalrinix(_hangers);
                    // A controller is fetched fresh on each pass, so messages from an earlier pass
                    // are not reused.
                    var failureController = FailureController.GetFailureController(FailureType);
                    ApplyMessages(failureController, galrinix);

                    // The boolean returned by SetConditions inside this callback is discarded.
                    // Only ProcessFailure's own result decides whether the loop stops.
                    var isFailureProcessed = failureController.ProcessFailure(Document, () =>
                    {
                        SetConditions(galrinix, _hangers);
                    });

                    if (isFailureProcessed)
                    {
                        break;
                    }

                    // The subclass must refresh whatever IsValid reads; otherwise the next check
                    // sees the same state as before.
                    RebuildStateAfterFailure();
                }
            }, ErrorMessage);
        }

        /// <summary>
        /// Returns true unless RunSafe invokes its failure callback, which sets the result to
        /// false. A targetType of INVALID means no hanger type is forced on the hangers.
        /// </summary>
        protected static bool SetConditionsAction(Document document, List<Element> invalidGalrinix, List<DirectShape> invalidSnappedGalrinixHangers, HangerTypes targetType = HangerTypes.INVALID)
        {
            bool result = true;
            ExceptionsExtensions.RunSafe(() =>
            {
                var utils = new PlacementRulesUtils(new UIDocument(document), document, new List<ElementId>(), true);
                List<Element> usedGalrinix = new List<Element>();
                foreach (var mep in invalidGalrinix)
                {
                    // The aligned properties list the UniqueIds of hangers aligned to this
                    // element. Only hangers from the passed list that appear there are processed
                    // for it.
                    AlignedModel mepProps = HangerParametersUtils.GetAlignedProperties(mep, new HangerDocumentInfo(mep.Document));

                    // This query is lazy and is only evaluated when SetConditionsToHangers
                    // enumerates it.
                    var allMepSnappedHangers = invalidSnappedGalrinixHangers.Where(h => mepProps.AlignedDirectShapesUniqueId.Contains(h.UniqueId));

                    // GalriNix already assigned to a hanger are added to usedGalrinix so later GalriNix in the
                    // list do not assign them a second time.
                    usedGalrinix.AddRange(SetConditionsToHangers(mep, allMepSnappedHangers, invalidGalrinix, usedGalrinix, utils, targetType));
                }
            }, "Updater HMM: applying new rules was failed.", () =>
            {
                result = false;
            });

            return result;
        }

        /// <summary>
        /// Returns every element claimed by any of the given hangers. The caller adds them to
        /// usedGalrinix only after this method returns, so hangers handled for the same element do
        /// not exclude each other's elements.
        /// </summary>
        private static List<Element> SetConditionsToHangers(Element mep, IEnumerable<DirectShape> hangers, List<Element> invalidGalrinix, List<Element> usedGalrinix, PlacementRulesUtils placementRulesUtils, HangerTypes targetType)
        {
            var hangerGalrinix = new List<Element>();
            // Category names are compared, so the flag is true when the element's category name
            // equals that of any category in SIZE_TYPE_CHANGEABLE_GALRINIX.
            bool isSizeTypeChangeable = MepFilter.SIZE_TYPE_CHANGEABLE_GALRINIX.Any(cat => mep.Document.Settings.Categories[cat].Name.Equals(mep.Category.Name));

            foreach (DirectShape hanger in hangers)
            {
                HangerSettings settings = HangerParametersUtils.GetHangerProperties(hanger);

                // Candidates are elements from the full invalid list that are not yet used and
                // whose UniqueId is in this hanger's MepIds. The current element is not always
                // among them.
                var ruleGalrinix = invalidGalrinix.Where(m => !usedGalrinix.Contains(m) && settings.MepIds.Contains(m.UniqueId)).ToList();

                // For example, a SINGLE assignment type gives SINGLE. Otherwise a
                // size-type-changeable category gives DUCTS, and any other category gives
                // MUlTIPLE.
                HangerRuleAssignment ruleAssignment = settings.AssignmentType
                    == HangerAssignmentTypes.SINGLE ? HangerRuleAssignment.SINGLE
                                                    : isSizeTypeChangeable ? HangerRuleAssignment.DUCTS
                                                                           : HangerRuleAssignment.MUlTIPLE;

                // A forced target type overrides the assignment except for DUCTS. A single-hanger
                // default type gives SINGLE, and any other type gives MUlTIPLE.
                if (targetType != HangerTypes.INVALID && ruleAssignment != HangerRuleAssignment.DUCTS)
                {
                    ruleAssignment = HangerModelUtils.IsSingleHangerType(targetType.GetDefault()) ? HangerRuleAssignment.SINGLE : HangerRuleAssignment.MUlTIPLE;
                }

                hangerGalrinix.AddRange(SetConditionsToHanger(
                    hanger,
                    ruleAssignment,
                    usedGalrinix,
                    ruleGalrinix,
                    placementRulesUtils,
                    targetType)
               );
            }

            return hangerGalrinix;
        }

        /// <summary>
        /// Settings are read once from the hanger and then carried from rule to rule. Each rule
        /// therefore starts from the settings produced by the previous matching rule.
        /// </summary>
        private static List<Element> SetConditionsToHanger(DirectShape hanger, HangerRuleAssignment ruleAssignment, IEnumerable<Element> usedGalrinix,
             List<Element> ruleGalrinix, PlacementRulesUtils placementRulesUtils, HangerTypes targetType)
        {
            List<Element> hangerGalrinix = new List<Element>();
            HangerSettings settings = HangerParametersUtils.GetHangerProperties(hanger);
            bool isDistributed = settings.IsDistributed;
            // Rules that yield no elements for this assignment are skipped without touching the
            // settings.
            var allowableRules = placementRulesUtils.ParseAllowableRules(ruleAssignment, ruleGalrinix);
            var definer = new DefineRules(ruleAssignment);

            // This copy grows as rules claim GalriNix, so later rules in this call skip GalriNix an
            // earlier rule already took, while the caller's list stays unchanged.
            var currentUsedGalrinix = usedGalrinix.ToList();
            foreach (var rule in allowableRules)
            {
                var galrinix = placementRulesUtils.GetGalrinixByRule(rule, ruleGalrinix, currentUsedGalrinix)[ruleAssignment];
                if (galrinix.Count() != 0)
                {
                    var element = galrinix.FirstOrDefault();
                    List<ConditionGroup> conditions = new List<ConditionGroup>();

                    // The grouped multiple path is taken only for MUlTIPLE assignment when the
                    // hanger is distributed or the first element has a location line.
                    if (ruleAssignment == HangerRuleAssignment.MUlTIPLE && galrinix.Any() && (isDistributed || element?.GetLocationCurveLine() != null))
                    {
                        conditions = GetMutltipleHangerConditions(rule, settings, definer, galrinix);
                    }
                    else
                    {
                        // A non-distributed multiple hanger whose first element has no location
                        // line falls back to grouping that first element alone.
                        if (!isDistributed && ruleAssignment == HangerRuleAssignment.MUlTIPLE && element != null)
                        {
                            galrinix = new List<Element> { element };
                        }

                        conditions = definer.GroupGalrinixByConditions(galrinix, rule, ruleAssignment);
                    }

                    // With a target type, the settings are replaced by that type's defaults.
                    // MepIds and SpacingAndOffsets are kept from the hanger's current settings.
                    if (targetType != HangerTypes.INVALID)
                    {
                        var typeSettings = HangerSettings.GetDefaultHangerSettingsByType(targetType.GetDefault());
                        typeSettings.MepIds = settings.MepIds;
                        typeSettings.SpacingAndOffsets = settings.SpacingAndOffsets;
                        settings = typeSettings;
                    }

                    settings = ApplyConditions(settings, conditions, rule, definer, galrinix);

                    // With a target type, GalriNix count as used only if the resulting condition
                    // matches that type. Settings are still written below either way.
                    if (targetType == HangerTypes.INVALID || targetType.IsSubTypeValidForType(
                            settings.GetCorrectCondition(galrinix.Select(m => m.GetMainPrimaryMepSize()).ToList())?.HangerType
                        )
                    )
                    {
                        hangerGalrinix.AddRange(galrinix);
                        currentUsedGalrinix.AddRange(galrinix);
                    }

                    // allowableRules is non-empty whenever this loop body runs, so settings are
                    // written once per rule that matched GalriNix, and the last such rule wins.
                    if (allowableRules.Any())
                    {
                        HangerParametersUtils.SetHangerProperties(hanger, settings);
                    }
                }
            }

            return hangerGalrinix;
        }

        /// <summary>
        /// Groups without elements are ignored, and an empty group list returns the settings
        /// unchanged. Because each group is applied in turn, the trimming and multiple processing
        /// run once per non-empty group.
        /// </summary>
        private static HangerSettings ApplyConditions(HangerSettings settings, List<ConditionGroup> conditions, HangerPlacementRulesModel placementRule,
            DefineRules defineRules, IEnumerable<Element> validGalrinix)
        {
            bool isDistributed = settings.IsDistributed;

            foreach (var condition in conditions)
            {
                if (condition.Galrinix.Any())
                {
                    condition.SettingsConditions.ForEach(c =>
                    {
                        // The new conditions take the hanger's current distribution type, so
                        // applying a rule does not change how hangers are distributed.
                        c.SpacingAndOffsets.DistributionType = settings.SpacingAndOffsets.DistributionType;
                    });

                    // Each non-empty group replaces Conditions wholesale, so only the last group
                    // with GalriNix survives.
                    settings.Conditions = condition.SettingsConditions;

                    if (!isDistributed)
                    {
                        // Runs only for non-distributed hangers, after the new conditions are in
                        // place.
                        settings = HangerUtils.CleanMinNumberOfRuns(settings);
                    }

                    if (defineRules.RuleAssignment == HangerRuleAssignment.MUlTIPLE)
                    {
                        settings = ProcessMutipleHangerConditions(settings, placementRule, defineRules, validGalrinix);
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// The first condition's HangerType selects default multi-hanger settings. Each trapeze
        /// tier takes its type from the first default trapeze, keeping its own type when none
        /// exists, and its channel depth from that condition.
        /// </summary>
        private static HangerSettings ProcessMutipleHangerConditions(HangerSettings settings, HangerPlacementRulesModel placementRule,
            DefineRules defineRules, IEnumerable<Element> validGalrinix)
        {
            var condition = settings.Conditions.FirstOrDefault();
            if (condition != null)
            {
                // Settings that do not implement IMultiHangerSettings skip the tier update but
                // still get the distributed step below.
                var multiHangerSettings = settings as IMultiHangerSettings;

                if (multiHangerSettings != null)
                {
                    var tempSettings = HangerSettings.GetDefaultHangerSettingsByType(condition.HangerType) as IMultiHangerSettings;

                    multiHangerSettings.Trapezes.ForEach(tier =>
                    {
                        tier.Type = tempSettings?.Trapezes?.FirstOrDefault()?.Type ?? tier.Type;
                        tier.ChannelDepth = condition.ChannelDepth;
                    });
                }
            }

            // For distributed hangers, single-assignment conditions for the first element are
            // appended after the multiple conditions already set.
            if (settings.IsDistributed)
            {
                var singleConditions = PlacementRulesUtils.GetConditionsByMep(placementRule, validGalrinix.FirstOrDefault(), HangerRuleAssignment.SINGLE);
                if (singleConditions != null && singleConditions.Count() > 0)
                {
                    var conditions = defineRules.GetHangerSettingsConditions(placementRule, singleConditions, validGalrinix);

                    if (conditions != null)
                    {
                        settings.Conditions.AddRange(conditions);
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Returns an empty list when the hanger is not distributed and no traverse group contains
        /// one of its MepIds.
        /// </summary>
        private static List<ConditionGroup> GetMutltipleHangerConditions(HangerPlacementRulesModel placementRule, HangerSettings settings, DefineRules defineRules, IEnumerable<Element> validGalrinix)
        {
            List<ConditionGroup> conditions = new List<ConditionGroup>();

            var conditionsByMep = PlacementRulesUtils.GetConditionsByGalrinix(placementRule, validGalrinix);
            var isDistributed = settings.IsDistributed;

            if (!isDistributed)
            {
                // The per-element conditions are merged into one, whose multi-hanger rules and
                // insulation flag drive the traverse grouping.
                var combinedCondition = PlacementRulesUtils.CombineConditions(conditionsByMep);
                // A non-distributed hanger is widened to the traverse group that holds one of its
                // own GalriNix, and is then handled as distributed. If no such group exists, the
                // method returns an empty list.
                var targetGoup = TraverseGroupingUtils.GroupByRules(validGalrinix, combinedCondition.MultiHangersRules, combinedCondition.IncludeInsulation)
                    .FirstOrDefault(group => group.AllGalrinix.Select(m => m.UniqueId).Any(mId => settings.MepIds.Contains(mId)));

                if (targetGoup != null)
                {
                    validGalrinix = targetGoup.AllGalrinix.ToList();
                    isDistributed = true;
                }
            }

            if (isDistributed)
            {
                conditions = defineRules.TryCombineConditions(placementRule, conditionsByMep, validGalrinix, maxDepth: 3);

                // The split is applied in three successive passes, each taking the previous pass's
                // output as input.
                for (int i = 0; i < 3; i++)
                {
                    conditions = defineRules.SplitConditionsByDuplicatedGalrinix(conditions, placementRule);
                }
            }

            return conditions;
        }

        /// <summary>
        /// The base version forces no hanger type. A subclass can override it to pass one to
        /// SetConditionsAction.
        /// </summary>
        protected virtual bool SetConditions(List<Element> galrinix, List<DirectShape> hangers)
        {
            return SetConditionsAction(Document, galrinix, hangers);
        }

        /// <summary>
        /// MepIds from all hangers are merged and de-duplicated, then resolved with
        /// Document.GetElement. Ids whose element no longer exists in the document are dropped.
        /// </summary>
        private List<Element> CollectSnappedGalrinix(List<DirectShape> hangers)
        {
            return hangers
                .SelectMany(h => HangerParametersUtils.GetHangerProperties(h).MepIds)
                .Distinct()
                .Select(id => Document.GetElement(id))
                .Where(e => e != null)
                .ToList();
        }

        /// <summary>
        /// Called on each pass before ProcessFailure, with the elements collected for that pass.
        /// </summary>
        protected abstract void ApplyMessages(FailureController controller, List<Element> galrinix);

        /// <summary>
        /// Called only after a pass whose failure was not processed, just before IsValid is checked
        /// again.
        /// </summary>
        protected abstract void RebuildStateAfterFailure();

        /// <summary>
        /// Checked before every pass; returning true ends Run.
        /// </summary>
        protected abstract bool IsValid();
    }
}
