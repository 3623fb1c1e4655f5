/*
 * Shared absence endpoints for the UI. Most actions follow one pattern: check the caller's access
 * level, read the login variables where the result depends on the user, then delegate to a
 * generator, data controller or Global_asax value and return the output with Ok. Only
 * IsStudentMonitored runs its own SQL query. GetUserInfo merges stored per-user settings with
 * site-wide colors and visibility flags. The controller holds no fields of its own, so shared
 * values come from Global_asax.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Web.Http;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Dallefen.Graphs;
using FenvoRo.Dallefen.Graphs.AbsenceEvents;
using FenvoRo.Dallefen.Graphs.Activites;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.HeatMap;
using FenvoRo.Dallefen.SMS;
using static ELDANOR.Data.Models.StaticData;
using static FenvoRo.Global_asax;
using System.Diagnostics;
using ELDANOR.Data.Models.Localization;
using Microsoft.Data.SqlClient;
using FenvoRo.Filters;
using ELDANOR.Data.Controllers;

namespace FenvoRo.Controllers.Absence
{
    public class CommonController : ApiController
    {
        /// <summary>
        /// Gets a list showing how many days affected and total days of absence each student has.
        /// </summary>
        public IHttpActionResult GetMonitoredStudents(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();

            // Item1 of the login tuple holds the user, and its UserName is what the generator keys
            // the monitored list on.
            UserVariables UserVariablesObject = this.GetLoginVariables().Item1;

            var result = StudentAbsenceGenerator.GenerateMonitoredStudents(UserVariablesObject.UserName, startDate, endDate, activeOnly);

            return Ok(result);
        }

        /// <summary>
        /// Checks if the given student is monitored by the logged in user (can be used for checkbox status).
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> IsStudentMonitored(int SLI_ID)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            UserVariables UserVariablesObject = this.GetLoginVariables().Item1;
            // Top 1 makes this an existence test: a row matching both the requested student and
            // the logged-in owner means monitored. The owner id comes from the session rather than
            // the request, so callers only query their own pairs.
            const string strSQL = @"
Select Top 1 *
From Absence_MonitorStudents
Where
monitored_sli = @SLI_ID
And owner_sli = @OwnerSLI_ID
";
            using SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            using (SqlCommand SQLCmd = new(strSQL, LocalSQLDBConnection))
            {
                SQLCmd.Parameters.AddWithValue("@SLI_ID", SLI_ID);
                SQLCmd.Parameters.AddWithValue("@OwnerSLI_ID", UserVariablesObject.SLI_ID);
                using var reader = await SQLCmd.ExecuteReaderAsync();
                // HasRows is enough and no column is read. An empty result falls through to
                // Ok(false) once the reader and command are disposed.
                if (reader.HasRows)
                {
                    return Ok(true);
                }
            }
            return Ok(false);
        }

        /// <summary>
        /// Gets the DateTime for the last changed made to absence.  
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> LastAbsenceChange()
        {
            if (!this.EnsureAccess(AccessLevel.Staff))
                return Unauthorized();
            // Returns the process-wide timestamp kept in Global_asax, wrapped in WrapPrimitive
            // instead of sent as a bare DateTime.
            return Ok(new WrapPrimitive<DateTime>(Global_asax.LastAbsenceChange));
        }

        /// <summary>
        /// Gets a chart showing data about the user.
        /// </summary>
        /// <param name="CultureInfoName">Culture name used to select the language of the settings</param>
        public async Task<IHttpActionResult> GetUserInfo(string CultureInfoName = null)
        {
            if (!this.EnsureAccess(AccessLevel.Staff))
                return Unauthorized();

            // A null CultureInfoName, the default, goes to the helper as is. The resulting code
            // selects the language of the constant settings fetched further down.
            var LanguageCode = GetLanguageCodeFromCultureInfoName(CultureInfoName);

            (UserVariables UserVariablesObject, _) = this.GetLoginVariables();
            var colors = Global_asax.AbsenceSettings.AbsenceColor;
            var webSiteSettings = WebSiteSettings[UserVariablesObject.WebSiteID];

            // When the settings call yields null for this user, a fresh AbsenceSettings with the
            // Last30Days interval is used instead. This means the overrides below always have an
            // object to write to.
            var absenceSettings = await ELDANOR.Data.Controllers.Absence.Settings.GetAbsenceSettings(SqlUtils.GetConnection(), UserVariablesObject.UserName) ?? new ELDANOR.Data.Models.Absence.AbsenceSettings
            {
                ReportInterval = FenvoRo.Dallefen.Graphs.ReportIntervalGenerator.Last30Days
            };
            // Colors are read by position from the global list, so it needs at least four entries.
            // Whatever the stored settings held in these color fields is replaced.
            absenceSettings.AbsenceColorIllegal = colors[0].htmlcolour;
            absenceSettings.AbsenceColorLate = colors[1].htmlcolour;
            absenceSettings.AbsenceColorLegal = colors[2].htmlcolour;
            absenceSettings.AbsenceColorIllegal = colors[3].htmlcolour;
            // The visibility flags also come from the site settings for the user's WebSiteID, not
            // from the per-user settings.
            absenceSettings.AbsenceShowLegal = WebSiteSettings[UserVariablesObject.WebSiteID].Absence_ShowLegal;
            absenceSettings.AbsenceShowIllegal = WebSiteSettings[UserVariablesObject.WebSiteID].Absence_ShowIllegal;
            absenceSettings.AbsenceShowLate = WebSiteSettings[UserVariablesObject.WebSiteID].Absence_ShowLate;

            
            var defaultWebConstantSettings = this.GetSettings(UserVariablesObject.WebSiteID, LanguageCode);
            
            // The response bundles three parts in this order: site settings, language-specific
            // constant settings, then the merged absence settings.
            var wrapper = new WrapObject<WebSettings, object, ELDANOR.Data.Models.Absence.AbsenceSettings>(webSiteSettings, defaultWebConstantSettings, absenceSettings);

            return Ok(wrapper);
        }

        /// <summary>
        /// Gets the report intervals (used for pre-selecting certain date dropdown).
        /// </summary>
        public async Task<IHttpActionResult> GetReportIntervals()
        {
            // The call takes no input from the request or the login.
            var result = ReportIntervalGenerator.GetReportIntervals();
            return Ok(result);
        }

        /// <summary>
        /// Gets the number of sick registrations today.
        /// </summary>
        public async Task<IHttpActionResult> GetTodaysSick()
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            var result = RegisteredAbsenceGenerator.TodaysSick();
            return Ok(result);
        }

        /// <summary>
        /// Gets the item/que used for searching across students, courses and activities.
        /// </summary>
        public async Task<IHttpActionResult> GetSearchables()
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            UserVariables UserVariablesObject = this.GetLoginVariables().Item1;
            // Search items are built from the caller's login variables, so the result depends on
            // who is logged in.
            var searchables = await Global_asax.Search.GetAbsenceStatistics(UserVariablesObject);
            return Ok(searchables);
        }

        /// <summary>
        /// Gets a list of SMS templates 
        /// </summary>
        public async Task<IHttpActionResult> GetSMSTemplates()
        {
            var templates = await SMSHandler.LoadSMSTemplates(this.GetLoginVariables().Item1);
            return Ok(templates);
        }

        /// <summary>
        /// Gets a chart showing info for Heat Map.
        /// </summary>
        public async Task<IHttpActionResult> GetHeatMap(string searchObject, ObjectTypes ObjectType, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            // Each object type runs the permission check with its own flag before the generator is
            // called. activeOnly is passed only for activities.
            switch (ObjectType)
            {
                case ObjectTypes.Student:
                    await this.CheckIfAllowed(searchObject, CheckStudent: true, CheckActivity: false);
                    return Ok(HeatMapGenerator.GenerateStudentHeatMap(searchObject, startDate, endDate));
                case ObjectTypes.Activity:
                    if (!this.EnsureAccess(AccessLevel.Student))
                        return Unauthorized();
                    await this.CheckIfAllowed(searchObject, CheckStudent: false, CheckActivity: true);
                    return Ok(HeatMapGenerator.GenerateActivityHeatMap(searchObject, startDate, endDate, activeOnly));
            }
            // Any other ObjectType value ends here with an empty 200 response.
            return Ok();
        }

        /// <summary>
        /// Inserts a client error in the event log.
        /// </summary>
        public async Task<IHttpActionResult> ReportError()
        {
            // The body is read raw and parsed as a JsonElement. Invalid JSON makes Deserialize
            // throw, and a missing clientError or stacktrace property makes GetProperty throw
            // KeyNotFoundException.
            var jsonEncodedData = await Request.Content.ReadAsStringAsync();
            var obj = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(jsonEncodedData);

            string clientError = obj.GetProperty("clientError").GetString();
            string stacktrace = obj.GetProperty("stacktrace").GetString();
            // Both strings go into one Error entry of the shared event log, separated by a line
            // break.
            objEventLog.WriteEntry("Client Error:" + clientError + "\n\r Stack Trace: " + stacktrace, EventLogEntryType.Error);
            return Ok();
        }

        /// <summary>
        /// Gets a list of translations used by the absence UI.
        /// </summary>
        [HttpGet()]
        public async Task<IHttpActionResult> TranslationsAttendance()
        {
            // The group name Attendance selects which set of web translations is loaded and
            // returned.
            List<Translation> data = LoadWebTranslations("Attendance");
            return Ok(data);
        }
    }
}
