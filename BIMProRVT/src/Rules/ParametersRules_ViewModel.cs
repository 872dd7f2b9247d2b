/*
 * Base view model for a group of parameter rules. It exposes the group's rules as child
 * ParametersRule_ViewModel objects and adds or removes rules in the model list, raising
 * ParametersRules so the view rebuilds them. Adding or removing a sibling group is forwarded to
 * the parent Rules_ViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.ViewModels;
using Rules.Model;

namespace Rules
{
    public abstract class ParametersRules_ViewModel<T> : RulesConditions_ViewModel<T, ParametersRules<T>>
    {
        #region Commands
        public ICommand AddParametersRuleCommand { get; }
        public ICommand AddParametersGroupCommand { get; }
        public ICommand RemoveParametersGroupCommand { get; }
        #endregion

        #region Properties
        /// <summary>
        /// Removing is enabled only while the parent rule holds more than one parameters group, so
        /// the last group is never offered for removal.
        /// </summary>
        public bool IsRemoveEnabled { get => Parent.Model.ParametersRules.Count > 1; }
        public List<ParametersRule_ViewModel<T>> ParametersRules
        {
            // Each read builds new child view models, and each child constructor may clear an
            // unavailable parameter or prune values on the underlying rule.
            get => Rules.Rules.Select(pr => new ParametersRule_ViewModel<T>(pr, this)).ToList();
            set
            {
                Rules.Rules = value.Select(pr => pr.Rule).ToList();
                NotifyPropertyChanged(nameof(ParametersRules));
            }
        }
        #endregion

        #region Constructors
        public ParametersRules_ViewModel(ParametersRules<T> rules, Rules_ViewModel<T> parent) : base(rules, parent)
        {
            AddParametersRuleCommand = new Command(AddParametersRule);
            AddParametersGroupCommand = new Command(AddSubGroup);
            RemoveParametersGroupCommand = new Command(RemoveSubGroup);
        }
        #endregion

        #region Methods
        public void RemoveParametersRule(ParametersRule_ViewModel<T> parametersRule)
        {
            // Removes by model reference; the child view model itself is dropped on the next read
            // of ParametersRules.
            Rules.Rules.Remove(parametersRule.Model);
            NotifyPropertyChanged(nameof(ParametersRules));
        }
        #endregion

        #region Initialization
        private void AddParametersRule(object sender)
        {
            Rules.Rules.Add(new ParametersRule());
            NotifyPropertyChanged(nameof(ParametersRules));
        }
        private void AddSubGroup(object sender)
        {
            Parent.AddParametersSubGroup(Model);
            // The group count has changed, so the remove button's enabled state must be
            // re-evaluated.
            NotifyPropertyChanged(nameof(IsRemoveEnabled));
        }
        private void RemoveSubGroup(object sender)
        {
            Parent.RemoveParametersSubGroup(Model);
            // Same re-evaluation after a group is removed; this may disable removal when one group
            // is left.
            NotifyPropertyChanged(nameof(IsRemoveEnabled));
        }
        #endregion
    }
}
