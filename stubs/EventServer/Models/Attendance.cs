// Stand-in for the event API's attendance desk (data.json "Attendance"); field names as the app's ElraLix models.
using System;
using System.Collections.Generic;

namespace EventServer.Models
{
    public class AttendanceData
    {
        public List<AttendanceTile> Buttons { get; set; } = new List<AttendanceTile>();
        public List<AttendanceRecord> Records { get; set; } = new List<AttendanceRecord>();
    }

    // A tile: ButtonId 4 is the QR scan; the others are event days (EventDate as shown, "dd MMM yyyy").
    public class AttendanceTile
    {
        public long ButtonId { get; set; }
        public string ButtonView { get; set; }
        public string EventDate { get; set; }
    }

    // One entry (AttendanceStatus true) or exit (false) of a delegate (RegId), at Time (local).
    public class AttendanceRecord
    {
        public int Id { get; set; }
        public int RegId { get; set; }
        public string Name { get; set; }
        public bool AttendanceStatus { get; set; }
        public int ScanFor { get; set; }
        public DateTime Time { get; set; }
    }

    public class AttendanceProfile
    {
        public string Name { get; set; }
        public string ProfilePicture { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public int IsExit { get; set; }
        public string Alert { get; set; }
    }

    // Body of Attendance/SaveAttendance.
    public class AttendanceInput
    {
        public long EventId { get; set; }
        public int UserId { get; set; }
        public bool AttendanceStatus { get; set; }
        public int ScanFor { get; set; }
    }

    public class AttendanceResult
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }

    public class MeetingAttendanceRow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Time { get; set; }
    }
}
