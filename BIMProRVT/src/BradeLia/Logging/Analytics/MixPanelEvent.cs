/*
 * Wraps MixPanelProperties as a MixPanel event. The "event" name is read from the properties and
 * is null when they are null.
 */
using BradeLia.Logging.Analytics.DataDog;
using Newtonsoft.Json;

namespace BradeLia.Logging.Analytics
{
    public class MixPanelEvent : IDataDogObject
    {
        [JsonProperty("event")]
        public string EventName => Properties?.EventName;

        [JsonProperty("properties")]
        public MixPanelProperties Properties { get; set; }


        public MixPanelEvent(MixPanelProperties properties)
        {
            Properties = properties;
        }
    }
}
