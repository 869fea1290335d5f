// Stand-in for Xamarin.Essentials (Preferences and SecureStorage): app settings and secrets, kept
// in $PHONE_HOME/preferences.json and $PHONE_HOME/securestorage.json.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>Persistent settings. Setting a string to null removes the key.</summary>
    public static class Preferences
    {
        static readonly JsonFileStore Store = new JsonFileStore("preferences.json");

        public static string Get(string key, string defaultValue)
        {
            var token = Store.Get(key);
            return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToString();
        }

        public static bool Get(string key, bool defaultValue)
        {
            var token = Store.Get(key);
            switch (token?.Type)
            {
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.String:
                    return bool.TryParse((string)token, out var parsed) ? parsed : defaultValue;
                default:
                    return defaultValue;
            }
        }

        public static void Set(string key, string value) => Store.Set(key, value == null ? null : new JValue(value));

        public static void Set(string key, bool value) => Store.Set(key, new JValue(value));
    }

    /// <summary>Persistent secrets. The tasks are completed on return, so blocking on them is safe.</summary>
    public static class SecureStorage
    {
        static readonly JsonFileStore Store = new JsonFileStore("securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            CheckKey(key);
            var token = Store.Get(key);
            return Task.FromResult(token == null || token.Type == JTokenType.Null ? null : token.ToString());
        }

        public static Task SetAsync(string key, string value)
        {
            CheckKey(key);
            // A null value removes the key here, whereas Xamarin.Essentials'
            // SecureStorage.SetAsync throws ArgumentNullException for a null value.
            Store.Set(key, value == null ? null : new JValue(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            CheckKey(key);
            return Store.Remove(key);
        }

        static void CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }
    }
}
