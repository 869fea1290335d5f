/*
 * Base view model for Prism pages: it resolves shared services from the container, exposes
 * lifecycle hooks as empty virtuals, and offers helpers for loading messages, permission checks
 * with settings popups, guarded invocation with logging, and routing on navigation parameters.
 * Subclasses use IsRunning as a busy flag around their async commands and call ShowLoading and
 * HideLoading in pairs. OnNavigatedTo shows a pending INN verification popup stored in
 * NotificationSettings once a page can show it, so overrides call the base first. Destroy cancels
 * the shared token, after which any request using CancellationToken sees it cancelled.
 */
using Acr.UserDialogs;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.AppModel;

namespace SOLVATIA.Mobile.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, INavigatedAware, IPageLifecycleAware, IDestructible
    {
        #region Constant fields

        /// <summary>
        /// Page size constant available to subclasses.
        /// </summary>
        public const int PageSize = 10;

        #endregion Constant fields

        #region Private fields

        /// <summary>
        /// One source per view model, created with it and never replaced, so once cancelled the
        /// token stays cancelled for the rest of the instance's life.
        /// </summary>
        private readonly CancellationTokenSource _networkTokenSource = new CancellationTokenSource();

        private string _title;
        private bool _isRunning;
        private int itemThreshold;

        #endregion Private fields

        #region Properties

        /// <summary>
        /// Subclasses pass this to their network calls; Destroy or CancelNetworkRequests cancels
        /// all of them at once.
        /// </summary>
        public CancellationToken CancellationToken => _networkTokenSource?.Token ?? CancellationToken.None;

        public INavigationService NavigationService { get; private set; }
        public IJTIApiService ApiService { get; private set; }
        public ILogger Logger { get; private set; }
        public IAppSettingsService AppSettingsService { get; private set; }

        public string Title
        {
            get => _title; set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Set by subclasses as a busy flag so a second command tap returns early; changes notify
        /// the view through SetProperty.
        /// </summary>
        public bool IsRunning
        {
            get => _isRunning; set => SetProperty(ref _isRunning, value);
        }

        public int ItemThreshold
        {
            get => itemThreshold; set => SetProperty(ref itemThreshold, value);
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Each null argument is resolved from the Prism container, so subclasses calling base()
        /// get all four services; the application container must exist before any view model is
        /// built.
        /// </summary>
        public ViewModelBase(
            IJTIApiService apiService = null,
            INavigationService navigationService = null,
            ILogger logger = null,
            IAppSettingsService appSettingsService = null)
        {
            ApiService = apiService ?? PrismApplicationBase.Current.Container.Resolve<IJTIApiService>();
            NavigationService = navigationService ?? PrismApplicationBase.Current.Container.Resolve<INavigationService>();
            Logger = logger ?? PrismApplicationBase.Current.Container.Resolve<ILogger>();
            AppSettingsService = appSettingsService ?? PrismApplicationBase.Current.Container.Resolve<IAppSettingsService>();
        }

        #endregion Constructors

        #region IInitialize implementation

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        #endregion IInitialize implementation

        #region IPageLifecycleAware implementation

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        #endregion IPageLifecycleAware implementation

        #region INavigatedAware implementation

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Handles a pending INN verification notification; the checks run in order and any early
        /// return leaves the pending value stored for a later navigation.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            if (Application.Current.MainPage is null)
            {
                // With no main page yet no popup can be shown, so the pending value is kept.
                return;
            }

            // settings is contains value, case push opening
            if (string.IsNullOrEmpty(NotificationSettings.ShowInnVerificationPopup))
            {
                return;
            }

            // parameter is contains value, case push notification opening, we dont need to handle
            if (parameters.TryGetValue<NavigationParameters>("OpenOOSCheckTask", out _))
            {
                // Navigation opened from an OOS check push is left alone; the pending popup waits
                // for a later page.
                return;
            }

            // When push events cannot be shown yet, the stored value survives until a later
            // navigation.
            if (App.CanShowPushEventReceived())
            {
                // settings show popup type, clear settings
                if (Enum.TryParse<NotificationEventType>(NotificationSettings.ShowInnVerificationPopup, out var notificationEventType))
                {
                    App.ShowInnVerificationPopup(notificationEventType);
                }

                // Cleared whether or not parsing succeeded, so an unparseable value is dropped
                // without a popup and a parsed one is shown only once.
                NotificationSettings.ShowInnVerificationPopup = null;
            }
        }

        #endregion INavigatedAware implementation

        #region IDestructible implementation

        public virtual void Destroy()
        {
            // Cancels the token handed out through CancellationToken.
            CancelNetworkRequests();
        }

        #endregion IDestructible implementation

        #region General methods

        protected void ShowLoading(string message = null)
        {
            // Loading visibility is driven by messages, so each ShowLoading needs a matching
            // HideLoading; a null message falls back to the localized loading text.
            MessagingService.Instance.SendMessage("DialogShowLoadingMessage", message ?? Translation.Loading);
        }

        protected void HideLoading()
        {
            MessagingService.Instance.SendMessage("DialogHideLoadingMessage");
        }

        public void CancelNetworkRequests()
        {
            this._networkTokenSource.Cancel();
        }

        public bool ValidateInternetConnection()
        {
            if (!App.NetworkConnected)
            {
                // The failure is broadcast for listeners to present; callers only get false.
                MessagingService.Instance.SendMessage(MessageConstants.INTERNET_VALIDATION_FAILED);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the camera permission ends up Granted; otherwise the settings
        /// popup is shown first and the caller should stop.
        /// </summary>
        public async Task<bool> ValidateCameraPermissionsAsync()
        {
            if (!await IsCameraPermissionEnabledAsync())
            {
                await ShowCameraEnablePopupAsync();
                return false;
            }

            return true;
        }

        public async Task<bool> ValidateLocationPermissionsAsync()
        {
            if (!await IsLocationPermissionEnabledAsync())
            {
                await ShowLocationEnablePopupAsync();
                return false;
            }

            return true;
        }

        protected static async Task<bool> IsStoragePermissionEnabledAsync()
        {
            var readEnabled = await IsPermissionEnabledAsync<Permissions.StorageRead>();
            var writeEnabled = await IsPermissionEnabledAsync<Permissions.StorageWrite>();

            // Both permissions are requested in turn, even when the first is refused.
            return readEnabled && writeEnabled;
        }

        protected static async Task<bool> IsCameraPermissionEnabledAsync()
        {
            return await IsPermissionEnabledAsync<Permissions.Camera>();
        }

        protected static async Task<bool> IsLocationPermissionEnabledAsync()
        {
            return await IsPermissionEnabledAsync<Permissions.LocationWhenInUse>();
        }

        /// <summary>
        /// Checks before requesting so an already granted permission shows no system prompt; any
        /// final status other than Granted, such as Denied or Unknown, counts as false.
        /// </summary>
        protected static async Task<bool> IsPermissionEnabledAsync<T>()
            where T : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<T>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<T>();
            }

            return status == PermissionStatus.Granted;
        }

        private async Task ShowCameraEnablePopupAsync()
        {
            // Opened as a full-page popup whose single button sends the user to the app settings,
            // where the permission can be enabled.
            var popupParameters = new PopupParameters()
            {
                ImageSource = "ic_error_emoji.png",
                PageTitle = Translation.CameraPermissionTitle,
                ContentTitle = Translation.EnableCameraPermissionTitle1Pt + Environment.NewLine + Translation.EnableCameraPermissionTitle2Pt,
                ContentMessage = Translation.EnableCameraPermissionMessage,
                ButtonTitle = Translation.GoToSettingsTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    AppSettingsService.OpenAppSettings();
                }),
            };

            var p = new NavigationParameters
            {
                { "PopupParameters", popupParameters },
            };

            await NavigationService.TryNavigateModallyAsync("FullPagePopup", p, useModalNavigationPage: false);
        }

        private async Task ShowGaleryEnablePopupAsync()
        {
            // Same popup layout as the camera one, with gallery texts.
            var popupParameters = new PopupParameters()
            {
                ImageSource = "ic_error_emoji.png",
                PageTitle = Translation.GaleryPermissionPageTitle,
                ContentTitle = Translation.EnableGaleryPermissionTitle1Pt + Environment.NewLine + Translation.EnableGaleryPermissionTitle2Pt,
                ContentMessage = Translation.EnableGaleryPermissionMessage,
                ButtonTitle = Translation.GoToSettingsTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    AppSettingsService.OpenAppSettings();
                }),
            };

            var p = new NavigationParameters
            {
                { "PopupParameters", popupParameters },
            };

            await NavigationService.TryNavigateModallyAsync("FullPagePopup", p, useModalNavigationPage: false);
        }

        private async Task ShowLocationEnablePopupAsync()
        {
            // Location variant of the settings popup, used by ValidateLocationPermissionsAsync.
            var popupParameters = new PopupParameters()
            {
                ImageSource = "ic_error_emoji.png",
                PageTitle = Translation.GeolocationTitle,
                ContentTitle = Translation.EnableGeolocationTitle,
                ContentMessage = Translation.EnableGeolocationMessage,
                ButtonTitle = Translation.GoToSettingsTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    AppSettingsService.OpenAppSettings();
                }),
            };

            var p = new NavigationParameters
            {
                { "PopupParameters", popupParameters },
            };

            await NavigationService.TryNavigateModallyAsync("FullPagePopup", p, useModalNavigationPage: false);
        }

        public void TryInvokeAction(Action action, Action catchAction = null)
        {
            // A null action does nothing; exceptions are logged and the optional catchAction runs,
            // whose own exceptions are not caught.
            try { action?.Invoke(); }
            catch (Exception e)
            {
                Logger.Report(e);
                catchAction?.Invoke();
            }
        }

        public async Task TryInvokeFuncAsync(Func<Task> func, Func<Task> catchFunc = null)
        {
            // With a null func, awaiting the null Task throws NullReferenceException, which is
            // logged and handled like any other failure.
            try { await func?.Invoke(); }
            catch (Exception e)
            {
                Logger.Report(e);
                if (catchFunc != null)
                {
                    await catchFunc.Invoke();
                }
            }
        }

        public async Task<T> TryInvokeFuncAsync<T>(Func<Task<T>> func, Func<Task<T>> catchFunc = null)
        {
            // On failure returns catchFunc's result, or default(T) (null, 0 or false) when none is
            // given.
            try { return await func?.Invoke(); }
            catch (Exception e)
            {
                Logger.Report(e);
                return catchFunc != null ? await catchFunc.Invoke() : default;
            }
        }

        public async Task ShowNearExpiredPopupAsync(DateTime expiredDate)
        {
            // The title ends with the deadline time in 24-hour form, e.g. 14:05 for 2:05 PM; the
            // button only closes the popup.
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_task_soon_expired_emoji.png",
                ContentTitle = $"{Translation.TaskSoonExpiredTitle} {expiredDate:HH:mm}",
                ContentMessage = Translation.TaskSoonExpiredMessage,
                ButtonCommand = new DelegateCommand(async () => { await PopupNavigation.Instance.PopAsync(true); }),
                ButtonTitle = Translation.GoToTaskTitle
            });

            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        /// <summary>
        /// Returns true when it started a navigation, telling the caller to skip its own handling;
        /// the navigations are started without being awaited.
        /// </summary>
        public bool IsOnNavigatedToOOSCheck(INavigationParameters parameters)
        {
            // case completed
            if (parameters.TryGetValue("OOSCheckCompleted", out bool oosCheckCompleted))
            {
                // A false OOSCheckCompleted falls through to the OpenOOSCheckTask check.
                if (oosCheckCompleted)
                {
                    NavigationService.TryNavigateModallyAsync("OOSCheckSendedPage", useModalNavigationPage: false);
                    return true;
                }
            }

            // case start
            if (parameters.TryGetValue("OpenOOSCheckTask", out NavigationParameters navigationParameters))
            {
                NavigationService.TryNavigateModallyAsync("OOSCheckPage", navigationParameters, false);
                return true;
            }

            return false;
        }

        public bool IsOnNavigatedToScanning(INavigationParameters parameters)
        {
            // case from deeplink params
            if (parameters.TryGetValue("Page", out string page))
            {
                // A deep-link Page name wins over the other keys and receives the full parameter
                // set, including Page itself.
                NavigationService.TryNavigateModallyAsync(page, parameters, false);
                return true;
            }

            // case completed
            if (parameters.TryGetValue("ScanningCompleted", out NavigationParameters scanningCompletedParameters))
            {
                NavigationService.TryNavigateModallyAsync("ScanningAcceptedPage", scanningCompletedParameters, useModalNavigationPage: false);
                return true;
            }

            // case open
            if (parameters.TryGetValue("OpenScanningTask", out NavigationParameters navigationParameters))
            {
                NavigationService.TryNavigateModallyAsync("ScanningPage", navigationParameters, false);
                return true;
            }

            // Checks run in this order, so when several keys are present only the first match
            // navigates.
            if (parameters.TryGetValue("ScanningSent", out NavigationParameters scanningSendedParameters))
            {
                NavigationService.TryNavigateModallyAsync("ScanningSentPage", scanningSendedParameters, useModalNavigationPage: false);
                return true;
            }

            return false;
        }

        public bool IsOnNavigatedToPhoto(INavigationParameters parameters)
        {
            // case open
            if (parameters.TryGetValue("OpenPhotoTask", out NavigationParameters navigationParameters))
            {
                // Same pattern as the OOS and scanning routers: the first matching key navigates
                // and returns true.
                NavigationService.TryNavigateModallyAsync("PhotoViewTaskPage", navigationParameters, false);
                return true;
            }

            // case comleted
            if (parameters.TryGetValue("PhotoSent", out NavigationParameters photoSentParameters))
            {
                NavigationService.TryNavigateModallyAsync("PhotoSentPage", photoSentParameters, useModalNavigationPage: false);
                return true;
            }

            return false;
        }

        #endregion General methods
    }
}
