/*
 * Maps a JSON dimensions record onto string properties by the exact key names in each JsonProperty
 * attribute, adding these keys to those of the base class. Every height value stays text, and no
 * parsing happens here.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    internal class BraterioBangItDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("Description")]
        public string Description { get; set; }
        [JsonProperty("BaseHeight")]
        public string BaseHeight { get; set; }
        [JsonProperty("BodyHeight")]
        public string BodyHeight { get; set; }
        [JsonProperty("BodyHeader1Height")]
        public string BodyHeader1Height { get; set; }
        [JsonProperty("BodyHeader2Height")]
        public string BodyHeader2Height { get; set; }
    }
}
