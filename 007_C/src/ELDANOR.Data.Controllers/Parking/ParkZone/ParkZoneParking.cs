/*
 * Connects the generic BaseParkingSystem flow to ParkZoneComs. It supplies the three SQL queries
 * as embedded resources and forwards create, update and delete commands. Each forwarded call is
 * tagged API_ParkingController so that ParkZone_Log records where it came from. Both objects use
 * the same connection.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models.Parking.Commands;

namespace ELDANOR.Data.Controllers.Parking.ParkZone
{
    public class ParkZoneParking : BaseParkingSystem
    {
        private readonly ParkZoneComs coms;

        public ParkZoneParking(DbConnection DBconnection) : base(DBconnection)
        {
            coms = new ParkZoneComs(DBconnection);
        }

        public override Common.Parking[] SupportedSystems => [Common.Parking.ParkZone];

        protected override string GetParkingPlacesSql() =>
            Helper.LoadResourceAsString("Resources.Sql.Parking.ParkZone.GetActiveParkZonePlaces.sql");
        
        protected override string GetParkingPlaceSql() =>
            Helper.LoadResourceAsString("Resources.Sql.Parking.ParkZone.GetSingleActiveParkZonePlace.sql");
        
        protected override string GetParkingPlatesSql() =>
            Helper.LoadResourceAsString("Resources.Sql.Parking.ParkZone.GetActiveParkZonePlates.sql");

        /// <summary>
        /// PlaceId here selects a settings ID, while update and delete pass LicensePlateId, which
        /// is a ParkZone_Users row ID.
        /// </summary>
        protected override async Task DoCreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command) =>
            await coms.CreateParkingPermit(Encryption, SaltBytes, sliId, command.PlaceId, command.LicensePlate, ELDANORPrograms.API_ParkingController);

        protected override async Task DoUpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command) =>
            await coms.UpdateParkingPermit(Encryption, SaltBytes, sliId, command.LicensePlateId, command.LicensePlate, ELDANORPrograms.API_ParkingController);

        protected override async Task DoDeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command) =>
            await coms.DeleteParkingPermit(Encryption, SaltBytes, sliId, command.LicensePlateId, ELDANORPrograms.API_ParkingController);
    }
}
