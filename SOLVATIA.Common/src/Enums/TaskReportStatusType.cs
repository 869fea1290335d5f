/*
 * Task report outcome, serialized by name, with None as 0.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum TaskReportStatusType
    {
        None = 0,
        Accepted = 1,
        Declined = 108550000
    }
}
