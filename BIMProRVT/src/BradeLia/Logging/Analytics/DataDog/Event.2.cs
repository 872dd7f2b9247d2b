/*
 * Plain data carrier for a Datadog event, with settable fields and no behaviour.
 */
namespace BradeLia.Logging.Analytics.DataDog
{
    /// <summary>
    /// Property names stay lowercase with underscores because serializers that use member names
    /// write them out exactly as declared.
    /// </summary>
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
    }
}
