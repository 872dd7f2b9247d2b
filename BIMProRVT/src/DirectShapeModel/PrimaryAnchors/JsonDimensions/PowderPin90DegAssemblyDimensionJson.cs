/*
 * Carries one powder-pin assembly row from JSON, with catalog number, pin length and drop length
 * as strings. The supported wire sizes arrive as a string array, one entry per JSON array element.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    internal class PowderPin90DegAssemblyDimensionJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("CatalogNumber")]
        public string CatalogNumber { get; set; }
        [JsonProperty("Description")]
        public string Description { get; set; }
        [JsonProperty("PinLength")]
        public string PinLength { get; set; }
        [JsonProperty("SupportedWireSizeRange")]
        public string[] SupportedWireSizeRange { get; set; }
        [JsonProperty("DropLength")]
        public string DropLength { get; set; }
    }
}
