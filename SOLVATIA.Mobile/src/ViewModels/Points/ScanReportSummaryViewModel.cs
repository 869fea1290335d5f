/*
 * Shows how many scan items of one task report were accepted and declined, and opens modal pages
 * that list either group. The report and task type arrive as navigation parameters. If the report
 * has no accepted or declined items yet, RefreshAsync polls the API for it until the total becomes
 * positive, pausing Constants.PointsUpdateTimeoutInMs after each request. Calculated records
 * whether that total is known and lets RefreshAsync return early. IsRunning stops a second poll or
 * navigation from starting while one is in progress.
 */
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    public class ScanReportSummaryViewModel : ViewModelBase
    {

        private int totalReports;
        public int TotalReports
        {
            get => totalReports; set => SetProperty(ref totalReports, value);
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


        /// <summary>
        /// True once AcceptedCount plus DeclinedCount is above zero; RefreshAsync polls only while
        /// it is false.
        /// </summary>
        private bool calculated;

        public bool Calculated
        {
            get => calculated; set => SetProperty(ref calculated, value);
        }


        public ScanReportSummaryViewModel() : base()
        {
            RefreshCommand = new AsyncCommand(RefreshAsync);

            // Starts true, so RefreshCommand does nothing until OnNavigatedTo has worked out the
            // total.
            Calculated = true;
            AcceptedPointsDetailsCommand = new AsyncCommand(AcceptedPointsDetailsAsync);
            DeclinedPointsDetailsCommand = new AsyncCommand(DeclinedPointsDetailsAsync);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("TaskReport", out TaskReport taskReport))
            {
                TaskReport = taskReport;
                // For example, 7 accepted and 2 declined give 9; a report with 0 and 0 gives 0 and
                // leads to polling.
                TotalReports = TaskReport.AcceptedCount + TaskReport.DeclinedCount;
            }

            if (parameters.TryGetValue("TaskType", out TaskType taskType))
            {
                TaskType = taskType;
            }

            // Without a TaskReport parameter, TotalReports keeps its value, which is 0 on first
            // arrival, so Calculated is false. RefreshAsync then stops at the empty Id check.
            Calculated = TotalReports > 0;

            // Started without awaiting, so navigation completes while polling may continue.
            RefreshAsync();
        }

        public IAsyncCommand RefreshCommand { get; set; }

        private async Task RefreshAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (Calculated)
            {
                return;
            }

            if (string.IsNullOrEmpty(TaskReport?.Id))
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

                // Each pass replaces TaskReport with the server's copy and always waits the delay,
                // even after the pass that finds a positive total. The loop ends only on a
                // positive total or on an exception, which is logged.
                do
                {
                    TaskReport = await ApiService.GetTaskReportAsync(TaskReport.Id);
                    TotalReports = TaskReport.AcceptedCount + TaskReport.DeclinedCount;
                    Calculated = TotalReports > 0;
                    await Task.Delay(Constants.PointsUpdateTimeoutInMs);
                } while (!Calculated);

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

        public IAsyncCommand AcceptedPointsDetailsCommand { get; set; }

        private async Task AcceptedPointsDetailsAsync()
        {
            if (TaskType == null)
            {
                return;
            }

            // The details pages list the codes of a scan report, so both detail commands open them
            // only for the scanning task types.
            if (TaskType.Type != Common.Enums.TaskType.Scanning && TaskType.Type != Common.Enums.TaskType.PlannedScanning)
            {
                return;
            }

            // With no accepted items there is nothing to list, so the tap is ignored.
            if (TaskReport.AcceptedCount <= 0)
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                NavigationParameters navigationParameters = new NavigationParameters()
                {
                    { "TaskReport", TaskReport },
                    { "TaskType", TaskType },
                    { "PageName", "ScanReportSummaryPage" }
                };

                // The details page receives the report, the task type and this page's name; the
                // loading indicator stays up until the navigation call returns.
                await NavigationService.TryNavigateModallyAsync("AcceptedPointsDetailsPage", navigationParameters);
            }
            catch (System.Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        public IAsyncCommand DeclinedPointsDetailsCommand { get; set; }

        private async Task DeclinedPointsDetailsAsync()
        {
            
            if (TaskType == null)
            {
                return;
            }

            if (TaskType.Type != Common.Enums.TaskType.Scanning && TaskType.Type != Common.Enums.TaskType.PlannedScanning)
            {
                return;
            }

            // Mirrors the accepted command, but checks DeclinedCount and opens the declined
            // details page.
            if (TaskReport.DeclinedCount <= 0)
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                NavigationParameters navigationParameters = new NavigationParameters()
                {
                    { "TaskReport", TaskReport },
                    { "TaskType", TaskType },
                    { "PageName", "ScanReportSummaryPage" }
                };

                await NavigationService.TryNavigateModallyAsync("DeclinedPointsDetailsPage", navigationParameters);
            }
            catch (System.Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

    }
}
