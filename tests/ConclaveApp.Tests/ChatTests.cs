/*
 * Drives the chat screens on the phone as asha (user 1) or kwame (user 2) and checks both the
 * screen and the EventServer's ChatState. Every read or change of that state goes through Server,
 * which locks the state object. Until polls that state for up to 15 seconds, since the app's
 * requests reach the server after the command returns. The constructor records undo actions for
 * each state collection's contents, for which messages were deleted, and for each group's name,
 * image and members. Dispose quits the app, restores Console.Out and replays those actions in
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using ConclaveApp.Chat.Models;
using EventServer;
using EventServer.Models;
using Xamarin.Forms;
using Xunit;

namespace ConclaveApp.Tests
{
    /// <summary>
    /// Chat (issue 6): asha (user 1) and kwame (user 2) on the phone against the EventServer's chat state,
    /// which each test puts back as it found it.
    /// </summary>
    public class ChatTests : AppTest, IDisposable
    {
        /// <summary>
        /// kwame's credentials; LaunchSignedIn with no arguments signs in as asha.
        /// </summary>
        const string Kwame = "kwame@example.com", KwamePassword = "secret2";
        /// <summary>
        /// Actions that put the server's chat state back, replayed in the order they were added.
        /// </summary>
        readonly List<Action> undo = new List<Action>();
        readonly StringWriter device = new StringWriter();
        readonly TextWriter console = Console.Out;

        public ChatTests(AppFixture fixture) : base(fixture)
        {
            Server(s =>
            {
                // Snapshots are taken before any test change; Keep(s.Messages) comes first, so the
                // list is restored before the deleted flags below are reset on its messages.
                Keep(s.Messages); Keep(s.Groups); Keep(s.Unread); Keep(s.Pins); Keep(s.Blocks);
                Keep(s.Mutes); Keep(s.Available); Keep(s.DownloadMedia); Keep(s.Wallpapers); Keep(s.Contacts);
                // Deleted is a flag on the message objects, which the list snapshot shares, so it
                // is saved apart. On undo, messages deleted now are deleted again and every other
                // one is undeleted.
                var deleted = s.Messages.Where(m => m.Deleted).ToList();
                undo.Add(() => s.Messages.ForEach(m => m.Deleted = deleted.Contains(m)));
                // Fields are copied group by group, members as a new list, because tests rename
                // groups, change their images and leave them; groups added during a test are
                // dropped by the Groups snapshot instead.
                foreach (var g in s.Groups.Values.ToList())
                {
                    var (name, image, members) = (g.GroupName, g.Image, g.Members.ToList());
                    undo.Add(() => { g.GroupName = name; g.Image = image; g.Members = members; });
                }
            });
            // [device] lines are printed on Console.Out.
            Console.SetOut(device);
        }

        /// <summary>
        /// Re-implements IDisposable so xUnit calls this: the app is quit first, then the console
        /// is restored, then the state is rolled back under the lock.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
            Console.SetOut(console);
            Server(s => undo.ForEach(u => u()));
        }

        /// <summary>
        /// Restores into the same collection instance rather than replacing it, so the ChatState
        /// keeps its own object.
        /// </summary>
        void Keep<T>(ICollection<T> items)
        {
            var copy = items.ToList();
            undo.Add(() => { items.Clear(); copy.ForEach(items.Add); });
        }

        /// <summary>
        /// Locks the ChatState instance for the call, so a read or change never interleaves with
        /// other code that locks it.
        /// </summary>
        T Server<T>(Func<ChatState, T> use)
        {
            var state = ChatState.For(Fixture.Server.Store);
            lock (state)
                return use(state);
        }

        void Server(Action<ChatState> change)
        {
            Server(s => { change(s); return 0; });
        }

        void Until(Func<bool> condition)
        {
            // SpinWait.SpinUntil checks the condition repeatedly for up to 15 seconds; on timeout
            // the failure message includes the screen.
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(15)), "never came true\n" + Phone.Screen());
        }

        List<T> Rows<T>()
        {
            // Reads the items bound to MainList on the main thread; T must be the list's item type
            // or Cast throws.
            return Phone.OnMain(() => ((ListView)ScreenReader.Find("MainList").Element).ItemsSource.Cast<T>().ToList());
        }

        // Groups of kwame alone, as more rows of his conversation list.
        void KwameGroups(int count)
        {
            // Ids from 9901 upward, with kwame as the only member and creation times a minute
            // apart from 1 March 2025.
            Server(s =>
            {
                for (var i = 1; i <= count; i++)
                    s.Groups[9900 + i] = new ChatGroup { GroupId = 9900 + i, GroupName = "Team " + i, CreatedBy = 2, Members = { 2 }, Created = new DateTime(2025, 3, 1).AddMinutes(i) };
            });
        }

        static string Offered(string name, byte[] content)
        {
            // Writes the content under a fixed name in the temp folder and returns the path for
            // the host's offer command; the chat then shows the name with the chat-tests- prefix.
            var path = Path.Combine(Path.GetTempPath(), "chat-tests-" + name);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Rewrites the file on each use.
        /// </summary>
        static string Photo => Offered("stage.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII="));

        void OpenChat(string name)
        {
            Do("menu Chat");
            See(name);
            Do("tap " + name);
        }

        Label Text(string text)
        {
            // FindText's element is cast to Label, so the text must be in a label.
            return Phone.OnMain(() => (Label)ScreenReader.FindText(text).Element);
        }

        [Fact]
        public void ConversationListPagesTheServersRowsWithUnreadOnesBoldAndSaysWhenThereIsNone()
        {
            // 21 added groups plus kwame's two existing conversations give the 23 rows; two unread
            // messages from asha show as the count and as bold text.
            KwameGroups(21);
            Server(s => s.Unread[(2, 1)] = 2);
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");

            See("lblName: Team 1 |");
            Assert.Equal(23, Rows<ConversationMasterModel>().Count);
            See("lblName: Asha Rao | label: Thanks, I will read it tonight. See you at the panel. | label: 10/03/2025 | label CheckLable: 2");
            Assert.Equal(FontAttributes.Bold, Text("Thanks, I will read it tonight. See you at the panel.").FontAttributes);
            Assert.Equal(FontAttributes.None, Text("The stage is set.").FontAttributes);

            // With all of kwame's messages and every group gone, a refresh must show the empty
            // text.
            Server(s => { s.Messages.RemoveAll(m => m.From == 2 || m.To == 2); s.Groups.Clear(); });
            Do("refresh MainList");
            See("Chat not started yet.");
        }

        [Fact]
        public void HeldRowsArePinnedAndUnpinnedThroughTheServer()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");
            See("Asha Rao");

            // (2, 1) is kwame's row for asha; once pinned, it moves to row 0.
            Do("hold Asha Rao", "tap PinImage");
            Until(() => Server(s => s.Pins.Contains((2, 1))));
            See("0: label lblName: Asha Rao");
            // A pinned and an unpinned row together: no pin icon.
            Do("hold Asha Rao", "tap Energy transition panel");
            See("image PinImage: \n");
            // The back arrow clears the selection and leaves the pin on the server.
            Do("tap BackArrowImage");
            Assert.True(Server(s => s.Pins.Contains((2, 1))));

            // Pinning a pinned row unpins it.
            Do("hold Asha Rao", "tap PinImage");
            Until(() => Server(s => !s.Pins.Contains((2, 1))));
        }

        [Fact]
        public void AFourthPinIsRefusedWithoutAsking()
        {
            KwameGroups(2);
            // Three pins already exist: asha's row, group 9001 and Team 1 (9901), so Team 2 (9902)
            // would be a fourth.
            Server(s => s.Pins.UnionWith(new[] { (2, 1), (2, 9001), (2, 9901) }));
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");
            See("Team 2");

            Do("hold Team 2", "tap PinImage");

            See("Maximum 3 pins are allowed.");
            Do("answer OK");
            // The app refuses on its own: no pin reaches the server.
            Assert.False(Server(s => s.Pins.Contains((2, 9902))));
        }

        [Fact]
        public void MuteTakesTheChosenSpanAndAMutedRowUnmutesAtOnce()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");
            See("Asha Rao");

            Do("hold Asha Rao", "tap MuteImage");
            See("Mute notifications for...");
            // The stored mute end must be within five minutes of eight hours from now, and the
            // row's IsMute follows.
            Do("tap 8 Hours", "tap OkMuteLabel");
            Until(() => Server(s => s.Mutes.TryGetValue((2, 1), out var until) && Math.Abs((until - DateTime.Now.AddHours(8)).TotalMinutes) < 5));
            Assert.True(Rows<ConversationMasterModel>().Single(r => r.ContactId == "1").IsMute);

            // Holding a muted row and tapping mute unmutes it with no span dialog.
            Do("hold Asha Rao", "tap MuteImage");
            Until(() => Server(s => !s.Mutes.ContainsKey((2, 1))));
            Assert.False(Rows<ConversationMasterModel>().Single(r => r.ContactId == "1").IsMute);
        }

        [Fact]
        public void ChatPushMovesItsRowUpWithTheMessageAndABoldCount()
        {
            // Unread is set to zero first so the push makes the count exactly 1.
            Server(s => s.Unread[(1, 2)] = 0);
            LaunchSignedIn();
            Do("menu Chat");
            See("Kwame Mensah");

            // The pushed message moves kwame's row to row 0 with its text, a count of 1 and bold
            // text.
            Do("push Type=chat GroupId=2 Title=Kwame JsonMainBody={\"MessageID\":9902,\"MessageType\":\"Receive\",\"Message\":\"Are you free at four?\",\"Time\":\"16:00\"}");

            See("0: label lblName: Kwame Mensah | label: Are you free at four? | label: 10/03/2025 | label CheckLable: 1");
            Assert.Equal(FontAttributes.Bold, Text("Are you free at four?").FontAttributes);
        }

        [Fact]
        public void ConversationShowsEachKindInItsCellLoadsOlderPagesResetsTheCounterAndOpensAPhoto()
        {
            // 20 older messages from kwame dated 9 March are put before the existing ones; seeing
            // Earlier 1 and 25 rows shows the older pages were loaded on top of the 5 shown first.
            Server(s => s.Messages.InsertRange(0, Enumerable.Range(1, 20).Select(i =>
                new ChatMessage { MessageId = 9000 + i, From = 2, To = 1, Message = "Earlier " + i, Time = new DateTime(2025, 3, 9, 9, i, 0) })));
            LaunchSignedIn();
            OpenChat("Kwame Mensah");

            See("label: Earlier 1 |");
            Assert.Equal(25, Rows<ChatDetail>().Count);
            // Distinct cell type names, sorted, show that each message kind got its own cell.
            var cells = Phone.OnMain(() => ((ListView)ScreenReader.Find("MainList").Element).TemplatedItems.Select(c => c.GetType().Name).Distinct().OrderBy(n => n));
            Assert.Equal(new[] { "ReceivedMediaViewCell", "ReceivedMessageCell", "SendDocumentViewCell", "SendMessageCell" }, cells);
            // Opening the conversation brings asha's unread count for kwame to zero on the server.
            Until(() => Server(s => s.UnreadOf(1, 2) == 0));

            Do("tap Yes. Here is the hall plan.");
            See("image MediaImage: " + Fixture.Server.BaseAddress + "Event/Media/hallb_plan.png");
        }

        [Fact]
        public void SentTextIsStoredForTheOtherUserAndAnEmptyOneIsNotSent()
        {
            int Sent() => Server(s => s.Messages.Count(m => m.From == 1 && m.To == 2));
            var before = Sent();
            LaunchSignedIn();
            OpenChat("Kwame Mensah");
            See("Thanks, I will read it tonight.");

            // The first tap has an empty entry; a server count of exactly one more shows only the
            // typed text was sent, and the entry is then cleared.
            Do("tap sendButton", "type msgEntry See you at four in Hall B.", "tap sendButton");
            See("label: See you at four in Hall B. |");
            See("editor msgEntry: \"\"");
            Until(() => Sent() == before + 1);

            // kwame signs in on a fresh launch and must see the text from the server.
            Do("quit");
            LaunchSignedIn(Kwame, KwamePassword);
            OpenChat("Asha Rao");
            See("label: See you at four in Hall B. |");
        }

        [Fact]
        public void PhotoIsPreviewedSentWithItsCaptionGetsTheServersLinkAndIdAndIsDeletedByHolding()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            OpenChat("Asha Rao");
            See("Thanks, I will read it tonight.");

            // The offered file is what the gallery picker returns.
            Do("offer " + Photo, "tap GalleryImage", "type CaptionEntry The stage from row 5", "tap SendButton");
            See("label: The stage from row 5 |");
            ChatMessage sent = null;
            // Polls for the stored message, then for the last row to take the server's id, so the
            // link compared is the server's.
            Until(() => (sent = Server(s => s.Messages.LastOrDefault(m => m.Message == "The stage from row 5" && m.Media != null))) != null);
            Until(() => Rows<ChatDetail>().Last().MessageID == sent.MessageId);
            Assert.Equal(sent.Media, Rows<ChatDetail>().Last().MediaSourceLink);

            // Delete must set Deleted on the server and remove the text from the screen.
            Do("hold The stage from row 5", "toolbar Delete", "answer Yes");
            Until(() => Server(s => sent.Deleted));
            Assert.DoesNotContain("The stage from row 5", Phone.Screen());
        }

        [Fact]
        public void DocumentIsUploadedShownByNameAndOpensItsLink()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            OpenChat("Asha Rao");
            See("Thanks, I will read it tonight.");

            // The wait below lets the upload give the row its link before the name is tapped.
            Do("offer " + Offered("agenda.pdf", new byte[] { 37, 80, 68, 70 }), "tap AttachmentImage");
            See("label: chat-tests-agenda.pdf");
            Until(() => Rows<ChatDetail>().Last().AttachmentLink != null);
            Do("tap chat-tests-agenda.pdf");

            // The tap opens the stored link in the browser, printed as a [device] line on the
            // redirected console.
            var stored = Server(s => s.Messages.Last(m => m.AttachmentName == "chat-tests-agenda.pdf"));
            Assert.Contains("[device] browser " + stored.Attachment, device.ToString());
        }

        [Fact]
        public void ToolbarBlocksAndUnblocksSendingAsksToUnblockAndAnUnavailableContactGetsTheBanner()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");
            See("Asha Rao");
            // Rohan Mehta (109) has no conversation yet, hence the prompt to start one.
            Do("tap NewConversationImage");
            See("Rohan Mehta");
            Do("tap Rohan Mehta");
            See("Send a message to start a conversation.");

            Do("toolbar Block", "answer Block");
            Until(() => Server(s => s.Blocks.Contains((2, 109))));
            See("toolbar: [Unblock]");
            // Sending to a blocked contact asks to unblock instead of sending.
            Do("type msgEntry Hello", "tap sendButton");
            See("Unblock Rohan Mehta to send a message.");
            Do("answer Unblock");
            Until(() => Server(s => !s.Blocks.Contains((2, 109))));
            See("toolbar: [Block]");

            Do("back");
            See("Chinedu Okeke");
            // Chinedu Okeke is unavailable: a banner replaces the message editor.
            Do("tap Chinedu Okeke");
            See("label UserMsgText: Chinedu Okeke is not available for chat.");
            Assert.DoesNotContain("editor msgEntry", Phone.Screen());
        }

        [Fact]
        public void TitleOpensTheProfileOrTheGroupWhichIsRenamedGivenAnImageMutedAndLeft()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            OpenChat("Asha Rao");
            See("Thanks, I will read it tonight.");
            // For a person, the title opens the profile; two backs return to the conversation
            // list.
            Do("tap TitleGrid");
            See("(ProfilePage)");
            Do("back", "back");
            See("Energy transition panel");
            Do("tap Energy transition panel");
            See("The stage is set.");

            Do("tap TitleGrid");
            See("label MembersLabel: 3 participants");
            // The new name reaches group 9001 on the server and the conversation title, which
            // shows it in upper case.
            Do("tap EditNameButton", "type EntgroupName Storage panel", "tap OkLabel");
            See("label GroupNameLabel: Storage panel");
            Assert.Equal("Storage panel", Server(s => s.Groups[9001].GroupName));
            Do("offer " + Photo, "tap ChangeImageButton");
            // The server stores the new image under a /Files/ path.
            Until(() => Server(s => s.Groups[9001].Image.Contains("/Files/")));
            Do("tap MuteSwitch");
            Until(() => Server(s => s.IsMuted(2, 9001)));
            Do("back");
            See("STORAGE PANEL");

            // Exiting removes kwame from the group and returns to the conversation list.
            Do("tap TitleGrid", "tap ExitGroupButton", "answer Exit");
            Until(() => Server(s => !s.IsMember(9001, 2)));
            See("(ConversationMaster)");
        }

        [Fact]
        public void ContactsAreSearchedPageByPageAndOpenAConversation()
        {
            Server(s =>
            {
                // 21 contacts named Visitor are added, so the search for visitor must return all
                // 21.
                for (var i = 1; i <= 21; i++)
                    s.Contacts[9800 + i] = new ChatContact { ContactId = 9800 + i, Name = "Visitor " + i };
            });
            LaunchSignedIn();
            Do("menu Chat");
            See("Kwame Mensah");
            Do("tap NewConversationImage");
            See("Chinedu Okeke");

            Do("toolbar Search", "type SearchEntry visitor", "enter SearchEntry");
            See("list MainList: 21 rows");
            // kam matches only Wanjiru Kamau, whose existing conversation with asha opens.
            Do("type SearchEntry kam", "enter SearchEntry");
            See("list MainList: 1 rows");
            Do("tap Wanjiru Kamau");
            See("Hello Asha, could we meet on day 2 about the Garissa solar park?");
        }

        [Fact]
        public void NewGroupTakesParticipantsFromAllAndNearByAndOpensTheCreatedGroup()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            // The phone's location is set before chat opens; the Near By tab then lists Kofi
            // Asante but not Rohan Mehta.
            Do("location 5.6037 -0.1870 Accra", "menu Chat");
            See("Asha Rao");

            Do("toolbar New group");
            See("Rohan Mehta");
            Do("tap Rohan Mehta", "tap Kofi Asante", "tab Near By");
            See("Kofi Asante |");
            Assert.DoesNotContain("Rohan Mehta |", Phone.Screen());
            // Tapping Kofi on Near By removes him from the picked strip and a second tap picks him
            // again, so he counts once.
            Do("tap Kofi Asante 0");
            Assert.DoesNotContain("\nlabel: Kofi Asante\n", Phone.Screen());
            Do("tap Kofi Asante 0");
            See("\nlabel: Kofi Asante\n");
            Do("tap RightArrowImage");
            See("Participants: 2");
            Do("type GroupNameEntry Water and health", "tap CreateButton");

            See("WATER AND HEALTH");
            var group = Server(s => s.Groups.Values.Single(g => g.GroupName == "Water and health"));
            // Members are kwame (2), Kofi Asante (104) and Rohan Mehta (109).
            Assert.Equal(new[] { 2, 104, 109 }, group.Members.OrderBy(m => m));
            Do("back");
            See("lblName: Water and health");
        }

        [Fact]
        public void SettingsSwitchMessagingAndDownloadsSetTheWallpaperAndListBlockedAndFavourites()
        {
            // Block (2, 103) is listed as Amina Bello under blocked contacts.
            Server(s => s.Blocks.Add((2, 103)));
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Chat");
            See("Asha Rao");
            Do("toolbar Settings");
            See("switch AvailableSwitch: on");

            // Turning off messaging and media downloads is stored for kwame on the server.
            Do("tap AvailableSwitch", "tap DownloadSwitch");
            Until(() => Server(s => !s.IsAvailable(2) && !s.DownloadsMedia(2)));
            Do("offer " + Photo, "tap WallpaperButton", "answer OK");
            Do("tap BlockedContactsButton");
            See("Amina Bello");
            Do("back", "tap FavouritesButton");
            See("Kofi Asante");
            Do("back", "back");
            See("Asha Rao");
            Do("tap Asha Rao");
            // With messaging off, opening a conversation shows the prompt over the wallpaper the
            // server stored.
            See("Enable your personal messaging to chat with Asha Rao");
            See("image PageBackgroundImage: " + Server(s => s.Wallpapers[2]));

            Do("back", "toolbar Settings");
            See("switch AvailableSwitch: off");
            // Turning messaging back on and choosing the default wallpaper clears the server's
            // wallpaper and the app's saved setting.
            Do("tap AvailableSwitch", "tap DefaultWallpaperButton", "answer OK");
            Until(() => Server(s => s.IsAvailable(2) && s.Wallpapers[2] == null));
            Assert.True(Chat.Views.ChatSettings.IsAvailableForChat);
            Assert.Null(Helpers.Settings.BackgroundImage);
        }

        [Fact]
        public void CancelledPickersSendNothing()
        {
            int Count() => Server(s => s.Messages.Count);
            var before = Count();
            LaunchSignedIn(Kwame, KwamePassword);
            OpenChat("Asha Rao");
            See("Thanks, I will read it tonight.");

            // No file was offered, so each picker comes back empty; the conversation keeps its 5
            // rows and the server its message count.
            Do("tap GalleryImage", "tap CameraImage", "tap AttachmentImage");

            See("(ConversationPage)");
            Assert.Equal(5, Rows<ChatDetail>().Count);
            Assert.Equal(before, Count());
        }
    }
}
