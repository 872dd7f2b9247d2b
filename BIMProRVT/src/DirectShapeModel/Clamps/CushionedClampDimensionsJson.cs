/*
 * Receives one cushioned clamp catalog entry from Newtonsoft.Json, matched through the
 * JsonProperty keys. The outside diameter and the B, C and D values are read as numbers, while the
 * tube and pipe sizes stay as text.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    public class CushionedClampDimensionsJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }

        [JsonProperty("ODSize")]
        public double ODSize { get; set; }

        [JsonProperty("NomTubeSize")]
        public string NomTubeSize { get; set; }

        [JsonProperty("NomPipeSize")]
        public string NomPipeSize { get; set; }

        [JsonProperty("B")]
        public double B { get; set; }

        [JsonProperty("C")]
        public double C { get; set; }

        [JsonProperty("D")]
        public double D { get; set; }

        /// <summary>
        /// The three load limits are kept as int, while WeightEach allows a fraction.
        /// </summary>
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
