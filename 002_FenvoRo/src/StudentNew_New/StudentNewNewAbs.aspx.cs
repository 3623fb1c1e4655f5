/*
 * Hosts the student absence React app. It requires a session, otherwise the user is redirected to
 * login. It chooses the newest built stylesheet and the language-specific script bundle from the
 * build folder. It also issues an absence token carrying a trimmed copy of the session's user
 * variables. The token is written to localStorage by an inline head script, which is added before
 * the bundle's script tag.
 */
using Microsoft.Data.SqlClient;
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Controllers;
using System.Text.Json;
using ELDANOR.Data.Utilities.JsonStuffMS;
using System.Linq;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using System.Collections.Generic;

namespace FenvoRo
{
    public partial class StudentNewNewAbs : UMSPage
	{
        public StudentNewNewAbs() : base(true)
		{
			this.Load += new System.EventHandler(Page_load);
		}

        protected void Page_load(object sender, EventArgs e)
        {
			UserVariables userVariables = (UserVariables)Session["UserVariables"];
			if (userVariables == null)
            {
                // Passing false skips the thread abort. CompleteRequest then ends the pipeline,
                // and the return stops the rest of this handler from running without a session.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }


			string buildPath = "";
	        string scriptPath = "";
	        string styleSheetPath = "";
	        string scriptFilePath = "";
	        string stylesFilePath = "";

	        // PrivateBinPath points at the bin folder, and "..\" steps up to the site root that
	        // holds the ASDashboard build.
	        buildPath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\";

			scriptPath = "\\ASDashboard\\asdashreact\\build\\static\\js\\";
	        styleSheetPath = "\\ASDashboard\\asdashreact\\build\\static\\css\\";

	        scriptFilePath = buildPath + scriptPath;
	        stylesFilePath = buildPath + styleSheetPath;

	        // GetFiles throws if either build folder does not exist.
	        string[] scriptFiles = Directory.GetFiles(scriptFilePath);
	        string[] stylesFiles = Directory.GetFiles(stylesFilePath);

	        string language = GetLangaugeName(userVariables.LanguageID);

			// Several hashed builds may coexist, so the file with the latest write time wins.
			// First() throws if no file ends with the expected suffix, for example "student-da.js"
			// for Danish.
			FileInfo scriptFileName = scriptFiles.Where(f => f.EndsWith("student-" + language + ".js")).Select(fs => new FileInfo(fs)).OrderByDescending(f => f.LastWriteTime).First();
	        FileInfo stylesFileName = stylesFiles.Where(f => f.EndsWith("student.css")).Select(fs => new FileInfo(fs)).OrderByDescending(f => f.LastWriteTime).First();

	        string UMSVersionNumber = Global_asax.UMSVersionNumber;

			// The version query string changes the asset URL whenever the version number changes.
			MainCssLink.Attributes["href"] = styleSheetPath + stylesFileName.Name + "?build=" + UMSVersionNumber;

			var script = new HtmlGenericControl("script");
			script.Attributes.Add("type", "text/javascript");
			script.Attributes.Add("language", "javascript");
			/////////////////////////////// process save Token
			List<Claim> claims = new List<Claim>();
			// Only the listed fields are copied into the token's user variables.
			UserVariables uv = new UserVariables
			{
				UserName = userVariables.UserName,
				Domain = userVariables.Domain,
				FirstName = userVariables.FirstName,
				LastName = userVariables.LastName,
				WebSiteID = userVariables.WebSiteID,
				SLI_ID = userVariables.SLI_ID,
				LanguageID = userVariables.LanguageID,
				LoginFrom = userVariables.LoginFrom
			};
			// External login ID and the FoundInUMSDB flag are carried only for DIRECTORY logins.
			if (userVariables.LoginFrom == LoginFrom.DIRECTORY)
			{
				uv.ExternalLoginID = userVariables.ExternalLoginID;
				uv.FoundInUMSDB = userVariables.FoundInUMSDB;
			}
			uv.Absence.AllowStudentsReason = userVariables.Absence.AllowStudentsReason;
			// The whole copy is serialised to JSON and travels as one "UserVariables" claim.
			var json = JsonSerializer.Serialize(uv, JsonSerializationHelper.CreateOptionsIgnoringNullAndInitialValues());
			claims.Add(new Claim(type: "UserVariables", value: json));

			int access = (int)AbsenceAccess.GetAccessLevel(userVariables);
			// The token's domain is built from the request's Host header with an https scheme.
			string domain = "https://" + Context.Request.ServerVariables["HTTP_HOST"];

			int numberDays = 1;
			// Tokens last one day, or fourteen days when IsdalleFenLocalhostDevMachine reports
			// true.
			if (Global_asax.IsdalleFenLocalhostDevMachine())
			{
				numberDays = 14;
			}
			string GeneratedToken = AbsenceTokenManager.GenerateToken(userVariables.UserName, userVariables.Domain, access, DateTime.Now, DateTime.Now.AddDays(numberDays), domain, claims);


			// The token is embedded in a single-quoted JavaScript string and stored under the key
			// 'token'.
			script.InnerHtml = "localStorage.setItem('token','" + GeneratedToken + "')";
			Page.Header.Controls.Add(script);
			
			// A new element is created here because the earlier one is already in the header.
			script = new HtmlGenericControl("script");
			script.Attributes.Add("type", "text/javascript");
			script.Attributes.Add("language", "javascript");
			script.Attributes.Add("src", scriptPath + scriptFileName.Name + "?build=" + UMSVersionNumber);
			Page.Header.Controls.Add(script);
		}
		
		/// <summary>
		/// This maps the session language to the suffix in the script bundle's file name. Faroese
		/// uses "fo-FO", and any language not listed falls back to "en".
		/// </summary>
		private string GetLangaugeName(LanguageTypes languageId)
        {
            switch (languageId)
            {
                case LanguageTypes.DANISH:
	                return "da";
                case LanguageTypes.NORWEGIAN:
	                return "no";
                case LanguageTypes.FAROESE:
	                return "fo-FO";
                default:
	                return "en";
            }
        }
    }
}
