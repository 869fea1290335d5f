using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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

        /// <summary>
        /// Why the file was declined; None for accepted files.
        /// </summary>
        public ScanRejectionReasonType RejectionReason { get; set; }

        /// <summary>
        /// Reads the report's files with the given status, oldest first, numbered from 1, with the
        /// brand names from the stored brands. A file whose brand is unknown keeps an empty name.
        /// </summary>
        public static async Task<List<TaskReportFileElement>> LoadAsync(IJTIApiService apiService, string taskReportId, TaskReportStatusType status)
        {
            var files = await apiService.GetTaskReportFileItemsAsync(taskReportId) ?? new List<TaskReportFile>();
            var brands = await apiService.GetBrandItemsAsync() ?? new List<Brand>();

            return files
                .Where(x => x.Status == status)
                .OrderBy(x => x.CreatedAt)
                .Select((x, i) => new TaskReportFileElement
                {
                    Index = i + 1,
                    BrandName = brands.FirstOrDefault(b => b.Id == x.BrandId)?.Name ?? string.Empty,
                    TaskReportFile = x,
                    RejectionReason = x.ScanRejectionReason
                })
                .ToList();
        }
    }
}
