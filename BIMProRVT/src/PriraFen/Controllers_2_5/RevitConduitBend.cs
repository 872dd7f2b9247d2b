/*
 * Represents one conduit bend tied to a Revit item and pushes batches of them to the conduit-bends
 * endpoint. PostMany hands the list to RevitConduitBend_Postable, which wraps it with an
 * ignore-revisions flag. PostMany then flattens the server's created, updated and not-modified
 * groups back into one list of bends.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RevitConduitBend
    {
        /// <summary>
        /// Id goes through IgnoreOnPostConverter rather than default handling.
        /// RevitConduitBend_Postable uses the same converter on the fields the server fills in.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public Int32? Id { get; set; }
        [JsonProperty(PropertyName = "pre_spooling_data_id")]
        public Int32? PreSpoolingId { get; set; }
        [JsonProperty(PropertyName = "revit_item_id")]
        public Int32? RevitItemId { get; set; }
        [JsonProperty(PropertyName = "type_id")]
        public Int32? TypeId { get; set; }
        [JsonProperty(PropertyName = "bend_angle_1")]
        public Double? BendAngle_1 { get; set; }
        /// <summary>
        /// Getter only and fixed at 0, so bend_angle_2 is always written as 0 and any incoming
        /// value is dropped. BendDimF and BendDimG below follow the same pattern.
        /// </summary>
        [JsonProperty(PropertyName = "bend_angle_2")]
        public Double? BendAngle_2 { get { return 0; } }
        [JsonProperty(PropertyName = "bend_deduct")]
        public Double? BendDeduct { get; set; }
        [JsonProperty(PropertyName = "bend_dim_a")]
        public Double? BendDimA { get; set; }
        [JsonProperty(PropertyName = "bend_dim_b")]
        public Double? BendDimB { get; set; }
        [JsonProperty(PropertyName = "bend_dim_c")]
        public Double? BendDimC { get; set; }
        [JsonProperty(PropertyName = "bend_dim_d")]
        public Double? BendDimD { get; set; }
        [JsonProperty(PropertyName = "bend_dim_e")]
        public Double? BendDimE { get; set; }
        [JsonProperty(PropertyName = "bend_dim_f")]
        public Double? BendDimF { get { return 0; } }
        [JsonProperty(PropertyName = "bend_dim_g")]
        public Double? BendDimG { get { return 0; } }
        [JsonProperty(PropertyName = "bend_mark_1")]
        public Double? BendMark1 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_2")]
        public Double? BendMark2 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_3")]
        public Double? BendMark3 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_4")]
        public Double? BendMark4 { get; set; }
        [JsonProperty(PropertyName = "bend_bender_type")]
        public String BendBenderType { get; set; }

        /// <summary>
        /// A null response gives an empty list. Otherwise the result is ordered created, then
        /// updated, then not modified: groups of 2, 1 and 3 entries give 6 bends with the created
        /// ones first. Bends the server leaves out of all three groups do not appear in the result.
        /// </summary>
        public static List<RevitConduitBend> PostMany(List<RevitConduitBend> revitConduitBends, Boolean ignoreRevisions)
        {
            RevitConduitBend_Postable response = RevitConduitBend_Postable.PostOne("/api/revit-items/conduit-bends", revitConduitBends, ignoreRevisions);
            return response is null
                ? new List<RevitConduitBend>()
                : response.Created.Concat(response.Updated).Concat(response.NotModified).ToList();
        }
    }
}
