/*
 * Builds one month report per student for a list of students over an interval. GenerateMonthReport
 * runs three reads, each on its own connection from the IConnnectionCreator: student and
 * municipality details, minutes per activity, and day-by-day minutes with reasons. It then joins
 * the results by SLI_ID in memory into MonthReportSaver objects. These build and write the
 * MonthReport only when SaveToFile is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ELDANOR.Data.Controllers.Reports;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Students;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static class ReportsGenerator
    {
        /// <summary>What a guardian's month report names about a student: the student, the referring municipality and its contact.</summary>
        public class GuardianStudentInfo
        {
            public int SLI_ID { get; set; }
            public string MunicipalCode { get; set; }
            public string StudentId { get; set; }
            public string StudentSsn { get; set; }
            public string StudentName { get; set; }
            public string CategoryCode { get; set; }
            public string ContactFullName { get; set; }
        }

        /// <summary>The site's part of the month reports: the school, its notice, the lesson length and the site's lesson filter.</summary>
        public class ReportSettings
        {
            public DateTime MonthDate { get; set; }
            public string SchoolName { get; set; }
            public string LegalNotice { get; set; }
            public double LessonLength { get; set; }
            /// <summary>
            /// This text is appended as is right after the Where clause of the lesson queries, so
            /// it must continue that clause, for example by starting with And. A null adds nothing.
            /// </summary>
            public string SqlInject { get; set; }
        }

        /// <summary>
        /// GenerateMonthReport calls GetConnection once per query, three times in all, rather than
        /// sharing one connection.
        /// </summary>
        public interface IConnnectionCreator
        {
            DbConnection GetConnection();
        }

        /// <summary>One student's month report, written when saved.</summary>
        public class MonthReportSaver
        {
            public MonthReportSettings monthReportSettings { get; set; }

            /// <summary>
            /// A new MonthReport is built from the settings on every call, so saving twice writes
            /// the same report twice.
            /// </summary>
            public void SaveToFile(string filePath)
            {
                new MonthReport(monthReportSettings).Save(filePath);
            }
        }

        /// <summary>
        /// When not null, the students' internship values win over the grouping code and the
        /// cross-reference category. Only Students rows with UserTypes_ID 1 are joined. Several
        /// cross-reference or Students rows can still give one SLI more than one distinct row.
        /// </summary>
        private const string GuardianStudentInfoSql = @"
Select Distinct SLI.ID As SLI_ID
, ISNULL(Students.Internship_MunicipalCode, PAP_GroupingCodes.Code) as MunicipalCode
, SLI.SLI_ID_Student as StudentId
, SLI.CPR as StudentSsn
, SLI.GivenName + ' ' + SLI.SurName as StudentName
, ISNULL(Students.Internship_CategoryCode, ISNULL(PAP_Users_Xref_SLI.CategoryCode, '')) as CategoryCode
, ISNULL(Students.Internship_ContactName, '') + ' ' + ISNULL(Students.Internship_ContactSurName, '') as ContactFullName
From SLI
Left Join PAP_Users_Xref_SLI on PAP_Users_Xref_SLI.SLI_ID = SLI.ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_SLI.PAP_GroupingCodes_ID
Left Join (Select Distinct SLI_ID, Internship_MunicipalCode, Internship_CategoryCode, Internship_ContactName, Internship_ContactSurName From Students Where UserTypes_ID = 1) As Students On Students.SLI_ID = SLI.ID
Where
SLI.ID In (Select ID From @IDs)
";

        /// <summary>A month report for each student over the interval: the student's days, holds and activity types (only <paramref name="activityType"/>'s unless it is "all").</summary>
        public static List<MonthReportSaver> GenerateMonthReport(IConnnectionCreator connectionCreator, List<int> SLI_IDs, ReportSettings reportSettings, string activityType, ReportInterval interval)
        {
            // GroupBy followed by First keeps one row per SLI_ID, because the query can return
            // several. Which row is kept depends on row order, since the query has no Order By.
            // IDs missing from SLI get no row and so no report.
            var studentInfo = connectionCreator.GetConnection().ReadToModelList(GuardianStudentInfoSql, new List<SqlParameter> { SQL.ConvertToSQLParameter(SLI_IDs, "IDs") }, row => new GuardianStudentInfo
            {
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                MunicipalCode = row.SafeGetString("MunicipalCode"),
                StudentId = row.SafeGetString("StudentId"),
                StudentSsn = row.SafeGetString("StudentSsn"),
                StudentName = row.SafeGetString("StudentName"),
                CategoryCode = row.SafeGetString("CategoryCode"),
                ContactFullName = row.SafeGetString("ContactFullName"),
            }).GroupBy(s => s.SLI_ID).Select(g => g.First());
            var activities = StudentAbsenceGenerator.GenerateStudentAbsencePrActivity(connectionCreator.GetConnection(), SLI_IDs, interval.FromDate, interval.ToDate, reportSettings.SqlInject);
            // Passing true adds the teachers' notes and the administration notices to each day.
            var days = StudentDaysGenerator.GenerateStudentDays(connectionCreator.GetConnection(), SLI_IDs, interval.FromDate, interval.ToDate, reportSettings.SqlInject, true);
            // A null or "all" type, in any letter case, turns the activity-type filter off.
            var allTypes = activityType == null || activityType.Equals("all", StringComparison.CurrentCultureIgnoreCase);

            // A student with no lessons in the range still gets a report, with an empty day array.
            // The type filter narrows only activityTypes; activites lists every activity of the
            // student.
            return studentInfo.Select(s => new MonthReportSaver
            {
                monthReportSettings = new MonthReportSettings
                {
                    FromDate = interval.FromDate,
                    ToDate = interval.ToDate,
                    SchoolName = reportSettings.SchoolName,
                    LegalNotice = reportSettings.LegalNotice,
                    LessonLength = reportSettings.LessonLength,
                    StudentDays = days.FirstOrDefault(d => d.Info.SLI_ID == s.SLI_ID)?.Days ?? new StudentAbsenceDayWithReasons[0],
                    ContactPersonInfo = new ContactPersonInfo { municipalCode = s.MunicipalCode?.Trim(), contactFullName = s.ContactFullName?.Trim() },
                    StudentInfo = new StudentInfo
                    {
                        SLI_ID = s.SLI_ID,
                        Username = s.StudentId,
                        fullName = s.StudentName,
                        ssn = s.StudentSsn,
                        activites = activities.Where(a => a.SLI_ID == s.SLI_ID && !string.IsNullOrEmpty(a.activity)).Select(a => a.activity).Distinct().ToArray(),
                        activityTypes = activities.Where(a => a.SLI_ID == s.SLI_ID && !string.IsNullOrEmpty(a.activityType)
                                && (allTypes || a.activityType.Equals(activityType, StringComparison.CurrentCultureIgnoreCase)))
                            .Select(a => a.activityType).Distinct().ToArray(),
                        categorycode = s.CategoryCode,
                    }
                }
            }).ToList();
        }
    }
}
