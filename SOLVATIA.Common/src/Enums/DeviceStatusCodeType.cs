/*
 * Device status values, serialized by name through NullStringEnumConverter.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum DeviceStatusCodeType
    {
        None = 0,
        NumberEntered = 108550000,
        RegisteredByConsumer = 108550001
    }
}
