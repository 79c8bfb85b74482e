/*
 * Covers sign-in, the splash retry, password reset, the sign-up note, home tiles, the drawer, back
 * and logout handling, server styles, version and network prompts, and push notifications. Tests
 * drive the app through the AppTest helpers and check the server side through AccountLog, which
 * holds login status, password requests, devices and push tokens. ServerValue edits one value of
 * the shared server data and returns an Undo whose disposal restores the old value, so using
 * blocks scope each change. Printed and Logged capture what the app writes to Console.Out and
 * Console.Error while an action runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using AndroidHost;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using ConclaveApp.Views;
using EventServer;
using EventServer.Models.Core;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using CachedImage = FFImageLoading.Forms.CachedImage;
using Section = EventServer.Models.Core.SectionDetail;

namespace ConclaveApp.Tests
{
    /// <summary>
    /// Issue 4: sign-in, home, menu, version and network prompts, notifications.
    /// </summary>
    public class SignInTests : AppTest
    {
        public SignInTests(AppFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The sign-ins below match these accounts to user ids 1 and 2 in the server's log.
        /// </summary>
        const string Asha = "asha@example.com";
        const string Kwame = "kwame@example.com";

        /// <summary>
        /// Looked up on each access, so every read goes to the log of the fixture's current store.
        /// </summary>
        AccountLog Log => AccountLog.For(Fixture.Server.Store);

        /// <summary>
        /// Read from the server store each time, so it reflects any change a test makes to the
        /// sections.
        /// </summary>
        List<Section> Sections => Fixture.Server.Store.Area<List<Section>>("Sections");

        /// <summary>
        /// Blocks on the async read; a key that is not stored gives null, which the logout and
        /// refused sign-in checks rely on.
        /// </summary>
        static string Saved(string key) => SecureStorage.GetAsync(key).Result;

        /// <summary>
        /// Polls for up to five seconds for effects the app sends to the server in the background.
        /// It returns false on timeout, which the surrounding Assert.True turns into a failure.
        /// </summary>
        static bool Soon(Func<bool> condition) => SpinWait.SpinUntil(condition, 5000);

        // What the app prints on Console.Out ([device], [push]) while the action runs.
        static string Printed(Action action)
        {
            // Console output is process-wide, so the old writer is put back in finally even when
            // the action throws; otherwise later tests would print into this buffer.
            var old = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return printed.ToString();
        }

        // What the app writes on Console.Error ([appcenter]) while the action runs.
        static string Logged(Action action)
        {
            var old = Console.Error;
            var logged = new StringWriter();
            // The writer is synchronized because telemetry lines may be written from other threads
            // while the action runs.
            Console.SetError(TextWriter.Synchronized(logged));
            try
            {
                action();
            }
            finally
            {
                Console.SetError(old);
            }
            return logged.ToString();
        }

        // Changes one value of the server's data until disposed.
        IDisposable ServerValue(string path, JsonNode value)
        {
            // The dotted path is walked down the JSON one key at a time. For example,
            // "Styles.TitleColor" takes Data["Styles"] as the parent and "TitleColor" as the key.
            // Parent is recomputed on each use, so the undo edits whatever object sits there when
            // it is disposed.
            var store = Fixture.Server.Store;
            var keys = path.Split('.');
            JsonObject Parent() => keys.Take(keys.Length - 1).Aggregate((JsonNode)store.Data, (n, k) => n[k]).AsObject();
            JsonNode old;
            lock (store.Sync)
            {
                // The old value is cloned so that the saved copy does not depend on the node being
                // replaced. A missing key gives null, and the undo then writes null under that
                // key.
                old = Parent()[keys.Last()]?.DeepClone();
                Parent()[keys.Last()] = value;
            }
            return new Undo(() =>
            {
                lock (store.Sync)
                    Parent()[keys.Last()] = old;
            });
        }

        /// <summary>
        /// Wraps the restore action so that a using block puts the server value back when it ends.
        /// </summary>
        sealed class Undo : IDisposable
        {
            readonly Action undo;

            public Undo(Action undo)
            {
                this.undo = undo;
            }

            public void Dispose() => undo();
        }

        /// <summary>
        /// Splitting on the text gives one more part than there are matches; for example, one popup
        /// line splits into two parts, which counts as 1.
        /// </summary>
        int Count(string text) => Phone.Screen().Split(text).Length - 1;

        // Job 1.
        [Fact]
        public void LogInAlertsOnMissingOrWrongCredentialsAndAGoodOneSavesThemAndShowsHome()
        {
            Launch();
            Do("tap LoginButton");
            See("alert: Please enter email.");
            See("Please enter password.");
            Do("answer Ok", "type emailentry " + Asha, "type passwordentry wrong", "tap LoginButton");
            See("alert: Invalid email or password.");
            Do("answer ok");
            // A failed login leaves the password entry empty.
            See("entry passwordentry: \"\" (Password)");
            Do("type emailentry lina@example.com", "type passwordentry secret3", "tap LoginButton");
            See("alert: Please complete your registration.");
            Do("answer ok");
            // An account that has not finished registration is refused, and nothing is saved in
            // secure storage.
            Assert.Null(Saved("Email"));

            // User 1's login status is reset on the server, so the wait below proves that this
            // sign-in set it to 1.
            Log.SetLoginStatus(1, 0);
            Do("type emailentry " + Asha, "type passwordentry secret1", "tap LoginButton");
            See("page: (LandingPage)");
            Assert.Equal(Asha, Saved("Email"));
            Assert.Equal("secret1", Saved("Password"));
            Assert.True(Soon(() => Log.LoginStatus(1) == 1));
        }

        // Job 2, and saved credentials the server no longer takes.
        [Fact]
        public void StartWithSavedCredentialsLogsInByItselfButNotWithStaleOnes()
        {
            Log.SetLoginStatus(1, 0);
            // Logged wraps the launch so that the telemetry lines written during start-up are
            // captured.
            var logged = Logged(() =>
            {
                LaunchSignedIn();
                See("page: (LandingPage)");
            });
            See("image logout:");
            Assert.True(Soon(() => Log.LoginStatus(1) == 1));
            // Telemetry learns who is signed in, not their token.
            Assert.Contains("[appcenter] properties {UserId=1}", logged);
            Assert.DoesNotContain("token-asha-1", logged);
            Do("quit");

            // Saved credentials that the server now rejects end on the login page instead of home.
            LaunchSignedIn(Asha, "an-old-password");
            See("page: LOGIN (LogIn)");
        }

        // Job 3: the retry runs the auto-login again, so it lands on Home.
        [Fact]
        public void SplashShowsRetryWhileTheServerIsDownAndRetryGoesOnOnceItIsBack()
        {
            // Down is cleared in finally so a failing check does not leave the shared server
            // unreachable; the retry tap comes after, once the server answers again.
            Fixture.Server.Down = true;
            try
            {
                LaunchSignedIn();
                See("label: Something went wrong. Please try after sometime.");
                See("button RetryButton: [Retry]");
            }
            finally
            {
                Fixture.Server.Down = false;
            }
            Do("tap Retry");
            See("page: (LandingPage)");
            See("image logout:");
        }

        // Job 4.
        [Fact]
        public void ForgotPasswordRejectsMalformedAndUnknownEmailsAndRecordsAKnownOne()
        {
            // Counting from the current total keeps the check valid whatever earlier tests added
            // to the shared log.
            var before = Log.PasswordRequests().Count;
            Launch();
            Do("tap Forgot password?", "type ResetEmail not-an-email", "tap SUBMIT");
            See("alert: Invalid Email.");
            Do("answer ok", "type ResetEmail nobody@example.com", "tap SUBMIT");
            See("alert: Invalid Email.");
            // Neither rejected email reached the server's request log.
            Assert.Equal(before, Log.PasswordRequests().Count);

            Do("answer ok", "type ResetEmail " + Kwame, "tap SUBMIT");
            See("alert: Your password has been sent on your registered email id.");
            var requests = Log.PasswordRequests();
            Assert.Equal(before + 1, requests.Count);
            // The recorded request belongs to user 2, the account whose email was typed.
            Assert.Equal(2, requests.Last().RegId);

            // A top-level domain longer than three letters.
            var kwame = Fixture.Server.Store.Users.Single(u => u.UserId == 2);
            // The user object is edited in place, so finally restores the email for the tests that
            // sign in with it.
            kwame.Email = "kwame@example.africa";
            try
            {
                Do("answer ok", "tap Forgot password?", "type ResetEmail kwame@example.africa", "tap SUBMIT");
                See("alert: Your password has been sent on your registered email id.");
                Assert.Equal(before + 2, Log.PasswordRequests().Count);
            }
            finally
            {
                kwame.Email = Kwame;
            }
        }

        // Job 5.
        [Fact]
        public void SignUpShowsTheNoteWhenTheLoginViewOffersIt()
        {
            // The option is off for this launch only; the using block restores it before the
            // second launch checks that the button does appear.
            using (ServerValue("LoginView.IsSignUpOption", false))
            {
                Launch();
                See("label: LOGIN");
                Assert.DoesNotContain("SIGN UP", Phone.Screen());
                Do("quit");
            }

            Launch();
            Do("tap SIGN UP");
            See("to register and create account.");
            Do("tap OK");
            Assert.DoesNotContain("create account", Phone.Screen());
        }

        // Job 6.
        [Fact]
        public void HomeShowsTheDashboardAndOneTilePerHomeSectionAndATileOpensItsPage()
        {
            LaunchSignedIn();
            See("page: (LandingPage)");
            See("label: Pragati Maidan, Mathura Road, New Delhi 110001");
            var screen = Phone.Screen();
            foreach (var section in Sections)
                Assert.Equal(section.Availablility != 2, screen.Contains("label: " + section.DisplayName.ToUpper() + "\n"));
            var dashboard = Fixture.Server.Store.Area<Dashboard>("Dashboard");
            // Collects the file names of every CachedImage on the main page in node order, with
            // duplicates removed.
            var images = Phone.OnMain(() => ScreenReader.Nodes(ScreenReader.Leaf(Application.Current.MainPage, out _, out _, out _))
                .Select(n => n.Element).OfType<CachedImage>().Select(i => Path.GetFileName(((UriImageSource)i.Source).Uri.AbsolutePath)).Distinct().ToList());
            // The band images must come in Sequence order, followed by the event logo.
            Assert.Equal(dashboard.BandDetail.OrderBy(b => b.Sequence).Select(b => b.BandPath).Append(dashboard.EventLogo), images);

            Do("tap VENUE");
            See("page: Venue (VenuePage)");
            // Opening a tile keeps the drawer as the main page rather than replacing it.
            Assert.True(Phone.OnMain(() => Application.Current.MainPage is DrawerPage));

            // A dashboard the server does not give leaves no busy indicator behind.
            Fixture.Server.Down = true;
            try
            {
                Do("toolbar Home1");
                See("page: (LandingPage)");
                // Indicator is looked up on the page now shown; polling gives the failed dashboard
                // request time to finish before the check.
                Assert.True(Soon(() => !Phone.OnMain(() => ((View)((Page)DrawerPage.GetCurrentPage()).FindByName("Indicator")).IsVisible)));
            }
            finally
            {
                Fixture.Server.Down = false;
            }
        }

        // Job 7.
        [Fact]
        public void DrawerListsTheDrawerSectionsAndOpensThemButLoggedOutGivesTheLoginPage()
        {
            LaunchSignedIn();
            See("page: (LandingPage)");
            // Reads the menu titles straight from the items source of the flyout's ListView.
            var menu = Phone.OnMain(() => ((DrawerPageMaster)((FlyoutPage)Application.Current.MainPage).Flyout).ListView.ItemsSource
                .Cast<HomeMenuItem>().Select(i => i.Title).ToList());
            // The drawer holds every section whose Availablility is not 1, in the server's order.
            Assert.Equal(Sections.Where(s => s.Availablility != 1).Select(s => s.DisplayName), menu);
            Do("menu Contact Us");
            See("(ContactUs)");

            Phone.OnMain(() =>
            {
                // Clearing the stored user details makes the app treat itself as signed out, so
                // the next drawer item falls back to the login page.
                LoginHelper.SetUserDetails(null, "");
                return true;
            });
            Do("menu Venue");
            See("(LogIn)");
        }

        // Job 8.
        [Fact]
        public void HomeIconAndBackOnARootPageReturnHomeAndBackOnHomeAsksBeforeClosing()
        {
            LaunchSignedIn();
            See("page: (LandingPage)");
            Do("tap VENUE");
            See("(VenuePage)");
            Do("toolbar Home1");
            See("page: (LandingPage)");
            Do("menu Sponsors");
            See("(Sponsorship)");
            Do("back");
            See("page: (LandingPage)");

            Do("back");
            // Back on home does not leave at once; it asks first.
            See("alert: Do you want to close the app? [Yes] [No]");
            Do("answer No");
            // HasQuit stays false after No and turns true only once Yes is answered.
            Assert.False(Phone.HasQuit);
            Do("back", "answer Yes");
            Assert.True(Phone.HasQuit);
        }

        // Job 9.
        [Fact]
        public void LogoutAsksFirstAndYesClearsTheSessionAndShowsTheLoginPage()
        {
            LaunchSignedIn(Kwame, "secret2");
            See("page: (LandingPage)");
            Do("tap logout");
            See("label MessageLabel: Are you sure you want to logout ?");
            Do("tap NO");
            Assert.DoesNotContain("popup:", Phone.Screen());
            // Answering NO leaves the saved credentials in place.
            Assert.Equal(Kwame, Saved("Email"));

            var printed = Printed(() =>
            {
                Do("tap logout", "tap YES");
                See("page: LOGIN (LogIn)");
            });
            // YES removes both saved credentials, marks user 2 logged out on the server and
            // unsubscribes the push topic.
            Assert.Null(Saved("Email"));
            Assert.Null(Saved("Password"));
            Assert.True(Soon(() => Log.LoginStatus(2) == 0));
            Assert.Contains("[push] unsubscribe loogedIn", printed);
        }

        // Job 10; an empty colour keeps the app's own.
        [Fact]
        public void ServerStylesReplaceTheAppColours()
        {
            var styles = Fixture.Server.Store.Area<EventServer.Models.Core.CustomStyles>("Styles");
            // TitleColor is sent empty only for this launch; the other colours keep their server
            // values.
            using (ServerValue("Styles.TitleColor", ""))
            {
                Launch();
                See("page: LOGIN (LogIn)");
            }
            // The app's own TitleColor is expected where the server sent an empty one, and every
            // other resource must equal the server's style.
            var expected = new Dictionary<string, string>
            {
                ["MainColor"] = styles.MainColor, ["ButtonColor"] = styles.ButtonColor, ["ButtonTextColor"] = styles.ButtonTextColor,
                ["MediumMainColor"] = styles.MediumMainColor, ["LightMainColor"] = styles.LightMainColor,
                ["LandingTextColor"] = styles.LandingPageTextColor, ["LandingBannerColor"] = styles.LandingPageBannerColor,
                ["LandingBackGroundColor"] = styles.LandingPageBackGroundColor, ["TitleColor"] = "#1F3A60",
            };
            foreach (var pair in expected)
                Assert.Equal(Color.FromHex(pair.Value), Phone.OnMain(() => (Color)Application.Current.Resources[pair.Key]));
        }

        // Job 11.
        [Fact]
        public void NewerVersionPromptsUpdateOpensTheLinkAndUpdateLaterCloses()
        {
            // A newer version on the server brings up the prompt at launch. The value is restored
            // as soon as the prompt shows, so the checks after it see the popup already on screen.
            using (ServerValue("AppVersion.Android.Version", "2.0.0"))
            {
                Launch();
                See("popup: (NewVersionAvailable)");
            }
            See("label: New version available");
            // Update is checked through the line the device prints for opening the browser, not by
            // leaving the app.
            var printed = Printed(() => Do("tap Update"));
            Assert.Contains("[device] browser https://play.google.com/store/apps/details?id=com.conclave.app", printed);
            Do("tap Update later");
            Assert.DoesNotContain("NewVersionAvailable", Phone.Screen());
        }

        [Fact]
        public void MandatoryVersionHasNoUpdateLaterAndStaysOnEachPage()
        {
            // Both values are set together and both are restored when the using block ends, in
            // reverse order.
            using (ServerValue("AppVersion.Android.Version", "2.0.0"))
            using (ServerValue("AppVersion.Android.IsMandatory", true))
            {
                LaunchSignedIn();
                See("page: (LandingPage)");
                See("popup: (NewVersionAvailable)");
            }
            Assert.DoesNotContain("Update later", Phone.Screen());
            // Opening a notification navigates to another page; the popup must stay, and Count
            // shows it is not stacked a second time.
            Do("open Type=news");
            See("(NotificationPage)");
            Assert.Equal(1, Count("popup: (NewVersionAvailable)"));
        }

        // Job 12.
        [Fact]
        public void NoInternetPopupStaysWhileOfflineAndClosesWhenTheNetworkIsBack()
        {
            Launch();
            See("page: LOGIN (LogIn)");
            try
            {
                // Retry while still offline keeps the popup. The network is restored in finally so
                // that later tests have a connection.
                Do("network off");
                See("popup: (NoInternet)");
                Do("tap Retry");
                See("popup: (NoInternet)");
            }
            finally
            {
                Do("network on");
            }
            Assert.DoesNotContain("NoInternet", Phone.Screen());
        }

        // Job 13.
        [Fact]
        public void ResumeChecksTheAssetsAndTheVersionAgain()
        {
            LaunchSignedIn();
            See("page: (LandingPage)");
            // The asset check stamp from launch is kept so that the wait after resume can prove it
            // advanced.
            var checkedAt = Settings.DownloadAssestDate;
            using (ServerValue("AppVersion.Android.Version", "2.0.0"))
            {
                Do("pause", "resume");
                See("popup: (NewVersionAvailable)");
            }
            Assert.True(Soon(() => Settings.DownloadAssestDate > checkedAt));
        }

        // Job 14: a start from a notification.
        [Theory]
        [InlineData("Type=chat GroupId=2 Title=Kwame Mensah", "label: KWAME MENSAH")]
        [InlineData("Type=groupchat GroupId=9001 Title=Energy transition panel", "label: ENERGY TRANSITION PANEL")]
        [InlineData("Type=wallcomment Id=1 GroupId=1", "(DetailPage)")]
        [InlineData("Type=wallcomment Id=first GroupId=1", "(NotificationPage)")]
        [InlineData("Type=news", "(NotificationPage)")]
        public void StartFromANotificationOpensItsPage(string extras, string page)
        {
            // The extras stand for a notification's data; a wallcomment whose Id is not a number
            // falls back to the notification list instead of the detail page.
            LaunchSignedIn(Asha, "secret1", extras);
            See(page);
            Assert.True(Phone.OnMain(() => Application.Current.MainPage is DrawerPage));
        }

        [Fact]
        public void StartFromANotificationWhileLoggedOutShowsTheLoginPage()
        {
            // Without a signed-in user the notification is not followed.
            Launch("Type=chat GroupId=2 Title=Kwame Mensah");
            See("page: LOGIN (LogIn)");
        }

        // Job 14 while running: data-only messages count on the Home tile, opening resets it.
        [Fact]
        public void MessagesCountOnTheHomeTileAndOpeningANotificationNavigatesAndResetsIt()
        {
            LaunchSignedIn();
            See("label: NOTIFICATIONS");
            // Two data-only messages raise the notifications tile count to 2.
            Do("push Type=news", "push Type=news");
            See("label: 2\nlabel: NOTIFICATIONS");

            var printed = Printed(() =>
            {
                Do("open Type=chat GroupId=2 Title=Kwame Mensah");
                See("label: KWAME MENSAH");
            });
            // Opening a notification clears the tray, and after the list is visited the home tile
            // shows no count.
            Assert.Contains("[push] clear notifications", printed);
            Do("open Type=news");
            See("(NotificationPage)");
            Do("toolbar Home1");
            See("label: NOTIFICATIONS");
            Assert.DoesNotContain("label: 2\n", Phone.Screen());

            // A message for a section whose page shows again, back from a page it opened, is read there.
            Do("menu Live Cast", "tap BannerMessage", "push Type=cast", "back");
            // The cast message arrives while the live cast page is hidden under a page it opened.
            // Coming back to it counts as reading the message, so the tile must show no count of
            // one.
            See("(LiveCastPage)");
            Do("toolbar Home1");
            See("label: LIVE CAST");
            Assert.DoesNotContain("label: 1\nlabel: LIVE CAST", Phone.Screen());
        }

        // Job 15.
        [Fact]
        public void LoginSendsTheDeviceAndSubscribesTheTopicAndThePushTokenIsRegisteredWithTheDevice()
        {
            Launch();
            // The earlier device record, if any, lets the wait tell a new registration apart from
            // an old one.
            var before = Log.Devices(2).FirstOrDefault();
            var printed = Printed(() =>
            {
                Do("type emailentry " + Kwame, "type passwordentry secret2", "tap LoginButton");
                See("page: (LandingPage)");
            });
            Assert.Contains("[push] subscribe loogedIn", printed);
            Assert.True(Soon(() => Log.Devices(2).Any(d => d != before)));
            var device = Log.Devices(2).Single();
            Assert.False(string.IsNullOrEmpty(device.Id));
            var token = CrossFirebasePushNotification.Current.Token;
            Assert.True(Soon(() => Log.PushTokens().Any(t => t.FirebaseToken == token)));
            // The push token must be registered against the same device id that the login sent.
            Assert.Equal(device.Id, Log.PushTokens().Single(t => t.FirebaseToken == token).DeviceId);
        }
    }
}
