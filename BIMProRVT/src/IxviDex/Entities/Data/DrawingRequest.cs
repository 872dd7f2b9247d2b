/*
 * Builds a JSON drawing request from a DrawingDataMessage, copying seven of its fields under
 * snake_case keys; Id, OriginalName and PdfPath are not carried.
 */
using Newtonsoft.Json;

namespace IxviDex.Entities.Data
{
    public class DrawingRequest
    {
        /// <summary>
        /// Defaults to the text NULL rather than a null reference, but GetRequest always replaces
        /// it with the message's Area.
        /// </summary>
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; } = "NULL";
        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }
        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }
        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName { get; set; }
        [JsonProperty(PropertyName = "on_hold")]
        public int? OnHold { get; set; }
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }
        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        /// <summary>
        /// Copies values as they are, so a null Area on the message yields null here; a null
        /// message throws NullReferenceException.
        /// </summary>
        public static DrawingRequest GetRequest(DrawingDataMessage drawingDataMessage)
        {
            return new DrawingRequest()
            {
                Area = drawingDataMessage.Area,
                DueDate = drawingDataMessage.DueDate,
                JobId = drawingDataMessage.JobId,
                DrawingName = drawingDataMessage.DrawingName,
                OnHold = drawingDataMessage.OnHold,
                PackageId = drawingDataMessage.PackageId,
                WorkFlowId = drawingDataMessage.WorkFlowId
            };
        }
    }
}
