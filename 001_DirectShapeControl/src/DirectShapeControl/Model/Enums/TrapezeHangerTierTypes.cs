using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DirectShapeControl.Model.Enums
{
    [Serializable]
    [JsonConverter(typeof(TrapezeHangerTierTypesEnumConverter))]
    public enum TrapezeHangerTierTypes
    {
        [System.ComponentModel.Description("Strut")]
        Strut,
        [System.ComponentModel.Description("L-Angle")]
        LAngle,
        [System.ComponentModel.Description("Double Strut")]
        DoubleStrut,

    }

    internal class TrapezeHangerTierTypesEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// Legacy string values are mapped before falling back to the standard converter. Anything
        /// not listed, including the description text, goes to the base class, which parses enum
        /// names.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {

                string value = reader.Value.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    //only for backwards compatibility - thease are old Catalog values
                    if (value.Equals("P1000"))
                        return TrapezeHangerTierTypes.Strut;
                    if (value.Equals("L"))
                        return TrapezeHangerTierTypes.LAngle;
                    if (value.Equals("P1001"))
                        return TrapezeHangerTierTypes.DoubleStrut;

                    // Older files stored the sized descriptions, so these strings have to stay
                    // readable.
                    if (value.Equals("1-5/8\" Strut"))
                        return TrapezeHangerTierTypes.Strut;
                    if (value.Equals("1-5/8\" Double Strut"))
                        return TrapezeHangerTierTypes.DoubleStrut;
                }
            }
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
