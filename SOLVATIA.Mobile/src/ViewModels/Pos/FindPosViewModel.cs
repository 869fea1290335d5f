/*
 * Decides which point of sale the user is working at from their location, then routes them on.
 * Coordinates come either from navigation parameters or from the device. FindPosAsync then fetches
 * the user's contact points and the nearest points within Radius, and keeps only the points found
 * in both lists. One match is stored in GlobalSettings and leads home, and several matches open
 * PosSelectionPage. The user can also enter the app as not at work. IsRunning keeps each long
 * command from starting twice, and IsAdmin is cleared while one runs and read again from the
 * stored account afterwards.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Enums;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Mobile.Views;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Commands;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using PosDto = SOLVATIA.Common.Dto.PosDto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Views.Home;
using SOLVATIA.Mobile.Views.Intro;
using SOLVATIA.Mobile.Views.Notifications;
using SOLVATIA.Mobile.Views.Pos;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.Pos
{
    public class FindPosViewModel : ViewModelBase
    {
        #region --Private Fields--

        private bool isAdmin;

        #endregion

        #region --Public Properties--

        /// <summary>
        /// Raises change notification through SetProperty. It is set to false while a command runs
        /// and recomputed from the stored account in each finally block.
        /// </summary>
        public bool IsAdmin
        {
            get { return isAdmin; }
            set { SetProperty(ref isAdmin, value); }
        }

        /// <summary>
        /// These are the coordinates used for the nearest-point search. They come from navigation
        /// parameters or, while FindGeolocation is true, from the device.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }

        /// <summary>
        /// True by default. OnNavigatedTo clears it once any coordinate arrives as a parameter, so
        /// FindPosAsync then skips the device query and uses Latitude and Longitude as they are.
        /// </summary>
        public bool FindGeolocation { get; set; }

        /// <summary>
        /// Holds every point from the last nearest-point search, not only the user's contact
        /// points. SelectPosCommand hands this whole list to PosSelectionPage.
        /// </summary>
        public ICollection<PosDto> Items { get; }

        public IAsyncCommand FindPosCommand { get; }
        public IAsyncCommand GoToRestrictedMainPageCommand { get; }
        public IAsyncCommand SelectPosCommand { get; }
        public IAsyncCommand CallCommand { get; }
        public IAsyncCommand EditGeolocationCommand { get; }

        #endregion

        #region --Constructors--

        public FindPosViewModel()
        {
            Radius = Constants.FindNearestPosDefaultRadius;
            FindGeolocation = true;
            Items = new List<PosDto>();

            FindPosCommand = new AsyncCommand(FindPosAsync);
            GoToRestrictedMainPageCommand = new AsyncCommand(OpenMainPageRestrictedAsync);
            SelectPosCommand = new AsyncCommand(OpenPosSelectionPageAsync);
            CallCommand = new AsyncCommand(CallAsync);
            EditGeolocationCommand = new AsyncCommand(EditGeolocationAsync);
        }

        #endregion

        #region --Overrides--

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Accepts either decimal separator: "50,45" becomes "50.45" and parses as 50.45 under
            // the invariant culture. A missing or unparsable value leaves the current coordinate
            // unchanged.
            if (parameters.TryGetValue<string>("Latitude", out var latitudeStr) && double.TryParse(latitudeStr.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double latitude))
            {
                Latitude = latitude;
                FindGeolocation = false;
            }

            if (parameters.TryGetValue<string>("Longitude", out var longitudeStr) && double.TryParse(longitudeStr.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double longitude))
            {
                Longitude = longitude;
                FindGeolocation = false;
            }

            // Started without await because this override is synchronous. FindPosAsync reports its
            // own errors and returns early if a search is already running.
            FindPosAsync();
        }

        #endregion

        #region Commands

        private async Task OpenPosSelectionPageAsync()
        {
            var navigationParams = new NavigationParameters
            {
                { "PosDtoCollection", Items}
            };

            await NavigationService.NavigateAsync(nameof(PosSelectionPage), navigationParams);
        }

        private async Task EditGeolocationAsync()
        {
            // Written with the invariant culture so the values use a dot, and under the same keys
            // that OnNavigatedTo parses.
            var navigationParams = new NavigationParameters
                {
                    { "Latitude", Latitude.ToString(CultureInfo.InvariantCulture) },
                    { "Longitude", Longitude.ToString(CultureInfo.InvariantCulture) }
                };

            await NavigationService.NavigateAsync(nameof(EditGeolocationPage), navigationParams);

        }

        private async Task OpenMainPageRestrictedAsync()
        {
            if (IsRunning) return;
            try
            {
                IsRunning = true;
                IsAdmin = false;
                // Marks the user as not at work before routing, even though no point was chosen.
                GlobalSettings.IsAtWork = false;

                var pushPage = await App.GetPushNotificationEventUriAsync();

                var notification = (await ApiService.GetNotificationItemsAsync(true)).FirstOrDefault(n => n.NotificationType == NotificationType.Pushnotifications && n.IsRead == false);

                string notificationPage = string.Empty;
                var parameters = new NavigationParameters();

                // An unread push notification adds IntroNotificationPage to the route only if the
                // intro flag was already set. Otherwise the flag is set now, so the first pass
                // skips the intro and a later pass can show it.
                if (IntroLaunchSettings.IsNotificationIntroReady && notification != null)
                {
                    parameters.Add("Notification", notification);
                    notificationPage = $"{nameof(IntroNotificationPage)}/";
                }
                else
                {
                    IntroLaunchSettings.IsNotificationIntroReady = true;
                }

                // The leading slash makes Prism reset the navigation stack. It builds a fresh
                // route from TabbedHomePage, through any push page and notification intro, to
                // NotAtWorkPage.
                await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(TabbedHomePage)}{pushPage}{notificationPage}{nameof(NotAtWorkPage)}", parameters);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                // Runs after navigation and after a failure alike, so the busy flag is cleared and
                // IsAdmin restored even when the route was not reached.
                IsRunning = false;

                var account = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                IsAdmin = account.IsAdminRole();
            }
        }

        private async Task FindPosAsync()
        {
            if (IsRunning) return;

            // The permission check runs only when there is a connection. Either failure returns
            // before IsRunning is set, so nothing needs resetting.
            bool isError = !ValidateInternetConnection();
            
            if(!isError)
            isError = !await ValidateLocationPermissionsAsync();

            if (isError) return;

            try
            {
                IsRunning = true;
                IsAdmin = false;

                if (FindGeolocation)
                {
                    // Waits up to 10 seconds for a medium-accuracy location fix.
                    var geoLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
                    Latitude = geoLocation.Latitude;
                    Longitude = geoLocation.Longitude;
                }

                // If the user has no contact points, the search returns null, or no nearby point
                // belongs to the user, the method falls through without navigating and the page
                // stays open.
                var contactPosItems = await ApiService.GetContactPosItemsAsync();

                if (contactPosItems != null && contactPosItems.Count > 0)
                {
                    // A single contact point is stored as CurrentPos before the distance search,
                    // so it stays stored even when that point is not nearby.
                    if (contactPosItems.Count == 1)
                    {
                        GlobalSettings.CurrentPos = JsonConvert.SerializeObject(contactPosItems.First());
                    }

                    var posItems = await ApiService.FindNearestPosItemsAsync(Latitude, Longitude, Radius);

                    if (posItems != null)
                    {
                        Items.ReplaceRange(posItems);

                        // Matches nearby points to the user's contact points by Id. For example,
                        // three nearby points of which two belong to the contact give two matches,
                        // which opens the selection page.
                        var correctPos = Items.Where(x => contactPosItems.Any(y => y.Id == x.Id)).ToList();

                        if (correctPos.Count > 0)
                        {
                            // Several matches let the user choose. This early return still passes
                            // through finally, which clears IsRunning.
                            if (correctPos.Count > 1)
                            {
                                var navigationParams = new NavigationParameters
                                {
                                    { "PosDtoCollection", correctPos }
                                };

                                await NavigationService.NavigateAsync(nameof(PosSelectionPage), navigationParams);
                                return;
                            }

                            // Exactly one match becomes the current point, and the user is marked
                            // at work before the home route is built.
                            GlobalSettings.CurrentPos = JsonConvert.SerializeObject(correctPos.First());
                            GlobalSettings.IsAtWork = true;

                            await ShowActualNotificationAsync();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                return;
            }
            finally
            {
                IsRunning = false;

                var account = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                IsAdmin = account.IsAdminRole();
            }
        }

        private async Task CallAsync()
        {
            // The popup's button closes the popup and dials the number through
            // ICallPhoneNumberService, resolved from the Prism container. The second delegate
            // given to TryInvokeAction copies the same number to the clipboard and shows a toast.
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
                        catch(Exception ex)
                        {
                            // Rethrows so the failure leaves this delegate and reaches
                            // TryInvokeAction instead of stopping here.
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

        private async Task ShowActualNotificationAsync()
        {
            // Routes home once a point is chosen. It adds IntroNotificationPage for an unread push
            // notification under the same intro-flag rule as OpenMainPageRestrictedAsync.
            var notification = (await ApiService.GetNotificationItemsAsync(true)).FirstOrDefault(n => n.NotificationType == NotificationType.Pushnotifications && n.IsRead == false);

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

        #endregion
    }
}
