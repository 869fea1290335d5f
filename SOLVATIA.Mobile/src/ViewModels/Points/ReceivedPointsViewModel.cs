/*
 * Loads the user's point operations from ApiService and shows them in one of two views: a per-day
 * history, or per-month totals. It also shows the contact's available balance and league.
 * RefreshAsync is the only loader. It rebuilds Items from scratch and is guarded by IsRunning, so
 * an overlapping call returns at once. It runs on tab activation, on navigation while nothing is
 * loaded, on pull-to-refresh and on a switch between views. Tapping a point fetches its task
 * report and looks up the task type in the local SQLite table; for scanning or photo types it then
 * opens a modal summary page.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Prism.Logging;
using Prism.Navigation;
using Prism.Navigation.Xaml;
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
    /// Implements Prism's IActiveAware, so when this view model backs a tab, selecting the tab sets
    /// IsActive and starts a forced reload.
    /// </summary>
    public class ReceivedPointsViewModel : ViewModelBase, Prism.IActiveAware
    {
        /// <summary>
        /// Set in RefreshAsync's finally block, so it is also true after a failed load, because
        /// Items is cleared before the request.
        /// </summary>
        private bool isCollectionEmpty;
        public bool IsCollectionEmpty
        {
            get => isCollectionEmpty; set => SetProperty(ref isCollectionEmpty, value);
        }
        /// <summary>
        /// Holds the contact's available balance total cast to int, and is passed on to the scan
        /// reports page.
        /// </summary>
        private int points;
        public int Points
        {
            get => points; set => SetProperty(ref points, value);
        }

        #region IActiveAware implementation
        bool isActive;
        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value, RaiseIsActiveChanged);
        }

        /// <summary>
        /// True shows the per-day history and false the per-month totals. Its setter shares
        /// RaiseIsActiveChanged with IsActive, so switching views while the tab is active starts a
        /// forced reload and raises IsActiveChanged.
        /// </summary>
        bool isShowHistoryView;
        public bool IsShowHistoryView
        {
            get => isShowHistoryView;
            set => SetProperty(ref isShowHistoryView, value, RaiseIsActiveChanged);
        }

        public event EventHandler IsActiveChanged;
        #endregion

        LigaType _league;
        public LigaType League
        {
            get => _league; set => SetProperty(ref _league, value);
        }

        public ObservableCollection<PointGroup> Items { get; }
        /// <summary>
        /// Counts every point handled in the last refresh, including those merged or left out in
        /// the monthly view, so it can exceed the number of rows shown.
        /// </summary>
        public int ItemsCount { get; private set; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand HistoryCommand { get; }
        public IAsyncCommand HistoryMonthlyCommand { get; }

        public IAsyncCommand<Point> OpenPointsSummaryPageCommand { get; }
        public IAsyncCommand OpenStarsPageCommand { get; }
        public IAsyncCommand OpenScanReportsPage { get; }
        public IAsyncCommand OpenPloomInformationPage { get; }

        public ReceivedPointsViewModel() : base()
        {
            Items = new ObservableCollection<PointGroup>();
            IsCollectionEmpty = false;
            // The history view is the default, so the first load groups points by day.
            IsShowHistoryView = true;

            #region Commands implementation
            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
            // If the setter starts a forced reload because the tab is active, that reload sets
            // IsRunning before its first await, and the RefreshAsync call here then returns at
            // once. Otherwise this call rebuilds the list without forcing a refresh and without
            // the connectivity check.
            HistoryCommand = new AsyncCommand(() =>
            {
                IsShowHistoryView = true;
                return RefreshAsync();
            });

            HistoryMonthlyCommand = new AsyncCommand(() =>
            {
                IsShowHistoryView = false;
                return RefreshAsync();
            });

            OpenPointsSummaryPageCommand = new AsyncCommand<Point>(async (x) => await OpenPointsSummaryPageAsync(x));
            OpenStarsPageCommand = new AsyncCommand(() => NavigationService.TryNavigateAsync("StarsInfoPage"));
            // Passes Points and League as they stand, which are still their initial values if no
            // refresh has finished yet.
            OpenScanReportsPage = new AsyncCommand(async () =>
            {
                NavigationParameters navigationParameters = new NavigationParameters()
                {
                    { "Points", Points },
                    { "League", League }
                };

                await NavigationService.TryNavigateAsync("ScanReportsPage", navigationParameters);
            });

            OpenPloomInformationPage = new AsyncCommand(() => NavigationService.TryNavigateAsync("PloomStatisticPage"));
            #endregion
        }

        /// <summary>
        /// Runs when IsActive or IsShowHistoryView changes through its setter. It reloads with
        /// forceRefresh only while active, and it does not await the reload, so IsActiveChanged
        /// listeners are notified while the reload may still be running.
        /// </summary>
        protected virtual void RaiseIsActiveChanged()
        {
            if (IsActive)
            {
                RefreshAsync(true);
            }
            
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Lets a caller open the stars info page on top of this one right after arrival; the
            // navigation is started but not awaited.
            if (parameters.TryGetValue("IsOpenStarsPage", out bool isOpenStarsPage))
            {
                if (isOpenStarsPage)
                {
                    NavigationService.TryNavigateAsync("StarsInfoPage");
                }
            }

            // A League passed in here is shown until a finished refresh replaces it with the
            // contact's LigaStatusType.
            if (parameters.TryGetValue("League", out LigaType league))
            {
                League = league;
            }

            // A pushed page never becomes the active tab, so it loads on arrival as well.
            if (Items.Count == 0)
            {
                RefreshAsync(true);
            }
        }

        private async Task RefreshAsync(bool forceRefresh = false)
        {
            // Single-flight guard shared with OpenPointsSummaryPageAsync: a call that arrives
            // while either is running is dropped, not queued.
            if (IsRunning)
            {
                return;
            }

            // Only forced reloads check connectivity; a non-forced reload calls ApiService without
            // the check.
            if (forceRefresh)
            {
                if (!ValidateInternetConnection())
                {
                    return;
                }
            }
            
            try
            {
                IsRunning = true;

                // Cleared before the request, so the list stays empty while loading and after a
                // failure.
                Items.Clear();
                ICollection<Point> points = await ApiService.GetPointItemsAsync(forceRefresh);

                // A null response counts as no points, which leaves Items empty and makes
                // IsCollectionEmpty true.
                points = points ?? new List<Point>();

                List<PointGroup> pointGroups = new List<PointGroup>();

                int pointCount = 0;

                // Daily view: points run newest first, and each joins the group for its local
                // calendar date. For example, points at 09:00 and 21:30 local on the same day
                // share one group, while one at 00:15 the next day starts a new group. Groups are
                // created in the order first met, so they also run newest first.
                if (IsShowHistoryView)
                {
                    foreach (Point point in points.OrderByDescending(x => x.CreatedAt))
                    {
                        DateTimeOffset localCreatedAt = point.CreatedAt.GetValueOrDefault().ToLocalTime();
                        DateTime pointCreatedDate = localCreatedAt.Date;

                        PointGroup pointGroup = pointGroups.SingleOrDefault(x => x.CreatedAt.ToLocalTime().Date == pointCreatedDate);

                        if (pointGroup == null)
                        {
                            pointGroup = new PointGroup(pointCreatedDate);

                            pointGroups.Add(pointGroup);
                        }

                        pointGroup.Add(point);
                        pointCount++;
                    }
                }
                else
                {
                    // Monthly view: one group per local year and month, holding at most one
                    // accrual row and one write-off row, each of whose Amount is that month's sum.
                    foreach (Point item in points.OrderByDescending(e => e.CreatedAt.Value.Year).ThenByDescending(e => e.CreatedAt.Value.Month))
                    {
                        DateTimeOffset localizedCreatedAt = item.CreatedAt.GetValueOrDefault().ToLocalTime();
                        int pointCreatedYear = localizedCreatedAt.Year;
                        int pointCreatedMonth = localizedCreatedAt.Month;

                        PointGroup pointGroup = pointGroups.SingleOrDefault(x => x.CreatedAt.ToLocalTime().Year == pointCreatedYear && x.CreatedAt.ToLocalTime().Month == pointCreatedMonth);
                        if (pointGroup == null)
                        {
                            pointGroup = new PointGroup(localizedCreatedAt.DateTime);

                            pointGroups.Add(pointGroup);
                        }

                        // Write-offs flagged as corrections are left out of the monthly totals.
                        // The first other write-off in a month becomes the row, and later ones add
                        // their Amount to it.
                        if (item.OperationType == OperationType.WriteOff)
                        {
                            if (!item.IsCorrection.GetValueOrDefault())
                            {
                                bool exist = pointGroup.Any(x => x.OperationType == item.OperationType);
                                if (!exist)
                                {
                                    pointGroup.Add(item);
                                }
                                else
                                {
                                    pointGroup.Where(x => x.OperationType == item.OperationType).ToList().ForEach(c =>
                                    {
                                        c.Amount = c.Amount + item.Amount;
                                    });
                                }
                            }
                        }

                        // Accruals fold the same way. With accruals of 5 and 3 in March, the group
                        // keeps the first Point object and its Amount becomes 8, changed on that
                        // object itself. Points of any other OperationType are not added in this
                        // view.
                        if (item.OperationType == OperationType.Accrual)
                        {
                            bool exist = pointGroup.Any(x => x.OperationType == item.OperationType);
                            if (!exist)
                            {
                                pointGroup.Add(item);
                            }
                            else
                            {
                                pointGroup.Where(x => x.OperationType == item.OperationType).ToList().ForEach(c =>
                                {
                                        c.Amount = c.Amount + item.Amount;

                                });
                            }


                        }
                        // Counted whether the point was added, merged or left out.
                        pointCount++;
                    }
                }

                Items.AddRange(pointGroups);
                ItemsCount = pointCount;

                // If this call fails, the point list already built stays, but Points and League
                // keep their previous values.
                Contact contact = await ApiService.GetContactAsync(true);
                this.Points = (int)(contact.AvailableBalanceTotal);

                League = contact.LigaStatusType;

            }
            catch (Exception e)
            {
                Logger.Report(e);
            }
            finally
            {
                IsRunning = false;
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        /// <summary>
        /// Opens the modal summary for one point's task report. Write-offs and points without a
        /// TaskReportId are ignored, and the fetched report must carry a periodic task id.
        /// </summary>
        private async Task OpenPointsSummaryPageAsync(Point point)
        {
            if (IsRunning)
            {
                return;
            }

            if (string.IsNullOrEmpty(point?.TaskReportId) || point.OperationType == OperationType.WriteOff)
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

                TaskReport taskReport = await ApiService.GetTaskReportAsync(point.TaskReportId);

                if (string.IsNullOrEmpty(taskReport?.PeriodicTask?.Id))
                {
                    Logger.Report(new InvalidOperationException($"Point {point.Id} cannot open task report"));
                    return;
                }

                // The task type comes from the local SQLite table, matched by the periodic task's
                // TaskTypeId.
                TaskType taskType = await SQLiteDatabaseService.Current.Table<TaskType>().FirstOrDefaultAsync(x => x.Id == taskReport.PeriodicTask.TaskTypeId);

                // Only planned scanning, photo and scanning task types lead to the summary page;
                // for any other type the tap ends with no navigation.
                if (taskType.Type == Common.Enums.TaskType.PlannedScanning ||
                    taskType.Type == Common.Enums.TaskType.Photo ||
                    taskType.Type == Common.Enums.TaskType.Scanning)
                {
                    NavigationParameters navigationParameters = new NavigationParameters()
                    {
                        { "TaskReport", taskReport },
                        { "PeriodicTask", taskReport.PeriodicTask},
                        { "TaskType", taskType }
                    };
                    await NavigationService.TryNavigateModallyAsync("PointsSummaryPage", navigationParameters);
                }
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
        /// <summary>
        /// Maps the four league names to LigaType; any other string, including null, gives
        /// LigaType.None.
        /// </summary>
        private void SetLeagueByStringName(string leagueName)
        {
            switch (leagueName)
            {
                case "Bronze":
                    League = LigaType.Bronze;
                    break;
                case "Silver":
                    League = LigaType.Silver;
                    break;
                case "Gold":
                    League = LigaType.Gold;
                    break;
                case "Diamond":
                    League = LigaType.Diamond;
                    break;
                default:
                    League = LigaType.None;
                    break;
            }
        }
    }
}
