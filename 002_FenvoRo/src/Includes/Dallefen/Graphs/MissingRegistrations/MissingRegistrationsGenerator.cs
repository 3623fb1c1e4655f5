/*
 * Finds timetable entries whose registration is outstanding, for one teacher or for the whole
 * school, and maps the rows into MissingRegistration objects. Each method builds inline SQL and
 * parameters and reads them through SqlUtils.ReadToModel with the shared mapper. The two
 * school-wide methods first await ids from Global_asax.GetAllPersonsAbsence and pass them as the
 * @SLI_IDs table. Their SQL changes with AbsenceIgnoreSearchRestrictionsGroup, which removes that
 * id filter.
 */
using System.Collections.Generic;
using System.Data;
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.MissingRegistrations;

public class MissingRegistrationsGenerator
{

    /// <summary>
    /// Lists unverified, non-excluded entries that the given teacher is assigned to.
    /// </summary>
    public static List<MissingRegistration> GenerateTeacherMissingRegistrations(string teacher, DateTime startDate, DateTime endDate)
    {
        // The teacher value is first resolved to one SLI.ID. If no SLI row has that
        // SLI_ID_Employee, @SLI_ID stays NULL, the equality filter matches nothing and the list is
        // empty. Both range ends are cut to dates in SQL, so the last day is included. FullName is
        // trimmed, so a person with only a given name gets no trailing space.
        var sql = @"
Declare @SLI_ID Int = (Select Top 1 ID From SLI Where SLI_ID_Employee = @searchObject)

Select TempTable.*, IsNull(SLI.SLI_ID_Employee, '') As Username
, Trim(ISNULL(SLI.GivenName, '') + ' ' + ISNULL(SLI.SurName, '')) AS FullName
From (
Select Distinct RealStartDateTime, StartTime, EndTime
, Absence_Stat_TimeTableNewEntries.Activity, Absence_Stat_TimeTableNewEntries.ActivityType, Absence_Stat_TimeTableNewEntries.Course, Absence_Stat_TimeTableNewEntries.DescriptionShort, Absence_Stat_TimeTableNewEntries.ActivityDisplayName, Absence_Stat_TimeTableNewEntries.ActivityShortDescription, Absence_Stat_TimeTableNewEntries.ActivityDescription
, Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID, Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
, Absence_Stat_TimeTable_Teachers.SLI_ID

From Absence_Stat_TimeTableNewEntries
Join Absence_Stat_TimeTable_Teachers On (Absence_Stat_TimeTable_Teachers.SkemaBegivenhed_ID = Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID) And (Absence_Stat_TimeTable_Teachers.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)
Where
(Absence_Stat_TimeTableNewEntries.Verified = 0)
And (Absence_Stat_TimeTableNewEntries.RealStartDate Between CONVERT(DATE,@startDate) And CONVERT(DATE,@endDate))
and (Absence_Stat_TimeTable_Teachers.SLI_ID = @SLI_ID)
And (Absence_Stat_TimeTableNewEntries.Excluded = 0)
) As TempTable
Left Join SLI On (SLI.ID = TempTable.SLI_ID)
Order By RealStartDateTime, Activity, Course, FullName
";
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},

