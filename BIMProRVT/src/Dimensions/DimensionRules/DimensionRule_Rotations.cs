/*
 * Declares the rotations dimension rule, which uses the angular style instead of linear and has no
 * expanded card. Include45s stays false unless the JSON key "include45s" sets it.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_Rotations : IDimensionRule, IDimensionOptions_Angular
{
    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Rotations;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Angular;

    [JsonProperty("include45s")]
    public bool Include45s { get; set; }

    public override bool HasExpandedCard => false;
}
