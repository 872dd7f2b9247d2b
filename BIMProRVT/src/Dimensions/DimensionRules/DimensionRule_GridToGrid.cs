/*
 * Declares the grid-to-grid dimension rule with the linear style and no expanded card. Its
 * dimension style option is read and written under the JSON key "dimensionStyle".
 */
using Dimensions.Common.Enumerations;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules;

public class DimensionRule_GridToGrid : IDimensionRule
{
    [JsonProperty("dimensionStyle")]
    public DimensionStyleOptions DimensionStyle { get; set; }

    public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.GridToGrid;

    internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

    public override bool HasExpandedCard => false;
}
