/*
 * Persists one MobileUser as a JSON string in platform secure storage under a caller-chosen key.
 * Both readers turn any deserialization failure into a null user instead of an exception,
 * including a missing key whose null value Json.NET rejects. GetAccount blocks the calling thread
 * on the async storage read through AsyncHelper.RunSync.
 */
using SOLVATIA.Mobile.Helpers;
using SOLVATIA.Mobile.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services.Auth
{
    public static class SecureStorageAccountStore
    {
        public static async Task SaveAccountAsync(MobileUser user, string serviceId = Constants.AppName)
        {
            var json = JsonConvert.SerializeObject(user);
            await SecureStorage.SetAsync(serviceId, json);
        }

        public static MobileUser GetAccount(string serviceId = Constants.AppName)
        {
            MobileUser user = null;
            var json = AsyncHelper.RunSync(async () => await SecureStorage.GetAsync(serviceId));
            try
            {
                user = JsonConvert.DeserializeObject<MobileUser>(json);
            }
            catch { }
            return user;
        }

        public static async Task<MobileUser> GetAccountAsync(string serviceId = Constants.AppName)
        {
            MobileUser user = null;
            var json = await SecureStorage.GetAsync(serviceId);
            try
            {
                user = JsonConvert.DeserializeObject<MobileUser>(json);
            }
            catch { }
            return user;
        }

        public static async Task<bool> RemoveAccountAsync(string serviceId = Constants.AppName)
        {
            var result = false;

            // Removal only happens when the stored value still deserializes to a user; otherwise
            // false is returned and any unreadable value is left in place.
            var user = await GetAccountAsync(serviceId);
            if (user != null)
            {
                result = SecureStorage.Remove(serviceId);
            }

            return result;
        }
    }
}
