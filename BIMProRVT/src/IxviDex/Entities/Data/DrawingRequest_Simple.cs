/*
 * Minimal drawing request: a package id, a creation source and a data string under snake_case JSON
 * keys.
 */
using Newtonsoft.Json;

namespace IxviDex.Entities.Data
{
    public class DrawingRequest_Simple
    {
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }
        [JsonProperty(PropertyName = "creation_source")]
        public string CreationSource { get; set; }
        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }
    }
}
