/*
 * Exposes the stored account as properties. Each read of Account decodes secure storage again
 * synchronously, and IsAppDeletedBeforeLogout is true for a stored account whose Username is null
 * or empty.
 */
using SOLVATIA.Mobile.Interfaces.Auth;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services.Auth;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services.Auth
{
    public class AuthenticateService : IAuthenticateService
    {
        public MobileUser Account => SecureStorageAccountStore.GetAccount(Constants.AppName);
        public bool HasAccount => Account != null;
        public bool IsAppDeletedBeforeLogout => HasAccount && string.IsNullOrEmpty(Account.Username);
    }
}
