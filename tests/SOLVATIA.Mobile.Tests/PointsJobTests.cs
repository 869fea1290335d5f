/*
 * Drives the rewards screens of the phone app against the seeded backend store: points history, a
 * credit's summary, scan reports with their accepted and declined files, the points-exchange web
 * page, stars and league, and device statistics. Most taps go through Until, because these pages
 * fill their lists after the phone already looks idle and ignore taps meanwhile. Until repeats the
 * command and polls the screen until the expected text shows. Several tests change store records
 * before or between steps, such as a credit's time, a report's counts or added write-offs, and
 * then check how the screens show them.
 */
using SOLVATIA.Backend;
using SOLVATIA.Mobile.Views.Points;
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Xamarin.Forms;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// Points history, task summary and details, scan reports, exchange points, stars and
    /// league, Ploom statistics.
    /// </summary>
    public class PointsJobTests : AppTest
    {
        /// <summary>
        /// Runs the command until the screen shows EXPECTED (at most 3 times, each waiting up to
        /// about 3 s): on a loaded machine a list may still be loading when the phone looks idle,
        /// and the pages drop taps while they load.
        /// </summary>
        private string Until(Func<string> command, string expected)
        {
            // For any non-empty EXPECTED, the empty start makes the first attempt run. An empty
            // EXPECTED would run no command at all.
            var screen = string.Empty;
            for (var attempt = 0; attempt < 3 && !screen.Contains(expected); attempt++)
            {
                screen = command();
                // After each command, up to 10 waits of 0.1 s are made. The command is sent again
                // only when these run out, so a tap is not repeated while the page still loads.
                // After 3 attempts the last screen is returned without failing, and the caller's
                // asserts report the miss.
                for (var i = 0; i < 10 && !screen.Contains(expected); i++)
                {
                    screen = Phone.Wait(0.1);
                }
            }

            return screen;
        }

        [Fact]
        public void PointsTabShowsHistoryByDayAndMonthAndOpensTheSummaryOfACredit()
        {
            // The server sends this credit's time with a +02:00 offset: it shows in local time.
            var credited = new DateTimeOffset(DateTime.Today.AddDays(-5).AddHours(10).AddMinutes(47));
            // A DateTimeOffset made from a local DateTime carries the machine's offset. Converting
            // it to +02:00 keeps the instant but changes the written clock time. For example, on a
            // UTC+3 machine the stored text reads 09:47+02:00, so a list showing 10:47 proves the
            // app converts back to local time.
            Backend.Store.Find("Point", "point-3")["CreatedAt"] = credited.ToOffset(TimeSpan.FromHours(2)).ToString("o");
            ToHome();

            var screen = Until(() => Phone.Tap("Rewards"), "Welcome bonus");
            Assert.Contains("(ReceivedPointsPage)", screen);
            Assert.Contains("250,000", screen);
            Assert.Contains("Welcome bonus", screen);
            Assert.Contains("+300", screen);
            Assert.Contains("-100", screen);
            // The credit changed above shows its local time 10:47 under its +15 amount in the day
            // list.
            Assert.Contains("+15\n   10:47", screen);

            screen = Until(() => Phone.Tap("By month"), "+50");
            Assert.Contains("-100", screen);

            // Going back to the day list first, and waiting for +15, makes sure the credit line is
            // there before it is tapped.
            Until(() => Phone.Tap("Operations history"), "+15");
            screen = Until(() => Phone.Tap("Scan the packs (last week)"), "(PointsSummaryPage)");
            Assert.Contains("(PointsSummaryPage)", screen);
            Assert.Contains("Scans sent: 5", screen);
        }

        [Fact]
        public void PointsSummaryOpensTheAcceptedAndDeclinedFilesOfTheReport()
        {
            ToHome();
            // Waiting for +15 keeps the next tap from landing on a list that is still loading.
            Until(() => Phone.Tap("Rewards"), "+15");
            Until(() => Phone.Tap("Scan the packs (last week)"), "(PointsSummaryPage)");

            var screen = Until(() => Phone.Tap("Declined"), "(DeclinedPointsDetailsPage)");
            Assert.Contains("Points information (DeclinedPointsDetailsPage)", screen);
            Assert.Contains("1. Aurora Blue 20", screen);
            Assert.Contains("Duplicate QR code", screen);
            Assert.Contains("Unknown QR code", screen);

            // Back returns from the declined files to the summary, so Accepted can be tapped
            // there.
            Phone.Back();
            screen = Until(() => Phone.Tap("Accepted"), "(AcceptedPointsDetailsPage)");
            Assert.Contains("(AcceptedPointsDetailsPage)", screen);
            Assert.Contains("Points: 15", screen);
            Assert.Contains("3. Borealis Silver 20", screen);
        }

        [Fact]
        public void ScanReportsLoadOnArrivalAndOpenOnlyAReportWithCounts()
        {
            // The record is changed in place, so edits made later in the test reach what the
            // backend serves without a new lookup.
            var report = Backend.Store.Find("TaskReport", "report-3");
            report["AcceptedCount"] = 0;
            report["DeclinedCount"] = 0;
            ToHome();
            Until(() => Phone.Tap("Rewards"), "+15");

            var screen = Until(() => Phone.Tap("Scans"), "Scans sent");
            Assert.Contains("(ScanReportsPage)", screen);
            // With both counts at zero, picking the second report leaves the list page as it is.
            screen = Phone.Pick(2);
            Assert.Contains("(ScanReportsPage)", screen);

            report["AcceptedCount"] = 2;
            report["DeclinedCount"] = 1;
            // Pull reloads the list so the app sees the new counts, and the summary then shows 3
            // scans, which is 2 accepted plus 1 declined.
            Phone.Pull();
            screen = Until(() => Phone.Pick(2), "(ScanReportSummaryPage)");
            Assert.Contains("Scans sent: 3", screen);

            screen = Until(() => Phone.Tap("Declined"), "(DeclinedPointsDetailsPage)");
            Assert.Contains("Scan information (DeclinedPointsDetailsPage)", screen);
            Assert.Contains("1. Cirrus Menthol 20", screen);
            Assert.Contains("Brand not in the task", screen);

            // A report of the (unplanned) scanning task opens its details too.
            Phone.Back();
            // Two steps back leave the declined details and the summary and return to the report
            // list.
            Phone.Back();
            screen = Until(() => Phone.Pick(1), "(ScanReportSummaryPage)");
            Assert.Contains("Scans sent: 5", screen);
            Assert.Contains("(AcceptedPointsDetailsPage)", Until(() => Phone.Tap("Accepted"), "(AcceptedPointsDetailsPage)"));
            Phone.Back();
            Assert.Contains("(DeclinedPointsDetailsPage)", Until(() => Phone.Tap("Declined"), "(DeclinedPointsDetailsPage)"));
        }

        [Fact]
        public void ExchangePointsOpensTheAddressWithItsSessionCookie()
        {
            ToHome();

            // The "{web " marker shows that the web view has its address, which is what the test
            // waits for.
            var screen = Until(() => Phone.Tap("Exchange points"), "{web ");
            Assert.Contains($"{{web {Backend.BaseUrl}/web/points?contactId=contact-1}}", screen);
            // Exactly one WebSession exists once the exchange page is open.
            var session = Backend.Store["WebSession"].Single();
            var page = (OutputPointsPage)Phone.CurrentPage;
            var webView = page.FindByName<WebView>("wabViewComponent");
            // The web view, looked up by its XAML name as it stands, must hold exactly one cookie
            // for the points address, and its value must be that session's id.
            var cookie = webView.Cookies.GetCookies(new Uri(Backend.BaseUrl + "/web/points")).Cast<Cookie>().Single();
            Assert.Equal(Store.Str(session, "Id"), cookie.Value);
        }

        [Fact]
        public void StarsShowLeaguesAndStarPointsByDayAndByQuarter()
        {
            ToHome();
            Until(() => Phone.Tap("Rewards"), "+15");

            var screen = Until(() => Phone.Tap("Stars"), "Scan the packs");
            Assert.Contains("(StarsInfoPage)", screen);
            Assert.Contains("Diamond league", screen);
            Assert.Contains("+10% bonus", screen);
            Assert.Contains("Scan the packs", screen);
            Assert.Contains("+10", screen);

            // The quarter view is ready when its current-quarter heading shows, and it lists a
            // +30.
            screen = Until(() => Phone.Tap("By quarter"), "Current quarter");
            Assert.Contains("Current quarter", screen);
            Assert.Contains("+30", screen);

            // The points page pushed from here loads on arrival.
            screen = Until(() => Phone.Tap("Points"), "Welcome bonus");
            Assert.Contains("(ReceivedPointsPage)", screen);
            Assert.Contains("250,000", screen);
        }

        [Fact]
        public void PloomStatisticsShowRegisteredDevicesAndOpenTheirSummary()
        {
            ToHome();
            Until(() => Phone.Tap("Rewards"), "+15");

            // The statistics entry is an image, so it is tapped by its file name.
            var screen = Until(() => Phone.Tap("statistics.png"), "Device registered");
            Assert.Contains("(PloomStatisticPage)", screen);
            Assert.Contains("Device registered", screen);
            Assert.Contains("Device number sent", screen);

            screen = Until(() => Phone.Tap("Device number sent"), "(PointsSummaryPage)");
            Assert.Contains("(PointsSummaryPage)", screen);
            Assert.Contains("+30", screen);
        }

        [Fact]
        public void ANotCreditedPointIsStruckThroughAndWriteOffsAddUpByMonth()
        {
            // Each added write-off is dated as many minutes ago as its amount, 20 and 5.
            foreach (var (id, amount) in new[] { ("point-w1", 20), ("point-w2", 5) })
            {
                var point = Store.NewRecord();
                point["Id"] = id;
                point["CreatedAt"] = Store.FormatDate(DateTime.UtcNow.AddMinutes(-amount));
                point["Name"] = "Exchange for money";
                // The amount is stored as a double, as a JSON number.
                point["Amount"] = (double)amount;
                point["OperationType"] = "WriteOff";
                point["ContactId"] = "contact-1";
                point["IsCorrection"] = false;
                Backend.Store.Add("Point", point);
            }

            ToHome();
            // Tildes mark a struck-through amount: the -40 not credited is struck, while the added
            // -20 is not. The balance reads 225,000 instead of the 250,000 seen in the other
            // tests.
            var screen = Until(() => Phone.Tap("Rewards"), "~-40~");
            Assert.Contains("225,000", screen);
            Assert.Contains("Points not credited", screen);
            Assert.Contains("~-40~", screen);
            Assert.Contains("-20", screen);
            Assert.DoesNotContain("~-20~", screen);

            // The month view sums the two added write-offs to -25, which is -20 plus -5, and shows
            // neither the single -20 nor the not-credited -40.
            screen = Until(() => Phone.Tap("By month"), "-25");
            Assert.DoesNotContain("-20", screen);
            Assert.DoesNotContain("-40", screen);
        }
    }
}
