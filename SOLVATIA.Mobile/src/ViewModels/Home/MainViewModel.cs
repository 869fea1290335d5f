/*
 * Runs the home tab: it shows the contact's points, stars and league, and the top five periodic
 * tasks. It refreshes when the tab becomes active or when navigation passes ForceRefresh. The
 * first activation does a forced refresh through NeedRefresh, and later activations do a
 * non-forced one. IsRunning is one guard shared by refreshing, opening a task and opening news, so
 * while one runs the others return at once. A one-time onboarding popup is tied to a launch flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views;
using SOLVATIA.Mobile.Views.Home;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using SOLVATIA.Mobile.Views.Points;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Home
{
    public class MainViewModel : ViewModelBase, IActiveAware
    {
        public event EventHandler IsActiveChanged;
        /// <summary>
        /// Holds at most five tasks, and RefreshAsync replaces the whole collection at once.
        /// </summary>
        public ObservableCollection<PeriodicTask> Items { get; }

        private bool isCollectionEmpty;
        public bool IsCollectionEmpty { get => isCollectionEmpty; set => SetProperty(ref isCollectionEmpty, value); }

        private int points;
        public int Points { get => points; set => SetProperty(ref points, value); }

        private double stars;
        public double Stars { get => stars; set => SetProperty(ref stars, value); }

        private LigaType liga;
        public LigaType Liga { get => liga; set => SetProperty(ref liga, value); }

        private bool isAtWork;
        public bool IsAtWork { get => isAtWork; set => SetProperty(ref isAtWork, value); }

        private bool isActive;
        /// <summary>
        /// The callback runs only when the value actually changes, so setting the same activity
        /// state twice does not trigger a second refresh.
        /// </summary>
        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value, RaiseIsActiveChanged); }

        private string ligaStatusLevelRating;
        public string LigaStatusLeverRating { get => ligaStatusLevelRating; set => SetProperty(ref ligaStatusLevelRating, value); }

        private bool showStars;
        public bool ShowStars { get => showStars; set => SetProperty(ref showStars, value); }

        /// <summary>
        /// Starts true so the first activation forces a fresh load; it is cleared after that.
        /// </summary>
        private bool NeedRefresh { get; set; }

        public IAsyncCommand FullMainCommand { get; }
        public IAsyncCommand ChangePointsCommand { get; }
        public IAsyncCommand OpenHistoryPointsCommand { get; }
        public IAsyncCommand RefreshCommand { get; }
        public IAsyncCommand<PeriodicTask> OpenTaskCommand { get; }
        public IAsyncCommand OpenStarsPageCommand { get; }
        public IAsyncCommand NewsCommand { get; }

        public MainViewModel() : base()
        {
            Items = new ObservableCollection<PeriodicTask>();

            IsCollectionEmpty = false;

            NeedRefresh = true;

            RefreshCommand = new AsyncCommand(() => RefreshAsync(forceRefresh: true));
            FullMainCommand = new AsyncCommand(() => NavigationService.NavigateAsync("/NavigationPage/FindPosPage"));
            ChangePointsCommand = new AsyncCommand(ChangePointsAsync);
            OpenTaskCommand = new AsyncCommand<PeriodicTask>(OpenTaskAsync);
            // Opens the tabbed home page on the received-points tab.
            OpenHistoryPointsCommand = new AsyncCommand(() => NavigationService.NavigateAsync($"/NavigationPage/TabbedHomePage?selectedTab={nameof(ReceivedPointsPage)}/"));
            // Opens the same tab as OpenHistoryPointsCommand, adding IsOpenStarsPage = true for
            // the target page.
            OpenStarsPageCommand = new AsyncCommand(async () => { var navParams = new NavigationParameters { { "IsOpenStarsPage", true } }; await NavigationService.NavigateAsync($"/NavigationPage/TabbedHomePage?selectedTab={nameof(ReceivedPointsPage)}/", navParams); });
            NewsCommand = new AsyncCommand(OpenNewsAsync);
        }

        protected virtual void RaiseIsActiveChanged()
        {
            // Refreshing happens only on activation; deactivation just raises the event.
            if (IsActive)
            {
                // Read before refreshing because RefreshAsync loads tasks only when IsAtWork is
                // true.
                IsAtWork = GlobalSettings.IsAtWork;

                if (IntroLaunchSettings.IsFirstLaunchMainMenu)
                {
                    // The flag is cleared before the popup is shown, so the onboarding appears
                    // once even though the popup call is not awaited.
                    IntroLaunchSettings.IsFirstLaunchMainMenu = false;
                    ShowOnboardingPopUpAsync();
                }

                if (NeedRefresh)
                {
                    RefreshAsync(forceRefresh: true);
                    NeedRefresh = false;
                }
                else
                {
                    RefreshAsync(forceRefresh: false);
                }
            }

            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Navigation that matches any of the three task checks skips the ForceRefresh handling
            // below.
            if (IsOnNavigatedToOOSCheck(parameters) || IsOnNavigatedToScanning(parameters) || IsOnNavigatedToPhoto(parameters))
            {
                return;
            }

            // Without the key, no refresh happens here; with it, its value decides whether the
            // refresh is forced.
            if (parameters.TryGetValue("ForceRefresh", out bool force))
            {
                RefreshAsync(force);
            }
        }

        private async Task RefreshAsync(bool forceRefresh)
        {
            // A refresh requested while another operation holds IsRunning is dropped, not queued.
            if (IsRunning)
            {
                return;
            }

            try
            {
                IsRunning = true;

                // Contact figures load in the background and are not awaited; IsRunning can drop
                // back before they arrive, and their failures are logged by the continuation.
                _ = Task.Run(async () =>
                {
                    Contact contact = await ApiService.GetContactAsync(forceRefresh);

                    Points = (int)contact.AvailableBalanceTotal;
                    // A missing star count becomes 0.
                    Stars = contact.StarsAmountCurrentQuarter.GetValueOrDefault();
                    LigaStatusLeverRating = contact.LigaStatusLeverRating;
                    Liga = contact.LigaStatusType;

                    // Without a league, stars show only when positive; with one, zero stars show
                    // too. For example, 0 stars with LigaType.None hides them.
                    if (Liga == LigaType.None)
                        ShowStars = Stars > 0;
                    else
                        ShowStars = Stars >= 0;
                }).ContinueWith(t => Logger.Report(t.Exception), TaskContinuationOptions.OnlyOnFaulted);

                // When not at work, Items keeps its previous contents.
                if (IsAtWork)
                {
                    var items = await ApiService.GetPeriodicTaskItemsAsync(forceRefresh);
                    // A null response leaves the current list unchanged.
                    if (items != null)
                    {
                        // Task types come from the local SQLite table and map each TaskTypeId to
                        // its kind for sorting.
                        var taskTypes = await SQLiteDatabaseService.Current.Table<TaskType>().ToListAsync();
                        // Ordering: open tasks first, then by type (photo, scanning, OOS check),
                        // then completed tasks, newest first within
                        // equal keys. Tasks whose type is missing from the local table sort after
                        // every known type.
                        var result = items
                            .OrderByDescending(t => t.PeriodicStatus == PeriodicTaskStatusType.Created)
                            .ThenByDescending(t =>
                            {
                                // Each key looks the type up again; descending order on a bool
                                // puts true first, so a created photo task comes before a created
                                // scanning task.
                                var task = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
                                if (task == null) return false;
                                return task.Type == Common.Enums.TaskType.Photo;
                            })
                            .ThenByDescending(t =>
                            {
                                var task = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
                                if (task == null) return false;
                                return task.Type == Common.Enums.TaskType.Scanning || task.Type == Common.Enums.TaskType.PlannedScanning;
                            })
                            .ThenByDescending(t =>
                            {
                                var task = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
                                if (task == null) return false;
                                return task.Type == Common.Enums.TaskType.OOSCheck;
                            })
                            .ThenByDescending(t => t.PeriodicStatus == PeriodicTaskStatusType.Completed)
                            .ThenByDescending(t => t.CreatedAt);

                        // Only the first five tasks after sorting are shown.
                        Items.ReplaceRange(result.Take(5));
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the collection keeps what it had before.
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                // This is recomputed on every exit path, including failure and not-at-work, so it
                // always matches what Items currently holds.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        private async Task OpenTaskAsync(PeriodicTask periodicTask)
        {
            if (IsRunning)
            {
                return;
            }

            try
            {
                IsRunning = true;

                // The task opens itself and receives this view model; IsRunning blocks a second
                // tap until it finishes.
                await periodicTask.OpenAsync(this);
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

        /// <summary>
        /// No close command is set here, unlike the points-tab onboarding popup.
        /// </summary>
        private async Task ShowOnboardingPopUpAsync()
        {
            var parameters = new PopupParameters
            {
                ImageSource = "emoji_onboarding.png",
                ContentMessage = Translation.MainOnboardingDescription,
                ButtonTitle = Translation.ThanksTitle
            };
            OnboardingPopup popup = new OnboardingPopup(parameters);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async Task ChangePointsAsync()
        {
            // Only checks IsRunning and does not set it while the modal navigation runs.
            if (IsRunning)
            {
                return;
            }

            await NavigationService.TryNavigateModallyAsync("OutputPointsPage");
        }

        private async Task OpenNewsAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // IsRunning is held while the news page is pushed modally with ForceRefresh = true.
            IsRunning = true;
            var navParams = new NavigationParameters { { "ForceRefresh", true } };
            await NavigationService.TryNavigateModallyAsync("InterestingPage", navParams);
            IsRunning = false;
        }
    }
}
