/*
 * Describes one connector or point of a fabrication part for JSON, and FabProDataMessage carries a
 * list of them. Position appears both as the Coordinate text and as separate nullable X, Y and Z
 * values.
 */
using IxviDex.Entities.Data;
using IxviDex.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxviDex.Entities
{
    [Serializable]
    public class CoordinateInfo
    {
        /// <summary>
        /// Id starts at 0, not null, so an id that is never assigned is written as 0.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; } = 0;

        /// <summary>
        /// The key RevitConnectorType is in PascalCase, unlike the snake_case keys around it.
        /// </summary>
        [JsonProperty(PropertyName = "RevitConnectorType")]
        public ConnectorType ConnectorType { get; set; }

        [JsonProperty(PropertyName = "connected_connector_owner_unique_id")]
        public string ConnectedConnectorOwnerId { get; set; }

        [JsonProperty(PropertyName = "size_display")]
        public string SizesDisplay { get; set; }

        [JsonProperty(PropertyName = "coordinate")]
        public string Coordinate { get; set; }

        [JsonProperty(PropertyName = "owner_unique_id")]
        public string OwnerUniqueId { get; set; }

        [JsonProperty(PropertyName = "is_primary")]
        public bool IsPrimary { get; set; }

        [JsonProperty(PropertyName = "diameter")]
        public double? Diameter { get; set; }

        /// <summary>
        /// The converter is built with the MovedRevitVerticesUpdateDimensions lock as its
        /// constructor argument; IgnoreIfFeatureLockedConverter decides how the value is read and
        /// written.
        /// </summary>
        [JsonProperty(PropertyName = "end_type_id")]
        [JsonConverter(typeof(IgnoreIfFeatureLockedConverter), BradeLia.Fab.Authentication.FeatureLocks.MovedRevitVerticesUpdateDimensions)]
        public int? EndTypeId { get; set; }

        [JsonProperty(PropertyName = "geometry")]
        public GeometryInfo GeometryModel { get; set; }

        /// <summary>
        /// The connector flag is an int? rather than a bool, so it goes over the wire as a number.
        /// </summary>
        [JsonProperty(PropertyName = "is_connector")]
        public int? IsConnector_Int { get; set; }

        [JsonProperty(PropertyName = "length")]
        public double? Length { get; set; }

        [JsonProperty(PropertyName = "shape")]
        public string Shape { get; set; }

        [JsonProperty(PropertyName = "width")]
        public double? Width { get; set; }

        [JsonProperty(PropertyName = "x")]
        public double? X { get; set; }

        [JsonProperty(PropertyName = "y")]
        public double? Y { get; set; }

        [JsonProperty(PropertyName = "z")]
        public double? Z { get; set; }

        /// <summary>
        /// Sizes starts empty, so values can be added straight away, and an untouched list is
        /// written as [].
        /// </summary>
        [JsonProperty(PropertyName = "sizes")]
        public List<double> Sizes { get; set; } = new List<double>();
    }
}
