/*
 * Fetches the survey result from ApiService. It shows the result's IframeUrl through SurveyUrl and
 * passes the whole result to AddCookieAction subscribers. Loading starts only when navigation
 * carries ForceRefresh, and IsRunning prevents loads from overlapping.
 */
using SOLVATIA.Common.Dto;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.ViewModels.Tasks
{
    public class SurveyViewModel : ViewModelBase
    {
        #region -- Public properties --

        private string surveyUrl;
        public string SurveyUrl
        {
            get => surveyUrl;
            set => SetProperty(ref surveyUrl, value);
        }

        #endregion

        #region -- Events --

        public event Action<SurveyResultDataDto> AddCookieAction;

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only the presence of the key matters here; the bool value itself is thrown away, so
            // false also triggers a load.
            if (parameters.TryGetValue(ParameterKey.ForceRefresh, out bool _))
            {
                GetSurveyURLAsync();
            }
        }

		private async Task GetSurveyURLAsync()
		{
            if (IsRunning) return;

			try
			{
				IsRunning = true;
				ShowLoading();

				var result = await ApiService.GetSurveyResultAsync();
				SurveyUrl = result.IframeUrl;

				// Raised after SurveyUrl is set, and only when the request succeeds, because an
				// exception skips it.
				AddCookieAction?.Invoke(result);
			}
			catch (Exception exp)
			{
				Logger.Report(exp);
			}
			finally
			{
				// Runs on success and on failure alike, so the loading indicator and IsRunning are
				// always reset.
				HideLoading();
				IsRunning = false;
			}
		}
    }
}
