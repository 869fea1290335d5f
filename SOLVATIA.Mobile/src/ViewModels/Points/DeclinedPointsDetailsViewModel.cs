using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// View model for the declined files of one task report, grouped by rejection reason.
    /// </summary>
    public class DeclinedPointsDetailsViewModel : ViewModelBase
    {
        private TaskReport taskReport;
        public TaskReport TaskReport
        {
            get => taskReport; set => SetProperty(ref taskReport, value);
        }

        private TaskType taskType;
        public TaskType TaskType
        {
            get => taskType; set => SetProperty(ref taskType, value);
        }

        private string prevPage;

        /// <summary>
        /// Name of the summary page that opened this one; the page picks its title by it.
        /// </summary>
        public string PrevPage
        {
            get => prevPage; set => SetProperty(ref prevPage, value);
        }

        private int totalScans;

        /// <summary>
        /// Accepted plus declined files of the report, e.g. 7 + 3 = 10.
        /// </summary>
        public int TotalScans
        {
            get => totalScans; set => SetProperty(ref totalScans, value);
        }

        public ObservableCollection<TaskReportFileElementGroup> Items { get; }

        public IAsyncCommand GoBackCommand { get; }

        public DeclinedPointsDetailsViewModel() : base()
        {
            Items = new ObservableCollection<TaskReportFileElementGroup>();

            GoBackCommand = new AsyncCommand(() => NavigationService.TryNavigateModallyBackAsync());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("TaskReport", out TaskReport taskReport))
            {
                TaskReport = taskReport;
                TotalScans = TaskReport.AcceptedCount + TaskReport.DeclinedCount;
            }

            if (parameters.TryGetValue("TaskType", out TaskType taskType))
            {
                TaskType = taskType;
            }

            // Set after TaskReport, because the page sets its title when PrevPage changes.
            if (parameters.TryGetValue("PageName", out string pageName))
            {
                PrevPage = pageName;
            }

            // Not awaited; failures are logged inside RefreshAsync.
            RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            if (IsRunning || string.IsNullOrEmpty(TaskReport?.Id))
            {
                return;
            }

            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                Items.Clear();

                var elements = await TaskReportFileElement.LoadAsync(ApiService, TaskReport.Id, TaskReportStatusType.Declined);

                // Groups keep the order in which their reason first appears.
                Items.AddRange(elements
                    .GroupBy(x => x.RejectionReason)
                    .Select(g => new TaskReportFileElementGroup(g.Key, g)));
            }
            catch (Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                IsRunning = false;
            }
        }
    }
}
