// Stand-in for Xamarin.Essentials Connectivity: network access from this machine, unless the host sets it
// (`network on|off`) through SetNetworkAccess, which raises ConnectivityChanged as a phone does.
using System;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess? hostAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess =>
            hostAccess ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None);

        // Host hook: from now on the phone has this network access; a change is announced.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            var before = NetworkAccess;
            hostAccess = access;
            if (before != access)
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
