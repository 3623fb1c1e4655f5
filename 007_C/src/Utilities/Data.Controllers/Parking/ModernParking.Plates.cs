/*
 * Gathers a user's license plates across all the parking places GetParkingPlaces returns for
 * sliId, and stamps each plate with its place's Description and ExternalParkingPlaceID. Places are
 * queried one after another, so the plates stay grouped by place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Data.Models.Parking;

namespace ELDANOR.Data.Controllers.Parking.ModernParking
{
    public partial class ModernParking
    {
        /// <summary>The user's license plates at all his parking places, each with its place's description.</summary>
        public async Task<List<ParkingPlate>> GetParkingPlates(int sliId)
        {
            var plates = new List<ParkingPlate>();
            foreach (var place in await GetParkingPlaces(sliId))
            {
                // This calls the two-argument overload, not this method, so it is not recursion.
                foreach (var plate in await GetParkingPlates(sliId, place.ID))
                {
                    plate.ParkingPlaceDescription = place.Description;
                    plate.ExternalParkingPlaceID = place.ExternalParkingPlaceID;
                    plates.Add(plate);
                }
            }
            return plates;
        }
    }
}
