// Stand-in for Xamarin.Essentials (VersionTracking): remembers in $PHONE_HOME/versiontracking.json
// that the app has been launched before.
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static readonly JsonFileStore Store = new JsonFileStore("versiontracking.json");

        /// <summary>True from Track on, during the first launch that ever tracked a version.</summary>
        public static bool IsFirstLaunchEver { get; private set; }

        public static void Track()
        {
            IsFirstLaunchEver = Store.Get("Versions") == null;
            Store.Set("Versions", new JValue(AppInfo.VersionString));
        }
    }
}
