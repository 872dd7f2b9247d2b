using Newtonsoft.Json;

namespace DirectShapeModel.Hangers.Dimensions.HangerDimensions.JsonModels
{
    /// <summary>
    /// One split ring strap hanger catalog entry: pipe size and side part size in decimal inches.
    /// </summary>
    internal class SplitRingStrapHangerDimensionJson
    {
        [JsonProperty("MepSize")]
        public double MepSize { get; set; }

        [JsonProperty("SidePartSize")]
        public double SidePartSize { get; set; }
    }
}
