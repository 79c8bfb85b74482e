/*
 * Tests of the Android head, the code that runs on the phone around the shared app. For the whole
 * test, the constructor routes Console.Out into a synchronized buffer, because the head prints
 * alerts, toasts, notifications and [device] lines there. Dispose restores the console. Each test
 * launches the app, triggers a head event with commands such as open, push, pause, permission or
 * back, and then checks the screen and the printed text. The last two tests also drive the custom
 * renderers from both sides to check that Forms properties and native controls follow each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using ConclaveApp.CustomRenderers;
using ConclaveApp.CustomRenderers.CustomRadioButtonSample;
using ConclaveApp.Droid;
using ConclaveApp.Helpers;
using EventServer;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using CompoundButton = Android.Widget.CompoundButton;

namespace ConclaveApp.Tests
{
    /// <summary>
    /// The Android head's jobs as the phone runs them: start, notification taps, push messages,
    /// downloads, back, permission results and the custom renderers.
    /// </summary>
    public class HeadTests : AppTest, IDisposable
    {
        /// <summary>
        /// Synchronized because head output may be written from threads other than the test's.
        /// </summary>
        readonly StringWriter device = new StringWriter();
        /// <summary>
        /// Captured when the field is initialized, before the constructor swaps the writer, so
        /// Dispose can put the real console back.
        /// </summary>
        readonly TextWriter console = Console.Out;

        public HeadTests(AppFixture fixture) : base(fixture)
        {
            // Alerts, toasts, notifications and [device] lines are printed on Console.Out.
            Console.SetOut(TextWriter.Synchronized(device));
        }

        void IDisposable.Dispose()
        {
            // Base teardown runs first, so anything it prints still goes to the buffer, not the
            // real console.
            Dispose();
            Console.SetOut(console);
        }

        string Printed => device.ToString();

        [Fact]
        public void StartFromANotificationSetsUpPushAndHandsTheExtrasToApp()
        {
            // The extra arguments become launch intent extras, as if the app were started by
            // tapping a notification.
            LaunchSignedIn("asha@example.com", "secret1", "Type=cast", "Title=Live");

            See("(LiveCastPage)");
            // The splash activity's stored intent is cleared once the extras are handed on.
            Assert.Null(SplashActivity.intent);
            Assert.Equal(Resource.Drawable.notificationBell, FirebasePushNotificationManager.IconResource);
            Assert.Equal(Color.FromHex("#0080ff").ToAndroid(), FirebasePushNotificationManager.Color);
            // Push registration must have logged the plugin's current token on the server, with
            // device type Android.
            Assert.Contains(AccountLog.For(Fixture.Server.Store).PushTokens(), t => t.FirebaseToken == CrossFirebasePushNotification.Current.Token && t.DeviceType == "Android");
        }

        [Fact]
        public void NotificationTappedWhileRunningOpensItsPage()
        {
            LaunchSignedIn();
            See("(LandingPage)");

            // Simulates tapping a notification while the app is already running.
            Do("open Type=cast Title=Live");

            See("page: Live Cast (LiveCastPage)");
        }

        [Fact]
        public void ChatMessageForTheOpenConversationIsShownInPlace()
        {
            LaunchSignedIn();
            Do("menu Chat");
            See("Wanjiru Kamau");
            Do("tap Wanjiru Kamau");

            // JsonMainBody carries the chat message for group 101, which is the open conversation.
            Do("push notification=Wanjiru body=Pushed GroupId=101 JsonMainBody={\"MessageID\":9901,\"Message\":\"Pushed while open\",\"MessageType\":1}");

            See("Pushed while open");
            // The message is shown in the conversation, so no system notification is printed.
            Assert.DoesNotContain("[notification]", Printed);
        }

        [Fact]
        public void NotificationPayloadGoesToThePluginAndDataOnlyToTheHandler()
        {
            var received = new List<IDictionary<string, string>>();
            Action<IDictionary<string, string>> handler = received.Add;
            // The handler is a static event, so it is removed in finally; otherwise later tests
            // would keep adding to this list.
            NotificationHandler.OnNotificationReceived += handler;
            try
            {
                LaunchSignedIn();
                // The first push carries a notification payload, which the plugin prints; the
                // second is data-only and must be the single item the handler receives.
                Do("push notification=Hello body=From the desk Type=cast", "push Type=cast Title=Live");

                Assert.Contains("[notification] Hello: From the desk", Printed);
                Assert.Equal("Live", Assert.Single(received)["Title"]);
            }
            finally
            {
                NotificationHandler.OnNotificationReceived -= handler;
            }
        }

        [Fact]
        public void DownloadedFileIsAnnouncedAndOpened()
        {
            LaunchSignedIn();
            Do("menu B2B Meetings", "tap MyScheduleTile", "tap DownloadLabel");

            See("File is downloaded.");
            Do("answer Open");

            var file = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Download", "MySchedule.pdf");
            Assert.Contains("[device] open " + file + " application/pdf", Printed);
            // The saved file must begin with the PDF header.
            Assert.StartsWith("%PDF", File.ReadAllText(file));
        }

        [Fact]
        public void FailedDownloadIsToastedAndAPausedAppHearsNoCompletion()
        {
            LaunchSignedIn();
            // A missing file fails the download and shows a toast.
            Download(Fixture.Server.BaseAddress + "Files/missing.pdf");
            Assert.Contains("[toast] Downloading failed", Printed);

            // A download that finishes while the app is paused raises no completion alert, even
            // after resume; a later one does.
            Do("pause");
            Download(Fixture.Server.BaseAddress + "Event/Media/group_energy.png");
            Do("resume");
            Assert.DoesNotContain("File is downloaded.", Printed);

            Download(Fixture.Server.BaseAddress + "Event/Media/group_energy.png");
            See("File is downloaded.");
        }

        void Download(string link)
        {
            // Starts the native download on the main thread, then waits until the phone is idle so
            // the result is printed before the caller checks.
            Phone.OnMain(() => GeneralMethods.DownloadFileUsingNative(link));
            Phone.WaitIdle();
        }

        [Fact]
        public void BackGoesToTheOpenPopupFirstThenToThePage()
        {
            LaunchSignedIn();
            Do("menu B2B Meetings");
            try
            {
                // Going offline opens the NoInternet popup; finally turns the network back on so
                // later tests are not left offline.
                Do("network off");
                See("popup: (NoInternet)");

                // The popup keeps itself open on back, and the page stays.
                Do("back");
                See("popup: (NoInternet)");
                See("(DashBoard)");
            }
            finally
            {
                Do("network on");
            }
            // With the network back, back leaves the B2B page and returns to the landing page.
            Do("back");
            See("page: (LandingPage)");
        }

        [Fact]
        public void PermissionResultReachesThePermissionsPlugin()
        {
            Launch();

            // Granted again: the answer stays with the phone for later tests.
            Do("permission android.permission.CAMERA denied", "permission android.permission.CAMERA granted");

            Assert.Contains("[permissions] android.permission.CAMERA: Denied", Printed);
        }

        [Fact]
        public void ChatRowsTakeTapAndHoldAndTheMuteRadiosFollowBothWays()
        {
            LaunchSignedIn();
            Do("menu Chat");
            See("Wanjiru Kamau");
            Do("tap Wanjiru Kamau");
            See("(ConversationPage)");
            Do("back");
            See("Wanjiru Kamau");
            // Holding a chat row opens its options, and the mute choice selects 8 hours.
            Do("hold Wanjiru Kamau", "tap MuteImage", "tap 8 Hours");

            See("(x) 8 Hours");
            Assert.Contains("( ) 1 Hour", Phone.Screen());
            // Checking the Forms CustomRadio in code must also check the native CompoundButton,
            // the reverse of the tap above.
            Assert.True(Phone.OnMain(() =>
            {
                var radio = (CustomRadio)ScreenReader.FindText("1 Day").Element;
                radio.Checked = true;
                return ((CompoundButton)ScreenReader.Native(radio)).Checked;
            }));
            See("(x) 1 Day");
            Do("tap CANCEL");
        }

        [Fact]
        public void HtmlLabelShowsFormattedTextAndRadioButtonFollowsBothWays()
        {
            Launch();
            var radio = new CustomRadioButton { Text = "Agree" };
            // A test-built modal page holds both renderers; WaitIdle lets them render before
            // reading the screen.
            Phone.OnMain(() => Application.Current.MainPage.Navigation.PushModalAsync(new ContentPage
            {
                Content = new StackLayout { Children = { new HTMLFormatLabel { Text = "<p><b>Hello</b> &amp; welcome</p>World" }, radio } }
            }));
            Phone.WaitIdle();

            // The paragraph and the trailing text render as plain text, joined here by " / ".
            See("label: Hello & welcome / World");
            // A label whose text comes after it is shown.
            var later = new HTMLFormatLabel();
            // The label is added empty, and its text is set only afterwards, so the renderer must
            // pick up the later change.
            Phone.OnMain(() => { ((StackLayout)((ContentPage)Application.Current.MainPage.Navigation.ModalStack.Last()).Content).Children.Add(later); return 0; });
            Phone.OnMain(() => later.Text = "<i>Later</i> text");
            See("label: Later text");
            Do("tap Agree");
            Assert.True(radio.Checked);
            // Unchecking and renaming from code must show on the native radio.
            Phone.OnMain(() => { radio.Checked = false; radio.Text = "Disagree"; return 0; });
            See("radio: ( ) Disagree");
        }
    }
}
