/*
 * Task summary with a status, task count, task id, point amounts and task type record.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;

namespace SOLVATIA.Mobile.Models
{
    public class TaskSummary
    {
        #region -- Public Properties --

        public string Id { get; set; }

        public TaskReportStatusType Status { get; set; }

        public int TasksAmount { get; set; }

        public string PeriodicTaskId { get; set; }

        public double? PosPointsAmount { get; set; }

        public double? PointsAmount { get; set; }

        /// <summary>
        /// Tables. is needed because the Enums using also brings in an enum TaskType, which makes
        /// plain TaskType ambiguous.
        /// </summary>
        public Tables.TaskType Type { get; set; }

        #endregion
    }
}
