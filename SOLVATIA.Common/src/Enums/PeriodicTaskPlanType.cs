/*
 * Manual or automatic task planning, serialized by name.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum PeriodicTaskPlanType
    {
        None = 0,
        Manual = 108550000,
        Auto = 108550001
    }
}
