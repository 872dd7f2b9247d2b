/*
 * Holds the settings for one hanger rule condition: rod, anchor, clamp, washer, insulation and
 * channel tier choices layered over a base size and condition. Several properties carry
 * DefaultValue attributes with Populate handling, so Json.NET fills them when the JSON omits them,
 * while others get defaults from their initializers. TrySetValuesForEmptyProperties fills gaps by
 * querying HangerSettings, HangerViewModelUtils, AnchorManager and ChannelManager, settling washer
 * and rod size before anchors are looked up by rod size. The insulation insert list is built
 * lazily on first read from the sizes, and Clone copies each setting into a new condition.
 */
using Newtonsoft.Json;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.Utils;
using BradeLia.Net.Extensions.System_Classes;
using RestSharp;
using Rules.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DirectShapeControl.Model.Enums;
using Rules;
using BradeLia.Maths.Units;
using Rules.Enums;

namespace DirectShapeControl.Model.Rules
{
  public class HangerPlacementRulesCondition : RulesCondition
  {
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public WireRodTypes WireRod { get; set; }
    public Length RodSize { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public WireSecondaryAnchorTypes SecondaryAnchorType { get; set; }
    public SpacingAndOffsets SpacingAndOffsets { get; set; } = new SpacingAndOffsets();
    public DirectHangerPlacementRuleModel MultiHangersRules { get; set; } = new DirectHangerPlacementRuleModel();
    public string HangerType { get; set; } = string.Empty;
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public string RodAbbreviation { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to two inches, parsed from a fractional feet-inches string.
    /// </summary>
    public Length RodOffset { get; set; } = new Length("2\"", LengthUnits.FractionalFootInches);
    /// <summary>
    /// Populate gives Anchor only when the JSON omits the value; with no initializer, an instance
    /// built in code starts at the enum's default value.
    /// </summary>
    [DefaultValue(typeof(RodTopHardware), nameof(RodTopHardware.Anchor))]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Include)]
    public RodTopHardware RodTopHardware { get; set; }
    /// <summary>
    /// Built in code this starts null until deserialization or TrySetValuesForEmptyProperties
    /// assigns it; the same literal is the last fallback there.
    /// </summary>
    [DefaultValue(typeof(string), "07542-PWR")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Include)]
    public string TopHardwareDescription { get; set; }
    [DefaultValue(typeof(RodTopHardware), nameof(RodTopHardware.Clamp))]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Include)]
    public RodTopHardware SideBeamClamp { get; set; } = RodTopHardware.Clamp;
    [DefaultValue(typeof(RodTopHardware), nameof(RodTopHardware.Weld))]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Include)]
    public RodTopHardware CenterBeamClamp { get; set; } = RodTopHardware.Weld;
    public PipeClampTypes PipeClampType { get; set; }
    public bool IncludeInsulation { get; set; } = true;
    private List<InsulationInsert> _insulationInserts = new List<InsulationInsert>();
    public InsulationInsertsTypes InsulationInsert { get; set; }
    /// <summary>
    /// When IsNullOrEmpty reports the list as null or empty, the getter rebuilds it with one
    /// insert, so a read never returns an empty list; a filled list is returned as is even if the
    /// sizes change later.
    /// </summary>
    public List<InsulationInsert> InsulationInserts
    {
      get
      {
        if (_insulationInserts.IsNullOrEmpty())
        {
          InitializeInsulationInsert();
        }
        return _insulationInserts;
      }
      set
      {
        _insulationInserts = value;
      }
    }
    /// <summary>
    /// INVALID marks an unset washer style that TrySetValuesForEmptyProperties replaces.
    /// </summary>
    public WasherTypes WasherStyle { get; set; } = WasherTypes.INVALID;

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Include)]
    public ChannelSize TierSize { get; set; } = new();
    public HangerPlacementRulesCondition() : base() { }
    /// <summary>
    /// Sets only these properties; rod, anchor, washer, clamp and tier settings keep their
    /// initializer defaults, which is why Clone assigns them afterwards.
    /// </summary>
    public HangerPlacementRulesCondition(Length size, Condition condition, SpacingAndOffsets spacingAndOffsets, DirectHangerPlacementRuleModel multiHangersRules, string hangerType, PipeClampTypes pipeClampTypes, bool includeInsulation) : base(size, condition)
    {
      this.SpacingAndOffsets = spacingAndOffsets;
      this.HangerType = hangerType;
      this.MultiHangersRules = multiHangersRules;
      this.PipeClampType = pipeClampTypes;
      this.IncludeInsulation = includeInsulation;
    }

    /// <summary>
    /// Order matters: RodSize must be settled before the anchor step, since both the primary-anchor
    /// lookup and the diameter fallback take it.
    /// </summary>
    public void TrySetValuesForEmptyProperties()
    {
      // Set Washer Style
      if (WasherStyle is (WasherTypes.INVALID))
      {
        var possibleWasherStyles = HangerSettings.GetPossibleWasherStyles(HangerType);
        // With at least one style offered the first one is taken; with none the style stays
        // INVALID.
        WasherStyle = possibleWasherStyles.Any() ? possibleWasherStyles.FirstOrDefault() : WasherTypes.INVALID;
      }
      // Set Rod Size
      if (RodSize == null)
      {

        // If no rod sizes are offered for the hanger type, FirstOrDefault leaves RodSize null.
        RodSize = HangerSettings.GetPossibleRodSizes(HangerType).FirstOrDefault();
      }
      // Set Primary Anchor
      var possibleAnchors = HangerViewModelUtils.GetPossiblePrimaryAnchors(WireRod, RodSize, RodAbbreviation).ToList();

      // A description not among the offered anchors, including a null one, is replaced.
      if (possibleAnchors.Contains(TopHardwareDescription) is false)
      {
        if (possibleAnchors.Count > 0)
        {
          TopHardwareDescription = possibleAnchors.FirstOrDefault();
        }
        else
        {
          // Falls back to the first anchor matching the rod diameter, then to the same literal
          // used as the JSON default when nothing matches.
          TopHardwareDescription = AnchorManager.GetInstance().GetAnchorsByDiameter(RodSize).FirstOrDefault()?.Description ?? "07542-PWR";
        }
      }
      // Set Channel Depth
      if (TierSize == null)
      {
        // If no dimensions exist for the hanger type, TierSize stays null.
        var channelDimensions = ChannelManager.GetInstance().GetChannelDimensionsByTypeString(HangerType);
        if (channelDimensions != null)
        {
          TierSize = channelDimensions.DefaultChannelDepth;
        }

      }
    }
    public override RulesCondition Clone()
    {
      // Cloning the Length if not null, and preserving certain properties
      var copiedRodSize = RodSize?.Clone() as Length;
      // Sets the fractional inch denominator on the clone from the source's value.
      if (copiedRodSize != null)
        copiedRodSize.FractionalInchDenominator = RodSize.FractionalInchDenominator;

      // Creating the cloned HangerPlacementRulesCondition object with required properties
      var copiedCondition = new HangerPlacementRulesCondition(Size?.Clone() as Length, Condition.Clone(), this.SpacingAndOffsets.Clone(), MultiHangersRules.Clone(), HangerType, PipeClampType, IncludeInsulation)
      {
        RodSize = copiedRodSize,
      };

      // Handling RodOffset and other properties safely
      copiedCondition.RodOffset = RodOffset?.Clone() as Length;
      copiedCondition.WasherStyle = WasherStyle;
      // TierSize is assigned by reference, so the copy and the source share one ChannelSize
      // object.
      copiedCondition.TierSize = TierSize;
      copiedCondition.InsulationInsert = InsulationInsert;
      copiedCondition.TopHardwareDescription = TopHardwareDescription;
      copiedCondition.SecondaryAnchorType = SecondaryAnchorType;
      copiedCondition.WireRod = WireRod;
      copiedCondition.RodAbbreviation = RodAbbreviation;
      copiedCondition.RodTopHardware = RodTopHardware;
      copiedCondition.SideBeamClamp = SideBeamClamp;
      copiedCondition.CenterBeamClamp = CenterBeamClamp;
      // Reads the backing field rather than the property, so cloning does not trigger lazy
      // creation of an insert on the source; a null field gives a null list on the copy.
      copiedCondition.InsulationInserts = _insulationInserts?.Select(i => i.Clone()).ToList();
      return copiedCondition;
    }
    /// <summary>
    /// Appends rather than replaces, so it depends on the getter calling it only when the list is
    /// null or empty.
    /// </summary>
    private void InitializeInsulationInsert()
    {
      if (_insulationInserts == null)
      {
        _insulationInserts = new List<InsulationInsert>();
      }

      // A missing Size or Condition.Size passes 0 instead of a converted value.
      var cndSize = Size?.ConvertTo(LengthUnits.FractionalFootInches) ?? 0;
      var size = Condition.Size?.ConvertTo(LengthUnits.FractionalFootInches) ?? 0;
      _insulationInserts.Add(new InsulationInsert(cndSize, size, InsulationInsert));
    }
  }
}
