/*
 * A flat drawing shape holding area, due date, ids and an integer on-hold flag, which
 * DrawingExtensions.AsDrawing_Simple fills from a full Drawing; each JSON key is fixed by its
 * attribute.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Simple
    {
        #region Instances

        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }

        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string DrawingName { get; set; }

        /// <summary>
        /// An int here, where Drawing uses bool?, so it holds 0 or 1 when built by
        /// AsDrawing_Simple.
        /// </summary>
        [JsonProperty(PropertyName = "on_hold")]
        public int? OnHold { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        #endregion
    }
}
