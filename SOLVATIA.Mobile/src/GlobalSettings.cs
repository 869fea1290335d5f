/*
 * Keeps session-level state in Xamarin.Essentials Preferences, so the chosen culture, the current
 * point of sale, the at-work flag and the paths of uploaded document photos survive app restarts.
 * Each property reads or writes its own key on every access, with nothing cached in memory. Reset
 * returns the culture to its default and clears the POS and photo values, but leaves
 * OnSleepDateTimeString and IsInForeground untouched.
 */
using Xamarin.Essentials;

namespace SOLVATIA.Mobile
{
    public static class GlobalSettings
    {
        //Fonts
        public const string ProgressBarFont = "Arial";

        //Colors
        public const string LightGrayColor = @"LightGrayColor";
        public const string BlackColor = @"BlackColor";
        public const string LightGreenColor = @"LightGreenColor";
        public const string WhiteColor = @"WhiteColor";
        public const string BlueColor = @"BlueColor";

        /// <summary>
        /// A static field, not const, so it can be changed at run time. Both the CultureCode getter
        /// and Reset read it at the moment of the call.
        /// </summary>
        public static string CultureCodeDefault = "uk-UA";

        public static void Reset()
        {
            CultureCode = CultureCodeDefault;
            // After this, the getter falls back to default(string), which is null.
            CurrentPos = null;
            // False is also the getter's fallback, so a reset value reads the same as a key that
            // was never written.
            IsAtWork = false;

            PassportBackPhotoPath = null;
            PassportFrontPhotoPath = null;
            InnPhotoPath = null;
        }

        public static string CultureCode
        {
            get => Preferences.Get("CultureCode", CultureCodeDefault);
            set => Preferences.Set("CultureCode", value);
        }

        #region POS objects
        public static string CurrentPos
        {
            get => Preferences.Get("CurrentPos", default(string));
            set => Preferences.Set("CurrentPos", value);
        }

        public static bool IsAtWork
        {
            get => Preferences.Get("IsAtWork", default(bool));
            set => Preferences.Set("IsAtWork", value);
        }
        #endregion

        #region Uploaded photos urls
        public static string PassportBackPhotoPath
        {
            get => Preferences.Get("PassportBackPhotoPath", default(string));
            set => Preferences.Set("PassportBackPhotoPath", value);
        }

        public static string PassportFrontPhotoPath
        {
            get => Preferences.Get("PassportFrontPhotoPath", default(string));
            set => Preferences.Set("PassportFrontPhotoPath", value);
        }

        public static string InnPhotoPath
        {
            get => Preferences.Get("InnPhotoPath", default(string));
            set => Preferences.Set("InnPhotoPath", value);
        }
        #endregion

        public static string OnSleepDateTimeString
        {
            // The value is stored as a string, so callers must format and parse the time
            // themselves. An unset key reads as null.
            get => Preferences.Get("OnSleepDateTimeString", default(string));
            set => Preferences.Set("OnSleepDateTimeString", value);
        }

        public static bool IsInForeground
        {
            get => Preferences.Get("IsInForeground", default(bool));
            set => Preferences.Set("IsInForeground", value);
        }
    }
}
