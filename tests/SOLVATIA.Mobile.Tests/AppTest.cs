using PhoneHost;
using SOLVATIA.Backend;
using SOLVATIA.Mobile;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Services.Auth;
using SkiaSharp;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// Base of the job tests: a fresh backend on a free loopback port and a fresh phone folder per
    /// test; the real App runs on PhoneHost's platform and is driven through its screen.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        public const string UserPhone = "501234567";
        public const string UserPassword = "Passw0rd1";
        public const string AdminPhone = "671234567";
        public const string AdminPassword = "Admin1234";
        public const string Pin = "1234";

        private readonly TextWriter consoleOut = Console.Out;

        protected AppTest()
        {
            Backend = BackendServer.StartAsync().GetAwaiter().GetResult();
            Home = Path.Combine(Path.GetTempPath(), "solvatia-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SOLVATIA_API_URL", Backend.BaseUrl);
            Environment.SetEnvironmentVariable("PHONE_HOME", Home);
            // The local database opens in the phone's folder, not in the user's (shared by every test run).
            Phone.PrepareHome();
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "50.4501,30.5234");
            Environment.SetEnvironmentVariable("PHONE_PHOTO", null);
            Environment.SetEnvironmentVariable("PHONE_PERMISSIONS", null);
            Environment.SetEnvironmentVariable("PHONE_NETWORK", null);
            Console.SetOut(Printed);
        }

        protected BackendServer Backend { get; }

        protected string Home { get; }

        protected Phone Phone { get; private set; }

        /// <summary>What the phone's stand-ins printed: "[browser] URL", "[dialer] NUMBER" and so on.</summary>
        protected StringWriter Printed { get; } = new StringWriter();

        /// <summary>
        /// Starts (or restarts) the app on the stored state. The local database outlives a phone in
        /// this process, so a test's first start empties it, as a new install would be; it lies in
        /// the phone folder of the process's first test, which no other test run shares.
        /// </summary>
        protected string StartApp(bool newInstall = true)
        {
            Phone?.Dispose();
            if (newInstall)
            {
                SQLiteDatabaseService.Current.DeleteAllAsync().GetAwaiter().GetResult();
            }

            Phone = Phone.Start(() => new App(new PhonePlatformInitializer()));
            return Phone.Screen();
        }

        /// <summary>From a new install to the PIN page: onboarding, login, rules, a new PIN.</summary>
        protected string SignIn(string phone = UserPhone, string password = UserPassword)
        {
            StartApp();
            Phone.Tap("Got it");
            Phone.Tap("Got it");
            Phone.Tap("Got it");
            Phone.Type("LoginField", phone);
            var screen = Phone.Type("PasswordField", password);
            if (screen.Contains("(UserAgreementPage)"))
            {
                screen = Phone.Tap("Accept");
            }

            if (screen.Contains("(NewPinCodePage)"))
            {
                Phone.Type("PinField", Pin);
                screen = Phone.Type("PinField", Pin);
            }

            return screen;
        }

        /// <summary>Signs in, unlocks and picks the first point of sale: the home tabs.</summary>
        protected string ToHome(string phone = UserPhone, string password = UserPassword)
        {
            SignIn(phone, password);
            var screen = Phone.Type("EnterPinField", Pin);
            if (screen.Contains("(PosSelectionPage)"))
            {
                Phone.Tap("1 Khreshchatyk St, Kyiv (Kiosk Central)");
                screen = Phone.Tap("Next");
            }

            if (screen.Contains("--- popup OnboardingPopup"))
            {
                screen = Phone.Tap("Thanks");
            }

            return screen;
        }

        /// <summary>Home, then the Tasks tab, past its first-launch tip.</summary>
        protected string ToTasks()
        {
            ToHome();
            return TapPastTip("Tasks");
        }

        /// <summary>Taps TEXT, then past the first-launch tip it may open.</summary>
        protected string TapPastTip(string text)
        {
            var screen = Phone.Tap(text);
            return screen.Contains("--- popup OnboardingPopup") ? Phone.Tap("Thanks") : screen;
        }

        /// <summary>The account the app keeps in its secure storage (null when signed out).</summary>
        protected static Models.MobileUser Account()
        {
            return AccountProvider.RetrieveAccountFromSecureStoreAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Watches the Items list of the shown page's view model; the returned function tells how
        /// many of its changes were raised off the UI thread, where a phone's bound list must not
        /// change.
        /// </summary>
        protected Func<int> WatchItemsOffUiThread()
        {
            var page = Phone.CurrentPage;
            var items = (INotifyCollectionChanged)page.BindingContext.GetType().GetProperty("Items").GetValue(page.BindingContext);
            var offUi = 0;
            items.CollectionChanged += (sender, e) =>
            {
                if (Device.IsInvokeRequired)
                {
                    Interlocked.Increment(ref offUi);
                }
            };
            return () => offUi;
        }

        /// <summary>A small PNG of one colour in the phone's folder, for PHONE_PHOTO; returns its path.</summary>
        protected string MakePhoto(string name, SKColor color)
        {
            Directory.CreateDirectory(Home);
            var path = Path.Combine(Home, name);
            using (var bitmap = new SKBitmap(40, 30))
            {
                bitmap.Erase(color);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }

            return path;
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Console.SetOut(consoleOut);
            Backend.StopAsync().GetAwaiter().GetResult();
        }
    }
}
