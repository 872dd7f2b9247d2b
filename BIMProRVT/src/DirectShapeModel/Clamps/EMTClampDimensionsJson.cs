/*
 * Carries one EMT clamp catalog entry as Newtonsoft.Json reads it, with each property bound to the
 * key named in its JsonProperty attribute. The three load limits are whole numbers and the weight
 * is a double.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class EMTClampDimensionsJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }

        [JsonProperty("EMTSize")]
        public string EMTSize { get; set; }

        [JsonProperty("Material")]
        public string Material { get; set; }

        [JsonProperty("MaxRecLoadsX")]
        public int MaxRecLoadsX { get; set; }

        [JsonProperty("MaxRecLoadsY")]
        public int MaxRecLoadsY { get; set; }

        [JsonProperty("MaxRecLoadsZ")]
        public int MaxRecLoadsZ { get; set; }

        [JsonProperty("WeightEach")]
        public double WeightEach { get; set; }
    }
}
