/*
 * Shared helpers for a Xamarin.Forms app. Init runs the app-version check once at startup and
 * hooks the asset check to App.OnResumeChanged, and GetAppInitTask runs auto login and the server
 * styling side by side. Server colours replace the matching keys in Application.Current.Resources,
 * which is the state the style code and the iOS tab bar share. Asset downloads go through one
 * shared TaskCompletionSource, so overlapping callers wait on a single run. The remaining helpers
 * cover permission-gated pickers that return bytes or Base64 with a file name, "no records"
 * placeholders for ListView, mapping notification types to pages, and small extensions.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.Chat;
using ConclaveApp.Chat.Models;
using ConclaveApp.Chat.Views;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.CustomRenderers.CustomCheckBox;
using ConclaveApp.CustomRenderers.CustomRadioButtonSample.Helper;
using ConclaveApp.Interfaces;
using ConclaveApp.LiveCast.Views;
using ConclaveApp.LiveWall;
using ConclaveApp.Models;
using ConclaveApp.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ElraLix.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = Xamarin.Essentials.Location;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ConclaveApp.Helpers
{
    public static class GeneralMethods
    {
        /// <summary>
        /// Alert text used by OpenForAttachment and OpenGallery when the storage permission is
        /// refused.
        /// </summary>
        private const string StoragePermission = "Storage permission is required to access files";

        /// <summary>
        /// Expression-bodied, so InternetConnectivity is read again on every access rather than
        /// cached here.
        /// </summary>
        public static bool IsNetworkConnected => InternetConnectivity.IsNetworkConnected;

        /// <summary>
        /// Must run before any resume event. The version check is called directly, and its defaults
        /// (sender null, IsResume true) make it act as if resumed. ImagesExtensions gets a
        /// delegate, so the asset folder name is read each time it is needed.
        /// </summary>
        public static void Init()
        {
            SetupAppVersionCheck();
            App.OnResumeChanged += SetupAssetCheck;
            ImagesExtensions.GetFolderName = () => CommonData.AssetFolderFullName;
        }

        /// <summary>
        /// Both tasks start at once. The returned task completes when both have finished and faults
        /// if either one faults.
        /// </summary>
        public static Task GetAppInitTask() => Task.WhenAll(LoginHelper.AutoLogInAsync(), SetupStylesAsync());

        /// <summary>
        /// A null or empty string gives defaultColor. Anything else goes straight to Color.FromHex,
        /// so "#FF0000" gives red.
        /// </summary>
        public static Color TryConvertFromHex(this string hex, Color defaultColor)
        {
            if (string.IsNullOrEmpty(hex))
                return defaultColor;
            else
                return Color.FromHex(hex);
        }

        /// <summary>
        /// Fetches the event's styles from the server; a null reply leaves the XAML defaults in
        /// place. The resource writes are marshalled to the main thread. An exception partway
        /// through skips the remaining keys, which keep their old values, and is tracked.
        /// </summary>
        private static async Task SetupStylesAsync()
        {
            var customStyles = await BusinessLogic.ApiCalls.GetCustomStyles(CommonData.EventId).ConfigureAwait(false);
            if (customStyles == null)
                return;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // Each lambda returns the old value when the server field is empty. Only
                    // colours the server sends replace the defaults: MainColor "#336699" replaces
                    // the resource, while "" keeps it.
                    ModifyStyle("MainColor", (old) => !string.IsNullOrEmpty(customStyles.MainColor) ? Color.FromHex(customStyles.MainColor) : old);
                    ModifyStyle("TitleColor", (old) => !string.IsNullOrEmpty(customStyles.TitleColor) ? Color.FromHex(customStyles.TitleColor) : old);
                    ModifyStyle("ButtonColor", (old) => !string.IsNullOrEmpty(customStyles.ButtonColor) ? Color.FromHex(customStyles.ButtonColor) : old);
                    ModifyStyle("ButtonTextColor", (old) => !string.IsNullOrEmpty(customStyles.ButtonTextColor) ? Color.FromHex(customStyles.ButtonTextColor) : old);
                    ModifyStyle("MediumMainColor", (old) => !string.IsNullOrEmpty(customStyles.MediumMainColor) ? Color.FromHex(customStyles.MediumMainColor) : old);
                    ModifyStyle("LightMainColor", (old) => !string.IsNullOrEmpty(customStyles.LightMainColor) ? Color.FromHex(customStyles.LightMainColor) : old);
                    ModifyStyle("LandingTextColor", (old) => !string.IsNullOrEmpty(customStyles.LandingPageTextColor) ? Color.FromHex(customStyles.LandingPageTextColor) : old);
                    ModifyStyle("LandingBannerColor", (old) => !string.IsNullOrEmpty(customStyles.LandingPageBannerColor) ? Color.FromHex(customStyles.LandingPageBannerColor) : old);
                    ModifyStyle("LandingBackGroundColor", (old) => !string.IsNullOrEmpty(customStyles.LandingPageBackGroundColor) ? Color.FromHex(customStyles.LandingPageBackGroundColor) : old);

                    // On iOS the tab bar colours are pushed through the platform service. They are
                    // read back from the resources after the updates above, so they carry the
                    // server colour when one was sent and the default otherwise.
                    if (Device.RuntimePlatform == Device.iOS)
                        DependencyService.Get<ISetCustomStyles>()
                            .SetTabBarBackgroundColor((Color)Application.Current.Resources["MainColor"],
                                                        (Color)Application.Current.Resources["LightMainColor"]);
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the resource under index, passes it to the delegate and stores the result. A null
        /// result writes the old value back, so the entry is never cleared.
        /// </summary>
        internal static void ModifyStyle(string index, Func<object, object> GetNewValue)
        {
            var oldValue = Application.Current.Resources[index];
            Application.Current.Resources[index] = GetNewValue(oldValue) ?? oldValue;
        }

        /// <summary>
        /// An async void event handler, so every exception must be caught here: none can reach the
        /// event raiser. Only resume notifications trigger a check, and no progress reporter is
        /// passed.
        /// </summary>
        private static async void SetupAssetCheck(object sender, bool IsResume)
        {
            try
            {
                if (IsResume)
                {
                    // Unsubscribes for the length of the download so another resume during it does
                    // not start a second check, then subscribes again, even when the check threw.
                    App.OnResumeChanged -= SetupAssetCheck;
                    await DownloadAssetAsync(null);
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            finally
            {
                if (IsResume)
                    App.OnResumeChanged += SetupAssetCheck;
            }
        }

        /// <summary>
        /// Checks the server's version against the running app. When there is no newer version, it
        /// keeps exactly one resume subscription so the check repeats on every resume. When a newer
        /// one exists, it stops checking and shows the NewVersionAvailable prompt, and for
        /// mandatory updates it keeps showing that prompt from page events.
        /// </summary>
        private static async void SetupAppVersionCheck(object sender = null, bool IsResume = true)
        {
            try
            {
                if (IsResume)
                {
                    var versionDetails = await BusinessLogic.ApiCalls.GetAppVersion(Device.RuntimePlatform).ConfigureAwait(false);

                    Version currentVersion = AppInfo.Version;
                    // A CompareTo result of 0 or 1 means the app is the same as or newer than the
                    // server version. Example: running 1.2 against server 1.3 gives -1, so the
                    // code falls through to the prompt. A missing RealVersion is treated like "up
                    // to date".
                    if (versionDetails?.RealVersion == null || currentVersion.CompareTo(versionDetails.RealVersion) > -1)
                    {
                        // Removing before adding keeps a single subscription, both on the first
                        // call from Init (nothing to remove) and on a call raised by a resume (the
                        // one already there).
                        App.OnResumeChanged -= SetupAppVersionCheck;
                        App.OnResumeChanged += SetupAppVersionCheck;
                        return;
                    }

                    // Once an update is found, later resumes no longer re-check; from here the
                    // prompt is driven by the handlers below.
                    App.OnResumeChanged -= SetupAppVersionCheck;

                    // For a mandatory update, any page disappearing pops all popups off the
                    // current page. These handlers are never removed, so they last for the rest of
                    // the app's life.
                    if (versionDetails.IsMandatory)
                        Application.Current.PageDisappearing += async (object s, Page e) => await DrawerPage.GetCurrentPage().Navigation.PopAllPopupAsync().ConfigureAwait(false);


                    // The factory builds a new prompt instance for this push.
                    ShowPageInPopupIfPossible(DrawerPage.GetCurrentPage(), () => new NewVersionAvailable(versionDetails));
                    // Blocks the current thread for 300 ms before the PageAppearing handler is
                    // attached. The push queued above runs on the main thread independently of
                    // this wait.
                    Task.Delay(300).Wait();

                    // For a mandatory update, each later page that appears shows the prompt again.
                    // Paired with the PageDisappearing handler, navigating away clears the prompt
                    // and the next page brings it back.
                    if (versionDetails.IsMandatory)
                        Application.Current.PageAppearing += (s, e) =>
                        {
                            // Container pages and the prompt itself are skipped. Without this, the
                            // prompt's own appearance would push another copy of itself. So are pages
                            // other than the one on top (the drawer's menu, popups) and a prompt still
                            // shown, so one prompt is on screen, not one more per page.
                            if (e is NavigationPage || e is NewVersionAvailable || e is MasterDetailPage
                                || e != DrawerPage.GetCurrentPage() || PopupNavigation.PopupStack.OfType<NewVersionAvailable>().Any())
                                return;

                            // A fresh prompt is created for each push, all sharing the same
                            // versionDetails.
                            ShowPageInPopupIfPossible(DrawerPage.GetCurrentPage(), () => new NewVersionAvailable(versionDetails));
                        };
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }

        /// <summary>
        /// The factory runs on the calling thread; only the push is queued to the main thread.
        /// Because the caller does not await the push, failures are tracked instead of thrown.
        /// </summary>
        internal static void ShowPageInPopupIfPossible(Page _currentPage, Func<PopupPage> GetInsertPage)
        {
            var insertPage = GetInsertPage();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Without a page yet (a check answered before the first page was set) the
                    // current page is taken when the push runs.
                    await (_currentPage ?? DrawerPage.GetCurrentPage()).Navigation.PushPopupAsync(insertPage).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
            });
        }


        /// <summary>
        /// UriKind.RelativeOrAbsolute accepts relative text too, so this mainly rejects null and
        /// malformed strings. On Android the file is handed to the platform IDownloader after the
        /// storage permission is granted; other platforms open the URI externally.
        /// </summary>
        public static async Task DownloadFileUsingNative(string link, string fileName = null)
        {
            if (!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                AlertMessages.ShowAlertFromTask("Link is not valid.");
                return;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                if (await PermissionChecker(Permission.Storage, "Permission is required to download the file.") == false)
                    return;

                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.GetFileName(link);
                    if (string.IsNullOrEmpty(fileName))
                        fileName = Path.GetRandomFileName();
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // If no IDownloader is registered, Get yields null and nothing is downloaded
                    // or reported.
                    DependencyService.Get<IDownloader>()?.DownloadFile(link, fileName);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => Device.OpenUri(uri));
            }
        }

        /// <summary>
        /// Moves every view into the named visual state. A null list does nothing.
        /// </summary>
        public static void ChangeState(this List<View> childrens, string state)
        {
            if (childrens == null)
                return;

            childrens.ForEach(x => VisualStateManager.GoToState(x, state));
        }

        /// <summary>
        /// Checks first and only requests when the permission is not already granted, so a granted
        /// permission shows no dialog. A refusal shows MessageIfDenied and returns false. An
        /// exception also returns false, but is only tracked and shows no alert.
        /// </summary>
        public static async Task<bool> PermissionChecker(Permission permission, string MessageIfDenied)
        {
            try
            {
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
                {
                    if ((await CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { permission }))[permission] != PermissionStatus.Granted)
                    {
                        AlertMessages.ShowAlertFromTask(MessageIfDenied);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
                return false;
            }
        }


        /// <summary>
        /// A null or empty list shows the placeholder in the footer, while items clear the footer.
        /// This sets Footer directly, so call it on the main thread; the variant below handles
        /// other threads.
        /// </summary>
        public static void ApplyNoRecord<T>(this IList<T> list, ListView MainList, string Source = "NoRecord.png", string Text = "No Records Found")
            where T : class
        {
            if (list == null || !list.Any())
            {
                CreateHeaderOrFooterStack(MainList, Source, Text);
            }
            else
            {
                MainList.Footer = null;
            }
        }

        /// <summary>
        /// The same rule as ApplyNoRecord, with the default image and text. The footer change is
        /// queued to the main thread, so it is safe to call from background work.
        /// </summary>
        public static void ApplyNoRecordFromAnotherThread<T>(this IList<T> list, ListView MainList)
           where T : class
        {
            if (list == null || !list.Any())
            {
                CreateHeaderOrFooterStackFromBackGroundThread(MainList);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        MainList.Footer = null;
                    }
                    catch (Exception e)
                    {
                        AppCenterMethods.TrackError(e);
                    }
                });
            }
        }


        /// <summary>
        /// This Extension for listview and It is used to show no record image.
        /// </summary>
        public static void ApplyNoRecord(this ListView MainList, bool OnFooter = true, Action<bool> OnAddingNoRecord = null)
        {
            // Tests for at least one item by starting an enumeration of ItemsSource. A null source
            // counts as empty, because null != true. Example: an empty ObservableCollection gives
            // MoveNext false, so result is true. The callback learns the result before the header
            // or footer changes.
            bool result = MainList.ItemsSource?.GetEnumerator().MoveNext() != true;
            OnAddingNoRecord?.Invoke(result);
            if (result)
            {
                CreateHeaderOrFooterStack(MainList, OnFooter: OnFooter);
            }
            else
            {
                MainList.Footer = null;
            }
        }

        /// <summary>
        /// Builds an 80×80 image above a centred label with a 20-unit top margin. A null list view
        /// is ignored. With OnFooter false the view goes into Header and the Footer is left as it
        /// was.
        /// </summary>
        public static void CreateHeaderOrFooterStack(ListView sender, string Source = "NoRecord.png", string Text = "No Records Found", bool OnFooter = true)
        {
            if (sender == null)
                return;

            var MainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                        HorizontalOptions= LayoutOptions.Center
                    }
                }
            };

            if (OnFooter == true)
            {
                sender.Footer = MainStack;
            }
            else
            {
                sender.Header = MainStack;
            }
        }

        /// <summary>
        /// The same placeholder layout, returned as a view for hosts other than a ListView header
        /// or footer.
        /// </summary>
        public static View GetNoRecordView(string Source = "NoRecord.png", string Text = "No Records Found")
        {
            return new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage
                    {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                        HorizontalOptions=LayoutOptions.Center
                    }
                }
            };
        }

        /// <summary>
        /// The placeholder view is built on the calling thread; only its assignment to Footer or
        /// Header is queued to the main thread.
        /// </summary>
        public static void CreateHeaderOrFooterStackFromBackGroundThread(ListView sender, string Source = "NoRecord.png", string Text = "No Records Found", bool OnFooter = true)
        {
            if (sender == null)
                return;

            var MainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                        HorizontalOptions= LayoutOptions.Center
                    }
                }
            };

            Device.BeginInvokeOnMainThread(() =>
            {
                if (OnFooter == true)
                {
                    sender.Footer = MainStack;
                }
                else
                {
                    sender.Header = MainStack;
                }
            });
        }

        #region PlaySound

        /// <summary>
        /// Each call loads the sound into the shared player, replacing whatever it held, and then
        /// plays it.
        /// </summary>
        public static void PlayLikeSound()
        {
            var player = CrossSimpleAudioPlayer.Current;
            player.Load("ButtonPress.wav");
            player.Play();
        }

        #endregion PlaySound

        #region OpenForAttachment

        /// <summary>
        /// Returns (file name, Base64 of the whole file). It returns null when the permission is
        /// refused, when picking is cancelled, or on an error; an error also shows the generic
        /// alert. Base64 makes the string about 4/3 the size of the file.
        /// </summary>
        public static async Task<Tuple<string, string>> OpenForAttachment()
        {
            try
            {
                if (await PermissionChecker(Permission.Storage, StoragePermission) == false)
                    return null;
                var Result = await CrossFilePicker.Current.PickFile(null);
                if (Result == null)
                    return null;
                var extension = Path.GetExtension(Result.FilePath)?.ToLower();
                return new Tuple<string, string>(Result.FileName, Convert.ToBase64String(Result.DataArray));
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            return null;
        }

        /// <summary>
        /// Blocks a pool thread on the download and returns (Base64, name). The name is second
        /// here, the reverse of OpenForAttachment. Any failure, including the AggregateException
        /// from Result, yields null instead of an exception.
        /// </summary>
        public static Task<Tuple<string, string>> LinkToGetStringyASync(string uri, string name)
        {
            return Task.Run(() =>
            {
                try
                {
                    using var client = new HttpClient();
                    return new Tuple<string, string>(Convert.ToBase64String(client.GetByteArrayAsync(uri).Result), name);
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// Same pattern as above, returning the raw bytes, or null on any failure.
        /// </summary>
        public static Task<byte[]> LinkToGetbyteArrayASync(string uri)
        {
            return Task.Run(() =>
            {
                try
                {
                    using var client = new HttpClient();
                    return client.GetByteArrayAsync(uri).Result;
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }
        #endregion OpenForAttachment


        #region GetLocation

        /// <summary>
        /// Reuses the last known fix unless it is missing or more than 30 minutes old; a
        /// 45-minute-old fix triggers a fresh lowest-accuracy request. Returns the locality of the
        /// first placemark, or null when there is none. Any failure shows an alert and returns
        /// null.
        /// </summary>
        public static async Task<string> GetLocation()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);

                if (location == null || location.Timestamp.LocalDateTime < DateTime.Now.AddMinutes(-30))
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Lowest)).ConfigureAwait(false);
                    if (location == null)
                        throw new Exception("GeoLocator Exception");
                }

                return (await Geocoding.GetPlacemarksAsync(location).ConfigureAwait(false))?.FirstOrDefault()?.Locality;
            }
            catch (Exception e)
            {
                AlertMessages.ShowAlertFromTask("Unable to get the location.");
                AppCenterMethods.TrackError(e);
            }

            return null;
        }

        #endregion GetLocation

        #region OpenGallery

        /// <summary>
        /// Initialises the media plugin, checks that picking is supported, then asks for storage.
        /// The picked photo is scaled so its longer side is at most 1000 px, and metadata is
        /// dropped. It returns (bytes, file name), or null on refusal, cancellation or error.
        /// </summary>
        public static async Task<Tuple<byte[], string>> OpenGallery()
        {
            try
            {
                if (await CrossMedia.Current.Initialize())
                {
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        AlertMessages.ShowAlert("Gallery not available");
                        return null;
                    }

                    if (await PermissionChecker(Permission.Storage, StoragePermission) == false)
                        return null;

                    
                    var result = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        MaxWidthHeight = 1000,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        SaveMetaData = false
                    });


                    if (result == null)
                        return null;

                    //Get the byte array from the filebyte picked.
                    MemoryStream ms = new MemoryStream();
                    // The decision is made on the extension alone. "IMG_1.GIF" matches, so its
                    // bytes are read straight from disk; every other type uses the plugin's
                    // resized stream.
                    if (Path.GetExtension(result.Path).ToLower().Equals(".gif", StringComparison.OrdinalIgnoreCase))
                        //Copy gif file as is I.e. without Compressing.
                        await new System.IO.FileInfo(result.Path)?.OpenRead().CopyToAsync(ms);
                    else
                        await result.GetStream().CopyToAsync(ms);

                    // ToArray copies the buffer, so resultBytes stays valid after the stream is
                    // disposed.
                    var resultBytes = ms.ToArray();
                    ms.Dispose();
                    return new Tuple<byte[], string>(resultBytes, Path.GetFileName(result.Path));
                }
                else
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            return null;
        }
        #endregion OpenGallery


        #region OpenCamera

        /// <summary>
        /// Takes a photo that is saved to the album, with cropping allowed, the same 1000 px bound
        /// and no metadata. It returns (bytes, file name), or null when cancelled, unavailable or
        /// failing.
        /// </summary>
        public static async Task<Tuple<byte[], string>> OpenCamera()
        {
            try
            {
                if (await CrossMedia.Current.Initialize())
                {
                    // Gives up when there is no camera or no photo support.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        AlertMessages.ShowAlert("Camera is not available");
                        return null;
                    }

                    var result = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        SaveToAlbum = true,
                        AllowCropping = true,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 1000,
                        SaveMetaData = false
                    });

                    if (result == null)
                        return null;

                    //Get the byte array from the file.
                    MemoryStream ms = new MemoryStream();
                    result.GetStream().CopyTo(ms);
                    return new Tuple<byte[], string>(ms.ToArray(), Path.GetFileName(result.Path));
                }
                else
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            catch (MediaPermissionException)
            {
                // Only iOS gets an alert and a jump to the app's settings after a media permission
                // refusal; other platforms return null silently.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Please allow all the permissions in the settings", "Okay");
                    CrossPermissions.Current.OpenAppSettings();
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            return null;
        }

        #endregion OpenCamera

        #region AnimateView
        /// <summary>
        /// On iOS visibility flips at once. Elsewhere the view fades over 250 ms. When hiding,
        /// IsVisible is set false only after the fade, marshalled to the main thread because
        /// ContinueWith may run elsewhere. When showing, opacity is zeroed before the view becomes
        /// visible, so it fades in from transparent.
        /// </summary>
        public static void HideOrShowTheView(this View view)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                view.IsVisible = !view.IsVisible;
            }
            else
            {
                if (view.IsVisible)
                {
                    view.FadeTo(0, 250, Easing.SpringIn)
                    .ContinueWith((t) =>
                    {
                        Device.BeginInvokeOnMainThread(() => view.IsVisible = false);
                    });
                }
                else
                {
                    view.Opacity = 0;
                    view.IsVisible = true;
                    view.FadeTo(1, 250, Easing.SpringOut);
                }
            }
        }
        #endregion AnimateView

        #region AnimateView
        /// <summary>
        /// Scales the view to 1.25 over 300 ms, then back to 1 over another 300 ms. A sender that
        /// is not a View is ignored.
        /// </summary>
        public static void AnimateView(Object sender)
        {
            var view = sender as View;
            view?.ScaleTo(1.25, 300, Easing.Linear).ContinueWith(t => view?.ScaleTo(1, 300, Easing.Linear));
        }
        #endregion AnimateView

        #region NotificationConditions
        /// <summary>
        /// Matching ignores case: "Chat" and "GroupChat" map to Chat, "cast" to LiveCast, and
        /// anything else to Notifications. type must not be null, because ToLower is called on it.
        /// </summary>
        public static MenuItemType NotificationConditions(string type)
        {
            var typeInLower = type.ToLower();
            switch (typeInLower)
            {
                case "chat":
                case "groupchat":
                    {
                        return MenuItemType.Chat;
                    }

                case "cast":
                    {
                        return MenuItemType.LiveCast;
                    }

                default:
                    break;
            }

            return MenuItemType.Notifications;
        }

        /// <summary>
        /// Returns the target page type together with a factory, so a caller can compare types
        /// before building a page. The type is trimmed and lower-cased; null parameters or a null
        /// type fall through to the Notifications page. Group chat differs from chat only by the
        /// final true argument.
        /// </summary>
        public static (Type, Func<NavigationPage>) NavigationConditions(NotificationParameters notificationParameters, string Title = null)
        {
            switch (notificationParameters?.Type?.Trim().ToLower())
            {
                case "chat":
                    {
                        return (typeof(ConversationPage), () =>
                        {
                            return new NavigationPage(new ConversationPage(Title, "", notificationParameters.GroupId));
                        });
                    }
                case "groupchat":
                    {
                        return (typeof(ConversationPage), () =>
                        {
                            return new NavigationPage(new ConversationPage(Title, "", notificationParameters.GroupId, true));
                        });
                    }
                case "wallcomment":
                    {
                        // Both Id and GroupId must parse as ints, with GroupId used as the comment
                        // id. Otherwise the break falls through to the Notifications page.
                        if (int.TryParse(notificationParameters.Id, out var actualId) && int.TryParse(notificationParameters.GroupId, out var actualCommentId))
                            return (typeof(DetailPage), () =>
                            new NavigationPage(new DetailPage(actualId, actualCommentId)));
                        break;
                    }

                case "cast":
                    {
                        // A numeric Id opens that cast directly: Id "12" gives
                        // FullWebViewPage(12). Anything else, such as "abc", opens the
                        // LiveCastPage list.
                        if (int.TryParse(notificationParameters.Id, out var actualCastId))
                            return (typeof(FullWebViewPage), () =>
                            new NavigationPage(new FullWebViewPage(actualCastId)));

                        return
                            (typeof(LiveCastPage), () =>
                        new NavigationPage(new LiveCastPage()));
                    }

                default:
                    break;
            }

            // The fallback looks up the Notifications menu entry and takes both its page type and
            // its page factory from the drawer.
            var menuItem = DrawerPage.GetMenuItemType(MenuItemType.Notifications);
            return
                (DrawerPage.MenuPagesMapping[menuItem.Id], () =>
           DrawerPage.GetPage(menuItem)) ;
        }

        #endregion NotificationConditions

        #region GetDeviceId

        /// <summary>
        /// Returns null when no IDeviceId implementation is registered.
        /// </summary>
        public static string GetDeviceId()
        {
            return
                DependencyService.Get<IDeviceId>()?.GetDeviceId();
        }
        #endregion GetDeviceId

        #region AddOrRemoveItem

        /// <summary>
        /// Toggles membership. Remove returns false when the item is absent, and then it is added.
        /// Example: [1,2] with 2 becomes [1]; [1,2] with 3 becomes [1,2,3]. Only the first equal
        /// item is removed.
        /// </summary>
        public static void AddOrRemoveItem<T>(this IList<T> list, T item)
        {
            if (!list.Remove(item))
                list.Add(item);
        }
        #endregion AddOrRemoveItem

        #region Call
        public static void DialPhoneNumber(this string number)
        {
            // Null or empty numbers are ignored, so the dialer is never opened blank.
            if (string.IsNullOrEmpty(number)) return;

            PhoneDialer.Open(number);
        }

        #endregion Call

        #region OpenMap
        public static Task OpenMap(double latitude, double longitude) => Map.OpenAsync(latitude, longitude);
        #endregion OpenMap

        #region Block
        /// <summary>
        /// Blocking asks for confirmation and unblocking does not. A cancelled block returns false,
        /// the unchanged state. After the call completes it returns the requested state; exceptions
        /// from the API reach the caller. The indicator is shown here but not hidden, which is left
        /// to the caller.
        /// </summary>
        public static async Task<bool> BlockUserForChatAsync(this Page page, string PersonName, string personId, bool IsBlock, View Indicator = null)
        {
            if (IsBlock)
            {
                if (await page.DisplayAlert(string.Empty, "Block " + PersonName + "? Blocked contacts will no longer be able to send you messages.", "Block", "Cancel") == false)
                    return IsBlock == false;
            }

            if (Indicator != null)
                Indicator.IsVisible = true;

            var chatBlockModel = new ChatBlockSend
            {
                BlockUser = new List<string> { personId },
                IsBlock = IsBlock
            };

            await Chat.ApiCalls.BlockOrUnBlockChat(chatBlockModel).ConfigureAwait(false);

            return IsBlock;
        }
        #endregion Block

        #region OpenEmail
        /// <summary>
        /// Fills only the recipient. The compose task is not awaited, so this returns before the
        /// composer appears.
        /// </summary>
        public static void OpenMailToSend(this string mailId)
        {
            if (string.IsNullOrEmpty(mailId))
                return;

            var message = new EmailMessage
            {
                To = new List<string> { mailId },
            };

            Email.ComposeAsync(message);
        }

        #endregion OpenEmail

        #region Navigation Stack REmove

        public static void RemovePageFromStack(this Page page)
        {
            // Removes the page from its own navigation stack.
            page.Navigation.RemovePage(page);
        }

        #endregion Navigation Stack REmove

        #region AppCenter
        /// <summary>
        /// Every event is recorded under the name "Event". Without properties, data is sent as
        /// "Message"; when properties are passed, data is not sent at all.
        /// </summary>
        public static void TrackEvent(string data, Dictionary<string, string> eventProperties = null)
        {
            if (eventProperties == null)
                eventProperties = new Dictionary<string, string> { { "Message", data } };
            Analytics.TrackEvent("Event", eventProperties);
        }
        #endregion AppCenter

        #region Checkbox

        /// <summary>
        /// Detaches the handler, sets the value, then reattaches it, so this change does not fire
        /// the handler. If the handler was not attached before, it is attached afterwards.
        /// </summary>
        public static void ChangeCheckboxWithoutRaisingEvent(this CustomRenderers.CustomCheckBox.CheckBox checkBox, EventHandler<EventArgs<bool>> @event, bool value)
        {
            checkBox.CheckedChanged -= @event;
            checkBox.Checked = value;
            checkBox.CheckedChanged += @event;
        }

        /// <summary>
        /// The same detach, set and reattach pattern for the built-in Xamarin.Forms CheckBox.
        /// </summary>
        public static void ChangeCheckboxWithoutRaisingEvent(this Xamarin.Forms.CheckBox checkbox, EventHandler<CheckedChangedEventArgs> @event, bool value)
        {
            checkbox.CheckedChanged -= @event;
            checkbox.IsChecked = value;
            checkbox.CheckedChanged += @event;
        }
        #endregion Checkbox

        #region JoiningText

        /// <summary>
        /// Joins with newlines: ["a","b"] gives "a\nb". A null or empty list returns defaultText.
        /// </summary>
        public static string StringJoin(IEnumerable<string> list, string defaultText = "")
        {
            if (list == null || !list.Any())
                return defaultText;

            return string.Join("\n", list);
        }
        #endregion JoiningText

        #region UrlEncoding

        /// <summary>
        /// Concert the string Url to the encoded path.
        /// </summary>
        public static string GetFreeSpacePath(string path)
        {
            // Trims the path, collapses runs of two or more spaces into one, then encodes each
            // space as %20. Example: "  my  file.pdf " becomes "my%20file.pdf". Other whitespace
            // is left as is, and a null path throws.
            var options = RegexOptions.None;
            var regex = new Regex("[ ]{2,}", options);
            return regex.Replace(path.Trim(), " ").Replace(" ", "%20");
        }

        #endregion UrlEncoding

        #region FileViewer
        public static bool ExtensionCheck(this string extension)
        {
            // These are case-sensitive substring tests on the whole string, so "png" and ".pdf"
            // match but ".PNG" does not.
            return extension.Contains("png") || extension.Contains("jpg") || extension.Contains("doc") || extension.Contains("pdf") || extension.Contains("docx") || extension.Contains("ppt") || extension.Contains("jpeg") || extension.Contains("pptx");
        }

        /// <summary>
        /// Only iOS encodes spaces before building the Uri. The link is then opened externally, and
        /// the method returns true once the open has been requested. A link that is not a valid
        /// absolute URI throws UriFormatException from the Uri constructor.
        /// </summary>
        public static async Task<bool> ViewAttachment(string FileLink, string FileName, string extension)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                FileLink = FileLink.Replace(" ", "%20");
            }
            Device.OpenUri(new Uri(FileLink));
            return true;
        }

        #endregion  FileViewer

        #region OpenLink
        public static void OpenLink(string url)
        {
            try
            {
                // The task is not awaited, so the catch only sees exceptions raised before
                // OpenAsync returns its task.
                Browser.OpenAsync(url);
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }
        #endregion OpenLink

        #region DownloadFile
        /// <summary>
        /// Holds the completion for the download run in progress. It is shared by every caller, so
        /// overlapping calls wait on one run instead of starting their own.
        /// </summary>
        private static TaskCompletionSource<bool> DownloadAssetTaskCompletion;
        public static async Task DownloadAssetAsync(IProgress<string> progress)
        {
            // A caller arriving during a run awaits it and returns, receiving none of that run's
            // progress reports.
            if (DownloadAssetTaskCompletion?.Task.IsCompleted == false)
            {
                await DownloadAssetTaskCompletion.Task.ConfigureAwait(false);
                return;
            }

            // The new source is stored before the first await, so callers arriving later see it
            // and wait.
            var completion = DownloadAssetTaskCompletion = new TaskCompletionSource<bool>();
            try
            {
                var density = DeviceDisplay.MainDisplayInfo.Density;
                var downloadAssetDate = Settings.DownloadAssestDate.ToUniversalTime();
                var currentDate = DateTime.Now.ToUniversalTime();
                progress?.Report("Checking any changes in assets...");
                // The server answers with a last-change time, a file count and a download link for
                // this screen density. Assets are fetched again when that change time is later
                // than the stored check time, or when the local folder's file count differs from
                // the server's (for example 40 against 42).
                var imagesFromServer = await GeneralAPIs.ChangedAssestDateTimeWithLink(density).ConfigureAwait(false);

                if (imagesFromServer == null)
                {
                    throw new Exception("ChangedAssestDateTimeWithLink return null");
                }

                //The assest is not downloaded or it is got udpated on the server.
                if (imagesFromServer.LastUpdatedDateTime.ToUniversalTime() > downloadAssetDate || FileZipper.TotalNumberFilesInFolder(CommonData.AssetFolderFullName) != imagesFromServer.FileCount)
                {
                    progress?.Report("Downloading the new assets...");
                    await GeneralAPIs.DownloadFileAsync(imagesFromServer.Link, progress, (IsDownloaded) =>
                    {
                        // This sets the stored check time to the moment captured before the
                        // request, so a server change made during the download has a later time
                        // and is picked up next check. Cached image sources are cleared only after
                        // a successful download, so images reload from the new files.
                        Settings.DownloadAssestDate = currentDate;
                        if (IsDownloaded)
                            ImagesExtensions.ClearCachedImageSources();
                    }).ConfigureAwait(false);
                    return;
                }

                // Nothing changed, so only the check time is recorded.
                Settings.DownloadAssestDate = currentDate;
            }
            finally
            {
                // Waiting callers resume normally even when this run threw; only this caller sees
                // the exception.
                completion.TrySetResult(true);
            }
        }
        #endregion DownloadFile



        #region DynamicPageWidth


        /// <summary>
        /// This will set the App width calls the App.Width property.
        /// </summary>
        /// <param name="page"></param>
        public static void SetAppWidthWithProperty(this Page page)
        {
            // The handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes.
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                // Stores the first non-zero width in App.Width, then unsubscribes, so later width
                // changes such as rotation are not tracked.
                if (e.PropertyName == VisualElement.WidthProperty.PropertyName
                   && page.Width > 0)
                {
                    App.Width = page.Width;
                    page.PropertyChanged -= handler;
                }
            };
            page.PropertyChanged += handler;
        }
        #endregion DynamicPageWidth

        #region RemoveSpecialAndWhiteSpaceCharacter

        public static string RemoveSpecialAndWhiteSpaceCharacter(this string text)
        {
            // Keeps letters and digits only: "a b-c_1!" becomes "abc1". Letters from any script
            // count. A null text throws.
            return new string(text.Where(x => char.IsLetterOrDigit(x)).ToArray());
        }
        #endregion RemoveSpecialAndWhiteSpaceCharacter

        #region GetValue

        /// <summary>
        /// A missing key yields null instead of a KeyNotFoundException; the class constraint is
        /// what allows the null return.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> data, TKey key) where TValue : class, new()
        {
            if (!data.ContainsKey(key))
                return null;

            return data[key];
        }

        /// <summary>
        /// A missing key and a value that is not a string both yield null.
        /// </summary>
        public static string GetValue(this IDictionary<string, object> data, string key)
        {
            if (!data.ContainsKey(key))
                return null;

            return data[key] as string;
        }

        /// <summary>
        /// A missing key yields null instead of throwing.
        /// </summary>
        public static string GetValue(this IDictionary<string, string> data, string key)
        {
            if (!data.ContainsKey(key))
                return null;

            return data[key];
        }

        #endregion GetValue


        #region Chat Notification Validation

        /// <summary>
        /// Runs on a pool thread: it deserialises the chat body, then sends "MessageReceived" on
        /// the main thread. An empty ContactId sends empty args, and a null body sends args with a
        /// null Message. A deserialisation error is tracked, and nothing is sent.
        /// </summary>
        private static void CreateMessage(string ContactId, string WholeBody)
        {
            Task.Run(() =>
            {

                try
                {
                    MessageNotificationArgs model = null;

                    if (string.IsNullOrEmpty(ContactId))
                        model = new MessageNotificationArgs();
                    else
                    {
                        ChatDetail message = null;
                        if (WholeBody != null)
                            message = JsonConvert.DeserializeObject<ChatDetail>(WholeBody);
                        model = new MessageNotificationArgs
                        {
                            Message = message,
                            ContactID = ContactId
                        };
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Send(model, "MessageReceived");
                    });
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
            });
        }

        /// <summary>
        /// Returns true when the visible screen takes the message: the conversation list for any
        /// contact, or the conversation with this exact contact. In every other case, empty args
        /// are still sent and false is returned. An error also returns false.
        /// </summary>
        public static bool ChatNotificationValidator(string ContactId, string WholeBody)
        {
            bool Routing;
            try
            {
                var Page = DrawerPage.GetCurrentPage();
                if (Page is ConversationMaster)
                {
                    CreateMessage(ContactId, WholeBody);
                    Routing = true;
                }
                else if (Page is ConversationPage item && item.ChatModel.ToContactId == ContactId)
                {
                    CreateMessage(ContactId, WholeBody);
                    Routing = true;
                }
                else
                {
                    CreateMessage(null, null);
                    Routing = false;
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
                Routing = false;
            }
            return Routing;
        }

        #endregion Chat Notification Validation
    }
}
