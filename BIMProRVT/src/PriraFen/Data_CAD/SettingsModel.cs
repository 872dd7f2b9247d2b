/*
 * User settings for the server connection, kept as opt-in JSON: credentials, server choice and an
 * authentication flag. A new instance has Debug switched on and Version set to this class's
 * constant. Upgrade writes that constant back after older data has been read.
 */
using PriraFen.Controllers_CAD;
using Newtonsoft.Json;

namespace PriraFen.Data_CAD
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SettingsModel : BaseModel
    {
        private const int VERSION_NUMBER = 1;

        [JsonProperty]
        public bool Debug { get; set; }

        [JsonProperty]
        public string UserName { get; set; }

        [JsonProperty]
        public string Password { get; set; }

        [JsonProperty]
        public string Server { get; set; }

        /// <summary>
        /// Holds the choice between the demo and production server roots as a flag, separate from
        /// the Server text.
        /// </summary>
        [JsonProperty]
        public bool DemoServer { get; set; }

        [JsonProperty]
        public bool IsAuthenticated { get; set; }

        public SettingsModel()
        {
            Version = VERSION_NUMBER;
            // Debug starts as true, so it stays on unless it is set to false or read as false from
            // saved JSON.
            Debug = true;
        }

        public void Upgrade()
        {
            Version = VERSION_NUMBER;
        }

        internal void DebugMessage(string message)
        {
        }
    }
}
