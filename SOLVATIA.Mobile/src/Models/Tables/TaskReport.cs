using SOLVATIA.Mobile.Models.Common;
using SQLite;

namespace SOLVATIA.Mobile.Models.Tables
{
    /// <summary>
    /// Stored report of a task with counts of accepted and declined items.
    /// </summary>
    public class TaskReport : BaseModel
    {
        #region -- Public properties --

        public int AcceptedCount { get; set; }

        public int DeclinedCount { get; set; }

        public string PeriodicTaskId { get; set; }

        public double? PosPointsAmount { get; set; }

        public double? PointsAmount { get; set; }

        /// <summary>
        /// Navigation to the task object; SQLite-net maps only simple column types, so this needs
        /// its own loading and is left out of the table.
        /// </summary>
        [Ignore]
        public PeriodicTask PeriodicTask { get; set; }

        #endregion
    }
}
