/*
 * Shows the user's scan reports grouped by local calendar day, newest first. RefreshAsync fetches
 * every task report from the API. It keeps only those whose periodic task matches a scanning or
 * planned scanning task type in the local SQLite table. A load starts when the tab becomes active
 * or the page is navigated to while the list is empty, and RefreshCommand also starts one. Points
 * and League arrive only as navigation parameters. IsRunning is shared by refreshing and opening a
 * report, so while one is running the other is ignored. Tapping a report looks up its task type
 * and opens a summary modally.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Prism;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    public class ScanReportsViewModel : ViewModelBase, IActiveAware
    {
        /// <summary>
        /// Set from outside through IActiveAware; SetProperty calls RaiseIsActiveChanged only when
        /// the value actually changes.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Starts false so the empty-state view is not shown before the first load; it is updated
        /// only at the end of RefreshAsync.
        /// </summary>
        private bool isCollectionEmpty;

        private int points;

        private LigaType _league;

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value, RaiseIsActiveChanged);
        }

        public bool IsCollectionEmpty
        {
            get { return isCollectionEmpty; }
            set { SetProperty(ref isCollectionEmpty, value); }
        }

        public int Points
        {
            get { return points; }
            set { SetProperty(ref points, value); }
        }

        public LigaType League 
        {
            get => _league;
            set => SetProperty(ref _league, value);
        }

        public event EventHandler IsActiveChanged;

        public ObservableCollection<ScanGroup> Items { get; }

        /// <summary>
        /// Counts the individual reports that were kept, whereas Items.Count is the number of day
        /// groups.
        /// </summary>
        public int ItemsCount { get; private set; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand<TaskReport> OpenReportSummaryPageCommand { get; }

        public IAsyncCommand OpenStarsPageCommand { get; }

        public IAsyncCommand OpenReceivedPointsPage { get; }

        public IAsyncCommand OpenPloomInformationPage { get; }

        public ScanReportsViewModel()
            : base()
        {
            Items = new ObservableCollection<ScanGroup>();

            IsCollectionEmpty = false;

            RefreshCommand = new AsyncCommand(RefreshAsync);

            OpenReportSummaryPageCommand = new AsyncCommand<TaskReport>(x => OpenReportSummaryPageAsync(x));

            OpenStarsPageCommand = new AsyncCommand(() => NavigationService.TryNavigateAsync("StarsInfoPage"));

            OpenReceivedPointsPage = new AsyncCommand(() => NavigationService.TryNavigateAsync("ReceivedPointsPage"));

            OpenPloomInformationPage = new AsyncCommand(() => NavigationService.TryNavigateAsync("PloomStatisticPage"));
        }

        protected virtual void RaiseIsActiveChanged()
        {
            // Loads only on activation with an empty list, so switching back to the tab does not
            // reload data already shown. The call is not awaited, and RefreshAsync catches its own
            // exceptions.
            if (IsActive && Items.Count == 0)
                RefreshAsync();

            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            int points;
            // When a key is missing, TryGetValue returns false and the previous value is kept.
            if (parameters.TryGetValue(nameof(Points), out points))
                Points = points;

            LigaType league;
            if (parameters.TryGetValue(nameof(League), out league))
                League = league;

            // The page is pushed rather than shown as a tab, so it loads on arrival as well.
            if (Items.Count == 0)
                RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            // OpenReportSummaryPageAsync also sets IsRunning, so a refresh requested during that
            // navigation is dropped, not queued.
            if (IsRunning) return;

            try
            {
                IsRunning = true;
                // The list is cleared before the fetch, so it stays empty while loading and also
                // after a failure.
                Items.Clear();
                ItemsCount = 0;

                var items = await ApiService.GetTaskReportItemsAsync();
                // Even on this early return, the finally block runs and sets IsCollectionEmpty to
                // true.
                if (items == null) return;

                // Keeps only reports whose periodic task has a scanning or planned scanning type;
                // all other reports are skipped.
                var taskTypes = await Services.SQLiteDatabaseService.Current.Table<TaskType>().Where(x => x.Type == Common.Enums.TaskType.Scanning || x.Type == Common.Enums.TaskType.PlannedScanning).ToListAsync();
                // Sorting newest first means day groups are created newest day first, and the
                // reports within each group are also newest first.
                foreach (var item in items.OrderByDescending(x => x.CreatedAt))
                {
                    // A report without a PeriodicTask compares each Id against null, never
                    // matches, and is skipped.
                    if (taskTypes.Any(x => x.Id == item.PeriodicTask?.TaskTypeId))
                    {
                        // Grouping uses the device's local date, so a report created at 23:30 UTC
                        // falls on the next day for a user at UTC+2.
                        var scanCreatedDate = item.CreatedAt.GetValueOrDefault().ToLocalTime().Date;

                        // A new group is created only when this lookup fails, so each day has at
                        // most one group and SingleOrDefault does not meet duplicates.
                        var group = Items.SingleOrDefault(x => x.CreatedAt.ToLocalTime().Date == scanCreatedDate);
                        if (group == null)
                        {
                            group = new ScanGroup(scanCreatedDate);
                            Items.Add(group);  
                        }
                        group.Add(item);

                        ItemsCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                // Computed in finally so the empty state reflects success, an early return or an
                // exception alike.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        private async Task OpenReportSummaryPageAsync(TaskReport taskReport)
        {
            // Opens only when the report has a task type id and at least one accepted or declined
            // entry; for example, 0 accepted plus 0 declined opens nothing.
            if (IsRunning || string.IsNullOrEmpty(taskReport.PeriodicTask?.TaskTypeId) || taskReport.AcceptedCount + taskReport.DeclinedCount <= 0)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;

                // If no local task type has this id, null is passed on as the TaskType parameter.
                var taskType = await Services.SQLiteDatabaseService.Current.Table<TaskType>().FirstOrDefaultAsync(x => x.Id == taskReport.PeriodicTask.TaskTypeId);
                // The keys are the type names, so the summary page must read them under the same
                // names.
                var parameters = new NavigationParameters
                {
                    { nameof(TaskReport), taskReport },
                    { nameof(PeriodicTask), taskReport.PeriodicTask },
                    { nameof(TaskType), taskType }
                };
                await NavigationService.TryNavigateModallyAsync("ScanReportSummaryPage", parameters);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
            }
        }
    }
}
