/*
 * Gates the app behind a biometric check or a PIN, then checks the device location before letting
 * the user continue. On navigation the biometric prompt is tried first. If biometrics are
 * unavailable, a SHOW_KEYBOARD message is sent so the PIN entry can be used instead. Biometric
 * success and PinPassedCommand then follow the same steps: get location permission, read the
 * position, ask the server whether that region is restricted, update the contact record, and
 * navigate to FindPosPage. Each call to PinEnteredCommand counts as a wrong attempt, and reaching
 * Constants.MaxWrongPinNumber logs the user out. The shared IsRunning flag keeps these flows from
 * overlapping.
 */
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Controls;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using SOLVATIA.Common.Dto;

namespace SOLVATIA.Mobile.ViewModels.PinCode
{
    public class PinCodeViewModel:ViewModelBase
    {
        /// <summary>
        /// Used here only to log out, either from the forgot-PIN command or after too many wrong
        /// attempts.
        /// </summary>
        private readonly IAuthorizationService authorizationService;
        private string expectedPinCode;
        private int wrongPinCounter;

        /// <summary>
        /// Copied once from the authenticated account in the constructor, so later changes to the
        /// account's PIN are not picked up by this instance.
        /// </summary>
        public string ExpectedPinCode
        {
            get => expectedPinCode;
            set => SetProperty(ref expectedPinCode, value);
        }

        /// <summary>
        /// Starts at 0 and is only ever incremented here; nothing resets it after a logout.
        /// </summary>
        public int WrongPinCounter
        {
            get => wrongPinCounter;
            set => SetProperty(ref wrongPinCounter, value);
        }

        public IAsyncCommand PinPassedCommand { get; }
        public IAsyncCommand<PinCodeEntry> ForgotPinCommand { get; }
        public IAsyncCommand<PinCodeEntry> PinEnteredCommand { get; }

        public PinCodeViewModel(
            IAuthenticateService authenticateService,
            IAuthorizationService authorizationService
            )
        {
            this.authorizationService = authorizationService;

            ExpectedPinCode = authenticateService.Account.PinCode;
            WrongPinCounter = 0;

            PinPassedCommand = new AsyncCommand(PinPassedAsync);
            // "Forgot PIN" goes straight to logout; the entry parameter is only used to drop
            // focus.
            ForgotPinCommand = new AsyncCommand<PinCodeEntry>(LogoutAsync);
            PinEnteredCommand = new AsyncCommand<PinCodeEntry>(OnEntered);
        }

