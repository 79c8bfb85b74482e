// Stand-in for the event API's programme (data.json "Programme"); field names as the app's ProgramScheduleModel.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace EventServer.Models
{
    public class Programme
    {
        // The event has a final programme file (GetProgramSchedulepdf gives its link; the app then skips the list).
        public bool FinalProgramme { get; set; }
        // The event has a detailed programme file (AttachmentUrl of GetProgramSchedule).
        public bool DetailedProgramme { get; set; }
        public List<ProgrammeDay> PSLists { get; set; } = new List<ProgrammeDay>();
    }

    // Answer of GetProgramSchedule.
    public class ProgrammeAnswer
    {
        public List<ProgrammeDay> PSLists { get; set; }
        public string AttachmentUrl { get; set; }
    }

    public class ProgrammeDay
    {
        public DateTime ProgramDate { get; set; }
        public List<ProgrammeSession> ProgramScheduleListModels { get; set; } = new List<ProgrammeSession>();
    }

    // One session. FontAttributes 0 None, 1 Bold, 2 Italic; DesignType 0/1/2 picks the shape of DesignData.
    public class ProgrammeSession
    {
        public int Id { get; set; }
        public bool IsBookmarked { get; set; }
        public string Time { get; set; }
        public string HallName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string BackGroundColor { get; set; }
        public string FirstLineColor { get; set; }
        public string ThirdLineColor { get; set; }
        public int FirstLineFontAttributes { get; set; }
        public int ThirdLineFontAttributes { get; set; }
        public double FontSize { get; set; }
        public int DesignType { get; set; }
        public JsonObject DesignData { get; set; }
    }
}
