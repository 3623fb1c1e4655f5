/*
 * Handles licence plate registrations and parking place queries for the signed-in user. Every
 * action runs its body inside TryMethodAsync, which supplies the SQL connection, and passes the
 * current async method name to it. Each action resolves the username from the token and then the
 * user's sli id through SliService. It then calls a ModernParking instance built on that
 * connection. The create and delete actions deserialize a ParkingPlate from the raw JSON body with
 * System.Text.Json. They pass userManagement's Encryption and LoginSaltBytes along with the
 * command.
 */
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using ELDANOR.Common;
using FenvoRo.Models;
using FenvoRo.Services;
using ELDANOR.Data.Controllers.Parking;
using ELDANOR.Data.Controllers.Parking.ModernParking;
using ELDANOR.Data.Models.Parking;
using System.Collections.Generic;
using ELDANOR.Data.Utilities;

namespace FenvoRo.Controllers
{
    public class ParkingController : UmsApiController
    {
        [HttpPost]
        public async Task<IHttpActionResult> CreateRegistration()
        {
            return await this.TryMethodAsync(async connection =>
            {
                string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(connection, this.Request));
                int webSiteId = ControllerBase.GetWebSiteId(this.Request);
                var settings = Global_asax.WebSiteSettings[webSiteId];

                int sliId = await SliService.GetSliId(username);
                string json = await this.Request.Content.ReadAsStringAsync();

                // Do not use JsonUtility.DeserializeJson because it fails on complicated JSON strings.
                ParkingPlate command = JsonSerializer.Deserialize<ParkingPlate>(json);
                // A zero PlaceID means the body did not fill that property, so the value
                // deserialized into PlaceId is used instead. For example, a body that fills only
                // PlaceId with 7 ends with PlaceID 7.
                if (command.PlaceID == 0)
                {
                    command.PlaceID = command.PlaceId;
                }

                // The mail lookup uses the resolved PlaceID, so it must run after the fallback
                // above.
                command.Mail = await Global_asax.GetMailForParking(sliId, command.PlaceID);

                await new ModernParking(connection).CreateLicensePlate(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, sliId, command);

                return Ok();
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        [HttpDelete]
        public async Task<IHttpActionResult> DeleteRegistration()
        {
            return await this.TryMethodAsync(async connection =>
            {
                string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(connection, this.Request));
                int webSiteId = ControllerBase.GetWebSiteId(this.Request);
                var settings = Global_asax.WebSiteSettings[webSiteId];

                int sliId = await SliService.GetSliId(username);
                string json = await this.Request.Content.ReadAsStringAsync();

                // Do not use JsonUtility.DeserializeJson because it fails on complicated JSON strings.
                ParkingPlate command = JsonSerializer.Deserialize<ParkingPlate>(json);
                // When ID is zero, both ID and PlaceID are taken from LicensePlateId and PlaceId.
                // When ID is non-zero, PlaceID is kept exactly as deserialized.
                if (command.ID == 0)
                {
                    command.ID = command.LicensePlateId;
                    command.PlaceID = command.PlaceId;
                }

                await new ModernParking(connection).DeleteLicensePlate(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, sliId, command);

                return Ok();
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        public async Task<IHttpActionResult> GetParkingPlaces()
        {
            return await this.TryMethodAsync(async connection =>
            {
                string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(connection, this.Request));
                int webSiteId = ControllerBase.GetWebSiteId(this.Request);

                var settings = Global_asax.WebSiteSettings[webSiteId];

                int sliId = await SliService.GetSliId(username);

                // The returned places are those ModernParking finds for this user's sli id.
                List<ParkingPlace> parkingPlaces = await new ModernParking(connection).GetParkingPlaces(sliId);

                return this.Ok(parkingPlaces);
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        public async Task<IHttpActionResult> GetParkingPlates(int placeId, int parkingSystem)
        {
            return await this.TryMethodAsync(async connection =>
            {
                string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(connection, this.Request));
                int webSiteId = ControllerBase.GetWebSiteId(this.Request);

                var settings = Global_asax.WebSiteSettings[webSiteId];

                int sliId = await SliService.GetSliId(username);

                // The plates are looked up by the user's sli id and the placeId query value.
                List<ParkingPlate> parkingPlates = await new ModernParking(connection).GetParkingPlates(sliId, placeId);

                return this.Ok(parkingPlates);
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }
    }
}
