/*
 * Four actions serve SMS alerts to employees. Each checks the SMS_ALERTS license and passes the
 * decoded token through AllowEmployee. Three of them read data: the website's active alerts, the
 * alert settings with their templates, and the template for one location. SendSmsAlert resolves
 * the caller's user variables, requires at least one SMS alert location, and decodes a Base64Url
 * JSON body into a template item. From that item it builds a data set and sends it as SMS and, if
 * the website allows, as push notifications. All four share the same error mapping to responses.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models.Sms.Alert;
using FenvoRo.Models;

namespace FenvoRo.Controllers;

using static ControllerBase;

public class SmsAlertController : ApiController
{
    public async Task<IHttpActionResult> GetActiveAlerts()
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();


        try
        {
            CheckLicense(Request, ELDANOR.Licenses.LicenseTypes.SMS_ALERTS);

            // The AllowEmployee result is discarded; the call gates the request before any alert
            // data is read.
            _ = TokenManager.AllowEmployee(TokenManager.DecodeToken(localSqldbConnection, Request));

            var webSiteId = GetWebSiteId(Request);

            // Active alerts are filtered by the website's ELDANORWebGeneralSettings_ID, not by the
            // raw website id.
            var smsAlerts = ELDANOR.Data.Controllers.Sms.SmsAlert.GetActiveAlerts(localSqldbConnection, Global_asax.WebSiteSettings[webSiteId].ELDANORWebGeneralSettings_ID);


            return Ok(smsAlerts);
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetActiveAlerts"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetActiveAlerts"), ex);
            return BadRequest(ex.Message);
        }
    }

    public async Task<IHttpActionResult> GetSmsAlertSettings()
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            CheckLicense(Request, ELDANOR.Licenses.LicenseTypes.SMS_ALERTS);

            _ = TokenManager.AllowEmployee(TokenManager.DecodeToken(localSqldbConnection, Request));

            SmsAlertSettings result = new();

            var webSiteId = GetWebSiteId(Request);            
            // The result combines a per-website flag from the settings with the templates stored
            // in the database.
            result.AllowCustomTextInSmsAlert = Global_asax.WebSiteSettings[webSiteId].AllowCustomTextInSMSAlert;
            result.SmsAlertTemplateItems = ELDANOR.Data.Controllers.Sms.SmsAlert.GetSmsAlertTemplates(localSqldbConnection);

            return Ok(result);
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSmsAlertSettings"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSmsAlertSettings"), ex);
            return BadRequest(ex.Message);
        }
    }

    public async Task<IHttpActionResult> GetSmsAlertTemplateByLocation(int locationSettingsId)
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            CheckLicense(Request, ELDANOR.Licenses.LicenseTypes.SMS_ALERTS);

            _ = TokenManager.AllowEmployee(TokenManager.DecodeToken(localSqldbConnection, Request));

            // The locationSettingsId comes straight from the request and is passed on unchanged.
            var result = ELDANOR.Data.Controllers.Sms.SmsAlert.GetSmsAlertTemplateByLocation(localSqldbConnection, locationSettingsId);

            return Ok(result);
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSmsAlertTemplateByLocation"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSmsAlertTemplateByLocation"), ex);
            return BadRequest(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IHttpActionResult> SendSmsAlert()
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

      

        try
        {
            // Here the token is decoded before the license check, so the order is token, then
            // license, then AllowEmployee.
            var token = TokenManager.DecodeToken(localSqldbConnection, Request);

            string username = "";
            
            var loginProvider = ELDANOR.Common.SSO.LoginProvider.None;
            // An Internal login reads the login claim and marks the provider as Saml. Any other
            // login type reads the username claim with provider None. Both values feed the user
            // lookup below.
            var loginType = GetLoginType(Request);
            if (loginType == LoginType.Internal)
            {
                username = JwtTokenHelper.GetLogin(token);
                loginProvider = ELDANOR.Common.SSO.LoginProvider.Saml;
            }
            else
            {
                username = JwtTokenHelper.GetUsername(token);
                loginProvider = ELDANOR.Common.SSO.LoginProvider.None;
            }


            CheckLicense(Request, ELDANOR.Licenses.LicenseTypes.SMS_ALERTS);


            TokenManager.AllowEmployee(token);


            var webSiteId = GetWebSiteId(Request);
            var Settings = Global_asax.WebSiteSettings[webSiteId];

            var UserVariablesObject = await Global_asax.GetRealLoginInformation(ELDANOR.Common.ELDANORPrograms.ELDANORAcademic, username, null, true, Settings.UseLoginFrom, loginProvider);

            // Generate_UserVariables is awaited on the same object before its SMSAlertLocations
            // are read.
            await new Login().Generate_UserVariables(HttpContext.Current, ELDANOR.Common.ELDANORPrograms.ELDANORAcademic, UserVariablesObject);


            // A user with no SMS alert locations gets 401 before the request body is read.
            if (UserVariablesObject.SMSAlertLocations.Count == 0)
            {
                return Unauthorized();
            }


            // The body is a Base64Url string, so it is decoded before being deserialized as JSON
            // into a SmsAlertTemplateItem.
            string content = Request.Content.ReadAsStringAsync().Result;
            var smsAlert = System.Text.Json.JsonSerializer.Deserialize<SmsAlertTemplateItem>(ControllerBase.Base64UrlDecode(content));

            // The push flag comes from the website in UserVariablesObject.WebSiteID, not from the
            // webSiteId of the request.
            var dataSet = await SMSAlert.MakeDataSet(smsAlert.LocationSettingsId, smsAlert.SmsTemplateId, smsAlert.TemplateText, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SendPushOnSMSAlert);

            await SMSAlert.SendAlertToSmsAndPushNotification(dataSet, UserVariablesObject);


            return Ok();
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("SendSmsAlert"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("SendSmsAlert"), ex);
            return BadRequest(ex.Message);
        }       
    }
}
