/*
 * One named custom value for a part, sent inside FabProDataMessage.CustomData. Value stays a
 * string whatever DataType says, so typed values travel as text.
 */
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class CustomDataInfo
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "data_type")]
        public string DataType { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
