/*
 * Handles sign-in and configuration for the mobile app. Authenticate reads the body, picks a
 * command type from the request's login type and hands it to DoLogin. DoLogin resolves the user's
 * login information in one of three ways: a password check, a Microsoft Graph lookup mapped to a
 * UMS user by object id, or a stored external transaction. It then requires at least one user
 * type, issues an app token and a forms cookie, and returns the token with the app settings.
 * GetSettings decodes that token on later calls, and AppSettingsWithoutUserVariables builds the
 * part of the settings shared by both responses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Security;
using Microsoft.Data.SqlClient;
using Microsoft.Graph.Models;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.App;
using ELDANOR.Licenses;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.App;
using ELDANOR.Data.Models.App.Authenticate;
using ELDANOR.Data.Controllers.Notifications;
using FenvoRo.Helpers;
using FenvoRo.Models;
using FenvoRo.Scrive;
using FenvoRo.Scrive.Models;
using FenvoRo.Services;
using ELDANOR.Data.Controllers.App;
using System.Text.Json;

namespace FenvoRo.Controllers
{
  public class LoginController : UmsApiController
  {
    /// <summary>
    /// The login type comes from the request, not from the body, so the body must have the shape of
    /// the command that type implies. Password and Scrive logins both deserialize a
    /// BasicAuthenticateCommand. Version 4 is passed explicitly, so DoLogin skips reading the
    /// version from the request. Any other login type answers 404.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> Authenticate() {
      string jsonString = await Request.Content.ReadAsStringAsync();
      var loginType = GetLoginType(Request);
      switch (loginType) {
        case (LoginType.Password):
          var userCommand = JsonSerializer.Deserialize<BasicAuthenticateCommand>(jsonString);
          return await DoLogin(userCommand, 4);
        case (LoginType.OAuth):
          var tokenCommand = JsonSerializer.Deserialize<TokenAuthenticateCommand>(jsonString);
          return await DoLogin(tokenCommand, 4);
        case (LoginType.Scrive):
          var scriveCommand = JsonSerializer.Deserialize<BasicAuthenticateCommand>(jsonString);
          return await DoLogin(scriveCommand, 4);
        default:
          return this.NotFound();
      }
    }

    /// <summary>
    /// Deletes the token carried by the request and only then signs out of forms authentication. If
    /// the delete fails, the cookie is left as it was and the caller gets a 400.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> DeleteToken() {
      using (SqlConnection localSqldbConnection = await GetSqlConnectionAsync()) {
        try {
          TokenManager.DeleteToken(localSqldbConnection, Request);
          FormsAuthentication.SignOut();
          return Ok(GetErrorCode(UMSExceptionCode.None, "Token has been deleted"));
        }
        catch (SqlException e) {
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
          return BadRequest("Database failure");
        }
        catch (Exception e) {
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
          return BadRequest(e.Message);
        }
      }
    }

    /// <summary>
    /// Runs the whole login for any AuthenticateCommand. The command must be the concrete type that
    /// matches GetLoginType(Request), because each branch casts with as; a mismatch gives null,
    /// which throws inside the try and ends in the generic catch.
    /// </summary>
    public async Task<IHttpActionResult> DoLogin(AuthenticateCommand command, int? version = null) {
      using (SqlConnection sqlConnection = await GetSqlConnectionAsync()) {
        // A placeholder, so the catch blocks have a user name to log even when the failure happens
        // before the user is known.
        string username = "[EMPTY]";
        try {
          // The App license is checked first. A missing version is read from the request, and
          // versions below 4 are refused; for example, a request version of 3 returns
          // VersionNotSupported(4, 3, ...).
          CheckLicense(Request, LicenseTypes.App);
          if (!version.HasValue) version = GetVersion(Request);
          if (version < 4) return VersionNotSupported(4, version.Value, "Invalid version number", Global_asax.userManagement.GetActualAsyncMethodName());
          int WebSiteID = GetWebSiteId(Request);
          LoginType loginFrom = GetLoginType(Request);
          string Login;
          UserVariables UserVariablesObject;
          switch (loginFrom) {
            // Login becomes the UMS user name that GetRealLoginInformation returns for the checked
            // credentials.
            case LoginType.Password: {
              BasicAuthenticateCommand passwordCommand = command as BasicAuthenticateCommand;
              username = passwordCommand.Username;
              UserVariablesObject = await Global_asax.GetRealLoginInformation(UMSPrograms.UMSWebCore, username, passwordCommand.Password);
              Login = UserVariablesObject.UserName;
              break;
            }
            // Microsoft Graph validates the bearer token. The returned object id must match a row
            // in LiveAtEdu_Users, and that row's UPN drives an external AD login. Here Login is
            // the external login id, not the user name.
            case LoginType.OAuth: {
              User user = await DoTokenLogin(command as TokenAuthenticateCommand);
              SqlCommand getUsernameCmd = new("""
                                              Select Top 1 LiveAtEdu_Users.UPN
                                              From LiveAtEdu_Users
                                              Where
                                              LiveAtEdu_Users.ObjectID = @ObjectID
                                              """, sqlConnection);
              getUsernameCmd.Parameters.AddWithValue("ObjectID", user.Id);
              SqlDataReader objReader = getUsernameCmd.ExecuteReader();
              // When no row matches, a plain Exception ends the login; the last catch logs it,
              // records a failed attempt and answers 401.
              if (!objReader.HasRows) {
                objReader.Close();
                throw new Exception("Not found in UMS. Username = " + user.UserPrincipalName);
              }
              objReader.Read();
              username = objReader["UPN"].ToString();
              objReader.Close();
              UserVariablesObject = await Global_asax.GetRealLoginInformation(UMSPrograms.UMSWebCore, username, null, true, SSO.LoginFrom.ExternalAD, SSO.LoginProvider.AzureAD);
              Login = UserVariablesObject.ExternalLoginID;
              break;
            }
            // For this login type the Username field holds a transaction GUID, and new Guid throws
            // on a malformed value. The stored request supplies the real user name. The request is
            // deleted only after the login information was obtained, so a failure before that
            // point leaves it stored.
            case LoginType.Scrive: {
              BasicAuthenticateCommand scriveCommand = command as BasicAuthenticateCommand;
              var userTransactionId = new Guid(scriveCommand.Username);
              ScriveTransactionRequest scriveRequest = await Global_asax.ScriveTransactionsService_RequestList.GetRequest(userTransactionId);
              UserVariablesObject = 
                await Global_asax.GetRealLoginInformation(
                  UMSPrograms.UMSWebCore, 
                  scriveRequest.Username, 
                  null, 
                  true,
                  SSO.LoginFrom.ExternalLoginProvider,
                  SSO.LoginProvider.SAML);

              await Global_asax.ScriveTransactionsService_RequestList.DeleteRequest(userTransactionId);
              Login = UserVariablesObject.UserName;
              break;
            }
            // Any other login type fails here; the message reports the site's configured
            // UseLoginFrom setting.
            default:
              throw new Exception("Login from not supported. authType = " + Global_asax.WebSiteSettings[WebSiteID].UseLoginFrom);
          }

          // A user with no user types is refused with NoAccess before any token or cookie is
          // created.
          var UserTypes_ID = await GetUserTypesForUser(UserVariablesObject.UserName);
          if (UserTypes_ID.Count == 0) throw new UMSException(UMSExceptionCode.NoAccess);

          FenvoRo.Login _login = new FenvoRo.Login();
          await _login.Generate_UserVariables(HttpContext.Current, UMSPrograms.UMSWebCore, UserVariablesObject);

          // The token binds the UMS user name, the branch-specific Login value, the device
          // details, the SLI id and the user types, and is stored through the same connection.
          string token = TokenManager.CreateAppToken(
            sqlConnection,
            UserVariablesObject.UserName,
            Login,
            command.DeviceId,
            command.DeviceName,
            command.PhoneType,
            (int)UserVariablesObject.SLI_ID,
            UserTypes_ID,
            Request);

          // A persistent forms cookie is issued alongside the app token.
          FormsAuthentication.SetAuthCookie(UserVariablesObject.UserName, true);

          // A link gets a picture URL only when a file <bin path>/../LinkPictures/<id>.png exists.
          // For example, link 12 gets <url path>/LinkPictures/12.png; otherwise its PicturePath is
          // left unchanged.
          foreach (var limk in UserVariablesObject.Links) {
            string picpath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath;
            if (File.Exists(picpath + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "LinkPictures" + Path.DirectorySeparatorChar + limk.Id + ".png")) {
              limk.PicturePath = GetUrlPath(Request) + "/LinkPictures/" + limk.Id + ".png";
            }
          }

          Services.SliService.UpdateSliId(
            UserVariablesObject.UserName,
            (int)UserVariablesObject.SLI_ID);

          // The settings are built without user variables, then the app-shaped copy of the
          // variables produced by this login is attached. The token and the settings are returned
          // together.
          AppSettings AppSettings = await AppSettingsWithoutUserVariables(UserVariablesObject.UserName);
          UserVariablesApp userVariablesApp = UserVariablesHelper.UserVariablesToUserVariablesApp(UserVariablesObject);
          AppSettings.UserVariables = userVariablesApp;
          AppLoginItem appLoginItem = new AppLoginItem() {
            Token = token,
            AppSettings = AppSettings
          };

          return ResponseMessage(GetHttpResponseMessage(appLoginItem));
        }
        catch (UMSException exc) {
          string errorStr = $"{exc}\r\nUsername: {username}\r\nDeviceID: {command.DeviceId}\r\nDeviceName: {command.DeviceName}\r\nPhoneType: {(int)command.PhoneType}";
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), errorStr, EventLogEntryType.Warning);
          if (exc.ExceptionCode != UMSExceptionCode.DatabaseConnectionFailure && exc.ExceptionCode != UMSExceptionCode.NoAccess) {
            await LogAppLogin(Request, username, false);
          }

          if (exc.ExceptionCode == UMSExceptionCode.UserLoginFailed) {
            return Unauthorized();
          }
          return BadRequest(Global_asax.GetUMSErrorStr(exc.ExceptionCode, exc));
        }
        catch (HttpResponseException exe) {
          string errorStr = $"{exe.Response.ReasonPhrase}\r\nUsername: {username}\r\nDeviceID: {command.DeviceId}\r\nDeviceName: {command.DeviceName}\r\nPhoneType: {(int)command.PhoneType}";
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), errorStr, EventLogEntryType.Warning);
          return Unauthorized();
        }
        catch (SqlException exs) {
          string errorStr = $"{exs}\r\nUsername: {username}\r\nDeviceID: {command.DeviceId}\r\nDeviceName: {command.DeviceName}\r\nPhoneType: {(int)command.PhoneType}";
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), errorStr, EventLogEntryType.Warning);
          await LogAppLogin(Request, username, false);
          return BadRequest("Database failure");
        }
        catch (Exception exe2) {
          string errorStr = $"{exe2}\r\nUsername: {username}\r\nDeviceID: {command.DeviceId}\r\nDeviceName: {command.DeviceName}\r\nPhoneType: {(int)command.PhoneType}";
          WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), errorStr, EventLogEntryType.Warning);
          await LogAppLogin(Request, username, false);
          return Unauthorized();
        }
      }
    }

    /// <summary>
    /// Each image action opens its own connection and passes its resource kind to
    /// GetImageIfChanged.
    /// </summary>
    public async Task<IHttpActionResult> GetAppLoginBackground() {
      using SqlConnection connection = await GetSqlConnectionAsync();
      return await GetImageIfChanged(connection, Settings.ImageResource.AppLogin);
    }

    public async Task<IHttpActionResult> GetAppLogo() {
      using SqlConnection connection = await GetSqlConnectionAsync();
      return await GetImageIfChanged(connection, Settings.ImageResource.AppLogo);
    }

    public async Task<IHttpActionResult> GetAppMenuBackground() {
      using SqlConnection connection = await GetSqlConnectionAsync();
      return await GetImageIfChanged(connection, Settings.ImageResource.AppMenu);
    }

    /// <summary>
    /// Guards the one-time load of the shared translations. The outer null check skips the wait
    /// once translations are loaded; the inner check stops a second concurrent first request from
    /// loading them again.
    /// </summary>
    private static readonly SemaphoreSlim GetPublicSettingsAsyncLock = new(1);
    public async Task<IHttpActionResult> GetPublicSettings() {
      try {
        int websiteId = UmsApiController.GetWebSiteId(Request);
        using (SqlConnection connection = await UmsApiController.GetSqlConnectionAsync()) {
          if(Global_asax.Translations is null) {
            await GetPublicSettingsAsyncLock.WaitAsync();
            try {
              if(Global_asax.Translations is null)
                Global_asax.LoadAppTranslations();
            }
            finally {
              GetPublicSettingsAsyncLock.Release();
            }
          }
          WebSettings webSettings = Global_asax.WebSiteSettings[websiteId];
          AppTheme? colors = Settings.GetAppColors(connection, webSettings.UMSWebGeneralSettings_ID);
          // A theme missing either its primary or its secondary colour is dropped entirely, so
          // clients get no theme rather than a partial one.
          if (string.IsNullOrWhiteSpace(colors?.ColorPrimary) || string.IsNullOrWhiteSpace(colors?.ColorSecondary)) {
            colors = null;
          }
          // LoginWithAD is true only for InternalAD and LoginWithAzureAD only for ExternalAD; any
          // other UseLoginFrom value sets neither.
          PublicSettings publicSettings = new () {
              ForceLanguage = webSettings.AppForceLanguage,
              ForceLanguageCulture = webSettings.AppForceLanguageCulture,
              DatabaseVersion = About.GetBuildVersion(connection),
              UmsDataVersion = About.GetVersion(),
              UmsFrontendVersion = Global_asax.UMSVersionNumber,
              Translations = Global_asax.Translations,
              Theme = colors,
              UseLoginFrom = webSettings.UseLoginFrom,
              Scrive_dkMitID = webSettings.Scrive_dkMitID,
              Scrive_dkMitIDErhverv = webSettings.Scrive_dkMitIDErhverv,
              RestrictDKMitIDLoginToPwdChange = webSettings.RestrictDKMitIDLoginToPwdChange,
              LoginWithAD = webSettings.UseLoginFrom == SSO.LoginFrom.InternalAD,
              LoginWithAzureAD = webSettings.UseLoginFrom == SSO.LoginFrom.ExternalAD,
          };
          // AllowUCS2 keeps its default when no SMS settings are loaded.
          if (Global_asax.SMSSettings != null) {
            publicSettings.AllowUCS2 = Global_asax.SMSSettings.AllowUCS2;
          }
          return Ok(publicSettings);
        }
      }
      catch (SqlException e) {
        WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest("Database failure");
      }
      catch (Exception e) {
        WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest(e.Message);
      }

    }

    public async Task<IHttpActionResult> GetSettings() {
      using var localSqldbConnection = await GetSqlConnectionAsync();
      // Token decoding and the settings build run before the try, so errors in them are not
      // handled by the catches below.
      var tokenRequested = TokenManager.DecodeToken(localSqldbConnection, Request);
      string username = JwtTokenHelper.GetUsername(tokenRequested);
      AppSettings appSettings = await AppSettingsWithoutUserVariables(username);

      int version = GetVersion(Request);
      string appVersion = GetAppVersion(Request);
      string login = JwtTokenHelper.GetLogin(tokenRequested);
      // A token without a login falls back to the user name.
      if (String.IsNullOrWhiteSpace(login)) login = username;
      try {
        // When the request carries an app version, it is stored on the token's record.
        if (appVersion != null) {
          AppToken.UpdateAppVersion(localSqldbConnection, TokenManager.GetTokenFromRequestHeader(Request), appVersion);
        }
        // Versions 0 and 1 get the settings without user variables. Version 2 writes the login
        // into LOGON_USER of the current request, then calls Generate_UserVariables with no
        // existing variables and attaches the result. Any other version, negative ones included,
        // is refused with 2 as the supported version.
        switch (version) {
          case 0:
          case (1):
            return Ok(appSettings);
          case (2):
            HttpContext Context = HttpContext.Current;
            Context.Request.ServerVariables["LOGON_USER"] = login;

            Login _login = new Login();
            UserVariablesApp userVariablesApp = UserVariablesHelper.UserVariablesToUserVariablesApp(await _login.Generate_UserVariables(Context, UMSPrograms.UMSWebCore, null));
            appSettings.UserVariables = userVariablesApp;
            return ResponseMessage(GetHttpResponseMessage(appSettings));
          default:
            return VersionNotSupported(2, version, login, Global_asax.userManagement.GetActualAsyncMethodName());
        }
      }
      catch (UMSException e) {
        if (e.ExceptionCode == UMSExceptionCode.UserLoginFailed) {
          return Unauthorized();
        }
        WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return ResponseMessage(ThrowMe(UMSExceptionCode.UserLoginFailed, e.Message).Response);
      }
      catch (SqlException e) {
        WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest("Database failure");
      }
      catch (Exception e) {
        // Unexpected errors are not logged and are reported as a failed login.
        return ResponseMessage(ThrowMe(UMSExceptionCode.UserLoginFailed, e.Message).Response);
      }
    }
    /// <summary>
    /// Calls Microsoft Graph /me with the caller's bearer token, selecting only userPrincipalName
    /// and id. A non-success status throws in EnsureSuccessStatusCode, and an empty body throws
    /// InvalidOperationException. Property names are matched case-insensitively because Graph
    /// returns camelCase JSON.
    /// </summary>
    private static async Task<User> DoTokenLogin(TokenAuthenticateCommand tokenCommand) {
      //start user session request to micrsoft graph
      HttpClient client = new HttpClient();
      HttpRequestMessage msgRequest = new HttpRequestMessage(HttpMethod.Get, "https://graph.microsoft.com/v1.0/me?$select=userPrincipalName,id");
      msgRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenCommand.AuthToken);

      HttpResponseMessage httpResponse = await client.SendAsync(msgRequest);
      httpResponse.EnsureSuccessStatusCode();
      var content = await httpResponse.Content.ReadAsStringAsync();

      if (String.IsNullOrWhiteSpace(content)) throw new InvalidOperationException("Azure AD login response body was empty");

      JsonSerializerOptions options = new() {
        PropertyNameCaseInsensitive = true
      };
      var msgContent = JsonSerializer.Deserialize<User>(content, options);

      return msgContent;
    }

    /// <summary>
    /// Used by GetSettings and DoLogin
    /// </summary>
    /// <param name="username"></param>
    /// <returns></returns>
    private async Task<AppSettings> AppSettingsWithoutUserVariables(string username) {
      // The site comes from the request, and this method opens its own connection, separate from
      // the caller's.
      var websiteId = GetWebSiteId(Request);
      WebSettings webSiteSettings = Global_asax.WebSiteSettings[websiteId];

      using SqlConnection localSqldbConnection = await GetSqlConnectionAsync();

      //Add version and licenses
      List<MenuType> Menus = ELDANOR.Data.Controllers.App.Menu.GetMenuOrder(localSqldbConnection, username, webSiteSettings.LicenseManager);

      PushNotifications pushNotifications = new PushNotifications(localSqldbConnection);
      AppPushSettings appPushSettings = pushNotifications.GetPushSettings(
          Global_asax.userManagement.Encryption,
          Global_asax.userManagement.LoginSaltBytes,
          webSiteSettings.CustomerID,
          username
      );

      AppSettings appSettings = new AppSettings {
        AppMenuListOrder = Menus,
        PushSettings = appPushSettings,
      };

      // License types are sent as their integer values.
      List<int> Licenses = webSiteSettings.LicenseManager.LicenseTypesList.Select(i => ((int)i)).ToList();
      appSettings.Licenses = Licenses;
      appSettings.DatabaseVersion = About.GetBuildVersion(localSqldbConnection);
      // UmsVersion is a fixed string here, whereas GetPublicSettings reports
      // Global_asax.UMSVersionNumber.
      appSettings.UmsVersion = "2.0.938";
      appSettings.UmsDataVersion = About.GetVersion();
      appSettings.BarcodeFormat = (int)webSiteSettings.BarcodeFormat;
      appSettings.PrivacyPolicyUrl = webSiteSettings.AppPrivacyPolicyUrl;

      HasLicense(Request, LicenseTypes.PrivateMessage);

      // A positive AppForceLanguage is used as is. Otherwise the value is the LCID of the culture
      // for the global LanguageID; for example, AppForceLanguage 0 falls back to that LCID.
      int forceLanguage = webSiteSettings.AppForceLanguage > 0 ? webSiteSettings.AppForceLanguage : GetCulture(((int)Global_asax.LanguageID).ToString()).LCID;
      appSettings.AbsenceCallInSickSettings = ELDANOR.Data.Controllers.Absence.CallInSick
        .GetAbsenceCallInSickSettings(localSqldbConnection,
          username,
          forceLanguage
        );
      return appSettings;
    }

    //This is used to get an access for a user to Scrive
    //This will determine what the user will see on the login page (Scrive)
    public async Task<IHttpActionResult> GetScriveAccessURL(int Provider, bool EmployeeLogin, LanguageCodes languageId) {
      try {
        // Only provider 0 is handled. The site is resolved from the HTTP_HOST server variable
        // rather than GetWebSiteId, and the returned access URL is where the client goes to sign
        // in. A UMSException is rewrapped as DoLoginFail; other exceptions are not caught here.
        if (Provider == 0) { //MitID
          int webSiteId = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
          var websettings = Global_asax.WebSiteSettings[webSiteId];
          ScriveService service = new ScriveService(websettings.Scrive_Enviroment, websettings.Scrive_AccessToken);
          NewTransaction transactionData = await service.StartMitIDTransaction(UMSPrograms.UMSWebCore, languageId, EmployeeLogin);
          return Ok(transactionData.AccessUrl);
        }
        else
          return BadRequest("Provider not supported");
      } catch(UMSException e) {
        return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.DoLoginFail, new UMSException(e.Message, UMSExceptionCode.DoLoginFail)));
      }
    }
  }
}
