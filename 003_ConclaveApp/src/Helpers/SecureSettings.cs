using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ConclaveApp.Helpers
{
    /// <summary>
    /// Values kept in the device's secure storage (the saved login).
    /// </summary>
    public static class SecureSettings
    {
        public static Task<string> GetValue(string key) => SecureStorage.GetAsync(key);

        public static Task SaveValue(string key, string value) => SecureStorage.SetAsync(key, value);

        public static void RemoveAllData() => SecureStorage.RemoveAll();
    }
}
