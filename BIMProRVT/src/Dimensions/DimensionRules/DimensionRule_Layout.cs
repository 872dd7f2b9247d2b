/*
 * Declares the layout dimension rule with the linear style and no expanded card. Its measurement
 * reference option is read and written under the JSON key "measureFrom".
 */
using Dimensions.Common.Enumerations;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_Layout : IDimensionRule
{
    [JsonProperty("measureFrom")]
    public MeasurementReferenceOptions MeasureFrom { get; set; }

    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Layout;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    public override bool HasExpandedCard => false;
}
