/*
 * Declares the rolling-offsets dimension rule with the linear style. Its coordinate system maps to
 * the JSON key "coodinateSystem", and below text defaults to true.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_RollingOffsets : IDimensionRule, IDimensionOptions_Linear
{
    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.RollingOffsets;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    [JsonProperty("coodinateSystem")]
    public CoodinateSystems CoodinateSystem { get; set; }

    [JsonProperty("addBelowText")]
    public bool AddBelowText { get; set; } = true;
}
