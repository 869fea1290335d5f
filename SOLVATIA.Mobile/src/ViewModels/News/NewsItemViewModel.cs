/*
 * Shows one news item received as a navigation parameter, wrapping its HTML content in a web view
 * source. Going back passes ForceRefresh true, so the news list reloads from the server and shows
 * the item's updated read state.
 */
using SOLVATIA.Common.Dto;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.News
{
    public class NewsItemViewModel : ViewModelBase
    {
        // Fields...
        private HtmlWebViewSource htmlContent;
        private NewsDto newsItem;

        // Properties...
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

        public IAsyncCommand BackCommand { get; }

        // Constructor...
        public NewsItemViewModel()
        {
            BackCommand = new AsyncCommand(async () =>
            {
                var navigationParameters = new NavigationParameters
                {
                    { ParameterNames.ForceRefresh, true }
                };

                await NavigationService.GoBackAsync(navigationParameters);
            });
        }

        // Methods...
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without the parameter, both properties keep their previous values.
            if (parameters.TryGetValue(ParameterNames.NewsItem, out NewsDto newsItem))
            {
                NewsItem = newsItem;
                // The HTML string is rendered as is, with no base URL set.
                HTMLContent = new HtmlWebViewSource { Html = NewsItem.Content };
            }
        }
    }
}
