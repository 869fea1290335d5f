/*
 * Thin async wrappers that read, save and delete the signed-in MobileUser in secure storage
 * through SecureStorageAccountStore, always under one key. Deleting the account also resets the
 * global, intro-launch and notification settings.
 */
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services.Auth
{
    /// <summary>
    /// Every account read and write uses the key Constants.AppName; changing its value would hide
    /// the stored account.
    /// </summary>
    public static class AccountProvider
    {
        public static async Task<MobileUser> RetrieveAccountFromSecureStoreAsync()
        {
            return await SecureStorageAccountStore.GetAccountAsync(Constants.AppName);
        }

        public static async Task StoreAccountInSecureStoreAsync(MobileUser mobileUser)
        {
            await SecureStorageAccountStore.SaveAccountAsync(mobileUser, Constants.AppName);
        }

        public static async Task RemoveAccountFromSecureStoreAsync()
        {
            // The bool result of the removal is ignored, so the three settings resets below run
            // even when no readable account was stored.
            await SecureStorageAccountStore.RemoveAccountAsync(Constants.AppName);
            GlobalSettings.Reset();
            IntroLaunchSettings.Reset();
            NotificationSettings.Reset();
        }
    }
}
