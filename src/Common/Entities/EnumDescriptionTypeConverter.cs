/*
 * Newtonsoft converter for enum members, nullable ones included: it writes the numeric value and
 * reads null, a name or a number.
 */
using System;
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Entities
{
    /// <summary>
    /// Sends an enum as its number and reads it from a number or from its name.
    /// </summary>
    public class EnumDescriptionTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(Convert.ToInt32(value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            // Null becomes the zero value of a plain enum and null for a nullable one.
            if (reader.TokenType == JsonToken.Null)
                return enumType == objectType ? Activator.CreateInstance(enumType) : null;
            // Names match ignoring case; an unknown name makes Enum.Parse throw.
            if (reader.TokenType == JsonToken.String)
                return Enum.Parse(enumType, (string)reader.Value, true);
            // Enum.ToObject also accepts numbers that name no member.
            return Enum.ToObject(enumType, Convert.ToInt32(reader.Value));
        }
    }
}
