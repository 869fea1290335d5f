using SOLVATIA.Mobile.Models.Tables;
using System;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// Pairs a task report file with a brand name and a position index.
    /// </summary>
    public class TaskReportFileElement
    {
        public int Index { get; set; }

        public string BrandName { get; set; }

        public TaskReportFile TaskReportFile { get; set; }
    }
}
