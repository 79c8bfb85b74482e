/*
 * Holds compile-time constants: the base address for API calls, an App Center key for each
 * platform, and a testing flag set to false.
 */
namespace ConclaveApp.CommonUtilities
{
    internal static class Config
    {
        public const string ConnectionString = "https://api.conclave.example/";

        public const string AppCenterConnectionDroid = "<APPCENTER_ANDROID_APP_SECRET>";
        public const string AppCenterConnectioniOS = "<APPCENTER_IOS_APP_SECRET>";
        public const bool IsForTesting = false;
    }
}
