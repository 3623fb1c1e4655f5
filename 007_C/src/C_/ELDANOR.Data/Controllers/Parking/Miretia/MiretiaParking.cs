/*
 * Plugs the MIRETIA parking integration into BaseParkingSystem. It supplies the embedded SQL
 * resources for listing places, loading a single place and listing plates. Create, update and
 * delete of a license plate are passed to a MiretiaComs instance that shares this class's database
 * connection. Every operation is tagged ELDANORPrograms.Udeni, and that value ends up in the log
 * rows MiretiaComs writes.
 */
using System;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using ELDANOR.Data.Models.Parking;
using ELDANOR.Data.Models.Parking.Commands;
using ELDANOR.Data.Utilities;
using ELDANOR.Common;

namespace ELDANOR.Data.Controllers.Parking.Miretia
{
    public class MiretiaParking : BaseParkingSystem
    {
        private readonly MiretiaComs coms;

        public MiretiaParking(System.Data.Common.DbConnection DBconnection)
            : base(DBconnection)
        {
            // Built once per instance, so its auth token is shared by all calls on this object.
            coms = new MiretiaComs(DBconnection);
        }

        /// <summary>
        /// Reports only the Miretia system, which lets the base class route requests for it here.
        /// </summary>
        public override Common.Parking[] SupportedSystems => new Common.Parking[] { Common.Parking.Miretia };

        protected override string GetParkingPlacesSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.Miretia.GetActiveMiretiaPlaces.sql");
        }

        protected override string GetParkingPlaceSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.Miretia.GetSingleActiveMiretiaPlace.sql");
        }

        protected override string GetParkingPlatesSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.Miretia.GetActiveMiretiaPlates.sql");
        }

        protected override async Task DoCreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command)
        {

            // PlaceId is used by MiretiaComs as the MIRETIASettings id when it looks up the
            // settings.
            await coms.CreateParkingRegistration(Encryption, SaltBytes, sliId, command.PlaceId, command.LicensePlate, ELDANORPrograms.Udeni);

        }

        protected override async Task DoUpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command)
        {
            // LicensePlateId is the MIRETIA_Users row id, which MiretiaComs also checks against
            // sliId for ownership.
            await coms.UpdateParkingRegistration(Encryption, SaltBytes, sliId, command.LicensePlateId, command.LicensePlate, ELDANORPrograms.Udeni);
        }

        protected override async Task DoDeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command)
        {
            // A registration that was never created remotely is only removed locally.
            await coms.DeleteParkingRegistration(Encryption, SaltBytes, sliId, command.LicensePlateId, ELDANORPrograms.Udeni);
        }
    }
}
