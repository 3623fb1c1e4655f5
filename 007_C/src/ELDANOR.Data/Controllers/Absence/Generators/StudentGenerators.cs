/*
 * Per-student reads over a date range: monthly minute totals, grades, and registrations lesson by
 * lesson. The monthly and registration queries are built from StudentAbsenceGenerator's
 * LessonMinutes, AbsenceMinutes, LessonsFrom and Parameters. They therefore count minutes and
 * bound dates the same way as the other absence generators. The grades query builds its own
 * parameters, with the same whole end day.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ELDANOR.Data.Models.Absence;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    /// <summary>The student's minutes month by month: offered and absent.</summary>
    public static class BarChartGenerator
    {
        public static List<AbsenceMonth> GenerateStudentBarChart(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            // Grouped by calendar year and month of the lesson start. A month without lessons is
            // missing from the list rather than zero.
            var sql = @"
Select Year(Absence_Stat_TimeTableNewEntries.RealStartDate) As year, Month(Absence_Stat_TimeTableNewEntries.RealStartDate) As month
, Sum(" + StudentAbsenceGenerator.LessonMinutes + @") As AvailableMinutes
, Sum(" + StudentAbsenceGenerator.AbsenceMinutes + @") As AbsenceMinutes
" + StudentAbsenceGenerator.LessonsFrom + @"
Group By Year(Absence_Stat_TimeTableNewEntries.RealStartDate), Month(Absence_Stat_TimeTableNewEntries.RealStartDate)
Order By Year(Absence_Stat_TimeTableNewEntries.RealStartDate), Month(Absence_Stat_TimeTableNewEntries.RealStartDate)
";
            // Parameters gives the whole-day range for this single student.
            return conn.ReadToModelList(sql, StudentAbsenceGenerator.Parameters(new List<int> { sliId }, fromDate, toDate), row => new AbsenceMonth
            {
                Year = Convert.ToInt32(row["year"]),
                Month = Convert.ToInt32(row["month"]),
                AvailableMinutes = Convert.ToDouble(row["AvailableMinutes"]),
                AbsenceMinutes = Convert.ToDouble(row["AbsenceMinutes"]),
            });
        }
    }

    /// <summary>The student's grades given in a period.</summary>
    public static class GradesGenerator
    {
        public static List<Models.Absence.Grades> GenerateGrades(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            // A grade matches when its UserName is either the student number in Students or the
            // SLI's own student id, through the Union.
            var sql = @"
Select Grades.DueDate, Grades.CourseDescription, Grades.CourseLevel, Grades.GradeValue, Grades.EvaluationFormDescription
From Grades
Where Grades.UserName In (Select Studienr From Students Where SLI_ID = @sliId Union Select SLI_ID_Student From SLI Where ID = @sliId)
And Grades.DueDate >= @fromDate And Grades.DueDate < @toDate
Order By Grades.DueDate, Grades.CourseDescription
";
            // toDate plus one day is an exclusive end, so grades due at any time on toDate are
            // included.
            var parameters = new List<SqlParameter> { new SqlParameter("sliId", sliId), new SqlParameter("fromDate", fromDate.Date), new SqlParameter("toDate", toDate.Date.AddDays(1)) };
            return conn.ReadToModelList(sql, parameters, row => new Models.Absence.Grades
            {
                DueDate = row["DueDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["DueDate"]),
                CourseDescription = row.SafeGetString("CourseDescription"),
                CourseLevel = row.SafeGetString("CourseLevel"),
                GradeValue = row.SafeGetString("GradeValue"),
                EvaluationForm = row.SafeGetString("EvaluationFormDescription"),
            });
        }
    }

    /// <summary>The student's registrations lesson by lesson.</summary>
    public static class RegisteredAbsenceGenerator
    {
        /// <summary>
        /// The student's registered lessons in the period: the lesson, its status and minutes too late, and his own reason.
        /// Lessons he attended are left out unless asked for; with reasons, the student's reason for each; for the student's
        /// own view (respectVisibleForStudent) the teachers' notes on a lesson are shown only when visible to him.
        /// </summary>
        public static List<RegisteredAbsence> GenerateStudentRegisteredAbsence(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate, bool includePresent, bool includeReasons = true, bool respectVisibleForStudent = false)
        {
            // The reason is the one with the highest ID for that student and lesson. The notes
            // count includes only undeleted notes, and only visible ones when
            // respectVisibleForStudent is set. With includePresent off, lessons with no
            // registration or with status 0 are left out.
            var sql = @"
Select Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID, Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate
, Absence_Stat_TimeTableNewEntries.Subject, Absence_Stat_TimeTableNewEntries.Activity, Absence_Stat_TimeTableNewEntries.Teacher
, IsNull(Absence_Stat_Register.status, 0) As status, IsNull(Absence_Stat_Register.TooLate, 0) As TooLate
, (Select Latest.reason From Absence_Students_Reason As Latest Where Latest.ID = (Select Max(Absence_Students_Reason.ID) From Absence_Students_Reason
    Where Absence_Students_Reason.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID
    And Absence_Students_Reason.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Students_Reason.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)) As reason
, (Select Count(*) From Absence_Notes Where Absence_Notes.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID
    And Absence_Notes.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Notes.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
    And IsNull(Absence_Notes.isDeleted, 0) = 0 And (@respectVisibleForStudent = 0 Or Absence_Notes.VisibleForStudent = 1)) As notes
" + StudentAbsenceGenerator.LessonsFrom + @"
And (@includePresent = 1 Or IsNull(Absence_Stat_Register.status, 0) <> 0)
Order By Absence_Stat_TimeTableNewEntries.RealStartDate
";
            var parameters = StudentAbsenceGenerator.Parameters(new List<int> { sliId }, fromDate, toDate);
            // Both booleans reach SQL as bit values, which the query compares with 0 and 1.
            parameters.Add(new SqlParameter("includePresent", includePresent));
            parameters.Add(new SqlParameter("respectVisibleForStudent", respectVisibleForStudent));
            // Unlike ReadLessons, this keeps lessons without an end time and gives them a null
            // EndDateTime. Without includeReasons the reason is still read, but Reason is set to
            // null.
            return conn.ReadToModelList(sql, parameters, row => new RegisteredAbsence
            {
                TimetableId = row.SafeGetString("SkemaBegivenhed_ID"),
                AdminServerId = Convert.ToInt32(row["SkemaBrikkerAdminServers_ID"]),
                StartDateTime = Convert.ToDateTime(row["RealStartDate"]),
                EndDateTime = row["RealEndDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["RealEndDate"]),
                Subject = row.SafeGetString("Subject"),
                Activity = row.SafeGetString("Activity"),
                Teacher = row.SafeGetString("Teacher"),
                Status = Convert.ToInt32(row["status"]),
                TooLate = Convert.ToInt32(row["TooLate"]),
                Reason = includeReasons ? row.SafeGetString("reason") : null,
                HasNotes = Convert.ToInt32(row["notes"]) > 0,
            });
        }

        /// <summary>The student's own view of his registered lessons: his reasons and the notes visible to him.</summary>
        public static List<RegisteredAbsence> GenerateStudentRegisteredAbsenceForStudents(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate, bool includePresent)
        {
            return GenerateStudentRegisteredAbsence(conn, sliId, fromDate, toDate, includePresent, true, true);
        }
    }
}
