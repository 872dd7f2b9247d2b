/*
 * Defines a hanger placement rule whose conditions are keyed by single versus multiple hanger
 * assignment, with parallel per-duct-shape condition lists and offset options for both keyings.
 * Each of the four dictionaries starts with an entry for every enum value its initializer lists,
 * so a new rule has empty condition lists and default offset options ready to fill. The
 * constructors chain so that the base receives part materials, assignment-keyed conditions and
 * size type first, then duct conditions are set, then both offset dictionaries. Clone rebuilds
 * every dictionary entry by entry and passes them back through that same chain.
 */
using BradeLia.Maths.Units;
using BradeLia.Revit.FabricationServices;
using Newtonsoft.Json;
using Rules;
using Rules.Model;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Rules
{
  public class HangerPlacementRule : Rule<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
  {
    /// <summary>
    /// Include means a null dictionary is written to JSON as an explicit null instead of being left
    /// out.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public Dictionary<DuctShapeType, OffsetsOptions> DuctOffsetOptions { get; set; } = new()
    {
      { DuctShapeType.SQUARE, new() },
      { DuctShapeType.ROUND, new() },
      { DuctShapeType.OVAL, new() },
      { DuctShapeType.FLEX, new() }
    };
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public Dictionary<global::Rules.HangerRuleAssignment, OffsetsOptions> OffsetOptions { get; set; } = new()
    {
      { global::Rules.HangerRuleAssignment.SINGLE, new() },
      { global::Rules.HangerRuleAssignment.MUlTIPLE, new() }
    };
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> DuctConditions { get; set; } = new()
    {
      { DuctShapeType.SQUARE, new() },
      { DuctShapeType.ROUND, new() },
      { DuctShapeType.OVAL, new() },
      { DuctShapeType.FLEX, new() }
    };
    public override Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>> Conditions { get; set; } = new()
    {
      { global::Rules.HangerRuleAssignment.SINGLE, new() },
      { global::Rules.HangerRuleAssignment.MUlTIPLE, new() }
    };

    public HangerPlacementRule() : base()
    {

    }
    /// <summary>
    /// Leaves OffsetOptions and DuctOffsetOptions at their initializer defaults; only the
    /// six-argument overload replaces them.
    /// </summary>
    public HangerPlacementRule(List<BradeLia.Revit.FabricationServices.PartMaterial> partMaterials, Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, SizeType sizeType) : base(partMaterials, conditions, sizeType)
    {
      this.DuctConditions = ductConditions;
    }

    /// <summary>
    /// Defaults the size type to WIDTH and otherwise forwards every argument unchanged.
    /// </summary>
    public HangerPlacementRule(List<BradeLia.Revit.FabricationServices.PartMaterial> partMaterials, Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<global::Rules.HangerRuleAssignment, OffsetsOptions> offsetOptions, Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, Dictionary<DuctShapeType, OffsetsOptions> ductOffsetOptions) : this(partMaterials, conditions, offsetOptions, ductConditions, ductOffsetOptions, SizeType.WIDTH) { }

    /// <summary>
    /// Runs the four-argument constructor first, so duct conditions are assigned before the offset
    /// dictionaries; a null argument replaces the matching default with null.
    /// </summary>
    public HangerPlacementRule(List<BradeLia.Revit.FabricationServices.PartMaterial> partMaterials, Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions, Dictionary<global::Rules.HangerRuleAssignment, OffsetsOptions> offsetOptions, Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>> ductConditions, Dictionary<DuctShapeType, OffsetsOptions> ductOffsetOptions, SizeType sizeType) : this(partMaterials, conditions, ductConditions, sizeType)
    {
      OffsetOptions = offsetOptions;
      DuctOffsetOptions = ductOffsetOptions;
    }

    public override Rule<Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>>> Clone()
    {
      Dictionary<global::Rules.HangerRuleAssignment, List<HangerPlacementRulesCondition>> conditions = new();
      foreach (var kvp in Conditions)
      {
        // The as cast yields null for any clone that is not a HangerPlacementRulesCondition; the
        // condition's own Clone returns that type, so entries keep their type.
        conditions.Add(kvp.Key, kvp.Value.Select(c => c.Clone() as HangerPlacementRulesCondition).ToList());
      }
      var ductConditions = new Dictionary<DuctShapeType, List<HangerPlacementRulesCondition>>();
      foreach (var kvp in DuctConditions)
      {
        ductConditions.Add(kvp.Key, kvp.Value.Select(c => c.Clone() as HangerPlacementRulesCondition).ToList());
      }
      var offsetOptions = new Dictionary<global::Rules.HangerRuleAssignment, OffsetsOptions>();
      foreach (var kvp in OffsetOptions)
      {
        offsetOptions.Add(kvp.Key, kvp.Value.Clone());
      }
      var ductOffsetOptions = new Dictionary<DuctShapeType, OffsetsOptions>();
      foreach (var kvp in DuctOffsetOptions)
      {
        ductOffsetOptions.Add(kvp.Key, kvp.Value.Clone());
      }
      // Every copied dictionary is passed explicitly so the copy does not fall back to the
      // constructor defaults; PartMaterials and SizeType come from the base rule.
      var copiedRule = new HangerPlacementRule(PartMaterials.Select(pm => pm.Clone() as BradeLia.Revit.FabricationServices.PartMaterial).ToList(), conditions: conditions, offsetOptions: offsetOptions, ductConditions: ductConditions, ductOffsetOptions: ductOffsetOptions, sizeType: SizeType);
      return copiedRule;
    }
  }
}
