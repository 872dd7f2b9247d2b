/*
 * Serializing writes the value as it is, while deserializing hands back the property's existing
 * value, so marked properties are not filled from incoming JSON.
 */
using Newtonsoft.Json;
using System;

namespace IxviDex.Helpers
{
    public class IgnoreOnPostConverter : JsonConverter
    {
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
        /// Returning existingValue means a newly created object keeps its default for every
        /// property marked with this converter.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }
    }
}
