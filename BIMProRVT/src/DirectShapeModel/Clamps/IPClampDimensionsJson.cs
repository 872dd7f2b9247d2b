/*
 * Holds one IP clamp catalog entry as read by Newtonsoft.Json and matched through the JsonProperty
 * keys. The pipe size and outside-diameter size are kept as text.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    public class IPClampDimensionsJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }
        
        [JsonProperty("PipeSize")]
        public string PipeSize{ get; set; }

        [JsonProperty("ODSize")]
        public string ODSize{ get; set; }

        [JsonProperty("Material")]
        public string Material { get; set; }

        /// <summary>
        /// The loads here are double, whereas most other clamp records in this namespace use int.
        /// </summary>
        [JsonProperty("MaxRecLoadsX")]
        public double MaxRecLoadsX { get; set; }

        [JsonProperty("MaxRecLoadsY")]
        public double MaxRecLoadsY { get; set; }

        [JsonProperty("MaxRecLoadsZ")]
        public double MaxRecLoadsZ { get; set; }

        [JsonProperty("WeightEach")]
        public double WeightEach { get; set; }
    }
}
