/*
 * Drives the app through a simulated phone whose Tap, Scroll, Scan and Pick calls return the
 * rendered screen as text, then checks both that text and the backend's store. Each test opens the
 * task list through ToTasks or ToHome and then plays out one flow: paging the list, loading tasks
 * offline, taking and resending photos, deleting a photo before upload, scanning codes, a refused
 * camera and a failed scan report. The PHONE_PHOTO and PHONE_PERMISSIONS environment variables
 * decide what the camera returns or refuses, so each test sets them before the step that uses
 * them. Reads and edits of the backend store are done inside its SyncRoot lock, and the scanned
 * codes waiting to be sent are read from the local SQLite table.
 */
using SkiaSharp;
using SOLVATIA.Backend;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The task list, the photo task (with its retries and a refused camera) and the QR scanning task.
    /// </summary>
    public class TaskJobTests : AppTest
    {
        [Fact]
        public void TaskListShowsCardsTenAtATimeAndOpensTasks()
        {
            // The shelf check ends within the hour, later today (the page compares the day).
            var end = DateTime.Now.AddMinutes(40);
            // If adding 40 minutes crosses midnight, the end is moved back to 23:59:59 today. For
            // example, at 23:50 the sum is 00:30 tomorrow, so the end becomes the last second of
            // today, and the page still sees a task that ends today.
            end = end.Date == DateTime.Today ? end : DateTime.Today.AddDays(1).AddSeconds(-1);
            // The delta carries only EndDate, stored in UTC, and it is merged into the backend
            // record before ToTasks so the list loads the changed date.
            var delta = Store.NewRecord();
            delta["EndDate"] = Store.FormatDate(end.ToUniversalTime());
            Backend.Store.Merge(Backend.Store.Find("PeriodicTask", "task-oos"), delta);
            var screen = ToTasks();

            Assert.Contains("(TasksPage)", screen);
            Assert.Contains("(img ic_photo.png)", screen);
            Assert.Contains("Scan the packs", screen);
            // The first page numbers ten cards, so card 10 is shown and card 11 is not.
            Assert.Contains("10) ", screen);
            Assert.DoesNotContain("11) ", screen);
            Assert.True(screen.IndexOf("Photo of the display") < screen.IndexOf("Check the shelf"));

            // The returned function is read after the scroll that loads the next page, and zero is
            // expected from it.
            var offUiThread = WatchItemsOffUiThread();
            screen = Phone.Scroll();
            Assert.Contains("11) ", screen);
            Assert.Equal(0, offUiThread());
            Assert.Contains("Scan the packs (last week)", screen);

            screen = Phone.Tap("Photo of the display");
            Assert.Contains("(PhotoRulePage)", screen);

            // The shelf check's rules were read before.
            Phone.Back();
            // With the first-launch flag cleared, tapping the shelf check opens OOSCheckPage
            // directly instead of its rules page. The soon-expired icon comes from the 40-minute
            // end date set at the top of the test.
            IntroLaunchSettings.IsFirstLaunchOOSCheckPage = false;
            screen = Phone.Tap("Check the shelf");
            Assert.Contains("(OOSCheckPage)", screen);
            Assert.Contains("(img ic_task_soon_expired_emoji.png)", screen);
        }

        [Fact]
        public void TasksAndPlansStayStoredWhenTheServerCannotBeReached()
        {
            ToHome();
            // The backend is stopped before the Tasks tab is first visited, so that visit's
            // refresh cannot reach the server.
            Backend.StopAsync().GetAwaiter().GetResult();

            // The tab's first visit refreshes from the server, which fails; the next shows the
            // stored tasks, with the plan counts of the planned scanning.
            Assert.Contains("No tasks", TapPastTip("Tasks"));
            Phone.Tap("Home");
            var screen = Phone.Tap("Tasks");

            Assert.Contains("Photo of the display", screen);
            Assert.Contains("0/50", screen);
        }

        [Fact]
        public void PhotoTaskSendsEveryPhotoAndReportsIt()
        {
            Environment.SetEnvironmentVariable("PHONE_PHOTO", MakePhoto("red.png", SKColors.Red));
            ToTasks();
            Phone.Tap("Photo of the display");

            // Tapping Thanks closes the rules page and opens the camera view on the first of three
            // photos.
            var screen = Phone.Tap("Thanks");
            Assert.Contains("(PhotoViewTaskPage)", screen);
            Assert.Contains("Photo 1/3", screen);

            screen = Phone.Tap("Next photo");
            Assert.Contains("Photo 2/3", screen);
            var second = PhotoOn(screen);
            // Take again replaces the second photo in place: the counter stays at 2/3 while the
            // image path changes.
            screen = Phone.Tap("Take again");
            Assert.Contains("Photo 2/3", screen);
            Assert.NotEqual(second, PhotoOn(screen));

            screen = Phone.Tap("Confirm photo");
            Assert.Contains("(PhotoListResultPage)", screen);
            Assert.Contains("1) (img ", screen);
            Assert.Contains("2) (img ", screen);
            Assert.Contains("_thumb.jpg", screen);

            // Two sends fail (the photos can't be read), then a retry succeeds.
            var photos = System.IO.Path.Combine(Home, "Photos");
            // Moving the Photos folder away makes the taken photos unreadable, so both sends fail.
            // Moving it back lets the third attempt succeed.
            System.IO.Directory.Move(photos, photos + ".away");
            Assert.Contains("Sending failed", Phone.Tap("Send"));
            Assert.Contains("Sending failed", Phone.Tap("Send again"));
            System.IO.Directory.Move(photos + ".away", photos);
            screen = Phone.Tap("Send again");
            Assert.Contains("(PhotoSentPage)", screen);
            Assert.Contains("Good job!", screen);

            var report = Reports("task-photo").Single();
            // Exactly two files, both on the report and in the backend's file store, show that the
            // failed attempts left no extra uploads.
            Assert.Equal(2, Files(report).Count);
            Assert.Equal(2, Backend.Store.Files.Count);
            Assert.Equal("OnVerification", Store.Str(Backend.Store.Find("PeriodicTask", "task-photo"), "PeriodicStatus"));

            screen = Phone.Tap("Thanks");
            Assert.Contains("(MainPage)", screen);
        }

        [Fact]
        public void DeletedPhotoIsNotUploaded()
        {
            Environment.SetEnvironmentVariable("PHONE_PHOTO", MakePhoto("red.png", SKColors.Red));
            ToTasks();
            Phone.Tap("Photo of the display");
            Phone.Tap("Thanks");
            // The second photo is blue, so after it is deleted only the red one should remain to
            // upload.
            Environment.SetEnvironmentVariable("PHONE_PHOTO", MakePhoto("blue.png", SKColors.Blue));
            Phone.Tap("Next photo");
            Phone.Tap("Confirm photo");

            // Pick(2) opens the second photo of the result list.
            var screen = Phone.Pick(2);
            Assert.Contains("(PhotoViewPage)", screen);
            screen = Phone.Tap("Delete photo");
            Assert.Contains("(PhotoListResultPage)", screen);
            Assert.DoesNotContain("2) (img ", screen);

            screen = Phone.Tap("Send");
            Assert.Contains("(PhotoSentPage)", screen);
            Assert.Single(Files(Reports("task-photo").Single()));
            var uploaded = Backend.Store.Files.Values.Single();
            using (var bitmap = SKBitmap.Decode(uploaded.Bytes))
            {
                // The centre pixel tells the two photos apart: a high red value and a low blue
                // value mean the red photo was uploaded, not the deleted blue one.
                var pixel = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
                Assert.True(pixel.Red > 200 && pixel.Blue < 60, pixel.ToString());
            }
        }

        [Fact]
        public void ScanningTaskSendsTheScannedCodes()
        {
            ToTasks();
            var screen = Phone.Tap("Scan the packs");
            Assert.Contains("(ScanningRulePage)", screen);

            screen = Phone.Tap("Thanks");
            Assert.Contains("[scanner]", screen);
            // The accepted code is kept in the local QrCodeItem table until the report is sent.
            screen = Phone.Scan("SKU-1-900001");
            Assert.Contains("(ScanningAcceptedPage)", screen);
            Assert.Equal(new[] { "SKU-1-900001" }, StoredCodes());

            Phone.Tap("Continue scanning");
            Phone.Scan("MADE-UP-1");
            screen = Phone.Tap("Send report");
            Assert.Contains("(ScanningSentPage)", screen);

            // The code that holds no brand is declined as unknown; the accepted one adds to the plan.
            var files = Files(Reports("task-scanning").Single()).OrderBy(f => Store.Str(f, "Code")).ToList();
            Assert.Equal(new[] { "MADE-UP-1", "SKU-1-900001" }, files.Select(f => Store.Str(f, "Code")));
            Assert.Equal(new[] { "UnknownQRCode", "None" }, files.Select(f => Store.Str(f, "ScanRejectionReason")));
            Assert.Equal(4, Store.Num(Backend.Store.Find("PeriodicTaskPlan", "plan-scanning"), "FactQty"));
            // A successful send clears the locally stored codes.
            Assert.Empty(StoredCodes());

            screen = Phone.Tap("See the result");
            Assert.Contains("(PointsSummaryPage)", screen);
            Assert.Contains("Scans sent: 2", screen);
        }

        [Fact]
        public void RefusedCameraShowsTheAllowCameraPage()
        {
            Environment.SetEnvironmentVariable("PHONE_PERMISSIONS", "Camera");
            ToTasks();
            Phone.Tap("Photo of the display");

            var screen = Phone.Tap("Thanks");
            Assert.Contains("(FullPagePopup)", screen);
            Assert.Contains("access to the camera", screen);
        }

        [Fact]
        public void FailedScanReportKeepsTheCodes()
        {
            ToTasks();
            Phone.Tap("Scan the packs");
            Phone.Tap("Thanks");
            Phone.Scan("CODE-A");

            // The server no longer knows the task, so the report fails.
            var task = Backend.Store.Find("PeriodicTask", "task-scanning");
            // Removing the task from the backend store, inside its lock, makes the server reject
            // the report.
            lock (Backend.Store.SyncRoot)
            {
                Backend.Store["PeriodicTask"].Remove(task);
            }

            var screen = Phone.Tap("Send report");
            // After the failure the app stays on the accepted page and shows a bottom popup
            // offering Try again. The code stays stored and no report is created.
            Assert.Contains("(ScanningAcceptedPage)", screen);
            Assert.Contains("--- popup BottomPopup", screen);
            Assert.Contains("<Try again>", screen);
            Assert.Equal(new[] { "CODE-A" }, StoredCodes());
            Assert.Empty(Reports("task-scanning"));

            lock (Backend.Store.SyncRoot)
            {
                // Putting the task back lets the retry create exactly one report and clear the
                // stored codes.
                Backend.Store["PeriodicTask"].Add(task);
            }

            screen = Phone.Tap("Try again");
            Assert.Contains("(ScanningSentPage)", screen);
            Assert.Single(Reports("task-scanning"));
            Assert.Empty(StoredCodes());
        }

        private static string PhotoOn(string screen)
        {
            // Single requires exactly one image line whose path contains /Photos/. It throws if
            // the screen shows none or more than one.
            return screen.Split('\n').Single(l => l.StartsWith("(img ") && l.Contains("/Photos/"));
        }

        private JsonObject[] Reports(string taskId)
        {
            lock (Backend.Store.SyncRoot)
            {
                // ToArray runs inside the lock, so the filtering finishes before the lock is
                // released.
                return Backend.Store["TaskReport"].Where(r => Store.Str(r, "PeriodicTaskId") == taskId).ToArray();
            }
        }

        private System.Collections.Generic.List<JsonObject> Files(JsonObject report)
        {
            lock (Backend.Store.SyncRoot)
            {
                // Files are matched to the report by its Id and collected into a list while the
                // lock is still held.
                return Backend.Store["TaskReportFile"].Where(f => Store.Str(f, "TaskReportId") == Store.Str(report, "Id")).ToList();
            }
        }

        private static string[] StoredCodes()
        {
            // Reads the QrCodeItem table synchronously and returns the codes sorted, so tests can
            // compare them with a fixed array.
            return SQLiteDatabaseService.Current.Table<QrCodeItem>().ToListAsync().GetAwaiter().GetResult()
                .Select(x => x.Code).OrderBy(c => c).ToArray();
        }
    }
}
