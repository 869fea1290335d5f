/*
 * Lets the user pick their point of sale from a list passed in navigation parameters, then checks
 * the pick against the user's contact points. OnNavigatedTo fills Items with renamed copies, and
 * the view reports the chosen Id through SelectedChangedCommand. SavePosAsync fetches the contact
 * points again, stores the matching one as the current point and routes home. A choice missing
 * from the contact points shows an error popup and leaves the user on the page.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Mobile.Views;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using PosDto = SOLVATIA.Common.Dto.PosDto;
using System.Windows.Input;
using Prism.Commands;
using SOLVATIA.Mobile.Models;
using Prism.Ioc;
using SOLVATIA.Mobile.Views.Home;
using SOLVATIA.Mobile.Views.Notifications;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.Pos
{
    public class PosSelectionViewModel : ViewModelBase
    {
        #region --Private Fields--

        private bool isCollectionEmpty;

        #endregion

        #region --Public Properties--

        /// <summary>
        /// Drives the empty-state view. It starts false so nothing shows as empty before data
        /// arrives, and it is recomputed from Items at the end of each refresh or save.
        /// </summary>
        public bool IsCollectionEmpty
        {
            get { return isCollectionEmpty; }
            set { SetProperty(ref isCollectionEmpty, value); }
        }

        private string selectedItem;

        /// <summary>
        /// Holds the Id of the chosen point as a string, not the object itself. SavePosAsync looks
        /// up that Id among the contact points.
        /// </summary>
        public string SelectedItem
        {
            get { return selectedItem; }
            set { SetProperty(ref selectedItem, value); }
        }

        public ObservableCollection<PosDto> Items { get; }

        public IAsyncCommand SavePosCommand { get; }
        public IAsyncCommand CallCommand { get; }
        public ICommand SelectedChangedCommand { get; }

        #endregion

        #region --Constructors--

        public PosSelectionViewModel()
        {
            Items = new ObservableCollection<PosDto>();
            IsCollectionEmpty = false;

            SavePosCommand = new AsyncCommand(SavePosAsync);
            CallCommand = new AsyncCommand(CallAsync);
            SelectedChangedCommand = new DelegateCommand<string>(x =>
            {
                SelectedItem = x;
            });
        }

        #endregion

        #region --Overrides--

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a collection under the PosDtoCollection key refreshes the list. Any other
            // navigation keeps the current Items.
            if (parameters.TryGetValue<ICollection<PosDto>>("PosDtoCollection", out var posDtoCollection))
            {
                ExecuteRefresh(posDtoCollection);
            }
        }

        #endregion

        #region --Helpers--

        private void ExecuteRefresh(ICollection<PosDto> items)
        {
            // Skipped while another operation runs or when null is passed, which leaves Items as
            // they were.
            if (IsRunning || items == null) return;

            try
            {
                IsRunning = true;
                ShowLoading();

                Items.ReplaceRange(items.Select(x =>
                {
                    // A copy is named "Street (Name)", so the passed objects keep their names and
                    // showing the same objects again does not add the street a second time.
                    var pos = JsonConvert.DeserializeObject<PosDto>(JsonConvert.SerializeObject(x));
                    // For example, Street "Main St 5" and Name "Kiosk" give "Main St 5 (Kiosk)". A
                    // null part becomes empty text in the concatenation.
                    pos.Name = x.Street + " (" + x.Name + ")";
                    return pos;
                }));

            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                return;
            }
            finally
            {
                HideLoading();
                IsRunning = false;
                // Set in finally so it matches Items even after a failed refresh.
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        private async Task SavePosAsync()
        {
            // Nothing happens until a point is selected, or while another operation runs.
            if (IsRunning || string.IsNullOrEmpty(SelectedItem)) return;

            if (!ValidateInternetConnection()) return;

            try
            {
                IsRunning = true;
                ShowLoading();

                // Fetched again instead of relying on the passed list, so a selection is accepted
                // only if its Id belongs to the user's contact points.
                var contactPosItems = await ApiService.GetContactPosItemsAsync();

                if (contactPosItems == null || contactPosItems.Count == 0)
                {
                    await ShowNotCorrectPosPopupAsync();
                    return;
                }

                var selectedPos = contactPosItems.FirstOrDefault(x => x.Id == SelectedItem);

                if(selectedPos == null)
                {
                    await ShowNotCorrectPosPopupAsync();
                    return;
                }

                // Stores the contact point as returned by the API, not the renamed copy shown in
                // the list.
                GlobalSettings.CurrentPos = JsonConvert.SerializeObject(selectedPos);

                GlobalSettings.IsAtWork = true;

                var notification = (await ApiService.GetNotificationItemsAsync(true)).Where(n => n.NotificationType == Common.Enums.NotificationType.Pushnotifications && n.IsRead == false).FirstOrDefault();

                // An unread push notification and the intro flag decide whether
                // IntroNotificationPage joins the absolute home route. When it does not, the flag
                // is set for the next time.
                if (IntroLaunchSettings.IsNotificationIntroReady && notification != null)
                {
                    var navigationParams = new NavigationParameters
                    {
                        { "Notification", notification }
                    };

                    var pushPage = await App.GetPushNotificationEventUriAsync();

                    await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(TabbedHomePage)}{pushPage}{nameof(IntroNotificationPage)}", navigationParams);
                }
                else
                {
                    IntroLaunchSettings.IsNotificationIntroReady = true;

                    var pushPage = await App.GetPushNotificationEventUriAsync();

                    await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(TabbedHomePage)}{pushPage}");
                }
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                return;
            }
            finally
            {
                // Runs on every exit from the try block, including both popup returns, so loading
                // is hidden and the page can be used again.
                HideLoading();
                IsRunning = false;
                IsCollectionEmpty = Items.Count == 0;
            }
        }

        private async Task ShowNotCorrectPosPopupAsync()
        {
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.PosNotCorrectTitle,
                ContentMessage = Translation.PosNotCorrectDescription,
                ButtonTitle = Translation.SelectAnotherPosTitle,
                ButtonCommand = new DelegateCommand(()=>
                {
                    // Closing the popup is the only action, which leaves the user on the list to
                    // choose another point.
                    PopupNavigation.Instance.PopAsync();
                })
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async Task CallAsync()
        {
            // Works like the call popup on the find page. The button dials through
            // ICallPhoneNumberService, and the second delegate passed to TryInvokeAction copies
            // the number and shows a toast.
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_call_us.png",
                ContentTitle = Translation.HaveQuestionTitle,
                ContentMessage = Translation.CallUsMessage,
                ButtonTitle = Translation.CallTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    TryInvokeAction(() =>
                    {
                        PopupNavigation.Instance.PopAsync();
                        try
                        {
                            var containerProvider = Prism.PrismApplicationBase.Current.Container;
                            var service = containerProvider.Resolve<ICallPhoneNumberService>();

                            service.CallPhoneNumber("0800000000");
                        }
                        catch (Exception ex)
                        {
                            // Rethrows so the failure reaches TryInvokeAction.
                            throw;
                        }
                    }, () =>
                    {
                        Clipboard.SetTextAsync("0800000000");
                        MessagingService.Instance.SendMessage(MessageConstants.TOAST_MESSAGE, new Tuple<string, bool>(Translation.ContactPhoneCopied, true));
                    });
                })
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        #endregion
    }
}
