/*
 * Verification states, serialized by name; None is the default.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum VerificationStatusType
    {
        None = 0,
        Verified = 108550000,
        NotVerified = 108550001,
        InProgress = 108550002
    }
}
