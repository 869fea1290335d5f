/*
 * Drives the app through its interesting pages and notifications. Between steps it changes the
 * backend's store, then checks what the screen shows and which records the app marked as read.
 * AddCopy adds records by cloning an existing one under a new id, which gives pull to refresh new
 * content and gives scrolling more than the first load shows. Unlock restarts the app on the
 * stored account, so the behaviour on entering home can be tested again. WatchItemsOffUiThread is
 * attached before each scroll load to count list changes raised off the UI thread.
 */
using SOLVATIA.Backend;
using System;
using System.Linq;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The interesting pages (news, horoscope, calendar), notifications, their pull to refresh, the
    /// intro notification on entering home, and the app opened from a push.
    /// </summary>
    public class NewsAndNotificationsJobTests : AppTest
    {
        [Fact]
        public void NewsOpensAndIsReadHoroscopeAndCalendarShowTheirCategories()
        {
            ToHome();

            Phone.Tap("Interesting");
            var screen = Phone.Tap("News");
            Assert.Contains("(NewsPage)", screen);
            Assert.Contains("New season of the program", screen);
            Assert.Contains("(img https://images.example/news/new-season.jpg)", screen);

            // Pull to refresh loads what the server added; scrolling shows the rest.
            for (var i = 0; i < 10; i++)
            {
                // Ten copies of news-1, titled Spring season 0 to 9, give the list more items than
                // the first load shows.
                AddCopy("News", "news-1", "Title", $"Spring season {i}");
            }
            screen = Phone.Pull();
            Assert.Contains("Spring season 0", screen);
            // The screen numbers list items as "N) ", so the absence of "11) " means the first
            // load stopped short of eleven items.
            Assert.DoesNotContain("11) ", screen);
            // Watching starts after the pull, so only the scroll's load is counted.
            var offUiThread = WatchItemsOffUiThread();
            Assert.Contains("11) ", Phone.Scroll());
            Assert.Equal(0, offUiThread());

            screen = Phone.Tap("New season of the program");
            Assert.Contains("(NewsItemPage)", screen);
            Assert.Contains("The new season starts this month with more tasks.", screen);
            // Opening a news item stores a NewsRead record on the server for contact-1.
            Assert.True(IsRead("news-1"));

            Phone.Tap("back");
            Phone.Tap("back");
            screen = Phone.Tap("Horoscope");
            Assert.Contains("A good week for new customers.", screen);
            Assert.True(IsRead("news-2"));
            Assert.Contains("A good week for new customers.", Phone.Pull());

            Phone.Tap("back");
            screen = Phone.Tap("Useful tips");
            Assert.Contains("Tips for a tidy shelf", screen);

            Phone.Tap("back");
            for (var i = 0; i < 10; i++)
            {
                // Ten copies of news-4, located in Lviv 0 to 9, fill the calendar past one load.
                // Typing Kyiv into its filter field must then leave at most one item.
                AddCopy("News", "news-4", "Location", $"Lviv {i}");
            }
            screen = Phone.Tap("Calendar");
            Assert.Contains("(CalendarPage)", screen);
            Assert.Contains("Events near your point of sale", screen);
            Assert.Contains("2:Kyiv", screen);
            Assert.Contains("1) (img https://images.example/posters/street-festival.jpg)", Phone.Pull());
            offUiThread = WatchItemsOffUiThread();
            Assert.Contains("11) ", Phone.Scroll());
            Assert.DoesNotContain("2) ", Phone.Type("#1", "Kyiv"));
            Assert.Equal(0, offUiThread());
        }

        [Fact]
        public void UnreadNotificationRedsTheBellAndOpeningItMarksItRead()
        {
            // Sent late in a local day, with a +03:00 offset: it shows under that local day.
            var day = DateTime.Today.AddDays(-3);
            // new DateTimeOffset(DateTime) takes the machine's local offset. For example, 23:30
            // local at +01:00 is 01:30 of the next day at +03:00, yet the list must still show the
            // local date from three days ago.
            var sent = new DateTimeOffset(day.AddHours(23).AddMinutes(30));
            Backend.Store.Find("Notification", "notification-2")["CreatedAt"] = sent.ToOffset(TimeSpan.FromHours(3)).ToString("o");
            var screen = ToHome();
            Assert.Contains("notification_important_red.png", screen);

            screen = Phone.Tap("notification_important_red.png");
            Assert.Contains("(NotificationsPage)", screen);
            // The blue oval marks the first notification as unread; after it is opened, the same
            // row shows oval.png.
            Assert.Contains("1) (img ovalBlue.png)", screen);
            Assert.Contains($"Program news\n   {day:dd.MM.yyyy}\n", screen);

            AddCopy("Notification", "notification-2", "Title", "Holiday hours");
            screen = Phone.Pull();
            Assert.Contains("Holiday hours", screen);
            Assert.Contains("Program news", screen);

            // Pick(1) opens the first listed item; the check below shows that it is
            // notification-1.
            screen = Phone.Pick(1);
            Assert.Contains("(OpenNotificationPage)", screen);
            Assert.Contains("A new photo task is waiting at Kiosk Central.", screen);
            Assert.Equal("true", Store.Str(Backend.Store.Find("Notification", "notification-1"), "IsRead"));

            screen = Phone.Tap("back");
            Assert.Contains("1) (img oval.png)", screen);
            screen = Phone.Tap("back");
            // Back on home, the bell shows its plain icon once nothing is left unread.
            Assert.Contains("<notification_important.png>", screen);
        }

        [Fact]
        public void IntroNotificationIsReadOnArrivalAndOpensItsPage()
        {
            ToHome();

            // The restart enters home on the stored account. There the intro notification page
            // appears, and showing it marks notification-1 read without a tap.
            var screen = Unlock();
            Assert.Contains("(IntroNotificationPage)", screen);
            Assert.Contains("A new photo task is waiting at Kiosk Central.", screen);
            Assert.Equal("true", Store.Str(Backend.Store.Find("Notification", "notification-1"), "IsRead"));

            screen = Phone.Tap("Open tasks");
            Assert.Contains("[*Tasks*]", screen);
            Assert.Contains("(TasksPage)", screen);
        }

        [Fact]
        public void PushOfInnVerificationShowsThePopupOverTheProfileTab()
        {
            ToHome();

            // PHONE_PUSH is set only around the restart in Unlock, so the app starts as if opened
            // from that push. The finally clears it, so later starts in this process see no push
            // even if the assertions fail.
            Environment.SetEnvironmentVariable("PHONE_PUSH", "ITNsuccessfulverification");
            string screen;
            try
            {
                screen = Unlock();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PUSH", null);
            }

            Assert.Contains("--- popup BottomPopup", screen);
            Assert.Contains("Great!", screen);
            TapPastTip("Thanks");

            screen = Phone.Tap("Got it");
            Assert.Contains("[*Profile*]", screen);
            Assert.DoesNotContain("BottomPopup", screen);
            Assert.Null(NotificationSettings.EventType);
            Assert.Null(NotificationSettings.ShowInnVerificationPopup);
        }

        /// <summary>Starts the app again on the stored account: PIN, then the first point of sale.</summary>
        private string Unlock()
        {
            // With newInstall false, the local database is kept, so the app opens on the PIN page
            // instead of onboarding.
            StartApp(newInstall: false);
            var screen = Phone.Type("EnterPinField", Pin);
            if (screen.Contains("(PosSelectionPage)"))
            {
                Phone.Tap("1 Khreshchatyk St, Kyiv (Kiosk Central)");
                screen = Phone.Tap("Next");
            }

            return screen;
        }

        /// <summary>Adds to the server a copy of a record under a new id, with one field changed.</summary>
        private void AddCopy(string collection, string id, string field, string value)
        {
            // DeepClone leaves the source record unchanged. The new Id joins the source id and the
            // new value, so for example news-1 and "Spring season 0" give "news-1-Spring season
            // 0".
            var copy = (System.Text.Json.Nodes.JsonObject)Backend.Store.Find(collection, id).DeepClone();
            copy["Id"] = $"{id}-{value}";
            copy[field] = value;
            Backend.Store.Add(collection, copy);
        }

        private bool IsRead(string newsId)
        {
            // The store is read under its SyncRoot lock, so this read does not overlap code that
            // takes the same lock.
            lock (Backend.Store.SyncRoot)
            {
                return Backend.Store["NewsRead"].Any(r => Store.Str(r, "NewsId") == newsId && Store.Str(r, "ContactId") == "contact-1");
            }
        }
    }
}
