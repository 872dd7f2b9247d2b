/*
 * Holds parameter rules for a system condition. Clone builds a new list by calling Clone on each
 * ParametersRule, so the copy does not share the list with the original.
 */
using System.Collections.Generic;
using System.Linq;
using Rules.Model;

namespace DirectShapeControl.Model.Rules
{
    public class HangerSettingsSystemCondition
    {
        public List<ParametersRule> ParametersValues { get; set; } = new List<ParametersRule>();

        public HangerSettingsSystemCondition Clone()
        {
            return new HangerSettingsSystemCondition
            {
                ParametersValues = ParametersValues.Select(pv => pv.Clone()).ToList()
            };
        }
    }
}