            new SqlParameter("searchObject", teacher)
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderToMissingRegistrations);
    }

    /// <summary>
    /// Lists verified, non-excluded entries that have an activity but no Absence_Stat_Register row
    /// for their SkemaBegivenhed_ID and SkemaBrikkerAdminServers_ID pair. The person on each row is
    /// the SLI matched by CPR on the entry.
    /// </summary>
    public static async Task<List<MissingRegistration>> GetSchoolApprovedNoReg(UserVariables UserVariablesObject, DateTime startDate, DateTime endDate)
    {
        // Only this call is awaited, and the query itself runs synchronously. The ids are sent
        // even when the flag drops the join that reads them.
        var allIds = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        // With the flag false, an entry needs a student on the same event, server and activity
        // (nulls compared as empty strings) whose SLI_ID is in @SLI_IDs. DISTINCT folds the
        // repeats that several such students would cause. RealStartDate is compared without
        // CONVERT, so the upper bound is 23:59:59.999 of endDate's day.
        var sql = @"
--DECLARE @startDate datetime = '2026-01-01'
--DECLARE @endDate datetime = '2026-10-10'

SELECT Distinct ISNULL(SLI.SLI_ID_Employee, '') AS Username
, Trim(ISNULL(SLI.GivenName, '') + ' ' + ISNULL(SLI.SurName, '')) AS FullName
, RealStartDateTime, Dato, Absence_Stat_TimeTableNewEntries.StartTime, Absence_Stat_TimeTableNewEntries.EndTime
, Absence_Stat_TimeTableNewEntries.Activity
, ISNULL(Absence_Stat_TimeTableNewEntries.ActivityType, '') AS ActivityType
, Absence_Stat_TimeTableNewEntries.Course
, Absence_Stat_TimeTableNewEntries.DescriptionShort
, Absence_Stat_TimeTableNewEntries.ActivityDisplayName
, Absence_Stat_TimeTableNewEntries.ActivityShortDescription
, Absence_Stat_TimeTableNewEntries.ActivityDescription
, Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID
, Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
, SLI.ID As SLI_ID

FROM Absence_Stat_TimeTableNewEntries
JOIN SLI ON (SLI.CPR = Absence_Stat_TimeTableNewEntries.CPR)

" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : @"
Join Absence_Stat_TimeTable_Students On (Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID = Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID)
	And (Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)
    And (IsNull(Absence_Stat_TimeTable_Students.Activity, '') = IsNull(Absence_Stat_TimeTableNewEntries.Activity, ''))

Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_Stat_TimeTable_Students.SLI_ID
") + @"

WHERE
(Absence_Stat_TimeTableNewEntries.Verified = 1)
AND NOT Exists (SELECT top 1 1 FROM Absence_Stat_Register WHERE Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID AND Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)
AND (Absence_Stat_TimeTableNewEntries.RealStartDate BETWEEN @startDate AND @endDate)
AND (Absence_Stat_TimeTableNewEntries.Excluded = 0)
And Absence_Stat_TimeTableNewEntries.Activity IS NOT NULL

ORDER BY Absence_Stat_TimeTableNewEntries.RealStartDateTime, Absence_Stat_TimeTableNewEntries.Course, Absence_Stat_TimeTableNewEntries.Activity, FullName
";
        // The SQL joins @SLI_IDs as a table with an ID column, built from allIds.
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},
            ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter<int>(allIds,"SLI_IDs"),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderToMissingRegistrations);
    }

    /// <summary>
    /// Lists unverified, non-excluded entries with an activity, one row per assigned teacher, and
    /// adds a HasRegister flag.
    /// </summary>
    public static async Task<List<MissingRegistration>> GetSchoolMissingRegistrations(UserVariables UserVariablesObject, DateTime startDate, DateTime endDate)
    {
        var allIds = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        // Any #TempTable left in the session is dropped first, because SELECT INTO fails on an
        // existing table. With the flag true, the teacher and SLI joins become LEFT joins and the
        // student filter goes, so entries with no teacher appear with an empty Username and a
        // FullName of one space. HasRegister is 1 when a non-excluded student of that entry has an
        // Absence_AdminAbsentNotices span covering its date, or when a register row has a status
        // other than DefaultAbsenceCode. An entry with only default-code rows and no notice gets
        // 0.
        var sql = @"
--DECLARE @startDate date = '2026-01-01'
--DECLARE @endDate date = '2026-10-10'

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempTable'))) 
	Drop Table #TempTable

SELECT DISTINCT RealStartDateTime, Dato, Absence_Stat_TimeTableNewEntries.StartTime, Absence_Stat_TimeTableNewEntries.EndTime
, Absence_Stat_TimeTableNewEntries.Activity, ISNULL(Absence_Stat_TimeTableNewEntries.ActivityType, '') AS ActivityType
, Absence_Stat_TimeTableNewEntries.ActivityDisplayName, Absence_Stat_TimeTableNewEntries.ActivityShortDescription, Absence_Stat_TimeTableNewEntries.ActivityDescription
, Absence_Stat_TimeTableNewEntries.Course, Absence_Stat_TimeTableNewEntries.DescriptionShort
, Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID
, Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
, Absence_Stat_TimeTable_Teachers.SLI_ID
, ISNULL(SLI.SLI_ID_Employee, '') As Username
, ISNULL(SLI.GivenName, '') + ' ' + ISNULL(SLI.SurName, '') AS FullName

Into #TempTable
FROM Absence_Stat_TimeTableNewEntries

" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "Left" : "") + @" JOIN Absence_Stat_TimeTable_Teachers ON (Absence_Stat_TimeTable_Teachers.SkemaBegivenhed_ID = Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID)
	And (Absence_Stat_TimeTable_Teachers.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)

" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "Left" : "") + @" JOIN SLI ON (SLI.ID = Absence_Stat_TimeTable_Teachers.SLI_ID)

" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : @"
Join Absence_Stat_TimeTable_Students On (Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID = Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID)
	And (Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)
    And (IsNull(Absence_Stat_TimeTable_Students.Activity, '') = IsNull(Absence_Stat_TimeTableNewEntries.Activity, ''))

Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_Stat_TimeTable_Students.SLI_ID
") + @"

WHERE
(Absence_Stat_TimeTableNewEntries.Verified = 0)
And (Absence_Stat_TimeTableNewEntries.Excluded = 0)
And (Absence_Stat_TimeTableNewEntries.RealStartDate BETWEEN CONVERT(date, @startDate) AND CONVERT(date, @endDate))
And Absence_Stat_TimeTableNewEntries.Activity IS NOT NULL


SELECT #TempTable.*
	, (CASE 
			WHEN EXISTS (
				SELECT Top 1 Absence_AdminAbsentNotices.Id
				FROM Absence_AdminAbsentNotices
				
				JOIN Absence_Stat_TimeTable_Students ON (Absence_Stat_TimeTable_Students.SLI_ID = Absence_AdminAbsentNotices.SLI_ID)
					And (Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID = #TempTable.SkemaBegivenhed_ID)
					And (Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID = #TempTable.SkemaBrikkerAdminServers_ID)
					And (IsNull(Absence_Stat_TimeTable_Students.Activity, '') = #TempTable.Activity)
					And (Absence_Stat_TimeTable_Students.Excluded = 0)

				WHERE
				(Convert(Date, #TempTable.RealStartDateTime) Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate)
			) THEN 1

			WHEN EXISTS (
				SELECT Top 1 Id
				FROM Absence_Stat_Register
				Join SkemaBrikkerAdminServers On SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID = Absence_Stat_Register.SkemaBrikkerAdminServers_ID
				WHERE
				Absence_Stat_Register.SkemaBegivenhed_ID = #TempTable.SkemaBegivenhed_ID
				AND Absence_Stat_Register.SkemaBrikkerAdminServers_ID = #TempTable.SkemaBrikkerAdminServers_ID
				And (Absence_Stat_Register.status <> SkemaBrikkerAdminServers.DefaultAbsenceCode)
			) THEN 1

	ELSE 0 End) As HasRegister

FROM #TempTable

ORDER BY #TempTable.RealStartDateTime, #TempTable.Course, #TempTable.Activity, #TempTable.FullName
";
        // DbType.Date keeps only the date part of the widened value, which is endDate's own day.
        // The SQL compares dates, so that day stays included.
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.Date, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},
            ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter<int>(allIds,"SLI_IDs"),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderToMissingRegistrations);
    }

    /// <summary>
    /// All three queries use this mapper, so each must return every column read here apart from
    /// HasRegister, since DataRow throws ArgumentException for an unknown column. DBNull strings
    /// become empty strings, and a DBNull RealStartDateTime becomes DateTime.MinValue. HasRegister
    /// is true whenever the column is absent, so only GetSchoolMissingRegistrations can give false.
    /// </summary>
    private static MissingRegistration ReaderToMissingRegistrations(DataRow row)
    {
        return new MissingRegistration
        {
            ActivityDisplayName = Convert.ToString(row["ActivityDisplayName"] is DBNull ? "" : row["ActivityDisplayName"]),
            ActivityShortDescription = Convert.ToString(row["ActivityShortDescription"] is DBNull ? "" : row["ActivityShortDescription"]),

            LastDate = Convert.ToDateTime(row["RealStartDateTime"] is DBNull ? null : row["RealStartDateTime"]),
            EndTime = Convert.ToString(row["endTime"] is DBNull ? null : row["endTime"]),
            Course = Convert.ToString(row["course"] is DBNull ? "" : row["course"]),
            CourseDescription = Convert.ToString(row["DescriptionShort"] is DBNull ? "" : row["DescriptionShort"]),
            StartTime = Convert.ToString(row["startTime"] is DBNull ? "" : row["startTime"]),
            Activity = Convert.ToString(row["Activity"] is DBNull ? "" : row["Activity"]),

            SkemaBegivenhed_ID = Convert.ToString(row["SkemaBegivenhed_ID"] is DBNull ? "" : row["SkemaBegivenhed_ID"]),
            SkemaBrikkerAdminServers_ID = Convert.ToString(row["SkemaBrikkerAdminServers_ID"] is DBNull ? "" : row["SkemaBrikkerAdminServers_ID"]),
            ActivityType = Convert.ToString(row["ActivityType"] is DBNull ? "" : row["ActivityType"]),
            HasRegister = Convert.ToBoolean(row.Table.Columns.Contains("HasRegister") ? row["HasRegister"] : true),
            FullName = Convert.ToString(row["fullname"] is DBNull ? "" : row["fullname"]),
            Username = Convert.ToString(row["Username"] is DBNull ? "" : row["Username"]),
        };
    }

}
