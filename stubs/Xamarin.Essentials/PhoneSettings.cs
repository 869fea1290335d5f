// Stand-in for Xamarin.Essentials: where the stand-in reads the phone's answers. Each is read from
// the environment at each call, so a run can change them: PHONE_HOME (the phone's folder, default
// ".phone" in the current directory), PHONE_LOCATION, PHONE_PHOTO, PHONE_PERMISSIONS and
// PHONE_NETWORK.
using System;
using System.IO;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    static class PhoneSettings
    {
        /// <summary>The phone's folder (made when missing).</summary>
        public static string Home
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("PHONE_HOME");
                if (string.IsNullOrWhiteSpace(home))
                {
                    home = ".phone";
                }
                home = Path.GetFullPath(home);
                Directory.CreateDirectory(home);
                return home;
            }
        }

        public static string Get(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        /// <summary>The phone leaves the app for another app (camera, gallery, browser): the app sleeps.</summary>
        public static void LeaveApp() => Application.Current?.SendSleep();

        /// <summary>The user comes back to the app: it resumes.</summary>
        public static void ReturnToApp() => Application.Current?.SendResume();

        /// <summary>Prints what the phone would open, as one line, for the phone host and tests.</summary>
        public static void Announce(string kind, string text)
        {
            Console.Out.WriteLine($"[{kind}] {text}");
            Console.Out.Flush();
        }
    }
}
