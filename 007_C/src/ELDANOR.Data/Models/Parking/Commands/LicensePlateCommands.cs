/*
 * Three commands create, update and delete a licence plate on a parking place, and each names the
 * parking system and the place. Update and delete select the plate by LicensePlateId, while create
 * carries the plate with the external place id and a mail address.
 */
namespace ELDANOR.Data.Models.Parking.Commands
{
    public class CreateLicensePlateCommand
    {
        /// <summary>
        /// The type is written in full because, inside this namespace, the bare name Parking would
        /// resolve to the enclosing ELDANOR.Data.Models.Parking namespace.
        /// </summary>
        public ELDANOR.Common.Parking System { get; set; }
        public int PlaceId { get; set; }
        public string LicensePlate { get; set; }
        public string ExternalParkingPlaceID { get; set; }
        public string Mail { get; set; }
    }

    public class UpdateLicensePlateCommand
    {
        public ELDANOR.Common.Parking System { get; set; }
        public int PlaceId { get; set; }
        public int LicensePlateId { get; set; }
        public string LicensePlate { get; set; }
    }

    public class DeleteLicensePlateCommand
    {
        public ELDANOR.Common.Parking System { get; set; }
        public int PlaceId { get; set; }
        public int LicensePlateId { get; set; }
    }
}
