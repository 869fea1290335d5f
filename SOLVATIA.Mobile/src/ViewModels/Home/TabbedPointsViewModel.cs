/*
 * Shows the points onboarding popup the first time the points tab becomes active, then raises
 * IsActiveChanged on every activity change. The launch flag is cleared before the popup is pushed,
 * so it shows only once.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;

namespace SOLVATIA.Mobile.ViewModels.Home
{
    public class TabbedPointsViewModel : ViewModelBase, IActiveAware
    {
        private bool isActive;
        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value, RaiseIsActiveChanged); }

        public event EventHandler IsActiveChanged;

        public TabbedPointsViewModel() : base()
        {
        }

        protected virtual void RaiseIsActiveChanged()
        {
            if (IsActive && IntroLaunchSettings.IsFirstLaunchPointsPage)
            {
                IntroLaunchSettings.IsFirstLaunchPointsPage = false;
                ShowIntroPopupAsync();
            }

            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task ShowIntroPopupAsync()
        {
            var parameters = new PopupParameters
            {
                ImageSource = "emoji_onboarding.png",
                ContentMessage = Translation.PointsOnboardingDescription,
                ButtonTitle = Translation.ThanksTitle,
                CloseCommand = new DelegateCommand(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                })
            };
            OnboardingPopup popup = new OnboardingPopup(parameters);
            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
