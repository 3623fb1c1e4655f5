/*
 * Web API controller that serves one student's absence statistics, notes, grades, SMS history and
 * profile, and lets staff and students write absence reasons, notes, follow-up logs, monitoring
 * entries and messages. Most actions first call ControllerExtensions.EnsureAccess or EnsureStudent
 * for the caller's access level. Student-specific reads then call CheckIfAllowed, turn the
 * username into an SLI_ID and pass it to a generator with a connection from SqlUtils. Write
 * actions mostly parse the raw JSON body with JsonElement and then stamp the shared
 * LastAbsenceChange timestamp from Global_asax. Reason submission uses
 * GetStudentSameRegisteredAbsence and RowToEventId to spread one reason over the student's other
 * events. Bulk messaging picks the mail account once and then calls SendEmailToStudent for each
 * student.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using FenvoRo.Dallefen;
using FenvoRo.Dallefen.Graphs;
using FenvoRo.Dallefen.Graphs.Reports;
using FenvoRo.Dallefen.Graphs.StudenNotes;
using FenvoRo.Dallefen.Graphs.StudentInfo;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Models;
using static FenvoRo.My.Resources.Resources;
using static FenvoRo.Dallefen.Graphs.HeatMap.HeatMapGenerator;
using static FenvoRo.Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator;
using static FenvoRo.Searches.Search;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Controllers.Absence.Generators;
using static FenvoRo.Global_asax;
using FenvoRo.Dallefen.Absence;
using FenvoRo.Dallefen.Graphs.SMS;
using FenvoRo.Dallefen.Graphs.Tendency;
using FenvoRo.Dallefen.SMS;
using ELDANOR.Data.Models.Absence.Ambiguous;
using System.Security.Policy;
using System.Dynamic;
using ELDANOR.Common;
using static System.Collections.Specialized.BitVector32;
using System.Drawing.Text;
using System.Text.Json.Serialization;
using ELDANOR.Data.Models.Absence.Students;
using System.Data.Common;
using Notes = FenvoRo.Dallefen.Absence.Notes;
using ELDANOR.Data.Models.Absence;
using AbsenceData = FenvoRo.Dallefen.Graphs.StudentAbsence.AbsenceData;
using ReportIntervalGenerator = FenvoRo.Dallefen.Graphs.ReportIntervalGenerator;
using ReportsGenerator = FenvoRo.Dallefen.Graphs.Reports.ReportsGenerator;
using Student = FenvoRo.Searches.Student;

namespace FenvoRo.Controllers.Absence;

/// <summary>
/// Actions return Unauthorized, NotFound or Ok. Some actions let exceptions escape: CheckIfAllowed,
/// GetProperty on a missing JSON property, and the explicit throw in
/// GetContactTeacherAbsenceReport.
/// </summary>
public class StudentController : ApiController
{

    /// <summary>
    /// The caller must pass EnsureAccess for the Student level. If the caller's access level is
    /// exactly Student, the requested username must also equal their own login name. Example:
    /// student "abc" asking for "abc" gets true and asking for "xyz" gets false. A caller whose
    /// level is not Student skips the name comparison, so any name passes.
    /// </summary>
    public bool EnsureStudent(string searchObject)
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.Student))
        {
            return false;
        }
        if (ControllerExtensions.GetAccessLevel(this) == AccessLevel.Student && ControllerExtensions.GetUsername(this) != searchObject)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Here searchObject is not a username. It is a JSON string holding an activity and a list of
    /// activity types, and the follow-up rows for that activity in the date range are generated
    /// from it.
    /// </summary>
    public async Task<IHttpActionResult> GetAbsenceFollowUp(System.DateTime startDate, System.DateTime endDate, string searchObject)
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        ActivityTypeSearch act = JsonSerializer.Deserialize<ActivityTypeSearch>(searchObject);
        // If ActivityTypes is absent, the null-conditional operator gives null and that null goes
        // to GenerateFollowup as it is.
        List<string> actTypes = act.ActivityTypes?.Select(x => x.value).ToList();

        IEnumerable<FollowupData> Result = ELDANOR.Data.Controllers.Absence.Generators.FollowupGenerator.GenerateFollowup(SqlUtils.GetConnection(), act.Activity, startDate, endDate, actTypes);

        // When the login has AbsenceStatTeacherGroup set, only rows whose SLI_ID is among the
        // caller's allowed entities are kept. The Where is deferred, so it runs when Ok serializes
        // the result.
        if (UserVariablesObject.AbsenceStatTeacherGroup)
        {
            var AllowedEntities = await FenvoRo.Searches.Search.LoadAllowedAbsenceEntities(UserVariablesObject);

            Result = Result.Where(x => AllowedEntities.SLI_IDs.Contains(x.SLI_ID));
        }

        return Ok(Result);
    }



    /// <summary>
    /// Returns only the ActivityType column of the query as a list of strings, one per row and in
    /// query order, with no de-duplication here.
    /// </summary>
    public async Task<IHttpActionResult> GetActivitiesAndActivityTypesNew()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }
        string SQL = FenvoRo.My.Resources.Resources.GetAllActivitiesAndActivityTypes;

        // The resource query gets a "searchObject" parameter set to an empty string.
        var Params = new List<SqlParameter>() { new SqlParameter("searchObject", "") };
        DataTable ds = SqlUtils.ReadSqlDataset(SQL, Params).Tables[0];

        List<string> Result = new();

        foreach (DataRow row in ds.Rows)
        {
            Result.Add(row["ActivityType"].ToString());
        }

        return Ok(Result);
    }

    /// <summary>
    /// Older endpoint in which the student name, server id and reason all come from the request
    /// body.
    /// </summary>
    [Obsolete("Is used by old statistics. Use GiveStudentReason instead. Studentmodel.cs delete aswell")]
    [HttpPost]
    public async Task<IHttpActionResult> GetGiveStudentReason(StudentReasonReaquest studentReasonReaquest)
    {
        // The authorization check uses the student name taken from the request body, so a
        // Student-level caller passes only for their own name.
        if (!EnsureStudent(studentReasonReaquest.student))
        {
            return Unauthorized();
        }

        // The Convert.ToInt32 on serverId throws FormatException on a non-numeric string.
        TimetableItem item = new()
        {
            AbsenceReason = studentReasonReaquest.reason,
            AdminServerId = Convert.ToInt32(studentReasonReaquest.serverId),
            TimetableId = studentReasonReaquest.eventId
        };

        // If giveAllDay converts to true, the single item is replaced by every event returned by
        // StudentSameRegisteredAbsence for this student, each carrying the same reason. Otherwise
        // only the one event is written.
        var newList = System.Convert.ToBoolean(studentReasonReaquest.giveAllDay) ? GetStudentSameRegisteredAbsence(studentReasonReaquest.student, item) : new List<TimetableItem>(1) { item };

        await Reason.CreateAbsenceReason(SqlUtils.GetConnection(), studentReasonReaquest.student, newList);

        // LastAbsenceChange is a shared timestamp imported with using static from Global_asax.
        // Every write action in this controller sets it after changing data.
        LastAbsenceChange = DateTime.Now;

        return Ok(true);
    }

    [HttpPost]
    public async Task<IHttpActionResult> GiveStudentReason(StudentReasonRequest studentReasonReaquest)
    {
        var (UserVariablesObject, absenceInfo) = ControllerExtensions.GetLoginVariables(this);

        // Per-login setting. When students are not allowed to give reasons, the request is refused
        // before any lookup.
        if (!UserVariablesObject.Absence.AllowStudentsReason)
        {
            return Unauthorized();
        }

        // EnsureStudent is given the caller's own name, so the name comparison always matches and
        // only the access level decides.
        if (!EnsureStudent(UserVariablesObject.UserName))
        {
            return Unauthorized();
        }

        TimetableItem item = new()
        {
            AbsenceReason = studentReasonReaquest.reason,
            AdminServerId = studentReasonReaquest.serverId,
            TimetableId = studentReasonReaquest.eventId
        };

        // The expansion to the whole day uses the login name, so only the caller's own registered
        // absence is affected.
        var newList = System.Convert.ToBoolean(studentReasonReaquest.giveAllDay) ? GetStudentSameRegisteredAbsence(UserVariablesObject.UserName, item) : new List<TimetableItem>(1) { item };


       // Returns a row if the event exists in either the new-entries table or the statistics
       // timetable with a start no more than StudentReasonDaysBack days ago. DateDiff(day, ...)
       // counts midnight crossings. With a setting of 7, an event that started 7 calendar days ago
       // passes and one from 8 days ago does not. A future event gives a negative difference and
       // also passes.
       string strSQL = @"
Select Top 1 1
From Absence_TimeTableNewEntries
Where
SkemaBrikkerAdminServers_ID	= @SkemaBrikkerAdminServers_ID
And SkemaBegivenhed_ID = @SkemaBegivenhed_ID
And DateDiff(day, RealStartDate, GetDate()) <= @StudentReasonDaysBack

Union

Select Top 1 1
From Absence_Stat_TimeTable
Where
SkemaBrikkerAdminServers_ID	= @SkemaBrikkerAdminServers_ID
And SkemaBegivenhed_ID = @SkemaBegivenhed_ID
And DateDiff(day, StartDate, GetDate()) <= @StudentReasonDaysBack
";

        // This existence check opens its own connection through userManagement, separate from the
        // SqlUtils connection used for the write below.
        using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            using (SqlCommand SQLCmd = new SqlCommand(strSQL, LocalSQLDBConnection))
            {
                SQLCmd.Parameters.AddWithValue("StudentReasonDaysBack", UserVariablesObject.Absence.StudentReasonDaysBack);
                SQLCmd.Parameters.AddWithValue("SkemaBrikkerAdminServers_ID", studentReasonReaquest.serverId);
                SQLCmd.Parameters.AddWithValue("SkemaBegivenhed_ID", studentReasonReaquest.eventId);

                // Only HasRows is inspected. The reader is disposed before the write, so the check
                // and the write do not share an open reader.
                using (var reader = await SQLCmd.ExecuteReaderAsync())
                {
                    // Check if the result set is empty
                    if (!reader.HasRows)
                    {
                        return Unauthorized();
                    }
                }
            }

            // Reached only when the event was found inside the allowed window.
            await Reason.CreateAbsenceReason(SqlUtils.GetConnection(), UserVariablesObject.UserName, newList);

            LastAbsenceChange = DateTime.Now;

            return Ok(true);
        }
    }

    /// <summary>
    /// Returns the student's absence totals for the date range. EnsureStudent lets a student read
    /// only their own data, and CheckIfAllowed limits staff to the students they may open.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentAbsence(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        // The SLI_ID is looked up only after both checks, so a refused caller never triggers the
        // lookup.
        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);



        return Ok(ELDANOR.Data.Controllers.Absence.Generators.StudentAbsenceGenerator.GenerateStudentAbsence(SqlUtils.GetConnection(), SLI_ID, startDate, endDate));
    }

    /// <summary>
    /// Same checks and SLI_ID lookup as GetStudentAbsence, with the totals grouped per activity.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentAbsencePrActivity(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);


        return Ok(ELDANOR.Data.Controllers.Absence.Generators.StudentAbsenceGenerator.GenerateStudentAbsencePrActivity(SqlUtils.GetConnection(), SLI_ID, startDate, endDate));
    }

    /// <summary>
    /// Same checks and SLI_ID lookup as GetStudentAbsence, with the totals grouped per course.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentAbsencePrCourse(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);


        return Ok(ELDANOR.Data.Controllers.Absence.Generators.StudentAbsenceGenerator.GenerateStudentAbsencePrCourse(SqlUtils.GetConnection(), SLI_ID, startDate, endDate));
    }

    /// <summary>
    /// Same checks and SLI_ID lookup as GetStudentAbsence, with the data shaped for the student's
    /// bar chart.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentBarChart(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);


        return Ok(BarChartGenerator.GenerateStudentBarChart(SqlUtils.GetConnection(), SLI_ID, startDate, endDate));
    }



    /// <summary>
    /// Staff-only endpoint. The TeacherGroup check replaces EnsureStudent, so a Student-level
    /// caller cannot read grades here.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentGrades(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }


        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);


        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);


        List<ELDANOR.Data.Models.Absence.Grades> grades = GradesGenerator.GenerateGrades(SqlUtils.GetConnection(), SLI_ID, startDate, endDate);

        return Ok(grades);
    }

    public async Task<IHttpActionResult> GetStudentNotes(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }


        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        // counselorAccess and the caller's username are passed to the generator along with the
        // student name, so what comes back can depend on who is asking.
        bool counselorAccess = ControllerExtensions.EnsureAccess(this, AccessLevel.Counselor);
        string userName = ControllerExtensions.GetUsername(this);

        var Result = await StudentNotesGenerator.GenerateStudentNotes(searchObject, startDate, endDate, counselorAccess, userName);

        return Ok(Result);
    }

    /// <summary>
    /// Student-facing notes endpoint. Besides passing the Student-level check, the requested name
    /// must equal the caller's own login name.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentNotesForStudents(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.Student))
        {
            return Unauthorized();
        }

        bool counselorAccess = ControllerExtensions.EnsureAccess(this, AccessLevel.Counselor);
        string userName = ControllerExtensions.GetUsername(this);

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        // A teacher calling this endpoint for another student is also refused here, because the
        // name must match the caller exactly.
        if (searchObject != userName)
        {
            return Unauthorized();
        }

       
        // Unlike GetStudentNotes, this generator is called without the username and without await.
        return Ok(StudentNotesGenerator.GenerateStudentNotesForStudents(searchObject, startDate, endDate, counselorAccess));
    }

    /// <summary>
    /// Older registered-absence endpoint. It passes fixed boolean flags to the generator, unlike
    /// GetStudentRegisteredAbsenceNew, which sets respectVisibleForStudent by caller level.
    /// </summary>
    [Obsolete("Can be delete when old statistics is deleted")]
    public async Task<IHttpActionResult> GetStudentRegisteredAbsence(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);

        return Ok(RegisteredAbsenceGenerator.GenerateStudentRegisteredAbsence(SqlUtils.GetConnection(), SLI_ID, startDate, endDate, false, true, false));
    }

    /// <summary>
    /// Older student-facing variant with the same access checks, calling the ForStudents generator
    /// with a single false flag.
    /// </summary>
    [Obsolete("Can be delete when old statistics is deleted")]
    public async Task<IHttpActionResult> GetStudentRegisteredAbsenceForStudents(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);

        return Ok(RegisteredAbsenceGenerator.GenerateStudentRegisteredAbsenceForStudents(SqlUtils.GetConnection(), SLI_ID, startDate, endDate, false));
    }

    /// <summary>
    /// Registered absence for the range, passed through the same two access checks as
    /// GetStudentAbsence.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentRegisteredAbsenceNew(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        // True only when the caller's level is exactly Student, so that the generator can apply
        // the visible-for-student setting for students and not for staff.
        bool respectVisibleForStudent = ControllerExtensions.GetAccessLevel(this) == AccessLevel.Student;

        int SLI_ID = await Global_asax.GetSLIFromUsername(searchObject);

        return Ok(RegisteredAbsenceGenerator.GenerateStudentRegisteredAbsence(SqlUtils.GetConnection(), SLI_ID, startDate, endDate, false, respectVisibleForStudent: respectVisibleForStudent));
    }





    /// <summary>
    /// Runs the StudentSameRegisteredAbsence resource query with the student name, event id and
    /// admin server id, and maps each returned row into a TimetableItem. Used by both reason
    /// endpoints when giveAllDay is set.
    /// </summary>
    private List<TimetableItem> GetStudentSameRegisteredAbsence(string student, IEventItem e)
    {

        string strSQL = FenvoRo.My.Resources.Resources.StudentSameRegisteredAbsence;
        // The reason is read once into a local so that the row lambda copies the same text into
        // every item.
        var reason = e.AbsenceReason;


        var Params = new List<SqlParameter> { new SqlParameter("searchObject", student), new SqlParameter("eventId", e.TimetableId), new("adminId", e.AdminServerId) };
        return SqlUtils.ReadToModel(strSQL, Params, Row => RowToEventId(reason, Row));
    }



    /// <summary>
    /// Staff-only view of the SMS messages for a student in the date range, keyed by username
    /// rather than SLI_ID.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentSms(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }
        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);
        return Ok(SmsGenerator.GenerateSms(searchObject, startDate, endDate));
    }

    /// <summary>
    /// Staff-only tendency data for a student, also keyed by username.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentTendency(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);

        var Result = TendencyGenerator.GenerateStudentTendency(searchObject, startDate, endDate);
        
        return Ok(Result);
    }
    

    /// <summary>
    /// Builds a TimetableItem from one query row. The admin server id is converted to int, the
    /// event id is kept as a string, and the reason passed in is attached.
    /// </summary>
    private static TimetableItem RowToEventId(string reason, DataRow row)
    {
        return new TimetableItem()
        {
            AbsenceReason = reason,
            AdminServerId = Convert.ToInt32(row["SkemaBrikkerAdminServers_ID"]),
            TimetableId = Convert.ToString(row["SkemaBegivenhed_ID"])
        };
    }



    /// <summary>
    /// Returns the student profile, or NotFound when the generator gives null.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentInfo(string student)
    {
        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        // Check acccess
        if (AbsenceAccess.GetAccessLevel(UserVariablesObject) == AccessLevel.Student)
        {
            // The null-coalescing makes a null name and an empty name compare as equal. A
            // Student-level caller asking for their own name skips the TeacherGroup check, and any
            // other name requires it.
            if ((student ?? "") != (UserVariablesObject.UserName ?? ""))
            {
                if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup)) return Unauthorized();
            }
        }
        else
        {
            if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup)) return Unauthorized();
        }

        // This runs after the level checks in both branches, so even a student viewing themselves
        // goes through CheckIfAllowed.
        await ControllerExtensions.CheckIfAllowed(this, student, true);


        var result = StudentInfoGenerator.GetAbsenceStudent(student, UserVariablesObject);

        if (result == null)
            return NotFound();
        

        return Ok(result);
    }

    /// <summary>
    /// The FromDate and ToDate strings are passed to Notes unparsed, together with the caller's
    /// login variables.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentNotesForTooltip(int SLI_ID, string FromDate, string ToDate)
    {
        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        // The shared change timestamp is set here as well, although this action only reads notes.
        LastAbsenceChange = DateTime.Now;

        var notes = Notes.GetStudentNotesForTooltip(SLI_ID, FromDate, ToDate, UserVariablesObject);
        return Ok(notes);
    }

    [Obsolete("Is not used")]
    public async Task<IHttpActionResult> GetStudentReportIntervals(string Student)
    {
        // Check acccess
        if (!EnsureStudent(Student))
        {
            return Unauthorized();
        }

        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, Student, true);

        // Reads the report intervals for the student named in the query string after the usual
        // student and CheckIfAllowed checks.
        List<ReportInterval> Result = ReportIntervalGenerator.GetStudentReportIntervals(Student);
        return Ok(Result);
    }


    /// <summary>
    /// For logins restricted by AbsenceStatTeacherGroup, the target must be one of the allowed
    /// activities, one of the allowed user values or the caller's own name. Otherwise a plain
    /// Exception is thrown instead of an Unauthorized result.
    /// </summary>
    public async Task<IHttpActionResult> GetContactTeacherAbsenceReport(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        // Check if allowed to open student
        if (UserVariablesObject.AbsenceStatTeacherGroup && !UserVariablesObject.AllowedAbsenceActivities.Contains(searchObject) && !UserVariablesObject.AllowedAbsenceUsers.ContainsValue(searchObject) && UserVariablesObject.UserName != searchObject)
        {
            throw new Exception("Unauthorized");
        }
        // Logins without AbsenceStatTeacherGroup reach the generator for any searchObject once
        // they pass the TeacherGroup check.
        AbsenceData[] result = FenvoRo.Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.GenerateContactTeacher(searchObject, startDate, endDate);
        return Ok(result);
    }

    /// <summary>
    /// Writes one follow-up log entry per SLI_ID in the body. The caller's own SLI_ID is recorded
    /// as the author.
    /// </summary>
    public async Task<IHttpActionResult> MarkFollowUp()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        MarkFollowUp followUpData = JsonSerializer.Deserialize<MarkFollowUp>(body);
        // An empty SLI_IDs list writes nothing and still returns Ok. Each entry gets its own
        // DateTime.Now, so the timestamps within one request can differ slightly.
        foreach (int element in followUpData.SLI_IDs)
        {
            // Null strings in the body are stored as empty strings, so the log never receives null
            // for message, subject, from or to.
            ELDANOR.Data.Controllers.Absence.Generators.FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), element.ToString(), followUpData.Message ?? "", followUpData.EmailSubject ?? "", followUpData.IsEmail, followUpData.IsCSV, DateTime.Now, followUpData.MessageFrom ?? "", followUpData.MessageTo ?? "", UserVariablesObject.SLI_ID.ToString());
        }

        return Ok();
    }

    /// <summary>
    /// Deletes a note by id. The note's stored timetable ids are looked up first so that DeleteNote
    /// receives the event it was attached to.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> DeleteAbsenceNote()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);
        int id = bodyObj.GetProperty("id").GetInt32();
        string entityType = bodyObj.GetProperty("entityType").GetString();
        int SLI_ID = bodyObj.GetProperty("SLI_ID").GetInt32();


        // The lookup runs before the entity type is checked, so it happens even when nothing is
        // deleted.
        AbsenceNote Result = FenvoRo.Dallefen.Absence.Notes.GetTimetableInformationOnNote(id);


        // Only the two note entity-type names lead to a delete. Any other entityType returns Ok
        // without changing data.
        if (entityType == "AbsenceNote" || entityType == "Absence_Notes")
        {
            FenvoRo.Dallefen.Absence.Notes.DeleteNote(id, Result.Skemabegivenhed_ID, Result.SkemaBrikkerAdminServers_ID, SLI_ID);
            LastAbsenceChange = DateTime.Now;


        }
        return Ok();
    }
    
    /// <summary>
    /// Creates a note for the student in the body and returns the new note's id. Every listed JSON
    /// property is required, and GetProperty throws KeyNotFoundException when one is missing.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> CreateAbsenceNote()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }


        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);

        int SLI_ID = bodyObj.GetProperty("SLI_ID").GetInt32();
        string note = bodyObj.GetProperty("notetext").GetString();
        // The integer from the body is cast straight to NoteType.
        NoteType noteType = (NoteType)bodyObj.GetProperty("notetype").GetInt32();
        bool isVisibleForStudent = bodyObj.GetProperty("isVisibleForStudent").GetBoolean();


        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        // Owner and owner domain come from the login, not the body, and the user group is stored
        // as the string "0".
        int id = await FenvoRo.Dallefen.Absence.Notes.CreateNote(new AbsenceNote() { note = note, owner = UserVariablesObject.UserName, ownerdomain = UserVariablesObject.Domain, SLI_ID = SLI_ID, notetype = noteType, userGroup = 0.ToString(), IsVisibleForStudent = isVisibleForStudent });

        LastAbsenceChange = DateTime.Now;

        return Ok(id);
    }

    /// <summary>
    /// Replaces a note's text, type, user group and visibility. All listed properties are required
    /// in the body.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> UpdateAbsenceNote()
    {
        // Check access
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);

        int id = bodyObj.GetProperty("id").GetInt32();
        string note = bodyObj.GetProperty("notetext").GetString();
        int SLI_ID = bodyObj.GetProperty("SLI_ID").GetInt32();
        NoteType noteType = (NoteType)bodyObj.GetProperty("notetype").GetInt32();
        string userGroup = bodyObj.GetProperty("userGroup").GetString();
        bool isVisibleForStudent = bodyObj.GetProperty("isVisibleForStudent").GetBoolean();



        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;
        // The stored note is read so that its event id and admin server id are carried over. The
        // update therefore keeps the note attached to the same timetable event whatever the client
        // sends.
        AbsenceNote existingNote = Notes.GetTimetableInformationOnNote(id);
        // Owner and domain are set to the current caller, so editing a note also moves its
        // ownership to whoever saved it.
        Notes.UpdateNote(new AbsenceNote() { id = id, note = note, owner = UserVariablesObject.UserName, ownerdomain = UserVariablesObject.Domain, SLI_ID = SLI_ID, notetype = noteType, userGroup = userGroup, IsVisibleForStudent = isVisibleForStudent, Skemabegivenhed_ID = existingNote.Skemabegivenhed_ID, SkemaBrikkerAdminServers_ID = existingNote.SkemaBrikkerAdminServers_ID});


        LastAbsenceChange = DateTime.Now;

        return Ok();
    }



    /// <summary>
    /// Saves the two extended municipality access dates for a student and records the caller's
    /// SLI_ID with them.
    /// </summary>
    public async Task<IHttpActionResult> SaveExtendedMunicipalityAccess()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        // Extract Parameters
        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);

        int SLI_ID = bodyObj.GetProperty("SLI_ID").GetInt32();
        JsonElement SearchableCvDate = bodyObj.GetProperty("SearchableCvDate");
        JsonElement IndependentUseOfJobLogDate = bodyObj.GetProperty("IndependentUseOfJobLogDate");

        LastAbsenceChange = DateTime.Now;

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

        // A JSON null date becomes a null argument. Any other value goes through GetDateTime,
        // which accepts only an ISO 8601 date string and throws otherwise.
        FenvoRo.Dallefen.Absence.ExtendedMunicipalityAccess.SaveExtendedMunicipalityAccessDates(SLI_ID, (int)UserVariablesObject.SLI_ID, SearchableCvDate.ValueKind == JsonValueKind.Null ? null : SearchableCvDate.GetDateTime(),
       IndependentUseOfJobLogDate.ValueKind == JsonValueKind.Null ? null : IndependentUseOfJobLogDate.GetDateTime());

        return Ok();
    }

    /// <summary>
    /// Sends one HTML email to the student's address from the absence profile. It returns false
    /// when the address is blank or no mail account can be found, and true once the send call
    /// completes.
    /// </summary>
    public async Task<bool> SendEmailToStudent(UserVariables UserVariablesObject, string AbsolutePath, string Message, string UserName, string MailSubject, int MailID = 0)
    {
        string mailAddress = FenvoRo.Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(UserName, UserVariablesObject).Email;

        if (string.IsNullOrWhiteSpace(mailAddress))
        {
            return false;
        }

        // A MailID of 0 means no account was chosen by the caller. The first domain account whose
        // domain matches the login domain case-insensitively and has a mail server configured is
        // then used.
        if (MailID == 0)
        {
            var domain = domainAccounts.FirstOrDefault(x => x.Domain.ToLower() == UserVariablesObject.Domain.ToLower() && x.MailAccount != null && !string.IsNullOrEmpty(x.MailAccount.MailServer));
            if (domain == null)
            {
                // The failure goes to the event log with the request path and method name, and the
                // method returns false instead of throwing.
                objEventLog.WriteEntry("(" + AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName("SendEmailToStudent") + ") No domain found matching - " + UserVariablesObject.Domain, System.Diagnostics.EventLogEntryType.Error);

                return false;
            }
            MailID = domain.MailAccount.ID;
        }

        var mailaccount = userManagement.GetMailAccount(MailID);

        // The sender address depends on the mail provider of the chosen account and on the
        // caller's user name and domain.
        var from = ReturnMailSenderBasedOnMailProvider(AbsolutePath, UserVariablesObject, mailaccount, mailaccount.MailServerUserName, UserVariablesObject.UserName, UserVariablesObject.Domain);


        // Windows line breaks are turned into <br> because the message is sent with the HTML flag
        // set to true.
        await userManagement.SendMailAsync(MailID, from, mailAddress, MailSubject, Message.Replace("\r\n", "<br>"), true);

        return true;
    }

    /// <summary>
    /// Sends one message to one student by username, as SMS, email or both, depending on the two
    /// flags. Send results are not reported back; the action returns Ok once the sends complete.
    /// </summary>
    public async Task<IHttpActionResult> SendMessageToStudent()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();
        
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);

        string Message = bodyObj.GetProperty("Message").GetString();
        string UserName = bodyObj.GetProperty("UserName").GetString();
        bool confidential = bodyObj.GetProperty("confidential").GetBoolean();
        bool AllowReply = bodyObj.GetProperty("AllowReply").GetBoolean();
        bool isSMS = bodyObj.GetProperty("isSMS").GetBoolean();
        bool isEmail = bodyObj.GetProperty("isEmail").GetBoolean();
        string EmailSubject = bodyObj.GetProperty("EmailSubject").GetString();

        

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

       

        if (isSMS)
        {
            await SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, UserVariablesObject);
        }

        if (isEmail)
        {
            string AbsolutePath = Request.RequestUri.AbsolutePath;
            
            // No MailID is given, so SendEmailToStudent looks up the domain mail account itself on
            // each call.
            await SendEmailToStudent(UserVariablesObject, AbsolutePath, Message, UserName, EmailSubject);
        }

        return Ok();
    }

    /// <summary>
    /// Bulk version keyed by SLI_IDs. It returns how many SMS and emails counted as sent, and
    /// writes a follow-up log entry for each student it messages.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> SendMessageToStudents()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        string AbsolutePath = Request.RequestUri.AbsolutePath;
       
        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);

        string Message = bodyObj.GetProperty("Message").GetString();
        // Each array element is turned into its JSON text and then parsed, so both 12 and "34" are
        // accepted and give 12 and 34.
        List<int> SLI_IDs = bodyObj.GetProperty("SLI_IDs").EnumerateArray().Select(x=> Convert.ToInt32(x.ToString())).ToList();
        bool confidential = bodyObj.GetProperty("confidential").GetBoolean();
        bool AllowReply = bodyObj.GetProperty("AllowReply").GetBoolean();
        bool isSMS = bodyObj.GetProperty("isSMS").GetBoolean();
        bool isEmail = bodyObj.GetProperty("isEmail").GetBoolean();
        string EmailSubject = bodyObj.GetProperty("EmailSubject").GetString();



        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;

       
        int MailID = 0;

        // The mail account is resolved once before the loop and passed to every SendEmailToStudent
        // call. If email is requested and no account matches, the action returns Ok before sending
        // anything, including the SMS messages.
        if (isEmail)
        {
            var domain = domainAccounts.FirstOrDefault(x => x.Domain.ToLower() == UserVariablesObject.Domain.ToLower() && x.MailAccount != null && !string.IsNullOrEmpty(x.MailAccount.MailServer));
            if (domain == null)
            {
                objEventLog.WriteEntry("(" + AbsolutePath + ") No domain found matching - " + UserVariablesObject.Domain, System.Diagnostics.EventLogEntryType.Error);

                return Ok();
            }
            MailID = domain.MailAccount.ID;
        }
        int SMSCounter = 0;
        int EmailCounter = 0;

        foreach (int element in SLI_IDs)
        {
            Student value = await Searches.Search.GetStudentFromSLI(element);

            // SLI_IDs with no student or no username are skipped silently and are not counted.
            if (value == null || value.Username == null)
                continue;


            string UserName = value.Username;

            // Test if the student is in Absence Database
            var AbsenceStudent = FenvoRo.Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(UserName, UserVariablesObject);
            // Students missing from the absence database are skipped as well, so the counters can
            // be lower than the number of ids sent.
            if (AbsenceStudent == null)
                continue;

            

            if (isSMS)
            {
                // The send result is converted with Convert.ToInt32 and added to the running SMS
                // count.
                int TmpCounter = SMSCounter;

                var ResultSend = await SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, UserVariablesObject);
                SMSCounter = TmpCounter + System.Convert.ToInt32(ResultSend);

                // The SMS follow-up log is written whatever the send result was, with the email
                // flag false and empty subject, from and to fields.
                FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), AbsenceStudent.CurrentSLI_ID.ToString(), Message, "", false, false, DateTime.Now, "", "", UserVariablesObject.SLI_ID.ToString());

            }

            

            if (isEmail)
            {
                // EmailCounter grows only when SendEmailToStudent returns true.
                if (await SendEmailToStudent(UserVariablesObject, AbsolutePath, Message, UserName, EmailSubject, MailID: MailID))
                {
                    EmailCounter++;
                }

                string from = "";
                // The sender stored in the follow-up log depends on the site's login source. For
                // Active Directory it is the directory address, or user@domain when none is found;
                // for SAML it is the external login id. Any other source leaves it empty.
                switch (WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom)
                {
                    case ELDANOR.Common.SSO.LoginFrom.ActiveDirectory:
                        from = GetEMailFromAD(AbsolutePath, UserVariablesObject, UserVariablesObject.UserName, UserVariablesObject.Domain);

                        if (string.IsNullOrEmpty(from))
                        {
                            from = UserVariablesObject.UserName + "@" + UserVariablesObject.Domain;
                        }

                        break;
                    case ELDANOR.Common.SSO.LoginFrom.Saml:
                        from = UserVariablesObject.ExternalLoginID;
                        break;
                }

                // The email log entry is written even when the send returned false, with the
                // student's profile address as recipient.
                FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), AbsenceStudent.CurrentSLI_ID.ToString(), Message, EmailSubject, true, false, DateTime.Now, from, AbsenceStudent.Email, UserVariablesObject.SLI_ID.ToString());
            }
        }

        // The counts come back as an anonymous object with SMSCounter and EmailCounter properties.
        return Ok(new { SMSCounter = SMSCounter, EmailCounter = EmailCounter});

    }

    /// <summary>
    /// Creates a be-aware note for the student in the body, recorded with the caller's SLI_ID.
    /// </summary>
    public async Task<IHttpActionResult> CreateBeAwareNote()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);
        string notetext = bodyObj.GetProperty("notetext").GetString();
        int SLI_ID = bodyObj.GetProperty("SLI_ID").GetInt32();


        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;
        FenvoRo.Dallefen.Absence.Notes.CreateBeAwareNote(notetext, SLI_ID, (int)UserVariablesObject.SLI_ID);

        LastAbsenceChange = DateTime.Now;

        return Ok();
    }

    /// <summary>
    /// Registers the caller as monitoring a student, with the notification options, the
    /// absence-type flags and an optional absence limit taken from the body.
    /// </summary>
    public async Task<IHttpActionResult> WatchStudent()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);
        int sliIdStudent = bodyObj.GetProperty("SLI_ID").GetInt32();
        string reason = bodyObj.GetProperty("reason").GetString();
        bool wantEmails = bodyObj.GetProperty("wantEmails").GetBoolean();
        bool wantSMS = bodyObj.GetProperty("wantSMS").GetBoolean();
        bool tooLate = bodyObj.GetProperty("tooLate").GetBoolean();
        bool legal = bodyObj.GetProperty("legal").GetBoolean();
        bool illegal = bodyObj.GetProperty("illegal").GetBoolean();
        JsonElement endDate = bodyObj.GetProperty("endDate");
        bool isAbsenceLimit = bodyObj.GetProperty("isAbsenceLimit").GetBoolean();
        // The absence-limit fields are read even when isAbsenceLimit is false, so they must always
        // be present, and the two dates must be valid date strings.
        int absenceLimit = bodyObj.GetProperty("absenceLimit").GetInt32();
        DateTime absenceLimitFrom = bodyObj.GetProperty("absenceLimitFrom").GetDateTime();
        DateTime absenceLimitTo = bodyObj.GetProperty("absenceLimitTo").GetDateTime();

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;
        // The cast requires the caller's SLI_ID to have a value.
        int SLI_IDConsultant = (int)UserVariablesObject.SLI_ID;

        // A JSON null endDate becomes a null DateTime, which is passed on as no end date for the
        // monitoring.
        var finalEndDate = endDate.ValueKind == JsonValueKind.Null ? (DateTime?)null : endDate.GetDateTime();

        CreateMonitored(SLI_IDConsultant, sliIdStudent, finalEndDate, reason, wantEmails, wantSMS, tooLate, legal, illegal, isAbsenceLimit, absenceLimit, absenceLimitFrom, absenceLimitTo);

        LastAbsenceChange = DateTime.Now;

        return Ok();
    }

    /// <summary>
    /// Staff-only list of the student's upcoming courses in the range, after CheckIfAllowed.
    /// </summary>
    public async Task<IHttpActionResult> GetStudentCourseFuture(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }
        // Check if allowed to open student
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);
        CourseInfo[] result = FenvoRo.Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.GenerateStudentCourseFuture(searchObject, startDate, endDate);
        return Ok(result);
    }

    /// <summary>
    /// Removes the monitoring entry that links the caller's SLI_ID to the student id given in the
    /// body.
    /// </summary>
    [HttpPost]
    public async Task<IHttpActionResult> RemovedMonitored()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }

        UserVariables UserVariablesObject = ControllerExtensions.GetLoginVariables(this).Variables;



        var body = await Request.Content.ReadAsStringAsync();
        JsonElement bodyObj = JsonSerializer.Deserialize<JsonElement>(body);
        int sliIdStudent = bodyObj.GetProperty("sliIdStudent").GetInt32();


        FenvoRo.Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.DeleteWatch((int)UserVariablesObject.SLI_ID, sliIdStudent);
        return Ok();
    }

    /// <summary>
    /// Staff-only course details report. searchObject goes straight to the report generator, with
    /// no CheckIfAllowed call here.
    /// </summary>
    public async Task<IHttpActionResult> GetCourseDetailsReport(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }
        AbsenceDataExtended[] result = ReportsGenerator.GetCourseDetails(searchObject, startDate, endDate);
        return Ok(result);
    }


    /// <summary>
    /// Heat map data from the statically imported HeatMapGenerator, behind the usual student and
    /// CheckIfAllowed checks.
    /// </summary>
    [Obsolete("Must be deleted when old react is gone")]
    public async Task<IHttpActionResult> GetStudentHeatMap(string searchObject, DateTime startDate, DateTime endDate)
    {
        // Check acccess
        if (!EnsureStudent(searchObject))
        {
            return Unauthorized();
        }

        // Check if allowed to open search
        await ControllerExtensions.CheckIfAllowed(this, searchObject, true);


        return Ok(GenerateStudentHeatMap(searchObject, startDate, endDate));
    }

    /// <summary>
    /// Runs the same query as GetActivitiesAndActivityTypesNew but returns the whole DataTable with
    /// all its columns instead of the list of ActivityType strings.
    /// </summary>
    [Obsolete("Must be deleted when old react is gone")]
    public async Task<IHttpActionResult> GetActivitiesAndActivityTypes()
    {
        if (!ControllerExtensions.EnsureAccess(this, AccessLevel.TeacherGroup))
        {
            return Unauthorized();
        }
        string SQL = FenvoRo.My.Resources.Resources.GetAllActivitiesAndActivityTypes;

        var Params = new List<SqlParameter>() { new SqlParameter("searchObject", "") };
        DataTable result = SqlUtils.ReadSqlDataset(SQL, Params).Tables[0];

        return Ok(result);
    }
}
