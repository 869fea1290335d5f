/*
 * Turns messages published on MessagingService into on-screen feedback: toasts for plain text, for
 * the no-internet event and for the empty-report event, plus loading overlays that are shown and
 * hidden by message. The single instance subscribes in its constructor, so Init must be called
 * once to wire these handlers up. Every callback moves its UI work onto the main thread, since
 * publishers may run on any thread.
 */
using Acr.UserDialogs;
using SOLVATIA.Mobile.Localization;
using Prism;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Services
{
    public class DialogService
    {
        #region Singleton Instance

        /// <summary>
        /// Thread-safe lazy creation means the subscriptions are registered only once, however many
        /// times Init is called.
        /// </summary>
        private static readonly Lazy<DialogService> LazyInstance = new Lazy<DialogService>(() => new DialogService(), true);

        #endregion

        #region Ctors

        private DialogService()
        {
            // The three Dialog messages carry their own payloads. The next two map events to fixed
            // translated toasts. TOAST_MESSAGE takes its text and long-duration flag from a
            // string-bool tuple.
            MessagingService.Instance.Subscribe<DialogToastInfo>(
               "DialogToastMessage",
               (s, ti) => DialogToastCallback(s, ti));
            MessagingService.Instance.Subscribe<string>(
                "DialogShowLoadingMessage",
                (s, ti) => DialogShowLoadingCallback(s, ti));
            MessagingService.Instance.Subscribe(
                "DialogHideLoadingMessage",
                (s) => DialogHideLoadingCallback(s));
            MessagingService.Instance.Subscribe(
                MessageConstants.INTERNET_VALIDATION_FAILED,
                (s) => DialogToastCallback(s, new DialogToastInfo { Text = Translation.NoInternetAccessMessage, }));
            MessagingService.Instance.Subscribe(
                MessageConstants.TASK_REPORT_EMPTY,
                (s) => DialogToastCallback(s, new DialogToastInfo { Text = Translation.TaskReportEmpty, }));
            MessagingService.Instance.Subscribe<Tuple<string, bool>>(
                MessageConstants.TOAST_MESSAGE,
                (s, tuple) =>
                {
                    DialogToastCallback(s, new DialogToastInfo { Text = tuple.Item1, IsLongTime = tuple.Item2 });
                });
        }

        #endregion

        #region Public Methods

        public static void Init()
        {
            // Reading Value creates the instance and runs the constructor's subscriptions; the
            // variable itself is not needed.
            var instance = LazyInstance.Value;
        }

        #endregion

        #region Callbacks

        protected void DialogToastCallback(MessagingService messagingService, DialogToastInfo toastInfo)
        {
            // A null DialogToastInfo throws here, on the publisher's call, before anything is
            // queued for the UI.
            if (toastInfo == null)
            {
                throw new ArgumentNullException(nameof(toastInfo));
            }
            var normalFont = Font.SystemFontOfSize(16);

            var messageOptions = new MessageOptions
            {
                Font = normalFont,
                Message = toastInfo.Text
            };
            // The constants count units of 1500 ms: a long toast lasts 2 × 1500 = 3000 ms and a
            // short one 1 × 1500 = 1500 ms.
            int duration = toastInfo.IsLongTime ? DialogToastInfo.DefaultLongTimeDuration * 1500 : DialogToastInfo.DefaultShortTimeDuration * 1500;
            var toastOptions = new ToastOptions
            {
                MessageOptions = messageOptions,
                Duration = TimeSpan.FromMilliseconds(duration)
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Before the first page is set there is no page to show it on, so it is dropped.
                if (PrismApplicationBase.Current.MainPage != null)
                {
                    await PrismApplicationBase.Current.MainPage.DisplayToastAsync(toastOptions);
                }
            });
        }

        protected void DialogHideLoadingCallback(MessagingService messagingService)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.HideLoading();
            });
        }

        protected void DialogShowLoadingCallback(MessagingService messagingService, string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The black mask covers the page while the message is shown, and it stays until a
                // DialogHideLoadingMessage arrives.
                UserDialogs.Instance.ShowLoading(message, MaskType.Black);
            });
        }

        #endregion
    }

    #region ToastInfo

    public class DialogToastInfo
    {
        /// <summary>
        /// Duration multipliers read by DialogToastCallback, not milliseconds.
        /// </summary>
        public const int DefaultLongTimeDuration = 2;
        public const int DefaultShortTimeDuration = 1;

        public string Text { get; set; }

        public bool IsLongTime { get; set; }

        public bool IsCenter { get; set; }
    }

    #endregion
}
