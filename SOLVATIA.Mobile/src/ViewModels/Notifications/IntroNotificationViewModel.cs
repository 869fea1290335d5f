/*
 * Shows one notification passed in by navigation and acts on it. On arrival it marks the
 * notification read through ReadNotificationCommand. InvokeEventCommand either opens the
 * notification's link in the system browser or resolves a page from its event type. It then resets
 * navigation to the tabbed home page, with that page appended. Both operations share IsRunning, so
 * invoking the event while the read call is still running is ignored.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Enums = SOLVATIA.Common.Enums;

namespace SOLVATIA.Mobile.ViewModels.Notifications
{
    public class IntroNotificationViewModel : ViewModelBase
    {
        private Notification notification;

        public Notification Notification
        {
            get => notification;
            set => SetProperty(ref notification, value);
        }

        public IAsyncCommand CloseCommand { get; set; }

        public IAsyncCommand InvokeEventCommand { get; set; }

        public IAsyncCommand<Notification> ReadNotificationCommand { get; set; }

        public IntroNotificationViewModel()
        {
            CloseCommand = new AsyncCommand(() => NavigationService.TryNavigateBackAsync());
            InvokeEventCommand = new AsyncCommand(InvokeEventAsync);
            ReadNotificationCommand = new AsyncCommand<Notification>(ReadNotificationAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without the parameter the previous Notification stays, and the read command returns
            // early if it is null.
            if (parameters.TryGetValue(nameof(Notification), out Notification notification))
            {
                Notification = notification;
            }

            // Execute starts the read without awaiting it, so OnNavigatedTo returns while the
            // update is still being sent.
            ReadNotificationCommand.Execute(Notification);
        }

        private async Task InvokeEventAsync()
        {
            if (IsRunning
                || Notification == null)
                return;

            try
            {
                IsRunning = true;

                // Stays empty for link events, so after the browser opens the app lands on the
                // home page itself.
                var pageUri = string.Empty;

                if (Notification.EventType == Enums.NotificationEventType.Link)
                {
                    if (!string.IsNullOrEmpty(Notification.RedirectLink))
                        await Browser.OpenAsync(new Uri(Notification.RedirectLink), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    pageUri = Notification.EventType.GetPageUri();
                }

                // The leading slash makes this an absolute navigation that replaces the stack with
                // NavigationPage, TabbedHomePage and any page URI from the event type.
                await NavigationService.NavigateAsync($"/{nameof(Xamarin.Forms.NavigationPage)}/{nameof(Views.Home.TabbedHomePage)}{pageUri}");
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Browser.OpenAsync raises this where no browser can be opened; both failure paths
                // cancel pending network requests and log the error.
                CancelNetworkRequests();
                Logger.Report(fnsEx);
            }
            catch (Exception ex)
            {
                CancelNetworkRequests();
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
            }
        }

        private async Task ReadNotificationAsync(Notification notification)
        {
            if (IsRunning
                || notification == null)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;
                ShowLoading();

                // The flag is set locally first, and only IsRead goes to the server as the update
                // body through the anonymous object.
                notification.IsRead = true;

                var isReadDto = new { notification.IsRead };

                await ApiService.UpdateNotificationAsync(notification, isReadDto);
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
