using System;

namespace ELDANOR.Data.Models.Parking
{
    public class ParkingPlace
    {
        public int ID { get; set; }
        public ELDANOR.Common.Parking System { get; set; }
        public string Description { get; set; }
        public int MaxLicensePlates { get; set; }
        public string ExternalParkingPlaceID { get; set; }
    }

    public class ParkingPlate
    {
        public int ID { get; set; }
        public string LicensePlate { get; set; }
        public DateTime? WhenCreated { get; set; }
        public DateTime? WhenUpdated { get; set; }
        public int PlaceID { get; set; }
        public ELDANOR.Common.Parking System { get; set; }
        // the names the app sends the place and plate under, and the mail the permit goes to
        public int PlaceId { get; set; }
        public int LicensePlateId { get; set; }
        public string Mail { get; set; }
        // the my-info page's list of the user's plates over all his places
        public string ExternalParkingPlaceID { get; set; }
        public string ParkingPlaceDescription { get; set; }
        public bool NeedToBeUpdated { get; set; }
    }
}
