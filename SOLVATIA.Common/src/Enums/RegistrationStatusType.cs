/*
 * Registration states, serialized by name. A name matches whatever its case in the JSON, but
 * writing always uses the declared spelling.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum RegistrationStatusType
    {
        None = 0,
        NextWaveParticipant = 108550000,
        POSApprovedforNextWave = 108550001,
        NotVisited = 108550002,
        Candidate = 108550003,
        Registered = 108550004,
        Refused = 108550005,
        ParticipationCompleted = 108550006,
        DeclinedbyOrganizator = 108550007,
        StoppedbyJTIFF = 108550008
    }
}
