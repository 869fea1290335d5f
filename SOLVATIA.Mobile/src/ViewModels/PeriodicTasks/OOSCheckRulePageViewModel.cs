/*
 * Shows the rule screen of an out-of-stock check task and sends the user on to the check. On
 * navigation in, it takes the task from the "PeriodicTask" parameter and gives it a fixed default
 * instruction title when the task has none. It also turns on the default instruction when the task
 * has no instruction text. The next command clears the first-launch intro flag and closes this
 * modal page, nesting the task under "OpenOOSCheckTask" for the page beneath.
 */
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class OOSCheckRulePageViewModel : ViewModelBase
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

        public OOSCheckRulePageViewModel() : base()
        {
            NextCommand = new AsyncCommand(NextAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                periodicTask.TaskInstructionTitle = string.IsNullOrEmpty(periodicTask.TaskInstructionTitle)
                    ? "Наявні SKU"
                    : periodicTask.TaskInstructionTitle;

                PeriodicTask = periodicTask;
            }

            // This runs even when no task came in. The null-conditional then reads the task
            // already held, or null, and a null task also shows the default instruction.
            ShowDefaultInstruction = string.IsNullOrEmpty(PeriodicTask?.TaskInstruction);
        }

        protected async Task NextAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            IntroLaunchSettings.IsFirstLaunchOOSCheckPage = false;

            var navigationParameters = new NavigationParameters
            {
                { "OpenOOSCheckTask", new NavigationParameters { { "PeriodicTask", PeriodicTask } } }
            };

            await NavigationService.TryNavigateModallyBackAsync(navigationParameters, false);

            IsRunning = false;
        }
    }
}
