using System;
using System.Collections.Generic;
using System.Data.Common;
using ELDANOR.Data.Models.Absence.Students;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    // One student's offered and absent minutes per activity and per course, for his own statistics.
    public static partial class StudentAbsenceGenerator
    {
        /// <summary>The student's offered and absent minutes per activity (hold) and activity type in the period.</summary>
        public static List<StudentActivityAbsence> GenerateStudentAbsencePrActivity(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            return GenerateStudentAbsencePrActivity(conn, new List<int> { sliId }, fromDate, toDate, null);
        }

        /// <summary>The student's offered and absent minutes per course in the period.</summary>
        public static List<StudentCourseAbsence> GenerateStudentAbsencePrCourse(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            var sql = @"
Select Absence_Stat_TimeTable_Students.SLI_ID
, Absence_Stat_TimeTableNewEntries.Course As course
, Max(IsNull(Absence_Stat_TimeTableNewEntries.ActivityDescription, Absence_Stat_TimeTableNewEntries.Subject)) As description
, Sum(" + LessonMinutes + @") As AvailableMinutes
, Sum(" + AbsenceMinutes + @") As AbsenceMinutes
" + LessonsFrom + @"
Group By Absence_Stat_TimeTable_Students.SLI_ID, Absence_Stat_TimeTableNewEntries.Course
Order By Absence_Stat_TimeTableNewEntries.Course
";
            return conn.ReadToModelList(sql, Parameters(new List<int> { sliId }, fromDate, toDate), row => new StudentCourseAbsence
            {
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                course = row.SafeGetString("course"),
                description = row.SafeGetString("description"),
                AvailableMinutes = Convert.ToDouble(row["AvailableMinutes"]),
                AbsenceMinutes = Convert.ToDouble(row["AbsenceMinutes"]),
            });
        }
    }
}
