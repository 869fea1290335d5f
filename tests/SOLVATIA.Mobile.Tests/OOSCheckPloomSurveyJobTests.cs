/*
 * Drives the phone app through the shelf-check, device-site, device-registration, phone-form and
 * survey tasks, and checks both the screen text and the backend store. Each step taps or types on
 * the phone and asserts on the text of the screen it returns, where the current page class shows
 * in parentheses. Status and Reports read the store under Backend.Store.SyncRoot, the lock the
 * tests take around reads and changes of the store's collections. ToOOSCheck is the shared way
 * into the shelf check, and the two check tests depend on the seeded task-oos record it opens.
 */
using SOLVATIA.Backend;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The OOS check, Ploom site, Ploom device, Ploom phone and survey jobs, from the task cards
    /// of the home tab or the Tasks tab.
    /// </summary>
    public class OOSCheckPloomSurveyJobTests : AppTest
    {
        /// <summary>
        /// The all-available button first asks for confirmation, and Confirm is the button that
        /// sends the report; both are matched by their on-screen text.
        /// </summary>
        const string AllAvailable = "Всі SKU є в наявності";
        const string Confirm = "Підтвердити";

        /// <summary>From home through the rule page to the OOS check of the seeded task, past the popup of a task ending soon.</summary>
        string ToOOSCheck()
        {
            ToHome();
            var screen = Phone.Tap("Check the shelf");
            Assert.Contains("(OOSCheckRulePage)", screen);
            Assert.Contains("Mark every SKU that is missing from the shelf.", screen);
            screen = Phone.Tap("Перейти до завдання!");
            Assert.Contains("(OOSCheckPage)", screen);
            // The popup about a task ending soon is dismissed when it shows, and the page below is
            // returned otherwise, so callers land on the check page either way.
            return screen.Contains("--- popup BottomPopup") ? Phone.Tap("Go to the task") : screen;
        }

        string Status(string taskId)
        {
            lock (Backend.Store.SyncRoot)
            {
                // The result is the PeriodicStatus field of the PeriodicTask record with that id,
                // read inside the lock.
                return Store.Str(Backend.Store.Find("PeriodicTask", taskId), "PeriodicStatus");
            }
        }

        List<string> Reports(string taskId)
        {
            lock (Backend.Store.SyncRoot)
            {
                // ToList copies the matching report ids before the lock is released. An empty list
                // means no report reached the store.
                return Backend.Store["TaskReport"].Where(r => Store.Str(r, "PeriodicTaskId") == taskId).Select(r => Store.Str(r, "Id")).ToList();
            }
        }

        [Fact]
        public void OOSCheckSendsTheMarkedSkus()
        {
            var screen = ToOOSCheck();
            Assert.Contains("Aurora\n", screen);
            Assert.Contains("Borealis Red 20", screen);
            Assert.DoesNotContain("Cirrus Classic 20", screen);

            // The returned function is read after the tap. A result of zero means marking the SKU
            // changed no list items off the UI thread.
            var offUiThread = WatchItemsOffUiThread();
            screen = Phone.Tap("Borealis Red 20");
            Assert.Contains("(img absent)", screen);
            Assert.Equal(0, offUiThread());
            screen = Phone.Tap(AllAvailable);
            Assert.Contains("Упс! Точно всі SKU в наявності?", screen);
            // Checking the list, instead of sending, scrolls back to the SKU marked as missing.
            screen = Phone.Tap("Перевірити список");
            Assert.Contains("(scrolled to here)\n3) 1\n   Borealis Red 20", screen);

            screen = Phone.Tap(Confirm);
            Assert.Contains("(OOSCheckSendedPage)", screen);
            // A sent shelf check completes the task at once, while a device registration below
            // leaves it OnVerification.
            Assert.Equal("Completed", Status("task-oos"));
            lock (Backend.Store.SyncRoot)
            {
                // Reports takes the same lock again inside this one, which C# lock allows. Single
                // fails if the task got no report or more than one. Of the five files, only one is
                // Declined, and its BrandId is sku-4.
                var files = Backend.Store["TaskReportFile"].Where(f => Store.Str(f, "TaskReportId") == Reports("task-oos").Single()).ToList();
                Assert.Equal(5, files.Count);
                Assert.Equal("sku-4", Store.Str(files.Single(f => Store.Str(f, "Status") == "Declined"), "BrandId"));
            }

            screen = Phone.Tap("Thanks");
            Assert.Contains("(MainPage)", screen);
        }

        [Fact]
        public void FailedOOSCheckReportOffersRetry()
        {
            ToOOSCheck();
            Phone.Tap(AllAvailable);
            // The record object is kept so that the very same object can be added back after the
            // failed send.
            var stored = Backend.Store.Find("PeriodicTask", "task-oos");
            lock (Backend.Store.SyncRoot)
            {
                // Without the task record the server rejects the report, which is what the next
                // tap needs in order to fail.
                Backend.Store["PeriodicTask"].Remove(stored);
            }

            // The failed send stays on the check page and offers a retry instead of reaching the
            // sent page.
            var screen = Phone.Tap(Confirm);
            Assert.Contains("(OOSCheckPage)", screen);
            Assert.Contains("<Try again>", screen);
            Assert.DoesNotContain("(OOSCheckSendedPage)", screen);

            lock (Backend.Store.SyncRoot)
            {
                Backend.Store["PeriodicTask"].Add(stored);
            }
            // The failed send stored nothing, so after the record is back the retry must create
            // exactly one report.
            Assert.Empty(Reports("task-oos"));
            screen = Phone.Tap("Try again");
            Assert.Contains("(OOSCheckSendedPage)", screen);
            Assert.Single(Reports("task-oos"));
        }

        [Fact]
        public void PloomSiteShowsTheQrOfThePointOfSale()
        {
            ToHome();
            var screen = Phone.Tap("Show the Ploom site");
            Assert.Contains("(PloomSitePage)", screen);
            Assert.Contains("Task rules", screen);

            screen = Phone.Tap("Go to the task!");
            // The QR holds the backend's site page address with the current point of sale's source
            // id and the contact id.
            Assert.Contains($"[qr: {Backend.BaseUrl}/web/ploom-site?sourceId=P-0001&contactId=contact-1]", screen);

            screen = Phone.Tap("Everything went well!");
            Assert.Contains("(MainPage)", screen);
        }

        [Fact]
        public void PloomDeviceCodeIsRegistered()
        {
            ToTasks();
            var screen = Phone.Tap("Register a device");
            Assert.Contains("(PloomDevicePage)", screen);
            Assert.Contains("Task rules", screen);

            Phone.Tap("Go to the task!");
            // The entry is found by its twelve-character placeholder. The typed code shows
            // upper-cased, and that upper-cased form is what the store keeps.
            screen = Phone.Type("XXXXXXXXXXXX", "ab12cd34ef56");
            Assert.Contains("[entry XXXXXXXXXXXX: AB12CD34EF56]", screen);
            screen = Phone.Tap("Confirm");
            Assert.Contains("Good job!", screen);
            // Registration leaves the task OnVerification rather than Completed.
            Assert.Equal("OnVerification", Status("task-ploom-device"));
            lock (Backend.Store.SyncRoot)
            {
                Assert.Contains(Backend.Store["RegisteredDevice"], d => Store.Str(d, "SerialNumber") == "AB12CD34EF56");
            }

            screen = Phone.Tap("Thanks");
            Assert.Contains("(TasksPage)", screen);
        }

        [Fact]
        public void ShortPloomDeviceCodeIsNotSent()
        {
            ToTasks();
            Phone.Tap("Register a device");
            Phone.Tap("Go to the task!");
            // Four characters fall short of the twelve the placeholder shows, so the app refuses
            // the code without sending a report.
            Phone.Type("XXXXXXXXXXXX", "ab12");

            var screen = Phone.Tap("Confirm");
            Assert.Contains("The code is incorrect", screen);
            Assert.Empty(Reports("task-ploom-device"));
            screen = Phone.Tap("Return");
            Assert.Contains("(PloomDevicePage)", screen);
        }

        [Fact]
        public void PloomPhoneOpensTheTasksWebForm()
        {
            ToTasks();
            var screen = Phone.Tap("Ploom phone form");
            Assert.Contains("(PloomPhonePage)", screen);
            Assert.Contains("{web https://forms.example/ploom-phone}", screen);

            // Back from the web form returns to the tasks list.
            screen = Phone.Back();
            Assert.Contains("(TasksPage)", screen);
        }

        [Fact]
        public void SurveyOpensWithTheSessionCookie()
        {
            ToTasks();
            var screen = Phone.Tap("Survey");
            Assert.Contains("(SurveyIntroPage)", screen);

            screen = Phone.Tap("Go to the website");
            Assert.Contains("(SurveyPage)", screen);
            string session;
            lock (Backend.Store.SyncRoot)
            {
                // Opening the survey creates exactly one WebSession, and its id is the cookie
                // value the web page is opened with.
                session = Store.Str(Backend.Store["WebSession"].Single(), "Id");
            }
            Assert.Contains($"{{web {Backend.BaseUrl}/web/survey?contactId=contact-1}} (cookie solvatia_session={session})", screen);
        }
    }
}
