/*
 * Lets the user pick which document to photograph, the Inn or the id card, or put it off. It also
 * relays results from the photo pages back toward the profile tab. OnNavigatedTo handles one key
 * per call: a returning "SaveProfileData" set is wrapped again and sent back so
 * ProfilePageViewModel opens the save page, the view-photo keys open the matching viewer, and
 * otherwise a Contact parameter is stored. The two open commands check camera permission before
 * navigating, and all three commands use IsRunning to ignore taps while one is in progress.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileSelectDocumentMainPageViewModel : ViewModelBase
    {
        public Contact Contact { get; private set; }

        public IAsyncCommand OpenInnPageCommand { get; set; }

        public IAsyncCommand OpenIdCardPageCommand { get; set; }

        public IAsyncCommand SendLaterCommand { get; set; }

        public ProfileSelectDocumentMainPageViewModel() : base()
        {
            OpenInnPageCommand = new AsyncCommand(OpenStartInnPageAsync);
            OpenIdCardPageCommand = new AsyncCommand(OpenStartIdCardPageAsync);
            SendLaterCommand = new AsyncCommand(SendLaterAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Order matters: a set holding both SaveProfileData and Contact is treated as a relay,
            // and Contact is not updated.
            if (parameters.TryGetValue("SaveProfileData", out NavigationParameters navigationParameters))
            {
                // The inner set is nested again under the same key, because ProfilePageViewModel
                // expects SaveProfileData to hold a NavigationParameters it passes straight to
                // ProfileSaveDataPage.
                var p = new NavigationParameters
                {
                    { "SaveProfileData", navigationParameters }
                };

                // OnNavigatedTo is synchronous, so each navigation in this method is started and
                // completes after it returns.
                NavigationService.TryNavigateModallyBackAsync(p, false);
            }
            else if (parameters.TryGetValue("ViewInnPhoto", out NavigationParameters innParameters))
            {
                NavigationService.TryNavigateModallyAsync("ProfileViewInnPhotoPage", innParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue("ViewIdCardPhoto", out NavigationParameters idParameters))
            {
                NavigationService.TryNavigateModallyAsync("ProfileViewIdCardPhotoPage", idParameters, useModalNavigationPage: false);
            }
            else if (parameters.TryGetValue(nameof(Contact), out Contact contact))
            {
                Contact = contact;
            }
        }

        protected async Task SendLaterAsync()
        {
            if (IsRunning)
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                // A None status stays None; any other status becomes NotVerified so the record
                // is checked again.
                if (Contact.VerificationStatus != VerificationStatusType.None)
                {
                    Contact.VerificationStatus = VerificationStatusType.NotVerified;
                }

                // Only personal fields and the status are sent; InnNumber and the document URLs
                // are left out of this update.
                var contactUpdateValues = new { Contact.Gender, Contact.FirstName, Contact.LastName, Contact.MiddleName,
                    Contact.Birthday, Contact.VerificationStatus };

                // The return value is not inspected, so the page goes back with ForceRefresh
                // whatever the update returns. Only an exception skips the navigation.
                await ApiService.UpdateContactAsync(Contact, contactUpdateValues);

                var p = new NavigationParameters
                {
                    { "ForceRefresh", true }
                };

                // ProfilePageViewModel reads ForceRefresh true and reloads the contact, so the
                // profile tab shows the status written above.
                await NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);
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

        protected async Task OpenStartInnPageAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // Permission is checked before IsRunning is set, so a denied permission leaves every
            // command usable.
            if (!await ValidateCameraPermissionsAsync())
            {
                return;
            }

            IsRunning = true;

            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact }
            };

            await NavigationService.TryNavigateModallyAsync("ProfileStartInnPhotoPage", parameters, useModalNavigationPage: false);
            IsRunning = false;
        }

        protected async Task OpenStartIdCardPageAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (!await ValidateCameraPermissionsAsync())
            {
                return;
            }

            IsRunning = true;

            // Besides the contact, the id card page gets IdCardSideType.Front; the Inn page
            // receives only the contact.
            var parameters = new NavigationParameters
            {
                { nameof(Contact), Contact },
                { nameof(IdCardSideType), IdCardSideType.Front }
            };

            await NavigationService.TryNavigateModallyAsync("ProfileStartIdCardPhotoPage", parameters, useModalNavigationPage: false);
            // IsRunning is cleared only after the navigation call returns, so taps on any of the
            // three commands are ignored until then.
            IsRunning = false;
        }
    }
}
