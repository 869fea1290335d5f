/*
 * Shows a survey in a web view. When the binding context becomes a SurveyViewModel, the page hooks
 * the model's cookie callback, which loads the survey address with a session cookie attached.
 * While the page is visible, an UpdateWebView message makes it reassign the web view's source.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.ViewModels.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage : ContentPage
    {
        /// <summary>
        /// Kept so the handler can be detached from the previous view model when a new binding
        /// context arrives.
        /// </summary>
        private SurveyViewModel viewModel;

        public SurveyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribed while the page is shown, so a return to the same page listens again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<object>(this, MessageConstants.UpdateWebView, (_) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Runs on the main thread because the web view is a UI element.
                    webViewComponent.Source = webViewComponent.Source;
                });
            });
        }

        /// <summary>
        /// Follows the view model's AddCookieAction, so the survey opens with the session cookie.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (viewModel != null)
            {
                // Detaching first stops an old view model from still driving this page.
                viewModel.AddCookieAction -= AddCookie;
            }

            base.OnBindingContextChanged();

            viewModel = BindingContext as SurveyViewModel;
            if (viewModel != null)
            {
                viewModel.AddCookieAction += AddCookie;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so a hidden page ignores the message and
            // subscriptions do not pile up.
            MessagingCenter.Unsubscribe<object>(this, MessageConstants.UpdateWebView);
        }

        private void AddCookie(SurveyResultDataDto data)
        {
            // With no cookie, nothing is loaded and the web view keeps its current source.
            if (data is null || data.Cookie is null)
            {
                return;
            }

            var cookieContainer = new System.Net.CookieContainer();

            var uri = new System.Uri(data.IframeUrl, System.UriKind.RelativeOrAbsolute);
            var cookie = new System.Net.Cookie
            {
                Name = data.Cookie.Name,
                Value = data.Cookie.Value
            };

            cookieContainer.Add(uri, cookie);

            // The cookies are set before the source so the load carries the cookie.
            webViewComponent.Cookies = cookieContainer;

            webViewComponent.Source = new UrlWebViewSource
            {
                Url = uri.ToString()
            };
        }
    }
}
