using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services.Auth
{
    /// <summary>
    /// Every account read and write uses the key "SOLVATIA.Mobile". Changing it in one place only
    /// would hide the stored account.
    /// </summary>
    public static class AccountProvider
    {
        public static async Task<MobileUser> RetrieveAccountFromSecureStoreAsync()
        {
            var context = await SecureStorageAccountStore.GetAccountAsync("SOLVATIA.Mobile");
            return context;
        }

        public static async Task StoreAccountInSecureStoreAsync(MobileUser mobileUser)
        {
            await SecureStorageAccountStore.SaveAccountAsync(mobileUser, "SOLVATIA.Mobile");
        }

        /// <summary>
        /// Also resets the global, intro-launch and notification settings, even when no account was
        /// stored, so the next sign-in starts from defaults.
        /// </summary>
        public static async Task RemoveAccountFromSecureStoreAsync()
        {
            await SecureStorageAccountStore.RemoveAccountAsync("SOLVATIA.Mobile");
            GlobalSettings.Reset();
            IntroLaunchSettings.Reset();
            NotificationSettings.Reset();
        }
    }
}
