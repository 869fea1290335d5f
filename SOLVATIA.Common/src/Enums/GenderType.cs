/*
 * Gender values, serialized by name, with None as 0.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum GenderType
    {
        None = 0,
        Male = 1,
        Female = 2
    }
}
