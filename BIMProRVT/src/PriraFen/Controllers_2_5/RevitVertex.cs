/*
 * Models one vertex record with connector, size and x, y, z values, implementing
 * Elements.IGenericCoordinate. It also loads the vertices of a set of item ids from
 * /api/revit-vertices/ through the shared singleton client.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using BradeLia.Fab.Authentication;

namespace PriraFen.Controllers_2_5
{
    public class RevitVertex : Elements.IGenericCoordinate
    {
        #region Fab properties
        [JsonProperty(PropertyName = "connector_id")]
        public int? ConnectorId { get; set; }

        [JsonProperty(PropertyName = "diameter")]
        public double? Diameter { get; set; }

        /// <summary>
        /// Serialization of this value goes through IgnoreIfFeatureLockedConverter, with
        /// FeatureLocks.MovedRevitVerticesUpdateDimensions as the converter argument. The property
        /// is virtual, so a subclass can override it.
        /// </summary>
        [JsonProperty(PropertyName = "end_type_id")]
        [JsonConverter(typeof(IgnoreIfFeatureLockedConverter), FeatureLocks.MovedRevitVerticesUpdateDimensions)]
        public virtual int? EndTypeId { get; set; }

        [JsonProperty(PropertyName = "geometry_coordinate_description")]
        public string GeometryCoordinateDescription { get; set; }

        [JsonProperty(PropertyName = "revit_geometry_description")]
        public string GeometryDescription { get; set; }

        [JsonProperty(PropertyName = "revit_geometry_type")]
        public string GeometryType { get; set; }

        [JsonProperty(PropertyName = "revit_geometry_id")]
        public string GeometryId { get; set; }

        [JsonProperty(PropertyName = "length")]
        public double? Length { get; set; }

        [JsonProperty(PropertyName = "origin")]
        public string Origin { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "revit_connector_id")]
        public string RevitConnectorId { get; set; }

        /// <summary>
        /// The plain JSON key id maps to RevitVertexId, while revit_item_id is the separate
        /// RevitItemId.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? RevitVertexId { get; set; }

        [JsonProperty(PropertyName = "revit_item_id")]
        public int? RevitItemId { get; set; }

        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "width")]
        public double? Width { get; set; }

        /// <summary>
        /// Each coordinate is nullable, so a vertex can come back without any of x, y or z.
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public double? X { get; set; }

        [JsonProperty(PropertyName = "y")]
        public double? Y { get; set; }

        [JsonProperty(PropertyName = "z")]
        public double? Z { get; set; }
        #endregion

        public static List<RevitVertex> GetMany(List<int> ids)
        {
            var route = "/api/revit-vertices/";
            // Null or empty ids leave out the revit_item_ids entry, so the request goes out with
            // no filter. Otherwise duplicates are removed, so [4, 4, 9] gives revit_item_ids=4,9.
            var getParams = new Dictionary<string, string>
            {
                { "revit_item_ids", ids == null || ids.Count == 0 ? null : string.Join(",", ids.Distinct()) }
            }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

            return ClientHelper.GetMany<RevitVertex>(route, parameters: getParams, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
