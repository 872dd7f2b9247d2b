using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CydeVio.UserControls.MultiSearchComboBoxItems;
using Rules.Model;

namespace Rules
{
    /// <summary>
    /// Size conditions of one service rule (a set of part materials) of a rule set.
    /// </summary>
    public abstract class Rule_ViewModel<T> : RulesConditions_ViewModel<T, Rule<T>>
    {
        /// <summary>
        /// The part materials of the rule set's category and services.
        /// </summary>
        public List<MultiSearchComboBoxItem> PossiblePartMaterials => Parent.FabSettings.GetPartMaterials(Parent.Category, Parent.Model.Services)
            .Select(pm => new MultiSearchComboBoxItem(pm.Id, pm.Name, "")).ToList();
        public ObservableCollection<MultiSearchComboBoxItem> PartMaterials
        {
            get => new ObservableCollection<MultiSearchComboBoxItem>(Rules.PartMaterials.Select(pm => new MultiSearchComboBoxItem(pm.Id, pm.Name, "")));
            set
            {
                var ids = value.Select(v => v.Id).ToList();
                Rules.PartMaterials = Parent.FabSettings.GetPartMaterials(Parent.Category, Parent.Model.Services).Where(pm => ids.Contains(pm.Id)).ToList();
                NotifyPropertyChanged(nameof(PartMaterials));
            }
        }

        public Rule_ViewModel(Rule<T> rule, Rules_ViewModel<T> parent) : base(rule, parent)
        {
        }
    }
}
