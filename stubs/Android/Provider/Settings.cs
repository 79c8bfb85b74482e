// Stand-in for Android.Provider.Settings.Secure: the device's ANDROID_ID, stable for this machine
// and user.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                // Only android_id is answered here, as 16 hex digits from a hash of machine and
                // user name; Android looks up any secure setting.
                if (name != AndroidId)
                    return null;
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(System.Environment.MachineName + "/" + System.Environment.UserName));
                    return string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
                }
            }
        }
    }
}

namespace Android.Content
{
    public class ContentResolver
    {
    }
}
