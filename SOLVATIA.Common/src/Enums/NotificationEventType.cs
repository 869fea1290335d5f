/*
 * Notification event kinds, serialized by name. Their numbers follow no order, and the converter
 * matches only names, so the order is irrelevant to JSON.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum NotificationEventType
    {
        None = 0,
        TaskStart = 93846,
        TaskEnd = 45372,
        TaskVerified = 35875,
        TaskNotVerified = 56275,
        SurveyStart = 43585,
        ITNsuccessfulverification = 22122,
        ITNunsuccessfulverification = 23123,
        Link = 108550000
    }
}
