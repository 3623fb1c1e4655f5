/*
 * Helpers that the absence statistics API calls. One turns a culture name into one of the site's
 * languages, one loads the translated texts whose keys start with a given prefix, and one builds
 * the statistics app's search list. Each database helper opens its own connection to the UMS Web
 * database and closes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Localization;
using Microsoft.Data.SqlClient;
using FenvoRo.Searches;

namespace FenvoRo
{
    // The members of Global_asax the absence statistics' common API calls.
    public partial class Global_asax
    {
        /// <summary>The language of a culture name (da-DK, en-US, da, ...), or null when it names none of the site's languages.</summary>
        public static LanguageCodes? GetLanguageCodeFromCultureInfoName(string CultureInfoName)
        {
            // Null, empty or blank names give null without asking CultureInfo.
            if (string.IsNullOrWhiteSpace(CultureInfoName))
            {
                return null;
            }
            // An unknown culture name throws CultureNotFoundException, which is caught so the
            // method answers null.
            try
            {
                var culture = CultureInfo.GetCultureInfo(CultureInfoName);
                // The specific culture is tried before its parent, so "da-DK" falls back to the
                // neutral "da" when the enum lacks the specific one. For a neutral name the parent
                // is the invariant culture.
                foreach (var lcid in new[] { culture.LCID, culture.Parent.LCID })
                {
                    if (Enum.IsDefined(typeof(LanguageCodes), lcid))
                    {
                        return (LanguageCodes)lcid;
                    }
                }
            }
            catch (CultureNotFoundException)
            {
            }
            return null;
        }

        /// <summary>The texts of a part of the site (their keys begin with its name), in every language.</summary>
        public static List<Translation> LoadWebTranslations(string part)
        {
            var result = new List<Translation>();
            using (var connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (var cmd = new SqlCommand("Select TextKey, LanguageID, Text From Translations Where TextKey Like @part + '%' Order By TextKey, LanguageID", connection))
            {
                // The prefix is a LIKE pattern, so % or _ inside it act as wildcards; a null or
                // empty prefix matches every key.
                cmd.Parameters.AddWithValue("part", part ?? "");
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL LanguageID becomes 0, and a NULL Text stays null.
                        result.Add(new Translation
                        {
                            TextKey = Convert.ToString(reader["TextKey"]),
                            LanguageID = reader["LanguageID"] == DBNull.Value ? 0 : Convert.ToInt32(reader["LanguageID"]),
                            Text = reader["Text"] as string
                        });
                    }
                }
            }
            return result;
        }

        public static partial class Search
        {
            /// <summary>
            /// What the statistics app's search offers the user: the students (for the teacher group only those of his
            /// lessons), the activities and the courses.
            /// </summary>
            public static async Task<List<AbsenceSearchable>> GetAbsenceStatistics(UserVariables UserVariablesObject)
            {
                // The result lists the students first, then the activities, then the courses.
                var students = await GetStudents(UserVariablesObject, "*");
                if (UserVariablesObject.AbsenceStatTeacherGroup)
                {
                    // Written with its namespace, because inside this class the name Search means
                    // Global_asax.Search.
                    var allowed = await Searches.Search.LoadAllowedAbsenceEntities(UserVariablesObject);
                    // Students without an SLI_ID are dropped here, since they can't be matched
                    // against the allowed ids.
                    students = students.Where(s => s.SLI_ID.HasValue && allowed.SLI_IDs.Contains(s.SLI_ID.Value)).ToList();
                }
                // A missing full name or display name falls back to the user name or the activity
                // code as the label.
                var result = students.Select(s => new AbsenceSearchable { Type = "Student", Value = s.Username, Label = s.Fullname ?? s.Username }).ToList();
                result.AddRange((await GetActivities(UserVariablesObject, "*")).Select(a => new AbsenceSearchable { Type = "Activity", Value = a.Activity, Label = a.ActivityDisplayName ?? a.Activity }));

                // Courses come from the statistics lesson table, each listed once, with blank and
                // NULL ones left out, sorted by name.
                using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                using (var cmd = new SqlCommand("Select Distinct Course From Absence_Stat_TimeTableNewEntries Where (Course Is Not Null) And (Course <> '') Order By Course", connection))
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        var course = Convert.ToString(reader["Course"]);
                        result.Add(new AbsenceSearchable { Type = "Course", Value = course, Label = course });
                    }
                }
                return result;
            }
        }
    }
}
