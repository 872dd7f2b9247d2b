/*
 * Edits one parameter rule. The user picks a fabrication parameter from those available for the
 * grandparent's category, then picks values from that parameter's possible values, and each choice
 * is written straight to the wrapped ParametersRule. PossibleParametersValues is loaded once in
 * the constructor. PossibleParameterValues and the combo items in PossibleValues are rebuilt by
 * UpdatePossibleValues whenever the parameter changes. The Values setter resolves the chosen names
 * against that list, so the possible values must be refreshed before values are assigned. Removing
 * the rule is handed to the parent group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using CydeVio.UserControls.MultiSearchComboBoxItems;
using BradeLia.ViewModels;
using Rules.Model;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.FabricationServices;

namespace Rules
{
    public class ParametersRule_ViewModel<T> : IViewModel, ViewModel<ParametersRule>
    {
        #region Commands
        public ICommand RemoveParametersRuleCommand { get; }
        #endregion

        #region Properties
        public ParametersRule Rule { get; }
        public ParametersRule Model => Rule;
        public ParametersRules_ViewModel<T> Parent { get; }

        // Parameter
        public List<FabParameter> PossibleParameters { get; }
        /// <summary>
        /// Combo items offered for the current parameter; UpdatePossibleValues replaces the whole
        /// list rather than editing it.
        /// </summary>
        public List<MultiSearchComboBoxItem> PossibleValues
        {
            get => Get<List<MultiSearchComboBoxItem>>();
            set => SetNotify(value);
        }
        public FabParameter Parameter
        {
            get => Rule.Parameter;
            // UpdatePossibleValues runs first so PossibleParameterValues matches the new
            // parameter; the empty collection assigned next then leaves Rule.Values empty, since
            // no name can match it.
            set
            {
                Rule.Parameter = value;
                UpdatePossibleValues(value);
                Values = new ObservableCollection<MultiSearchComboBoxItem>();
                NotifyPropertyChanged(nameof(Parameter));
            }
        }

        // Condition Operator
        public EvaluationType ConditionOperator
        {
            get => Rule.ConditionOperator;
            set
            {
                Rule.ConditionOperator = value;
                NotifyPropertyChanged(nameof(ConditionOperator));
            }
        }

        // Values
        public ObservableCollection<MultiSearchComboBoxItem> Values
        {
            // Builds a fresh collection on every read; each item's id is the string hash of its
            // display value, the same id scheme UpdatePossibleValues uses, so selected items line
            // up with the offered ones.
            get => new ObservableCollection<MultiSearchComboBoxItem>(Rule.Values.Select((v, index)
                => new MultiSearchComboBoxItem(EqualityComparer<string>.Default.GetHashCode(v.DisplayValue), v.DisplayValue, "")));
            set
            {
                // Items are matched back by display name only: names that are not among the
                // current parameter's possible values are dropped, and with no parameter selected
                // the rule gets an empty list.
                var displayValues = value.Select(v => v.Name).ToList();
                Rule.Values = PossibleParameterValues?.Where(pv => displayValues.Contains(pv.DisplayValue)).ToList()
                    ?? new List<FabParameterValue>();
                NotifyPropertyChanged(nameof(Values));
            }
        }
        private IEnumerable<FabParameterValues> PossibleParametersValues { get; }
        private IEnumerable<FabParameterValue> PossibleParameterValues { get; set; }
        #endregion

        #region Constructors
        public ParametersRule_ViewModel(ParametersRule rule, ParametersRules_ViewModel<T> parent)
        {
            Rule = rule;
            Parent = parent;

            // Parameter
            PossibleParametersValues = Parent.Parent.FabSettings.GetPossibleParametersValues(Parent.Parent.Category);
            PossibleParameters = PossibleParametersValues.Select(fpv => fpv.Parameter).ToList();
            // A stored parameter that is not offered for this category is cleared rather than
            // kept.
            if (!PossibleParameters.Contains(Rule.Parameter)) Rule.Parameter = null;
            UpdatePossibleValues(Parameter);

            RemoveParametersRuleCommand = new Command(removeParametersRule);
        }
        #endregion

        #region Methods
        private void UpdatePossibleValues(FabParameter parameter)
        {
            // With a null or unlisted parameter no entry matches, so PossibleParameterValues
            // becomes null and PossibleValues becomes an empty list.
            PossibleParameterValues = PossibleParametersValues.FirstOrDefault(pv => pv.Parameter.Equals(parameter))?.PossibleValues;
            PossibleValues = PossibleParameterValues?.Select((v, index)
                => new MultiSearchComboBoxItem(EqualityComparer<string>.Default.GetHashCode(v.DisplayValue), v.DisplayValue, "")).ToList()
                ?? new List<MultiSearchComboBoxItem>();
            // Prunes the rule's stored values to those still possible; when
            // PossibleParameterValues is null the predicate is true for every value, so all of
            // them are removed.
            Rule.Values.RemoveAll(value => !(PossibleParameterValues?.Contains(value) ?? false));
        }
        #endregion

        #region Events
        private void removeParametersRule(object sender)
        {
            Parent.RemoveParametersRule(this);
        }
        #endregion
    }
}
