/*
 * Lists the user's notifications and opens one when it is selected. Navigating here loads the
 * list, unless the incoming parameters carry a Notification. OpenNotificationViewModel adds that
 * parameter when its page is left, so returning from a notification keeps the current list.
 * Selecting an unread item marks it read on the server before the notification page opens modally.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using static SOLVATIA.Mobile.Extensions.NavigationServiceExtensions;

namespace SOLVATIA.Mobile.ViewModels.Notifications
{
    public class NotificationsViewModel : ViewModelBase
    {
        private bool isCollectionEmpty;

        public bool IsCollectionEmpty
        {
            get => isCollectionEmpty;
            set => SetProperty(ref isCollectionEmpty, value);
        }

        public ObservableCollection<Notification> Items { get; }

        public IAsyncCommand RefreshCommand { get; set; }

        public IAsyncCommand<Notification> SelectCommand { get; set; }

        public NotificationsViewModel()
        {
            Items = new ObservableCollection<Notification>();
            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
            SelectCommand = new AsyncCommand<Notification>(x => SelectAsync(x));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue(nameof(Notification), out Notification _))
                return;

            // ForceRefresh (sent by the bell) refetches from the server; otherwise the stored rows
            // are shown.
            parameters.TryGetValue(nameof(NavigationParameter.ForceRefresh), out bool forceRefresh);
            // If ForceRefresh is absent, TryGetValue leaves forceRefresh false. The call is not
            // awaited, so navigation completes before loading ends.
            RefreshAsync(forceRefresh);
        }

        private async Task RefreshAsync(bool forceRefresh)
        {
            if (IsRunning)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;
                // Clearing before the fetch means a failed or null result leaves the list empty
                // and IsCollectionEmpty true.
                Items.Clear();

                var data = await ApiService.GetNotificationItemsAsync(forceRefresh);

                if (data != null)
                    Items.AddRange(data);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        private async Task SelectAsync(Notification notification)
        {
            if (IsRunning
                || notification == null)
                return;

            if (!ValidateInternetConnection())
                return;

            try
            {
                IsRunning = true;

                if (!notification.IsRead)
                {
                    // The index is taken before the update, so the same slot can be reassigned
                    // afterwards.
                    var currentIndex = Items.IndexOf(notification);

                    notification.IsRead = true;
                    var isReadDto = new { notification.IsRead };

                    await ApiService.UpdateNotificationAsync(notification, isReadDto);

                    // Assigning the object back into its slot raises a replace change on the
                    // collection, so the row redraws with its read state.
                    Items[currentIndex] = notification;
                }

                var navigationParameters = new NavigationParameters
                {
                    { nameof(Notification), notification }
                };

                // The notification goes along as a parameter; OpenNotificationViewModel shows it
                // and hands it back when the page is left.
                await NavigationService.TryNavigateModallyAsync(nameof(NavigationPath.OpenNotificationPage), navigationParameters);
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
    }
}
