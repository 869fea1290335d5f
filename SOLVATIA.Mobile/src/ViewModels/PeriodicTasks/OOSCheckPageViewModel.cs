/*
 * Drives a screen where the user marks which SKUs of a periodic task are missing and then submits
 * the result. On navigation it takes the task, parses its BrandsToCheck JSON, resolves each SKU id
 * to a name from the API brand list, and groups the names by their first word into Items. Marking
 * an item or flipping the "all available" switch updates UnavailableCount, CanAccept,
 * IsAllAvailable and IsAllUvailableDisabled, which together decide whether the result can be
 * accepted. Accepting posts every item as a report, marks the task completed and navigates back
 * with refresh flags. Every command returns early while the shared IsRunning flag is set, and sets
 * it while it works.
 */
using System;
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
using SOLVATIA.Mobile.Views.Popups;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class OOSCheckPageViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Turned on only by ChangeIsAllAvailableAsync when no item is marked, and forced back to
        /// false by SelectItemAsync as soon as any item is marked.
        /// </summary>
        bool isAllAvailable;
        public bool IsAllAvailable
        {
            get => isAllAvailable;
            set => SetProperty(ref isAllAvailable, value);
        }

        /// <summary>
        /// True when at least one item is marked unavailable, or when the all-available switch has
        /// just been turned on.
        /// </summary>
        bool canAccept;
        public bool CanAccept
        {
            get => canAccept;
            set => SetProperty(ref canAccept, value);
        }

        /// <summary>
        /// Always recomputed by counting marked items across all groups, never adjusted step by
        /// step.
        /// </summary>
        int unavailableCount;
        public int UnavailableCount
        {
            get => unavailableCount;
            set => SetProperty(ref unavailableCount, value);
        }

        /// <summary>
        /// Set while at least one item is marked; ChangeIsAllAvailableAsync sets it back to false
        /// whenever it toggles the switch.
        /// </summary>
        bool isAllUvailableDisabled;
        public bool IsAllUvailableDisabled
        {
            get => isAllUvailableDisabled;
            set => SetProperty(ref isAllUvailableDisabled, value);
        }

        /// <summary>
        /// One group per first space-separated word of the SKU name, filled by RefreshAsync.
        /// </summary>
        public ObservableCollection<BrandItemGroup> Items { get; }

        public PeriodicTask PeriodicTask { get; private set; }


        public IAsyncCommand<BrandItem> SelectItemCommand { get; }
        public IAsyncCommand IsAllAvailableCommand { get; }
        public IAsyncCommand AcceptCommand { get; }
        public IAsyncCommand OpenRulePageCommand { get; }

        #endregion

        public OOSCheckPageViewModel() : base()
        {
            Items = new ObservableCollection<BrandItemGroup>();

            SelectItemCommand = new AsyncCommand<BrandItem>(SelectItemAsync);
            IsAllAvailableCommand = new AsyncCommand(ChangeIsAllAvailableAsync);
            AcceptCommand = new AsyncCommand(AcceptAsync);
            OpenRulePageCommand = new AsyncCommand(OpenRulePageAsync);

            UnavailableCount = 0;
            IsAllAvailable = false;
            CanAccept = false;
            IsAllUvailableDisabled = false;
        }

        /// <summary>
        /// The refresh starts without await, so this method returns before the list is loaded;
        /// without a "PeriodicTask" parameter nothing is loaded.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue<PeriodicTask>("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
                RefreshAsync(true);
            }
        }

        #region Methods

        protected async Task OpenRulePageAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            var navigationParams = new NavigationParameters
            {
                { "PeriodicTask", PeriodicTask }
            };

            // The rule page gets the same task instance this page holds.
            await NavigationService.TryNavigateModallyAsync("OOSCheckRulePage", navigationParams);

            IsRunning = false;
        }

        protected async Task ChangeIsAllAvailableAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            // With items still marked, the switch is not toggled; a popup asks the user to recheck
            // the list, and both of its buttons close it and send OOSCHECK_ISALLAVAILABLE_CHANGED.
            if (UnavailableCount > 0)
            {
                var popupParameters = new PopupParameters
                {
                    ImageSource = "ic_error_emoji.png",
                    ContentTitle = "Упс! Точно всі SKU в наявності?",
                    ContentMessage = "Тоді, переглянь список відсутніх SKU ще раз та зніми відмітки.",
                    ButtonTitle = "Перевірити список",
                    ButtonCommand = new DelegateCommand(() =>
                    {
                        TryInvokeAction(() =>
                        {
                            PopupNavigation.Instance.PopAsync(true);
                            MessagingService.Instance.SendMessage(MessageConstants.OOSCHECK_ISALLAVAILABLE_CHANGED);
                        });
                    }),
                    CloseCommand = new DelegateCommand(() =>
                    {
                        TryInvokeAction(() =>
                        {
                            PopupNavigation.Instance.PopAsync(true);
                            MessagingService.Instance.SendMessage(MessageConstants.OOSCHECK_ISALLAVAILABLE_CHANGED);
                        });
                    })
                };

                await PopupNavigation.Instance.PushAsync(new BottomPopup(popupParameters));

                // IsRunning is cleared once the popup is pushed, so other commands work while it
                // is shown.
                IsRunning = false;
                return;
            }

            // Example: with nothing marked and the switch off, one call sets IsAllAvailable and
            // CanAccept to true; a second call sets both back to false.
            IsAllAvailable = !IsAllAvailable;
            CanAccept = IsAllAvailable;
            IsAllUvailableDisabled = false;

            IsRunning = false;

            if (IsAllAvailable)
            {
                // A non-forced reload skips the loading indicator, CanAccept and the near-expiry
                // check.
                await RefreshAsync(false);
            }
        }

        protected async Task SelectItemAsync(BrandItem brandItem)
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            ShowLoading();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                // The group is found by the first word of the item name, the same key RefreshAsync
                // groups by; First throws if no group has that key.
                var itemGroup = Items.First(x => x.Name == brandItem.Name.Split(' ').First());
                var itemGroupIndex = Items.IndexOf(itemGroup);

                brandItem.IsUnvailable = !brandItem.IsUnvailable;

                // Putting the same group back at its own index makes the collection raise a
                // replace event so the list redraws that group.
                Items[itemGroupIndex] = itemGroup;
                RaisePropertyChanged(nameof(Items));

                // Example: groups with one and two marked items give 3, so CanAccept and
                // IsAllUvailableDisabled become true and IsAllAvailable false; unmarking down to 0
                // makes CanAccept false.
                UnavailableCount = Items.SelectMany(x => x.Where(b => b.IsUnvailable)).Count();

                CanAccept = UnavailableCount > 0;
                IsAllUvailableDisabled = UnavailableCount > 0;

                if (UnavailableCount > 0)
                {
                    IsAllAvailable = false;
                }
            });

            HideLoading();

            IsRunning = false;
        }

        protected async Task RefreshAsync(bool forceRefresh)
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            if (forceRefresh)
            {
                ShowLoading();
            }

            try
            {
                // forceRefresh is passed on to the brand lookup, and it also decides below whether
                // the loading indicator, CanAccept and the expiry popup apply.
                var brands = await ApiService.GetBrandItemsAsync(forceRefresh);

                Items.Clear();
                // A SKU id with no matching brand gets a null name and is dropped after sorting;
                // names are then grouped by their first word, so "Cola Zero" and "Cola Light"
                // share the group "Cola".
                foreach (var group in JsonConvert.DeserializeObject<System.Collections.Generic.List<OOSCheckActivityBrandItemDto>>(PeriodicTask.BrandsToCheck)
                                        .Select(x => new BrandItem { 
                                            Id = x.SkuId, 
                                            Name = brands.FirstOrDefault(b => b.Id == x.SkuId)?.Name 
                                        })
                                        .OrderBy(x => x.Name)
                                        .Where(x => !string.IsNullOrEmpty(x.Name))
                                        .GroupBy(x => x.Name.Split(' ').First()))
                {
                    // Items are rebuilt as new objects, so marks set on earlier items are not
                    // copied; Number is the 1-based position in the group, index 0 giving "1".
                    Items.Add(new BrandItemGroup(group.Key, group.Select((x, i) => new BrandItem
                    {
                        Id = x.Id,
                        Number = $"{++i}",
                        Name = x.Name
                    }).ToList()));
                }

                UnavailableCount = Items.SelectMany(x => x.Where(b => b.IsUnvailable)).Count();

                if (forceRefresh)
                {
                    CanAccept = UnavailableCount > 0;

                    // A task with no EndDate uses the default DateTime here.
                    var endDate = PeriodicTask.EndDate.GetValueOrDefault().ToLocalTime();
                    // Only the day of the year is compared, so any date with the same day number
                    // passes this check.
                    if (endDate.DayOfYear == DateTime.Now.DayOfYear)
                    {
                        // Example: an end at 17:30 checked at 16:50 gives about 0.67 hours and
                        // shows the popup; checked at 15:30 it gives 2 and nothing is shown.
                        var diffDate = endDate.TimeOfDay.TotalHours - DateTime.Now.TimeOfDay.TotalHours;
                        if (diffDate > 0 && diffDate < 1)
                        {
                            await ShowNearExpiredPopupAsync(endDate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; Items keeps whatever was filled before the failure.
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        /// <summary>
        /// Nothing happens without a task id; every item of every group is sent, marked or not.
        /// </summary>
        protected async Task AcceptAsync()
        {
            if (IsRunning || string.IsNullOrEmpty(PeriodicTask?.Id))
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                // The service answers null when the report was not created; that is a failure too.
                if (string.IsNullOrEmpty(await ApiService.CreateOOSCheckReportAsync(PeriodicTask.Id, Items.SelectMany(x => x).ToList())))
                {
                    throw new InvalidOperationException("The OOS check report was not created");
                }

                // The status changes on the local task first, and only that one property is sent
                // to the update call.
                PeriodicTask.PeriodicStatus = PeriodicTaskStatusType.Completed;

                await ApiService.UpdatePeriodicTaskAsync(PeriodicTask, new { PeriodicTask.PeriodicStatus });

                // The previous page receives both flags and can use them to reload its list.
                var parameters = new NavigationParameters
                {
                    { "ForceRefresh", true },
                    { "OOSCheckCompleted", true }
                };

                await NavigationService.TryNavigateModallyBackAsync(parameters);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing report id, is logged and answered with a retry
                // popup.
                Logger.Report(ex);
                await ShowFailedPopupAsync();
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        #endregion

        #region Private Methods

        async Task ShowFailedPopupAsync()
        {
            // The same command serves the button and the close action, so closing the popup also
            // retries: it pops the popup and runs AcceptAsync again.
            var retryButtonCommand = new DelegateCommand(async () =>
            {
                await PopupNavigation.Instance.PopAsync(true);
                await AcceptAsync();
            });

            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.OopsTitle,
                ContentMessage = Translation.SmthWentWrongMessage,
                ButtonTitle = Translation.TryAgainTitile,
                ButtonCommand = retryButtonCommand,
                CloseCommand = retryButtonCommand
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        #endregion
    }
}
