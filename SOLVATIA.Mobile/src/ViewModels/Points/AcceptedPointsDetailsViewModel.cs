/*
 * Shows the accepted files of one task report. OnNavigatedTo copies the TaskReport, TaskType and
 * PageName parameters into bindable properties, then starts RefreshAsync without awaiting it.
 * RefreshAsync refills Items from TaskReportFileElement.LoadAsync with the Accepted status. It
 * uses IsRunning so that a second load cannot start while one is in progress. GoBackCommand closes
 * the page through modal back navigation.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// View model for the accepted files of one task report, numbered, with their brand names.
    /// </summary>
    public class AcceptedPointsDetailsViewModel : ViewModelBase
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
        /// Name of the summary page that opened this one; the page picks its texts by it.
        /// </summary>
        public string PrevPage
        {
            get => prevPage; set => SetProperty(ref prevPage, value);
        }

        public ObservableCollection<TaskReportFileElement> Items { get; }

        public IAsyncCommand GoBackCommand { get; }

        public AcceptedPointsDetailsViewModel() : base()
        {
            Items = new ObservableCollection<TaskReportFileElement>();

            GoBackCommand = new AsyncCommand(() => NavigationService.TryNavigateModallyBackAsync());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A missing key leaves the property as it was, so the earlier value stays.
            if (parameters.TryGetValue("TaskReport", out TaskReport taskReport))
            {
                TaskReport = taskReport;
            }

            if (parameters.TryGetValue("TaskType", out TaskType taskType))
            {
                TaskType = taskType;
            }

            // Set after TaskReport, because the page fills its labels when PrevPage changes.
            if (parameters.TryGetValue("PageName", out string pageName))
            {
                PrevPage = pageName;
            }

            // Not awaited; failures are logged inside RefreshAsync.
            RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            // Without a report id there is nothing to load. The IsRunning check drops a call that
            // arrives while a load is still running instead of queueing it.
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
                // Items are cleared before the await, so after a failed load the list stays empty
                // rather than showing the previous report's files.
                Items.Clear();

                var elements = await TaskReportFileElement.LoadAsync(ApiService, TaskReport.Id, TaskReportStatusType.Accepted);

                Items.AddRange(elements);
            }
            catch (Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                // Reset in finally so that a failed load does not leave later refreshes blocked by
                // the IsRunning check.
                IsRunning = false;
            }
        }
    }
}
