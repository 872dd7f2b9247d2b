/*
 * Carries one mini undercut catalog row from JSON. Its diameter, length, thread depth and
 * effective depth stay as unparsed strings, bound by the exact key names.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    internal class BraterioMiniUndercutDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        [JsonProperty("DiameterOutside")]
        public string DiameterOutside { get; set; }
        [JsonProperty("Length")]
        public string Length { get; set; }
        [JsonProperty("ThreadDepth")]
        public string ThreadDepth { get; set; }
        [JsonProperty("EffectiveDepth")]
        public string EffectiveDepth { get; set; }
    }
}
