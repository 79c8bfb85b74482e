// Stand-in for Xamarin.Essentials AppInfo and VersionTracking: the app version is 1.0.0, build 1;
// the versions seen are kept in <LocalApplicationData>/.essentials.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString { get; } = "1.0.0";
        public static Version Version => new Version(VersionString);
        public static string BuildString { get; } = "1";
    }

    public static class VersionTracking
    {
        static readonly JsonStore store = new JsonStore("versiontracking.json");
        static readonly object trackLock = new object();

        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
        public static string FirstInstalledVersion => Versions().First();

        // The version run before the current one; null on the first version installed.
        public static string PreviousVersion
        {
            get
            {
                var versions = Versions();
                var current = versions.IndexOf(CurrentVersion);
                return current > 0 ? versions[current - 1] : null;
            }
        }

        // Every version run so far, oldest first; the current one is added when first seen.
        static List<string> Versions()
        {
            lock (trackLock)
            {
                var versions = (store.Get("versions") ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!versions.Contains(CurrentVersion))
                {
                    versions.Add(CurrentVersion);
                    store.Set("versions", string.Join("|", versions));
                }
                return versions;
            }
        }
    }
}
