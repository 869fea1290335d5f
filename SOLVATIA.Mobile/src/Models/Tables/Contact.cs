/*
 * Contact record on top of BaseModel's Id primary key: name parts, INN and passport data with file
 * URLs, verification status, balance, program code and confirmation flags, POS link, app and login
 * details, decline reason, and Liga status fields.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;
using System;

namespace SOLVATIA.Mobile.Models.Tables
{
    public class Contact : BaseModel
    {
        #region -- Public properties --

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string InnNumber { get; set; }

        public VerificationStatusType VerificationStatus { get; set; }

        public GenderType Gender { get; set; }

        public string PassportNumber { get; set; }

        /// <summary>
        /// Birthday and LastLoginDate are DateTime?, while the inherited CreatedAt is
        /// DateTimeOffset?, so only CreatedAt keeps an offset.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public double AvailableBalanceTotal { get; set; }

        public string ParticipantProgramCode { get; set; }

        /// <summary>
        /// These confirmation flags are nullable, so unset stays apart from false; a test with ==
        /// true reads null as not confirmed.
        /// </summary>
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

        public DeclineParticipationReasoncode DeclineParticipationReasoncode { get; set; }
        
        public string LigaStatusLeverRating { get; set; }
        
        public string LigaStatusId { get; set; }
        
        /// <summary>
        /// The quarter star amounts are nullable, so a missing quarter is null rather than 0.
        /// </summary>
        public double? StarsAmountCurrentQuarter { get; set; }
        
        public double? StarsAmountPreviousQuarter { get; set; }

        public LigaType LigaStatusType { get; set; }

        #endregion
    }
}
