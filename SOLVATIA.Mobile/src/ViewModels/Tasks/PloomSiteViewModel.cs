/*
 * Shows a web address fetched from ApiService, behind an optional intro rule screen.
 * ShowRuleInformation starts from IntroLaunchSettings, and while it is true OnNavigatedTo does not
 * load anything. NextCommand then clears the flag for good and loads Source. RefreshCommand
 * reloads it, and CompleteCommand navigates back.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Tasks
{
    public class PloomSiteViewModel : ViewModelBase
    {
        #region -- Public properties --
        
		private string title;
		public string Title
		{
			get => title;
			set => SetProperty(ref title, value);
		}

        private bool showRuleInformation;
        public bool ShowRuleInformation
        {
            get { return showRuleInformation; }
            set { SetProperty(ref showRuleInformation, value); }
        }

        private string source;
		public string Source
		{
			get => source;
			set => SetProperty(ref source, value);
		}
        #endregion

        #region -- Commands --

        public IAsyncCommand NextCommand { get; }
        public IAsyncCommand CompleteCommand { get; }
		public IAsyncCommand RefreshCommand { get; }

		#endregion

		#region -- Constructor --

        public PloomSiteViewModel()
        {
            ShowRuleInformation = IntroLaunchSettings.IsFirstLaunchPloomSitePage;

			NextCommand = new AsyncCommand(async () =>
			{
				// Clears both the persisted flag and the bound property, so later visits load at
				// once through OnNavigatedTo.
				IntroLaunchSettings.IsFirstLaunchPloomSitePage = ShowRuleInformation = false;
				await InitAsync();
			});

			CompleteCommand = new AsyncCommand(async () =>
            {
                await NavigationService.TryNavigateBackAsync();
            });


			RefreshCommand = new AsyncCommand(async () => await InitAsync());
		}

        #endregion

        #region -- Overrided methods --

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // While the rule screen is shown, loading waits until NextCommand runs.
            if (!ShowRuleInformation)
                await InitAsync();
        }

		#endregion

		#region -- Private methods --

		private async Task InitAsync()
		{
			// A refresh that arrives while a load is running is dropped rather than queued, so
			// only one request runs at a time.
			if (IsRunning)
				return;
			else
				IsRunning = true;

			Source = await ApiService.GetPloomSiteUrlAsync();

			IsRunning = false;
		}
		#endregion
	}
}
