/*
 * Builds the page that hands a signed-in user over to the Attendance app. If the session holds no
 * UserVariables, the request is redirected to the login page and stops there. Otherwise a selected
 * subset of the user's settings is copied into a fresh UserVariables, serialized to JSON and
 * placed in a claim. A token is then generated from the user's access level, the current host and
 * an expiry. The token is written into a script in the page head that stores it in the browser's
 * localStorage, and the page's base href is pointed at the Attendance path on the same host.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Json;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities.JsonStuffMS;
using FenvoRo.Services;

namespace FenvoRo.Attendance
{
    public partial class Attendance : Page
    {
        protected async void Page_Load(object sender, EventArgs e)
        {
            //Create script tag and add it to head
            HtmlGenericControl jsScript = new HtmlGenericControl("script");
            jsScript.Attributes.Add("type", "text/javascript");
            jsScript.Attributes.Add("language", "javascript");

            //Get userVariables
            UserVariables userVariables = (UserVariables)Session["UserVariables"];
            if (userVariables == null)
            {
                // With endResponse false no ThreadAbortException is raised; CompleteRequest then
                // skips the rest of the pipeline, and the return keeps the null object from being
                // used below.
                Response.Redirect("/Login/Default.aspx", endResponse: false);
                this.Context.ApplicationInstance.CompleteRequest();
                return;
            }

            AllowedAbsenceEntitiesService.RemoveAllowedAbsenceObject(userVariables);

            //Create token
            List<Claim> claims = new List<Claim>();
            // Only the fields copied here reach the token. The serializer options below ignore
            // null and initial values, so any field left at its default adds nothing to the claim.
            UserVariables tokenUserVariables = new UserVariables();
            tokenUserVariables.UserName = userVariables.UserName;
            tokenUserVariables.Domain = userVariables.Domain;
            tokenUserVariables.FirstName = userVariables.FirstName;
            tokenUserVariables.LastName = userVariables.LastName;
            tokenUserVariables.WebSiteID = userVariables.WebSiteID;
            tokenUserVariables.AbsenceStatTeacherGroup = userVariables.AbsenceStatTeacherGroup;
            tokenUserVariables.ShowCPR = userVariables.ShowCPR;
            tokenUserVariables.SLI_ID = userVariables.SLI_ID;
            tokenUserVariables.LanguageID = userVariables.LanguageID;
            tokenUserVariables.LoginFrom = userVariables.LoginFrom;
            tokenUserVariables.ShowMobilephoneStudent = userVariables.ShowMobilephoneStudent;
            tokenUserVariables.GlobalAdmin = userVariables.GlobalAdmin;
            tokenUserVariables.AbsenceIgnoreSearchRestrictionsGroup = userVariables.AbsenceIgnoreSearchRestrictionsGroup;
            tokenUserVariables.AbsenceStatCounselorGroup = userVariables.AbsenceStatCounselorGroup;
            tokenUserVariables.AbsenceStatHeadmasterGroup = userVariables.AbsenceStatHeadmasterGroup;
            tokenUserVariables.AbsenceStatStandardGroup = userVariables.AbsenceStatStandardGroup;

            // The external login ID and FoundInUMSDB are copied only for SFTP logins; for any
            // other login they stay at their defaults and are dropped when serialized.
            if (userVariables.LoginFrom == ELDANOR.Common.SSO.LoginFrom.SFTP)
            {
                tokenUserVariables.ExternalLoginID = userVariables.ExternalLoginID;
                tokenUserVariables.FoundInUMSDB = userVariables.FoundInUMSDB;
            }

            tokenUserVariables.Absence.WatermarkLevel = userVariables.Absence.WatermarkLevel;
            tokenUserVariables.Absence.AbsenceLessonLength = userVariables.Absence.AbsenceLessonLength;
            tokenUserVariables.Absence.AbsenceDefaultCalculationView = userVariables.Absence.AbsenceDefaultCalculationView;

            //If student load up student settings
            if (userVariables.UserType == "student")
            {
                tokenUserVariables.Absence.AllowStudentsReason = userVariables.Absence.AllowStudentsReason;

                // With a cutoff day, both days-back values come from the calculator and are equal.
                // Without it, each is copied from the session separately and may differ.
                if (userVariables.Absence.UseCutoffDay)
                {
                    tokenUserVariables.Absence.StudentReasonDaysBack = CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay(userVariables.Absence.CutoffDayOfMonth);
                    tokenUserVariables.Absence.DaysBack = tokenUserVariables.Absence.StudentReasonDaysBack;
                }
                else
                {
                    tokenUserVariables.Absence.StudentReasonDaysBack = userVariables.Absence.StudentReasonDaysBack;
                    tokenUserVariables.Absence.DaysBack = userVariables.Absence.DaysBack;
                }
            }

            //**********************************************************************
            //** Only the above values from UserVariables sent along to Attendance due to size limitations
            //** If more of the userVariables object is necessary, both AttendanceApi.convertToUserVariables and UserVariablesHelper.UserVariablesToUserVariablesApp will need to be updated
            //**********************************************************************

            var serializedUserVariables = JsonSerializer.Serialize(tokenUserVariables, JsonSerializationHelper.CreateOptionsIgnoringNullAndInitialValues());
            claims.Add(new Claim("UserVariables", serializedUserVariables));

            // The access level is cast to int when it is passed to the token generator.
            var role = AbsenceAccess.GetAccessLevel(userVariables);

            // The https scheme is fixed here and the host is taken from the request. The same URL
            // serves as the token's return URL and as the base of the Blazor href.
            string returnURL = "https://" + this.Context.Request.ServerVariables["HTTP_HOST"];

            //Default expire time is 1 day, extend time on local development machines
            int expires = 1;
            // expires counts days from now. For example, a page loaded at 10:00 on a normal server
            // gets a token valid until 10:00 the next day; on a machine the check accepts, it is
            // valid for 14 days.
            if (Global_asax.IsdalleFenLocalhostDevMachine())
            {
                expires = 14; //2 weeks in dev
            }

            var token = AbsenceTokenManager.GenerateToken(userVariables.UserName, userVariables.Domain, (int)role, DateTime.Now, DateTime.Now.AddDays(expires), returnURL, claims);

            //Add token to client usable variable
            jsScript.InnerHtml = "localStorage.setItem('token','" + token + "')";
            // Adding the script to Page.Header requires the page head to be a server control;
            // otherwise Header is null.
            this.Page.Header.Controls.Add(jsScript);

            //This code will load up Attendance in a blazor page based on the base href of the page.
            blazorBase.Attributes["href"] = returnURL + "/Attendance/attendance/";

            jsScript.InnerHtml = "localStorage.setItem('ums-attendance-token','" + token + "');";
            this.Page.Header.Controls.Add(jsScript);
        }
    }
}
