/*
 * Declares the straights dimension rule with the linear style and no expanded card. Below text
 * maps to "addBelowText" and stays true when a document omits it.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_Straights : IDimensionRule, IDimensionOptions_Linear
{
    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Straights;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    public override bool HasExpandedCard => false;

    [JsonProperty("addBelowText")]
    public bool AddBelowText { get; set; } = true;
}
