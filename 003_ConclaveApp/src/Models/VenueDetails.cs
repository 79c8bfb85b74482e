/*
 * The venue page's data: venue and map images, each with its show flag, plus name, address, phone
 * number and the coordinates as doubles.
 */
namespace ConclaveApp.Models
{
    public class VenueDetails
    {
        public bool IsVenueImage { get; set; }
        public string VenueImage { get; set; }
        public bool IsVenueMapImage { get; set; }
        public string VenueMapImage { get; set; }
        public string VenueName { get; set; }
        public string VenueAddress { get; set; }
        public string VenueContactNumber { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
