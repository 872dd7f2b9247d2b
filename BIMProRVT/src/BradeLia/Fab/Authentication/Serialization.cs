/*
 * Converts JSON text to typed objects and back with Newtonsoft.Json, turning parse and
 * type-mismatch failures into logged defaults. DeserializeFromJson parses the text once to tell
 * arrays from objects. It then passes runDeserialization either the whole text or, when an array
 * is read as a single type, the array's last element; runDeserialization applies the
 * converter-ignoring settings. Callers asking for a List<> or an array get an empty collection
 * instead of null. Serializing uses a separate attribute-ignoring resolver, and both setting
 * builders skip reference loops instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Fab.Authentication
{
	internal class Serialization
	{
		#region Private Methods

		private static JsonSerializerSettings getSettingsIgnoreAttributesAndReferenceLoops()
		{
			return new JsonSerializerSettings
			{
				ContractResolver = new IgnoreJsonAttributesResolver(),
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			};
		}

		private static JsonSerializerSettings getSettingsIgnoreConvertersAndReferenceLoops()
		{
			return new JsonSerializerSettings
			{
				ContractResolver = new IgnoreConvertersResolver(),
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			};
		}
		#endregion Private Methods
		#region Public Methods

		public static T DeserializeFromJson<T>(string json)
		{
			var retObj = default(T);
			// Only List<> and arrays count here; any other collection type is treated as a single
			// object.
			var isTypeEnumerable = (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(List<>)) ||
                typeof(T).IsArray;
			try
			{
				JToken token = JToken.Parse(json);
				var isJsonArray = token is JArray;
				var isJsonObject = token is JObject;

				// Primitive tokens, such as a bare number, match neither branch and leave the
				// default.
				if (isJsonArray && isTypeEnumerable || isJsonObject)
				{
					retObj = runDeserialization<T>(json, deserializeJson_AsType<T>);
				}

				if (isJsonArray && !isTypeEnumerable)
				{
					// An array read as one object yields its last element, so [{"a":1},{"a":2}] is
					// deserialized from {"a":2}.
					retObj = getLastDeserializedObject<T>(token);
                }
			}
			catch (Exception)
			{
				BradeLia.Logging.Log.Instance.Error($"There has been error in parsing the JSON or either there is mismatch between the requested Type {typeof(T)} /n and the parsed JSON /n {json}");
			}

			// Only collection types get this fallback: a failed or null read of int[] returns a
			// zero-length array, and of List<string> a new empty list.
			if (retObj == null && isTypeEnumerable)
			{
				if (typeof(T).IsArray)
				{
					var arrayElementType = typeof(T).GetElementType();
					return (T)(object)Array.CreateInstance(arrayElementType, 0);
				}
				if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(List<>))
				{
					return (T)Activator.CreateInstance(typeof(T));
				}
			}

			return retObj;
		}

		private static T getLastDeserializedObject<T>(JToken token)
		{
			while (true)
			{
				// Descends through nested arrays by taking the last element each time, so
				// [[1],[2,3]] ends at 3; an empty array stops the descent and is deserialized as
				// it stands.
				if (!(token is JArray array)) break;
				if (array.Count() < 1) break;
				token = array.LastOrDefault();
			}

			return runDeserialization<T>(token.ToString(), deserializeJson_AsType<T>);
		}

		private static T runDeserialization<T>(string json, Func<string, JsonSerializerSettings, T> deserializationFunction)
		{
			try
			{
				var converterEnabledSettings = getSettingsIgnoreConvertersAndReferenceLoops();
				return deserializationFunction(json, converterEnabledSettings);
			}
			catch (Exception e)
			{
				BradeLia.Logging.Log.Instance.Error(e);
				return default(T);
			}
		}

		private static T deserializeJson_AsType<T>(string _jsonString, JsonSerializerSettings settings)
		{
			return JsonConvert.DeserializeObject<T>(_jsonString, settings);
		}

		private static T deserializeJson_AsTypeArray<T>(string json, JsonSerializerSettings settings)
		{
			return JsonConvert.DeserializeObject<List<T>>(json, settings).FirstOrDefault();
		}

		public static string SerializeManyToJson<T>(List<T> serializables)
		{
			return JsonConvert.SerializeObject(serializables, getSettingsIgnoreAttributesAndReferenceLoops());
		}

		public static string SerializeOneToJson<T>(T serializable)
		{
			return JsonConvert.SerializeObject(serializable, getSettingsIgnoreAttributesAndReferenceLoops());
		}

		#endregion
	}
}
