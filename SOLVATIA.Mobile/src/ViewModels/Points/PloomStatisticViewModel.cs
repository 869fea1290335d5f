/*
 * Loads registered Ploom devices from the API and shows them newest first, in groups of one local
 * calendar day each. OnNavigatedTo and RefreshCommand both run RefreshAsync, which rebuilds Items
 * and then sets IsCollectionEmpty. Tapping a device runs OpenPointsSummaryPageAsync, which fetches
 * the device's task report, looks up its task type in the local SQLite table and opens
 * PointsSummaryPage modally with both. The two async methods share IsRunning, so while one runs
 * the other returns at once.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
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
    /// View model for the Ploom device registrations, newest first and grouped by local day. A
    /// tapped registration opens the points summary of its task report.
    /// </summary>
    public class PloomStatisticViewModel : ViewModelBase
    {
        private bool isCollectionEmpty;
        public bool IsCollectionEmpty
        {
            get => isCollectionEmpty; set => SetProperty(ref isCollectionEmpty, value);
        }

        private bool isShowHistoryView;
        public bool IsShowHistoryView
        {
            get => isShowHistoryView; set => SetProperty(ref isShowHistoryView, value);
        }

        public ObservableCollection<RegisteredDeviceGroup> Items { get; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand<RegisteredDevice> OpenPointsSummaryPageCommand { get; }

        public PloomStatisticViewModel() : base()
        {
            Items = new ObservableCollection<RegisteredDeviceGroup>();
            // The empty-state view stays hidden until the first load has finished.
            IsCollectionEmpty = false;
            IsShowHistoryView = true;

            RefreshCommand = new AsyncCommand(RefreshAsync);
            OpenPointsSummaryPageCommand = new AsyncCommand<RegisteredDevice>(OpenPointsSummaryPageAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited; failures are reported inside RefreshAsync.
            RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            if (IsRunning || !ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                Items.Clear();

                // A null result (failed request) is shown as no registrations.
                var devices = await ApiService.GetRegisteredDevices() ?? new List<RegisteredDevice>();

                var groups = new List<RegisteredDeviceGroup>();
                // Sorting newest first before grouping puts both the groups and the devices inside
                // each group in newest-first order, because groups are added in the order their
                // first device appears.
                foreach (var device in devices.OrderByDescending(x => x.CreatedAt))
                {
                    // The day is taken in local time: a registration at 22:30 UTC falls under the
                    // next day on a device at UTC+3. A missing CreatedAt becomes
                    // DateTime.MinValue, sorts last and ends up in a group of its own at the end.
                    var createdDate = device.CreatedAt.GetValueOrDefault().ToLocalTime().Date;

                    // A new group is created only when none matches the date, so there is at most
                    // one group per date and SingleOrDefault cannot throw here.
                    var group = groups.SingleOrDefault(x => x.CreatedAt == createdDate);
                    if (group == null)
                    {
                        group = new RegisteredDeviceGroup(createdDate);
                        groups.Add(group);
                    }

                    group.Add(device);
                }

                Items.AddRange(groups);
            }
            catch (Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                IsRunning = false;
                // Set in finally so that a failed request also shows the empty state. The early
                // return above skips this line and keeps the previous value.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        /// <summary>
        /// The device's task report and its task type open PointsSummaryPage, whatever the type
        /// (the received points page opens it only for photo and scanning types).
        /// </summary>
        private async Task OpenPointsSummaryPageAsync(RegisteredDevice device)
        {
            // A device without a task report id has nothing to open.
            if (IsRunning || string.IsNullOrEmpty(device?.TaskReportId))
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

                var taskReport = await ApiService.GetTaskReportAsync(device.TaskReportId);
                var taskTypeId = taskReport?.PeriodicTask?.TaskTypeId;
                // A null report, or one without a periodic task type id, is logged and nothing
                // opens; the finally block still clears IsRunning.
                if (string.IsNullOrEmpty(taskTypeId))
                {
                    Logger.Report(new InvalidOperationException($"Registered device {device.Id} cannot open task report"));
                    return;
                }

                // If the local table has no row with this id, taskType is null and the page still
                // opens with a null TaskType parameter.
                var taskType = await SQLiteDatabaseService.Current.Table<TaskType>().FirstOrDefaultAsync(x => x.Id == taskTypeId);

                var navigationParameters = new NavigationParameters()
                {
                    { "TaskReport", taskReport },
                    { "PeriodicTask", taskReport.PeriodicTask },
                    { "TaskType", taskType }
                };
                await NavigationService.TryNavigateModallyAsync("PointsSummaryPage", navigationParameters);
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
