/*
 * Drives the B2B screens on the phone as asha or kwame and checks them against the EventServer's
 * meeting book. Expected counts are read from the book under Book.Sync before the app launches, so
 * they follow whatever seed data the server holds. Seed adds a request straight to the book for a
 * test to act on. Navigation goes through OpenB2B, which signs in on a fresh launch and opens the
 * dashboard, and then OpenStatus for one status list. The constructor records the highest request
 * Id, and Dispose quits the app and then removes every request above it.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using EventServer;
using EventServer.Models;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace ConclaveApp.Tests
{
    // Issue 11: the B2B dashboard, meeting requests between asha (RegId 107) and kwame (RegId 108), their
    // decisions, the coordinators' messages and My Schedule. Each test drops the requests it made when it ends.
    public class B2BTests : AppTest, IDisposable
    {
        /// <summary>
        /// Registration ids of the two users; LaunchSignedIn's default credentials are asha's, and
        /// kwame's are passed in OpenB2B.
        /// </summary>
        const int Asha = 107, Kwame = 108;
        /// <summary>
        /// Highest request Id when the test object is built; Dispose removes only requests above
        /// it, so the server's seed data stays.
        /// </summary>
        readonly int mark;

        public B2BTests(AppFixture fixture) : base(fixture)
        {
            // Every access to Book.Requests in these tests is under Book.Sync; xUnit builds a new
            // instance for each test, so the mark is taken afresh each time.
            lock (Book.Sync)
                mark = Book.Requests.Max(m => m.Id);
        }

        /// <summary>
        /// Re-implements IDisposable so xUnit calls this rather than AppTest's public Dispose; the
        /// plain Dispose() call inside still reaches AppTest's, which quits the app before the
        /// requests it may show are removed.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
            lock (Book.Sync)
                Book.Requests.RemoveAll(m => m.Id > mark);
        }

        /// <summary>
        /// Looked up from the running server's store on every access rather than kept in a field.
        /// </summary>
        Meetings Book => Meetings.For(Fixture.Server.Store);

        // A request stored as the server stores it, in a slot of 12 March (7 to 10).
        B2BMeeting Seed(int from, int to, long slotId, string status)
        {
            // The venue is the first free one for the slot, so First throws if the slot has none;
            // the status is set inside the same lock, so the request is never read between Add and
            // the change.
            lock (Book.Sync)
            {
                var meeting = Book.Add(from, to, slotId, Book.FreeVenues(slotId).First().VenueId, "Seeded agenda", DateTime.Today);
                meeting.Status = status;
                return meeting;
            }
        }

        void OpenB2B(int regId)
        {
            // Each call is a fresh launch with saved credentials: the default pair is asha's, and
            // any other regId signs in as kwame.
            if (regId == Asha)
                LaunchSignedIn();
            else
                LaunchSignedIn("kwame@example.com", "secret2");
            Do("menu B2B Meetings");
            // Four status rows on the dashboard show it has loaded before the test goes on.
            See("list StatusList: 4 rows");
        }

        void OpenStatus(string title)
        {
            // Picks the row by its label text rather than a fixed index, so the row order does not
            // matter.
            Do("row StatusList " + RowOf(title));
            See("page: " + title + " (ReceivedRequestPage)");
        }

        void OpenSendPageTo(string name)
        {
            LaunchSignedIn();
            Do("menu Delegates");
            See(name);
            // The bookmark image on the delegate's row opens the request page, which offers the
            // three event days.
            Do("tap BookmarkStorageImage " + RowOf(name));
            See("Request to  " + name);
            See("[10 March 2025|11 March 2025|12 March 2025]");
        }

        // The list row showing a label with that text.
        int RowOf(string text)
        {
            // Runs on the main thread because it reads live Xamarin.Forms elements; it skips nodes
            // with a negative Row, the default that Named uses, and First throws when no row label
            // has exactly that text.
            return Phone.OnMain(() => Shown().First(n => n.Row >= 0 && (n.Element as Label)?.Text == text).Row);
        }

        // The shown element of that name (null when hidden); call on the main thread.
        static T Named<T>(string name, int row = -1) where T : Element
        {
            return ScreenReader.Find(name, row)?.Element as T;
        }

        static System.Collections.Generic.List<Node> Shown()
        {
            // Reads the last page Platform.ShownPages returns, the one on top, flattened by
            // ScreenReader into nodes; the three out values of Leaf are not needed.
            return ScreenReader.Nodes(ScreenReader.Leaf(Platform.ShownPages().Last(), out _, out _, out _));
        }

        // What the app prints on Console.Out (device actions) while the commands run.
        string DeviceOutput(params string[] commands)
        {
            // Console.Out is swapped only while these commands run and is restored in finally, so
            // a failing command still leaves the console as it was.
            var old = Console.Out;
            var device = new StringWriter();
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

        // Job 1.
        [Fact]
        public void DashboardShowsTypeAvailabilityCountsMessagesAndCoordinators()
        {
            int awaiting, messages;
            // Expected counts come from the book before launch: messages counts those sent to
            // everyone (null or empty RegIds) plus those addressed to asha.
            lock (Book.Sync)
            {
                awaiting = Book.Requests.Count(m => m.Status == Meetings.Pending && m.ToRegId == Asha);
                messages = Book.Data.Messages.Count(m => m.RegIds == null || m.RegIds.Count == 0 || m.RegIds.Contains(Asha));
            }
            OpenB2B(Asha);

            See("label DelegateTypeLabel: Delegate");
            See("label AvailabilityLabel: B2B meetings: Available");
            See("label StatusText: Awaiting your approval | label StatusCount: " + awaiting);
            var row = RowOf("Awaiting your approval");
            // The count on the awaiting row is checked for its colour as well as its value.
            Assert.Equal(Color.FromHex("#1E88E5"), Phone.OnMain(() => Named<Label>("StatusCount", row).TextColor));
            See("label EmailCountLabel: " + messages);
            // Coordinator rows 0 and 1: the phone label of the first and the mail label of the
            // second print device actions, captured here.
            var device = DeviceOutput("tap CallLabel 0", "tap MailLabel 1");
            Assert.Contains("[device] dial +91 98100 55201", device);
            Assert.Contains("[device] mail africa.desk@conclave.example", device);
            // Each tile is checked by opening it and going back to the dashboard.
            OpenStatus("Cancel meetings");
            Do("back", "tap CoordinatorInfo");
            See("page: Information from Event Coordinator (SmsAndEmailList)");
            Do("back", "tap MyScheduleTile");
            See("page: My Schedule (MySchedulePage)");
        }

        // Job 2: asha sends kwame a request from the delegates list; kwame finds it awaiting his approval.
        [Fact]
        public void SentRequestAwaitsTheOtherUsersApproval()
        {
            OpenSendPageTo("Kwame Mensah");
            // 12 March has slots; picking one of them enables the agenda only if a venue is free.
            Do("pick DatePicker 12 March 2025");
            See("Status on Availability: Allocated B2B Slots Available on this day");
            Do("pick timePicker 11:30 AM to 12:00 PM");
            Assert.True(Phone.OnMain(() => Named<Editor>("editor").IsEnabled), "a free venue enables the agenda");
            Do("type editor Port logistics for Tema", "tap SendButton");
            See("Meeting request sent to Kwame Mensah for 12 March 2025, 11:30 AM to 12:00 PM");
            Do("answer OK");
            See("(DelegatesPage)");
            // Quit ends asha's session; the count is read after her request was stored, so it
            // includes it.
            Do("quit");

            int awaiting;
            lock (Book.Sync)
                awaiting = Book.Requests.Count(m => m.Status == Meetings.Pending && m.ToRegId == Kwame);
            OpenB2B(Kwame);
            See("label StatusText: Awaiting your approval | label StatusCount: " + awaiting);
            OpenStatus("Awaiting your approval");
            See("Asha Rao");
        }

        // Job 2's checks: nothing picked, a day without slots, and a slot taken meanwhile (the page stays).
        [Fact]
        public void SendingChecksDateTimeAgendaAndTheServersAnswer()
        {
            OpenSendPageTo("Kwame Mensah");
            // Sending with nothing picked shows all three checks in one alert.
            Do("tap SendButton");
            See("Please select date.\nPlease select time.\nPlease enter meeting agenda.");
            Do("answer ok", "pick DatePicker 10 March 2025");
            See("Status on Availability: No Allocated B2B Slots Available on this day");
            // With no slots on 10 March, the time picker is disabled.
            Assert.False(Phone.OnMain(() => Named<Picker>("timePicker").IsEnabled));
            Do("pick DatePicker 12 March 2025", "pick timePicker 11:00 AM to 11:30 AM", "type editor Port logistics");
            // After the page is filled, kwame is made busy in slot 9, the 11:00 AM to 11:30 AM
            // slot just picked. Only the server's answer can then refuse the send, and the page
            // must stay open afterwards.
            Seed(Kwame, 104, 9, Meetings.Pending);
            Do("tap SendButton");
            See("Kwame Mensah is not free at 12 March 2025, 11:00 AM to 11:30 AM. Please select another time.");
            Do("answer OK");
            See("(SendMeetingRequestPage)");
        }

        // Job 3: a status list with its actions; a row opens the request.
        [Fact]
        public void StatusListShowsRequestsWithActionsAndOpensOne()
        {
            OpenB2B(Asha);
            OpenStatus("Awaiting your approval");
            // Each awaiting row shows accept, reject and reschedule images.
            See("acceptTick.png");
            See("rejectcross.png");
            See("reschedule.png");
            // Wanjiru Kamau's request comes from the server's seed data; its time and agenda are
            // checked below.
            Do("row MainList " + RowOf("Wanjiru Kamau"));
            See("page: Received Request (ReceivedRequestDetailPage)");
            See("11 March 2025, 10:00 AM to 10:30 AM");
            See("Solar pumps and food processing lines for the Thwake irrigation scheme.");
            See("button Accept: [Confirm]\nbutton Reject: [Cancel]\nbutton Reschedule: [Reschedule]");
        }

        // Job 4: kwame confirms asha's request; both see it scheduled and in My Schedule.
        [Fact]
        public void ConfirmedRequestIsScheduledForBoth()
        {
            // Slot 10 is 11:30 AM to 12:00 PM on 12 March, the time the confirmation names.
            Seed(Asha, Kwame, 10, Meetings.Pending);
            OpenB2B(Kwame);
            OpenStatus("Awaiting your approval");
            // On the detail page Accept is labelled Confirm; the submit button on the next page
            // confirms the meeting.
            Do("row MainList " + RowOf("Asha Rao"), "tap Accept");
            See("Confirm the meeting with Asha Rao");
            Do("tap SubmitButton");
            See("Meeting with Asha Rao confirmed for 12 March 2025, 11:30 AM to 12:00 PM");
            Do("answer OK");
            See("page: Awaiting your approval (ReceivedRequestPage)");
            // My Schedule shows the other party's name in hallnoLabel.
            Do("back", "tap MyScheduleTile");
            See("label hallnoLabel: Asha Rao");
            Do("quit");

            // A fresh launch as asha shows the same meeting under Scheduled meetings.
            OpenB2B(Asha);
            OpenStatus("Scheduled meetings");
            See("Kwame Mensah");
        }

        // Job 4: a cancellation needs a reason; the other party sees the meeting cancelled with it.
        [Fact]
        public void CancelNeedsAReasonAndReachesTheOtherParty()
        {
            // Seeded as already accepted, so it appears under Scheduled meetings, where Reject
            // cancels it.
            Seed(Asha, Kwame, 8, Meetings.Accepted);
            OpenB2B(Kwame);
            OpenStatus("Scheduled meetings");
            // The first submit has no reason and must be refused.
            Do("row MainList " + RowOf("Asha Rao"), "tap Reject", "tap SubmitButton");
            See("Please enter reason.");
            Do("answer ok", "type ReasonEditor Flight moved", "tap SubmitButton");
            See("Meeting with Asha Rao cancelled.");
            Do("answer OK");
            See("page: Scheduled meetings (ReceivedRequestPage)");
            Do("quit");

            OpenB2B(Asha);
            OpenStatus("Cancel meetings");
            Do("row MainList " + RowOf("Kwame Mensah"));
            // The cancelled request's detail shows the reason and who gave it.
            See("Flight moved (by Kwame Mensah)");
        }

        // Job 5: kwame reschedules asha's request: a new request to her, back on the dashboard.
        [Fact]
        public void RescheduleSendsANewRequestToTheSenderAndReturnsToTheDashboard()
        {
            // The original is kept so its status can be checked after rescheduling.
            var original = Seed(Asha, Kwame, 8, Meetings.Pending);
            OpenB2B(Kwame);
            OpenStatus("Awaiting your approval");
            Do("row MainList " + RowOf("Asha Rao"), "tap Reschedule");
            See("New meeting request being generated to the original sender");
            // 11:00 AM to 11:30 AM is slot 9, which the book check below matches.
            Do("pick DatePicker 12 March 2025", "pick timePicker 11:00 AM to 11:30 AM", "type editor Later please", "tap SendButton");
            See("Meeting rescheduled.");
            Do("answer OK");
            See("page: B2B (DashBoard)");
            int sent;
            lock (Book.Sync)
            {
                // Exactly one new pending request from kwame to asha in slot 9; sent counts all of
                // kwame's pending requests for the dashboard row.
                Assert.Single(Book.Requests, m => m.Status == Meetings.Pending && m.FromRegId == Kwame && m.ToRegId == Asha && m.SlotId == 9);
                sent = Book.Requests.Count(m => m.Status == Meetings.Pending && m.FromRegId == Kwame);
            }
            See("label StatusText: Pending for approval | label StatusCount: " + sent);
            // Rescheduling marks the original request Rejected.
            Assert.Equal(Meetings.Rejected, original.Status);
        }

        // Job 6: the messages come in pages of 10; a row opens the whole message, Close hides it.
        [Fact]
        public void CoordinatorMessagesPageAndOpen()
        {
            OpenB2B(Asha);
            Do("tap CoordinatorInfo");
            // Twelve rows means more than the first page was loaded; row 11 is the last of them.
            See("list MainList: 12 rows");
            Do("row MainList 11");
            See("Posted by : Event Coordinator");
            // Named returns null for a hidden element, so the popup's presence before Close and
            // absence after it show its visibility.
            Assert.True(Phone.OnMain(() => Named<Grid>("ViewPopUp") != null));
            Do("tap Close");
            Assert.True(Phone.OnMain(() => Named<Grid>("ViewPopUp") == null));
        }

        // Job 7: the day strip switches days; the download fetches the server's PDF.
        [Fact]
        public void MyScheduleShowsEachDayAndDownloads()
        {
            // The seeded meeting is on 12 March, a Wednesday; the first day shown has Kofi Asante
            // from the seed data.
            Seed(Asha, Kwame, 10, Meetings.Accepted);
            OpenB2B(Asha);
            Do("tap MyScheduleTile");
            See("label hallnoLabel: Kofi Asante");
            Do("tap Wednesday");
            See("label hallnoLabel: Kwame Mensah");
            Do("tap DownloadLabel");
            See("File is downloaded.");
            // Answering Open prints the downloaded file's path and type on Console.Out.
            Assert.Contains("/Download/MySchedule.pdf application/pdf", DeviceOutput("answer Open"));
        }

        // Job 7: the meeting is cancelled while the page shows it: the download finds none; a reload empties the page.
        [Fact]
        public void MyScheduleWithoutMeetingsHasNothingToDownload()
        {
            var meeting = Seed(Asha, Kwame, 10, Meetings.Accepted);
            OpenB2B(Kwame);
            Do("tap MyScheduleTile");
            See("label hallnoLabel: Asha Rao");
            // The status is changed in the book directly, so the page still shows the meeting
            // while the server no longer counts it.
            lock (Book.Sync)
                meeting.Status = Meetings.Rejected;
            Do("tap DownloadLabel");
            See("No schedule available for download.");
            // Refresh reloads from the server: no rows, the download label hidden, and the
            // footer's first label saying there are no records.
            Do("answer OK", "refresh MainList");
            See("list MainList: 0 rows");
            Assert.True(Phone.OnMain(() => Named<Label>("DownloadLabel") == null));
            Assert.Equal("No Records Found", Phone.OnMain(() => ((StackLayout)Named<ListView>("MainList").Footer).Children.OfType<Label>().First().Text));
        }
    }
}
