/*
 * One named dimension of a part. Value is typed as object, so it is written according to its
 * runtime type and read back as whatever JSON type the text holds.
 */
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class DimensionInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value")]
		public object Value { get; set; }

        [JsonProperty(PropertyName = "is_modifiable")]
        public int? IsModifiable_Int { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "unit_type")]
        public string UnitType { get; set; }
    }
}
