/*
 * JSON shape for a strut lock entry. StrutLockDimensions.Initialize copies Name and SizeRange and
 * parses the four size strings as fractional foot-inch lengths, with keys matched by JsonProperty
 * names.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class StrutLockDimensionJson
    {
        [JsonProperty("Name")]
        public string Name { get; set; }


        [JsonProperty("ThreadSize")]
        public string ThreadSize { get; set; }


        [JsonProperty("ThreadLength")]
        public string ThreadLength { get; set; }


        [JsonProperty("BodyHexSize")]
        public string BodyHexSize { get; set; }


        [JsonProperty("DeviceLength")]
        public string DeviceLength { get; set; }


        [JsonProperty("SizeRange")]
        public string[] SizeRange { get; set; }
    }
}
