/*
 * Wraps a named hanger rule set for a fabrication category and services, exposing the base Rules
 * and ParametersRules lists through concretely typed properties. The base lists are JsonIgnore'd,
 * so serialization goes through HangerPlacementRules and HangerPlacementParametersRules, the
 * latter written under the name ParametersRules. Clone copies each part through the typed
 * constructor, and IncrementNameByExistenceRules picks a numbered name not yet in use.
 */
using BradeLia.Revit.FabricationServices;
using Newtonsoft.Json;
using Rules;
using Rules.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Rules
{
  public class HangerPlacementRulesModel : RulesModel<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
  {
    [JsonIgnore]
    public override List<Rule<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> Rules { get; set; }
    public List<HangerPlacementRule> HangerPlacementRules
    {
      // Items that are not HangerPlacementRule become null here, and each read builds a new list,
      // so adding to the result does not change Rules.
      get => Rules?.Select(r => r as HangerPlacementRule).ToList();
      // Assigning null replaces the rules with a single default rule instead of leaving Rules
      // null.
      set => Rules = value?.Cast<Rule<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>().ToList() ?? new() { new HangerPlacementRule() };
    }

    [JsonIgnore]
    public override List<ParametersRules<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> ParametersRules { get; set; }
    [JsonProperty("ParametersRules")]
    public List<HangerPlacementParametersRules> HangerPlacementParametersRules
    {
      get => ParametersRules?.Select(r => r as HangerPlacementParametersRules).ToList();
      // Like HangerPlacementRules, a null assignment yields one default parameters rule.
      set => ParametersRules = value?.Cast<ParametersRules<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>().ToList() ?? new() { new HangerPlacementParametersRules() };
    }
    public HangerPlacementRulesModel() : base()
    {

    }
    public HangerPlacementRulesModel(string name, FabCategory category, List<FabService> services, List<HangerPlacementRule> rules, List<HangerPlacementParametersRules> parametersRules) : base(name, category, services, rules.Select(r => r as Rule<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>).ToList(), parametersRules.Select(r => r as ParametersRules<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>).ToList())
    {

    }
    public override RulesModel<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>> Clone()
    {
      return new HangerPlacementRulesModel(
        Name,
        Category?.Clone() as FabCategory,
        Services.Select(s => s.Clone() as FabService).ToList(),
        this.Rules.Select(r => r.Clone() as HangerPlacementRule).ToList(),
        ParametersRules.Select(r => r.Clone() as HangerPlacementParametersRules).ToList()
      );
    }

    /// <summary>
    /// A number is always appended, starting at 1, and the bare name is never checked: for Name
    /// "Ducts" with "Ducts 1" and "Ducts 2" taken, the loop tries 1 and 2, then sets "Ducts 3".
    /// Matching is by exact string.
    /// </summary>
    public void IncrementNameByExistenceRules(List<string> existingRules)
    {
      int i = 0;
      string newName;
      do
      {
        i++;
        newName = $"{Name} {i}";
      } while (existingRules.Contains(newName));
      Name = newName;
    }
  }

}
