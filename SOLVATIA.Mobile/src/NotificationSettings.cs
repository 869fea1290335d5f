/*
 * Holds fixed names for a notification channel and for payload tags, plus Preferences-backed
 * values for notification hub registration and the last push event. Reset clears only EventType
 * and Link. NHRegistrationId, DeviceToken and ShowInnVerificationPopup keep their stored values.
 */
using Xamarin.Essentials;

namespace SOLVATIA.Mobile
{
    public static class NotificationSettings
    {
        public const string NotificationChannelName = "XamarinNotifyChannel";
        public const string NotificationChannelDescription = "Default Xamarin notification channel";
        public const string NotificationTitle = "SOLVATIA";

        public const string EventTypeTagName = "eventType";
        public const string LinkTagName = "link";

        #region Notification hub 
        /// <summary>
        /// The key is the property name taken through nameof, so renaming the property orphans the
        /// stored registration id.
        /// </summary>
        public static string NHRegistrationId
        {
            get => Preferences.Get(nameof(NHRegistrationId), default(string));
            set => Preferences.Set(nameof(NHRegistrationId), value);
        }

        public static string DeviceToken
        {
            get => Preferences.Get(nameof(DeviceToken), default(string));
            set => Preferences.Set(nameof(DeviceToken), value);
        }
        #endregion

        public static void Reset()
        {
            EventType = null;
            Link = null;
        }

        public static string EventType
        {
            get => Preferences.Get(nameof(EventType), default(string));
            set => Preferences.Set(nameof(EventType), value);
        }

        public static string Link
        {
            get => Preferences.Get(nameof(Link), default(string));
            set => Preferences.Set(nameof(Link), value);
        }

        /// <summary>
        /// Stored as a string rather than a bool. It reads as null until set, and Reset does not
        /// clear it.
        /// </summary>
        public static string ShowInnVerificationPopup
        {
            get => Preferences.Get(nameof(ShowInnVerificationPopup), default(string));
            set => Preferences.Set(nameof(ShowInnVerificationPopup), value);
        }
    }
}
