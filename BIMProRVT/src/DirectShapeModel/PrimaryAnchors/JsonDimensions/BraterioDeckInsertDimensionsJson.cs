/*
 * Carries one deck-insert catalog row as Json.NET reads it. Each JSON key fills the string
 * property of the same name, so bolt, plate and depth values arrive unparsed. A key missing from
 * the record leaves its property null.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    class BraterioDeckInsertDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("Description")]
        public string Description { get; set; }
        [JsonProperty("BoltDiameter")]
        public string BoltDiameter { get; set; }
        [JsonProperty("BoltLength")]
        public string BoltLength { get; set; }
        [JsonProperty("InsertPlateThickness")]
        public string InsertPlateThickness { get; set; }
        [JsonProperty("InsertPlateLength")]
        public string InsertPlateLength { get; set; }
        [JsonProperty("InsertPlateWidth")]
        public string InsertPlateWidth { get; set; }
        [JsonProperty("EffectiveDepth")]
        public string EffectiveDepth { get; set; }
    }
}
