using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// View model for a task report's points summary: waits until the report has accepted or
    /// declined results, then opens their details. The scan report summary works the same way.
    /// </summary>
    public class PointsSummaryViewModel : ViewModelBase
    {
        private int taskCount;

        /// <summary>
        /// Sent items of the report: accepted plus declined.
        /// </summary>
        public int TaskCount
        {
            get => taskCount; set => SetProperty(ref taskCount, value);
        }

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

        private bool calculated;
        public bool Calculated
        {
            get => calculated; set => SetProperty(ref calculated, value);
        }

        public IAsyncCommand OpenAcceptedPointsDetailsCommand { get; }

        public IAsyncCommand OpenDeclinedPointsDetailsCommand { get; }

        public PointsSummaryViewModel() : base()
        {
            Calculated = true;
            OpenAcceptedPointsDetailsCommand = new AsyncCommand(() => OpenDetailsAsync("AcceptedPointsDetailsPage", TaskReport?.AcceptedCount ?? 0));
            OpenDeclinedPointsDetailsCommand = new AsyncCommand(() => OpenDetailsAsync("DeclinedPointsDetailsPage", TaskReport?.DeclinedCount ?? 0));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("TaskReport", out TaskReport taskReport))
            {
                TaskReport = taskReport;
                TaskCount = TaskReport.AcceptedCount + TaskReport.DeclinedCount;
            }

            if (parameters.TryGetValue("TaskType", out TaskType taskType))
            {
                TaskType = taskType;
            }

            Calculated = TaskCount > 0;

            // Not awaited; the polling continues after navigation and logs its own errors.
            RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            if (IsRunning || Calculated || string.IsNullOrEmpty(TaskReport?.Id))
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

                // Polls until counts appear or the page is destroyed.
                do
                {
                    var report = await ApiService.GetTaskReportAsync(TaskReport.Id);
                    if (report == null)
                    {
                        return;
                    }

                    TaskReport = report;
                    TaskCount = TaskReport.AcceptedCount + TaskReport.DeclinedCount;
                    Calculated = TaskCount > 0;
                    if (!Calculated)
                    {
                        await Task.Delay(Constants.PointsUpdateTimeoutInMs);
                    }
                } while (!Calculated && !CancellationToken.IsCancellationRequested);
            }
            catch (System.Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// Opens the details page when it has something to show; it reads the report, the task
        /// type and this page's name.
        /// </summary>
        private async Task OpenDetailsAsync(string pageName, int count)
        {
            if (TaskReport == null || count <= 0)
            {
                return;
            }

            try
            {
                ShowLoading();

                var navigationParameters = new NavigationParameters()
                {
                    { "TaskReport", TaskReport },
                    { "TaskType", TaskType },
                    { "PageName", "PointsSummaryPage" }
                };

                await NavigationService.TryNavigateModallyAsync(pageName, navigationParameters);
            }
            catch (System.Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                HideLoading();
            }
        }
    }
}
