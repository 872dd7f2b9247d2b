/*
 * Carries one mini dropin catalog row from JSON. Its diameter, length and thread depth values stay
 * as unparsed strings under matching key names.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    class BraterioMiniDropinDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("DiameterOutside")]
        public string DiameterOutside { get; set; }
        [JsonProperty("LengthOverall")]
        public string LengthOverall { get; set; }
        [JsonProperty("ThreadDepth")]
        public string ThreadDepth { get; set; }

    }
}
