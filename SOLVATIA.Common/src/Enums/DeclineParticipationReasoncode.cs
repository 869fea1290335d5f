/*
 * Reasons for declining participation. The converter reads and writes names, so renaming a member
 * changes its JSON text.
 */
using SOLVATIA.Common.Converters;
using Newtonsoft.Json;

namespace SOLVATIA.Common.Enums
{
    [JsonConverter(typeof(NullStringEnumConverter))]
    public enum DeclineParticipationReasoncode
    {
        /// <summary>
        /// Default value of the non-nullable property in ContactResultDto.
        /// </summary>
        None = 0,
        NotWorkWithCategory = 108550000,
        ChangedWorkPlace = 108550001,
        ComplexMechanics = 108550002,
        SmallRewardAmount = 108550003,
        Other = 108550004
    }
}
