/*
 * Lets the user set a new PIN: once the entered code has exactly Constants.PinCodeLength
 * characters, it is written onto the account read from the secure store, the account is saved
 * back, and the app moves on to the PIN page.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Services.Auth;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.PinCode
{
    public  class NewPinCodeViewModel : ViewModelBase
    {
        private string pinCode;

        public string PinCode
        {
            get { return pinCode; }
            set { SetProperty(ref pinCode, value); }
        }

        public IAsyncCommand SavePinCommand { get; }

        public NewPinCodeViewModel()
            :base()
        {
            SavePinCommand = new AsyncCommand(SavePinAsync);
        }

        private async Task SavePinAsync()
        {
            // Taps are ignored while a save is running, and so is any PIN that is empty or not
            // exactly Constants.PinCodeLength long; the method returns without telling the user.
            if (IsRunning || string.IsNullOrEmpty(PinCode) || PinCode.Length != Constants.PinCodeLength) return;
            try
            {       
                IsRunning = true;
                ShowLoading();

                var account = await AccountProvider.RetrieveAccountFromSecureStoreAsync();
                account.PinCode = PinCode;
                await AccountProvider.StoreAccountInSecureStoreAsync(account);
                // The leading "/" makes this an absolute Prism navigation, so the stack is reset
                // and PinCodePage becomes its root.
                await NavigationService.NavigateAsync("/NavigationPage/PinCodePage");
            }
            catch (Exception ex)
            {
                // A failure in reading, storing or navigating is only logged, and the finally
                // block still hides the loader and clears IsRunning so the command can run again.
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
