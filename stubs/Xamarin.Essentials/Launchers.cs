// Stand-in for Xamarin.Essentials (Browser, PhoneDialer, Clipboard, Connectivity): what the phone
// would open or copy is printed as one line ("[browser] URL", "[dialer] NUMBER",
// "[clipboard] TEXT"); the app sleeps while the browser is shown. PHONE_DIALER=none: the phone
// has no dialer. PHONE_NETWORK=none: the phone has no connection; otherwise the internet is
// reachable.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            // The app sleeps while the browser is shown; the user comes back after the app's
            // code has gone on, as OpenAsync returns once the browser opens.
            PhoneSettings.LeaveApp();
            PhoneSettings.Announce("browser", uri.AbsoluteUri);
            Device.BeginInvokeOnMainThread(PhoneSettings.ReturnToApp);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            if (PhoneSettings.Get("PHONE_DIALER") == "none")
            {
                throw new FeatureNotSupportedException("The phone has no dialer");
            }
            PhoneSettings.Announce("dialer", number);
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            PhoneSettings.Announce("clipboard", text ?? string.Empty);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            string.Equals(PhoneSettings.Get("PHONE_NETWORK"), "none", StringComparison.OrdinalIgnoreCase) ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
