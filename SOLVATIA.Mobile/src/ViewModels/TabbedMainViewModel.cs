/*
 * Backs the header of the tabbed main page. A bell icon turns red when there are unread
 * notifications, a command opens the notifications page modally, and a call-us bottom popup either
 * dials the support number or copies it. Each action checks the shared IsRunning flag and returns
 * when it is set. The icon is reloaded every time the page appears.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels
{
    public class TabbedMainViewModel : ViewModelBase
    {
        private ImageSource notificationImageSource;
        public ImageSource NotificationImageSource { get => notificationImageSource; set => SetProperty(ref notificationImageSource, value); }

        public IAsyncCommand CallCommand { get; }
        public IAsyncCommand NotificationsCommand { get; }
        public IAsyncCommand InitializeNotificationImageIconCommand { get; }

        public TabbedMainViewModel() : base()
        {
            CallCommand = new AsyncCommand(CallAsync);
            NotificationsCommand = new AsyncCommand(OpenNotificationsAsync);
            InitializeNotificationImageIconCommand = new AsyncCommand(InitializeNotificationImageAsync);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited; a failed unread-count request counts as 0, so IsRunning is reset after
            // it as well.
            InitializeNotificationImageAsync();
        }

        private async Task InitializeNotificationImageAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            // The icon is reset to the plain one first, so a red icon from an earlier check clears
            // when the count drops to 0.
            NotificationImageSource = ImageSource.FromFile("notification_important.png");

            var count = await ApiService.GetUnreadNotificationCountAsync(true);
            // Only a positive count switches the icon to red.
            if (count > 0)
            {
                NotificationImageSource = ImageSource.FromFile("notification_important_red.png");
            }

            IsRunning = false;
        }

        private async Task OpenNotificationsAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            // The notifications page gets ForceRefresh = true on every open.
            var navParams = new NavigationParameters { { "ForceRefresh", true } };
            await NavigationService.TryNavigateModallyAsync("NotificationsPage", navParams);
            IsRunning = false;
        }

        private async Task CallAsync()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            var callParameters = new PopupParameters
            {
                ImageSource = "ic_call_us.png",
                ContentTitle = Translation.HaveQuestionTitle,
                ContentMessage = Translation.CallUsMessage,
                ButtonTitle = Translation.CallTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    // Closes the popup, then resolves the platform calling service from the Prism
                    // container and dials the number.
                    void call()
                    {
                        PopupNavigation.Instance.PopAsync();
                        try
                        {
                            PrismApplicationBase.Current.Container.Resolve<ICallPhoneNumberService>().CallPhoneNumber("0800000000");
                        }
                        catch (Exception)
                        {
                            // Rethrows so that TryInvokeAction, which also receives copy as its
                            // second action, sees the failure.
                            throw;
                        }
                    }

                    void copy()
                    {
                        // Puts the same number on the clipboard and sends a toast message with the
                        // copied-number text and true.
                        Clipboard.SetTextAsync("0800000000");
                        MessagingService.Instance.SendMessage(MessageConstants.TOAST_MESSAGE, Tuple.Create(Translation.ContactPhoneCopied, true));
                    }

                    TryInvokeAction(call, copy);
                })
            };

            var popup = new BottomPopup(callParameters);
            await PopupNavigation.Instance.PushAsync(popup);

            // IsRunning is released once the popup is pushed, not when the user closes it.
            IsRunning = false;
        }
    }
}
