// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served here): once a service is started,
// what it tracks is written to Console.Error as `[appcenter] ...`.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public class CustomProperties
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public CustomProperties Set(string key, string value)
        {
            Values[key] = value;
            return this;
        }

        // A cleared property is kept with a null value.
        public CustomProperties Clear(string key)
        {
            Values[key] = null;
            return this;
        }
    }

    public static class AppCenter
    {
        static readonly HashSet<Type> started = new HashSet<Type>();

        /// <summary>
        /// Carried only: the stub writes its lines whatever this is set to, unlike App Center,
        /// where it sets how much the SDK logs.
        /// </summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        /// <summary>
        /// The secret is neither checked nor used, and nothing is sent over the network, unlike App
        /// Center, which needs a valid secret to send data.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (started)
            {
                foreach (var service in services)
                    started.Add(service);
            }
            Write("start " + string.Join(", ", services.Select(s => s.Name)));
            if (services.Contains(typeof(Crashes.Crashes)))
                AppDomain.CurrentDomain.UnhandledException += (s, e) => Crashes.Crashes.ReportCrash(e.ExceptionObject as Exception);
        }

        public static void SetCustomProperties(CustomProperties properties)
        {
            Write("properties " + Format(properties.Values));
        }

        internal static bool IsStarted(Type service)
        {
            lock (started)
                return started.Contains(service);
        }

        internal static void Write(string line)
        {
            Console.Error.WriteLine("[appcenter] " + line);
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
                return "{}";
            return "{" + string.Join(", ", properties.Select(p => p.Key + "=" + (p.Value ?? "(cleared)"))) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                AppCenter.Write("event " + name + " " + AppCenter.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        internal ErrorReport(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        // Asked for the attachments of a crash report (an unhandled exception).
        public static GetErrorAttachmentsCallback GetErrorAttachments;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
                AppCenter.Write("error " + exception.GetType().Name + ": " + exception.Message + " " + AppCenter.Format(properties));
        }

        /// <summary>
        /// The crash is written at the moment of the unhandled exception. App Center instead stores
        /// it, then sends it on the next start of the app, asking GetErrorAttachments for
        /// attachments at that time.
        /// </summary>
        internal static void ReportCrash(Exception exception)
        {
            AppCenter.Write("crash " + exception?.GetType().Name + ": " + exception?.Message);
            var callback = GetErrorAttachments;
            if (callback == null)
                return;
            // Each subscriber of the multicast delegate adds its attachments.
            foreach (GetErrorAttachmentsCallback one in callback.GetInvocationList())
            {
                foreach (var attachment in one(new ErrorReport(exception)) ?? Enumerable.Empty<ErrorAttachmentLog>())
                    AppCenter.Write("attachment " + attachment.FileName + ": " + attachment.Text);
            }
        }
    }
}