        /// <summary>
        /// This is async void because it overrides a synchronous hook, but BiometricAuthorizeAsync
        /// catches every exception, so none escape here.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await BiometricAuthorizeAsync();
        }
        private async Task BiometricAuthorizeAsync()
        {
            // If another flow holds IsRunning, this returns at once and the keyboard message is
            // not sent either.
            if (IsRunning) return;

            try
            {

                IsRunning = true;

                var available = await CrossFingerprint.Current.IsAvailableAsync();

                // No biometrics on the device means the PIN keyboard is shown instead. The finally
                // block still calls HideLoading even though ShowLoading was never called.
                if (available == false)
                {
                    MessagingService.Instance.SendMessage(MessageConstants.SHOW_KEYBOARD);
                    return;
                }

                var configuration = new AuthenticationRequestConfiguration(Translation.BiometricAuthRequestTitle, Translation.BiometricAuthRequestReason)
                {
                    CancelTitle = Translation.BiometricAuthRequestCancelTitle
                };

                var authResult = await CrossFingerprint.Current.AuthenticateAsync(configuration);

                // A failed or cancelled prompt returns quietly and leaves the user on the PIN
                // screen.
                if (authResult.Authenticated == false)
                {
                    return;
                }

                ShowLoading();

                if (!await CheckLocationPermissionsAsync())
                {
                    await ShowLocationAccessDeniedPopupAsync();
                    return;
                }

                // If location services are switched off on the device, Xamarin.Essentials throws
                // FeatureNotEnabledException here, which the first catch handles.
                var position = await Geolocation.GetLocationAsync();

                var checkRestrictedRegionDto = new CheckRestrictedRegionDto { Latitude = position.Latitude, Longitude = position.Longitude };
                // The server decides from the coordinates whether the app may be used; false
                // blocks navigation and shows a popup.
                var geoAvailable = await ApiService.CheckRestrictedRegionAsync(checkRestrictedRegionDto);
               
                if (!geoAvailable)
                {
                    await NotAvailableRegionAsync();
                    return;
                }

                await OpenNextPageAsync();
                
            }
            catch(FeatureNotEnabledException ex)
            {
                // Only the device-wide "location disabled" case gets its own popup; the
                // permission-denied case is handled earlier through the return value of
                // CheckLocationPermissionsAsync.
                Logger.Report(ex);

                await ShowLocationServiceNotAvailableAccessPopupAsync();
            }
            catch (Exception ex)
            {
                // Any other failure, such as a network error, is only logged and the user stays on
                // this page.
                Logger.Report(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the loading indicator and
                // the IsRunning guard are always released.
                HideLoading();
                IsRunning = false;
            }
        }

        /// <summary>
        /// Repeats the post-authentication steps of BiometricAuthorizeAsync, starting after the
        /// biometric prompt.
        /// </summary>
        private async Task PinPassedAsync()
        {
            if (IsRunning) return;

            try
            {
                IsRunning = true;

                ShowLoading();

                if (!await CheckLocationPermissionsAsync())
                {
                    await ShowLocationAccessDeniedPopupAsync();
                    return;
                }

                var position = await Geolocation.GetLocationAsync();
                var checkRestrictedRegionDto = new CheckRestrictedRegionDto { Latitude = position.Latitude, Longitude = position.Longitude};

                var geoAvailable = await ApiService.CheckRestrictedRegionAsync(checkRestrictedRegionDto);
               
                if (!geoAvailable)
                {
                    await NotAvailableRegionAsync();
                    return;
                }

                await OpenNextPageAsync();
            }
            catch(FeatureNotEnabledException ex)
            {
                Logger.Report(ex);

                await ShowLocationServiceNotAvailableAccessPopupAsync();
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

        private async Task OpenNextPageAsync()
        {
            var contact = await ApiService.GetContactAsync();

            // For example, VersionString "1.2.0" and BuildString "45" give "v.1.2.0 (45)".
            contact.MobAppVersion = $"v.{AppInfo.VersionString} ({AppInfo.BuildString})";
            contact.LastLoginDate = DateTime.UtcNow;
            // Semicolon-separated platform, manufacturer, model and OS version.
            contact.MobAppPlatform = $"{DeviceInfo.Platform};{DeviceInfo.Manufacturer};{DeviceInfo.Model};{DeviceInfo.VersionString}";

            // The anonymous object names exactly the three fields set above. It is passed with the
            // full contact so the update call knows which fields changed.
            var modifiedFields = new
            {
                contact.MobAppVersion,
                contact.LastLoginDate,
                contact.MobAppPlatform
            };

            await ApiService.UpdateContactAsync(contact, modifiedFields);

            // The leading "/" makes this an absolute Prism navigation, which replaces the stack so
            // the PIN page is not left underneath.
            await NavigationService.NavigateAsync("/NavigationPage/FindPosPage");
        }

        private async Task LogoutAsync(PinCodeEntry entry)
        {
            // If another flow is running, the logout is skipped. The counter stays at or above the
            // limit, so the next entry tries the logout again.
            if (IsRunning) return;

            try
            {
                IsRunning = true;

                ShowLoading();

                // The null-conditional allows the command to run without an entry parameter.
                entry?.Unfocus();

                await authorizationService.LogoutAsync();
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

        private async Task OnEntered(PinCodeEntry entry)
        {
            // Every call counts as a wrong attempt. For example, with a limit of 3, the third call
            // triggers the logout.
            WrongPinCounter++;

            if (WrongPinCounter >= Constants.MaxWrongPinNumber)
            {
                await LogoutAsync(entry);
                return;
            }
        }

        private async Task NotAvailableRegionAsync()
        {
            // The popup's button pops the topmost popup, which is this one when nothing else was
            // pushed after it.
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.AccessIsDenied,
                ContentMessage = Translation.CurrentGeoNotAvailable,
                ButtonTitle = Translation.GotItTitle,
                ButtonCommand = new DelegateCommand(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                })
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async Task ShowLocationAccessDeniedPopupAsync()
        {
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.AccessToGeolocation,
                ContentMessage = Translation.AllowAccessToGeoForApp,
                ButtonTitle = Translation.GotItTitle,
                ButtonCommand = new DelegateCommand(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                })
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Asks for permission only when it is not already granted. The request is made on the main
        /// thread because it can show a system dialog.
        /// </summary>
        private async Task<bool> CheckLocationPermissionsAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
                status = await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    return await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                });

            // Any status other than Granted, including Denied, Restricted or Unknown, counts as no
            // permission.
            return status == PermissionStatus.Granted;
        }

        private async Task ShowLocationServiceNotAvailableAccessPopupAsync()
        {
            // Shown for FeatureNotEnabledException, meaning location is switched off for the whole
            // device rather than denied to the app.
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.AccessToGeolocation,
                ContentMessage = Translation.LocationServicesNotEnabledOnDevice,
                ButtonTitle = Translation.GotItTitle,
                ButtonCommand = new DelegateCommand(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                })
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
