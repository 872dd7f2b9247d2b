/*
 * Reads a JSON object into a new T one property at a time, matching JSON keys to T's public
 * property names without regard to case. A value that throws JsonSerializationException while
 * converting is skipped, so that property keeps its default and the rest still load. A value that
 * converts to null is not assigned either. Writing is turned off through CanWrite.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DirectShapeManagement.Models
{
    internal class SafeJsonConverter<T> : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Newtonsoft serializes these objects its usual way and does not call
        /// WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            JObject obj = JObject.Load(reader);
            // This needs a public parameterless constructor on T. Properties missing from the JSON
            // keep the values that constructor gives them.
            var deserialized = Activator.CreateInstance<T>();

            foreach (var prop in typeof(T).GetProperties())
            {
                if (obj.TryGetValue(prop.Name, StringComparison.OrdinalIgnoreCase, out JToken? token))
                {
                    try
                    {
#pragma warning disable CS8600
                        object converted = token.ToObject(prop.PropertyType, serializer);
#pragma warning restore CS8600
                        if (converted != null)
                        {
                            prop.SetValue(deserialized, converted);
                        }
                    }
                    catch (JsonSerializationException)
                    {
#pragma warning disable
                        continue;
#pragma warning restore
                    }
                }
            }

            return deserialized;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

    }
}
