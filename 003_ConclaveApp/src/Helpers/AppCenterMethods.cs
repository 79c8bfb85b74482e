/*
 * Sets up crash and usage reporting and wraps its tracking calls. Init does nothing when a
 * debugger is attached. Otherwise it starts reporting, attaches the logged-in user's id to crash
 * reports and to custom properties, and logs each appearing page as an event named after its
 * class. The TrackError extensions report a handled exception, by default tagged with the calling
 * member, file and line.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using ConclaveApp.Views;

namespace ConclaveApp.Helpers
{
    public static class AppCenterMethods
    {
        public static void Init()
        {
            // With a debugger attached, reporting is never started and none of the handlers below
            // are hooked.
            if(!System.Diagnostics.Debugger.IsAttached)
            {
                AppCenter.Start("ios=<ios-app-secret>;android=<android-app-secret>;", typeof(Analytics), typeof(Crashes));

                Crashes.GetErrorAttachments += (ErrorReport report) =>
                {
                    // Each crash report carries the current user's id, never the token, or a
                    // placeholder when nobody is logged in.
                    ErrorAttachmentLog text_attachment = ErrorAttachmentLog.AttachmentWithText("UserId", LoginHelper.LogInModel?.UserId.ToString() ?? "Not logged in");

                    ErrorAttachmentLog[] attachments = { text_attachment };
                    return attachments;
                };

                AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
                LoginHelper.LoginDetailChanged += (userdetails) =>
                {
                    // Runs on every login change, so the UserId property always reflects the latest
                    // user.
                    AppCenter.SetCustomProperties(new CustomProperties().Clear("UserId"));
                    AppCenter.SetCustomProperties(new CustomProperties().Set("UserId", userdetails?.UserId.ToString() ?? "Not logged in"));
                };
                Application.Current.PageAppearing += (s, e) =>
                {
                    try
                    {
                        var pageName = e.GetType().Name;
                        // Container pages are skipped so that only content pages are counted. e is
                        // the appearing page, so the event name is that page's class name.
                        if (pageName.Equals("NavigationPage") || pageName.Equals("DrawerPageMaster") || pageName.Equals("DrawerPage"))
                            return;
                        TrackEvent(pageName);
                    }
                    catch (Exception exception)
                    {
                        // An error while tracking a page is reported rather than allowed to escape
                        // the appearing event.
                        exception.TrackError();
                    }
                };
            }
        }
        /// <summary>
        /// The caller attributes are filled in at each call site, so the report names where the
        /// exception was caught, not where it was thrown.
        /// </summary>
        public static void TrackError(this Exception ee, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = -1)
        {
            Crashes.TrackError(ee, new System.Collections.Generic.Dictionary<string, string>() {
                { "memberName", memberName },
                { "filePath", filePath },
                { "lineNumber", lineNumber.ToString() },
            });
        }
        /// <summary>
        /// Sends the caller's properties as given, without the call-site details.
        /// </summary>
        public static void TrackError(this Exception ee, System.Collections.Generic.IDictionary<string, string> keyValuePairs)
        {
            Crashes.TrackError(ee, keyValuePairs);
        }
        /// <summary>
        /// When no properties are given, null is passed straight through.
        /// </summary>
        public static void TrackEvent(string eventKey, System.Collections.Generic.IDictionary<string, string> keyValuePairs = null)
        {
            Analytics.TrackEvent(eventKey, keyValuePairs);
        }

    }

}
