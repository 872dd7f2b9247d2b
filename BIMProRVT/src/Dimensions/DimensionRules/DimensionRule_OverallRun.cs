/*
 * Declares the overall-runs dimension rule with the linear style and four JSON-mapped switches.
 * Below text, breaking at tees and wyes, and fitting-to-fitting default to true, and superset
 * inclusion defaults to false. Json.NET keeps these defaults for any key a document omits.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_OverallRun : IDimensionRule, IDimensionOptions_Linear
{
    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OverallRuns;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    [JsonProperty("includeSuperSet")]
    public bool IncludeSuperSet { get; set; }

    [JsonProperty("addBelowText")]
    public bool AddBelowText { get; set; } = true;

    [JsonProperty("breakAtTeesAndWyes")]
    public bool BreakAtTeesAndWyes { get; set; } = true;

    [JsonProperty("includeFittingToFitting")]
    public bool IncludeFittingToFitting { get; set; } = true;
}
