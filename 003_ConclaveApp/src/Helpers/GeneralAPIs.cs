/*
 * Ties app tasks to login state and the server: the static constructor forwards each login change
 * to a notification subscription, FunctionToCallWhenUserLoggedIn runs or schedules callbacks by
 * ActionType, and instance methods register the push token, send device details, fetch the chat
 * wallpaper and apply chat font sizes. DownloadFileAsync feeds a stream download into FileZipper
 * to replace the asset folder, then calls a completion callback.
 */
using ConclaveApp.CommonUtilities;
using ConclaveApp.Interfaces;
using ConclaveApp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    public class GeneralAPIs
    {
        static readonly Dictionary<string, Action> ActionToRunOnLoginOrAppStart;

        static GeneralAPIs()
        {
            ActionToRunOnLoginOrAppStart = new Dictionary<string, Action>();
            // Passes true when login details are present and false when they are null; any error
            // from the call is ignored.
            LoginHelper.LoginDetailChanged += (loginDetails) =>
            {
                var isloggedIn = loginDetails != null;
                try
                {
                    DependencyService.Get<ISubscribeNotification>()?.ManageSubscribe("loogedIn", isloggedIn);
                }
                catch (Exception)
                {
                }
            };
        }


        /// <summary>
        /// With the user logged in, Run calls the action now and again after every later login,
        /// RunOnetime only calls it now, RunOnlyAfterUserLoggedIn waits for the next login, and
        /// RunOnLoginChanged runs on every change, logout included, without a try/catch. Handlers
        /// are never removed, so repeated calls add up.
        /// </summary>
        public static void FunctionToCallWhenUserLoggedIn(Action action, ActionType actionType = ActionType.Run)
        {
            if (action is null)
            {
                return;
            }
            if (actionType is ActionType.RunOnLoginChanged)
            {
                LoginHelper.LoginDetailChanged += (_) => action();
                return;
            }
            if (LoginHelper.IsUserLoggedIn)
            {
                if (actionType is ActionType.RunOnetime or ActionType.Run)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        e.TrackError();
                    }
                }
            }
            if (actionType is ActionType.Run or ActionType.RunOnlyAfterUserLoggedIn)
            {
                LoginHelper.LoginDetailChanged += (loginDetails) =>
                {
                    try
                    {
                        if (loginDetails != null)
                        {
                            action();
                        }
                    }
                    catch (Exception e)
                    {
                        e.TrackError();
                    }
                };
            }
        }

        public void FirebaseTokenRegistration(string Token)
        {
            var deviceId = GeneralMethods.GetDeviceId();
            // The post is started but not awaited, so the method returns before the server
            // replies; any platform other than Android is reported as IOS.
            NewClient.PostDataAsync<object, object>(new
            {
                DeviceType = Device.RuntimePlatform == "Android" ? "Android" : "IOS",
                FirebaseToken = Token,
                DeviceId = deviceId
            }, "PushNotification/Register");
        }
        public void InsertDeviceDetail()
        {
            BusinessLogic.ApiCalls.InsertDeviceDetails(new DeviceDetailHelper().DeviceDetail());
        }
        public void GetDefaultImage()
        {
            // Fetches only when no wallpaper is stored, blocking the caller on the request; a
            // reply that is not an absolute URI is stored as null.
            if (string.IsNullOrEmpty(Settings.BackgroundImage))
            {
                var backgroundLink = NewClient.GetDataAsync<string>("Chat/GetWallpaperChat").GetAwaiter().GetResult();
                if (Uri.TryCreate(backgroundLink, UriKind.Absolute, out var _))
                {
                    Settings.BackgroundImage = backgroundLink;
                }
                else
                {
                    Settings.BackgroundImage = null;
                }
            }
        }
        public void SetDefaultFontSize()
        {
            // Resources are set on the main thread; a setting that does not parse as a double
            // falls back to 14, so "18" gives 18.0 and "" gives 14.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (double.TryParse(Settings.FontSizeForMessage, out var msgSize))
                {
                    Application.Current.Resources["DynamicChatFont"] = msgSize;
                }
                else
                {
                    Application.Current.Resources["DynamicChatFont"] = 14d;
                }
                if (double.TryParse(Settings.FontSizeForTime, out var timeSize))
                {
                    Application.Current.Resources["DynamicTimeFont"] = timeSize;
                }
                else
                {
                    Application.Current.Resources["DynamicTimeFont"] = 14d;
                }
            });

        }
        internal static Task<Images> ChangedAssestDateTimeWithLink(double Density)
        {
            // Density is put into the query string as is, so 2.0 becomes Density=2.
            return NewClient.GetDataAsync<Images>($"Common/GetImages?Density={Density}");
        }
        internal static Task DownloadFileAsync(string link, IProgress<string> progressReport, Action<bool> onCompletion)
        {
            var task = FileZipper.UnZipFileAsync(NewClient.GetStreamAsync(link), CommonData.AssetFolderFullName, progressReport);

            if (onCompletion != null)
            {
                // OnlyOnRanToCompletion means onCompletion runs only after a successful extract
                // and always gets true; the returned task is the extract itself, not this
                // continuation.
                task.ContinueWith((_) =>
                {
                    onCompletion(true);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            return task;
        }


        public enum ActionType
        {
            RunOnetime,
            RunOnlyAfterUserLoggedIn,
            Run,
            RunOnLoginChanged
        }
    }
}
