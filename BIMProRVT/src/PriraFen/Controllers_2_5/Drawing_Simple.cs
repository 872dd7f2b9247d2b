/*
 * Reduced drawing record used as the JSON payload when drawings are posted, with snake_case field
 * names and nullable numbers so unset values can stay empty.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Simple
    {
        /// <summary>
        /// Defaults to the four-letter text "NULL", not a null reference, so an unset area is still
        /// sent as a string.
        /// </summary>
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; } = "NULL";
        /// <summary>
        /// due_date and on_hold are carried as nullable integers, not as a date type or a bool.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }
        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }
        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName { get; set; }
        [JsonProperty(PropertyName = "on_hold")]
        public int? OnHold{ get; set; }
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }
        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        public Drawing_Simple()
        {

        }
    }
}
