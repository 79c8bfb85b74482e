namespace ConclaveApp.CommonUtilities
{
    internal static class Config
    {
        // The API base address; the environment variable CONCLAVE_API_URL overrides it.
        public static readonly string ConnectionString = System.Environment.GetEnvironmentVariable("CONCLAVE_API_URL") ?? "https://api.conclave.example/";

        public const string AppCenterConnectionDroid = "<APPCENTER_ANDROID_APP_SECRET>";
        public const string AppCenterConnectioniOS = "<APPCENTER_IOS_APP_SECRET>";
        public const bool IsForTesting = false;
    }
}
