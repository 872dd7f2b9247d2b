/*
 * Works out which hanger placement rules and rule conditions apply to the MEP elements of a Revit
 * document, starting from a set of selected element ids. An instance turns the selection into one
 * of three element sets, on first read of each: the selected MEP elements, their straight
 * traverse, or their entire traverse. It then sorts those elements by rule into the SINGLE,
 * MUlTIPLE and DUCTS assignments, and lists the rules that fit at least one element. Fabrication
 * parts are matched to rules by service and material, and flex ducts by fabrication ductwork rules
 * or parameter rules. Other elements are matched by parameter rules, checked against instance or
 * type parameters. Static helpers then pick the first condition whose size fits an element, and
 * CombineConditions merges several conditions into one setting built from minimum spacings and
 * limits and maximum rod values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using Galrinix;
using Galrinix.Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using Rules;
using Rules.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;
using HangerWorksPro.Settings;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths;
using BradeLia.Revit.FabricationServices;
using FabricationUtils = BradeLia.Revit.FabricationServices.FabricationUtils;
using Autodesk.Revit.DB.Mechanical;
using Galrinix.Revit.Filters;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Holds one selection and caches the element sets derived from it. No cached list is ever
    /// cleared, so a changed selection or document needs a new instance.
    /// </summary>
    public class PlacementRulesUtils
    {
        /// <summary>
        /// Raw element ids from the caller; they are resolved against _document, not against the UI
        /// document's document.
        /// </summary>
        private IEnumerable<ElementId> _selection;
        /// <summary>
        /// Null until StraightRun is first read, then a materialized list.
        /// </summary>
        private IEnumerable<Element> _straightRun;
        /// <summary>
        /// Null until EntireRun is first read, then a materialized list.
        /// </summary>
        private IEnumerable<Element> _entireRun;
        /// <summary>
        /// Null until SelectedGalrinix is first read, then a materialized list.
        /// </summary>
        private IEnumerable<Element> _selectedGalrinix;
        private UIDocument _uiDocument;
        private Document _document;
        /// <summary>
        /// When true, isMepValidForSloppedRule accepts every element, and the fabrication
        /// round/rectangular filters are asked to include fittings.
        /// </summary>
        private bool _withFittings;

        public IEnumerable<Element> SelectedGalrinix
        {
            get
            {
                // Resolves each id in _document and keeps only elements that
                // MepFilter.IsMepWorkSystem accepts with its flag set to true. ToList makes later
                // reads reuse the result instead of querying the document again.
                if (_selectedGalrinix == null)
                {
                    _selectedGalrinix = _selection.Select(id => _document.GetElement(id))
                        .Where(el => MepFilter.IsMepWorkSystem(el, true))
                        .ToList();
                }

                return _selectedGalrinix;
            }
        }
        public IEnumerable<Element> EntireRun
        {
            get
            {
                // Works on integer ids so the selected elements and the traverse results can be
                // merged into one duplicate-free set. Selected ids come first, then new ids from
                // each traverse in turn. Example: selected {A, D}, where A's traverse is {A, B, C}
                // and D's is {D, C}, gives A, D, B, C.
                if (_entireRun == null)
                {
                    var galrinix = SelectedGalrinix.Select(mep => mep.Id.GetValue_Integer()).ToList();
                    foreach (var mep in SelectedGalrinix)
                    {
                        // Entire traverse of this element as HangerAlignUtils reports it; merged
                        // with the ids already gathered.
                        var entireGalrinix = HangerAlignUtils.GetEntireTraverseByMep(mep).Select(m => m.Id.GetValue_Integer());
                        galrinix = galrinix.Union(entireGalrinix).Distinct().ToList();
                    }

                    // Turns the merged ids back into elements of _document, so every element in
                    // the run comes from the same document.
                    _entireRun = galrinix.Select(mepId => _document.GetElement(ElementIdUtils.New(mepId))).ToList();
                }

                return _entireRun;
            }
        }

        public IEnumerable<Element> StraightRun
        {
            get
            {
                // Same merge as EntireRun, but each selected element contributes only its straight
                // traverse from HangerAlignUtils.GetTraverseByMep. Example: selected {A}, where
                // A's straight traverse is {A, B}, gives A, B.
                if (_straightRun == null)
                {
                    var galrinix = SelectedGalrinix.Select(mep => mep.Id.GetValue_Integer()).ToList();
                    foreach (var mep in SelectedGalrinix)
                    {
                        var entireGalrinix = HangerAlignUtils.GetTraverseByMep(mep).Select(m => m.Id.GetValue_Integer());
                        galrinix = galrinix.Union(entireGalrinix).Distinct().ToList();
                    }

                    _straightRun = galrinix.Select(mepId => _document.GetElement(ElementIdUtils.New(mepId))).ToList();
                }

                return _straightRun;
            }
        }

        /// <summary>
        /// mainUIDocument is used only to load stored rule settings when ParseAllowableRules gets
        /// no rules. galrinixDocument is where ids are resolved and fabrication categories are
        /// read. Nothing is computed here; the element sets are built on first read.
        /// </summary>
        public PlacementRulesUtils(UIDocument mainUIDocument, Document galrinixDocument, IEnumerable<ElementId> selection, bool withFittings = false)
        {
            _uiDocument = mainUIDocument;
            _document = galrinixDocument;
            _selection = selection;
            _withFittings = withFittings;
        }

        /// <summary>
        /// Chooses elements by run mode and drops any that fail the slope check before sorting them
        /// by rule.
        /// </summary>
        public Dictionary<HangerRuleAssignment, IEnumerable<Element>> GetGalrinixByRule(HangerPlacementRulesModel rule, PlacementMethods runMode, IEnumerable<Element> except = null)
        {
            return GetGalrinixByRule(rule, GetGalrinixByRunModeWithSlope(runMode), except);
        }

        public Dictionary<HangerRuleAssignment, IEnumerable<Element>> GetGalrinixByRule(HangerPlacementRulesModel rule, IEnumerable<Element> galrinix, IEnumerable<Element> except = null)
        {
            // A null except drops nothing. ToList fixes the element list, so the three queries
            // below all read the same snapshot.
            galrinix = galrinix.Except(except ?? Enumerable.Empty<Element>()).ToList();

            // These queries are lazy: RuleIsValidForMep runs again each time a dictionary value is
            // enumerated. The checks for the three assignments are independent, so one element can
            // appear under more than one key.
            var galrinix_single = galrinix.Where(mep => RuleIsValidForMep(rule, mep, HangerRuleAssignment.SINGLE));
            var galrinix_multiple = galrinix.Where(mep => RuleIsValidForMep(rule, mep, HangerRuleAssignment.MUlTIPLE));
            var galrinix_ducts = galrinix.Where(mep => RuleIsValidForMep(rule, mep, HangerRuleAssignment.DUCTS));

            // All three keys are always present, even when a value is empty.
            return new Dictionary<HangerRuleAssignment, IEnumerable<Element>>
            {
                { HangerRuleAssignment.SINGLE, galrinix_single },
                { HangerRuleAssignment.MUlTIPLE, galrinix_multiple },
                { HangerRuleAssignment.DUCTS, galrinix_ducts },
            };
        }

        /// <summary>
        /// Unlike the GetGalrinixByRule overload, this one takes run-mode elements without the
        /// slope filter. isSelection is true only for SelectedElements, which turns on flex duct
        /// matching below.
        /// </summary>
        public IEnumerable<HangerPlacementRulesModel> ParseAllowableRules(PlacementMethods runMode, HangerRuleAssignment hangerAssignmentType, IEnumerable<HangerPlacementRulesModel> rules = null)
        {
            return ParseAllowableRules(hangerAssignmentType, GetGalrinixByRunMode(runMode).ToList(), rules, runMode == PlacementMethods.SelectedElements);
        }

        public IEnumerable<HangerPlacementRulesModel> ParseAllowableRules(HangerRuleAssignment hangerAssignmentType, IEnumerable<Element> allGalrinix, IEnumerable<HangerPlacementRulesModel> rules = null, bool isSelection = true)
        {
            // With no rules supplied, the stored settings are read from the UI document's
            // Document.
            if (rules == null)
            {
                var ruleSavingUtils = new HangerPlacementRuleStoringUtils();
                rules = ruleSavingUtils.GetSettings(_uiDocument.Document);
            }

            // Supported categories are grouped by how they are matched: the Services group holds
            // fabrication-style categories, and the Parameters group holds categories matched by
            // parameter rules.
            var categoriesByConditions = FabricationUtils.GetCategoriesGroupedByCondition(_document, MepFilter.SUPPORTED_FAB_GALRINIX, MepFilter.SUPPORTED_SYSTEM_GALRINIX);
            var fabConditionCategoties = categoriesByConditions.FirstOrDefault(cc => cc.Condition == ConditionsTypes.Services);
            var sysConditionCategoties = categoriesByConditions.FirstOrDefault(cc => cc.Condition == ConditionsTypes.Parameters);

            // Rules are split by which group's PossibleCategories contains the rule's Category, so
            // each list is checked only against the matching kind of element.
            var rulesServiceConditionCategories = rules.Where(r => fabConditionCategoties.PossibleCategories.Contains(r.Category)).ToList();
            var rulesParameterConditionCategories = rules.Where(r => sysConditionCategoties.PossibleCategories.Contains(r.Category)).ToList();

            // Fabrication parts on one side, and every other element on the other, flex ducts
            // included.
            var fabGalrinix = allGalrinix.Where(e => e is FabricationPart).Cast<FabricationPart>().ToList();
            var sysGalrinix = allGalrinix.Where(e => !fabGalrinix.Contains(e)).ToList();

            // A rule is allowable when at least one element of its kind passes the full validity
            // check for the assignment type. Example: a services rule is left out when no
            // fabrication part in the set has its service, material and a sized condition, even if
            // system elements exist.
            var allowableRules = rulesServiceConditionCategories.Where(fr => fabGalrinix.Any(mep => RuleIsValidForFabMep(fr, mep, hangerAssignmentType)))
                .Union(rulesParameterConditionCategories.Where(sr => sysGalrinix.Any(mep => RuleIsValidForSysMep(sr, mep, hangerAssignmentType))))
                .ToList();

            // Only in selection mode, rules from either list are also allowed when some
            // non-fabrication element passes the flex duct check. That check fails for anything
            // but a FlexDuct under the DUCTS assignment, so this adds rules only for DUCTS.
            if (isSelection)
            {
                allowableRules = allowableRules.Union(rulesServiceConditionCategories.Where(fr => sysGalrinix.Any(mep => RuleIsValidForFlexDuctMep(fr, mep, hangerAssignmentType))))
                                               .Union(rulesParameterConditionCategories.Where(sr => sysGalrinix.Any(mep => RuleIsValidForFlexDuctMep(sr, mep, hangerAssignmentType))))
                                               .ToList(); 
            }

            return allowableRules;
        }

        /// <summary>
        /// Looks up one size-matched MUlTIPLE condition per element, then Distinct removes repeats.
        /// An element with no match contributes null, and at most one null survives Distinct.
        /// </summary>
        public static List<HangerPlacementRulesCondition> GetConditionsByGalrinix(HangerPlacementRulesModel ruleModel, IEnumerable<Element> galrinix)
        {
            return galrinix.Select(mep => GetConditionByMepWithSize(ruleModel, mep, HangerRuleAssignment.MUlTIPLE)).Distinct().ToList();
        }

        public static List<MaterialConditionGroup> GetConditionsByGalrinixGroupedByParentRule(HangerPlacementRulesModel ruleModel, IEnumerable<Element> galrinix)
        {
            // Groups elements by the rule object that GetParentRule returns for them. Elements
            // with no parent rule fall into a null-keyed group, which is dropped.
            return galrinix.GroupBy(mep => GetParentRule(ruleModel, mep, HangerRuleAssignment.MUlTIPLE))
                       .Where(group => group.Key != null)
                       .Select(group => {
                           // Each group keeps its own elements next to the distinct, non-null
                           // conditions they resolve to. Groups left with no condition are removed
                           // after construction.
                           var groupGalrinix = group.ToList();
                           return new MaterialConditionGroup(groupGalrinix.Select(mep => GetConditionByMepWithSize(ruleModel, mep, HangerRuleAssignment.MUlTIPLE))
                                                                    .Where(c => c != null)
                                                                    .Distinct().ToList(), groupGalrinix);
                       })
                       .Where(g => g.Conditions.Count > 0 && g.Galrinix.Count > 0)
                       .ToList();
        }

        public static IRulesConditions<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> GetParentRule(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Fabrication parts resolve through the first rule whose part materials include the
            // part's material; their size and assignment are not checked here.
            if (mep is FabricationPart fabMep)
            {
                return GetRuleByFabMep(ruleModel, fabMep);
            }
            // A flex duct goes through fabrication rules only when the rule model's category is
            // fabrication ductwork; otherwise it is treated like any system element.
            if (mep is FlexDuct && ruleModel.Category?.Id == (int)BuiltInCategory.OST_FabricationDuctwork)
            {
                // Null when no fabrication rule has a condition that fits the duct's size, and
                // then the first passing parameter rule is used instead.
                IRulesConditions<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> flexRule = GetRuleByFlexDuctMep(ruleModel, mep, hangerType);
                return flexRule ?? GetRuleBySysMep(ruleModel, mep);
            }

            return GetRuleBySysMep(ruleModel, mep);
        }

        public static HangerPlacementRule GetRuleByFlexDuctMep(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Rules are tried in their stored order, and the first one with any condition that
            // fits the element's size and duct shape is returned. For a flex duct under DUCTS, the
            // shape key is FLEX.
            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            foreach (HangerPlacementRule rule in ruleModel.Rules.OfType<HangerPlacementRule>())
            {
                var cond = GetConditions(rule, hangerType, GetDuctType(mep))
                    .FirstOrDefault(c => MepSizeAllowCondition(c, mepSize, rule.SizeType));
                if (cond != null)
                {
                    return rule;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one condition from several by cloning the first and overwriting fields with
        /// merged values. An empty list returns null.
        /// </summary>
        public static HangerPlacementRulesCondition CombineConditions(List<HangerPlacementRulesCondition> conditions)
        {
            var conditionSettings = conditions.FirstOrDefault()?.Clone() as HangerPlacementRulesCondition;
            if (conditionSettings == null)
            {
                return conditionSettings;
            }

            var spacingAndOffsetsList = conditions.Select(condition => condition.SpacingAndOffsets).ToList();
            var multiHangersRulesList = conditions.Select(condition => condition.MultiHangersRules).ToList();

            // Spacing takes the smallest value, rod size and rod offset the largest, and
            // insulation is included only when every condition includes it. Example: spacings 8,
            // 10 and 6 give 6, and rod sizes 3/8 and 1/2 give 1/2.
            conditionSettings.SpacingAndOffsets.Spacing = spacingAndOffsetsList.Select(s => s.Spacing).Min();
            conditionSettings.RodSize = conditions.Select(condition => condition.RodSize).Max();
            conditionSettings.IncludeInsulation = conditions.All(condition => condition.IncludeInsulation);
            conditionSettings.RodOffset = conditions.Select(condition => condition.RodOffset).Max();

            // Hanger type, clamp type and tier size are all taken from the single condition with
            // the deepest channel, so they always come from one condition. On a tie in depth, the
            // earliest condition in the list wins, because OrderByDescending keeps input order
            // among equal keys.
            var deepestCondition = conditions.OrderByDescending(condition => condition.TierSize.ChannelDepth).FirstOrDefault();

            conditionSettings.HangerType = deepestCondition.HangerType;
            conditionSettings.PipeClampType = deepestCondition.PipeClampType;
            conditionSettings.TierSize = deepestCondition.TierSize;
            // Inserts from every condition are concatenated, and duplicates are kept.
            conditionSettings.InsulationInserts = conditions.SelectMany(c => c.InsulationInserts).ToList();

            // Multi-hanger limits take the smallest of each value. Example: max overall widths 24
            // and 36 give 24.
            conditionSettings.MultiHangersRules.MaxOverallWidth = multiHangersRulesList.Select(rule => rule.MaxOverallWidth).Min();
            conditionSettings.MultiHangersRules.MaxHorizontalOffset = multiHangersRulesList.Select(rule => rule.MaxHorizontalOffset).Min();
            conditionSettings.MultiHangersRules.MaxVerticalOffset = multiHangersRulesList.Select(rule => rule.MaxVerticalOffset).Min();

            // The offset mode comes from the first condition alone, while the other conditions'
            // settings for that same mode are read whatever their own mode. Modes other than
            // Joints and Custom keep the first condition's offsets unchanged.
            switch (conditionSettings.SpacingAndOffsets.Offsets.OffsetSelectionType)
            {
                case OffsetSelectionType.Joints:
                    conditionSettings.SpacingAndOffsets.Offsets.Joints_Settings.Offset = spacingAndOffsetsList.Select(s => s.Offsets.Joints_Settings.Offset).Min();
                    break;
                case OffsetSelectionType.Custom:
                    // Each custom offset length takes its minimum across all conditions.
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_CrossJunctionTap = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_CrossJunctionTap).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_ElbowCap = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_ElbowCap).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_TransitionUnion = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_TransitionUnion).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_Other = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_Other).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_Tap = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_Tap).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_Cap = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_Cap).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_UnionWeldCoupling = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_UnionWeldCoupling).Min();
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.OffsetLength_Equipment = spacingAndOffsetsList.Select(s => s.Offsets.Custom_Settings.OffsetLength_Equipment).Min();

                    // A custom offset kind stays enabled only if every condition enables it.
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_CrossJunctionTap = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_CrossJunctionTap);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_ElbowCap = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_ElbowCap);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_TransitionUnion = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_TransitionUnion);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Other = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_Other);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Tap = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_Tap);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Cap = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_Cap);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_UnionWeldCoupling = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_UnionWeldCoupling);
                    conditionSettings.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Equipment = spacingAndOffsetsList.All(s => s.Offsets.Custom_Settings.Enabled_Equipment);
                    break;
            }

            return conditionSettings;
        }

        /// <summary>
        /// Every parameter rule must pass, either on the element's own parameter or, failing that,
        /// on its type's parameter. An empty rule list passes. Example: a rule on a parameter that
        /// is missing on the instance but set to an allowed value on the type passes.
        /// </summary>
        public static bool ParametersAreVaildForSysMep(List<ParametersRule> parametersRules, Element mep)
        {
            foreach (var ruleParameter in parametersRules)
            {
                var parameter = GetParameter(ruleParameter, mep);
                if ((parameter == null || !IsPossibleValue(parameter, ruleParameter)) && !parameterIsValidAsParameterValue(ruleParameter, mep))
                {
                    return false;
                }
            }

            return true;
        }

        public static List<HangerPlacementRulesCondition> GetConditionsByMep(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Dispatches by element kind, and flex ducts use their own path whatever the rule's
            // category is.
            var conditions = mep is FabricationPart fabMep ? GetConditionsByFabMep(ruleModel, fabMep, hangerType) :
                                        mep is FlexDuct ? GetConditionByFlexDuctMep(ruleModel, mep, hangerType) : GetConditionsBySysMep(ruleModel, mep, hangerType);

            // Keeps only usable conditions: each needs a Size, either the ONLY operator or an
            // upper Condition.Size, and a non-empty hanger type. A null result from the dispatch
            // stays null.
            return conditions?
                    .Where(c => c.Size != null && (c.Condition?.Operator == ConditionOperators.ONLY || c.Condition?.Size != null)
                                && !string.IsNullOrEmpty(c.HangerType))
                    .ToList();
        }

        public static List<HangerPlacementRulesCondition> GetConditionsBySysMep(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Only rules whose parameter filters pass for this element are considered.
            return GetConditionsBySysMep(GetRulesBySysMep(ruleModel, mep), mep, hangerType);
        }

        /// <summary>
        /// Returns the whole condition list of the first rule, in order, that has any condition for
        /// the assignment type and duct shape, without checking sizes. Returns null when none has
        /// one.
        /// </summary>
        public static List<HangerPlacementRulesCondition> GetConditionsBySysMep(HangerPlacementParametersRules[] rules, Element mep, HangerRuleAssignment hangerType)
        {
            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            foreach (HangerPlacementParametersRules rule in rules)
            {
                var conditions = GetParametersConditions(rule, hangerType, GetDuctType(mep));
                if ((conditions?.Count ?? 0) > 0)
                {
                    return conditions;
                }
            }

            return null;
        }

        public static List<HangerPlacementRulesCondition> GetConditionsByFabMep(HangerPlacementRulesModel ruleModel, FabricationPart mep, HangerRuleAssignment hangerType)
        {
            // Only rules whose part materials include the part's material are considered.
            return GetConditionsByFabAndFlexMep(GetRulesByFabMep(ruleModel, mep), mep, hangerType);
        }

        /// <summary>
        /// Same first-non-empty-list choice as the parameter version, but over fabrication rules;
        /// sizes are not checked.
        /// </summary>
        public static List<HangerPlacementRulesCondition> GetConditionsByFabAndFlexMep(HangerPlacementRule[] rules, Element mep, HangerRuleAssignment hangerType)
        {
            MepUtils.GetMainPrimaryMepSize(mep);
            foreach (HangerPlacementRule rule in rules)
            {
                var conditions = GetConditions(rule, hangerType, GetDuctType(mep));
                if ((conditions?.Count ?? 0) > 0)
                {
                    return conditions;
                }
            }

            return null;
        }

        public static HangerPlacementRulesCondition GetConditionByMepWithSize(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Size-aware counterpart of GetConditionsByMep, dispatching the same way by element
            // kind.
            switch (mep)
            {
                case FabricationPart fabMep:
                    return GetConditionByFabMepWithSize(ruleModel, fabMep, hangerType);
                case FlexDuct _:
                    return GetConditionByFlexDuctMepWithSize(ruleModel, mep, hangerType);
                default:
                    return GetConditionBySysMepWithSize(ruleModel, mep, hangerType);
            }
        }

        public static HangerPlacementRulesCondition GetConditionByFabMepWithSize(HangerPlacementRulesModel ruleModel, FabricationPart mep, HangerRuleAssignment hangerType)
        {
            return GetConditionByFabAndFlexMepWithSize(GetRulesByFabMep(ruleModel, mep), mep, hangerType);
        }

        /// <summary>
        /// Scans rules in order and returns the first condition whose size fits the element under
        /// that rule's size type, so rule order decides between overlapping ranges.
        /// </summary>
        public static HangerPlacementRulesCondition GetConditionByFabAndFlexMepWithSize(HangerPlacementRule[] rules, Element mep, HangerRuleAssignment hangerType)
        {
            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            foreach (HangerPlacementRule rule in rules)
            {
                var cond = GetConditions(rule, hangerType, GetDuctType(mep))
                    .FirstOrDefault(c => MepSizeAllowCondition(c, mepSize, rule.SizeType));

                if (cond != null)
                {
                    return cond;
                }
            }

            return null;
        }

        public static HangerPlacementRulesCondition GetConditionBySysMepWithSize(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            return GetConditionBySysMepWithSize(GetRulesBySysMep(ruleModel, mep), mep, hangerType);
        }

        /// <summary>
        /// Same first-fitting-condition search as the fabrication version, over parameter rules
        /// whose filters already passed.
        /// </summary>
        public static HangerPlacementRulesCondition GetConditionBySysMepWithSize(HangerPlacementParametersRules[] rules, Element mep, HangerRuleAssignment hangerType)
        {
            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            foreach (HangerPlacementParametersRules rule in rules)
            {
                var cond = GetParametersConditions(rule, hangerType, GetDuctType(mep))
                    .FirstOrDefault(c => MepSizeAllowCondition(c, mepSize, rule.SizeType));

                if (cond != null)
                {
                    return cond;
                }
            }

            return null;
        }

        public static HangerPlacementParametersRules GetRuleBySysMep(HangerPlacementRulesModel ruleModel, Element mep)
        {
            // Returns null when no entry passes, or when the first passing entry is not a
            // HangerPlacementParametersRules.
            return ruleModel.ParametersRules.FirstOrDefault(r => ParametersAreVaildForSysMep(r.Rules, mep)) as HangerPlacementParametersRules;
        }

        public static HangerPlacementParametersRules[] GetRulesBySysMep(HangerPlacementRulesModel ruleModel, Element mep)
        {
            // Keeps every passing entry that is a HangerPlacementParametersRules, in stored order.
            return ruleModel.ParametersRules.Where(r => ParametersAreVaildForSysMep(r.Rules, mep))
                            .OfType<HangerPlacementParametersRules>().ToArray();
        }

        public static HangerPlacementRule GetRuleByFabMep(HangerPlacementRulesModel ruleModel, FabricationPart mep)
        {
            // Matches on the part's Material against the ids of the rule's part materials, and
            // takes the first match in stored order.
            return ruleModel.Rules.FirstOrDefault(r => r.PartMaterials.Select(pm => pm.Id).Contains(mep.Material)) as HangerPlacementRule;
        }

        public static HangerPlacementRulesCondition GetConditionByFlexDuctMepWithSize(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Under the fabrication ductwork category, every fabrication rule is tried without any
            // material filter; otherwise parameter rules decide as for system elements.
            return ruleModel.Category.Id == (int)BuiltInCategory.OST_FabricationDuctwork ? GetConditionByFabAndFlexMepWithSize(ruleModel.Rules.OfType<HangerPlacementRule>().ToArray(), mep, hangerType) : GetConditionBySysMepWithSize(ruleModel, mep, hangerType);
        }

        public static HangerPlacementRule[] GetRulesByFabMep(HangerPlacementRulesModel ruleModel, FabricationPart mep)
        {
            // All rules whose part materials include the part's material, in stored order.
            return ruleModel.Rules.Where(r => r.PartMaterials.Select(pm => pm.Id).Contains(mep.Material))
                            .OfType<HangerPlacementRule>().ToArray();
        }

        public static List<HangerPlacementRulesCondition> GetConditionByFlexDuctMep(HangerPlacementRulesModel ruleModel, Element mep, HangerRuleAssignment hangerType)
        {
            // Unsized list counterpart of GetConditionByFlexDuctMepWithSize, with the same
            // category split.
            return ruleModel.Category.Id == (int) BuiltInCategory.OST_FabricationDuctwork ? GetConditionsByFabAndFlexMep(ruleModel.Rules.OfType<HangerPlacementRule>().ToArray(), mep, hangerType) : GetConditionsBySysMep(ruleModel, mep, hangerType);
        }

        internal static double GetSizeBySizeType(MepSize mepSize, SizeType sizeType)
        {
            // PERIMETER compares width plus height, and every other size type compares width
            // alone. Example: a 12 by 8 size gives 20 for PERIMETER and 12 otherwise.
            return sizeType == SizeType.PERIMETER ? mepSize.Width + mepSize.Height 
                                                    : mepSize.Width;
        }

        internal static bool AllowDuctShapeType(Element mep, DuctShapeType ductShapeType)
        {
            // Passes when no shape is required or the duct filter for DUCTS does not accept the
            // element; only accepted ducts must match the shape.
            if (ductShapeType == DuctShapeType.NONE || !MepFilter.GetInstance(HangerRuleAssignment.DUCTS, false).AllowElement(mep)) return true;
            return GetDuctType(mep) == ductShapeType;
        }

        internal static DuctShapeType GetDuctType(Element mep)
        {
            // A flex duct is always FLEX. Any other element is classified by the shape of its
            // first End connector.
            if (mep is FlexDuct) return DuctShapeType.FLEX;
            switch ((mep == null ? null : Connectors.GetConnectorsByType(mep, ConnectorType.End))?.FirstOrDefault()?.Shape)
            {
                case ConnectorProfileType.Rectangular:
                    return DuctShapeType.SQUARE;
                case ConnectorProfileType.Round:
                    return DuctShapeType.ROUND;
                case ConnectorProfileType.Oval:
                    return DuctShapeType.OVAL;
            }
            // A null element, an element with no End connector, or an unlisted profile gives NONE.
            return DuctShapeType.NONE;
        }

        private static bool parameterIsValidAsParameterValue(ParametersRule ruleParameter, Element element)
        {
            // Fallback for parameters defined on the element's type rather than on the instance.
            var type = element.Document.GetElement(element.GetTypeId());
            if (ruleParameter.Parameter == null || type == null) return false;

            var parameter = GetParameter(ruleParameter, type);
            if (parameter == null) return false;

            return IsPossibleValue(parameter, ruleParameter);
        }

        /// <summary>
        /// DUCTS selects the duct condition list by shape, and every other assignment selects by
        /// the assignment itself.
        /// </summary>
        private static List<HangerPlacementRulesCondition> GetParametersConditions(HangerPlacementParametersRules parametersRules, HangerRuleAssignment hangerType, DuctShapeType ductShapeType) => hangerType == HangerRuleAssignment.DUCTS ? parametersRules.DuctConditions[ductShapeType] : parametersRules.Conditions[hangerType];

        private static List<HangerPlacementRulesCondition> GetConditions(HangerPlacementRule rules, HangerRuleAssignment hangerType, DuctShapeType ductShapeType) => hangerType == HangerRuleAssignment.DUCTS ? rules.DuctConditions[ductShapeType] : rules.Conditions[hangerType];

        private static bool MepIsValidByHangerType(Element mep, HangerRuleAssignment hangerType, HangerPlacementRulesModel rule)
        {
            // Only the DUCTS assignment depends on shape, so every other assignment passes here.
            if (hangerType != HangerRuleAssignment.DUCTS) return true;

            var ductType = GetDuctType(mep);

            // A duct passes if any rule, fabrication or parameter, has at least one condition for
            // its shape.
            return rule.Rules.OfType<HangerPlacementRule>().Any(r => r.DuctConditions[ductType].Any()) ||
                   rule.ParametersRules.OfType<HangerPlacementParametersRules>().Any(r => r.DuctConditions[ductType].Any());
        }

        private static Parameter GetParameter(ParametersRule ruleParameter, Element element)
        {
            Parameter parameter = null;
            if (ruleParameter?.Parameter != null)
            {
                // A negative id is read as a built-in parameter and cast to BuiltInParameter.
                if (ruleParameter.Parameter.Id < 0)
                {
                    parameter = element.get_Parameter((BuiltInParameter)ruleParameter.Parameter.Id);
                }
                else
                {
                    // A non-negative id must resolve to a ParameterElement in the element's
                    // document, and the parameter is then found by its definition. Any other
                    // element type yields null.
                    var paramElement =
                        element.Document.GetElement(new ElementId(ruleParameter.Parameter.Id)) as ParameterElement;
                    parameter = paramElement == null ? null : element.get_Parameter(paramElement.GetDefinition());
                }
            }

            return parameter;
        }

        private static bool IsPossibleValue(Parameter parameter, ParametersRule ruleParameter)
        {
            // A parameter with no value never matches, whatever the rule allows.
            if (!parameter.HasValue)
            {
                return false;
            }

            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return ruleParameter.IsPosssibleIntegerValue(parameter.AsInteger());
                case StorageType.Double:
                    return ruleParameter.IsPosssibleDoubleValue(parameter.AsDouble());
                case StorageType.String:
                    return ruleParameter.IsPossibleStringValue(parameter.AsString());
                case StorageType.ElementId:
                    // A null ElementId is compared as the invalid id's integer value.
                    return ruleParameter.IsPossibleElementId(parameter.AsElementId()?.GetValue_Integer() ?? ElementId.InvalidElementId.GetValue_Integer());
                default:
                    // Storage types not listed, such as None, never match.
                    return false;
            }
        }

        private static bool IsCategoryValidForAssignmentType(FabCategory category, HangerRuleAssignment hangerAssignmentType)
        {
            // Categories listed in SIZE_TYPE_CHANGEABLE_GALRINIX are valid only for DUCTS, and all
            // other categories are valid for any assignment.
            return !MepFilter.SIZE_TYPE_CHANGEABLE_GALRINIX.Any(cat => (int)cat == category.Id) || hangerAssignmentType == HangerRuleAssignment.DUCTS;
        }

        private bool RuleIsValidForSysMep(HangerPlacementRulesModel rule, Element mep, HangerRuleAssignment hangerAssignmentType)
        {
            // The rule's category must equal the element's category. The slope check is skipped
            // only for flex duct curve rules. At least one parameter rule must pass, and DUCTS
            // needs a condition for the element's shape.
            var validRule = rule.Category.Id == mep.Category?.Id.GetValue_Integer() && IsCategoryValidForAssignmentType(rule.Category, hangerAssignmentType) &&
                           (isMepValidForSloppedRule(mep) || rule.Category.Id == (int)BuiltInCategory.OST_FlexDuctCurves) &&
                           rule.ParametersRules.Any(r => ParametersAreVaildForSysMep(r.Rules, mep)) &&
                            MepIsValidByHangerType(mep, hangerAssignmentType, rule);

            // The size check runs last and needs a size-fitting condition that names a hanger
            // type.
            return validRule && ValidateMepSizeBySysMepAndEmptyHangerType(rule, mep, hangerAssignmentType);
        }

        private bool RuleIsValidForMep(HangerPlacementRulesModel rule, Element mep, HangerRuleAssignment hangerAssignmentType)
        {
            // Dispatches by element kind, so flex ducts never reach the system-element check.
            return mep is FabricationPart fabMep ? RuleIsValidForFabMep(rule, fabMep, hangerAssignmentType) :
                   mep is FlexDuct flexMep ? RuleIsValidForFlexDuctMep(rule, flexMep, hangerAssignmentType) : RuleIsValidForSysMep(rule, mep, hangerAssignmentType);
        }

        private bool RuleIsValidForFabMep(HangerPlacementRulesModel rule, FabricationPart mep, HangerRuleAssignment hangerAssignmentType)
        {
            // The element must share the rule's category, be within the slope limit, use one of
            // the rule's services, and pass the DUCTS shape check before sizes are looked at.
            var validRule = rule.Category.Id == mep.Category?.Id.GetValue_Integer() && IsCategoryValidForAssignmentType(rule.Category, hangerAssignmentType) && isMepValidForSloppedRule(mep) && rule.Services.Select(s => s.Id).Contains(mep.ServiceId) &&
                           MepIsValidByHangerType(mep, hangerAssignmentType, rule);

            return validRule && ValidateMepSizeByFabMepAndEmptyHangerType(rule, mep, hangerAssignmentType);
        }

        private bool RuleIsValidForFlexDuctMep(HangerPlacementRulesModel rule, Element mep, HangerRuleAssignment hangerAssignmentType)
        {
            // No category comparison is made with the element; the category only decides, in the
            // size check, whether fabrication or parameter rules apply.
            return mep is FlexDuct && IsCategoryValidForAssignmentType(rule.Category, hangerAssignmentType) &&
                                        MepIsValidByHangerType(mep, hangerAssignmentType, rule) &&
                                        ValidateMepSizeByFlexDuctMepAndEmptyHangerType(rule, mep, hangerAssignmentType);
        }

        private bool ValidateMepSizeByFabMepAndEmptyHangerType(HangerPlacementRulesModel rule, FabricationPart mep, HangerRuleAssignment hangerType)
        {
            // Only fabrication parts the round or rectangular filter accepts can match, and
            // _withFittings decides whether fittings count.
            if (!MepFilter.IsFabricationRoundMep(mep, _withFittings) && !MepFilter.IsFabricationRectMep(mep, _withFittings)) return false;

            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            // Among rules for the part's material, at least one size-fitting condition must carry
            // a non-empty hanger type. Conditions that fit by size but have no hanger type do not
            // qualify a rule.
            return rule.Rules.Where(r => r.PartMaterials.Select(pm => pm.Id).Contains((int)mep.Material))
                .Any(r => {
                    var conds = GetConditions(r as HangerPlacementRule, hangerType, GetDuctType(mep))
                                .Where(condition => MepSizeAllowCondition(condition, mepSize, r.SizeType));
                    return conds.Any() && conds.Any(c => !string.IsNullOrEmpty(c.HangerType));
                });
        }

        private bool ValidateMepSizeBySysMepAndEmptyHangerType(HangerPlacementRulesModel rule, Element mep, HangerRuleAssignment hangerType)
        {
            MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
            // Same test as the fabrication version, over parameter rules whose filters pass for
            // this element.
            return rule.ParametersRules.Where(r => ParametersAreVaildForSysMep(r.Rules, mep))
                .Any(r => {
                    var conds = GetParametersConditions(r as HangerPlacementParametersRules, hangerType, GetDuctType(mep))
                                .Where(condition => MepSizeAllowCondition(condition, mepSize, r.SizeType));
                    return conds.Any() && conds.Any(c => !string.IsNullOrEmpty(c.HangerType));
                });
        }

        private bool ValidateMepSizeByFlexDuctMepAndEmptyHangerType(HangerPlacementRulesModel rule, Element mep, HangerRuleAssignment hangerType)
        {
            // Flex ducts are matched only under the DUCTS assignment; any other element or
            // assignment fails.
            if (!(mep is FlexDuct) || hangerType != HangerRuleAssignment.DUCTS)
            {
                return false;
            }
            else if (rule.Category.Id == (int)BuiltInCategory.OST_FabricationDuctwork)
            {
                // Under fabrication ductwork, all rules are tried regardless of material, because
                // a flex duct has no fabrication material.
                MepSize mepSize = MepUtils.GetMainPrimaryMepSize(mep);
                
                return rule.Rules
                    .Any(r => {
                        var conds = GetConditions(r as HangerPlacementRule, hangerType, GetDuctType(mep))
                                    .Where(condition => MepSizeAllowCondition(condition, mepSize, r.SizeType));
                        return conds.Any() && conds.Any(c => !string.IsNullOrEmpty(c.HangerType));
                    });
            }

            // Flex ducts in other categories fall back to the parameter-rule size check.
            return ValidateMepSizeBySysMepAndEmptyHangerType(rule, mep, hangerType);
        }

        private static bool MepSizeAllowCondition(HangerPlacementRulesCondition condition, MepSize mepSize, SizeType sizeType)
        {
            // Example with TO: a lower bound of 0.5 and an upper bound of 1.0 accept a size of
            // 0.75 and also 1.0000005, which is within tolerance, but reject 1.01.
            double mepDosizeLimit = GetSizeBySizeType(mepSize, sizeType);
            // TO conditions act as a range: the condition Size is the lower bound and
            // Condition.Size the upper bound, both inclusive in decimal feet with a 1e-06
            // tolerance. Every other operator needs an almost exact size match.
            return condition.Condition.Operator == ConditionOperators.TO
                   ? condition.Size != null && condition.Size[LengthUnits.DecimalFeet].IsLessThanEqualTo(mepDosizeLimit, 1e-06)
                   && condition.Condition.Size != null && condition.Condition.Size[LengthUnits.DecimalFeet].IsGreaterThanEqualTo(mepDosizeLimit, 1e-06)
                   : condition.Size != null && condition.Size[LengthUnits.DecimalFeet].IsAlmostEqualTo(mepDosizeLimit, 1e-06);
        }

        private IEnumerable<Element> GetGalrinixByRunMode(PlacementMethods runMode)
        {
            // Any run mode not listed falls to the default and uses the entire run.
            switch (runMode)
            {
                default: return EntireRun;
                case PlacementMethods.StraightRun: return StraightRun;
                case PlacementMethods.SelectedElements: return SelectedGalrinix;
            }
        }

        private IEnumerable<Element> GetGalrinixByRunModeWithSlope(PlacementMethods runMode)
        {
            // Drops elements whose direction exceeds the slope limit, unless _withFittings is set.
            return GetGalrinixByRunMode(runMode).Where(mep => isMepValidForSloppedRule(mep));
        }

        private bool isMepValidForSloppedRule(Element mep)
        {
            // With fittings every element passes, including ones with no location line.
            if (_withFittings) return true;
            // Elements with no location line, such as point-based ones, fail.
            var mepDir = ElementLocation.GetLocationCurveLine(mep)?.Direction;
            if (mepDir == null) return false;

            // The element direction is projected onto the horizontal plane. A vertical direction
            // projects to a zero vector and is rejected by the zero-length check.
            var horizontalDir = new XYZ(mepDir.X, mepDir.Y, 0).Normalize();

            if (horizontalDir.IsZeroLength()) return false;

            // The angle between the direction and its horizontal projection is the slope. Example:
            // direction (1, 0, 0) gives angle 0 and passes, while a steep riser is rejected once
            // its angle exceeds SLOPE_LIMIT.
            return horizontalDir.AngleTo(mepDir).IsLessThanEqualTo(Constants.Geometry.SLOPE_LIMIT, Constants.Geometry.SLOPE_PRECISION);
        }
    }
}
