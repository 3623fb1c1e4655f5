/*
 * Implements the shared license-plate registration logic over one database connection, while
 * subclasses supply the SQL text and perform the actual writes. The read methods run the subclass
 * SQL with sliId and placeId parameters and map named columns into ParkingPlace and ParkingPlate
 * objects. Create, update and delete first check the command's System against SupportedSystems.
 * They then read every place and its plates for the sliId and build the full list of per-place
 * commands before calling the abstract Do* method once per command, in sequence. Each read method
 * closes its reader before returning normally, so the sequential queries do not overlap on the
 * shared connection.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Parking;
using ELDANOR.Data.Models.Parking.Commands;

namespace ELDANOR.Data.Controllers.Parking
{
	public abstract class BaseParkingSystem : IParkingService
	{
		/// <summary>
		/// Every query goes through this connection; no method here opens it, so ExecuteReaderAsync
		/// needs it open already.
		/// </summary>
		private readonly System.Data.Common.DbConnection DBconnection;
		/// <summary>
		/// ValidateParkingSystem rejects any command whose System is not in this list.
		/// </summary>
		public abstract Common.Parking[] SupportedSystems { get; }

		/// <summary>
		/// GetParkingPlaces reads the columns ID, SystemType, Description, MaxLicensePlates and
		/// ExternalParkingPlaceID by name and binds the parameter sliId, so the SQL must provide
		/// all of them.
		/// </summary>
		protected abstract string GetParkingPlacesSql();

		/// <summary>
		/// Needs the same columns as GetParkingPlacesSql, filtered by both sliId and placeId.
		/// </summary>
		protected abstract string GetParkingPlaceSql();

		/// <summary>
		/// GetParkingPlates reads ID, RegNo, WhenCreated, WhenUpdated and SystemType for one place
		/// and binds sliId and placeId.
		/// </summary>
		protected abstract string GetParkingPlatesSql();

		/// <summary>
		/// Called once for each place chosen by CreateLicensePlate; Encryption and SaltBytes are
		/// passed through unchanged.
		/// </summary>
		protected abstract Task DoCreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command);

		protected abstract Task DoUpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command);

		protected abstract Task DoDeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command);

		public BaseParkingSystem(System.Data.Common.DbConnection connection)
		{
			DBconnection = connection;
		}

		public async Task<ParkingPlace[]> GetParkingPlaces(int sliId)
		{
			var places = new List<ParkingPlace>();
			var cmd = DBconnection.CreateCommand();
			cmd.CommandText = GetParkingPlacesSql();
			cmd.Parameters.Add(new SqlParameter("sliId", sliId));
			var permReader = await cmd.ExecuteReaderAsync();
			while (permReader.Read())
			{
				// A NULL ExternalParkingPlaceID becomes an empty string, but the other columns are
				// cast directly, so a NULL there throws InvalidCastException.
				places.Add(new ParkingPlace
				{
					ID = (int)permReader["ID"],
					System = (Common.Parking)(int)permReader["SystemType"],
					Description = (string)permReader["Description"],
					MaxLicensePlates = (int)permReader["MaxLicensePlates"],
					ExternalParkingPlaceID = permReader["ExternalParkingPlaceID"] == DBNull.Value ? "" : permReader["ExternalParkingPlaceID"].ToString()
				});
			}
			permReader.Close();
			return places.ToArray();
		}

		public async Task<ParkingPlace> GetParkingPlace(int sliId, int placeId)
		{
			var cmd = DBconnection.CreateCommand();
			cmd.CommandText = GetParkingPlaceSql();
			cmd.Parameters.Add(new SqlParameter("sliId", sliId));
			cmd.Parameters.Add(new SqlParameter("placeId", placeId));
			var placeReader = await cmd.ExecuteReaderAsync();
			// When no row matches, the method returns null instead of throwing; if several rows
			// match, only the first is read.
			if (!placeReader.HasRows)
			{
				placeReader.Close();
				return null;
			}
			placeReader.Read();
			var place = new ParkingPlace
			{
				ID = (int)placeReader["ID"],
				System = (Common.Parking)(int)placeReader["SystemType"],
				Description = (string)placeReader["Description"],
				MaxLicensePlates = (int)placeReader["MaxLicensePlates"],
				ExternalParkingPlaceID = placeReader["ExternalParkingPlaceID"] == DBNull.Value ? "" : placeReader["ExternalParkingPlaceID"].ToString()
			};
			placeReader.Close();
			return place;
		}

		public async Task<ParkingPlate[]> GetParkingPlates(int sliId, int placeId)
		{
			var places = new List<ParkingPlate>();
			var cmd = DBconnection.CreateCommand();
			cmd.CommandText = GetParkingPlatesSql();
			cmd.Parameters.Add(new SqlParameter("sliId", sliId));
			cmd.Parameters.Add(new SqlParameter("placeId", placeId));
			var plateReader = await cmd.ExecuteReaderAsync();
			while (plateReader.Read())
			{
				// PlaceID is taken from the argument rather than the result set; WhenCreated and
				// WhenUpdated become null for NULL columns because the as cast fails on DBNull.
				places.Add(new ParkingPlate
				{
					ID = (int)plateReader["ID"],
					LicensePlate = (string)plateReader["RegNo"],
					WhenCreated = plateReader["WhenCreated"] as DateTime?,
					WhenUpdated = plateReader["WhenUpdated"] as DateTime?,
					PlaceID = placeId,
					System = (Common.Parking)plateReader["SystemType"]
				});
			}
			plateReader.Close();
			return places.ToArray();
		}

		public async Task CreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command)
		{
			ValidateParkingSystem(command.System);
			// Spaces are removed on the caller's own command object, so later comparisons and the
			// stored plate both use the compacted text, e.g. "AB 12 345" becomes "AB12345".
			command.LicensePlate = command.LicensePlate.Replace(" ", "");
			var allPlaces = await GetParkingPlaces(sliId);
			var allExists = true;
			var allExceeds = true;
			var allCmds = new List<CreateLicensePlateCommand>();
			foreach (var place in allPlaces)
			{
				var allPlates = await GetParkingPlates(sliId, place.ID);
				// Matching is case-insensitive under the current culture; a place counts as full
				// once its plate count has reached MaxLicensePlates.
				var exists = allPlates.Any(p => string.Equals(p.LicensePlate, command.LicensePlate, StringComparison.CurrentCultureIgnoreCase));
				var exceeds = allPlates.Length >= place.MaxLicensePlates;
				// The two flags stay true only if every place already has the plate, or every
				// place is full; any place that is neither clears both flags and gets its own
				// create command.
				if (!exists)
					allExists = false;
				if (!exceeds)
					allExceeds = false;
				if (!exceeds && !exists)
				{
					var cmd = new CreateLicensePlateCommand
					{
						System = command.System,
						PlaceId = place.ID,
						LicensePlate = command.LicensePlate,
						ExternalParkingPlaceID = command.ExternalParkingPlaceID,
						Mail = command.Mail
					};
					allCmds.Add(cmd);
				}
			}

			// Example: with place A already holding the plate and place B having room, no error is
			// raised and only B gets the plate. With no places at all, allExists stays true and
			// the already-exists error is thrown. The exists check runs before the full check.
			if (allExists)
				throw new UMSException("This licenseplate alreadyexists", UMSExceptionCode.ParkingLicensePlateAlreadyExists);

			if (allExceeds)
				throw new UMSException("You have reached the maximum allowed parking registrations", UMSExceptionCode.ParkingAllLicensePlatesReached);

			// Writes start only after both checks have passed, one place at a time, in the order
			// GetParkingPlaces returned.
			foreach (var cmd in allCmds)
			{
				await DoCreateLicensePlate(Encryption, SaltBytes, sliId, cmd);
			}
		}

		public async Task UpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command)
		{
			ValidateParkingSystem(command.System);
			command.LicensePlate = command.LicensePlate.Replace(" ", "");
			var allPlaces = await GetParkingPlaces(sliId);
			var allPlates = new List<ParkingPlate>();
			foreach (var place in allPlaces)
			{
				var plates = await GetParkingPlates(sliId, place.ID);
				allPlates.AddRange(plates);
			}
			// The target must match both ID and PlaceId. Its current registration text then
			// selects every plate with that text across all places, so the new text is applied
			// wherever the plate is registered.
			var plate = allPlates.FirstOrDefault(p => p.ID == command.LicensePlateId && p.PlaceID == command.PlaceId);
			if (plate == null)
				throw new UMSException("License plate not found", UMSExceptionCode.ObjectNotFound);

			var allCmds = new List<UpdateLicensePlateCommand>();
			foreach (var p in allPlates)
			{
				if (string.Equals(p.LicensePlate, plate.LicensePlate, StringComparison.CurrentCultureIgnoreCase))
					allCmds.Add(new UpdateLicensePlateCommand
					{
						System = command.System,
						PlaceId = p.PlaceID,
						LicensePlate = command.LicensePlate,
						LicensePlateId = p.ID
					});
			}
			foreach (var cmd in allCmds)
			{
				await DoUpdateLicensePlate(Encryption, SaltBytes, sliId, cmd);
			}
		}

		public async Task DeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command)
		{
			ValidateParkingSystem(command.System);
			var allPlaces = await GetParkingPlaces(sliId);
			var cmds = new List<DeleteLicensePlateCommand>();
			var allPlates = new List<ParkingPlate>();
			foreach (var place in allPlaces)
			{
				var plates = await GetParkingPlates(sliId, place.ID);
				allPlates.AddRange(plates);
			}
			// As in update, the plate is located by ID and place, and then every plate with the
			// same registration (case-insensitive) in any place of this sliId is deleted.
			var foundPlate = allPlates.FirstOrDefault(p => p.ID == command.LicensePlateId && p.PlaceID == command.PlaceId);
			if (foundPlate == null)
				throw new UMSException("License plate not found", UMSExceptionCode.ObjectNotFound);
			foreach (var plate in allPlates.Where(p => string.Equals(p.LicensePlate, foundPlate.LicensePlate, StringComparison.CurrentCultureIgnoreCase)))
			{
				cmds.Add(new DeleteLicensePlateCommand
				{
					System = command.System,
					PlaceId = plate.PlaceID,
					LicensePlateId = plate.ID
				});
			}
			if (!cmds.Any())
				throw new UMSException("License plate not found", UMSExceptionCode.ObjectNotFound);

			foreach (var cmd in cmds)
			{
				await DoDeleteLicensePlate(Encryption, SaltBytes, sliId, cmd);
			}
		}

		/// <summary>
		/// An unsupported system is reported with the XmlBadlyFormed code.
		/// </summary>
		private void ValidateParkingSystem(Common.Parking sys)
		{
			if (!SupportedSystems.Contains(sys))
				throw new UMSException("Invalid parking system", UMSExceptionCode.XmlBadlyFormed);
		}
	}
}
