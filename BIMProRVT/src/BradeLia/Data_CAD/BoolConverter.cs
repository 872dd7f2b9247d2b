/*
 * Newtonsoft.Json converter that turns loosely written flags into bool or bool? values. ReadJson
 * switches on the token type and sends strings to parse, which normalises the text and falls back
 * to reading it as a number. WriteJson only ever emits a JSON boolean or null.
 */
using Newtonsoft.Json;
using System;

namespace BradeLia.Data_CAD
{
    /// <summary>
    /// Reads a flag that the CAD side may write as a JSON boolean, a number (0 is false, anything
    /// else true) or a string ("true"/"false", "yes"/"no", "y"/"n", "1"/"0", any case); a null or
    /// empty value reads as false. Writes a plain JSON boolean.
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    // A null or undefined token gives null only when the target is bool?. A plain
                    // bool gets false rather than an exception.
                    return objectType == typeof(bool?) ? (object)null : false;
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Integer:
                    // Any nonzero integer reads as true, negative values included: -3 gives true
                    // and 0 gives false.
                    return Convert.ToInt64(reader.Value) != 0;
                case JsonToken.Float:
                    // A float is compared exactly with zero, so 0.0 gives false but 1e-300 gives
                    // true.
                    return Convert.ToDouble(reader.Value) != 0d;
                case JsonToken.String:
                    return parse((string)reader.Value, reader.Path);
                default:
                    // Arrays, objects and other token types are rejected, and the JSON path goes
                    // into the message.
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a boolean at '{reader.Path}'.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue((bool)value);
        }

        private static bool parse(string text, string path)
        {
            // Trimming and invariant lowercasing let " YES " match "yes" whatever the current
            // culture is.
            var value = text?.Trim().ToLowerInvariant();
            switch (value)
            {
                case null:
                case "":
                case "0":
                case "false":
                case "no":
                case "n":
                    return false;
                case "1":
                case "true":
                case "yes":
                case "y":
                    return true;
            }
            // Text outside the word list is tried as an invariant-culture number, so "2.5" gives
            // true and "0.0" gives false.
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number))
                return number != 0d;
            // The message quotes the original, untrimmed text.
            throw new JsonSerializationException($"'{text}' is not a boolean at '{path}'.");
        }
    }
}
