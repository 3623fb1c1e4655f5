/*
 * Loads a user's absence configuration from SQL resource scripts through a connection the caller
 * supplies. GetAbsenceSettings reads three result sets in order (the settings row, colour rows and
 * mobile page rows) and maps them onto one AbsenceSettings object. It returns null when the first
 * set is empty. The semester-start and reason-permission lookups are synchronous single queries
 * that close their readers before returning.
 */
using System;
using System.Threading.Tasks;
using System.Data;
using System.Data.Common;
using TimeTableDLL;
using ELDANOR.Common;
using ELDANOR.Data.Models.Absence;
using System.Collections.Generic;
using AbsenceSettings = ELDANOR.Data.Models.Absence.AbsenceSettings;

namespace ELDANOR.Data.Controllers.Absence
{
    public static class Settings
    {
        /// <summary>
        /// Get absence settings
        /// </summary>
        public static async Task<AbsenceSettings> GetAbsenceSettings(DbConnection conn, string username)
        {
            AbsenceSettings absenceSettings = new AbsenceSettings();

            var sql = Helper.LoadResourceAsString("Absence.GetAbsenceSettings.sql");

            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;

            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@username", Value = username, SqlDbType = SqlDbType.NVarChar });

            var dataSet = await SqlHandler.FillDataSetAsync(cmd);

            var dt = dataSet.Tables[0];
            // With no settings row, null is returned before the colour and page sets are read.
            if (dt.Rows.Count == 0)
            {
                return null;
            }

            absenceSettings.ShowAbsenceReason = (bool)dt.Rows[0]["AllowStudentsReason"];

            absenceSettings.TooLate = (int)dt.Rows[0]["TooLate"];

            absenceSettings.ShowPercentOnStudentStat = (bool)dt.Rows[0]["ShowPercentOnStudentStat"];

            // With a cutoff day, DaysBack and StudentReasonDaysBack both get the value computed
            // from CutoffDayOfMonth. Otherwise each comes from its own column, and both columns
            // must be non-null.
            if ((bool)dt.Rows[0]["UseCutoffDay"])
            {
                var daysBack = ELDANOR.Common.Absence.CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay((int)dt.Rows[0]["CutoffDayOfMonth"]);

                absenceSettings.DaysBack = daysBack;
                absenceSettings.StudentReasonDaysBack = daysBack;
            }
            else
            {
                absenceSettings.DaysBack = (int)dt.Rows[0]["DaysBack"];
                absenceSettings.StudentReasonDaysBack = (int)dt.Rows[0]["StudentReasonDaysBack"];
            }

            absenceSettings.UseCards = (bool)dt.Rows[0]["UseCards"];

            absenceSettings.ShowCourse = (bool)dt.Rows[0]["ShowCourse"];

            absenceSettings.ShowActivity = (bool)dt.Rows[0]["ShowActivity"];

            absenceSettings.ShowGrades = (bool)dt.Rows[0]["ShowGrades"];

            // The TimeIntervalForCalculation column is cast to ReportIntervalEnum and turned into
            // the student's reporting interval using the same connection.
            absenceSettings.ReportInterval = Generators.ReportIntervalGenerator.GetStudentInterval(conn, username, (ReportIntervalEnum)dt.Rows[0]["TimeIntervalForCalculation"]);

            // Null view-access limits become 0, and a null admin-notes flag counts as false.
            absenceSettings.ViewAccessDaysBack = dt.Rows[0]["ViewAccessDaysBack"] == DBNull.Value ? 0 : (int)dt.Rows[0]["ViewAccessDaysBack"];

            absenceSettings.ViewAccessDaysForward = dt.Rows[0]["ViewAccessDaysForward"] == DBNull.Value ? 0 : (int)dt.Rows[0]["ViewAccessDaysForward"];

            absenceSettings.ShowAdminTeacherNotes = dt.Rows[0]["ShowAdminTeacherNotesInApp"] != DBNull.Value && (bool)dt.Rows[0]["ShowAdminTeacherNotesInApp"];

            // colours
            dt = dataSet.Tables[1];

            foreach (DataRow row in dt.Rows)
            {
                var colorType = (int)row["type"];
                var htmlColor = row["htmlcolour"].ToString();

                // Colour types 0 to 3 map to present, late, legal and illegal. Other types are
                // ignored, and a later row of the same type overwrites an earlier one.
                switch (colorType)
                {
                    case 0:
                        absenceSettings.AbsenceColorPresent = htmlColor;
                        break;
                    case 1:
                        absenceSettings.AbsenceColorLate = htmlColor;
                        break;
                    case 2:
                        absenceSettings.AbsenceColorLegal = htmlColor;
                        break;
                    case 3:
                        absenceSettings.AbsenceColorIllegal = htmlColor;
                        break;
                }
            }

            // mobile admin access
            dt = dataSet.Tables[2];

            // Pages is assigned only when the third set has rows, and each page value is added
            // once even if it appears on several rows.
            if (dt.Rows.Count != 0)
            {
                absenceSettings.Pages = new List<ELDANOR.Common.App.AbsencePage>();

                foreach (DataRow row in dt.Rows)
                {
                    var pageType = (ELDANOR.Common.App.AbsencePage)(int)row["Page"];

                    if (!absenceSettings.Pages.Contains(pageType))
                    {
                        absenceSettings.Pages.Add(pageType);
                    }
                }
            }

            return absenceSettings;
        }


        /// <summary>
        /// Get absence semester start date.
        /// </summary>
        public static DateTime GetSemesterStartdate(DbConnection conn,string username)
        {
            // The username goes through InjectProtect and is then sent as a parameter. Both a
            // missing row and a null start date yield 1 January 1900.
            SqlHandler.InjectProtect(ref username);

            var sql = Helper.LoadResourceAsString("Absence.GetSemesterStartdate.sql");

            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;

            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@username", Value = username, SqlDbType = SqlDbType.NVarChar });

            var sqlReader = cmd.ExecuteReader();

            if (!sqlReader.HasRows)
            {
                sqlReader.Close();
                return new DateTime(1900, 1, 1) ;
            }

            sqlReader.Read();

            var startDateSemester = sqlReader["ELEV_I_SKOLEFORLOB_StartDato"] != DBNull.Value ? (DateTime)sqlReader["ELEV_I_SKOLEFORLOB_StartDato"] : new DateTime(1900, 1, 1);

            sqlReader.Close();

            return startDateSemester;
        }

        /// <summary>
        /// Get whether the student is allowed to write an reason 
        /// </summary>
        public static bool GetAllowReason(DbConnection conn, string username)
        {
            // Returns true when the query yields any row and false otherwise; the row contents are
            // never read.
            var sql = Helper.LoadResourceAsString("Absence.GetAllowReason.sql");

            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;

            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@username", Value = username, SqlDbType = SqlDbType.NVarChar });

            var sqlReader = cmd.ExecuteReader();

            var found = sqlReader.HasRows;

            sqlReader.Close();

            return found;
        }
    }
}
