// Stand-in for the event API's attendance log: the records seeded in data.json ("Attendance"."Records") plus every
// entry/exit stored by Attendance/SaveAttendance, in memory, one log per server. Other areas read it
// (delegates attending on a day, meeting check-ins).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using EventServer.Models;

namespace EventServer
{
    public class AttendanceLog
    {
        // Text of a day as the tiles show it (ButtonDetail.EventDate).
        public const string DayFormat = "dd MMM yyyy";

        private static readonly ConditionalWeakTable<DataStore, AttendanceLog> all = new ConditionalWeakTable<DataStore, AttendanceLog>();

        private readonly List<AttendanceRecord> records;

        private AttendanceLog(DataStore store)
        {
            lock (store.Sync)
            {
                records = store.Area<AttendanceData>("Attendance")?.Records ?? new List<AttendanceRecord>();
            }
        }

        public static AttendanceLog For(DataStore store)
        {
            return all.GetValue(store, s => new AttendanceLog(s));
        }

        // A copy of all records, oldest first.
        public List<AttendanceRecord> Records()
        {
            lock (records)
            {
                return records.OrderBy(r => r.Time).ThenBy(r => r.Id).ToList();
            }
        }

        public AttendanceRecord Add(int regId, string name, bool entry, int scanFor, DateTime time)
        {
            lock (records)
            {
                var record = new AttendanceRecord
                {
                    Id = records.Count == 0 ? 1 : records.Max(r => r.Id) + 1,
                    RegId = regId,
                    Name = name,
                    AttendanceStatus = entry,
                    ScanFor = scanFor,
                    Time = time,
                };
                records.Add(record);
                return record;
            }
        }

        // Delegates (RegIds) with an entry on that day.
        public int[] AttendingOn(DateTime day)
        {
            return Records().Where(r => r.AttendanceStatus && r.Time.Date == day.Date).Select(r => r.RegId).Distinct().ToArray();
        }

        // The day of a tile's EventDate text ("10 Mar 2025"), or null.
        public static DateTime? ParseDay(string text)
        {
            return DateTime.TryParseExact(text?.Trim(), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : (DateTime?)null;
        }
    }
}
