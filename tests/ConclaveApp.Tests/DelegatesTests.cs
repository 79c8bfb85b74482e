/*
 * UI tests that drive the signed-in app through its Delegates screens against the in-process event
 * server, reading and sometimes changing that server's store. Each test launches, sends command
 * strings through Do, and checks rendered text with See or Phone.Screen. Row and Photo read the
 * live Xamarin.Forms tree on the main thread, and LastPdf reads the newest downloaded PDF from
 * disk. Tests that change store data do it under store.Sync and put the data back in a finally
 * block, so later tests see the fixture as it was. Several assertions depend on fixture counts,
 * such as 13 delegates on the first tab.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using AndroidHost;
using ConclaveApp.Delegates.Models;
using EventServer;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace ConclaveApp.Tests
{
    public class DelegatesTests : AppTest
    {
        public DelegatesTests(AppFixture fixture) : base(fixture)
        {
        }

        const string Kwame = "kwame@example.com";
        /// <summary>
        /// Server user id of the second test account, so its bookmark marks can be set and read
        /// directly in the store.
        /// </summary>
        const int KwameUserId = 2;

        /// <summary>
        /// Built anew over the server store on each use; tests set marks here before launch so the
        /// app reads them from the server.
        /// </summary>
        Marks Marks => Marks.For(Fixture.Server.Store);

        // Row of the shown delegate list that holds the delegate of that name.
        int Row(string name)
        {
            // Runs on the main thread because the ListView belongs to the UI. Casts ItemsSource to
            // DelegatesModel and matches on FullName, so the result is -1 when no shown delegate
            // has that name. Callers append the index to commands such as "tap Bookmark 3" to
            // target a control in that row.
            return Phone.OnMain(() => ((ListView)ScreenReader.Find("MainListView").Element).ItemsSource.Cast<DelegatesModel>().ToList().FindIndex(d => d.FullName == name));
        }

        // Link of the first shown photo (in that list row when row >= 0).
        string Photo(int row)
        {
            // Takes the leaf of the last shown page, walks its nodes, keeps those whose Row equals
            // the argument, and returns the first CachedImage's URI. With -1 it matches nodes
            // whose Row is -1, which the profile test uses for the page's own photo. First throws
            // when no image matches, and a non-URI source gives null.
            return Phone.OnMain(() => ScreenReader.Nodes(ScreenReader.Leaf(Platform.ShownPages().Last(), out _, out _, out _))
                .Where(n => n.Row == row).Select(n => n.Element).OfType<FFImageLoading.Forms.CachedImage>()
                .Select(i => (i.Source as UriImageSource)?.Uri.ToString()).First());
        }

        // The PDF the last download saved (its text is readable: the server writes it uncompressed).
        static string LastPdf(string prefix)
        {
            // Downloads land in a Download folder under XDG_DATA_HOME.
            var folder = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Download");
            // Files are named prefix-something.pdf, and ordering by write time makes Last the
            // newest one; Last throws if none exists.
            var file = new DirectoryInfo(folder).GetFiles(prefix + "-*.pdf").OrderBy(f => f.LastWriteTimeUtc).Last();
            // Latin1 maps every byte to one char, so the PDF's uncompressed text operators, such
            // as escaped parentheses, can be searched as a string.
            return Encoding.Latin1.GetString(File.ReadAllBytes(file.FullName));
        }

        [Fact]
        public void TabsShowOneListPerParticipantTypeAndComeBackToTheLastTabChosen()
        {
            LaunchSignedIn();
            Do("menu Delegates");
            // The asterisks mark the selected tab and the brackets mark the others.
            See("tabs: *Delegates* [Government] [Speakers]");
            // Opening a profile from the Speakers tab and coming back must keep that tab selected.
            Do("tab Speakers", "wait Dr. Meera Iyer", "row MainListView 0", "wait DELEGATE PROFILE", "back");
            // The trailing NewLine anchors the match to the end of the tabs line, so a longer tab
            // line would fail.
            See("tabs: [Delegates] [Government] *Speakers*" + Environment.NewLine);
            See("Dr. Kwesi Boateng");
        }

        [Fact]
        public void WithoutParticipantTypesTheLoadingTabStays()
        {
            // The participant types are swapped for an empty array under store.Sync, so the server
            // never reads a half-changed store.
            var store = Fixture.Server.Store;
            JsonNode types;
            lock (store.Sync)
            {
                types = store.Data["ParticipantTypes"];
                store.Data["ParticipantTypes"] = new JsonArray();
            }
            try
            {
                LaunchSignedIn();
                Do("menu Delegates");
                // With no types, the loading panel stays and DelegatesPage is never built.
                See("(TabLoadingPennal)");
                Assert.DoesNotContain("DelegatesPage", Phone.Screen());
            }
            finally
            {
                // Put back even when an assertion fails, since every other test needs the types.
                lock (store.Sync)
                    store.Data["ParticipantTypes"] = types;
            }
        }

        [Fact]
        public void ListLoadsTenAtATimeWithEachDelegatesDetailsAndRefreshClearsTheSearch()
        {
            LaunchSignedIn();
            Do("menu Delegates");
            // The list settles at 13 rows, but the output log also recorded a 10-row state, which
            // shows a first page of 10 followed by the remaining 3.
            See("list MainListView: 13 rows");
            Assert.Contains("list MainListView: 10 rows", Output.ToString());
            See("label: Amina Bello | label: Head of Investments | label: Sahel Industrial Holdings | label: Nigeria | label: +234 805 555 0103 | image: ");
            // The single screen line for that delegate must carry the flag icon and a project
            // count of 2.
            Assert.Contains("flag.png | label: 2 |", Phone.Screen().Split('\n').Single(l => l.Contains("Amina Bello")));
            var store = Fixture.Server.Store;
            // The request-state label is computed by the server helper for reg id 107 toward
            // delegate 101, so the expected text follows the server's own rule.
            See(DelegateDirectory.RequestState(store, 107, DelegateDirectory.Find(store, 101)).Text);
            var photo = Photo(Row("Amina Bello"));
            Assert.EndsWith("delegate-103.png", photo);

            // A country search narrows the list to 2 rows; pull-to-refresh must then empty the
            // search bar and reload all 13.
            Do("type MainSearchBar ghana", "enter MainSearchBar");
            See("list MainListView: 2 rows");
            Do("refresh MainListView");
            See("search MainSearchBar: \"\"");
            See("list MainListView: 13 rows");
        }

        [Fact]
        public void SearchLooksInNameCountryAndSectorAndClearingShowsAll()
        {
            LaunchSignedIn();
            // "Ghana" and the earlier "ghana" both give 2 rows, so the match ignores case.
            Do("menu Delegates", "wait list MainListView: 13 rows", "type MainSearchBar Ghana", "enter MainSearchBar");
            See("list MainListView: 2 rows");
            See("Kofi Asante");
            See("Kwame Mensah");
            // A sector word also matches.
            Do("type MainSearchBar mining", "enter MainSearchBar");
            See("Thabo Nkosi");
            See("list MainListView: 2 rows");
            Do("type MainSearchBar bello", "enter MainSearchBar");
            See("list MainListView: 1 rows");
            Do("type MainSearchBar zzz", "enter MainSearchBar");
            See("No record found");
            // Typing an empty text without pressing enter already restores all 13 rows.
            Do("type MainSearchBar");
            See("list MainListView: 13 rows");
        }

        [Fact]
        public void BookmarkedOnlyShowsTheUsersBookmarksOrSaysNoneAndAgainShowsAll()
        {
            // Clears every delegate mark of this user, so the test starts with no bookmarks
            // whatever earlier tests left.
            DelegateDirectory.All(Fixture.Server.Store).ForEach(d => Marks.Set(KwameUserId, Marks.Delegate, d.RegId, false));
            LaunchSignedIn(Kwame, "secret2");
            // The first tap turns the bookmark filter on.
            Do("menu Delegates", "wait list MainListView: 13 rows", "tap BookmarkCheckBox");
            See("No bookmarked delegate found");
            See("Showing bookmarked delegate");

            // Set after launch; the off and on taps below make the app fetch again, and finally
            // clears the mark whatever happens.
            Marks.Set(KwameUserId, Marks.Delegate, 105, true);
            try
            {
                Do("tap BookmarkCheckBox", "wait list MainListView: 13 rows", "tap BookmarkCheckBox");
                See("list MainListView: 1 rows");
                See("Selam Tesfaye");
                // The filter and its label must survive a visit to a profile.
                Do("row MainListView 0", "wait DELEGATE PROFILE", "back");
                See("tabs: *Delegates* [Government] [Speakers]" + Environment.NewLine);
                See("label BookmarkCheckBox: Showing bookmarked delegate");
                Do("tap BookmarkCheckBox");
                See("list MainListView: 13 rows");
            }
            finally
            {
                Marks.Set(KwameUserId, Marks.Delegate, 105, false);
            }
        }

        [Fact]
        public void RowIconBookmarksADelegateAndTheProfileIconRemovesIt()
        {
            // Starts with delegate 113 unbookmarked, so the row tap below is an add, not a remove.
            Marks.Set(KwameUserId, Marks.Delegate, 113, false);
            LaunchSignedIn(Kwame, "secret2");
            Do("menu Delegates", "wait list MainListView: 13 rows");
            Do("tap Bookmark " + Row("Jean-Paul Habimana"));
            See("alert: Delegate has been bookmarked.");
            Do("answer OK");
            // The store, not just the screen, must show the new mark.
            Assert.True(Marks.Has(KwameUserId, Marks.Delegate, 113));

            // The profile shows bookmark3.png for the bookmarked state; tapping it switches to
            // bookmark2.png and removes the mark without an alert.
            Do("row MainListView " + Row("Jean-Paul Habimana"), "wait image Bookmark: " + Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "asset", "bookmark3.png"), "tap Bookmark");
            See("image Bookmark: " + Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "asset", "bookmark2.png"));
            Assert.False(Marks.Has(KwameUserId, Marks.Delegate, 113));
            Assert.DoesNotContain("alert:", Phone.Screen());
        }

        [Fact]
        public void MailIconOpensTheMeetingRequestOnlyForADelegateOpenToIt()
        {
            var store = Fixture.Server.Store;
            // Candidates are type-1 delegates other than 107 who accept meetings.
            var others = DelegateDirectory.All(store).Where(d => d.ParticipantTypeId == 1 && d.RegId != 107 && !d.IsNotAvailableForMeeting).ToList();
            // One candidate whose request state allows sending and one whose state does not; First
            // throws if the fixture lacks either kind.
            var open = others.First(d => DelegateDirectory.RequestState(store, 107, d).CanSend);
            var closed = others.First(d => !DelegateDirectory.RequestState(store, 107, d).CanSend);
            LaunchSignedIn();
            Do("menu Delegates", "wait list MainListView: 13 rows");
            // Tapping the mail icon of the closed delegate must leave the Delegates page in place.
            Do("tap BookmarkStorageImage " + Row(closed.Name));
            Assert.Contains("page: Delegates (DelegatesPage)", Phone.Screen());
            Do("tap BookmarkStorageImage " + Row(open.Name));
            See("page: Request for meeting (SendMeetingRequestPage)");
        }

        [Fact]
        public void RowOpensTheProfileWithTheSectionsThatHaveText()
        {
            LaunchSignedIn();
            Do("menu Delegates", "wait list MainListView: 13 rows");
            Do("row MainListView " + Row("Amina Bello"));
            See("page: DELEGATE PROFILE (DelegateProfilePage)");
            // The profile labels must appear in this order, one per line.
            See("label: Amina Bello\nlabel: Head of Investments\nlabel: Sahel Industrial Holdings\nlabel: Nigeria\nlabel: +234 805 555 0103");
            See("label IndustryLabel: Mining");
            See("label personalProfileLabel: Former investment banker");
            See("label MeetingObjective: Turbine makers");
            // The company section is left out because its text is empty.
            Assert.DoesNotContain("Company Profile", Phone.Screen());
            var photo = Photo(-1);
            Assert.EndsWith("delegate-103.png", photo);
        }

        [Fact]
        public void ProjectCountOpensTheDelegatesProjects()
        {
            LaunchSignedIn();
            Do("menu Delegates", "wait list MainListView: 13 rows");
            // Here "2" is the text of the project-count label in that row.
            Do("tap 2 " + Row("Amina Bello"));
            See("page: Projects (ProjectsPage)");
            See("label Totlecount: Total Projects (2)");
            See("Gas-to-power plant at the Kaduna");
        }

        [Fact]
        public void FlagOpensTheDelegatesAttendanceTimes()
        {
            LaunchSignedIn();
            Do("menu Delegates", "wait list MainListView: 13 rows");
            // The flag icon opens a popup listing that delegate's entry and exit times per day.
            Do("tap flag.png " + Row("Wanjiru Kamau"));
            See("popup: (DelegateMeetingList)");
            See("label: 10 March 2025 | label: Entry 09:05 AM");
            See("label: 10 March 2025 | label: Exit 05:40 PM");
            See("label: 11 March 2025 | label: Entry 09:31 AM");
            Do("tap CloseButton");
            Assert.DoesNotContain("DelegateMeetingList", Phone.Screen());
        }

        [Fact]
        public void DownloadButtonsSendTheTickedOrAllButTheUntickedAndWarnWhenNoneIsTicked()
        {
            LaunchSignedIn();
            Do("menu Delegates", "wait list MainListView: 13 rows");
            See("label Totle: Total Delegates (13)");
            See("checkbox chkSelectAll: off");
            See("Download List");
            See("Download Profiles");
            // Tapping with nothing ticked must warn instead of downloading.
            Do("tap btnProfile");
            See("alert: Please select delegates to download the list.");
            Do("answer ok");
            // With two ticks, this button saves a DelegateList PDF naming only the ticked
            // delegates.
            Do("tap chkSelect " + Row("Amina Bello"), "tap chkSelect " + Row("Chinedu Okeke"), "tap btnProfile");
            See("alert: File is downloaded.");
            var list = LastPdf("DelegateList");
            Assert.Contains("Delegates - list - ", list);
            // PDF text strings escape parentheses, so "(2)" appears as \(2\), the count of
            // delegates sent.
            Assert.Contains("\\(2\\)", list);
            Assert.Contains("Amina Bello", list);
            Assert.Contains("Chinedu Okeke", list);

            // A search kept through a visit to a profile limits "All" as it limits the list.
            Do("answer Cancel", "type MainSearchBar nigeria", "enter MainSearchBar", "wait list MainListView: 2 rows", "row MainListView 0", "wait DELEGATE PROFILE", "back");
            See("tabs: *Delegates* [Government] [Speakers]" + Environment.NewLine);
            // Select-all ticks both rows the search left; unticking one turns select-all off
            // again.
            Do("wait list MainListView: 2 rows", "tap chkSelectAll");
            Do("tap chkSelect " + Row("Amina Bello"));
            See("checkbox chkSelectAll: off");
            // With select-all on, this button sends every shown delegate except the unticked one,
            // so the profiles PDF holds 1 delegate.
            Do("tap btnList");
            See("alert: File is downloaded.");
            var profiles = LastPdf("DelegateProfiles");
            Assert.Contains("Delegates - profiles - ", profiles);
            Assert.Contains("\\(1\\)", profiles);
            Assert.Contains("Chinedu Okeke", profiles);
            Assert.DoesNotContain("Amina Bello", profiles);
            Do("answer Cancel");
        }

        [Fact]
        public void WithoutActiveButtonsTheListHasNoHeaderButtonsOrTicks()
        {
            var store = Fixture.Server.Store;
            // Flips IsActive on every configured download button under store.Sync.
            void Active(bool on)
            {
                lock (store.Sync)
                {
                    foreach (var button in (JsonArray)store.Data["DelegateDownloadButtons"])
                        button["IsActive"] = on;
                }
            }
            Active(false);
            try
            {
                LaunchSignedIn();
                Do("menu Delegates", "wait list MainListView: 13 rows");
                var screen = Phone.Screen();
                // Without active buttons, the total label, the buttons and the row ticks are all
                // absent.
                Assert.DoesNotContain("Totle", screen);
                Assert.DoesNotContain("btnProfile", screen);
                Assert.DoesNotContain("chkSelect", screen);
            }
            finally
            {
                // Turned back on in finally so later download tests find the buttons.
                Active(true);
            }
        }

        [Fact]
        public void AttendanceTileListsThatDaysAttendeesWithoutTheBookmarkFilter()
        {
            LaunchSignedIn();
            // The Day 1 tile opens DelegatesPage filtered to that day's attendees.
            Do("menu Attendance", "wait Day 1", "tap Day 1");
            See("page: Delegates (DelegatesPage)");
            See("Wanjiru Kamau");
            See("Chinedu Okeke");
            var screen = Phone.Screen();
            Assert.DoesNotContain("Amina Bello", screen);
            // This entry point hides the bookmark filter.
            Assert.DoesNotContain("BookmarkCheckBox", screen);
        }
    }
}
