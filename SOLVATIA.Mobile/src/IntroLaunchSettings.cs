/*
 * Tracks in Xamarin.Essentials Preferences which intro screens have been seen, and whether the
 * participation rules and the notification intro are done. A first-launch flag reads as true while
 * its key has never been written, so a fresh install shows each intro until something sets that
 * flag to false. Reset puts all twelve properties back to that fresh state. Each key is the
 * property name taken through nameof, so renaming a property changes its key and loses the stored
 * value.
 */
using Xamarin.Essentials;

namespace SOLVATIA.Mobile
{
    public static class IntroLaunchSettings
    {
        public static void Reset()
        {
            IsParticipationRulesConfirmed=false;
            // The chained assignment runs right to left. IsFirstLaunchOutputPointsPage is set
            // first, and each assignment yields true for the next one, so all ten first-launch
            // keys are written as true.
            IsFirstLaunchMainMenu = IsFirstLaunchTasksPage = IsFirstLaunchPointsPage=IsFirstLaunchProfilePage
                = IsFirstLaunchMenuPage= IsFirstLaunchScanningPage = IsFirstLaunchOOSCheckPage
                = IsFirstLaunchPloomSitePage
                = IsFirstLaunchPloomDevicePage
                = IsFirstLaunchOutputPointsPage= true;
            IsNotificationIntroReady = false;
        }

        public static bool IsParticipationRulesConfirmed
        {
            // default(bool) is false, so the rules count as unconfirmed until they are set
            // explicitly.
            get => Preferences.Get(nameof(IsParticipationRulesConfirmed), default(bool));
            set => Preferences.Set(nameof(IsParticipationRulesConfirmed), value);
        }

        public static bool IsFirstLaunchMainMenu 
        { 
            // The fallback is true, not default(bool): a missing key means this intro has not been
            // shown yet.
            get => Preferences.Get(nameof(IsFirstLaunchMainMenu), true);
            set => Preferences.Set(nameof(IsFirstLaunchMainMenu), value);
        }
        public static bool IsFirstLaunchTasksPage
        {
            get => Preferences.Get(nameof(IsFirstLaunchTasksPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchTasksPage), value);
        }
        public static bool IsFirstLaunchPointsPage
        {
            get => Preferences.Get(nameof(IsFirstLaunchPointsPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchPointsPage), value);
        }
        public static bool IsFirstLaunchProfilePage
        {
            get => Preferences.Get(nameof(IsFirstLaunchProfilePage), true);
            set => Preferences.Set(nameof(IsFirstLaunchProfilePage), value);
        }
        public static bool IsFirstLaunchMenuPage
        {
            get => Preferences.Get(nameof(IsFirstLaunchMenuPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchMenuPage), value);
        }
        public static bool IsFirstLaunchScanningPage
        { 
            get => Preferences.Get(nameof(IsFirstLaunchScanningPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchScanningPage), value);
        }
        public static bool IsFirstLaunchOOSCheckPage
        {
            get => Preferences.Get(nameof(IsFirstLaunchOOSCheckPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchOOSCheckPage), value);
        }
        public static bool IsFirstLaunchOutputPointsPage
        {
            get => Preferences.Get(nameof(IsFirstLaunchOutputPointsPage), true);
            set => Preferences.Set(nameof(IsFirstLaunchOutputPointsPage), value);
        }
        /// <summary>
        /// Unlike the first-launch flags, this one falls back to false, and Reset also writes
        /// false.
        /// </summary>
        public static bool IsNotificationIntroReady
        {
            get => Preferences.Get(nameof(IsNotificationIntroReady), default(bool));
            set => Preferences.Set(nameof(IsNotificationIntroReady), value);
        }
        public static bool IsFirstLaunchPloomSitePage
        {
            get => Preferences.Get(nameof(IsFirstLaunchPloomSitePage), true);
            set => Preferences.Set(nameof(IsFirstLaunchPloomSitePage), value);
        }
        public static bool IsFirstLaunchPloomDevicePage
        {
            get => Preferences.Get(nameof(IsFirstLaunchPloomDevicePage), true);
            set => Preferences.Set(nameof(IsFirstLaunchPloomDevicePage), value);
        }
    }
}
