using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Extensions;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Points
{
    /// <summary>
    /// View model for exchanging points for money in a web page; the view receives the session
    /// cookie through AddCookieAction.
    /// </summary>
    public class OutputPointsPageViewModel : ViewModelBase
    {
        #region -- Public properties --

        private string outputPointsURL;
        public string OutputPointsURL
        {
            get => outputPointsURL;
            set => SetProperty(ref outputPointsURL, value);
        }

        public IAsyncCommand BackCommand { get; }

        #endregion

        #region -- Events --

        /// <summary>
        /// Raised with the whole result after OutputPointsURL is set, so handlers can apply its
        /// session cookie.
        /// </summary>
        public event Action<OutputPointsResultDataDto> AddCookieAction;

        #endregion

        public OutputPointsPageViewModel() : base()
        {
            BackCommand = new AsyncCommand(() => NavigationService.TryNavigateModallyBackAsync());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited; failures are logged inside the method instead of reaching navigation.
            GetOutputPointsURLAsync();
        }

        private async Task GetOutputPointsURLAsync()
        {
            if (IsRunning || !ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                // A null result (no contact or a failed request) leaves the page empty.
                var result = await ApiService.GetOutputPointsResultAsync();
                if (result == null)
                {
                    return;
                }

                OutputPointsURL = result.IframeUrl;

                AddCookieAction?.Invoke(result);
            }
            catch (Exception exp)
            {
                Logger.Report(exp);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }
    }
}
