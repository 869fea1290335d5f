/*
 * Point operation record: name, amount, OperationType and string links to task, report, contact
 * and POS; PointGroup gathers these records.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;

namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --
    #endregion

    public class Point : BaseModel
    {
        #region -- Public properties --

        public string Name { get; set; }

        public double Amount { get; set; }

        public OperationType OperationType { get; set; }

        public string PeriodicTaskId { get; set; }

        public string TaskReportId { get; set; }

        public string ContactId { get; set; }

        public string PosId { get; set; }

        /// <summary>
        /// IsCorrection is nullable, so unset differs from false.
        /// </summary>
        public bool? IsCorrection { get; set; }


        #endregion
    }
}
