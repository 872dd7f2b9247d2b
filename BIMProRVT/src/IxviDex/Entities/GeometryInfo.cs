/*
 * Holds a geometry description that Json.NET reads and writes under snake_case keys.
 */
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class GeometryInfo
    {
        [JsonProperty(PropertyName = "coordinate_description")]
        public string CoordinateDescription { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Written as "type" in JSON, not under the C# property name.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string GeometryType { get; set; }
    }
}
