/*
 * Carries one power-stud catalog row from JSON. Its description, anchor size and length, thread
 * length and nut height are all bound by key name and kept as unparsed strings.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    class BraterioPowerStudDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("Description")]
        public string Description { get; set; }
        [JsonProperty("AnchorSize")]
        public string AnchorSize { get; set; }
        [JsonProperty("AnchorLength")]
        public string AnchorLength { get; set; }
        [JsonProperty("ThreadLength")]
        public string ThreadLength { get; set; }
        [JsonProperty("NutHeight")]
        public string NutHeight { get; set; }
    }
}
