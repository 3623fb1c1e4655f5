/*
 * Newtonsoft converter for bool and bool? that accepts loose forms when reading and writes a plain
 * JSON boolean.
 */
using System;
using Newtonsoft.Json;

namespace SelfEvaluation.Helpers
{
    // reads the booleans the form builder posts: true/false, "true"/"false", "on"/"off", "yes"/"no", 1/0
    public class JsonBooleanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // Null gives null for bool? and false for bool.
                return objectType == typeof(bool?) ? (object)null : false;
            }

            if (reader.TokenType == JsonToken.Boolean)
            {
                return (bool)reader.Value;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                // Any nonzero integer is true, so 2 reads as true.
                return Convert.ToInt64(reader.Value) != 0;
            }

            // Other tokens are read through their text, trimmed and lowercased, so " YES " reads
            // as true.
            var text = (reader.Value ?? string.Empty).ToString().Trim().ToLowerInvariant();
            if (text == string.Empty)
            {
                // Blank text is treated like null.
                return objectType == typeof(bool?) ? (object)null : false;
            }

            // Unrecognised text such as "maybe" reads as false rather than failing.
            return text == "true" || text == "on" || text == "yes" || text == "1";
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
