/*
 * Backs the page shown after a scan report is sent. It receives the periodic task and the report
 * id through navigation. It offers three ways on: open the report's result, go back to keep
 * scanning the same task, or go back with ForceRefresh set. Opening the result fetches the report
 * from ApiService, finds the task type in the local SQLite table by the task's TaskTypeId, and
 * picks the summary page from that type. The three commands share IsRunning, so only one runs at a
 * time.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using static SOLVATIA.Mobile.Extensions.NavigationServiceExtensions;
using Enums = SOLVATIA.Common.Enums;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class ScanningSentPageViewModel : ViewModelBase
    {
        public PeriodicTask PeriodicTask { get; private set; }

        public string TaskReportId { get; private set; }

        public IAsyncCommand SeeReportResultCommand { get; }

        public IAsyncCommand ContinueScanningCommand { get; }

        public IAsyncCommand GoHomeCommand { get; }

        public ScanningSentPageViewModel()
        {
            SeeReportResultCommand = new AsyncCommand(OpenReportResultAsync);
            ContinueScanningCommand = new AsyncCommand(ContinueScanningAsync);
            GoHomeCommand = new AsyncCommand(GoHomeAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue(nameof(PeriodicTask), out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
            }

            if (parameters.TryGetValue(nameof(TaskReportId), out string taskReportId))
            {
                TaskReportId = taskReportId;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Added only if a caller hasn't already placed a task, so the page returned to gets it
            // without an explicit value being overwritten.
            if (!parameters.ContainsKey(nameof(PeriodicTask)))
                parameters.Add(nameof(PeriodicTask), PeriodicTask);

            base.OnNavigatedFrom(parameters);
        }

        protected async Task OpenReportResultAsync()
        {
            if (IsRunning)
                return;

            if (!ValidateInternetConnection())
                return;

            // IsRunning and the loading indicator are set before try, and the early returns below
            // pass through finally, which resets both.
            IsRunning = true;
            ShowLoading();

            try
            {
                var taskReport = await ApiService.GetTaskReportAsync(TaskReportId);

                // A missing report or unknown task type ends the command with no navigation and no
                // message.
                if (taskReport == null)
                    return;

                // Reads the local table, not the API, so the task type must already be stored on
                // the device.
                var taskType = await SQLiteDatabaseService.Current.Table<TaskType>().FirstOrDefaultAsync(x => x.Id == PeriodicTask.TaskTypeId);

                if (taskType == null)
                    return;

                var navigationParameters = new NavigationParameters
                {
                    { nameof(TaskReport), taskReport },
                    { nameof(TaskType), taskType }
                };

                // Planned scanning maps to ScanReportSummaryPage and every other type to PointsSummaryPage;
                // keep this mapping in step with those pages.
                if (taskType.Type == Enums.TaskType.PlannedScanning)
                    await NavigationService.TryNavigateModallyAsync(nameof(Views.Points.ScanReportSummaryPage), navigationParameters);
                else
                    await NavigationService.TryNavigateModallyAsync(nameof(Views.Points.PointsSummaryPage), navigationParameters);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        protected async Task ContinueScanningAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            var navigationParameters = new NavigationParameters
            {
                { nameof(NavigationPath.OpenScanningTask), new NavigationParameters
                {
                    { nameof(PeriodicTask), PeriodicTask }
                } }
            };

            // Same nested parameter shape as ScanningRulePageViewModel.NextAsync, so the previous
            // page opens the scanning task for this PeriodicTask again.
            await NavigationService.TryNavigateModallyBackAsync(navigationParameters);

            IsRunning = false;
        }

        protected async Task GoHomeAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            // ForceRefresh true asks the page returned to to refetch its data rather than reuse
            // what it holds.
            var navigationParameters = new NavigationParameters
            {
                { nameof(NavigationParameter.ForceRefresh), true }
            };

            await NavigationService.TryNavigateModallyBackAsync(navigationParameters);

            IsRunning = false;
        }
    }
}
