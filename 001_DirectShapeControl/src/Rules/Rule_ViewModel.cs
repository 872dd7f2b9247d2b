using Rules.Model;

namespace Rules
{
    /// <summary>
    /// Size conditions of one service rule (a set of part materials) of a rule set.
    /// </summary>
    public abstract class Rule_ViewModel<T> : RulesConditions_ViewModel<T, Rule<T>>
    {
        public Rule_ViewModel(Rule<T> rule, Rules_ViewModel<T> parent) : base(rule, parent)
        {
        }
    }
}
