/*
 * Wires up the Prism container and decides where navigation starts and where it resumes. Prism
 * runs RegisterTypes before OnInitialized. RegisterTypes registers singleton services, one shared
 * logger and every page with its view model. OnInitialized subscribes to the logout message, then
 * navigates to the URI that GetStartUriAsync builds from the stored account, the rules flag and
 * the PIN. OnResume builds the same URI but navigates only when it is the PIN page.
 * GlobalSettings.IsInForeground is shared state: it is set before leaving for an outside app, as
 * the push-link path here does, and is read and cleared on resume.
 */
using Prism;
using Prism.Ioc;
using Prism.Logging;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Mobile.Services.Logging;
using SOLVATIA.Mobile.ViewModels;
using SOLVATIA.Mobile.ViewModels.Auth;
using SOLVATIA.Mobile.ViewModels.Home;
using SOLVATIA.Mobile.ViewModels.Intro;
using SOLVATIA.Mobile.ViewModels.Menu;
using SOLVATIA.Mobile.ViewModels.News;
using SOLVATIA.Mobile.ViewModels.Notifications;
using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
using SOLVATIA.Mobile.ViewModels.PinCode;
using SOLVATIA.Mobile.ViewModels.Points;
using SOLVATIA.Mobile.ViewModels.Popups;
using SOLVATIA.Mobile.ViewModels.Pos;
using SOLVATIA.Mobile.ViewModels.Profile;
using SOLVATIA.Mobile.ViewModels.Tasks;
using SOLVATIA.Mobile.Views;
using SOLVATIA.Mobile.Views.Auth;
using SOLVATIA.Mobile.Views.Home;
using SOLVATIA.Mobile.Views.Intro;
using SOLVATIA.Mobile.Views.Menu;
using SOLVATIA.Mobile.Views.News;
using SOLVATIA.Mobile.Views.Notifications;
using SOLVATIA.Mobile.Views.PeriodicTasks;
using SOLVATIA.Mobile.Views.PinCode;
using SOLVATIA.Mobile.Views.Points;
using SOLVATIA.Mobile.Views.Popups;
using SOLVATIA.Mobile.Views.Pos;
using SOLVATIA.Mobile.Views.Profile;
using SOLVATIA.Mobile.Views.Tasks;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace SOLVATIA.Mobile
{
    /// <summary>
    /// The application: registers the services and pages, picks the first page from the stored
    /// account and settings, and holds the statics the view models call.
    /// </summary>
    public partial class App : PrismApplication
    {
        #region Constructors

        /// <summary>
        /// The platform passes its initializer, which registers what only the phone can do
        /// (ILogEventService).
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        #endregion Constructors

        #region Statics the view models call

        /// <summary>
        /// True only when Essentials reports full Internet access; None, Local, ConstrainedInternet
        /// and Unknown all give false.
        /// </summary>
        public static bool NetworkConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// A push popup may be shown while the user is signed in and past the sign-in pages.
        /// </summary>
        public static bool CanShowPushEventReceived()
        {
            // The method is static, so the service is resolved through the running application's
            // container on each call rather than injected.
            var authenticateService = Current.Container.Resolve<IAuthenticateService>();
            // All three checks must pass. During login the main page is the bare LoginPage, and
            // during onboarding or PIN entry another page is the root, so the popup is held back
            // in those states.
            return authenticateService.HasAccount && Current.MainPage is NavigationPage navigationPage
                && navigationPage.RootPage is TabbedHomePage;
        }

        public static void ShowInnVerificationPopup(NotificationEventType eventType)
        {
            // Only the two verification event types produce a popup; any other type returns
            // without showing anything.
            var isSuccess = eventType == NotificationEventType.ITNsuccessfulverification;
            if (!isSuccess && eventType != NotificationEventType.ITNunsuccessfulverification)
            {
                return;
            }

            // Image, title and message switch together on isSuccess; the button pops the top of
            // the popup stack.
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = isSuccess ? "ic_good_job_emoji.png" : "ic_error_emoji.png",
                ContentTitle = isSuccess ? Translation.GreatTitle : Translation.OopsTitle,
                ContentMessage = isSuccess ? Constants.DefaultSuccessInnVerificationPopupMessage : Constants.DefaultUnsuccessInnVerificationPopupMessage,
                ButtonCommand = new Prism.Commands.DelegateCommand(async () => await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync()),
                ButtonTitle = Translation.ThanksTitle
            });

            // The push is not awaited, so the method returns while the popup is still opening.
            _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Turns a pending push event into the part of the URI that follows TabbedHomePage: the
        /// tab it names, or just the separator. A link opens in the browser. The pending event is
        /// cleared.
        /// </summary>
        public static async Task<string> GetPushNotificationEventUriAsync()
        {
            // The default "/" means no tab. A missing or unparsable event type, or a link, still
            // gives the caller a suffix it can append after TabbedHomePage.
            var uri = "/";
            // TryParse also accepts numeric strings; a null or empty EventType fails and leaves
            // uri as "/".
            if (Enum.TryParse<NotificationEventType>(NotificationSettings.EventType, out var eventType))
            {
                // A Link event whose link is null or empty falls to the else branch and is mapped
                // through GetPageUri like any other type.
                if (eventType == NotificationEventType.Link && !string.IsNullOrEmpty(NotificationSettings.Link))
                {
                    // Set before the browser opens, so the resume on return from the browser does
                    // not re-lock the app with the PIN page.
                    GlobalSettings.IsInForeground = true;
                    await Browser.OpenAsync(new Uri(NotificationSettings.Link), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    // Same trailing-slash shape as the default, so the caller can append either
                    // result the same way.
                    uri = $"{eventType.GetPageUri()}/";
                }
            }

            // Reached on both the parsed and unparsed paths, so a handled event is not picked up
            // again by a later call.
            NotificationSettings.Reset();
            return uri;
        }

        #endregion Statics the view models call

        #region PrismApplication

        /// <summary>
        /// Order matters here. InitializeComponent loads the app's XAML before any page is shown,
        /// and VersionTracking.Track records this launch before GetStartUriAsync reads
        /// IsFirstLaunchEver. The method is async void, so a failure after an await does not reach
        /// a caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            VersionTracking.Track();
            DialogService.Init();

            // Removing any earlier handler first keeps a single LOGOUT_SUCCESS subscriber if
            // OnInitialized runs again, so one logout navigates once.
            MessagingService.Instance.Unsubscribe(MessageConstants.LOGOUT_SUCCESS);
            // Navigation is posted to the main thread because the message can arrive from any
            // thread. The leading slash makes the navigation absolute, which replaces the whole
            // stack with the login page.
            MessagingService.Instance.Subscribe(MessageConstants.LOGOUT_SUCCESS, s =>
                Device.BeginInvokeOnMainThread(async () => await NavigationService.NavigateAsync("/LoginPage")));

            // The start URI is absolute as well, so it becomes the new main page.
            await NavigationService.NavigateAsync(await GetStartUriAsync());
        }

        /// <summary>
        /// Every service is a singleton, so all view models share one instance of each.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApiService, ApiService>();
            containerRegistry.RegisterSingleton<IODataService, ODataService>();
            containerRegistry.RegisterSingleton<IJTIApiService, SOLVATIAApiService>();
            containerRegistry.RegisterSingleton<IAuthorizationService, AuthorizationService>();
            containerRegistry.RegisterSingleton<IAuthenticateService, AuthenticateService>();
            containerRegistry.RegisterSingleton<IAppSettingsService, AppSettingsService>();
            containerRegistry.RegisterSingleton<ICallPhoneNumberService, CallPhoneNumberService>();
            containerRegistry.RegisterSingleton<IImageService, ImageService>();

            // The platform initializer has registered ILogEventService before this runs.
            var logger = new AggregateLogger();
            // The same AggregateLogger instance is registered as ILogger, so every consumer of
            // ILogger shares it.
            logger.AddLoggers(new DebugHttpLoggingService(), new FirebaseLoggingService(Container.Resolve<ILogEventService>()));
            containerRegistry.RegisterInstance<ILogger>(logger);

            // Prism's navigation names default to the class names. The URIs built in this class,
            // such as "/NavigationPage/PinCodePage", resolve only because these pages are
            // registered here.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<OnboardingPage, OnboardingViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginViewModel>();
            containerRegistry.RegisterForNavigation<UserAgreementPage, UserAgreementViewModel>();
            containerRegistry.RegisterForNavigation<NewPinCodePage, NewPinCodeViewModel>();
            containerRegistry.RegisterForNavigation<PinCodePage, PinCodeViewModel>();
            containerRegistry.RegisterForNavigation<FindPosPage, FindPosViewModel>();
            containerRegistry.RegisterForNavigation<PosSelectionPage, PosSelectionViewModel>();
            containerRegistry.RegisterForNavigation<EditGeolocationPage, EditGeolocationViewModel>();
            containerRegistry.RegisterForNavigation<NotAtWorkPage, NotAtWorkViewModel>();
            // Registered without a view model type; CanShowPushEventReceived tests for this page
            // as the navigation root.
            containerRegistry.RegisterForNavigation<TabbedHomePage>();
            containerRegistry.RegisterForNavigation<TabbedMainPage, TabbedMainViewModel>();
            containerRegistry.RegisterForNavigation<MainPage, MainViewModel>();
            containerRegistry.RegisterForNavigation<MainIntroPage, MainIntroViewModel>();
            containerRegistry.RegisterForNavigation<PosItemsPage, PosItemsViewModel>();
            containerRegistry.RegisterForNavigation<PosDetailPage, PosDetailViewModel>();
            containerRegistry.RegisterForNavigation<TabbedTasksPage, TabbedTasksViewModel>();
            containerRegistry.RegisterForNavigation<TasksPage, TasksViewModel>();
            containerRegistry.RegisterForNavigation<MenuPage, MenuViewModel>();
            containerRegistry.RegisterForNavigation<ChangePinCodePage, ChangePinCodeViewModel>();
            containerRegistry.RegisterForNavigation<FullPagePopup, FullPagePopupViewModel>();
            containerRegistry.RegisterForNavigation<IntroNotificationPage, IntroNotificationViewModel>();
            containerRegistry.RegisterForNavigation<NotificationsPage, NotificationsViewModel>();
            containerRegistry.RegisterForNavigation<OpenNotificationPage, OpenNotificationViewModel>();
            containerRegistry.RegisterForNavigation<InterestingPage, InterestingViewModel>();
            containerRegistry.RegisterForNavigation<NewsPage, NewsViewModel>();
            containerRegistry.RegisterForNavigation<NewsItemPage, NewsItemViewModel>();
            containerRegistry.RegisterForNavigation<HoroscopePage, HoroscopeViewModel>();
            containerRegistry.RegisterForNavigation<CalendarPage, CalendarViewModel>();
            containerRegistry.RegisterForNavigation<ReceivedPointsPage, ReceivedPointsViewModel>();
            containerRegistry.RegisterForNavigation<StarsInfoPage, StarsInfoViewModel>();
            containerRegistry.RegisterForNavigation<ScanReportsPage, ScanReportsViewModel>();
            containerRegistry.RegisterForNavigation<ScanReportSummaryPage, ScanReportSummaryViewModel>();
            containerRegistry.RegisterForNavigation<PointsSummaryPage, PointsSummaryViewModel>();
            containerRegistry.RegisterForNavigation<AcceptedPointsDetailsPage, AcceptedPointsDetailsViewModel>();
            containerRegistry.RegisterForNavigation<DeclinedPointsDetailsPage, DeclinedPointsDetailsViewModel>();
            containerRegistry.RegisterForNavigation<OutputPointsPage, OutputPointsPageViewModel>();
            containerRegistry.RegisterForNavigation<PloomStatisticPage, PloomStatisticViewModel>();
            containerRegistry.RegisterForNavigation<PhotoRulePage, PhotoRulePageViewModel>();
            containerRegistry.RegisterForNavigation<PhotoViewTaskPage, PhotoViewTaskPageViewModel>();
            containerRegistry.RegisterForNavigation<PhotoListResultPage, PhotoListResultPageViewModel>();
            containerRegistry.RegisterForNavigation<PhotoViewPage, PhotoViewPageViewModel>();
            containerRegistry.RegisterForNavigation<PhotoSentPage, PhotoSentPageViewModel>();
            containerRegistry.RegisterForNavigation<ScanningRulePage, ScanningRulePageViewModel>();
            containerRegistry.RegisterForNavigation<ScanningPage, ScanningPageViewModel>();
            containerRegistry.RegisterForNavigation<ScanningAcceptedPage, ScanningAcceptedPageViewModel>();
            containerRegistry.RegisterForNavigation<ScanningSentPage, ScanningSentPageViewModel>();
            containerRegistry.RegisterForNavigation<OOSCheckRulePage, OOSCheckRulePageViewModel>();
            containerRegistry.RegisterForNavigation<OOSCheckPage, OOSCheckPageViewModel>();
            containerRegistry.RegisterForNavigation<OOSCheckSendedPage, OOSCheckSendedPageViewModel>();
            containerRegistry.RegisterForNavigation<PloomSitePage, PloomSiteViewModel>();
            containerRegistry.RegisterForNavigation<PloomDevicePage, PloomDeviceViewModel>();
            containerRegistry.RegisterForNavigation<PloomPhonePage, PloomPhoneViewModel>();
            containerRegistry.RegisterForNavigation<SurveyIntroPage, SurveyIntroPageViewModel>();
            containerRegistry.RegisterForNavigation<SurveyPage, SurveyViewModel>();
            containerRegistry.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileIntroPage, ProfileIntroPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileEditDataPage, ProfileEditDataPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileEditPage, ProfileEditPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileSelectDocumentMainPage, ProfileSelectDocumentMainPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileSelectDocumentPage, ProfileSelectDocumentPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileStartInnPhotoPage, ProfileStartInnPhotoPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileViewInnPhotoPage, ProfileViewInnPhotoPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileStartIdCardPhotoPage, ProfileStartIdCardPhotoPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileViewIdCardPhotoPage, ProfileViewIdCardPhotoPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileEditInnNumberPage, ProfileEditInnNumberPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileSaveDataPage, ProfileSaveDataPageViewModel>();
        }

        protected override void OnSleep()
        {
            // The round-trip "o" format keeps the UTC time exact when it is parsed back; this
            // class only writes it.
            GlobalSettings.OnSleepDateTimeString = DateTime.UtcNow.ToString("o");
        }

        /// <summary>
        /// A signed-in user with a PIN who comes back to the app unlocks it again, as at a start.
        /// Pages that leave for the camera, the gallery or the browser set IsInForeground first,
        /// so the return from there keeps the page; the return ends the flag.
        /// </summary>
        protected override async void OnResume()
        {
            // The flag is read and cleared in one step, so only the first resume after an outside
            // app is skipped and later resumes lock again.
            var isReturnFromExternalApp = GlobalSettings.IsInForeground;
            GlobalSettings.IsInForeground = false;
            if (isReturnFromExternalApp)
            {
                return;
            }

            // Only the PIN page is shown again on resume. Any other start URI (onboarding, login,
            // rules, new PIN) leaves the current page in place.
            var startUri = await GetStartUriAsync();
            if (startUri == PinCodePageUri)
            {
                await NavigationService.NavigateAsync(startUri);
            }
        }

        #endregion PrismApplication

        #region Start page

        /// <summary>
        /// An account left from a deleted install is cleared. Without an account the first run
        /// shows the onboarding, later runs the login. A signed-in user confirms the rules, sets a
        /// PIN, then unlocks with it.
        /// </summary>
        private async Task<string> GetStartUriAsync()
        {
            // A stale account is removed before HasAccount is read below.
            var authenticateService = Container.Resolve<IAuthenticateService>();
            if (authenticateService.IsAppDeletedBeforeLogout)
            {
                await AccountProvider.RemoveAccountFromSecureStoreAsync();
            }

            if (!authenticateService.HasAccount)
            {
                // IsFirstLaunchEver depends on the Track call in OnInitialized. Onboarding sits
                // inside a NavigationPage, while LoginPage becomes a root on its own.
                return VersionTracking.IsFirstLaunchEver ? "/NavigationPage/OnboardingPage" : "/LoginPage";
            }

            // Rules come before the PIN steps, so a user who has not confirmed them sees the
            // agreement even if a PIN is already set.
            if (!IntroLaunchSettings.IsParticipationRulesConfirmed)
            {
                return "/NavigationPage/UserAgreementPage";
            }

            // A null or empty PinCode means no PIN has been chosen, so the user creates one;
            // otherwise the user unlocks with the stored PIN.
            return string.IsNullOrEmpty(authenticateService.Account.PinCode)
                ? "/NavigationPage/NewPinCodePage"
                : PinCodePageUri;
        }

        /// <summary>
        /// Kept as a constant because OnResume compares the start URI with it by string equality.
        /// </summary>
        private const string PinCodePageUri = "/NavigationPage/PinCodePage";

        #endregion Start page
    }
}
