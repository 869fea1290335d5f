/*
 * Lists the news of one category with paging done on the client. RefreshAsync downloads the whole
 * category into ItemsSource and shows its first PageSize items in Items; LoadMoreAsync appends the
 * next slice, and ItemThreshold marks when the list is complete. OnNavigatedTo takes the category
 * and the ForceRefresh flag from the caller, and selecting an item marks it read on the server
 * before opening it. All three operations share IsRunning, so an overlapping call returns without
 * doing anything.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.News
{
    public class NewsViewModel : ViewModelBase
    {
        // Fields...
        private bool isCollectionEmpty;
        private NewsCategoryType newsCategoryType;
        private double newsItemImageHeight;

        // Properties...
        public bool IsCollectionEmpty
        {
            get => isCollectionEmpty;
            set => SetProperty(ref isCollectionEmpty, value);
        }

        public NewsCategoryType NewsCategoryType
        {
            get => newsCategoryType;
            set => SetProperty(ref newsCategoryType, value);
        }

        public double NewsItemImageHeight
        {
            get => newsItemImageHeight;
            set => SetProperty(ref newsItemImageHeight, value);
        }

        public ObservableCollection<NewsDto> Items { get; set; }

        public List<NewsDto> ItemsSource { get; set; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand<NewsDto> SelectCommand { get; set; }

        public IAsyncCommand LoadMoreCommand { get; }

        // Constructor...
        public NewsViewModel()
        {
            Items = new ObservableCollection<NewsDto>();
            ItemsSource = new List<NewsDto>();

            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
            SelectCommand = new AsyncCommand<NewsDto>(x => SelectAsync(x));
            LoadMoreCommand = new AsyncCommand(LoadMoreAsync);
        }

        // Methods...
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The category is set before refreshing, because RefreshAsync downloads by
            // NewsCategoryType.
            if (parameters.TryGetValue(ParameterNames.NewsCategoryType, out NewsCategoryType newsCategoryType))
            {
                NewsCategoryType = newsCategoryType;
            }

            // Without ForceRefresh nothing reloads; with false, the first page is rebuilt from
            // items already held in ItemsSource.
            if (parameters.TryGetValue(ParameterNames.ForceRefresh, out bool forceRefresh))
            {
                await RefreshAsync(forceRefresh);
            }
        }

        public async Task RefreshAsync(bool forceRefresh = false)
        {
            if (IsRunning)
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
                // A fifth of the page height, e.g. 800 gives 160.
                NewsItemImageHeight = Application.Current.MainPage.Height / 5;

                if (forceRefresh)
                {
                    var source = await ApiService.GetNewsAsync(NewsCategoryType);

                    ItemsSource.ReplaceRange(source);
                }

                // Any refresh resets the list to its first page; with PageSize 10 and 25 items,
                // the first 10 are shown.
                Items.ReplaceRange(ItemsSource.Take(PageSize));

                // Resets the threshold that LoadMoreAsync sets to -1 once every item is shown.
                ItemThreshold = 2;
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                // Set in finally, so a failed download still shows the empty state when nothing is
                // listed.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        public async Task LoadMoreAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                // Continues after the items already shown; with PageSize 10 and 25 items, two
                // calls add 10 and then 5.
                Items.AddRange(ItemsSource.Skip(Items.Count).Take(PageSize));

                if (Items.Count == ItemsSource.Count)
                {
                    // Marks the list as complete until a refresh sets the threshold back to 2.
                    ItemThreshold = -1;
                }
            });

            IsRunning = false;
        }

        private async Task SelectAsync(NewsDto news)
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            // Only unread items are reported, so reopening an item makes no extra call.
            if (!news.IsRead)
            {
                await ApiService.ReadNewsAsync(news.Id);
            }

            var navigationParameters = new NavigationParameters
            {
                { ParameterNames.NewsItem, news }
            };

            // The item page sends ForceRefresh back on return, which reloads this list from the
            // API.
            await NavigationService.TryNavigateModallyAsync(PageNames.NewsItemPage, navigationParameters);

            IsRunning = false;
        }
    }
}
