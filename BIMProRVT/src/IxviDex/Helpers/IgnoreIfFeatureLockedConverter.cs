/*
 * A Newtonsoft converter that keeps the FeatureLocks value passed through the attribute that
 * applies it. Writing emits the value unchanged, and reading returns the property's existing
 * value, leaving out the value in the JSON.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;

namespace IxviDex.Helpers
{
    public class IgnoreIfFeatureLockedConverter : JsonConverter
    {
        public FeatureLocks FeatureLock { get; set; }
        public IgnoreIfFeatureLockedConverter(FeatureLocks featureLock)
        {
            FeatureLock = featureLock;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }

        public override bool CanRead => true;

        /// <summary>
        /// Because existingValue is returned, a deserialized EndTypeId keeps whatever it held
        /// before the read rather than the incoming value.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }
    }
}
