using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.Revit.FabricationServices;
using BradeLia.ViewModels;
using Rules.Model;

namespace Rules
{
    /// <summary>
    /// One rule set in the rules window: its name, category and selection state, with the
    /// service rules and parameter rule groups that the subclass wraps.
    /// </summary>
    public abstract class Rules_ViewModel<T> : IViewModel, ViewModel<RulesModel<T>>
    {
        #region Commands
        public ICommand CopyRuleCommand { get; }
        #endregion

        #region Properties
        public RulesCollection_ViewModel<T> Parent { get; }
        public RulesModel<T> Model => Rules;
        public RulesModel<T> Rules { get; }
        public string Name
        {
            get => Rules.Name;
            set
            {
                Rules.Name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }
        public FabCategory Category => Rules.Category;
        public FabSettings FabSettings => Parent.FabSettings;
        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        public bool IsSelectionModeEnabled
        {
            get => Rules.IsSelectionModeEnabled;
            set
            {
                Rules.IsSelectionModeEnabled = value;
                NotifyPropertyChanged(nameof(IsSelectionModeEnabled));
            }
        }
        /// <summary>
        /// Duct rules are those of categories whose size type can change; their conditions are
        /// kept per duct shape.
        /// </summary>
        public bool IsDuctRule => FabSettings.SizeTypeChangeable.Contains(Category);
        public virtual bool IsClampable => FabSettings.ClampableCategories.Contains(Category);
        #endregion

        #region Constructors
        public Rules_ViewModel(RulesModel<T> rules, RulesCollection_ViewModel<T> parent)
        {
            Rules = rules;
            Parent = parent;
            CopyRuleCommand = new Command(CopyRule);
        }
        #endregion

        #region Abstract Methods and Properties
        public abstract RuleTypes RuleTypes { get; }
        public abstract DuctShapeType DuctShapeType { get; set; }
        public abstract List<Rule_ViewModel<T>> ServiceRules { get; set; }
        public abstract List<ParametersRules_ViewModel<T>> ParametersRules { get; set; }
        public abstract void AddPartMaterial(Rule<T> rule);
        public abstract void AddParametersSubGroup(ParametersRules<T> parametersRules);
        protected abstract void CopyRule(object sender);
        #endregion

        #region Methods
        public void RemoveParametersSubGroup(ParametersRules<T> parametersRules)
        {
            Model.ParametersRules.Remove(parametersRules);
            NotifyPropertyChanged(nameof(ParametersRules));
        }
        #endregion
    }
}
