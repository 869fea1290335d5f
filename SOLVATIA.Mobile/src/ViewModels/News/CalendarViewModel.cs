/*
 * Shows a paged, month-filtered list of poster news. A forced refresh loads the page description
 * and the poster items from ApiService into ItemsSource. It then rebuilds MonthItems from the
 * items' Location values, with Translation.SelectMonth first, and resets the filter to that entry.
 * Items then holds the first filtered page, LoadMoreAsync appends further pages, and
 * SelectedMonthAsync re-applies the filter to the whole list. All three share IsRunning, so a call
 * made while another is running is dropped, not queued.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Enums = SOLVATIA.Common.Enums;

namespace SOLVATIA.Mobile.ViewModels.News
{
    public class CalendarViewModel : ViewModelBase
    {
        /// <summary>
        /// Fraction of the main page height given to the image: a page 800 units high gives an
        /// ImageHeight of 520.
        /// </summary>
        private const double coefficientRelativeToScreenHeight = 0.65;
        private bool isCollectionEmpty;
        private string selectedMonth;
        private string descriptionPage;
        private double imageHeight;

        public bool IsCollectionEmpty
        {
            get => isCollectionEmpty;
            set => SetProperty(ref isCollectionEmpty, value);
        }

        public string SelectedMonth
        {
            get => selectedMonth;
            set => SetProperty(ref selectedMonth, value);
        }

        public string DescriptionPage
        {
            get => descriptionPage;
            set => SetProperty(ref descriptionPage, value);
        }

        public double ImageHeight
        {
            get => imageHeight;
            set => SetProperty(ref imageHeight, value);
        }

        public ObservableCollection<NewsDto> Items { get; set; }

        /// <summary>
        /// Full unfiltered set from the last forced refresh; filtering and paging read from it and
        /// never call the API.
        /// </summary>
        public List<NewsDto> ItemsSource { get; set; }

        public ObservableCollection<string> MonthItems { get; set; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand LoadMoreCommand { get; }

        public IAsyncCommand SelectedMonthCommand { get; }

        public CalendarViewModel()
        {
            Items = new ObservableCollection<NewsDto>();
            ItemsSource = new List<NewsDto>();
            MonthItems = new ObservableCollection<string>();
            IsCollectionEmpty = false;
            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
            LoadMoreCommand = new AsyncCommand(() => LoadMoreAsync());
            SelectedMonthCommand = new AsyncCommand(SelectedMonthAsync);
        }

        /// <summary>
        /// Returns everything while the select-month entry is chosen, otherwise items whose
        /// Location matches SelectedMonth ignoring case; relies on a forced refresh having set
        /// SelectedMonth.
        /// </summary>
        private IEnumerable<NewsDto> GetItemsByFilter()
        {
            if (SelectedMonth.Equals(Translation.SelectMonth, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return ItemsSource.ToList();
            }
            else
            {
                return ItemsSource.Where(x => SelectedMonth.Equals(x.Location, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        private async Task SelectedMonthAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            // Items is bound to the list, so it is replaced on the UI thread.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                Items.ReplaceRange(GetItemsByFilter());
            });

            IsRunning = false;
        }

        /// <summary>
        /// Refresh runs only when ForceRefresh is present; its value then decides between
        /// refetching and re-paging the stored ItemsSource.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(nameof(NavigationParameter.ForceRefresh), out bool forceRefresh))
            {
                await RefreshAsync(forceRefresh);
            }
        }

        public async Task RefreshAsync(bool forceRefresh = false)
        {
            if (IsRunning)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;

                ImageHeight = Application.Current.MainPage.Height * coefficientRelativeToScreenHeight;

                if (forceRefresh)
                {
                    var setting = await ApiService.GetSettingAsync(false);

                    DescriptionPage = string.IsNullOrEmpty(setting.PosterCategoryDescription)
                    ? string.Empty
                    : setting.PosterCategoryDescription;

                    var news = await ApiService.GetNewsAsync(Enums.NewsCategoryType.Poster);

                    ItemsSource.ReplaceRange(news);

                    // Cleared and refilled so values from an earlier load don't linger; picking
                    // the first entry resets the filter to show all.
                    MonthItems.Clear();
                    MonthItems.Add(Translation.SelectMonth);

                    MonthItems.AddRange(ItemsSource.Select(x => x.Location).Distinct());
                    SelectedMonth = MonthItems.First();
                }

                // Shows only the first page; if PageSize were 10 and 25 items matched, 10 appear
                // here and LoadMoreAsync adds the rest.
                Items.ReplaceRange(GetItemsByFilter().Take(PageSize));

                ItemThreshold = 2;
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                // Set in finally so the empty state also appears after a failed load.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        public async Task LoadMoreAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                // Skips as many filtered items as are already shown and adds the next page; with
                // 20 of 25 shown, the last 5 are added.
                Items.AddRange(GetItemsByFilter().Skip(Items.Count).Take(PageSize).ToList());

                // ItemThreshold -1 marks that nothing is left to load; a refresh sets it back to
                // 2.
                if (Items.Count == ItemsSource.Count)
                    ItemThreshold = -1;
            });

            IsRunning = false;
        }
    }
}
