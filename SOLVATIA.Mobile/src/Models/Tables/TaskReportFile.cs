/*
 * Report file record with a status, brand id, owning task report id and scan rejection reason, on
 * top of BaseModel.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;

namespace SOLVATIA.Mobile.Models.Tables
{
    public class TaskReportFile : BaseModel
    {
        #region -- Public properties --

        public TaskReportStatusType Status { get; set; }

        public string BrandId { get; set; }

        public string TaskReportId { get; set; }

        public ScanRejectionReasonType ScanRejectionReason { get; set; }

        #endregion
    }
}
