// Stand-in for the event's web API that the app calls (NewClient's base address).
// Start: dotnet run --project stubs/EventServer -- --urls http://127.0.0.1:5080
// (or ASPNETCORE_URLS; default http://127.0.0.1:5080). Binds to 127.0.0.1 only.
// Reads data.json and assets/ beside the assembly; all state lives in memory (DataStore).
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace EventServer
{
    public class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var config = new ConfigurationBuilder()
                .AddEnvironmentVariables("ASPNETCORE_")
                .AddCommandLine(args)
                .Build();
            var url = config["urls"];
            if (string.IsNullOrWhiteSpace(url))
                url = DefaultUrl;

            var app = Build(url);
            Console.WriteLine("EventServer data: " + app.Services.GetRequiredService<DataStore>().DataDir);
            app.Run();
        }

        /// <summary>
        /// Builds the server (not started). url: one or more http://127.0.0.1:PORT separated by ';' (port 0 picks a free one).
        /// dataDir: folder holding data.json and assets/ (default: beside the assembly).
        /// </summary>
        public static WebApplication Build(string url, string dataDir = null)
        {
            foreach (var one in url.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Uri.TryCreate(one.Trim(), UriKind.Absolute, out var uri) || uri.Host != "127.0.0.1")
                    throw new ArgumentException("EventServer binds to 127.0.0.1 only, not " + one);
            }

            dataDir = dataDir ?? AppContext.BaseDirectory;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = dataDir,
                ApplicationName = typeof(Program).Assembly.GetName().Name,
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

            // Property names as written in the classes (PascalCase, as the app's Newtonsoft models).
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.DictionaryKeyPolicy = null;
            });
            builder.Services.AddSingleton(new DataStore(dataDir));
            var outage = new Outage();
            builder.Services.AddSingleton(outage);

            var app = builder.Build();
            // Test hook: while Down is set every call answers 503, as a server that is down.
            app.Use((context, next) =>
            {
                if (!outage.Down)
                    return next(context);
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                return Task.CompletedTask;
            });
            MapEndpoints(app);
            return app;
        }

        /// <summary>
        /// Builds and starts the server; dispose the result to stop it. Default url picks a free port.
        /// </summary>
        public static RunningServer Start(string url = "http://127.0.0.1:0", string dataDir = null)
        {
            var app = Build(url, dataDir);
            app.StartAsync().GetAwaiter().GetResult();
            return new RunningServer(app);
        }

        // One Map per controller of the app's URLs (Controller/Action).
        private static void MapEndpoints(WebApplication app)
        {
            Endpoints.Common.Map(app);
            Endpoints.Files.Map(app);
            Endpoints.Delegate.Map(app);
            Endpoints.ProjectOpportunities.Map(app);
            Endpoints.ProgramSchedule.Map(app);
            Endpoints.Attendance.Map(app);
            Endpoints.AttendanceTimes.Map(app);
            Endpoints.B2BDelegate.Map(app);
            Endpoints.B2B.Map(app);
            Endpoints.Account.Map(app);
            Endpoints.CommonCore.Map(app);
            Endpoints.PushNotification.Map(app);
            Endpoints.Event.Map(app);
            Endpoints.Notification.Map(app);
            Endpoints.Profile.Map(app);
            Endpoints.Chat.Map(app);
            Endpoints.ChatGroups.Map(app);
            Endpoints.Wall.Map(app);
        }
    }

    // The switch behind RunningServer.Down.
    public sealed class Outage
    {
        public volatile bool Down;
    }

    /// <summary>
    /// A started server: its base address (with trailing slash, as the app's base URL) and its store.
    /// </summary>
    public sealed class RunningServer : IDisposable, IAsyncDisposable
    {
        public WebApplication App { get; }
        public DataStore Store { get; }
        public string BaseAddress { get; }

        /// <summary>
        /// Test hook: while true every call answers 503 (the server seems down to the app).
        /// </summary>
        public bool Down
        {
            get => App.Services.GetRequiredService<Outage>().Down;
            set => App.Services.GetRequiredService<Outage>().Down = value;
        }

        internal RunningServer(WebApplication app)
        {
            App = app;
            Store = app.Services.GetRequiredService<DataStore>();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseAddress = address.TrimEnd('/') + "/";
        }

        public void Dispose()
        {
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public async ValueTask DisposeAsync()
        {
            await App.StopAsync().ConfigureAwait(false);
            await App.DisposeAsync().ConfigureAwait(false);
        }
    }
}
