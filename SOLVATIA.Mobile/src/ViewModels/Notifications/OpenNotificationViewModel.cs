/*
 * Shows a notification received through navigation. On leaving, it puts the notification back into
 * the navigation parameters, which NotificationsViewModel uses as the signal to skip reloading its
 * list.
 */
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using System.Runtime.CompilerServices;

namespace SOLVATIA.Mobile.ViewModels.Notifications
{
    public class OpenNotificationViewModel : ViewModelBase
    {
        private Notification notification;

        public Notification Notification
        {
            get => notification;
            set => SetProperty(ref notification, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue(nameof(Notification), out Notification notification))
            {
                Notification = notification;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Added after the base call, so the page returned to receives it even when it is null.
            parameters.Add(nameof(Notification), Notification);
        }
    }
}
