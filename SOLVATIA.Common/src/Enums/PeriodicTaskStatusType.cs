/*
 * Periodic task states, serialized by name. Created (1) and Canceled (2) sit outside the range
 * used by the other members.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum PeriodicTaskStatusType
    {
        None = 0,
        Created = 1,
        OnVerification = 108550000,
        Verified = 108550001,
        NotVerified = 108550002,
        Completed = 108550003,
        ExecutedByAnotherMemberOfPOS = 108550004,
        Canceled = 2
    }
}
