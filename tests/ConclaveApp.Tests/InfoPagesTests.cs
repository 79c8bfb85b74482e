/*
 * Tests of the event information pages and of a chat contact's profile. Changes a test makes to
 * the server store go through Data, which keeps a deep copy of the old value and records an undo
 * action; Dispose runs those actions after the base teardown. Copy gives a detached clone to edit
 * before passing it to Data. Device captures what the app prints to Console.Out while some
 * commands run, and Picture polls the live element tree until a CachedImage has a URI source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using AndroidHost;
using EventServer;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xunit;

namespace ConclaveApp.Tests
{
    /// <summary>
    /// The event information pages (issue 5): About, Venue, Contact us, Photo gallery, Sponsors,
    /// Notifications, Coming soon and a chat contact's profile. Server data a test changes is put back.
    /// </summary>
    public class InfoPagesTests : AppTest, IDisposable
    {
        /// <summary>
        /// Undo actions recorded by Data and by the block test, run in Dispose after the base
        /// teardown.
        /// </summary>
        readonly List<Action> undo = new List<Action>();

        public InfoPagesTests(AppFixture fixture) : base(fixture)
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
            undo.ForEach(u => u());
        }

        // Replaces data.json's key (null: removes it) until the test ends.
        void Data(string key, JsonNode value)
        {
            var store = Fixture.Server.Store;
            lock (store.Sync)
            {
                // Taken under the lock; DeepClone keeps a detached copy to put back, and ?.
                // records a missing key as null.
                var old = store.Data[key]?.DeepClone();
                store.Data[key] = value;
                // The undo locks again because it runs later, when other work may be using the
                // store.
                undo.Add(() => { lock (store.Sync) store.Data[key] = old; });
            }
        }

        JsonNode Copy(string key)
        {
            // Returns a detached clone, so a test can edit it freely and then install it through
            // Data.
            lock (Fixture.Server.Store.Sync)
                return Fixture.Server.Store.Data[key].DeepClone();
        }

        // What the app prints on Console.Out (device actions) while the commands run.
        string Device(params string[] commands)
        {
            var old = Console.Out;
            var device = new StringWriter();
            // The writer is swapped only for these commands and restored in finally, even when a
            // command fails.
            Console.SetOut(device);
            try
            {
                Do(commands);
            }
            finally
            {
                Console.SetOut(old);
            }
            return device.ToString();
        }

        static IEnumerable<Element> All(Element element)
        {
            // Depth first: the element itself, then each logical child's subtree through
            // IElementController.
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }

        // The picture a CachedImage shows once loaded (under the named element, or in a list row).
        string Picture(string name, int row = -1)
        {
            string shown = null;
            // Polls on the main thread for up to 10 seconds; if no URI ever appears, the result
            // stays null.
            SpinWait.SpinUntil(() => (shown = Phone.OnMain(() =>
            {
                var node = ScreenReader.Find(name);
                // With a row index, the search starts at that row's templated cell instead of the
                // whole named element.
                var root = row < 0 ? node.Element : ((ListView)node.Element).TemplatedItems[row];
                // A source that is not a URI gives null, which keeps the polling going until the
                // image loads.
                return (All(root).OfType<CachedImage>().First() as Image).Source is UriImageSource uri ? uri.Uri.ToString() : null;
            })) != null, TimeSpan.FromSeconds(10));
            return shown;
        }

        [Fact]
        public void AboutShowsTitleBannerDatesVenueAndDescriptionAsTheirFlagsSay()
        {
            LaunchSignedIn();
            Do("menu The Conclave");
            See("page: About the Conclave (AboutUs)");
            See("label: 10-12 March 2025");
            See("label: Convention Centre, New Delhi");
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/aboutbanner.png", Picture("MainGrid"));
            // The description is an HTML source shown in a WebView.
            Assert.Contains("brings together ministers", Phone.OnMain(() => ((HtmlWebViewSource)((WebView)ScreenReader.Find("Description").Element).Source).Html));

            // Turning the three flags off and reopening the page through Home must hide the dates,
            // the WebView and the banner, which is the first child of MainGrid.
            var about = Copy("About");
            foreach (var flag in new[] { "IsBanner", "IsTitle", "IsDescription" })
                about[flag] = false;
            Data("About", about);
            Do("menu Home", "menu The Conclave", "wait About the Conclave");
            Assert.DoesNotContain("10-12 March 2025", Phone.Screen());
            Assert.DoesNotContain("webview", Phone.Screen());
            Assert.False(Phone.OnMain(() => ((StackLayout)ScreenReader.Find("MainGrid").Element).Children[0].IsVisible));
        }

        [Fact]
        public void VenueDialsItsNumberAndThePanelOpensMapOlaAndUber()
        {
            LaunchSignedIn();
            Do("menu Venue");
            See("label: Pragati Maidan, Mathura Road, New Delhi 110001");
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/venue.png", Phone.OnMain(() => ((UriImageSource)((Image)ScreenReader.Find("image").Element).Source).Uri.ToString()));

            // The pin is tapped again before each choice, because choosing closes the panel.
            var device = Device("tap +91 11 2337 1540", "tap venuemap.png", "tap Map.png", "tap venuemap.png", "tap ola.png", "tap venuemap.png", "tap Uber.png");
            Assert.Contains("[device] dial +91 11 2337 1540", device);
            Assert.Contains("[device] map 28.6176,77.2425", device);
            Assert.Contains("[device] open olacabs://app/launch?", device);
            Assert.Contains("drop_lat=28.6176&drop_lng=77.2425", device);
            Assert.Contains("[device] open uber:", device);
            Assert.Contains("dropoff[latitude]=28.6176&dropoff[longitude]=77.2425", device);
            // After a choice the panel is closed, so its icons are gone.
            Assert.DoesNotContain("Uber.png", Phone.Screen());
        }

        [Fact]
        public void ContactUsShowsTheDetailsItsPhoneDialsAndItsEmailOpensAMail()
        {
            LaunchSignedIn();
            Do("menu Contact Us");
            See("label: Meera Iyer");
            See("label: 4th Floor, Federation House, Tansen Marg, New Delhi 110001");

            var device = Device("tap PhoneLabel", "tap EmailLabel");
            Assert.Contains("[device] dial +91 11 2373 8760", device);
            Assert.Contains("[device] mail secretariat@conclave.example", device);
        }

        [Fact]
        public void GalleryLoadsTenAtATimeRefreshStartsAgainAndEmptyShowsNoRecords()
        {
            LaunchSignedIn();
            Do("menu Photo Gallery");
            // 25 rows arrive in pages: the log shows 10 and 20 before the final count.
            See("list MainList: 25 rows");
            Assert.Contains("list MainList: 10 rows", Output.ToString());
            Assert.Contains("list MainList: 20 rows", Output.ToString());
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/photo01.png", Picture("MainList", 0));

            // Only output written after the refresh is checked, to show that loading restarts at
            // 10.
            var before = Output.ToString().Length;
            Do("refresh MainList");
            See("list MainList: 25 rows");
            Assert.Contains("list MainList: 10 rows", Output.ToString().Substring(before));

            // An empty photo list must show the empty message and a 0-row list.
            Data("Photos", new JsonArray());
            Do("refresh MainList");
            See("No Records Found");
            Assert.Contains("list MainList: 0 rows", Phone.Screen());
        }

        [Fact]
        public void SponsorRowsOpenTheirLinksRefreshReloadsAndNoneShowsNoRecords()
        {
            LaunchSignedIn();
            Do("menu Sponsors");
            // The prefix is the row index, so row 5 is the Knowledge Partner category.
            See("5: label: Knowledge Partner");
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/sponsor_savannahtel.png", Picture("MainList", 2));
            Assert.Contains("[device] browser https://savannahtel.example", Device("row MainList 2"));

            var sponsors = Copy("Sponsors").AsArray();
            // A sixth sponsor added to the copy must appear as row 6 after refresh.
            sponsors.Add(new JsonObject { ["Category"] = "Silver Sponsor", ["BackGroundColor"] = "#CCCCCC", ["TextColor"] = "#000000", ["Logo"] = "sponsor_policylab.png", ["NavigationLink"] = "https://silver.example" });
            Data("Sponsors", sponsors);
            Do("refresh MainList");
            See("6: label: Silver Sponsor");

            Data("Sponsors", new JsonArray());
            Do("refresh MainList");
            See("No Records Found");
        }

        [Fact]
        public void NotificationsSearchByTitleClearAndRefreshBringAllBackAndARowShowsItsMessage()
        {
            LaunchSignedIn();
            Do("menu Notifications");
            See("list MainList: 25 rows");
            Do("type MainSearchBar shuttle", "enter MainSearchBar");
            See("list MainList: 1 rows");
            Do("row MainList 0");
            // A row tap shows the notification's full message in an alert.
            See("alert: Message: Free shuttles run every 20 minutes between partner hotels and Gate 7 from 07:30. [OK]");
            // Typing a bare space, without enter, brings all 25 rows back.
            Do("answer OK", "type MainSearchBar ");
            See("list MainList: 25 rows");

            Do("type MainSearchBar lunch", "enter MainSearchBar");
            // The title search puts this notification first; a refresh then restores all 25.
            See("0: label: Networking lunch is served");
            Do("refresh MainList");
            See("list MainList: 25 rows");

            Do("type MainSearchBar no such title", "enter MainSearchBar");
            See("No Records Found");
        }

        [Fact]
        public void PublicationKnowledgeBankAndPartnersOpenComingSoon()
        {
            LaunchSignedIn();
            Do("menu Publications");
            See("page: Publications (CommingSoonPage)");
            See("coming-soon.png");
            Do("menu Home", "menu Knowledge Bank");
            See("page: Knowledge Bank (CommingSoonPage)");
            Do("menu Home", "tap PARTNERS");
            See("page: Partners (CommingSoonPage)");
        }

        [Fact]
        public void ChatContactProfileShowsTheDetailsAndTheSwitchBlocksAfterAskingAndUnblocks()
        {
            var chat = ChatState.For(Fixture.Server.Store);
            // The block is read as the pair (1, 2) in the chat state, under a lock on that object;
            // the undo removes the pair whatever the test reached.
            bool Blocked() { lock (chat) return chat.Blocks.Contains((1, 2)); }
            undo.Add(() => { lock (chat) chat.Blocks.Remove((1, 2)); });

            LaunchSignedIn();
            // TitleGrid opens the contact's profile from the conversation.
            Do("menu Chat", "tap Wanjiru Kamau", "tap TitleGrid");
            See("label: Rift Valley Power Ltd");
            Assert.Equal(Fixture.Server.BaseAddress + "Event/Media/delegate-101.png", Picture("MainGrid"));
            Do("back", "back", "tap Kwame Mensah", "tap TitleGrid");
            See("label: Invests in transport and water projects in Ghana and Côte d'Ivoire.");
            See("label: Chief Executive");
            See("label: kwame@example.com");
            See("switch blockStatusSwitch: off");

            Do("tap blockStatusSwitch");
            // Switching on first asks; Cancel leaves the switch off and the store unblocked.
            See("alert: Block Kwame Mensah? Blocked contacts will no longer be able to send you messages. [Block] [Cancel]");
            Do("answer Cancel");
            See("switch blockStatusSwitch: off");
            Assert.False(Blocked());
            Do("tap blockStatusSwitch", "answer Block");
            // Blocking is saved in the background, so the store is polled for up to 10 seconds.
            Assert.True(SpinWait.SpinUntil(Blocked, TimeSpan.FromSeconds(10)));
            Do("back", "tap TitleGrid");
            See("switch blockStatusSwitch: on");
            // Switching off unblocks at once, without asking.
            Do("tap blockStatusSwitch");
            Assert.True(SpinWait.SpinUntil(() => !Blocked(), TimeSpan.FromSeconds(10)));
            Assert.DoesNotContain("alert", Phone.Screen());
        }

        [Fact]
        public void WithoutServerDetailsAboutKeepsTheMenuTitleAndContactTapsDoNothing()
        {
            // With no About or Contact data, the page keeps the menu title and shows no labels.
            Data("About", null);
            Data("Contact", null);
            LaunchSignedIn();
            Do("menu The Conclave");
            See("page: The Conclave (AboutUs)");
            Assert.DoesNotContain("label:", Phone.Screen());

            Do("menu Contact Us");
            See("label PhoneLabel: ");
            // Contact taps then print no device action at all.
            Assert.DoesNotContain("[device]", Device("tap PhoneLabel", "tap EmailLabel"));
        }
    }
}
