// Stand-in for Xamarin.Essentials PhoneDialer, Map, Email and Browser: the phone's apps are not here, so
// each action is printed as `[device] <action> <argument>` for the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Console.WriteLine("[device] dial " + number);
        }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude)
        {
            Console.WriteLine("[device] map " + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[device] mail " + string.Join(",", message.To));
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        // Only an absolute address opens (a bad one throws, as on the phone).
        public static Task OpenAsync(string uri)
        {
            new Uri(uri, UriKind.Absolute);
            Console.WriteLine("[device] browser " + uri);
            return Task.CompletedTask;
        }
    }
}
