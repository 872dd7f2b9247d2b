/*
 * Describes one connector point of a pre-spooling element for JSON, built on CoordinateModel. It
 * adds the connected owner's id, numeric sizes with their display text, a coordinate held as text,
 * the owner's unique id and a primary flag. PreSpoolingData lists these under coordinates.
 */
using Elements;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class ConnectorData_PreSpoolingData : CoordinateModel
    {
        /// <summary>
        /// Hides the base property with new so it can take the is_connector JSON name; get and set
        /// forward to base.IsConnector, so a CoordinateModel reference sees the same value.
        /// </summary>
        [JsonProperty(PropertyName = "is_connector")]
        public new bool IsConnector { get { return base.IsConnector; } set { base.IsConnector = value; } }

        [JsonProperty(PropertyName = "connected_connector_owner_unique_id")]
        public String ConnectedConnectorOwnerId { get; set; }

        [JsonProperty(PropertyName = "sizes")]
        public List<Double> Sizes { get; set; }

        [JsonProperty(PropertyName = "size_display")]
        public String SizesDisplay { get; set; }

        [JsonProperty(PropertyName = "coordinate")]
        public String Coordinate { get; set; }

        [JsonProperty(PropertyName = "owner_unique_id")]
        public String OwnerUniqueId { get; set; }

        [JsonProperty(PropertyName ="is_primary")]
        public bool IsPrimary { get; set; }
    }
}
