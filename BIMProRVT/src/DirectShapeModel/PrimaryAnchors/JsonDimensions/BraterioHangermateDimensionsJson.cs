/*
 * Carries one hangermate catalog row as Json.NET reads it, with hex, screw and socket sizes kept
 * as unparsed strings. The internally threaded variant reuses this shape through inheritance.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    class BraterioHangermateDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("HexSize")]
        public string HexSize { get; set; }
        [JsonProperty("ScrewSize")]
        public string ScrewSize { get; set; }
        [JsonProperty("ScrewLength")]
        public string ScrewLength { get; set; }
        [JsonProperty("SocketSize")]
        public string SocketSize { get; set; }
        [JsonProperty("SocketHeight")]
        public string SocketHeight { get; set; }

    }
}
