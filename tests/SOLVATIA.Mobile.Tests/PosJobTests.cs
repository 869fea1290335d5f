/*
 * Runs the point-of-sale search and the home screens of the phone app, and checks both the screen
 * text and the preferences.json the app writes in the test home folder. The phone's location comes
 * from the PHONE_LOCATION environment variable, set through At, and the two constants give a place
 * with no point of sale near and a place near only one the admin lacks. CurrentPos is kept as JSON
 * text inside the preferences, so CurrentPosId parses twice. Further tests cover the home
 * dashboard and its refresh, the user's points of sale and colleagues, and the support call with
 * and without a dialer.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// Point of sale and home: find the POS by location, choose it, enter coordinates (admin; a
    /// user sees no such button), not at work, the home dashboard, my POS and colleagues, call support.
    /// </summary>
    public class PosJobTests : AppTest
    {
        /// <summary>No point of sale within 200 m.</summary>
        private const string Nowhere = "50.4700,30.5500";

        /// <summary>Only pos-2 (Mini Market Corner, not the admin's) within 200 m.</summary>
        private const string NearMiniMarket = "50.4525,30.5245";

        /// <summary>
        /// The file is read again on each access, so asserts made after a step see what the app
        /// wrote during that step.
        /// </summary>
        private JObject Preferences => JObject.Parse(File.ReadAllText(Path.Combine(Home, "preferences.json")));

        /// <summary>
        /// CurrentPos holds a JSON string rather than an object, so that string is parsed again to
        /// reach its Id.
        /// </summary>
        private string CurrentPosId => JObject.Parse((string)Preferences["CurrentPos"])["Id"].ToString();

        /// <summary>
        /// Passing null removes the variable, which the tests use as a lost location.
        /// </summary>
        private static void At(string location) => Environment.SetEnvironmentVariable("PHONE_LOCATION", location);

        [Fact]
        public void FindPosByLocationGoesHome()
        {
            var screen = ToHome(AdminPhone, AdminPassword);

            Assert.Contains("(MainPage)", screen);
            Assert.Equal("pos-1", CurrentPosId);
            // A found point of sale also marks the user at work.
            Assert.True((bool)Preferences["IsAtWork"]);
        }

        [Fact]
        public void ChoosePosFromTheListStoresItAndGoesHome()
        {
            SignIn();
            var screen = Phone.Type("EnterPinField", Pin);
            Assert.Contains("(PosSelectionPage)", screen);

            // The location is lost on the way back, so the search keeps the list it had and the
            // same points are shown a second time.
            At(null);
            Phone.Back();
            screen = Phone.Tap("PosSelectionButton");

            Assert.Contains("(PosSelectionPage)", screen);
            // Both points are listed with empty brackets, meaning that neither is chosen yet.
            Assert.Contains("1) ( ) 1 Khreshchatyk St, Kyiv (Kiosk Central)\n", screen);
            Assert.Contains("2) ( ) 5 Khreshchatyk St, Kyiv (Mini Market Corner)\n", screen);

            Phone.Tap("5 Khreshchatyk St, Kyiv (Mini Market Corner)");
            // Next stores the picked point and marks the user at work before going home.
            screen = Phone.Tap("Next");

            Assert.Contains("(MainPage)", screen);
            Assert.Equal("pos-2", CurrentPosId);
            Assert.True((bool)Preferences["IsAtWork"]);
        }

        [Fact]
        public void AdminEntersCoordinatesAndTheSearchRunsWithThem()
        {
            // No point of sale is near the phone's own location, so only the coordinates the admin
            // types can find one.
            At(Nowhere);
            SignIn(AdminPhone, AdminPassword);
            var screen = Phone.Type("EnterPinField", Pin);
            Assert.Contains("(FindPosPage)", screen);

            screen = Phone.Tap("EditGeolocationButton");
            Assert.Contains("(EditGeolocationPage)", screen);
            // #1 and #2 are the first and second entries of the page, used here for latitude and
            // then longitude.
            Phone.Type("#1", "50.4501");
            Phone.Type("#2", "30.5234");
            screen = Phone.Tap("ApplyGeolocationButton");

            Assert.Contains("(MainPage)", screen);
            Assert.Equal("pos-1", CurrentPosId);
            Assert.True((bool)Preferences["IsAtWork"]);
        }

        [Fact]
        public void NotAtWorkShowsTheNoPosStateOnHomeAndTasks()
        {
            At(Nowhere);
            SignIn();
            var screen = Phone.Type("EnterPinField", Pin);
            Assert.Contains("(FindPosPage)", screen);
            // A plain user is offered the list but gets no button to change the location.
            Assert.Contains("<Select from the list>", screen);
            Assert.DoesNotContain("<Change location>", screen);

            screen = TapPastTip("NotWorkButton");

            Assert.Contains("(NotAtWorkPage)", screen);
            // Choosing not at work stores IsAtWork as false, unlike a failed search, which leaves
            // it unset.
            Assert.False((bool)Preferences["IsAtWork"]);

            screen = Phone.Tap("GoToMainPageButton");

            Assert.Contains("(MainPage)", screen);
            // With no point of sale, home offers the choice instead of the task cards, and the
            // tasks tab drops the cards too.
            Assert.Contains("Select a point of sale", screen);
            Assert.DoesNotContain("Photo of the display", screen);

            screen = TapPastTip("Tasks");

            Assert.Contains("(TasksPage)", screen);
            Assert.DoesNotContain("Photo of the display", screen);

            screen = Phone.Tap("Select a point of sale");
            Assert.Contains("(FindPosPage)", screen);
        }

        [Fact]
        public void HomeShowsBalanceStarsLeagueAndTopFiveTasksAndRefreshes()
        {
            var screen = ToHome();

            Assert.Contains("250\n", screen);
            Assert.Contains("30\nSilver league\n", screen);
            Assert.Contains("1) Active until", screen);
            Assert.Contains("Photo of the display", screen);
            Assert.Contains("5) (img ploomsite_ic.png)\n   Show the Ploom site", screen);
            // The home list stops at five task cards.
            Assert.DoesNotContain("6)", screen);

            var contact = Backend.Store.Find("Contact", "contact-1");
            contact["StarsAmountCurrentQuarter"] = 42;
            // Pull reloads home, so the star count changed in the store shows at once.
            screen = Phone.Pull();

            Assert.Contains("42\nSilver league\n", screen);

            screen = Phone.Tap("Tasks");
            Assert.Contains("(TasksPage)", screen);
            Assert.Contains("Register a device", screen);
        }

        [Fact]
        public void MyPosListAndColleagues()
        {
            ToHome();

            var screen = Phone.Tap("Points of sale");

            Assert.Contains("(PosItemsPage)", screen);
            Assert.Contains("1) 1 Khreshchatyk St, Kyiv (Kiosk Central)", screen);
            Assert.Contains("5 Khreshchatyk St, Kyiv (Mini Market Corner)", screen);
            Assert.Contains("1 Dvirtseva Sq, Lviv (Station Shop)", screen);

            screen = Phone.Pick(1);

            Assert.Contains("(PosDetailPage)", screen);
            Assert.Contains("Koval", screen);
            Assert.Contains("P-100001", screen);
            Assert.Contains("P-100002", screen);

            // The chosen point of sale is no longer the user's: the others are still listed.
            Backend.Store["ContactPos"].Remove(Backend.Store.Find("ContactPos", "cp-1"));
            // Back followed by the My points tab brings the list page back so that it reloads.
            // Without the removed link, pos-1 is gone and the remaining point moves to first
            // place.
            Phone.Back();
            Phone.Tap("My points");
            screen = Phone.Tap("Points of sale");
            Assert.Contains("1) 5 Khreshchatyk St, Kyiv (Mini Market Corner)", screen);
            Assert.DoesNotContain("Kiosk Central", screen);
        }

        [Fact]
        public void CallSupportOpensTheDialerOrCopiesTheNumber()
        {
            ToHome();

            var screen = Phone.Tap("ic_call_black.png");
            Assert.Contains("--- popup BottomPopup", screen);
            screen = Phone.Tap("Call");

            Assert.DoesNotContain("--- popup", screen);
            // The dialer call shows only in the printed output of the test phone, not on screen.
            Assert.Contains("[dialer] 0800000000", Printed.ToString());

            // With no dialer, the number is copied to the clipboard and a toast is shown instead.
            // The finally removes the variable so later tests get a dialer again.
            Environment.SetEnvironmentVariable("PHONE_DIALER", "none");
            try
            {
                Phone.Tap("ic_call_black.png");
                screen = Phone.Tap("Call");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_DIALER", null);
            }

            Assert.Contains("[clipboard] 0800000000", Printed.ToString());
            Assert.Contains("[toast]", screen);
        }

        [Fact]
        public void NoPosNearbyStaysOnTheSearchWithTheMessage()
        {
            At(NearMiniMarket);
            SignIn(AdminPhone, AdminPassword);
            var screen = Phone.Type("EnterPinField", Pin);

            Assert.Contains("(FindPosPage)", screen);
            // The only nearby point is not the admin's, so the search reports nothing near.
            Assert.Contains("We could not find a point of sale near you.", screen);

            screen = Phone.Tap("RetryButton");

            Assert.Contains("(FindPosPage)", screen);
            // A retry that finds nothing leaves IsAtWork unset rather than false.
            Assert.Null(Preferences["IsAtWork"]);

            Environment.SetEnvironmentVariable("PHONE_NETWORK", "none");
            // Without a network, the retry stops at a toast about the connection.
            Assert.Contains("[toast] No internet connection", Phone.Tap("RetryButton"));
        }
    }
}
