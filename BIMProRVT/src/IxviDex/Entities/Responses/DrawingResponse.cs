/*
 * Maps a drawing returned by the API and converts it into the two in-process shapes, a full
 * DrawingDataMessage or a slimmer DrawingResponseDataMessage.
 */
using IxviDex.Entities.Messages.DataMessages.Responses;
using Newtonsoft.Json;

namespace IxviDex.Entities.Responses
{
    public class DrawingResponse
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        /// <summary>
        /// Holds the string "NULL" only when the JSON has no "area" key. An explicit JSON null
        /// still sets it to null.
        /// </summary>
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; } = "NULL";

        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "original_name")]
        public string OriginalName { get; set; }

        /// <summary>
        /// Copies every field and moves Name into DrawingName.
        /// </summary>
        public DrawingDataMessage AsDrawingInfo()
        {
            return new DrawingDataMessage()
            {
                Id = Id,
                Area = Area,
                DueDate = DueDate,
                JobId = JobId,
                PackageId = PackageId,
                DrawingName = Name,
                OriginalName = OriginalName,
            };
        }

        /// <summary>
        /// Keeps only id, original name, package id and name, so area, due date and job id are
        /// dropped.
        /// </summary>
        public DrawingResponseDataMessage AsDrawingResponse()
        {
            return new DrawingResponseDataMessage(Id, OriginalName, PackageId, Name);
        }
    }
}
