/*
 * Describes the programme schedule as it is deserialized from JSON: a list of days, each with its
 * sessions, and for each session its texts, colours, fonts and bookmark state. A session also
 * carries a DesignType and raw JSON DesignData. DataView converts that JSON into Design0Model,
 * Design1Model or Design2Model and wraps it in the matching Design0, Design1 or Design2 view. The
 * properties marked JsonIgnore are computed for display and are skipped when the object is
 * serialized.
 */
using ElraLix.ProgramSchedule.Views.SubViews;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace ConclaveApp.ProgramSchedule.Models
{
    /// <summary>
    /// The whole programme: its days and the detailed programme file (empty when there is none).
    /// </summary>
    public class ProgramScheduleModel
    {
        public List<ProgramScheduleLists> PSLists { get; set; }
        public string AttachmentUrl { get; set; }
    }

    /// <summary>
    /// One day of the programme and its sessions.
    /// </summary>
    public class ProgramScheduleLists
    {
        public DateTime ProgramDate { get; set; }
        public List<ProgramScheduleListModel> ProgramScheduleListModels { get; set; }
        /// <summary>
        /// "dddd" gives the full weekday name, and "dd MMMM yyyy" gives a two-digit day, the full
        /// month name and a four-digit year; both use the current culture, so the names follow the
        /// device language.
        /// </summary>
        [JsonIgnore]
        public string PrgromDateShortDateString { get { return ProgramDate.ToString("dddd"); } }
        [JsonIgnore]
        public string PrgromDateLongtString { get { return ProgramDate.ToString("dd MMMM yyyy"); } }
    }

    /// <summary>
    /// One session card. Colours are hex strings; DesignData holds the fields of the detail view
    /// chosen by DesignType.
    /// </summary>
    public class ProgramScheduleListModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        bool isBookmarked;
        public bool IsBookmarked
        {
            get { return isBookmarked; }
            set
            {
                // Each set raises change events for both IsBookmarked and FavSource, even when the
                // value does not change, so a bound icon switches between fav.png and unfav.png.
                isBookmarked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBookmarked)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FavSource)));
            }
        }
        public string FavSource { get { return IsBookmarked ? "fav.png" : "unfav.png"; } }

        public string Time { get; set; }
        public string HallName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// IsTime, IsHallName and IsTitle are false only for null or empty text; unlike
        /// ProfileDetails, text made only of spaces counts as present.
        /// </summary>
        public bool IsTime { get { return !string.IsNullOrEmpty(Time); } }
        public bool IsHallName { get { return !string.IsNullOrEmpty(HallName); } }
        public bool IsTitle { get { return !string.IsNullOrEmpty(Title); } }

        /// <summary>
        /// These defaults are a white card, black first and third lines and a font size of 14; any
        /// of these values present in the JSON replaces the default.
        /// </summary>
        public string BackGroundColor { get; set; } = "#FFFFFF";
        public string FirstLineColor { get; set; } = "#000000";
        public string ThirdLineColor { get; set; } = "#000000";
        public FontAttributes FirstLineFontAttributes { get; set; }
        public FontAttributes ThirdLineFontAttributes { get; set; }
        public double FontSize { get; set; } = 14;

        public DesignType DesignType { get; set; }
        public JObject DesignData { get; set; }

        /// <summary>
        /// A new detail view on each read, so every realised cell gets its own.
        /// </summary>
        [JsonIgnore]
        public View DataView
        {
            get
            {
                // Without DesignData there is no detail view, whatever the DesignType.
                if (DesignData == null)
                {
                    return null;
                }
                switch (DesignType)
                {
                    case DesignType.Design1:
                        // ToObject maps the JSON fields onto the model by name; fields that are
                        // missing keep their default values.
                        return new Design1(DesignData.ToObject<Design1Model>());
                    case DesignType.Design2:
                        return new Design2(DesignData.ToObject<Design2Model>());
                    // Any DesignType other than Design1 or Design2 falls to this branch and gets
                    // Design0.
                    default:
                        return new Design0(DesignData.ToObject<Design0Model>());
                }
            }
        }
    }

    public class Design0Model
    {
        public string Time { get; set; }
        public string Remarks { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string Company { get; set; }
    }

    public class Design1Model
    {
        public string Time { get; set; }
        public List<string> Remarks { get; set; }
    }

    public class Design2Model
    {
        public string Title { get; set; }
        public List<Person> People { get; set; }
    }

    /// <summary>
    /// One entry in Design2Model.People.
    /// </summary>
    public class Person
    {
        public string Name { get; set; }
        public string Designation { get; set; }
        public string Company { get; set; }
    }
}
