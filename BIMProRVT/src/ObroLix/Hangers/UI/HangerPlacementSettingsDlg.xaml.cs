/*
 * Hosts the hanger placement settings window over an IHangerPlacementDataModel. The constructor
 * calls SortHangerNameParts on each existing rule before the data model becomes the DataContext.
 * Adding a rule fills the new rule's lookup lists from the data model and computes its validity.
 * It then appends the rule to HangerPlacementRules, the collection the window lists.
 */
using ObroLix.Hangers.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System.Windows;

namespace ObroLix.Hangers.UI
{
    public class HangerPlacementSettingsDlg : BIMProSettingsWindow<HangerPlacementRule>
    {
        public override ObservableCollectionWithBase<HangerPlacementRule, IBIMProSettingsRuleBase> SettingsItemsSource => DataModel.HangerPlacementRules;
        internal IHangerPlacementDataModel DataModel { get; set; }

        public HangerPlacementSettingsDlg(IHangerPlacementDataModel dataModel)
        {
            this.DataModel = dataModel;

            // Sorting happens before DataContext is assigned, so the first binding pass already
            // reads the sorted parts.
            foreach (var rule in DataModel.HangerPlacementRules)
            {
                rule.SortHangerNameParts();
            }

            this.DataContext = DataModel;
        }

        public override void AddSettingsItem()
        {
            var newRuleName = GetNextAvailableName("New Hanger Placement Rule");

            HangerPlacementRule newRule = new HangerPlacementRule
            {
                UnfoundHangers = DataModel.UnfoundHangers,
                UnfoundHangerRods = DataModel.UnfoundHangerRods,
                UnfoundServices = DataModel.UnfoundServices,
                UnfoundMaterials = DataModel.UnfoundMaterials,
                ValidHangersForElementSelection = DataModel.ValidHangersForElementSelection,
                MaterialsFromElementSelection = DataModel.MaterialsFromElementSelection,
                ServicesFromElementSelection = DataModel.ServicesFromElementSelection,
                RuleName = newRuleName,
            };

            // Validity is computed before Add, so the rule's state is already set when it first
            // appears in the list.
            newRule.ComputeIsValidRule();

            DataModel.HangerPlacementRules.Add(newRule);
        }

        public override string Title => "Hanger Placement Settings";
        public override double Width => 1050;
        public override double Height => 600;
        public override bool DragDropEnabled => true;
    }
}
