/*
 * Holds the home dashboard as the server describes it: event logo, dates and venue, the band
 * images with their order, a corner value for the bands, and the venue block's colours and corner.
 */
using System.Collections.Generic;

namespace ConclaveApp.Models
{
    public class DashBordData
    {
        public float BandCorner { get; set; }
        public List<BandDetail> BandDetail { get; set; }
        public string EventLogo { get; set; }
        public string FromToDate { get; set; }
        public string VenueDetails { get; set; }
        public string VenueAddress { get; set; }
        /// <summary>
        /// Starts as an empty DashBoardBandDetails, so a new DashBordData never has it null unless
        /// something assigns null.
        /// </summary>
        public DashBoardBandDetails dashBoardBandDetails { get; set; } = new DashBoardBandDetails();
    }

    public class BandDetail
    {
        public int Sequence { get; set; }
        public string BandPath { get; set; }
    }

    public class DashBoardBandDetails
    {
        public string VenuebgColor { get; set; }
        public double VenueCorner { get; set; }
        public string FromToDateColor { get; set; }
        public string VenueTextColor { get; set; }
    }
}
