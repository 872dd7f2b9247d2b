/*
 * These are Json.NET converters for reading hanger placement rule lists. PlacementRuleConverter
 * loads a JSON array into HangerPlacementRulesModel items through a serializer carrying
 * SingleOrArrayConverter for HangerPlacementParametersRules, so a list field holding either one
 * object or an array reads as a list. It then walks every condition reached through the nested
 * rule collections and rewrites legacy hanger type strings to current names. Writing hands the
 * value straight to the supplied serializer.
 */
using DirectShapeControl.Model.Rules;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils
{
    public class SingleOrArrayConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(List<T>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            else
            {
                JToken token = JToken.Load(reader);
                // An array token is read whole as the list.
                if (token.Type == JTokenType.Array)
                {
                    return token.ToObject<List<T>>();
                }
                else if (token.Type == JTokenType.Null)
                {
                    return null;
                }
                else if (token.Type == JTokenType.Undefined)
                {
                    return null;
                }
                else
                {
                    // Any other token is read as one T and wrapped, so {"x":1} becomes a one-item
                    // list; if that read gives null, the result is an empty list rather than null.
                    T ruleParameter = token.ToObject<T>();
                    return ruleParameter != null
                        ? new List<T> { ruleParameter }
                        : new List<T>();
                }
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    public class PlacementRuleConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<HangerPlacementRulesModel>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A new serializer is built instead of the passed one, so only SingleOrArrayConverter
            // applies here. JArray.Load throws unless the current token is an array.
            var jsonRuleItems = JArray.Load(reader).ToObject<List<HangerPlacementRulesModel>>(JsonSerializer.Create(new JsonSerializerSettings()
            {
                Converters = new List<JsonConverter>
                {
                    new SingleOrArrayConverter<HangerPlacementParametersRules>()
                },
            }));

            // The nested collections are flattened level by level, down to the condition items
            // held in each Conditions entry's Value.
            jsonRuleItems.SelectMany(rule => rule.HangerPlacementRules)
            .SelectMany(hangerPlacementRule => hangerPlacementRule.Conditions)
            .SelectMany(conditions => conditions.Value)
            .ToList()
            .ForEach((HangerPlacementRulesCondition condition) =>
            {
                condition.HangerType = UpdateStringHangerType(condition.HangerType);
            });
            return jsonRuleItems;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        /// <summary>
        /// Legacy codes map to current names, for example "P1001" becomes "Double Strut". Unmatched
        /// values, including null, fall to default and are returned unchanged.
        /// </summary>
        private string UpdateStringHangerType(string oldHangerType)
        {
            switch(oldHangerType)
            {
                case "J": return "J-Hanger";
                case "P1000": return "Strut";
                case "P1001": return "Double Strut";
                case "L": return "L-Angle";
                case "1-5/8\" Strut": return "Strut";
                case "1-5/8\" Double Strut": return "Double Strut";
                default: return oldHangerType;
            }
        }
    }
}
