/*
 * Describes one copper tube clamp catalog entry for Newtonsoft.Json to fill. Each property is
 * bound by its JsonProperty attribute to the key of the same spelling, and a key that is absent
 * from the JSON leaves that property at its default.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class CopperTubeClampDimensionJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }

        [JsonProperty("PipeSize")]
        public string PipeSize { get; set; }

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
