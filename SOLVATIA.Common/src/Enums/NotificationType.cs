/*
 * Notification kinds, serialized by name through NullStringEnumConverter.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum NotificationType
    {
        None = 0,
        Pushnotifications = 108550000,
        News = 108550001
    }
}
