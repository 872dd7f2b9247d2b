/*
 * Trapeze tier kinds, their string names, and a JSON converter that reads them. The enum is tagged
 * with the converter, so Json.NET deserializes it through ReadJson, which maps legacy catalog
 * strings to members before falling back to StringEnumConverter's usual parsing.
 */
using System.ComponentModel;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DirectShapeControl.Model.Enums
{
    [JsonConverter(typeof(TrapezeHangerTierTypesEnumConverter))]
    public enum TrapezeHangerTierTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,

        [Description("Strut")]
        Strut = 0,

        /// <summary>
        /// LAngle is implicitly 1 and DoubleStrut jumps to 3, leaving 2 unused. StrongBack then
        /// follows as 4.
        /// </summary>
        [Description("L-Angle")]
        LAngle,
        
        [Description("Double Strut")]
        DoubleStrut = 3,

        [Description("Strong Back Strut")]
        StrongBack
    }

    public static class TrapezeHangerTierTypes_String
    {
        /// <summary>
        /// Obsolete applies to this whole declaration, so all five legacy constants carry it. They
        /// match the strings that ReadJson still accepts.
        /// </summary>
        [System.Obsolete]public const string
            P1000 = "P1000",
            L = "L",
            P1001 = "P1001",

            DEFAULT_STRUT = "1-5/8\" Strut",
            DEFAULT_DOUBLE_STRUT = "1-5/8\" Double Strut";

        public const string
            Strut = "Strut",
            LAngle = "L-Angle",
            DoubleStrut = "Double Strut",
            StrongBack = "Strong Back Strut";
    }

    internal class TrapezeHangerTierTypesEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only string tokens get the legacy mapping. Numbers, nulls and other tokens go
            // straight to the base converter.
            if (reader.TokenType == JsonToken.String)
            {

                string value = reader.Value.ToString();
                // Empty strings skip the table and are left to the base converter.
                if (!string.IsNullOrEmpty(value))
                {
                    //only for backwards compatibility - thease are old Catalog values
                    if (value.Equals("P1000"))
                        return TrapezeHangerTierTypes.Strut;
                    if (value.Equals("L"))
                        return TrapezeHangerTierTypes.LAngle;
                    if (value.Equals("P1001"))
                        return TrapezeHangerTierTypes.DoubleStrut;

                    // For example, "1-5/8\" Strut" yields Strut, just as "P1000" does. Equals here
                    // is exact and case-sensitive, so "p1000" falls through.
                    if (value.Equals("1-5/8\" Strut"))
                        return TrapezeHangerTierTypes.Strut;
                    if (value.Equals("1-5/8\" Double Strut"))
                        return TrapezeHangerTierTypes.DoubleStrut;
                }
            }
            // Reached for non-string tokens and unmatched strings, where the base class parses
            // member names or numbers.
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
