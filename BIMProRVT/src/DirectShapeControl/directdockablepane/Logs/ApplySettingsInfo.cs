/*
 * Holds the counts and element ids of hangers that did or did not take applied settings,
 * serialized under the JsonProperty names inside ApplySettingsEventHandler. The counts and the id
 * lists are separate properties, and this class does not keep them in step.
 */
namespace DirectShapeControl.DirectDockablePane.Logs
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ApplySettingsInfo
    {
        [JsonProperty("Success Count")]
        public int Success { get; set; }

        [JsonProperty("Fail Count")]
        public int Error { get; set; }

        [JsonProperty("Updated")]
        public List<int> SuccessIds { get; set; }

        [JsonProperty("Failed")]
        public List<int> ErrorIds { get; set; }

        public ApplySettingsInfo()
        {
            Success = 0;
            Error = 0;
            SuccessIds = new List<int>();
            ErrorIds = new List<int>();
        }
    }
}
