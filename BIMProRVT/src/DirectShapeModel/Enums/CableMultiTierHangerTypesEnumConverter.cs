/*
 * JSON enum converter that reads the string "StrutLock" as CableMultiTierHangerTypes.DEFAULT.
 * Every other token, including other strings, goes to the standard string-enum reading.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DirectShapeModel.Enums
{
	internal class CableMultiTierHangerTypesEnumConverter : StringEnumConverter
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.String)
			{
				string tokenString = reader.Value.ToString();
				// The match is exact and case-sensitive, so "strutlock" falls through to the base
				// converter.
				if (!string.IsNullOrEmpty(tokenString) && tokenString.Equals("StrutLock"))
				{
					return CableMultiTierHangerTypes.DEFAULT;
				}
			}
			return base.ReadJson(reader, objectType, existingValue, serializer);
		}
	}
}
