using SOLVATIA.Common.Enums;
using System.Collections.Generic;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// Declined files that share one rejection reason; the list shows the reason below the group.
    /// </summary>
    public class TaskReportFileElementGroup : List<TaskReportFileElement>
    {
        public ScanRejectionReasonType RejectionReason { get; private set; }

        /// <summary>
        /// The base constructor copies the given elements; a null list throws.
        /// </summary>
        public TaskReportFileElementGroup(ScanRejectionReasonType rejectionReason, IEnumerable<TaskReportFileElement> elements)
            : base(elements)
        {
            RejectionReason = rejectionReason;
        }
    }
}
