/*
 * Places hangers on the selected MEP elements by applying placement rules the user picks,
 * including elements inside linked models. SelectRules turns the selection into groups: the host
 * document first, then one group per link instance. It then asks for one rule result per group.
 * RunMethod pairs rule result i with group i and sets the shared selection fields and a new
 * element pool. It then calls RunPlacement, which resolves matching GalriNix per rule, groups them
 * by condition, builds HangerSettings through GetHangerSettings and hands each group to
 * PlaceGroup. Creation mode is enabled first and update mode is restored on the early exit and in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using Galrinix.Revit.Filters;
using static DirectShapeControl.Static.Constants.UI;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.HangerRunUpdate;
using DirectShapeControl.Utils.Rules;
using DirectShapeControl.Model.Hardware.HangerWashers.Management;
using BradeLia.Logging;
using ObroLix.HELPERS;
using Galrinix;
using HangerWorksPro_Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using BradeLia.Logging.Analytics;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils.Model;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths.Units;
using Galrinix.Revit;
using DirectShapeModel.Hangers.Settings;
using Rules;

#nullable enable
namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// The hanger assignment type passed to the base class is the CurrentHangerType that
    /// SelectRules uses for filtering and picking. The protected fields below hold per-group state
    /// that RunMethod sets before each RunPlacement call.
    /// </summary>
    internal class PlaceHanger : DefineRules
    {
        /// <summary>
        /// Filled by SelectRules; entry i is matched by index with rule result i in RunMethod, and
        /// null entries are skipped.
        /// </summary>
        protected List<SelectedGroup> groups = new List<SelectedGroup>();
        protected IBIMProCommand runPlaceHangers;
        /// <summary>
        /// A null value means the active document; RunPlacement and PlaceGroup both fall back to
        /// ActiveUIDoc.Document.
        /// </summary>
        protected Document? selectionDocument;
        /// <summary>
        /// Stays null for the host-document group, so LinkedModel on the settings is null for that
        /// group.
        /// </summary>
        protected RevitLinkInstance? selectionDocumentInstance;
        protected IEnumerable<ElementId>? selection;
        protected MEPElementPool? mepElementPool = null;
        /// <summary>
        /// Builds a pool over the command's document only when none is set yet. RunMethod
        /// overwrites the backing field for each group, so PlaceGroup gets the pool for the current
        /// group's document. If no pool exists and Doc is null, this returns null despite the
        /// non-null type.
        /// </summary>
        internal MEPElementPool MEPElementPool
        {
            get
            {
                if (mepElementPool == null && runPlaceHangers.Doc is not null)
                {
                    mepElementPool = new MEPElementPool(runPlaceHangers.Doc, null);
                }
                return mepElementPool!;
            }
        }

        /// <summary>
        /// The command object supplies the UI document and receives the results pop-up text. It
        /// also feeds the result tracker.
        /// </summary>
        public PlaceHanger(IBIMProCommand bradeliaCommand_Revit, HangerRuleAssignment currentHangerType) : base(currentHangerType)
        {
            runPlaceHangers = bradeliaCommand_Revit;
        }
        public virtual Result RunMethod()
        {
            // Each return below is preceded by a matching EnableUpdateMode call, either directly
            // or through the finally block.
            HangerRunUpdateManager.EnableCreationMode();

            List<SelectPlacementRulesResult> ruleResults = SelectRules();
            // Only the first result's status decides whether placement proceeds.
            SelectPlacementRulesResult selectPlacementRulesResult = ruleResults.FirstOrDefault();
            if (selectPlacementRulesResult.Result != Result.Succeeded)
            {
                HangerRunUpdateManager.EnableUpdateMode();
                // A cancelled selection is reported as Succeeded, so cancelling is not surfaced as
                // an error; other failures pass through unchanged.
                return selectPlacementRulesResult.Result == Result.Cancelled ? Result.Succeeded : selectPlacementRulesResult.Result;
            }

            // All placement transactions run inside this group. Assimilate merges them into one
            // undo step named "Place Hangers", and RollBack on an exception discards every group's
            // work.
            using (TransactionGroup transactionGroup = new TransactionGroup(runPlaceHangers.ActiveUIDoc!.Document, "Place Hangers"))
            {
                transactionGroup.Start();

                try
                {
                    Result result = Result.Succeeded;
                    for (int i = 0; i < ruleResults.Count; i++)
                    {
                        SelectPlacementRulesResult ruleResult = ruleResults[i];
                        // Rule results without a matching group index are ignored.
                        if(groups.Count > i)
                        {
                            if (groups[i] == null)
                                continue;
                            selection = groups[i].ElementIds;
                            selectionDocument = groups[i].Document;
                            selectionDocumentInstance = groups[i].LinkInstance;
                            // A new pool per group keeps the pool bound to the document the
                            // group's elements live in, which can be a linked document.
                            mepElementPool = new MEPElementPool(selectionDocument!, null);
                            result = RunPlacement(ruleResult);
                        }
                    }

                    // Only an exception leads to rollback. The returned value comes from the last
                    // group that was processed.
                    transactionGroup.Assimilate();
                    return result;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    transactionGroup.RollBack();
                    return Result.Failed;
                }
                finally
                {
                    HangerRunUpdateManager.EnableUpdateMode();
                }
            }
        }

        protected virtual Result RunPlacement(SelectPlacementRulesResult selectRulesResult)
        {
            // SetDirection copies this dictionary and never writes to it. It stays empty, so every
            // group gets its direction seeded from its own first matching element.
            Dictionary<string, bool> directionData = new Dictionary<string, bool>();
            int placedHangers = 0;
            PlacementRulesUtils hangersUtils = new PlacementRulesUtils(runPlaceHangers.ActiveUIDoc!, selectionDocument ?? runPlaceHangers.ActiveUIDoc!.Document, selection!,
                false);
            // GalriNix covered by earlier rules are collected here and passed to later rule lookups,
            // so later rules can see which runs are already hung.
            List<Element> usedGalrinix = new List<Element>();
            foreach (HangerPlacementRulesModel rule in selectRulesResult.Rules)
            {
                // Passing usedGalrinix lets this lookup take into account elements already hung by
                // earlier rules in this run.
                Dictionary<HangerRuleAssignment, IEnumerable<Element>> validGalrinixDictionary = hangersUtils.GetGalrinixByRule(rule, selectRulesResult.RunMode, usedGalrinix);
                // Indexing throws KeyNotFoundException if the lookup returns no entry for this
                // assignment type. That exception reaches RunMethod's catch and rolls back
                // everything.
                IEnumerable<Element> validGalrinix = validGalrinixDictionary[selectRulesResult.HangerAssignmentType];
                if (validGalrinix.Count() == 0)
                {
                    continue;
                }
                List<ConditionGroup> conditionGroups = new List<ConditionGroup>();
                // For MULTIPLE, conditions are grouped by material under the parent rule and
                // combined per material group. The combined groups then go through three fixed
                // passes of SplitConditionsByDuplicatedGalrinix, each pass taking the previous
                // pass's output.
                if (selectRulesResult.HangerAssignmentType == HangerRuleAssignment.MUlTIPLE && validGalrinix.Any())
                {

                    IEnumerable<MaterialConditionGroup> conditionsGroupsByMaterial = PlacementRulesUtils.GetConditionsByGalrinixGroupedByParentRule(rule, validGalrinix);
                    foreach (MaterialConditionGroup conditionGroup in conditionsGroupsByMaterial)
                    {
                        List<ConditionGroup> newConditionGroups = TryCombineConditions(rule, conditionGroup.Conditions, conditionGroup.Galrinix, 10);
                        for (int i = 0; i < 3; i++)
                        {
                            newConditionGroups = SplitConditionsByDuplicatedGalrinix(newConditionGroups, rule);
                        }
                        conditionGroups.AddRange(newConditionGroups);
                    }
                }
                else
                {
                    // Every other assignment type groups the valid GalriNix directly by their
                    // matching conditions.
                    conditionGroups = GroupGalrinixByConditions(validGalrinix, rule, selectRulesResult.HangerAssignmentType);
                }

                foreach (ConditionGroup conditionGroup in conditionGroups)
                {
                    if (!conditionGroup.Galrinix.Any())
                        continue;
                    HangerSettings selectedHanger = GetHangerSettings(conditionGroup.Condition, selectRulesResult);
                    SetDirection(selectedHanger, directionData, conditionGroup.Galrinix);
                    // The group's own conditions replace whatever the default settings carried.
                    // Each one then takes the distribution type that GetHangerSettings derived
                    // from the spacing options.
                    selectedHanger.Conditions = conditionGroup.SettingsConditions;
                    selectedHanger.LinkedModel = selectionDocumentInstance?.UniqueId;
                    selectedHanger.Conditions.ForEach(c=>c.SpacingAndOffsets.DistributionType = selectedHanger.SpacingAndOffsets.DistributionType);

                    if (selectRulesResult.HangerAssignmentType == HangerRuleAssignment.MUlTIPLE)
                    {
                        // The single-assignment conditions are looked up from the rule's first
                        // valid element, not from this group's elements, and are appended to the
                        // group's conditions.
                        List<HangerPlacementRulesCondition>? singleRules = PlacementRulesUtils.GetConditionsByMep(rule, validGalrinix.FirstOrDefault(), HangerRuleAssignment.SINGLE);
                        if (singleRules != null && singleRules.Count > 0)
                        {
                            List<HangerSettingsConditions>? additionalConditions = GetHangerSettingsConditions(rule, singleRules, validGalrinix);
                            if(additionalConditions is not null)
                            {
                                selectedHanger.Conditions.AddRange(additionalConditions);
                            }
                        }
                    }

                    // PlaceGroup adds newly hung elements to usedGalrinix, so the next rule's
                    // lookup sees them. Its Result return is not checked here, so a failed group
                    // does not stop later groups.
                    PlaceGroup(selectedHanger, conditionGroup.Galrinix, ref placedHangers, usedGalrinix, validGalrinixDictionary);
                }

            }

            // Runs once per group, because RunMethod calls RunPlacement per group. The pop-up
            // message therefore reflects the count of the last group processed.
            LogResultsToDataDog(placedHangers);
            runPlaceHangers.ShowResultsPopUp = true;
            runPlaceHangers.ResultsPopUpMessage = $"{placedHangers} hangers placed.";

            return Result.Succeeded;

        }

        /// <summary>
        /// Null settings place nothing and return Succeeded. A failed placement is logged and
        /// returns Failed, leaving both the count and usedGalrinix untouched.
        /// </summary>
        private Result PlaceGroup(HangerSettings hangerSettings, IEnumerable<Element> galrinix, ref int placedHangers, List<Element> usedGalrinix, Dictionary<HangerRuleAssignment, IEnumerable<Element>> allValidGalrinix)
        {
            if (hangerSettings != null)
            {
                HangerPlacementOperator_DirectShape hangerPlacementOperator = new HangerPlacementOperator_DirectShape(runPlaceHangers, MEPElementPool!);
                // Connected fittings reached from the group's elements are added before placement.
                // The link transform comes from the settings, resolved against the active
                // document.
                DirectShapeHangerPlacementResult result = hangerPlacementOperator.ExecutePlacement(GetWithTraversedFittings(selectionDocument ?? runPlaceHangers.ActiveUIDoc!.Document, galrinix).ToList(), hangerSettings, HangerAlignUtils.GetRevitLinkTransform(hangerSettings, runPlaceHangers.ActiveUIDoc!.Document));
                if (result.PlacmentFailed)
                {
                    Log.Instance.Error($"Place Hangers failed.\nError message:{result.Message}");
                    return Result.Failed;
                }

                if (result.PlacedHangers != null)
                {

                    // Only GalriNix whose UniqueId appears in the placement result are marked as used,
                    // taken from every assignment type.
                    usedGalrinix.AddRange(allValidGalrinix.Values.SelectMany(v => v).Where(mep => result.UsedGalrinixIds.Contains(mep.UniqueId)));
                    // Counts hangers from the result list, not from the number of elements marked
                    // as used.
                    placedHangers += result.PlacedHangers.Count;
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Collects the integer ids of the given elements. For each element it unions in the ids
        /// that GetTraverseByMep reaches through non-straight elements, which removes duplicates.
        /// It then resolves every id in the given document. For example, inputs 5 and 7, where
        /// traversal from 5 reaches 9 and 5, yield ids 5, 7, 9 in that order.
        /// </summary>
        private static IEnumerable<Element> GetWithTraversedFittings(Document document, IEnumerable<Element> galrinix)
        {
            List<int> galrinixIdns = new List<int>(galrinix.Select(m=> m.Id.GetValue_Integer()));
            // Passed to every traversal call but not filled by this method.
            List<IEnumerable<Element>> usedGalrinix = new List<IEnumerable<Element>>();
            foreach (Element mep in galrinix)
            {
                IEnumerable<int> traversed = mep.GetTraverseByMep(usedGalrinix, e => !e.IsStraight()).Select(m=> m.Id.GetValue_Integer());
                galrinixIdns = galrinixIdns.Union(traversed).Distinct().ToList();
            }
            return galrinixIdns.Select(mepId => document.GetElement(ElementIdUtils.New(mepId)!)).ToList();
        }

        /// <summary>
        /// Each hanger gets its own copy of directionData. When that copy is empty, it is seeded
        /// with the first element that passes the any-shape MEP filter, mapped to true. If no
        /// element passes, the copy stays empty.
        /// </summary>
        private static void SetDirection(HangerSettings hangerSettings, Dictionary<string, bool> directionData, IEnumerable<Element> galrinix)
        {
            hangerSettings.SpacingAndOffsets.DirectionData = new Dictionary<string, bool>(directionData);
            if (hangerSettings.SpacingAndOffsets.DirectionData.Count == 0)
            {
                MepFilter mepFilter = MepFilter.GetInstance(MepSystemShape.ANY);
                Element mep = galrinix.FirstOrDefault(mep => mepFilter.AllowElement(mep));
                if (mep != null)
                {
                    hangerSettings.SpacingAndOffsets.DirectionData.Add(mep.UniqueId, true);
                }
            }
        }


        /// <summary>
        /// Starts from the default settings for the condition's hanger type. It then layers on
        /// spacing, insulation, rod, trapeze and washer values from the condition, depending on
        /// which settings interfaces the object implements. UpdateByCondition, if the type supports
        /// it, runs last and so can override anything set before it.
        /// </summary>
        protected static HangerSettings GetHangerSettings(HangerPlacementRulesCondition condition, SelectPlacementRulesResult selectPlacementRulesResult)
        {
            HangerSettings hangerSettings = HangerSettings.GetDefaultHangerSettingsByType(condition.HangerType, condition.SpacingAndOffsets.Clone(), selectPlacementRulesResult.RodAttachmentSettings.Clone());
            // SequenceTypes is indexed by the chosen spacing option, which gives the distribution
            // type that RunPlacement later copies onto every condition.
            hangerSettings.SpacingAndOffsets.DistributionType = SpacingOptionsUtils.SequenceTypes[selectPlacementRulesResult.SpacingOptions];
            hangerSettings.IncludeInsulation = condition.IncludeInsulation;

            if (hangerSettings is IMultiHangerSettings iMultiHangerSettings)
            {
                // Duct assignments always use the single placement rule; other types take a clone
                // of the condition's multi-hanger rules.
                iMultiHangerSettings.Rule = selectPlacementRulesResult.HangerAssignmentType == HangerRuleAssignment.DUCTS ? DirectHangerPlacementRuleModel.GetSingleRule() : condition.MultiHangersRules.Clone();
                // Both the rod offset here and the rod size in SetConditionToRod are read in
                // decimal feet.
                iMultiHangerSettings.Strut = condition.RodOffset[LengthUnits.DecimalFeet];
                string hangerWasher = HangerWasherManager.GetInstance().GetHangerWasherByType(condition.WasherStyle).Name;
                iMultiHangerSettings.Trapezes.ForEach(trapeze => trapeze.HangerWasher = hangerWasher);
                // Applied to the trapezes only after SetAttachmentOptions, so tiers that it
                // appends also get this size.
                DirectShapeModel.ChannelSize tierSize = condition.TierSize;
                if (hangerSettings is TrapezeHangerSettings trapezeSettings)
                {
                    SetAttachmentOptions(trapezeSettings, selectPlacementRulesResult);
                    trapezeSettings.Rods.ForEach(rod =>
                    {
                        // TierCover is set after SetAttachmentOptions and so counts any tiers it
                        // appended.
                        rod.TierCover = trapezeSettings.Trapezes.Count;
                        SetConditionToRod(rod, condition);
                    });

                    trapezeSettings.LeftRod.Strut = iMultiHangerSettings.Strut;
                    trapezeSettings.RightRod.Strut = iMultiHangerSettings.Strut;
                    trapezeSettings.ClampType = condition.PipeClampType;
                }
                iMultiHangerSettings.Trapezes.ForEach(trapeze => trapeze.TierSize = tierSize);

            }
            else if (hangerSettings is IWasherStyled washerStyled)
            {
                washerStyled.HangerWasher = HangerWasherManager.GetInstance().GetHangerWasherByType(condition.WasherStyle).Name;
            }

            if (hangerSettings is IInsulationInsertable iInsulationInsertable)
            {
                if (selectPlacementRulesResult.HangerAssignmentType != HangerRuleAssignment.DUCTS)
                {
                    iInsulationInsertable.InsulationInsert = condition.InsulationInsert;
                }
                iInsulationInsertable.InsulationInsert = condition.InsulationInsert;
                if (hangerSettings is TwoRodsSinglePipeHangerSettings twoRodsSinglePipeHangerSettings)
                {
                    SetConditionToRod(twoRodsSinglePipeHangerSettings.SecondRod, condition);
                }

                if (hangerSettings is MonoHangerSettings monoHangerSettings)
                {
                    SetConditionToRod(monoHangerSettings.Rod, condition);
                }
            }

            if(hangerSettings is IPlacementConditionUpdateable conditionUpdateable)
            {
                conditionUpdateable.UpdateByCondition(condition);
            }

            return hangerSettings;
        }

        /// <summary>
        /// Duct assignments keep their trapezes unchanged. Non-custom settings apply one option to
        /// every trapeze. A trapeze is inverted only when it is invertible and the option is
        /// BottomOfStrut.
        /// </summary>
        private static void SetAttachmentOptions(TrapezeHangerSettings trapezeHangerSettings, SelectPlacementRulesResult selectPlacementRulesResult)
        {
            if (selectPlacementRulesResult.HangerAssignmentType == HangerRuleAssignment.DUCTS)
                return;

            TierStrutAttachmentSettings tierStrutAttachmentSettings = selectPlacementRulesResult.TierStrutAttachmentSettings;
            if (!tierStrutAttachmentSettings.IsCustom)
            {
                trapezeHangerSettings.Trapezes.ForEach(trapeze => trapeze.IsInverted = trapeze.IsInvertible && tierStrutAttachmentSettings.StrutAttachmentOption == StrutAttachmentOptions.BottomOfStrut);
                return;
            }

            // Custom settings give one option per tier by index. Trapezes beyond the option count
            // keep their current inversion state.
            for (int i = 0; i < tierStrutAttachmentSettings.TierStrutAttachmentOptions.Count; i++)
            {
                TierStrutAttachmentOption tierStrutAttachment = tierStrutAttachmentSettings.TierStrutAttachmentOptions[i];
                // When the index reaches the trapeze count, a default trapeze of the previous
                // trapeze's type is appended. It sits above the previous one by its own channel
                // height. With two trapezes and three options, the third trapeze is added at i = 2
                // with offset Trapezes[1].Offset plus its channel height.
                if (i == trapezeHangerSettings.Trapezes.Count)
                {
                    TrapezeModel previousTrapezeModel = trapezeHangerSettings.Trapezes[i - 1];
                    TrapezeModel newTrapeze = TrapezeModel.GetDefault(previousTrapezeModel.Type);

                    newTrapeze.TierName = string.Format(DirectShapeControl.Static.Constants.UI.Properties.TIER_NUMBER, tierStrutAttachment.TierNumber);
                    newTrapeze.Offset = previousTrapezeModel.Offset + newTrapeze.GetTotalChannelHeight();
                    trapezeHangerSettings.Trapezes.Add(newTrapeze);
                }
                StrutAttachmentOptions option = tierStrutAttachment.StrutAttachmentOption;
                trapezeHangerSettings.Trapezes[i].IsInverted = trapezeHangerSettings.Trapezes[i].IsInvertible && option == StrutAttachmentOptions.BottomOfStrut;
            }
        }

        /// <summary>
        /// The top hardware goes into both the current and the original slot. A null hardware
        /// description becomes an empty anchor string.
        /// </summary>
        private static void SetConditionToRod(RodModel rod, HangerPlacementRulesCondition condition)
        {
            rod.RodTopHardware = condition.RodTopHardware;
            rod.OriginalRodTopHardware = condition.RodTopHardware;
            rod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            rod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }

        /// <summary>
        /// Preselected elements are used when there are any; otherwise the user picks
        /// interactively. A pick that yields no groups returns a single cancelled result, which
        /// RunMethod turns into Succeeded. Any exception is logged and returned as a single failed
        /// result.
        /// </summary>
        protected virtual List<SelectPlacementRulesResult> SelectRules()
        {
            try
            {
                List<Element> selected = ElementSelections.GetSelectedElements(runPlaceHangers.ActiveUIDoc!, true);
                if (selected.Count == 0)
                {
                    // With nothing preselected, the user picks the GalriNix interactively, including
                    // elements in linked models.
                    groups = MepUtils.PickGalrinixLinked(runPlaceHangers.ActiveUIDoc!, CurrentHangerType, false);
                }
                else
                {
                    // Link instances are split from the preselection. The host group is always
                    // added first at index 0, even when only link instances were selected and it
                    // holds no ids.
                    List<Element> linkedModels = selected.Where(e => e is RevitLinkInstance).ToList();
                    selected.RemoveAll(e => linkedModels.Contains(e));

                    groups = new List<SelectedGroup>()
                    {
                        new SelectedGroup(runPlaceHangers.ActiveUIDoc!.Document, null, selected.Select(e=>e.Id).ToList())
                    };

                    foreach (RevitLinkInstance linkInstance in linkedModels)
                    {
                        MepFilter filter = MepFilter.GetInstance(CurrentHangerType, false);
                        Document document = linkInstance.GetLinkDocument();

                        // A selected link instance stands for every non-type element in its
                        // document that passes the filter for the current hanger type.
                        IEnumerable<Element> galrinix = new FilteredElementCollector(document).WhereElementIsNotElementType().Where(e => filter.AllowElement(e));
                        groups.Add(new SelectedGroup(document, linkInstance, galrinix.Select(e => e.Id).ToList()));
                    }
                }

                if(groups.Count == 0)
                {
                     return new List<SelectPlacementRulesResult>() { SelectPlacementRulesResult.CreateCancelled() };
                }
                
                // Returns the rule results that RunMethod matches by index against these groups.
                return HangerUtils.PlaceHangers(runPlaceHangers.ActiveUIDoc!, groups, CurrentHangerType);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new List<SelectPlacementRulesResult>() { SelectPlacementRulesResult.CreateFailed() };
            }
        }

        private void LogResultsToDataDog(int hangersCount)
        {
            // Records a Succeeded status with the placed count as both message and value. The
            // tracker is disposed immediately after its results are set.
            ResultTracker resultTracker = new ResultTracker(runPlaceHangers);

            resultTracker.Results = new Results(Results.Status.Succeeded, $"{hangersCount} hangers placed.", hangersCount, 0);
            resultTracker.Dispose();
        }
    }
}
