/*
 * Maps one light duty strap catalog entry through Newtonsoft.Json. The two load limits are
 * integers, while OverallHeight and Length are kept as text.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class LightDutyStrapDimensionsJson
    {
        [JsonProperty("PipeSize")]
        public string PipeSize { get; set; }

        [JsonProperty("MaxLoadLagScrews")]
        public int MaxLoadLagScrews { get; set; }

        [JsonProperty("MaxLoadBoltSteel")]
        public int MaxLoadBoltSteel { get; set; }

        [JsonProperty("OverallHeight")]
        public string OverallHeight { get; set; }

        [JsonProperty("Length")]
        public string Length { get; set; }
    }
}
