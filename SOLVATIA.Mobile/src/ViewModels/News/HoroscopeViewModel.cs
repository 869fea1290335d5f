/*
 * Shows the first horoscope news item as HTML. A refresh is started by navigating here with a
 * ForceRefresh parameter or by the refresh command. It fetches the horoscope category, keeps the
 * first item in NewsItem and wraps its Content in an HtmlWebViewSource. If the item was unread, it
 * is also marked read on the server. IsNewsEmpty is recomputed in finally, so it is also true
 * after a failed or empty fetch.
 */
using SOLVATIA.Common.Dto;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.News
{
    public class HoroscopeViewModel : ViewModelBase
    {
        private HtmlWebViewSource htmlContent;
        private NewsDto newsItem;
        private bool isNewsEmpty;

        public HtmlWebViewSource HTMLContent
        {
            get => htmlContent;
            set => SetProperty(ref htmlContent, value);
        }

        public NewsDto NewsItem
        {
            get => newsItem;
            set => SetProperty(ref newsItem, value);
        }

        public bool IsNewsEmpty
        {
            get => isNewsEmpty;
            set => SetProperty(ref isNewsEmpty, value);
        }

        public IAsyncCommand RefreshCommand { get; }

        public HoroscopeViewModel()
        {
            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue(nameof(NavigationParameter.ForceRefresh), out bool forceRefresh))
            {
                await RefreshAsync(forceRefresh);
            }
        }

        private async Task RefreshAsync(bool forceRefresh = false)
        {
            if (IsRunning)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;

                var items = await ApiService.GetNewsAsync(SOLVATIA.Common.Enums.NewsCategoryType.Horoscope);
                NewsItem = items.FirstOrDefault();

                // With no item HTMLContent keeps its old value; this early return still passes
                // through finally, which sets IsNewsEmpty.
                if (NewsItem == null)
                {
                    IsRunning = false;
                    return;
                }

                HTMLContent = new HtmlWebViewSource()
                {
                    Html = NewsItem.Content
                };

                // Only unread items are reported, so reopening the page doesn't send another read
                // call.
                if (!NewsItem.IsRead)
                    await ApiService.ReadNewsAsync(NewsItem.Id);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsNewsEmpty = NewsItem == null;
                IsRunning = false;
            }
        }
    }
}
