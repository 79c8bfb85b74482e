using System.Linq;
using AndroidHost;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace ConclaveApp.Tests
{
    public class ProjectsTests : AppTest
    {
        public ProjectsTests(AppFixture fixture) : base(fixture)
        {
        }

        // Job 1: the menu item loads the tab list and shows the sector summary, then the projects tab.
        [Fact]
        public void TabsShowTheSectorSummaryAndTheProjects()
        {
            OpenProjects("asha@example.com", "secret1", false);

            See("tabs: *Sector Summary* [Projects]");
            See("Energy | label: 3");
            Do("tab Projects");
            See("label: Adama wind farm");
        }

        // Job 2: + / - opens a row's details; the sector name switches to the projects filtered to it.
        [Fact]
        public void SectorSummaryOpensDetailsAndFiltersTheProjects()
        {
            OpenProjects("asha@example.com", "secret1", false);

            Do("tap OpenClose 1");
            See("No. of Projects   3 | label: Country   Ethiopia, Kenya, Nigeria");
            Do("tap Energy 1");
            See("tabs: [Sector Summary] *Projects*");
            See("list MainList: 3 rows");
            See("label Totlecount: Total Projects (3)");
            See("label Sectortxt: Energy\n");
        }

        // Job 3: the count, ten rows then the next page, "No Records Found", and pull-to-refresh clearing the filter.
        [Fact]
        public void ProjectsListPagesShowsNoRecordsAndRefreshClearsTheFilters()
        {
            OpenProjects("asha@example.com", "secret1");

            See("list MainList: 12 rows");
            Assert.Contains("list MainList: 10 rows", Output.ToString());
            See("label Totlecount: Total Projects (12)");
            Do("tap CountryText", "row popuplist 2");
            See("list MainList: 0 rows");
            See("No Records Found");
            Assert.DoesNotContain("Totlecount", Phone.Screen());
            Do("refresh MainList");
            See("list MainList: 12 rows");
            See("label CountryText: Select country");
        }

        // Job 4: the country popup, its search, a country filter and the cross.
        [Fact]
        public void CountryFilterSearchesFiltersAndClears()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap CountryText", "tap imgSearchCountry", "type EntSearchCountry zz");
            See("No record found.");
            Do("type EntSearchCountry KEN");
            See("list popuplist: 1 rows");
            Do("row popuplist 0");
            See("list MainList: 3 rows");
            See("label CountryText: Kenya");
            Do("tap CrossImgCoun");
            See("list MainList: 12 rows");
            See("label CountryText: Select country");
        }

        // Job 5: ticked sectors filter on OK, "N Selected" past two, Close keeps the filter, the cross clears it.
        [Fact]
        public void SectorFilterTicksSeveralSectors()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap Sectortxt", "tap SelectAllCheckBox_Sector 0", "tap SelectAllCheckBox_Sector 1", "tap OK");
            See("list MainList: 6 rows");
            See("label Sectortxt: Agriculture,Energy\n");
            Do("tap Sectortxt", "tap SelectAllCheckBox_Sector 6", "tap Close");
            See("label Sectortxt: Agriculture,Energy\n");
            Assert.Contains("list MainList: 6 rows", Phone.Screen());
            Do("tap Sectortxt", "tap SelectAllCheckBox_Sector 2", "tap OK");
            See("list MainList: 7 rows");
            See("label Sectortxt: 3 Selected");
            Do("tap CrossImgSec");
            See("list MainList: 12 rows");
            See("label Sectortxt: Select sector");
        }

        // Job 5: Select All, then a search narrows the popup and one sector is unticked.
        [Fact]
        public void SectorFilterSelectAllAndSearch()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap Sectortxt", "tap SelectAllCheckBox_Sector", "tap imgSearchSector", "type EntSearchSector zz");
            See("No record found.");
            Do("type EntSearchSector ict");
            See("list popuplists: 1 rows");
            Do("tap SelectAllCheckBox_Sector 0", "tap OK");
            See("list MainList: 11 rows");
            See("label Sectortxt: 6 Selected");
        }

        // Job 6: only the user's bookmarked projects, then all again.
        [Fact]
        public void BookmarkedOnlyShowsTheBookmarkedProjects()
        {
            var marks = EventServer.Marks.For(Fixture.Server.Store);
            marks.Set(2, EventServer.Marks.Project, 8, true);
            try
            {
                OpenProjects("kwame@example.com", "secret2");

                Do("tap BookmarkCheckBox");
                See("list MainList: 1 rows");
                See("Accra peri-urban water supply");
                Do("tap BookmarkCheckBox");
                See("list MainList: 12 rows");
            }
            finally
            {
                marks.Set(2, EventServer.Marks.Project, 8, false);
            }
        }

        // Job 7: the row's icon bookmarks the project on the server and a second tap removes it.
        [Fact]
        public void BookmarkIconTogglesTheProjectBookmark()
        {
            var marks = EventServer.Marks.For(Fixture.Server.Store);
            OpenProjects("kwame@example.com", "secret2");

            Do("tap Bookmark 3");
            See("alert: Project has been bookmarked.");
            Assert.True(marks.Has(2, EventServer.Marks.Project, 7));
            Do("answer OK", "tap Bookmark 3");
            Assert.False(marks.Has(2, EventServer.Marks.Project, 7));
            Assert.DoesNotContain("bookmarked.", Phone.Screen());
        }

        // Job 8: the mail icon opens the meeting request for the project's contact, not while a meeting stands.
        [Fact]
        public void MailIconOpensTheMeetingRequestForTheContact()
        {
            OpenProjects("asha@example.com", "secret1");

            See("Meeting scheduled on");
            Do("tap BookmarkStorageImage 4");
            See("list MainList: 12 rows");
            Do("tap BookmarkStorageImage 3");
            See("page: Request for meeting (SendMeetingRequestPage)");
            See("Request to  Amina Bello");
        }

        // Job 9: Read More shows the project's fields and the contact only when the tab says so.
        [Fact]
        public void ReadMoreShowsTheProjectAndItsContact()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap Read More 0");
            See("page: Project Details (ProjectsDetailsPage)");
            See("label CountryLabel: Ethiopia");
            See("label ValueLabel: 160.0");
            See("label ContactPersonLabel: Selam Tesfaye");
            See("label MobileLabel: +251");
        }

        [Fact]
        public void ReadMoreHidesTheContactWhenTheTabSaysSo()
        {
            var store = Fixture.Server.Store;
            lock (store.Sync)
                store.Data["ProjectTabs"][1]["ShowContactDetail"] = false;
            try
            {
                OpenProjects("asha@example.com", "secret1");

                Do("tap Read More 0");
                See("label DescriptionLabel: Adama wind farm");
                Assert.DoesNotContain("ContactPersonLabel", Phone.Screen());
            }
            finally
            {
                lock (store.Sync)
                    store.Data["ProjectTabs"][1]["ShowContactDetail"] = true;
            }
        }

        // Job 10: ticked rows go to the PDF, which is downloaded; nothing ticked alerts.
        [Fact]
        public void DownloadGetsThePdfOfTheTickedProjects()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap Downloabtn");
            See("alert: Please select at least 1 item");
            Do("answer ok");
            Tick(3);
            Tick(4);
            Do("tap Downloabtn", "wait File is downloaded.", "answer Cancel");
            var pdf = NewestDownload();
            Assert.Contains("Project opportunities - ", pdf);
            Assert.Contains("Project 7 - Ghana", pdf);
            Assert.Contains("Project 8 - Ghana", pdf);
            Assert.DoesNotContain("Project 9 ", pdf);
        }

        [Fact]
        public void DownloadSelectAllLeavesOutTheUntickedRows()
        {
            OpenProjects("asha@example.com", "secret1");

            Do("tap chkSelectAll");
            Tick(0);
            Do("tap Downloabtn", "wait File is downloaded.", "answer Cancel");
            var pdf = NewestDownload();
            Assert.Contains(@"\(11\)", pdf);
            Assert.DoesNotContain("Project 10 ", pdf);
            Assert.Contains("Project 6 - Nigeria", pdf);
        }

        // Job 11: the project count on a delegate's row opens that delegate's projects.
        [Fact]
        public void DelegateProjectCountOpensTheDelegatesProjects()
        {
            LaunchSignedIn();
            Do("menu Delegates", "wait Wanjiru Kamau");
            Do("tap 3 12");
            See("tabs: [Sector Summary] *Projects*");
            See("list MainList: 3 rows");
            See("label Totlecount: Total Projects (3)");
            Assert.Equal(3, Phone.Screen().Split("Kenya").Length - 1);
        }

        // Signs in and opens Project Opportunities, then (projects) its projects tab with the first rows loaded.
        void OpenProjects(string email, string password, bool projects = true)
        {
            LaunchSignedIn(email, password);
            Do("menu Project Opportunities", "wait Water");
            if (projects)
                Do("tab Projects", "wait Sr.No.");
        }

        string NewestDownload()
        {
            var folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Download");
            var file = new System.IO.DirectoryInfo(folder).GetFiles("*ProjectOpportunities*").OrderBy(f => f.LastWriteTimeUtc).Last();
            return System.IO.File.ReadAllText(file.FullName);
        }

        // Ticks the row's unnamed checkbox on the main thread, as a person would, until the host can (requests-host.md).
        void Tick(int row)
        {
            Phone.OnMain(() =>
            {
                var page = ScreenReader.Leaf(Platform.ShownPages().Last(), out _, out _, out _);
                var check = (Xamarin.Forms.CheckBox)ScreenReader.Nodes(page).First(n => n.List?.StyleId == "MainList" && n.Row == row && n.Element is Xamarin.Forms.CheckBox).Element;
                return check.IsChecked = !check.IsChecked;
            });
            Do("screen");
        }
    }
}
