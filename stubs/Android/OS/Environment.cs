// Stand-in for Android.OS.Environment: the public folder names (under the app's data folder here).
namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}
