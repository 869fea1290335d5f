using System;
using System.Globalization;

namespace SOLVATIA.Mobile.Localization
{
    /// <summary>
    /// The culture the app shows its texts and numbers in.
    /// </summary>
    public class LocalizationResourceManager
    {
        private static readonly Lazy<LocalizationResourceManager> LazyInstance = new Lazy<LocalizationResourceManager>(() => new LocalizationResourceManager());

        public static LocalizationResourceManager Instance
        {
            get { return LazyInstance.Value; }
        }

        /// <summary>
        /// Read at each access, so a culture change applies to the next lookup.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return new CultureInfo(GlobalSettings.CultureCode); }
        }
    }
}
