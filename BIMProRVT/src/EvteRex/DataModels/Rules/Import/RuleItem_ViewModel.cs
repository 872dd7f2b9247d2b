/*
 * Wraps one rules model with a selection flag that starts as true, so every rule is selected until
 * the user clears it.
 */
using BradeLia.ViewModels;
using Rules.Model;

namespace EvteRex.DataModels.Rules.Import
{
    internal class RuleItem_ViewModel<T>:IViewModel
    {
        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }
        public RulesModel<T> Rules { get; private set; }
        public RuleItem_ViewModel(RulesModel<T> rules)
        {
            IsSelected = true;
            Rules = rules;
        }
    }
}
