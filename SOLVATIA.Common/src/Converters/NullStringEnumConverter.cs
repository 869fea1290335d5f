/*
 * Newtonsoft.Json converter for enums and nullable enums that writes member names as strings and
 * reads them back by name. On reading it returns null instead of throwing in three cases: a
 * non-string token for a nullable enum, empty text, and text that names no member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Linq;

namespace SOLVATIA.Common.Converters
{
    public class NullStringEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// Used when the reader has no value. No enum member is named "0", so a null token on a
        /// non-nullable enum ends in the no-match null return.
        /// </summary>
        public const string DefaultEnumNullValue = "0";

        public override bool CanConvert(Type objectType)
        {
            // Unwraps Nullable<T>, so both LigaType and LigaType? are accepted, and types that are
            // not enums are refused.
            var t = IsNullableType(objectType)
                ? Nullable.GetUnderlyingType(objectType)
                : objectType;

            return t != null && t.IsEnum;
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            var names = Enum.GetNames(enumType ?? throw new InvalidOperationException());

            // For a nullable enum, any non-string token, such as null or a number, yields null
            // without its value being read.
            if (reader.TokenType != JsonToken.String && isNullable)
            {
                return null;
            }

            // Value is the raw token value, so a number token becomes its digits as text here.
            var enumText = reader.Value?.ToString() ?? DefaultEnumNullValue;
            if (string.IsNullOrEmpty(enumText))
            {
                return null;
            }

            // The comparison ignores case, so "gold" and "GOLD" both give LigaType.Gold. Numeric
            // text such as "108550000" matches nothing, because only names are compared.
            var matchedName = names.FirstOrDefault(e => string.Equals(e, enumText, StringComparison.OrdinalIgnoreCase));
            if (matchedName == null)
            {
                return null;
            }

            return Enum.Parse(enumType, matchedName);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Enum.ToString writes the member name, such as Gold; a value with no defined name
            // comes out as its digits.
            writer.WriteValue(value.ToString());
        }

        public override bool CanWrite => true;

        private static bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
