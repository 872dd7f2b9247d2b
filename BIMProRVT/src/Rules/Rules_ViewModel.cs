/*
 * Base view model for one rule set in the rules window; it wraps a RulesModel<T> and writes edits
 * straight into it. Name, Category, Services and selection mode read and write the model, then
 * raise change notifications. Changing Category also empties the model's services and renotifies
 * every property that depends on the category. The possible services, the conditions type and the
 * duct and clampable flags all come from the parent collection's FabSettings, so Parent must be
 * set for them to work. Subclasses supply the rule lists, the duct shape and copying.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.Revit.FabricationServices;
using BradeLia.ViewModels;
using CydeVio.UserControls.MultiSearchComboBoxItems;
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
        /// <summary>
        /// Bound to the subclass's CopyRule in the constructor.
        /// </summary>
        public ICommand CopyRuleCommand { get; }
        #endregion

        #region Properties
        public RulesCollection_ViewModel<T> Parent { get; }
        /// <summary>
        /// Model and Rules return the same object.
        /// </summary>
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
        /// <summary>
        /// A new category clears the services, which belong to the old one.
        /// </summary>
        public FabCategory Category
        {
            get => Rules.Category;
            set
            {
                Rules.Category = value;
                // Services are emptied before any notification goes out, so bindings that reread
                // Services or ServiceRules see nothing left from the old category.
                Rules.Services = new List<FabService>();
                NotifyPropertyChanged(nameof(Category));
                NotifyPropertyChanged(nameof(ConditionsTypes));
                NotifyPropertyChanged(nameof(IsDuctRule));
                NotifyPropertyChanged(nameof(PossibleServices));
                NotifyPropertyChanged(nameof(Services));
                NotifyPropertyChanged(nameof(ServiceRules));
                NotifyPropertyChanged(nameof(ParametersRules));
            }
        }
        /// <summary>
        /// Fabrication categories are matched by services, the others by parameters.
        /// </summary>
        public ConditionsTypes ConditionsTypes => FabSettings.ConditionsCategories.FirstOrDefault(cc => cc.PossibleCategories.Contains(Category))?.Condition ?? ConditionsTypes.Services;
        public List<MultiSearchComboBoxItem> PossibleServices => FabSettings.GetPossibleServices(Category).Select(s => new MultiSearchComboBoxItem(s.Id, s.Name, s.Abbreviation)).ToList();
        public ObservableCollection<MultiSearchComboBoxItem> Services
        {
            // Each read builds a new collection from the model, so adding to or removing from the
            // returned collection changes nothing; to change services, assign a whole new
            // collection.
            get => new ObservableCollection<MultiSearchComboBoxItem>(Rules.Services.Select(s => new MultiSearchComboBoxItem(s.Id, s.Name, s.Abbreviation)));
            set
            {
                var ids = value.Select(v => v.Id).ToList();
                // Only ids among the current category's possible services are kept, in the order
                // of the possible list; an id not offered for this category is dropped.
                Rules.Services = FabSettings.GetPossibleServices(Category).Where(s => ids.Contains(s.Id)).ToList();
                NotifyPropertyChanged(nameof(Services));
                // The part materials offered follow the services.
                NotifyPropertyChanged(nameof(ServiceRules));
            }
        }
        /// <summary>
        /// Read through Parent on every access, so all properties derived from the category depend
        /// on Parent being set.
        /// </summary>
        public FabSettings FabSettings => Parent.FabSettings;
        public bool IsSelected
        {
            // Unlike the other properties, this value is not stored in RulesModel.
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
            // The group is removed from the model's list, then ParametersRules is renotified so
            // views reread the subclass's list.
            Model.ParametersRules.Remove(parametersRules);
            NotifyPropertyChanged(nameof(ParametersRules));
        }
        #endregion
    }
}
