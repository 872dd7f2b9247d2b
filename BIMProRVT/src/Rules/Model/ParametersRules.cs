using System.Collections.Generic;

namespace Rules.Model
{
    /// <summary>
    /// Conditions that apply to elements whose parameters pass every rule in Rules.
    /// </summary>
    public abstract class ParametersRules<T> : IRulesConditions<T>
    {
        public List<ParametersRule> Rules { get; set; } = new List<ParametersRule>();
        public virtual T Conditions { get; set; }
        public SizeType SizeType { get; set; }

        public ParametersRules() { }

        public ParametersRules(List<ParametersRule> rules, T conditions, SizeType sizeType)
        {
            Rules = rules;
            Conditions = conditions;
            SizeType = sizeType;
        }

        public abstract ParametersRules<T> Clone();
    }
}
