/*
 * Client-side model and static calls for dimension definitions on the /api/dimension-definition
 * endpoints. Each instance carries direction vectors, a plane origin, two item ids and two
 * vertices with coordinates, all nullable so an unset value can be told apart from zero. The
 * static methods build routes or query parameters from id lists and drop duplicates with Distinct.
 * They then hand each request to ClientHelper over the shared
 * BradeLiaFabRestClient.Instance.Client, with post, put and delete going through the companion
 * _Postable, _Puttable and _Deletable classes.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class DimensionDefinition
    {
        [JsonProperty(PropertyName = "dimension_line_direction_x")]
        public double? DimensionLineDirectionX { get; set; }
        [JsonProperty(PropertyName = "dimension_line_direction_y")]
        public double? DimensionLineDirectionY { get; set; }
        [JsonProperty(PropertyName = "dimension_line_direction_z")]
        public double? DimensionLineDirectionZ { get; set; }
        /// <summary>
        /// Id is written through IgnoreOnPostConverter instead of the default serializer, while
        /// every other property goes out under its snake_case name.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }
        [JsonProperty(PropertyName = "offset_direction_x")]
        public double? OffsetDirectionX { get; set; }
        [JsonProperty(PropertyName = "offset_direction_y")]
        public double? OffsetDirectionY { get; set; }
        [JsonProperty(PropertyName = "offset_direction_z")]
        public double? OffsetDirectionZ { get; set; }
        [JsonProperty(PropertyName = "plane_direction_x")]
        public double? PlaneDirectionX { get; set; }
        [JsonProperty(PropertyName = "plane_direction_y")]
        public double? PlaneDirectionY { get; set; }
        [JsonProperty(PropertyName = "plane_direction_z")]
        public double? PlaneDirectionZ { get; set; }
        [JsonProperty(PropertyName = "plane_origin_x")]
        public double? PlaneOriginX { get; set; }
        [JsonProperty(PropertyName = "plane_origin_y")]
        public double? PlaneOriginY { get; set; }
        [JsonProperty(PropertyName = "plane_origin_z")]
        public double? PlaneOriginZ { get; set; }
        [JsonProperty(PropertyName = "revit_item_1_id")]
        public int? RevitItem1Id { get; set; }
        [JsonProperty(PropertyName = "revit_item_2_id")]
        public int? RevitItem2Id { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_1_id")]
        public int? RevitVertex1Id { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_1_x")]
        public double? RevitVertex1X { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_1_y")]
        public double? RevitVertex1Y { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_1_z")]
        public double? RevitVertex1Z { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_2_id")]
        public int? RevitVertex2Id { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_2_x")]
        public double? RevitVertex2X { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_2_y")]
        public double? RevitVertex2Y { get; set; }
        [JsonProperty(PropertyName = "revit_vertex_2_z")]
        public double? RevitVertex2Z { get; set; }
        [JsonProperty(PropertyName = "text_alignment")]
        public string TextAlignment { get; set; }

        public DimensionDefinition() { }

        public static void DeleteMany(List<int> ids)
        {
            // Duplicates are dropped before joining, so [3, 3, 7] becomes "3,7"; a null or empty
            // list gives an empty string and the route ends in "ids=" with no value.
            var mergedIds = ids == null || ids.Count == 0
                ? string.Empty
                : string.Join(",", ids.Distinct());

            var route = $"/api/dimension-definition/delete?ids={mergedIds}";

            // The request is sent by DimensionDefinition_Deletable as a PUT with an empty body
            // object, not as an HTTP DELETE.
            DimensionDefinition_Deletable.DeleteMany(route);
        }
        /// <summary>
        /// GetMany() with no arguments can only land here. A call with exactly one list argument
        /// resolves to the ids overload below, because C# prefers the candidate that needs no
        /// default values filled in.
        /// </summary>
        public static List<DimensionDefinition> GetMany(List<int> revitItemIds = null, List<int> drawingIds = null)
        {
            var route = $"/api/dimension-definition";

            // Null values are filtered out, so an absent or empty list adds no query parameter;
            // revitItemIds [5, 5] with no drawingIds sends only revit_item_ids=5.
            List<KeyValuePair<string, string>>
               routeParams = new Dictionary<string, string>()
               {
                    { "revit_item_ids", revitItemIds == null || revitItemIds.Count == 0 ? null : string.Join(",", revitItemIds.Distinct()) },
                    { "drawing_ids", drawingIds == null || drawingIds.Count == 0 ? null : string.Join(",", drawingIds.Distinct()) }
               }.Where(p => p.Value != null && p.Value != null).ToList();

            return ClientHelper.GetMany<DimensionDefinition>(route, null, routeParams.ToDictionary(p => p.Key, p => p.Value), client: BradeLiaFabRestClient.Instance.Client);
        }
        public static List<DimensionDefinition> GetMany(List<int> ids)
        {
            // A null or empty list requests the whole collection; otherwise the distinct ids go
            // into the path, so [2, 4, 2] gives /api/dimension-definition/2,4.
            var route = ids == null || ids.Count == 0
                ? $"/api/dimension-definition"
                : $"/api/dimension-definition/{string.Join(",", ids.Distinct())}";

            // The same distinct list is also passed as the ids query parameter, so a non-empty
            // list appears both in the path and in the query.
            List<KeyValuePair<string, string>>
               routeParams = new Dictionary<string, string>()
               {
                    { "ids", ids == null || ids.Count == 0 ? null : string.Join(",", ids.Distinct()) }
               }.Where(p => p.Value != null && p.Value != null).ToList();

            return ClientHelper.GetMany<DimensionDefinition>(route, null, routeParams.ToDictionary(p => p.Key, p => p.Value), client: BradeLiaFabRestClient.Instance.Client);
        }
        /// <summary>
        /// tolerance defaults to null here and is passed on explicitly, so the 0 default on
        /// DimensionDefinition_Postable.PostMany never applies to calls made through this method.
        /// </summary>
        public static List<DimensionDefinition> PostMany(List<DimensionDefinition> dimensionDefinitions, double? tolerance = default)
        {
            return DimensionDefinition_Postable.PostMany("/api/dimension-definition", dimensionDefinitions, tolerance);
        }
        /// <summary>
        /// Mirrors PostMany but sends through the puttable wrapper; tolerance again reaches the
        /// body as null unless the caller gives one.
        /// </summary>
        public static List<DimensionDefinition> PutMany(List<DimensionDefinition> dimensionDefinitions, double? tolerance = default)
        {
            return DimensionDefinition_Puttable.PutMany("/api/dimension-definition", dimensionDefinitions, tolerance);
        }
    }
}
