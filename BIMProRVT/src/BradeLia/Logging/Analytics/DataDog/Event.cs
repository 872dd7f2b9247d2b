/*
 * A plain property bag for an event payload. Its lowercase snake-case property names are kept as
 * written, so a serializer that uses property names emits them unchanged. When unset,
 * related_event_id is 0 and tags is null.
 */
using BradeLia.Common;
using System.Net.Http;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class Event : IDataDogObject
    {
        public string title { get; set; }
        public string text { get; set; }
        public string aggregation_key { get; set; }
        public string alert_type { get; set; }
        public string device_name { get; set; }
        public string host { get; set; }
        public string priority { get; set; }
        public int related_event_id { get; set; }
        public string source_type_name { get; set; }
        public string[] tags { get; set; }

        public Event()
        {
        }
    }
}
