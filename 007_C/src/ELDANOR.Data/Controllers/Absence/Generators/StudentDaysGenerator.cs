/*
 * Lists each student's lesson days with offered and absent minutes and reasons. It reuses
 * LessonMinutes, AbsenceMinutes, LessonsFrom and Parameters from StudentAbsenceGenerator through
 * the static using. The query returns one row per lesson in start order, and grouping per student
 * and per calendar day happens in memory. With withReasons, two more result sets of teacher notes
 * and administration notices are matched to those days.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ELDANOR.Data.Models.Absence.Students;
using static ELDANOR.Data.Controllers.Absence.Generators.StudentAbsenceGenerator;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static class StudentDaysGenerator
    {
        /// <summary>
        /// Each student's days with lessons in the period: offered and absent minutes, and the student's own reasons.
        /// With <paramref name="withReasons"/> the teachers' notes and the administration's absence notices of each day are added.
        /// </summary>
        public static List<StudentDays> GenerateStudentDays(DbConnection conn, List<int> SLI_IDs, DateTime fromDate, DateTime toDate, string sqlInject, bool withReasons = false)
        {
            // sqlInject continues the Where condition and comes ahead of Order By.
            var sql = @"
Select Absence_Stat_TimeTable_Students.SLI_ID
, SLI.SLI_ID_Student As Username
, Absence_Stat_TimeTableNewEntries.RealStartDate
, " + LessonMinutes + @" As AvailableMinutes
, " + AbsenceMinutes + @" As AbsenceMinutes
, Absence_Stat_Register.StudentReason
" + LessonsFrom + (sqlInject ?? "") + @"
Order By Absence_Stat_TimeTableNewEntries.RealStartDate
";
            if (withReasons)
            {
                // Appended after the first Select, so the batch returns the notes as table 1 and
                // the notices as table 2. A notice is taken when it overlaps the period at all.
                sql += @"
Select Absence_Notes.SLI_ID, Absence_Notes.note_date, Absence_Notes.note
From Absence_Notes
Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_Notes.SLI_ID
Where Absence_Notes.note_date >= @startDate And Absence_Notes.note_date < @endDate

Select Absence_AdminAbsentNotices.SLI_ID, Absence_AdminAbsentNotices.StartDate, Absence_AdminAbsentNotices.EndDate, Absence_AdminAbsentNotices.Message
From Absence_AdminAbsentNotices
Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_AdminAbsentNotices.SLI_ID
Where Absence_AdminAbsentNotices.StartDate < @endDate And Absence_AdminAbsentNotices.EndDate >= @startDate
";
            }

            var dataSet = conn.ReadSqlDataset(sql, Parameters(SLI_IDs, fromDate, toDate));
            var lessons = dataSet.Tables[0].Rows.Cast<DataRow>().ToList();
            var notes = withReasons ? dataSet.Tables[1].Rows.Cast<DataRow>().ToList() : new List<DataRow>();
            var notices = withReasons ? dataSet.Tables[2].Rows.Cast<DataRow>().ToList() : new List<DataRow>();

            // Only students and days with at least one lesson appear, so notes or notices on other
            // days are dropped. A note counts only on its own date. A notice counts on every day
            // from its start date through its end date, both included.
            return lessons.GroupBy(l => Convert.ToInt32(l["SLI_ID"])).Select(student => new StudentDays
            {
                Info = new StudentInfo { SLI_ID = student.Key, Username = student.First().SafeGetString("Username") },
                Days = student.GroupBy(l => ((DateTime)l["RealStartDate"]).Date).Select(day => new StudentAbsenceDayWithReasons
                {
                    Date = day.Key,
                    AvailableMinutes = day.Sum(l => l["AvailableMinutes"] is DBNull ? 0 : Convert.ToDouble(l["AvailableMinutes"])),
                    AbsenceMinutes = day.Sum(l => l["AbsenceMinutes"] is DBNull ? 0 : Convert.ToDouble(l["AbsenceMinutes"])),
                    StudentReasons = day.Select(l => l.SafeGetString("StudentReason")).Where(r => !string.IsNullOrWhiteSpace(r)).ToArray(),
                    TeacherReasons = notes.Where(n => Convert.ToInt32(n["SLI_ID"]) == student.Key && ((DateTime)n["note_date"]).Date == day.Key)
                        .Select(n => n.SafeGetString("note")).ToArray(),
                    AdminReasons = notices.Where(n => Convert.ToInt32(n["SLI_ID"]) == student.Key && ((DateTime)n["StartDate"]).Date <= day.Key && ((DateTime)n["EndDate"]).Date >= day.Key)
                        .Select(n => n.SafeGetString("Message")).ToArray(),
                }).ToArray()
            }).ToList();
        }
    }
}
