/*
 * Shows the scanning instructions for a periodic task that arrives through navigation. An empty
 * instruction title is replaced by the translated default before the task is exposed. On Next, it
 * checks camera permission. It then goes back to the previous page with nested parameters that ask
 * that page to open the scanning task.
 */
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using static SOLVATIA.Mobile.Extensions.NavigationServiceExtensions;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class ScanningRulePageViewModel : ViewModelBase
    {
        private PeriodicTask periodicTask;
        private bool showDefaultInstruction;

        public PeriodicTask PeriodicTask
        {
            get => periodicTask;
            set => SetProperty(ref periodicTask, value);
        }

        public bool ShowDefaultInstruction
        {
            get => showDefaultInstruction;
            set => SetProperty(ref showDefaultInstruction, value);
        }

        public IAsyncCommand NextCommand { get; set; }

        public ScanningRulePageViewModel()
        {
            NextCommand = new AsyncCommand(NextAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue(nameof(PeriodicTask), out PeriodicTask periodicTask))
            {
                periodicTask.TaskInstructionTitle = string.IsNullOrEmpty(periodicTask.TaskInstructionTitle)
                    ? Translation.ScanningQrTitle
                    : periodicTask.TaskInstructionTitle;

                PeriodicTask = periodicTask;
            }

            // True when there is no task or its instruction is null or empty, so the view falls
            // back to the default instruction.
            ShowDefaultInstruction = string.IsNullOrEmpty(PeriodicTask?.TaskInstruction);
        }

        private async Task NextAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            // Without camera permission nothing changes: the first-launch flag stays set and no
            // navigation happens.
            if (!await ValidateCameraPermissionsAsync())
            {
                IsRunning = false;
                return;
            }

            IntroLaunchSettings.IsFirstLaunchScanningPage = false;

            // The outer key names the path to open; its value holds the parameters for that page,
            // here the task.
            var navigationParameters = new NavigationParameters
            {
                { nameof(NavigationPath.OpenScanningTask), new NavigationParameters
                {
                    { nameof(PeriodicTask), PeriodicTask }
                } }
            };

            await NavigationService.TryNavigateModallyBackAsync(navigationParameters);

            IsRunning = false;
        }
    }
}
