using SOLVATIA.Mobile.Extensions;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using static SOLVATIA.Mobile.Extensions.NavigationServiceExtensions;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    /// <summary>
    /// Entry page for a survey; opens it modally with a forced refresh.
    /// </summary>
    public class SurveyIntroPageViewModel : ViewModelBase
    {
        public IAsyncCommand OpenSurveyCommand { get; private set; }

        public IAsyncCommand OpenTasksPageCommand { get; private set; }

        public SurveyIntroPageViewModel()
        {
            OpenSurveyCommand = new AsyncCommand(OpenSurveyAsync);
            // The intro is pushed over the task list, so switching back to the tasks goes back to it.
            OpenTasksPageCommand = new AsyncCommand(() => NavigationService.TryNavigateBackAsync());
        }

        public async Task OpenSurveyAsync()
        {
            // Set while the survey opens, so rapid taps start one navigation.
            if (IsRunning)
                return;

            IsRunning = true;

            var navigationParameters = new NavigationParameters
            {
                { nameof(NavigationParameter.ForceRefresh), true }
            };

            await NavigationService.TryNavigateModallyAsync(nameof(Views.Tasks.SurveyPage), navigationParameters);
            IsRunning = false;
        }
    }
}
