// Stand-in for the event API's account and device records: login status per user (Account/UpdateLoginStatus),
// password reset requests (Account/ForgetPassword), device details per user (Common/InsertDeviceDetails) and
// push tokens with their device (PushNotification/Register). In memory, one log per server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EventServer.Models.Core;

namespace EventServer
{
    public class AccountLog
    {
        public class PasswordRequest
        {
            public int RegId { get; set; }
            public string Email { get; set; }
            public DateTime Time { get; set; }
        }

        public class PushToken
        {
            public string FirebaseToken { get; set; }
            public string DeviceId { get; set; }
            public string DeviceType { get; set; }
            // The user whose Token header came with the registration, if any.
            public int? UserId { get; set; }
            public DateTime Time { get; set; }
        }

        private static readonly ConditionalWeakTable<DataStore, AccountLog> all = new ConditionalWeakTable<DataStore, AccountLog>();

        private readonly object sync = new object();
        private readonly Dictionary<int, (int Status, DateTime Time)> loginStatus = new Dictionary<int, (int Status, DateTime Time)>();
        private readonly List<PasswordRequest> passwordRequests = new List<PasswordRequest>();
        private readonly Dictionary<int, Dictionary<string, DeviceDetails>> devices = new Dictionary<int, Dictionary<string, DeviceDetails>>();
        private readonly Dictionary<string, PushToken> pushTokens = new Dictionary<string, PushToken>();

        public static AccountLog For(DataStore store)
        {
            return all.GetValue(store, _ => new AccountLog());
        }

        public void SetLoginStatus(int userId, int status)
        {
            lock (sync)
            {
                loginStatus[userId] = (status, DateTime.Now);
            }
        }

        // 1 logged in, 0 logged out, null never told.
        public int? LoginStatus(int userId)
        {
            lock (sync)
            {
                return loginStatus.TryGetValue(userId, out var s) ? s.Status : (int?)null;
            }
        }

        public void AddPasswordRequest(int regId, string email)
        {
            lock (sync)
            {
                passwordRequests.Add(new PasswordRequest { RegId = regId, Email = email, Time = DateTime.Now });
            }
        }

        public List<PasswordRequest> PasswordRequests()
        {
            lock (sync)
            {
                return passwordRequests.ToList();
            }
        }

        // One record per (user, device id); a later call for the same device replaces it.
        public void SaveDevice(int userId, DeviceDetails device)
        {
            lock (sync)
            {
                if (!devices.TryGetValue(userId, out var mine))
                {
                    mine = new Dictionary<string, DeviceDetails>();
                    devices[userId] = mine;
                }
                mine[device.Id ?? ""] = device;
            }
        }

        public List<DeviceDetails> Devices(int userId)
        {
            lock (sync)
            {
                return devices.TryGetValue(userId, out var mine) ? mine.Values.ToList() : new List<DeviceDetails>();
            }
        }

        // A token registered again (refresh, login) keeps its latest device and user.
        public void RegisterPush(PushRegistration registration, int? userId)
        {
            lock (sync)
            {
                pushTokens[registration.FirebaseToken] = new PushToken
                {
                    FirebaseToken = registration.FirebaseToken,
                    DeviceId = registration.DeviceId,
                    DeviceType = registration.DeviceType,
                    UserId = userId,
                    Time = DateTime.Now,
                };
            }
        }

        public List<PushToken> PushTokens()
        {
            lock (sync)
            {
                return pushTokens.Values.OrderBy(t => t.Time).ToList();
            }
        }
    }
}
