/*
 * League tiers, serialized by name; None is the default.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum LigaType
    {
        None = 0,
        Diamond = 108550000,
        Gold = 108550001,
        Silver = 108550002,
        Bronze = 108550003
    }
}
