/*
 * Contact profile as returned to clients: identity, verification, documents, app login data,
 * participation choices and league standing. Its enum properties use types marked with
 * NullStringEnumConverter, so they travel as member names.
 */
using SOLVATIA.Common.Enums;
using System;

namespace SOLVATIA.Common.Dto
{
    public class ContactResultDto
    {
        public string Id { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string InnNumber { get; set; }

        /// <summary>
        /// Serialized as a name such as "Verified", not as its number.
        /// </summary>
        public VerificationStatusType VerificationStatus { get; set; }

        public GenderType Gender { get; set; }

        public string PassportNumber { get; set; }

        /// <summary>
        /// Nullable, unlike AvailableBalanceTotal, which always has a value and defaults to 0.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public double AvailableBalanceTotal { get; set; }
        public string ParticipantProgramCode { get; set; }

        public bool? IsPersonalUsageDataConfirmed { get; set; }

        public bool? IsParticipationRulesConfirmed { get; set; }
        public string InnFileUrl { get; set; }
        public string PassportFile1Url { get; set; }
        public string PassportFile2Url { get; set; }

        public string PosId { get; set; }

        public bool? IsAdmin { get; set; }
        public string MobAppVersion { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public string MobAppPlatform { get; set; }

        public bool? DeclinedParticipationProgram { get; set; }
        /// <summary>
        /// A reason code that is always present; None (0) is its default value.
        /// </summary>
        public DeclineParticipationReasoncode DeclineParticipationReasoncode { get; set; }

        public string LigaStatusLeverRating { get; set; }

        public string LigaStatusId { get; set; }

        public double? StarsAmountCurrentQuarter { get; set; }
        public double? StarsAmountPreviousQuarter { get; set; }

        /// <summary>
        /// Nested league object; LigaStatusId and LigaStatusLeverRating above are separate flat
        /// strings.
        /// </summary>
        public LigaDto Liga { get; set; }
    }
}
