/*
 * Mixpanel payload serialized as "event" and "properties". The event name is read from Properties,
 * so null properties give a null event name.
 */
using BradeLia.Logging.Analytics.DataDog;
using Newtonsoft.Json;

namespace BradeLia.Logging.Analytics
{
	public class MixPanelEvent : IDataDogObject
	{
		[JsonProperty(PropertyName = "event")]
		public string EventName => Properties?.EventName;

		[JsonProperty(PropertyName = "properties")]
		public MixPanelProperties Properties { get; set; }

        public MixPanelEvent(MixPanelProperties properties)
        {
            Properties = properties;
        }
    }
}
