/*
 * Declares the taps dimension rule with the linear style. The straight end to dimension maps to
 * "straightEnd" and defaults to the nearest end, and below text defaults to true.
 * HideSameSideOfStraightOptoin is get-only and is always true.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_Taps : IDimensionRule, IDimensionOptions_Linear
{
    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Taps;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    [JsonProperty("straightEnd")]
    public DimensionedEndOfStraight StraightEndToDimension { get; set; } = DimensionedEndOfStraight.NearestEnd;

    public bool HideSameSideOfStraightOptoin => true;

    [JsonProperty("addBelowText")]
    public bool AddBelowText { get; set; } = true;
}
