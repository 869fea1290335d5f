/*
 * Shows the usage-data rules text fetched from the settings API and records the user's acceptance
 * on their contact record. Arriving on the page loads the text through the same method the refresh
 * command runs. Accepting fetches the contact, marks both confirmations, stamps app version, login
 * time and device details, sends just those fields as an update, then routes to PIN creation or to
 * the outlet search depending on whether a PIN is stored. The call command opens a bottom popup
 * whose button hands a dialing action and a copy-and-toast action to TryInvokeAction. The
 * inherited IsRunning flag keeps refresh and accept from overlapping.
 */
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Services.Auth;
using SOLVATIA.Mobile.Views.Popups;
using Prism;
using Prism.Commands;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.Auth
{
    public class UserAgreementViewModel : ViewModelBase
    {
        #region Variables

        private string agreementContent;

        #endregion

        #region Properties

        public string AgreementContent
        {
            get => agreementContent;
            set => SetProperty(ref agreementContent, value);
        }

        #endregion

        #region Commands

        public IAsyncCommand RefreshCommand { get; }
        public IAsyncCommand AcceptCommand { get; }
        public IAsyncCommand CallCommand { get; }

        #endregion

        #region Constructors

        public UserAgreementViewModel()
            : base()
        {
            RefreshCommand = new AsyncCommand(RefreshAsync, allowsMultipleExecutions: false);
            AcceptCommand = new AsyncCommand(AcceptAgreementAsync, allowsMultipleExecutions: false);
            CallCommand = new AsyncCommand(CallAsync, allowsMultipleExecutions: false);
        }

        #endregion

        /// <summary>
        /// Declared async void to match the void navigation callback; RefreshAsync catches and
        /// reports errors from its own try block, so the await here does not surface them.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await RefreshAsync();
        }

        async Task RefreshAsync()
        {
            // The early return sits before the try, so a call dropped during another operation
            // does not reach the finally block and cannot clear the flag the running call still
            // owns.
            if (IsRunning)
            {
                return;
            }

            try
            {
                IsRunning = true;

                ShowLoading();

                var setting = await ApiService.GetSettingAsync(false);

                // A null setting leaves the content null instead of throwing.
                AgreementContent = setting?.PersonalUsageDataRulesHtml;
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                HideLoading();
            }
        }

        async Task AcceptAgreementAsync()
        {
            if (IsRunning)
            {
                return;
            }

            // Checked outside the try, so the loading indicator never appears when there is no
            // connection.
            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;

                ShowLoading();

                var contact = await ApiService.GetContactAsync(false);

                // Both confirmations are set together; the text shown covers usage data, yet
                // accepting also confirms the participation rules.
                contact.IsParticipationRulesConfirmed = true;
                contact.IsPersonalUsageDataConfirmed = true;
                // With version string 2.1 and build 45 this yields "v.2.1 (45)".
                contact.MobAppVersion = $"v.{AppInfo.VersionString} ({AppInfo.BuildString})";
                contact.LastLoginDate = DateTime.UtcNow;
                // Four device values joined by semicolons, in platform, manufacturer, model, OS
                // version order.
                contact.MobAppPlatform = $"{DeviceInfo.Platform};{DeviceInfo.Manufacturer};{DeviceInfo.Model};{DeviceInfo.VersionString}";
                
                // The delta lists exactly the fields set just above, under the record's names. Keep
                // it in step with those assignments when changing what is updated.
                var modifiedFields = new
                {
                        contact.IsParticipationRulesConfirmed,
                        contact.IsPersonalUsageDataConfirmed,
                        contact.MobAppVersion,
                        contact.LastLoginDate,
                        contact.MobAppPlatform
                };

                // The locally stored confirmation is set only when the update reports a count
                // above zero; the navigation below runs whatever the count.
                if (await ApiService.UpdateContactAsync(contact, modifiedFields) > 0)
                {
                    IntroLaunchSettings.IsParticipationRulesConfirmed = true;
                }
                
                var localAccount = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                // No stored account and an empty PIN both lead to PIN creation; the absolute paths
                // starting with a slash reset the navigation stack.
                if (string.IsNullOrEmpty(localAccount?.PinCode))
                {
                    await NavigationService.NavigateAsync("/NavigationPage/NewPinCodePage");
                    return;
                }

                await NavigationService.NavigateAsync("/NavigationPage/FindPosPage");
            }
            catch (Exception ex)
            {
                // Any failure, a null contact included, is logged and the user stays on this page.
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
                HideLoading();
            }
        }

        async Task CallAsync()
        {
            var popupParameters = new PopupParameters
            {
                ContentTitle = Translation.HaveQuestionTitle,
                ContentMessage = Translation.CallUsMessage,
                ImageSource = "ic_call_us.png",
                ButtonTitle = Translation.CallTitle,
                ButtonCommand = new DelegateCommand(() =>
                {
                    // The first action closes the popup and dials the fixed number; the second
                    // copies that number to the clipboard and posts a toast message saying so.
                    TryInvokeAction(() =>
                    {
                        PopupNavigation.Instance.PopAsync();

                        try
                        {
                            // The dialing service is resolved from the Prism container at tap time
                            // rather than held by the view model.
                            PrismApplicationBase.Current.Container.Resolve<Interfaces.ICallPhoneNumberService>().CallPhoneNumber(Constants.OurPhoneNumber);
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                    }, () =>
                     {
                         Clipboard.SetTextAsync(Constants.OurPhoneNumber);

                         MessagingService.Instance.SendMessage(MessageConstants.TOAST_MESSAGE, new Tuple<string, bool>(Translation.ContactPhoneCopied, true));
                     });

                })

            };

            // Pushing the popup only shows it; the dialing logic above runs when its button is
            // tapped.
            var bottomPopup = new BottomPopup(popupParameters);
            await PopupNavigation.Instance.PushAsync(bottomPopup);

        }
    }
}
