/*
 * Holds the results of a hanger fix run for the fix log event. IsCanceled and IsFailed are
 * JsonIgnore, so only the two counts reach the serialized log.
 */
namespace DirectShapeControl.DirectDockablePane.Logs
{
    using Newtonsoft.Json;

    public class FixHangersInfo
    {
        [JsonProperty("Success Count")]
        public int Success { get; set; }

        [JsonProperty("Fail Count")]
        public int Error { get; set; }

        [JsonIgnore]
        public bool IsCanceled { get; set; }

        [JsonIgnore]
        public bool IsFailed { get; set; }

        public FixHangersInfo()
        {
            Success = 0;
            Error = 0;
            IsCanceled = false;
            IsFailed = false;
        }
    }
}
