/*
 * Lets the user choose which document to photograph, the INN or the ID card, and passes on the
 * results of those photo flows. OnNavigatedTo checks its keys in a fixed order and acts on the
 * first one present. If none is present, it stores the Contact, which both commands pass to the
 * photo start page.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Helpers;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using SOLVATIA.Mobile.Views.Profile;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileSelectDocumentPageViewModel : ViewModelBase
    {
        #region -- Public properties --

        public Contact Contact { get; private set; }

        public IAsyncCommand OpenInnPageCommand { get; set; }
        public IAsyncCommand OpenIdCardPageCommand { get; set; }

        #endregion

        #region --Constructors--

        public ProfileSelectDocumentPageViewModel()
        {
            OpenInnPageCommand = new AsyncCommand(OpenStartInnPageAsync);
            OpenIdCardPageCommand = new AsyncCommand(OpenStartIdCardPageAsync);
        }

        #endregion

        #region --Overrides--

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Profile data returning from a photo flow goes on to the page that opened this one,
            // through a modal back navigation. The return means Contact is not changed on this
            // path.
            if (parameters.TryGetValue("SaveProfileData", out NavigationParameters takenData))
            {
                // The task is discarded because OnNavigatedTo is synchronous, so the navigation
                // runs without being awaited.
                _ = NavigationService.TryNavigateModallyBackAsync(takenData);
                return;
            }

            if (parameters.TryGetValue("ViewInnPhoto", out NavigationParameters viewPhotoParams))
            {
                _ = NavigationService.TryNavigateModallyAsync(nameof(ProfileViewInnPhotoPage), viewPhotoParams);
                return;
            }

            if (parameters.TryGetValue("ViewIdCardPhoto", out NavigationParameters viewIdCardPhotoParams))
            {
                _ = NavigationService.TryNavigateModallyAsync(nameof(ProfileViewIdCardPhotoPage), viewIdCardPhotoParams);
                return;
            }

            // Reached only when no photo-flow key is present. A navigation without a Contact keeps
            // the previous one.
            if (parameters.TryGetValue("Contact", out Contact contact))
            {
                Contact = contact;
            }
        }

        #endregion

        #region --Commands--

        protected async Task OpenStartInnPageAsync()
        {
            if (IsRunning) return;

            // Permission is checked before IsRunning is set, so a refusal leaves the page free for
            // another try.
            if (!await ValidateCameraPermissionsAsync()) return;

            IsRunning = true;

            var navigationParams = new NavigationParameters
            {
                { "Contact", Contact}
            };

            await NavigationService.TryNavigateModallyAsync(nameof(ProfileStartInnPhotoPage), navigationParams);

            IsRunning = false;
        }

        protected async Task OpenStartIdCardPageAsync()
        {
            if (IsRunning) return;

            if (!await ValidateCameraPermissionsAsync()) return;

            IsRunning = true;

            // The ID card flow always starts with the front side.
            var navigationParams = new NavigationParameters
            {
                { "Contact", Contact},
                { "IdCardSideType", IdCardSideType.Front}
            };

            await NavigationService.TryNavigateModallyAsync(nameof(ProfileStartIdCardPhotoPage), navigationParams);

            IsRunning = false;
        }

        #endregion
    }
}
