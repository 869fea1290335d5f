/*
 * Backs the menu tab: a fixed list of rows bound to commands for changing the PIN, opening two
 * rule pages in the browser, leaving the program and logging out, plus an app version label. As a
 * Prism IActiveAware view model it is told when its tab becomes active, and while the first-launch
 * flag is set it shows a one-time onboarding popup. The commands share the base IsRunning flag, so
 * a tap while another command runs is ignored. Logout takes two stages: the exit command only
 * shows a confirmation popup, and that popup's button performs the logout.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Logging;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.Menu
{
    public class MenuViewModel : ViewModelBase, IActiveAware
    {
        // Fields...
        private readonly IAuthorizationService authorizationService;

        private bool isActive;
        private string appVersion;

        // Properties...
        public bool IsActive
        {
            get => isActive;
            // SetProperty calls RaiseIsActiveChanged only when the value actually changes, not
            // when the same value is assigned again.
            set => SetProperty(ref isActive, value, RaiseIsActiveChanged);
        }

        public string AppVersion
        {
            get => appVersion;
            set => SetProperty(ref appVersion, value);
        }

        public ObservableCollection<MenuItem> Items { get; }

        public event EventHandler IsActiveChanged;

        public IAsyncCommand LaunchMenuPopupCommand { get; }

        public IAsyncCommand ChangePinCodeCommand { get; }

        public IAsyncCommand OpenTermsCommand { get; }

        public IAsyncCommand OpenRulesCommand { get; }

        public IAsyncCommand ExitCommand { get; }

        public IAsyncCommand TerminateParticipationInProgramCommand { get; }

        // Constructor
        public MenuViewModel(IAuthorizationService authorizationService)
        {
            this.authorizationService = authorizationService;

            LaunchMenuPopupCommand = new AsyncCommand(LaunchPopupAsync);
            ChangePinCodeCommand = new AsyncCommand(ChangePinCodeCommandAsync);
            OpenTermsCommand = new AsyncCommand(OpenTermsCommandAsync);
            OpenRulesCommand = new AsyncCommand(OpenRulesCommandAsync);
            ExitCommand = new AsyncCommand(ExitCommandAsync);
            TerminateParticipationInProgramCommand = new AsyncCommand(TerminateParticipationInProgramCommandAsync);

            // Rows appear in this order; each row uses a command created just above, so those
            // assignments have to come first.
            Items = new ObservableCollection<MenuItem>
            {
                new MenuItem
                {
                    Title = Localization.Translation.ChangePinCodeTitle,
                    ImageSource = "vector_key.png",
                    Command = ChangePinCodeCommand
                },
                new MenuItem
                {
                    Title = Localization.Translation.TermsAndConditionsTitle,
                    ImageSource = "vector_terms.png",
                    Command = OpenTermsCommand
                },
                new MenuItem
                {
                    Title = Localization.Translation.RulesAndTermsTitle,
                    ImageSource = "vector_rules.png",
                    Command = OpenRulesCommand
                },
                new MenuItem
                {
                    Title = Localization.Translation.RefuseToParticipateInProgram,
                    ImageSource = "refuse_to_participate.png",
                    Command = TerminateParticipationInProgramCommand
                },
                new MenuItem
                {
                    Title = Localization.Translation.ExitTitle,
                    ImageSource = "exit.png",
                    Command = ExitCommand
                }
            };

            // For example VersionString 1.4.0 and BuildString 27 give v.1.4.0 (27).
            AppVersion = $"v.{AppInfo.VersionString} ({AppInfo.BuildString})";
        }

        // Methods...
        protected virtual void RaiseIsActiveChanged()
        {
            // isActive starts false, so the first change is to true and the popup shows the first
            // time the tab becomes active; clearing the flag makes later changes skip it.
            if (IntroLaunchSettings.IsFirstLaunchMenuPage)
            {
                LaunchMenuPopupCommand.Execute(null);
                IntroLaunchSettings.IsFirstLaunchMenuPage = false;
            }

            // Raised on both activation and deactivation.
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task LaunchPopupAsync()
        {
            var popup = new OnboardingPopup(
                    new PopupParameters()
                    {
                        ImageSource = "emoji_onboarding.png",
                        ContentMessage = Localization.Translation.MenuOnboardingDescription,
                        ButtonTitle = Localization.Translation.ThanksTitle,
                    });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async Task ChangePinCodeCommandAsync()
        {
            if (IsRunning) { return; }

            IsRunning = true;

            // Relative navigation pushes the PIN page onto the current stack, so going back
            // returns to this menu.
            await NavigationService.NavigateAsync(PageNames.ChangePinCodePage);

            IsRunning = false;
        }

        private async Task OpenTermsCommandAsync()
        {
            if (IsRunning) { return; }

            IsRunning = true;

            GlobalSettings.IsInForeground = true;
            // The base address ends in a slash, so standard URI resolution appends the page name
            // instead of replacing the base's last path segment.
            await Browser.OpenAsync(new Uri(new Uri("https://rewards-admin.example/"), "ApplicationUsageRules"));

            IsRunning = false;
        }

        private async Task OpenRulesCommandAsync()
        {
            if (IsRunning) { return; }

            IsRunning = true;

            GlobalSettings.IsInForeground = true;
            await Browser.OpenAsync(new Uri(new Uri("https://rewards-admin.example/"), "ParticipationRules"));

            IsRunning = false;
        }

        private async Task ExitCommandAsync()
        {
            if (IsRunning) { return; }
            try
            {
                IsRunning = true;

                var popup = new BottomPopup(
                        new PopupParameters()
                        {
                            ImageSource = "emoji_question.png",
                            ContentTitle = Localization.Translation.HaveQuestionToYouTitle,
                            ContentMessage = Localization.Translation.ExitQuestionMessage,
                            ButtonTitle = Localization.Translation.ConfirmTitle,
                            ButtonCommand = new DelegateCommand(async () =>
                            {
                                await LogoutAsync();
                            })
                        });

                // Returns once the popup is pushed, so finally clears IsRunning while the popup is
                // still open; otherwise the guard in LogoutAsync would ignore the confirm tap.
                await PopupNavigation.Instance.PushAsync(popup);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        private async Task LogoutAsync()
        {
            if (IsRunning) { return; }

            try
            {
                IsRunning = true;
                ShowLoading();

                // Closes the confirmation popup before the logout call.
                await PopupNavigation.Instance.PopAsync();

                await authorizationService.LogoutAsync();
            }
            catch (Exception ex)
            {
                // Failures in closing the popup or logging out are only logged.
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();

                IsRunning = false;
            }
        }

        private async Task TerminateParticipationInProgramCommandAsync()
        {
            if (IsRunning) { return; }
            try
            {
                // Only pushes the questions popup; errors while pushing are logged.
                var popup = new QuestionsAboutParticipationProgramPopupPage();
                await PopupNavigation.Instance.PushAsync(popup);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }
    }
}
