/*
 * Changes the stored PIN in three steps that share one NextCommand: check the old PIN, enter a new
 * one, then repeat it. Each successful step replaces NextCommand with the handler for the next
 * step. Every step clears PinCode, which also disables the command until a full-length PIN is
 * typed again. The account is read from the secure store once to check the old PIN and again to
 * save the new one, after which a full-page popup leads back to the home tabs.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services.Auth;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Menu
{
    public class ChangePinCodeViewModel : ViewModelBase
    {
        // Fields...
        private string pinCode;
        private NewPinStatus newPinStatus;
        /// <summary>
        /// A notifying property because the steps swap the command, and the view has to rebind to
        /// each new one.
        /// </summary>
        private IAsyncCommand nextCommand;
        /// <summary>
        /// Both flags start true; a failed comparison sets them false.
        /// </summary>
        private bool isOldPinCorrect = true;
        private bool isNewPinCorrect = true;

        // Properties...
        public string PinCode
        {
            get => pinCode;
            set
            {
                SetProperty(ref pinCode, value);
                // Re-evaluates CanExecuteSavePinCommand, so the command is enabled only while
                // PinCode has exactly Constants.PinCodeLength characters.
                NextCommand.RaiseCanExecuteChanged();
            }
        }

        public NewPinStatus NewPinStatus
        {
            get => newPinStatus;
            set => SetProperty(ref newPinStatus, value);
        }

        public bool IsOldPinCorrect
        {
            get => isOldPinCorrect;
            set => SetProperty(ref isOldPinCorrect, value);
        }

        public bool IsNewPinCorrect
        {
            get => isNewPinCorrect;
            set => SetProperty(ref isNewPinCorrect, value);
        }

        public IAsyncCommand NextCommand
        {
            get => nextCommand;
            set => SetProperty(ref nextCommand, value);
        }

        public string NewPinCode { get; private set; }

        // Constructor...
        public ChangePinCodeViewModel()
        {
            // NextCommand has to exist before PinCode is set, because the PinCode setter calls
            // NextCommand.RaiseCanExecuteChanged.
            NextCommand = new AsyncCommand(ExecuteCheckOldPinAsync, CanExecuteSavePinCommand);

            // Empty rather than null, since the can-execute check reads PinCode.Length.
            PinCode = string.Empty;
        }

        // Methods...
        public bool CanExecuteSavePinCommand() => PinCode.Length == Constants.PinCodeLength;

        private async Task ExecuteCheckOldPinAsync()
        {
            var account = await AccountProvider.RetrieveAccountFromSecureStoreAsync();

            // A wrong old PIN leaves this step's command in place, so the user retries the old
            // PIN.
            if (PinCode == account.PinCode)
            {
                IsOldPinCorrect = true;
                NewPinStatus = NewPinStatus.EnterNewPin;
                NextCommand = new AsyncCommand(ExecuteEnterNewPinAsync, CanExecuteSavePinCommand);
            }
            else
            {
                IsOldPinCorrect = false;
            }

            PinCode = string.Empty;
        }

        private Task ExecuteEnterNewPinAsync()
        {
            // Kept so the repeat step can compare the second entry against it.
            NewPinCode = PinCode;
            NewPinStatus = NewPinStatus.RepeatNewPin;
            NextCommand = new AsyncCommand(ExecuteRepeatNewPinAsync, CanExecuteSavePinCommand);

            PinCode = string.Empty;

            return Task.CompletedTask;
        }

        private async Task ExecuteRepeatNewPinAsync()
        {
            // On a mismatch the repeat command stays, so the next entry is again compared with the
            // same NewPinCode.
            if (NewPinCode == PinCode)
            {
                await ExecuteSavePinAsync();
            }
            else
            {
                IsNewPinCorrect = false;
                NewPinStatus = NewPinStatus.ConfirmNewPin;
                PinCode = string.Empty;
            }
        }

        private async Task ExecuteSavePinAsync()
        {
            if (IsRunning) { return; }

            try
            {
                IsRunning = true;
                ShowLoading();

                // PinCode here equals NewPinCode, as the repeat step checked; it is written into
                // the account just read from the secure store and stored back.
                var mobileUser = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                mobileUser.PinCode = PinCode;
                await AccountProvider.StoreAccountInSecureStoreAsync(mobileUser);

                await ShowPinChangedPopupAsync();
            }
            catch (Exception ex)
            {
                // The PIN stays unchanged; the user is told so in a toast.
                Logger.Report(ex);
                Services.MessagingService.Instance.SendMessage(MessageConstants.TOAST_MESSAGE, Tuple.Create(Localization.Translation.SmthWentWrongMessage, true));
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        private async Task ShowPinChangedPopupAsync()
        {
            var popupParameters = new PopupParameters()
            {
                ImageSource = "emoji_super.png",
                PageTitle = Localization.Translation.ChangePinCodeTitle,
                ContentTitle = Localization.Translation.GreatTitle,
                ContentMessage = Localization.Translation.PinCodeChangedTitle,
                ButtonTitle = Localization.Translation.DoneTitle,
                ButtonCommand = new DelegateCommand(async () =>
                {
                    // Absolute navigation rebuilds the stack as the tabbed home page with its menu
                    // tab selected.
                    await NavigationService.NavigateAsync($"/{PageNames.TabbedHomePage}?selectedTab=MenuPage");
                })
            };
            
            var navigationParameters = new NavigationParameters
            {
                { ParameterNames.PopupParameters, popupParameters }
            };

            // The leading slash replaces the navigation stack with the popup page, which gets its
            // content under ParameterNames.PopupParameters.
            await NavigationService.NavigateAsync("/NavigationPage/FullPagePopup", navigationParameters);
        }
    }
}
