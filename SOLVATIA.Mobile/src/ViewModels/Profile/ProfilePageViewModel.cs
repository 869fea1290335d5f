/*
 * Drives the profile tab. It loads the contact from the API, tracks whether its fields are filled,
 * and sends the user on to the intro, edit, document-selection and save pages. When the tab
 * becomes active, RaiseIsActiveChanged shows the onboarding popup on the first visit and requests
 * a forced reload every time. OnNavigatedTo works as a router: pages coming back here send a keyed
 * parameter set, and the matching modal page is opened with it. Refresh and the edit commands
 * share IsRunning, so while one runs the others return at once.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfilePageViewModel : ViewModelBase, IActiveAware
    {
        private bool isFieldsCompleted;
        private Contact contact;
        private bool isActive;

        public bool IsFieldsCompleted
        {
            get { return isFieldsCompleted; }
            set { SetProperty(ref isFieldsCompleted, value); }
        }

        public Contact Contact
        {
            get { return contact; }
            set { SetProperty(ref contact, value); }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // SetProperty calls RaiseIsActiveChanged only when the value actually changes, so
                // assigning the same value twice does not reload twice.
                SetProperty(ref isActive, value, RaiseIsActiveChanged);
            }
        }

        public event EventHandler IsActiveChanged;

        public IAsyncCommand EditProfileDataCommand { get; }

        public IAsyncCommand LaunchProfilePopupCommand { get; }

        public IAsyncCommand EditInnCommand { get; }

        public IAsyncCommand RefreshCommand { get; }

        public ProfilePageViewModel() : base()
        {
            LaunchProfilePopupCommand = new AsyncCommand(LaunchPopupAsync);
            EditInnCommand = new AsyncCommand(EditInnAsync);
            EditProfileDataCommand = new AsyncCommand(EditProfileDataAsync);
            // The bound refresh always forces a reload instead of using the method's default of
            // false.
            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only the first matching key is handled, in this order. A set carrying both
            // PopupParameters and ForceRefresh opens the popup page and skips the refresh.
            if (parameters.TryGetValue(nameof(PopupParameters), out PopupParameters popupParameters))
            {
                var fullPagePopupParameters = new NavigationParameters
                {
                    { nameof(PopupParameters), popupParameters }
                };

                // OnNavigatedTo is synchronous, so this navigation is started and finishes after
                // the method returns.
                NavigationService.TryNavigateModallyAsync("FullPagePopup", fullPagePopupParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue("SaveProfileData", out NavigationParameters navigationParameters))
            {
                NavigationService.TryNavigateModallyAsync("ProfileSaveDataPage", navigationParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue("OpenEditProfile", out NavigationParameters editParameters))
            {
                NavigationService.TryNavigateModallyAsync("ProfileEditDataPage", editParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue("ProfileChanged", out NavigationParameters changedParameters))
            {
                NavigationService.TryNavigateModallyAsync("ProfileSelectDocumentMainPage", changedParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue("ForceRefresh", out bool forceRefresh))
            {
                RefreshAsync(forceRefresh);
            }
        }

        protected virtual void RaiseIsActiveChanged()
        {
            if (IsActive)
            {
                // The flag is cleared before the popup is launched, so a later activation reads
                // false and skips it.
                if (IntroLaunchSettings.IsFirstLaunchProfilePage)
                {
                    IntroLaunchSettings.IsFirstLaunchProfilePage = false;
                    LaunchPopupAsync();
                }

                // Neither this call nor the popup launch is awaited, so the popup can appear while
                // the contact is still loading.
                RefreshAsync(true);
            }

            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        protected async Task RefreshAsync(bool forceRefresh = false)
        {
            // A running command or a missing connection skips the reload and leaves Contact and
            // IsFieldsCompleted unchanged.
            if (IsRunning || !ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                Contact = await ApiService.GetContactAsync(forceRefresh);
                // IsFilled is computed on the freshly fetched contact. If the fetch throws, both
                // properties keep their previous values.
                IsFieldsCompleted = Contact.IsFilled();
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
            }
        }

        protected async Task LaunchPopupAsync()
        {
            // The close command first dismisses the popup. Then, on the main thread, it opens the
            // intro page only if the contact is not yet filled, passing the contact so the intro
            // page can return it.
            var popupView = new OnboardingPopup(new PopupParameters
            {
                ImageSource = "emoji_onboarding.png",
                ContentMessage = Translation.ProfileOnboardingDescription,
                ButtonTitle = Translation.ThanksTitle,
                CloseCommand = new DelegateCommand(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (!Contact.IsFilled())
                        {
                            var p = new NavigationParameters
                            {
                                { nameof(Contact), Contact }
                            };

                            await NavigationService.TryNavigateModallyAsync("ProfileIntroPage", p, useModalNavigationPage: false);
                        }
                    });
                })
            });
            await PopupNavigation.Instance.PushAsync(popupView);
        }

        protected async Task EditProfileDataAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // IsRunning stays set until the navigation call completes, so a second tap on edit,
            // refresh or the Inn command meanwhile is ignored.
            IsRunning = true;
            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact }
            };

            await NavigationService.TryNavigateModallyAsync("ProfileEditDataPage", parameters, useModalNavigationPage: false);
            IsRunning = false;
        }

        protected async Task EditInnAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact }
            };

            // As in EditProfileDataAsync, IsRunning blocks repeated taps while this navigation is
            // in progress.
            await NavigationService.TryNavigateModallyAsync("ProfileSelectDocumentMainPage", parameters, useModalNavigationPage: false);
            IsRunning = false;
        }
    }
}
