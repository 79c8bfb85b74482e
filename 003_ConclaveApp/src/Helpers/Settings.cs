using System;
using Xamarin.Essentials;

namespace ConclaveApp.Helpers
{
    /// <summary>
    /// Plain app settings kept in the device preferences.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// When the asset zip was last taken; MinValue until the first download.
        /// </summary>
        public static DateTime DownloadAssestDate
        {
            get => Preferences.Get(nameof(DownloadAssestDate), DateTime.MinValue);
            set => Preferences.Set(nameof(DownloadAssestDate), value);
        }

        /// <summary>
        /// The chat wallpaper link; null when none is chosen.
        /// </summary>
        public static string BackgroundImage
        {
            get => Preferences.Get(nameof(BackgroundImage), null);
            set
            {
                if (value == null)
                    Preferences.Remove(nameof(BackgroundImage));
                else
                    Preferences.Set(nameof(BackgroundImage), value);
            }
        }

        public static string FontSizeForMessage
        {
            get => Preferences.Get(nameof(FontSizeForMessage), null);
            set => Preferences.Set(nameof(FontSizeForMessage), value);
        }

        public static string FontSizeForTime
        {
            get => Preferences.Get(nameof(FontSizeForTime), null);
            set => Preferences.Set(nameof(FontSizeForTime), value);
        }
    }
}
