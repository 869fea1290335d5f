/*
 * Reasons a scan was rejected, serialized by name through NullStringEnumConverter.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum ScanRejectionReasonType
    {
        None = 0,
        BrandOutOfTask = 108550000,
        DuplicateQRCode = 108550001,
        UnknownQRCode = 108550002,
        ScanLimitExceeded = 108550003
    }
}
