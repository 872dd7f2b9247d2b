/*
 * Presents the placement conditions of one hanger rule as a list of condition view models. Pipe
 * rules draw the list from the rule's conditions, keyed by the parent's current hanger type, and
 * duct rules draw it from the model's duct conditions, keyed by the parent's duct shape. Adding
 * and removing edit that list in place and then raise a change notification so that bindings read
 * Conditions again and get a rebuilt list.
 */
using DirectShapeControl.Model.Rules;
using Rules;
using Rules.Model;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// Edits the placement conditions of one service rule for whichever hanger type or duct shape
    /// the parent has selected.
    /// </summary>
    public class HangerPlacementRule_ViewModel : Rule_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
    {
        public override List<RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>> Conditions
        {
            get
            {
                // Each read builds new wrappers over the current list and passes this view model
                // to each one. Wrappers are not cached, so state held only in a wrapper is lost on
                // the next read.
                var newValue = CurrentConditions
                    .Select(c => (RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>)new HangerPlacementRulesCondition_ViewModel<Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>(c, this))
                    .ToList();
                // Every wrapper gets the same list, itself included, as its neighbors.
                newValue.ForEach(nv => nv.Neighbors = newValue);
                return newValue;
            }
        }

        /// <summary>
        /// Pipe rules are keyed by hanger type and duct rules by duct shape.
        /// </summary>
        private List<HangerPlacementRulesCondition> CurrentConditions
        {
            get
            {
                // The cast relies on the parent always being the hanger placement rules view
                // model, which is the type the constructor takes.
                var parent = (HangerPlacementRules_ViewModel)Parent;
                if (!Parent.IsDuctRule)
                {
                    // The key must already be in the dictionary, or the indexer throws. The list
                    // returned is the one stored in the rule, so additions and removals change the
                    // rule itself.
                    return Rules.Conditions[parent.CurrentHangerType];
                }

                return ((HangerPlacementRule)Model).DuctConditions[parent.DuctShapeType];
            }
        }

        public HangerPlacementRule_ViewModel(HangerPlacementRule rule, HangerPlacementRules_ViewModel parent) : base(rule, parent)
        {
        }

        public override void RemoveCondition(RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> condition)
        {
            // Removal matches on the wrapped model, and only the first equal entry in the current
            // list is dropped.
            CurrentConditions.Remove(condition.Model as HangerPlacementRulesCondition);
            NotifyPropertyChanged(nameof(Conditions));
        }

        protected override void addCondition(object sender)
        {
            // The new condition starts in its default state and goes to the end of whichever list
            // is current at that moment: hanger type for pipe rules, duct shape for duct rules.
            CurrentConditions.Add(new HangerPlacementRulesCondition());
            NotifyPropertyChanged(nameof(Conditions));
        }
    }
}
