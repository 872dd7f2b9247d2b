using DirectShapeControl.Model.Rules;
using BradeLia.Revit.FabricationServices;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Rules;
using Rules.Model;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// Each rule's value maps a hanger assignment to its list of placement conditions; Model casts
    /// every rule view-model back to HangerPlacementRulesModel, so an entry of another model type
    /// comes out as null in the list.
    /// </summary>
    public class PlacementRulesCollection_ViewModel : RulesCollection_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>, ViewModel<List<HangerPlacementRulesModel>>
    {
        /// <summary> Returns the placement rules as a list of <see cref="HangerPlacementRulesModel"/> </summary>
        public List<HangerPlacementRulesModel> Model => PlacementRules.Select(pr => pr.Model as HangerPlacementRulesModel).ToList();

        /// <summary>
        /// Constructor of the <see cref="PlacementRulesCollection_ViewModel"/>. Initializes a default instance with empty rule collections
        /// </summary>
        /// <param name="fabSettings">The fabrication settings to be used by the rules.</param>
        /// <param name="possibleSlopes"> The list of all possible hanger slopes</param>
        public PlacementRulesCollection_ViewModel(FabSettings fabSettings, List<InchesPerFeetSlope> possibleSlopes)
            : this(new List<RulesModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>(), fabSettings) { }
        
        /// <summary>
        /// Constructor of the <see cref="PlacementRulesCollection_ViewModel"/>.
        /// </summary>
        /// <param name="placementRules">The collection of placement rules as <see cref="HangerPlacementRulesModel"/></param>
        /// <param name="fabSettings">The fabrication settings to be used by the rules.</param>
        public PlacementRulesCollection_ViewModel(List<RulesModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> placementRules, FabSettings fabSettings)
            : base(fabSettings)
        {
            // Every wrapped rule gets this collection as its parent, so rules built here and rules
            // added later through AddRule share the same owner.
            PlacementRules = new ObservableCollection<Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>(
                placementRules.Select(pr => new HangerPlacementRules_ViewModel(pr, this)));
        }

        /// <summary> method that make things happen when the AddRule button is clicked </summary>
        protected override void AddRule(object sender)
        {
            //default name for the new hanger rule is assigned and also make sure it is unique when added.
            HangerPlacementRulesModel ruleModel = new HangerPlacementRulesModel
            {
                Name = DirectShapeControl.Static.Constants.UI.Rules.DEFAULT_NAME,
                IsSelectionModeEnabled = IsSelectionMode, 
                Rules = new List<Rule<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> { new HangerPlacementRule() },
                ParametersRules = new List<ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> { new HangerPlacementParametersRules() }
            };
            // Runs before the insert, so the new rule's own name is not among the existing names
            // it is checked against.
            ruleModel.IncrementNameByExistenceRules(PlacementRules.Select(pr => pr.Name).ToList());

            //create a new placement rule
            HangerPlacementRules_ViewModel newPlacementRule = new HangerPlacementRules_ViewModel(ruleModel, this);
            
            //add it to the rule collection
            PlacementRules.Insert(0, newPlacementRule);
        }

        /// <summary> method that make things happen when the SelectRule button is clicked </summary>
        protected override void SelectRule(object sender)
        {
            // Toggles rather than sets, so clicking the button twice returns to the previous mode;
            // new rules copy the mode that is current when they are added.
            IsSelectionMode = !IsSelectionMode;
        }

        /// <summary> method that make things happen when the deleteSelectedRules button is clicked </summary>
        protected override void DeleteSelectedRules(object sender)
        {
            // create a search for selected rules
            List<Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> selectedRules = PlacementRules.Where(rule => rule.IsSelected).ToList();

            // check if hanger rules has been selected and ask confirmation so that user doesn't wrongly click it
            if (selectedRules.Count == 0 || MessageBox.Show(@"Are you sure you want to delete the selected hanger rules?", DirectShapeControl.Static.Constants.UI.CONFIRMATION_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;

            // if there are selected rules, remove them from the list
            foreach (Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> rule in selectedRules)
            {
                // Removal goes through a snapshot list, because removing from PlacementRules while
                // enumerating it directly would throw.
                PlacementRules.Remove(rule);
            }
            // after removing, set all remaining rules to not selected so that user doesn't click any rules right away
            foreach (Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> rule in PlacementRules)
            {
                // Clearing the flags afterwards means a later delete cannot pick up a rule without
                // the user ticking it again.
                rule.IsSelected = false;
            }
            // Raised for the whole collection as well as the items, so bindings on the collection
            // property itself refresh.
            NotifyPropertyChanged(nameof(PlacementRules));
        }

        /// <summary> method that make things happen when the Select/Deselect button is clicked </summary>
        protected override void SelectDeselectAll(object sender)
        {
            // On an empty collection All returns true, so the loop below has nothing to change.
            bool allAreSelected = PlacementRules.All(rule => rule.IsSelected);
            foreach (Rules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> rule in PlacementRules)
            {
                // If even one rule is unselected, everything gets selected; only when all are
                // already selected does everything get cleared.
                rule.IsSelected = !allAreSelected;
            }
            NotifyPropertyChanged(nameof(PlacementRules));
        }
    }
}
