/*
 * Puts parking systems behind one interface, so a caller can choose an implementation by the
 * systems it lists in SupportedSystems. Reads go by sliId and place; writes take command objects.
 */
using System.Threading.Tasks;
using ELDANOR.Data.Models.Parking;
using ELDANOR.Data.Models.Parking.Commands;

namespace ELDANOR.Data.Controllers.Parking
{
    /// <summary>A parking system a user registers license plates with.</summary>
    public interface IParkingService
    {
        ELDANOR.Common.Parking[] SupportedSystems { get; }
        Task<ParkingPlace[]> GetParkingPlaces(int sliId);
        Task<ParkingPlace> GetParkingPlace(int sliId, int placeId);
        Task<ParkingPlate[]> GetParkingPlates(int sliId, int placeId);
        /// <summary>
        /// Encryption and SaltBytes are passed along with each write.
        /// </summary>
        Task CreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command);
        Task UpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command);
        Task DeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command);
    }
}
