/*
 * Reads students for a guardian user from the database and maps data rows to Student models.
 * GetStudentsFromDB builds the site's filter with InjectActivityTypeFilterInline, merges it into
 * the students query and caches the resulting list by user, flags, activity type and interval in
 * one of two shared caches. ReaderToStudent and ReaderToStudentNoAbsence are the row mappers used
 * for these reads and by other providers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models.Absence;
using GuardianMVC.Models;
using GuardianMVC.Providers;
using GuardianMVC.Utils;
using GuardianWeb.Properties;
using Microsoft.Data.SqlClient;
using static GuardianMVC.Settings;

namespace GuardianWeb.Providers
{
    public static class StudentsProvider
    {
        /// <summary>
        /// Static, so lists are shared by every request; SimpleMemoryCache keeps each entry for ten
        /// minutes, so later database changes show only after the entry expires.
        /// </summary>
        public static SimpleMemoryCache<List<Student>> studentsCache = new SimpleMemoryCache<List<Student>>();
        public static SimpleMemoryCache<List<Student>> studentsCacheNoAbs = new SimpleMemoryCache<List<Student>>();

        /// <summary>The students connected to the guardian user (with ShowAll also those of the user's grouping codes), with their absence over the interval.</summary>
        public static List<Student> GetStudentsFromDB(User user, bool showAll, string activityType, ReportInterval _reportInterval, bool includeAbs = true)
        {
            // The key leaves out includeAbs, which is why the two caches are kept apart; dates go
            // in through ToString with spaces removed, so user 7, showAll true and activity type
            // Lab give 7_true_Lab_ followed by the two compacted dates.
            var key = $"{user.ID}_{showAll.ToString().ToLower()}_{activityType}_{_reportInterval.FromDate.ToString().Replace(" ", "")}_{_reportInterval.ToDate.ToString().Replace(" ", "")}";

            var cache = includeAbs ? studentsCache : studentsCacheNoAbs;

            return cache.GetOrCreate(key, () =>
            {
                // WebSettings is indexed by the user's WebsiteID, so each site's own SQLSentence
                // filters its students.
                var settings = WebSettings[user.WebsiteID];

                var sqlfilter = InjectActivityTypeFilterInline(settings.SQLSentence, activityType);

                var sqlq = SqlHandler.InjectSqlWhere(Resources.GetStudents, sqlfilter, activityType, true);

                // endDate moves ToDate to the last millisecond of its day: any time on that day
                // becomes 23:59:59.999 of the same day, so the whole day's lessons count.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("PapUsersID", user.ID),
                    new SqlParameter("activityType", activityType ?? ""),
                    new SqlParameter("startDate", _reportInterval.FromDate),
                    new SqlParameter("endDate", _reportInterval.ToDate.Date.AddDays(1).AddMilliseconds(-1)),
                    new SqlParameter("includeAbs", includeAbs),
                    new SqlParameter("ShowAll", showAll),
                    new SqlParameter("LessonMustBeOver", true),
                };

                using (var conn = SQLFunctions.Connect())
                {
                    return conn.ReadToModelList(sqlq, parameters, ReaderToStudent);
                }
            });
        }

        /// <summary>Students of the school whose name, user name or CPR holds the filter, not yet connected to the guardian user.</summary>
        public static List<Student> GetStudentsFromSLI(string filter, int pap_UserID)
        {
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("filter", filter),
                new SqlParameter("pap_UserID", pap_UserID),
            };

            using (var conn = SQLFunctions.Connect())
            {
                return conn.ReadToModelList(Resources.GetStudentsFrom_SLI, parameters, ReaderToStudentNoAbsence);
            }
        }

        /// <summary>
        /// Puts the activity type into a site filter. For a specific type the placeholder clause is
        /// replaced, or the equality clause appended, with single quotes doubled; for null, empty
        /// or all, a leading and plus the following character is cut and the rest widened to admit
        /// NULL activity types, so "And (1 = 1)" becomes "AND (((1 = 1)) OR
        /// (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL))".
        /// </summary>
        public static string InjectActivityTypeFilterInline(string sqlq, string activityType)
        {
            var replaceStr = "And (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL)";
            var withStr = $"And (ISNULL(Absence_Stat_TimeTableNewEntries.ActivityType, '') = '{activityType?.Replace("'", "''")}')";
            if (!string.IsNullOrEmpty(activityType) && !activityType.Equals("all", StringComparison.CurrentCultureIgnoreCase))
            {
                if (sqlq.Contains(replaceStr))
                {
                    sqlq = sqlq.Replace(replaceStr, withStr);
                }
                else
                {
                    sqlq += withStr;
                }
            }
            else
            {
                if (sqlq.StartsWith("and", StringComparison.CurrentCultureIgnoreCase))
                {
                    sqlq = sqlq.Remove(0, 4);
                }
                sqlq = "AND ((" + sqlq + ") OR (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL))";
            }

            return sqlq;
        }

        /// <summary>
        /// Cuts the last parenthesized part when the trimmed text ends with a closing parenthesis:
        /// "Name (X)" becomes "Name " with the space kept; null and text without parentheses come
        /// back unchanged.
        /// </summary>
        private static string RemoveAppendedExtraInfo(string input)
        {
            if (input?.Trim().EndsWith(")") == true && input.Contains("("))
            {
                return input.Remove(input.LastIndexOf('('), (input.LastIndexOf(')') - input.LastIndexOf('(')) + 1);
            }
            return input;
        }

        /// <summary>
        /// AbsencePercent and Active are optional columns defaulting to 0 and false, while
        /// PhoneNumber and MobilePhone must be present in the row.
        /// </summary>
        public static Student ReaderToStudent(DataRow reader)
        {
            var student = ReaderToStudentNoAbsence(reader);
            student.AbsencePercent = HasColumn(reader, "AbsencePercent") && reader["AbsencePercent"] != DBNull.Value ? Convert.ToSingle(reader["AbsencePercent"]) : 0;
            student.IsActive = HasColumn(reader, "Active") && reader["Active"] != DBNull.Value && Convert.ToBoolean(reader["Active"]);
            student.PhoneNumber = reader["PhoneNumber"].ToString();
            student.MobilePhone = reader["MobilePhone"].ToString();
            return student;
        }

        /// <summary>
        /// SLI_ID goes through Convert.ToInt32, so any numeric column type is accepted; FullName
        /// and SurName lose a trailing parenthesized part.
        /// </summary>
        public static Student ReaderToStudentNoAbsence(DataRow row)
        {
            return new Student
            {
                FullName = RemoveAppendedExtraInfo(row["FullName"].ToString()),
                Adresse = row["Adresse"].ToString(),
                City = row["city"].ToString(),
                PostNummer = row["PostNummer"].ToString(),
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                STUDIENR = row["UserName"].ToString(),
                FirstName = row["GivenName"].ToString(),
                LastName = RemoveAppendedExtraInfo(row["SurName"].ToString()),
                IDFromAdminSystem = row["IDFromAdministrativeSystem"].ToString(),
                BirthDay = row["BirthDay"].ToString(),
                CPR = row["SSN"].ToString(),
                CategoryCode = row["Internship_CategoryCode"].ToString(),
            };
        }

        /// <summary>
        /// Compares names ignoring case, so AbsencePercent also finds a column spelled
        /// absencepercent.
        /// </summary>
        private static bool HasColumn(DataRow dr, string columnName)
        {
            return dr.Table.Columns.Cast<DataColumn>().Any(c => c.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
