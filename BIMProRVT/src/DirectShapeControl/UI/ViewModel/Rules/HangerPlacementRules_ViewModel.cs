/*
 * Adapts a hanger placement rules model for data binding, exposing its rules and parameter rules
 * as lists of wrapper view models. Each read builds new wrappers around the model's items, and
 * each write stores the unwrapped models back and raises a change notification. Changing the
 * current hanger type or the duct shape also re-notifies both lists and the trapeze flag so bound
 * views refresh. Add methods insert an empty item right after a given one, and copying clones the
 * whole model under a new name next to its source in the parent.
 */
using DirectShapeControl.Model.Rules;

using Rules;
using Rules.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    public class HangerPlacementRules_ViewModel : Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
    {
        #region Properties
        public override RuleTypes RuleTypes => global::Rules.RuleTypes.Placement;
        public override List<Rule_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> ServiceRules
        {
            // A new wrapper is made for every item on each read, so wrapper instances are not kept
            // between reads.
            get => Rules.Rules.Select(r => (Rule_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>)new HangerPlacementRule_ViewModel(r as HangerPlacementRule, this)).ToList();
            set
            {
                Rules.Rules = value.Select(r => r.Rules).ToList();
                NotifyPropertyChanged();
            }
        }
        public override List<ParametersRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> ParametersRules
        {
            get => Rules.ParametersRules.Select(r => (ParametersRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>)new HangerPlacementParametersRules_ViewModel(r as HangerPlacementParametersRules, this)).ToList();
            set
            {
                Rules.ParametersRules = value.Select(r => r.Rules).ToList();
                NotifyPropertyChanged();
            }
        }
        public HangerRuleAssignment CurrentHangerType
        {
            get => currentHangerType;
            set
            {
                currentHangerType = value;
                NotifyPropertyChanged();
                // Both lists and the trapeze flag depend on the hanger type, so they are
                // re-notified and bindings fetch them again.
                NotifyPropertyChanged("ServiceRules");
                NotifyPropertyChanged("ParametersRules");
                NotifyPropertyChanged(nameof(IsTrapezeViewSelected));
            }
        }
        private HangerRuleAssignment currentHangerType;
        public override DuctShapeType DuctShapeType
        {
            // Reads as SQUARE until a value has been set.
            get => Get(defaultValue: DuctShapeType.SQUARE);
            set
            {
                SetNotify(value);
                NotifyPropertyChanged();
                NotifyPropertyChanged("ServiceRules");
                NotifyPropertyChanged("ParametersRules");
                NotifyPropertyChanged(nameof(IsTrapezeViewSelected));
            }
        }
        /// <summary>
        /// True only for the MUlTIPLE assignment, which is what this code treats as the trapeze
        /// view.
        /// </summary>
        public bool IsTrapezeViewSelected => CurrentHangerType == HangerRuleAssignment.MUlTIPLE;
        /// <summary>
        /// Clamping needs both the base condition and the trapeze view.
        /// </summary>
        public override bool IsClampable => base.IsClampable && IsTrapezeViewSelected;
        #endregion

        public HangerPlacementRules_ViewModel(RulesModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> rules, RulesCollection_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> parent) : base(rules, parent)
        {
        }

        #region Methods
        public override void AddPartMaterial(Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> hangerPlacementRule)
        {
            // Inserts after the given rule; if the rule is not in the list, IndexOf gives -1 and
            // the new rule goes to index 0.
            Model.Rules.Insert(Model.Rules.IndexOf(hangerPlacementRule) + 1, new HangerPlacementRule());
            NotifyPropertyChanged("ServiceRules");
        }
        public override void AddParametersSubGroup(ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> hangerPlacementRule)
        {
            Model.ParametersRules.Insert(Model.ParametersRules.IndexOf(hangerPlacementRule) + 1, new HangerPlacementParametersRules());
            NotifyPropertyChanged("ParametersRules");
        }
        protected override void CopyRule(object sender)
        {
            var copy = sender as HangerPlacementRules_ViewModel;
            var copyRule = copy.Model.Clone() as HangerPlacementRulesModel;

            // The names of the parent's existing placement rules are collected so the clone's name
            // can be incremented past them.
            var currentRules = Parent.PlacementRules.Select(pr => pr.Name).ToList();
            copyRule.IncrementNameByExistenceRules(currentRules);

            // Inserts the wrapped clone right after the copied view model in the parent's list.
            Parent.PlacementRules.Insert(Parent.PlacementRules.IndexOf(copy) + 1, new HangerPlacementRules_ViewModel(copyRule, Parent));
        }
        #endregion
    }
}
