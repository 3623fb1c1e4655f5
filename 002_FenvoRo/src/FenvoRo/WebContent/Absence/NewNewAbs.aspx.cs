/*
 * Hosts the built React absence dashboard: picks the newest compiled script for the user's
 * language and the newest stylesheet from the build folders, and hands the client a signed token
 * before its script loads. Page_load copies a subset of the session UserVariables into a claim,
 * generates the token with AbsenceTokenManager, and adds two script tags to the page header in
 * order: first one that stores the token in localStorage, then the bundle itself. Session must
 * hold UserVariables, and each build folder must contain at least one matching file.
 */
using System;
using System.Linq;
using System.Security.Claims;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities.JsonStuffMS;
using System.Collections.Generic;
using System.Text.Json;
using Telerik.Web.UI;
using ELDANOR.Common;

namespace FenvoRo
{
    public partial class NewNewAbs : UMSPage
    {
        public NewNewAbs() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_load);
        }

        #region Get language name by language ID
        /// <summary>
        /// Get the language LANGUAGE.cultureinf translation from UMS Common language code
        /// </summary>
        /// <param name="languageId"></param>
        /// <returns></returns>
        private string GetLangaugeName(int languageId)
        {
            // Any ID not listed falls back to "en"; the result picks the bundle file, e.g. Danish
            // gives "da" and so the file ending in absence-da.js.
            switch (languageId)
            {
                case (int)LanguageCodes.UMS_DANISH:
                    return "da";
                case (int)LanguageCodes.UMS_NORWEGIAN:
                    return "no";
                case (int)LanguageCodes.UMS_FORESE:
                    return "fo-FO";
                case (int)LanguageCodes.UMS_GERMAN:
                    return "de-DE";
                default:
                    return "en";

            }

        }
        #endregion

        protected async void Page_load(System.Object sender, System.EventArgs e)
        {
            // Build folders are resolved one level above the private bin path; the same sub paths
            // are reused as the URL prefix sent to the browser.
            var parentDir = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\";
            var jsSubPath = $@"\ASDashboard\asdashreact\build\static\js\";
            var cssSubPath = $@"\ASDashboard\asdashreact\build\static\css\";
            var jsFileBasePath = parentDir + jsSubPath;
            // We have to get the right css file for the website so we can update the css accordingly to the changed without having to to requests to the server after the html have been rendered
            var cssFileBasePath = parentDir + cssSubPath;
            // Get all local files in forder
            var files = System.IO.Directory.GetFiles(jsFileBasePath);
            // Of these listings only files ending in absence-{language}.js and absence.css are
            // considered; the newest by LastWriteTime is used, and First throws
            // InvalidOperationException when none match.
            var filescss = System.IO.Directory.GetFiles(cssFileBasePath);
            var uservar = (UserVariables)Session["UserVariables"];
            // Only get index file for the desired langauge
            var language = GetLangaugeName((int)uservar.LanguageID);

            // Sort out the old files
            System.IO.FileInfo fileInfo = files.Where(f => f.EndsWith($"absence-{language}.js"))
                .Select(fs => new System.IO.FileInfo(fs))
                .OrderByDescending(f => f.LastWriteTime)
                .First();

            // Sort out the old files
            System.IO.FileInfo fileInfoCss = filescss.Where(f => f.EndsWith($"absence.css"))
                .Select(fs => new System.IO.FileInfo(fs))
                .OrderByDescending(f => f.LastWriteTime)
                .First();
            var version = Global_asax.UMSVersionNumber;
            // Appending ?build= with the application version gives a new URL whenever the version
            // changes, while the file name itself comes from the build folder.
            this.MainCssLink.Attributes["href"] = cssSubPath + fileInfoCss.Name + "?build=" + version;

            var script = new System.Web.UI.HtmlControls.HtmlGenericControl("script");
            script.Attributes.Add("type", "text/javascript");
            script.Attributes.Add("language", "javascript");

            Services.AllowedAbsenceEntitiesService.RemoveAllowedAbsenceObject(uservar);
            // Construct user variables (we have to use less setters and getters on the client)
            var claims = new List<Claim>();
            // Only the fields listed below are copied into a fresh UserVariables, and the
            // serializer options skip null and initial values; the SSO-only fields are copied just
            // for SSO logins.
            var newUserModel = new UserVariables();
            newUserModel.UserName = uservar.UserName;
            newUserModel.Domain = uservar.Domain;
            newUserModel.FirstName = uservar.FirstName;
            newUserModel.LastName = uservar.LastName;
            newUserModel.WebSiteID = uservar.WebSiteID;
            newUserModel.AbsenceStatTeacherGroup = uservar.AbsenceStatTeacherGroup;
            newUserModel.ShowCPR = uservar.ShowCPR;
            newUserModel.SLI_ID = uservar.SLI_ID;
            newUserModel.LanguageID = uservar.LanguageID;
            newUserModel.LoginFrom = uservar.LoginFrom;
            newUserModel.ShowMobilephoneStudent = uservar.ShowMobilephoneStudent;
            newUserModel.GlobalAdmin = uservar.GlobalAdmin;
            newUserModel.AbsenceIgnoreSearchRestrictionsGroup = uservar.AbsenceIgnoreSearchRestrictionsGroup;
            newUserModel.AbsenceStatCounselorGroup = uservar.AbsenceStatCounselorGroup;
            newUserModel.AbsenceStatHeadmasterGroup = uservar.AbsenceStatHeadmasterGroup;
            newUserModel.AbsenceStatStandardGroup = uservar.AbsenceStatStandardGroup;
            newUserModel.Absence.WatermarkLevel = uservar.Absence.WatermarkLevel;
            newUserModel.Absence.AbsenceLessonLength = uservar.Absence.AbsenceLessonLength;
            newUserModel.Absence.AbsenceDefaultCalculationView = uservar.Absence.AbsenceDefaultCalculationView;
            if (uservar.LoginFrom == LoginFrom.SSO)
            {
                newUserModel.ExternalLoginID = uservar.ExternalLoginID;
                newUserModel.FoundInUMSDB = uservar.FoundInUMSDB;
            }
            var serializedUserVariables = JsonSerializer.Serialize(newUserModel, JsonSerializationHelper.CreateOptionsIgnoringNullAndInitialValues());
            claims.Add(new Claim("UserVariables", serializedUserVariables));
            // Finally set the token in localstorage for the request
            int accessLevel = (int)AbsenceAccess.GetAccessLevel(uservar);
            // The host of the current request, prefixed with https, goes to the token generator
            // together with the user's identity and access level.
            var urlConstruct = "https://" + Request.ServerVariables["HTTP_HOST"];
            // Token lifetime in days: one normally, 14 when IsdalleFenLocalhostDevMachine returns
            // true.
            var exp = 1;

            if (Global_asax.IsdalleFenLocalhostDevMachine())
            {
                exp = 14;
            }

            var token = AbsenceTokenManager.GenerateToken(uservar.UserName, uservar.Domain, accessLevel, DateTime.Now, DateTime.Now.AddDays(exp), urlConstruct, claims);
            // The token is placed inside a single-quoted JavaScript string literal.
            script.InnerHtml = $"localStorage.setItem('token','{token}')";
            this.Page.Header.Controls.Add(script);

            // The bundle script is added after the token script, so in header order the token is
            // stored before the bundle loads.
            script = new System.Web.UI.HtmlControls.HtmlGenericControl("script");
            script.Attributes.Add("type", "text/javascript");
            script.Attributes.Add("language", "javascript");
            script.Attributes.Add("src", jsSubPath + fileInfo.Name + "?build=" + version);

            this.Page.Header.Controls.Add(script);

        }
    }
}
