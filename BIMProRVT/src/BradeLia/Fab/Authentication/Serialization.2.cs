/*
 * Wraps Newtonsoft.Json so callers get a typed result from JSON of uncertain shape without
 * exceptions. Objects deserialize straight to T, and arrays deserialize to a list or array T.
 * Arrays aimed at a single T are unwrapped to their innermost last element. Failures are logged
 * and give default(T), or an empty list or array when T is one. Reading and writing use different
 * custom resolvers, and both skip reference loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BradeLia.Fab.Authentication
{
    internal class Serialization
    {
        private static JsonSerializerSettings getSettingsIgnoreAttributesAndReferenceLoops()
        {
            return new JsonSerializerSettings()
            {
                ContractResolver = new IgnoreJsonAttributesResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }
        private static JsonSerializerSettings getSettingsIgnoreConvertersAndReferenceLoops()
        {
            return new JsonSerializerSettings()
            {
                ContractResolver = new IgnoreConvertersResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }

        public static T DeserializeFromJson<T>(string json)
        {
            var result = default(T);

            // && binds tighter than ||, so this is true for any List<> type and for any array
            // type.
            var isPredictableInputType = typeof(T).IsGenericType && (typeof(T).GetGenericTypeDefinition() == typeof(List<>)) || (typeof(T).IsArray);

            try
            {
                var jToken = JToken.Parse(json);
                var data = jToken is JArray;
                var dataObj = jToken is JObject;

                // Scalar JSON such as 5 or "x" matches neither branch and leaves result at
                // default.
                if ((data && isPredictableInputType) || (dataObj))
                {
                    result = runDeserialization<T>(json, deserializeJson_AsType<T>);
                }
                if (data && (!isPredictableInputType))
                {
                    // Because the json will be an array containing an empty array and the previous deserialization will result in a CYCLIC Reference.
                    result = getLastDeserializedObject<T>(jToken);
                }
            }
            catch (Exception)
            {
                Log.Instance.Error($"There has been error in parsing the JSON or either there is mismatch between the requested Type {typeof(T)} /n and the parsed JSON /n {json}");
            }

            // List and array callers never get null: invalid JSON or a null result becomes an
            // empty collection.
            if (result == null && isPredictableInputType)
            {
                if (typeof(T).IsArray)
                {
                    return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0);
                }
                else if (typeof(T).IsGenericType && (typeof(T).GetGenericTypeDefinition() == typeof(List<>)))
                {
                    return (T)Activator.CreateInstance(typeof(T));
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the last element down, so [[{a},{b}]] yields {b}; an empty inner array stops the
        /// loop, so [[]] is deserialized from "[]".
        /// </summary>
        private static T getLastDeserializedObject<T>(JToken token)
        {
            while (token is JArray arr && arr.Count() >= 1)
                token = arr.LastOrDefault();

            return runDeserialization<T>(token.ToString(), deserializeJson_AsType<T>);
        }

        /// <summary>
        /// Any exception is logged and turned into default(T).
        /// </summary>
        private static T runDeserialization<T>(string json, Func<string, JsonSerializerSettings, T> deserializationFunction)
        {
            try
            {
                var settings = getSettingsIgnoreConvertersAndReferenceLoops();
                return deserializationFunction(json, settings);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return default(T);
        }

        private static T deserializeJson_AsType<T>(string _jsonString, JsonSerializerSettings settings) => JsonConvert.DeserializeObject<T>(_jsonString, settings);

        private static T deserializeJson_AsTypeArray<T>(string json, JsonSerializerSettings settings) => JsonConvert.DeserializeObject<List<T>>(json, settings).FirstOrDefault();

        public static string SerializeManyToJson<T>(List<T> serializables) => JsonConvert.SerializeObject(serializables, getSettingsIgnoreAttributesAndReferenceLoops());

        public static string SerializeOneToJson<T>(T serializable) => JsonConvert.SerializeObject(serializable, getSettingsIgnoreAttributesAndReferenceLoops());
    }
}
