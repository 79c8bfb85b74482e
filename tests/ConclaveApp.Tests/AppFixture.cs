using System;
using System.IO;
using AndroidHost;
using EventServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConclaveApp.Tests
{
    /// <summary>
    /// One EventServer for the run, and the app's data folder in a fresh temporary folder; both are
    /// set before the app reads them (the main loop, the phone and the app's statics are process-wide).
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public RunningServer Server { get; }

        public AppFixture()
        {
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "conclave-tests-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home.FullName);
            Server = EventServer.Program.Start();
            Environment.SetEnvironmentVariable("CONCLAVE_API_URL", Server.BaseAddress);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// A test that starts the app on the phone; the app is closed after each test.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected readonly AppFixture Fixture;
        protected readonly StringWriter Output = new StringWriter();
        protected Phone Phone;

        protected AppTest(AppFixture fixture)
        {
            Fixture = fixture;
        }

        /// <summary>
        /// Starts the app with no saved sign-in (as after a fresh install or a logout).
        /// </summary>
        protected Phone Launch(params string[] extras)
        {
            Xamarin.Essentials.SecureStorage.RemoveAll();
            return Start(extras);
        }

        /// <summary>
        /// Starts the app with the credentials a sign-in saved, so it signs in by itself.
        /// </summary>
        protected Phone LaunchSignedIn(string email = "asha@example.com", string password = "secret1", params string[] extras)
        {
            Xamarin.Essentials.SecureStorage.SetAsync("Email", email).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", password).Wait();
            return Start(extras);
        }

        Phone Start(string[] extras)
        {
            // A new launch is a new process on a phone: nobody is signed in until the app signs in.
            Android.OS.MainLoop.Start();
            Android.OS.MainLoop.Invoke(() => ConclaveApp.Helpers.LoginHelper.SetUserDetails(null, ""));
            // The first launch of a run downloads the assets while everything is still cold.
            Phone = new Phone { Output = Output, IdleTimeout = TimeSpan.FromSeconds(60) };
            Phone.Start(extras);
            Android.OS.MainLoop.RunUntil(() => !(Xamarin.Forms.Application.Current?.MainPage is ConclaveApp.Views.SplashScreenPage splash)
                || ((Xamarin.Forms.Button)splash.FindByName("RetryButton")).IsVisible, TimeSpan.FromSeconds(60));
            Phone.WaitIdle();
            Phone.IdleTimeout = TimeSpan.FromSeconds(15);
            return Phone;
        }

        /// <summary>
        /// Runs host commands in order; each must succeed.
        /// </summary>
        protected void Do(params string[] commands)
        {
            foreach (var command in commands)
                Assert.True(Phone.Execute(command), command + " failed:\n" + Output);
        }

        protected void See(string text)
        {
            Assert.True(Phone.WaitFor(text), "not on screen: " + text + "\n" + Phone.Screen());
        }

        public void Dispose()
        {
            if (Phone != null && !Phone.HasQuit)
                Phone.Execute("quit");
        }
    }
}
