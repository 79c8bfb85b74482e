/*
 * Exercises the programme, attendance desk and meeting attendance screens end to end. Each test
 * signs in through OpenMenu, drives the app with Do and checks the rendered screen with See or
 * Phone.Screen. Tests that need other server data change the shared state through Server inside a
 * try and put it back in finally, so later tests see the original programme. Scan taps the QR tile
 * and feeds a code to the camera page. Nodes, Star, Rows and Texts read the current page's element
 * tree on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using EventServer;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace ConclaveApp.Tests
{
    /// <summary>
    /// Issue 9: the programme (menu Programme) and the attendance desk (menus Attendance, Meeting Attendance).
    /// </summary>
    public class ProgrammeTests : AppTest
    {
        public ProgrammeTests(AppFixture fixture) : base(fixture)
        {
        }

        // Job 1, and the detailed programme link following the server's file.
        [Fact]
        public void FinalProgrammeIsDownloadedInPlaceOfTheList()
        {
            // An old copy is deleted first, so File.Exists afterwards proves that this run wrote
            // the file.
            var file = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Download", "FinalProgramme.pdf");
            if (File.Exists(file))
                File.Delete(file);
            OpenMenu("kwame@example.com", "secret2", null);
            // With FinalProgramme set, the menu item downloads the file instead of opening the
            // session list, so the landing page stays on screen.
            Server(data => data["Programme"]["FinalProgramme"] = true);
            try
            {
                // The dialog that follows the download is dismissed with Cancel before the screen
                // is checked.
                Do("menu Programme", "wait File is downloaded.", "answer Cancel");
                Assert.Contains("page: (LandingPage)", Phone.Screen());
                Assert.True(File.Exists(file));
            }
            finally
            {
                Server(data => data["Programme"]["FinalProgramme"] = false);
            }

            // With DetailedProgramme off, the sessions still list but the download button must be
            // missing.
            Server(data => data["Programme"]["DetailedProgramme"] = false);
            try
            {
                Do("menu Programme");
                See("Inaugural session");
                Assert.DoesNotContain("DOWNLOAD DETAILED PROGRAMME", Phone.Screen());
            }
            finally
            {
                Server(data => data["Programme"]["DetailedProgramme"] = true);
            }
        }

        // Job 2.
        [Fact]
        public void DayStripShowsEachDaysSessionsAndMarksTheTappedDay()
        {
            OpenMenu("asha@example.com", "secret1", "Programme");
            See("Inaugural session");
            See("Wednesday");

            Do("tap Tuesday");
            See("Country session: Kenya");
            Assert.DoesNotContain("Inaugural session", Phone.Screen());
            // The tapped day's label takes MainColor from the app resources, while the other days
            // stay black.
            Assert.Equal(Application.Current.Resources["MainColor"], Phone.OnMain(() => ((Label)ScreenReader.FindText("Tuesday").Element).TextColor));
            Assert.Equal(Color.Black, Phone.OnMain(() => ((Label)ScreenReader.FindText("Monday").Element).TextColor));

            Do("tap Wednesday");
            See("No session found");

            // Favourites asked for while on the last day, and the reply has one day less.
            JsonNode days = null;
            // The third day is the one selected, so the app must fall back to a day still in the
            // reply; the check below expects the first day marked. The array is cloned because it
            // is edited in place.
            Server(data => { days = data["Programme"]["PSLists"].DeepClone(); data["Programme"]["PSLists"].AsArray().RemoveAt(2); });
            try
            {
                Do("tap checkBoxStack");
                See("Showing favourite sessions");
                Assert.DoesNotContain("No session found", Phone.Screen());
                Assert.Equal(Application.Current.Resources["MainColor"], Phone.OnMain(() => ((Label)ScreenReader.FindText("Monday").Element).TextColor));
            }
            finally
            {
                Server(data => data["Programme"]["PSLists"] = days);
            }
        }

        [Fact]
        public void ProgrammeWithoutDaysShowsNoRecordsFound()
        {
            JsonNode days = null;
            // Here the original array is kept without a clone because it is swapped out whole
            // rather than edited, and finally sets it back.
            Server(data => { days = data["Programme"]["PSLists"]; data["Programme"]["PSLists"] = new JsonArray(); });
            try
            {
                OpenMenu("asha@example.com", "secret1", "Programme");
                See("No Records Found");
                // With no days, the favourites checkbox is not built at all.
                Assert.DoesNotContain("checkBoxStack", Phone.Screen());
            }
            finally
            {
                Server(data => data["Programme"]["PSLists"] = days);
            }
        }

        // Job 3: Design0 (row 1), Design1 (row 2), Design2 (row 3).
        [Fact]
        public void SessionCardExpandsToItsDetailViewAndCollapses()
        {
            OpenMenu("asha@example.com", "secret1", "Programme");
            See("Inaugural session");

            // Tapping the first three rows in turn leaves all three design templates expanded at
            // once, so the text checks below read each detail view.
            Do("tap mainGrid 1", "tap mainGrid 2", "tap mainGrid 3");
            See("Opening of the conclave by the host ministry and the partner chambers.");
            See("label Name: Dr. Meera Iyer");
            See("Grid-scale solar and storage");
            See("Panelists");
            See("Medisure Pharma");

            // A second tap on the first row collapses only that row; the third row's panelists
            // stay shown.
            Do("tap mainGrid 1");
            Assert.DoesNotContain("Dr. Meera Iyer", Phone.Screen());
            See("Panelists");
        }

        // Job 4 (kwame's favourites; the star is taken back at the end).
        [Fact]
        public void StarTogglesTheFavouriteAndFavouritesOnlyShowsThem()
        {
            OpenMenu("kwame@example.com", "secret2", "Programme");
            See("Energy transition in Africa");

            Do("tap unfav.png 2");
            // Star(2) reads the same row back, so the tap must have swapped that row's image to
            // fav.png.
            Assert.Equal("fav.png", Star(2));
            Do("tap checkBoxStack");
            See("Showing favourite sessions");
            Assert.Equal(1, Rows());
            See("Energy transition in Africa");
            Do("tap Wednesday");
            See("No favourite session found.");

            Do("tap Monday");
            // In favourites mode on the first day the only row is the starred one, so tapping its
            // star takes the star back. Leaving favourites mode then shows all four rows with row
            // 2 unstarred, as the test began.
            Do("tap fav.png 0");
            Assert.Equal("unfav.png", Star(0));
            Do("tap checkBoxStack");
            See("Tap here for favourite sessions");
            Assert.Equal(4, Rows());
            Assert.Equal("unfav.png", Star(2));
        }

        // Job 5.
        [Fact]
        public void PullToRefreshReloadsTheDayAndTheDetailedProgrammeDownloads()
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Download", "DetailedProgramme.pdf");
            if (File.Exists(file))
                File.Delete(file);
            OpenMenu("asha@example.com", "secret1", "Programme");
            See("Registration and welcome tea");

            // The title changes on the server only, so the new text can appear only after the
            // pull-to-refresh reloads the day.
            Server(data => data["Programme"]["PSLists"][0]["ProgramScheduleListModels"][0]["Title"] = "Registration (moved to Hall D)");
            try
            {
                Do("refresh MainList");
                See("Registration (moved to Hall D)");
            }
            finally
            {
                Server(data => data["Programme"]["PSLists"][0]["ProgramScheduleListModels"][0]["Title"] = "Registration and welcome tea");
            }

            Do("tap DOWNLOAD DETAILED PROGRAMME");
            See("File is downloaded.");
            Assert.True(File.Exists(file));
            Do("answer Cancel");
        }

        // Job 6, and the offline check of the tiles.
        [Fact]
        public void AttendanceTilesShowTheQrTileFirstThenTwoDaysARow()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");
            See("Scan QR");

            // Each child of MainStack becomes one string: a Grid's children are joined with a bar,
            // any other view stands alone, and Texts gathers the label text under each one.
            var rows = Phone.OnMain(() => ((StackLayout)ScreenReader.Find("MainStack").Element).Children
                .Select(row => string.Join(" | ", (row is Grid grid ? grid.Children.ToList() : new List<View> { row }).Select(Texts)))
                .ToList());
            // The QR tile sits alone on the first row, and the three dated tiles follow two per
            // row, with the third alone.
            Assert.Equal(new[] { "Scan QR", "Day 1 10 Mar 2025 | Day 2 11 Mar 2025", "Day 3 12 Mar 2025" }, rows);
        }

        [Fact]
        public void AttendanceOfflineAlertsTheNetworkMessage()
        {
            OpenMenu("asha@example.com", "secret1", null);
            // The network is switched back on in finally so that the shared phone is not left
            // offline for later tests.
            Do("network off");
            try
            {
                Do("menu Attendance");
                See("Please Check Network Connectivity");
                Assert.DoesNotContain("Scan QR", Phone.Screen());
            }
            finally
            {
                Do("network on");
            }
        }

        // Job 7.
        [Fact]
        public void ScannedNumberOpensTheDelegateAndOtherCodesAlertInvalidQr()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");

            Do("tap Scan QR");
            See("Scaning QR Code");
            // A code that is not a number raises the alert and leaves the attendance page under
            // it.
            Do("scan not-a-number");
            See("Invalid QR!: Unable to read QR code.");
            Assert.Contains("(AttendancePage)", Phone.Screen());

            Do("answer OK");
            Do("tap Scan QR");
            // A code held in view is read once, and the camera stops.
            var scanner = Phone.OnMain(() => (ZXing.Net.Mobile.Forms.ZXingScannerPage)ConclaveApp.Views.DrawerPage.GetCurrentPage());
            // Raising the same result twice stands for a code held in view. Wait makes each call
            // finish before the screen is checked, so a second navigation would already show.
            scanner.RaiseScanResult(new ZXing.Result("104", null, null, ZXing.BarcodeFormat.QR_CODE)).Wait();
            scanner.RaiseScanResult(new ZXing.Result("104", null, null, ZXing.BarcodeFormat.QR_CODE)).Wait();
            See("Kofi Asante");
            Assert.Contains("(AttendanceDelegate)", Phone.Screen());
            // IsScanning being false shows that the camera stopped after the first read.
            Assert.False(scanner.IsScanning);
        }

        // The person's answer in the camera dialog reaches the tile through MainActivity.
        [Fact]
        public void RefusedCameraShowsThePermissionMessageOnTheQrTile()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");
            // With the permission denied, the tile shows the message and does not open the
            // scanner. The permission is granted again in finally, and the last tap proves the
            // scanner then opens.
            Do("permission android.permission.CAMERA denied");
            try
            {
                Do("tap Scan QR");
                See("Permission is required for scan QR.");
                Do("answer OK");
                Assert.DoesNotContain("Scaning QR Code", Phone.Screen());
            }
            finally
            {
                Do("permission android.permission.CAMERA granted");
            }
            Do("tap Scan QR");
            See("Scaning QR Code");
        }

        // Job 8: entry, then exit, then nothing left to mark (delegate 113, used by no other test).
        [Fact]
        public void YesMarksEntryThenExitAndNoGoesBack()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");

            Scan("113");
            See("Mark entry for Jean-Paul Habimana?");
            See("Chief Technology Officer");
            See("Kigali Cloud Services");
            See("jp.habimana@kigalicloud.example");
            // The delegate's photo is the page's one CachedImage, whose UriImageSource points at
            // the server's media path; Single fails if there are none or several.
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/delegate-113.png", Phone.OnMain(() =>
                (Nodes().Select(n => n.Element).OfType<FFImageLoading.Forms.CachedImage>().Single().Source as UriImageSource)?.Uri.ToString()));
            // Rejecting returns to the attendance page without marking anything, so the next scan
            // still offers entry.
            Do("tap btnReject");
            See("(AttendancePage)");

            Scan("113");
            Do("tap btnApproved");
            See("alert: Entry marked for Jean-Paul Habimana");
            Assert.Contains("(AttendancePage)", Phone.Screen());

            Do("answer OK");
            // This scan finds the entry already marked, so the same button now marks the exit.
            Scan("113");
            See("Jean-Paul Habimana entered at");
            Do("tap btnApproved");
            See("alert: Exit marked for Jean-Paul Habimana");

            Do("answer OK");
            Scan("113");
            // After both entry and exit there is nothing left to mark, so no approve button is
            // offered.
            See("Jean-Paul Habimana has already entered and left today.");
            Assert.DoesNotContain("btnApproved", Phone.Screen());
        }

        [Fact]
        public void UnknownDelegateShowsNoRecordAndARefusedSaveAlerts()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");

            // A code with no delegate behind it shows only the no-record text.
            Scan("999");
            See("No record found.");
            Assert.DoesNotContain("btnApproved", Phone.Screen());

            Do("back");
            Scan("114");
            See("Mark entry for Grace Wambui?");
            // An entry for this delegate is written to the log after the prompt opened, so the
            // app's own save is refused and it shows its generic alert.
            AttendanceLog.For(Fixture.Server.Store).Add(114, "Grace Wambui", true, 1, DateTime.Now);
            Do("tap btnApproved");
            See("alert: Somthing went wrong");
            Do("answer Ok");
        }

        // Job 9: the delegates with an entry on 10 Mar 2025 (data.json): Wanjiru Kamau and Chinedu Okeke.
        [Fact]
        public void DatedTileOpensThatDaysDelegates()
        {
            OpenMenu("asha@example.com", "secret1", "Attendance");

            Do("tap Day 1");
            See("(DelegatesPage)");
            See("Wanjiru Kamau");
            See("Chinedu Okeke");
            Assert.DoesNotContain("Amina Bello", Phone.Screen());
        }

        // Job 10: more records than one page (six old ones added, nobody else reads them).
        [Fact]
        public void MeetingAttendanceListsTheRecordsPageByPage()
        {
            // The records are written straight into the shared log before sign-in, so the first
            // page the app loads already includes them.
            var log = AttendanceLog.For(Fixture.Server.Store);
            for (var i = 1; i <= 6; i++)
                log.Add(0, "Visitor " + i, true, 1, new DateTime(2024, 1, i, 9, 0, 0));
            OpenMenu("asha@example.com", "secret1", "Meeting Attendance");

            See("Visitor 1 | label: 01 Jan 2024 09:00 AM, entry");
            See("Amina Bello | label: 11 Mar 2025 09:20 AM, entry");
            // Every record in the log must end up as a row, which only happens once the pages
            // after the first have loaded.
            Assert.Equal(log.Records().Count, Rows());
        }

        /// <summary>
        /// Signing in lands on home; a null menu leaves the test there so it can change state
        /// before navigating itself.
        /// </summary>
        void OpenMenu(string email, string password, string menu)
        {
            LaunchSignedIn(email, password);
            See("PROGRAMME");
            if (menu != null)
                Do("menu " + menu);
        }

        void Scan(string code)
        {
            // Each scan starts from the QR tile, so the caller must be on the attendance page.
            Do("tap Scan QR", "scan " + code);
        }

        // Changes the server's data.json state (restore it in a finally).
        void Server(Action<JsonObject> change)
        {
            // Locking Store.Sync keeps the edit from interleaving with the server reading the same
            // JSON while it answers the app.
            lock (Fixture.Server.Store.Sync)
                change(Fixture.Server.Store.Data);
        }

        /// <summary>
        /// Lists the nodes of the page now on top, as ScreenReader sees them, for lookups by row or
        /// by element type.
        /// </summary>
        List<Node> Nodes()
        {
            return ScreenReader.Nodes(ScreenReader.Leaf(Platform.ShownPages().Last(), out _, out _, out _));
        }

        // The session's star in that row: fav.png or unfav.png.
        string Star(int row)
        {
            // In the given row, image nodes are reduced to their file names and other nodes to an
            // empty string. The first name ending in fav.png is taken, which matches both fav.png
            // and unfav.png; First throws if the row has no star.
            return Phone.OnMain(() => Nodes().Where(n => n.Row == row)
                .Select(n => Path.GetFileName(((n.Element as Image)?.Source as FileImageSource)?.File ?? "")).First(f => f.EndsWith("fav.png")));
        }

        int Rows()
        {
            // Counts the list's templated items rather than looking for visible text.
            return Phone.OnMain(() => ((ListView)ScreenReader.Find("MainList").Element).TemplatedItems.Count);
        }

        /// <summary>
        /// Recursively collects label text: a label's own text first, then its logical children's,
        /// joined with spaces. Empty parts are dropped, and a null element gives null, which the
        /// caller's filter then drops.
        /// </summary>
        static string Texts(Element element)
        {
            if (element == null)
                return null;
            var own = element is Label label ? new[] { label.Text } : new string[0];
            return string.Join(" ", own.Concat(element.LogicalChildren.Select(Texts)).Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}
