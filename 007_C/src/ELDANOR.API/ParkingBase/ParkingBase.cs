/*
 * Data holders for the parking code: the connection settings read from ParkingAdminServers, the
 * registration that Parking serializes to JSON for the service, and a static store of Q-Park
 * zones.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace ELDANOR.API.ParkingBase
{
    /// <summary>The connection to a parking system as stored in ParkingAdminServers.</summary>
    public class ParkingConnectionSettings
    {
        public int ID { get; set; }
        public ELDANOR.Common.Parking SystemType { get; set; }
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A user's license plate registration with a parking system.</summary>
    public class Registration
    {
        public int SLI_ID { get; set; }
        public int Parking_Users_ID { get; set; }
        public string UserIDFromParkingSystem { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Parking writes only the first plate to the database; the whole list is sent to the
        /// service.
        /// </summary>
        public List<string> Plates { get; set; }
        public ELDANOR.Common.Parking SystemType { get; set; }
        public int ParkingAdminServers_ID { get; set; }
        public int ParkingPlaces_ID { get; set; }
        public string ExternalParkingPlaceID { get; set; }
        public DateTime ValidFrom { get; set; }
    }

    /// <summary>The Q-Park service: its parking zones, read once.</summary>
    public static class QPark
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// This is null until GetParkingZones has run; each call fetches the zones again and
        /// replaces the value.
        /// </summary>
        public static List<string> ParkingZones { get; private set; }

        public static async Task<List<string>> GetParkingZones(ParkingConnectionSettings settings)
        {
            // Expects a JSON array of strings at "<Url>/zones". A non-success status throws from
            // GetStringAsync and leaves ParkingZones unchanged.
            var json = await Client.GetStringAsync(settings.Url.TrimEnd('/') + "/zones");
            ParkingZones = JsonSerializer.Deserialize<List<string>>(json);
            return ParkingZones;
        }
    }
}
