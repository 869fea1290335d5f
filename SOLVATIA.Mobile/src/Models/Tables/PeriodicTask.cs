/*
 * Periodic task record on top of BaseModel: texts and instructions, links to task type, POS,
 * contact and plan, optional start and end dates, status values, photo count bounds, point and
 * star amounts, brands to check, SKU count and a webform link.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;
using System;

namespace SOLVATIA.Mobile.Models.Tables
{
    public class PeriodicTask : BaseModel
    {
        #region -- Public properties --

        public string Name { get; set; }

        public string TaskDescriptionResult { get; set; }

        public string TaskInstructionTitle { get; set; }

        public string TaskInstruction { get; set; }

        /// <summary>
        /// These ids, like PlanId, are plain strings; sqlite-net creates no foreign keys, so links
        /// hold only by matching values.
        /// </summary>
        public string TaskTypeId { get; set; }

        public string PosId { get; set; }

        public string ContactId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public PeriodicTaskStatusType PeriodicStatus { get; set; }

        public ChatBotStatusType ChatBotStatus { get; set; }

        public int MaxPhotoCount { get; set; }

        public int MinPhotoCount { get; set; }

        /// <summary>
        /// Both point amounts are nullable, so no value stays distinct from zero points.
        /// </summary>
        public double? PosPointsAmount { get; set; }

        public double? PointsAmount { get; set; }

        public string PlanId { get; set; }

        public bool HasTaskReportFiles { get; set; }

        public string BrandsToCheck { get; set; }

        public int AgreedAmountofSKU { get; set; }

        public double? StarsPerActivity { get; set; }

        public string WebformLink { get; set; }
        #endregion
    }
}
