/*
 * Carries one OD tubing clamp catalog entry for Newtonsoft.Json, matched through the JsonProperty
 * keys.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class ODTubingClampDimensionsJson
    {
        /// <summary>
        /// The key is "Fig. No.", not "FigNo" as in the other clamp records, so an entry keyed
        /// FigNo leaves this property null.
        /// </summary>
        [JsonProperty("Fig. No.")]
        public string FigNo { get; set; }

        [JsonProperty("ODSize")]
        public string ODSize { get; set; }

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
