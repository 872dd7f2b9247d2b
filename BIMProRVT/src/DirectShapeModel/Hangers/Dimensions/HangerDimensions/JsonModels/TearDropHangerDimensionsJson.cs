using Newtonsoft.Json;

namespace DirectShapeModel.Hangers.Dimensions.HangerDimensions.JsonModels
{
    /// <summary>
    /// One tear drop hanger catalog entry: pipe and rod sizes as foot-inch text, side part and full
    /// strap length in decimal inches.
    /// </summary>
    internal class TearDropHangerDimensionsJson
    {
        [JsonProperty("MepSize")]
        public string MepSize { get; set; }

        [JsonProperty("RodSize")]
        public string RodSize { get; set; }

        [JsonProperty("SidePart")]
        public double SidePart { get; set; }

        [JsonProperty("FullSize")]
        public double FullSize { get; set; }
    }
}
