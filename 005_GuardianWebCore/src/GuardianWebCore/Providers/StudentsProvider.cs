/*
 * Loads student records for the guardian web site from SQL Server, filtered by activity type and a
 * report date range, and keeps the results in static in-memory caches. A per-site SQL filter
 * fragment is first rewritten by InjectActivityTypeFilterInline and then merged into a query
 * template from Resources by SqlHandler.InjectSqlWhere. Rows are mapped to Student objects by the
 * ReaderTo* mappers, which strip a trailing parenthesised suffix from names. When the site's
 * settings enable language-center features, each student also gets a DU date range and a current
 * module from extra queries, and the single-student path also loads connection history.
 */
using GuardianWebCore.Models;
using GuardianWebCore.Properties;
using GuardianWebCore.Utils;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Data;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models.Absence;

namespace GuardianWebCore.Providers
{
    public static class StudentsProvider
    {
        /// <summary>
        /// Static, so one instance is shared by all requests; GetStudentById keys it by student,
        /// website, activity type and interval.
        /// </summary>
        public static SimpleMemoryCache<Student> studentCache = new SimpleMemoryCache<Student>();

        public static async Task<Student> GetStudentById(User user, int SLI_ID, string activityType, ReportInterval _reportInterval)
        {
            // A null activity type becomes empty, so the activityType SQL parameter gets a string
            // value; InjectActivityTypeFilterInline sends empty and null down the same no-filter
            // branch.
            if(activityType == null)
            {
                activityType = "";
            }

            // The key holds no user ID, so users of the same website share a cached student. Dates
            // use the current culture's ToString with spaces removed; for SLI_ID 42, website 3 and
            // type "Lab", the key is "42_3_Lab_" followed by the two compacted dates.
            var key = $"{SLI_ID}_{user.WebsiteID}_{activityType}_{_reportInterval.FromDate.ToString().Replace(" ", "")}_{_reportInterval.ToDate.ToString().Replace(" ", "")}";

            var student = await studentCache.GetOrCreate(key, async () =>
            {
                var settings = Settings.WebSettings[user.WebsiteID];

                // The site's filter is adjusted for the activity type before it is merged into the
                // single-student template.
                var sqlq = InjectActivityTypeFilterInline(settings.SQLSentence, activityType);

                sqlq = SqlHandler.InjectSqlWhere(Resources.GetStudentById, sqlq, activityType, true);

                // endDate is cut to the day and then set to one millisecond before the next
                // midnight, so a ToDate of day D at 14:00 becomes D 23:59:59.999 and the whole
                // last day is included.
                var parameters = new List<SqlParameter>
                        {
                             new SqlParameter("SLI_ID", SLI_ID),
                             new SqlParameter("activityType", activityType),
                                new SqlParameter("startDate", _reportInterval.FromDate),
                                new SqlParameter("endDate", _reportInterval.ToDate.Date.AddDays(1).AddMilliseconds(-1)),
                                new SqlParameter("UtcOffset", Settings.UserManagement.TimeZoneOffsetString),
                                new SqlParameter("LessonMustBeOver", true),
                            };
                // FirstOrDefault gives null when no row matches, and the enrichment below is then
                // skipped.
                var student = (await SQLFunctions.Connect()).ReadToModelList(sqlq, parameters, ReaderToStudent).FirstOrDefault();

                // The three lookups run one after another, and each one issues its own query
                // against the database.
                if (settings.LanguageCenterFeatures && student != null)
                {
                    student.LastName = RemoveAppendedExtraInfo(student.LastName);
                    student.FullName = RemoveAppendedExtraInfo(student.FullName);

                    (student.DURetEndDate, student.DURetStartDate) = await LoadDURetDate(student.SLI_ID);
                    student.CurrentModule = await LoadCurrentModule(student.SLI_ID);
                    student.HistoryConnection = await LoadHistoryConnections(student.SLI_ID);
                }

                return student;
            });

            return student;
        }

        /// <summary>
        /// The joins return one row for each user and grouping-code pair. The rows are folded into
        /// one HistoryConnection per user, start and end, and each entry holds its distinct
        /// grouping codes. For example, two rows for the same user with the same start, a null end,
        /// and codes 7 and 9 produce one entry with two codes.
        /// </summary>
        private static async Task<List<HistoryConnection>> LoadHistoryConnections(int SLI_ID)
        {
            var sqlq = @"
SELECT Distinct PAP_Connections_Log.*, PAP_Users.GivenName + ' ' + PAP_Users.SurName as FullName, PAP_GroupingCodes.ID as GroupingCodeID, PAP_GroupingCodes.Code as GroupingCode
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
FROM PAP_Connections_Log
Join PAP_Users on PAP_Users.ID = PAP_Connections_Log.PAP_Users_ID
Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID = PAP_Users.ID
Join PAP_GroupingCodes on PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID = PAP_GroupingCodes.ID
Where
SLI_ID = @SLI_ID
";
            var inputSql = new { SLI_ID = SLI_ID };
            var historyConnections = new List<HistoryConnection>();

            await SqlUtil.ReadSql(sqlq, inputSql, reader =>
            {
                while (reader.Read())
                {
                    var papUsersId = (int)reader["PAP_Users_ID"];
                    var startDate = (DateTime)reader["StartDate"];
                    // A DBNull EndDate becomes null, so entries with no end date can be matched
                    // with each other below.
                    var endDate = reader["EndDate"] != DBNull.Value ? (DateTime?)reader["EndDate"] : null;

                    // Lifted nullable equality treats two null end dates as equal. The lookup is a
                    // linear scan over the entries built so far.
                    var histCon = historyConnections.FirstOrDefault(x => x.Pap_Users_ID == papUsersId && x.SLI_ID == SLI_ID && x.StartDate == startDate && x.EndDate == endDate);
                    if(histCon == null)
                    {
                        histCon = new HistoryConnection()
                        {
                            SLI_ID = SLI_ID,
                            Pap_Users_ID = papUsersId,
                            StartDate = startDate,
                            EndDate = endDate,
                            FullName = reader["FullName"].ToString(),
                            CategoryCode = reader["CategoryCode"].ToString(),
                            GroupingCodes = new List<GroupingCode>()
                        };
                        historyConnections.Add(histCon);
                    }

                    // A row with no grouping code still creates or reuses its connection, but it
                    // adds no code.
                    if(reader["GroupingCode"] != DBNull.Value)
                    {
                        GroupingCode gc = new GroupingCode()
                        {
                            Name = reader["GroupingCode"].ToString(),
                            ID = (int)reader["GroupingCodeID"],
                            Automatic = (bool)reader["Automatic"]
                        };
                        // The same code can come back on several rows, so codes are de-duplicated
                        // by ID.
                        if (!histCon.GroupingCodes.Any(x => x.ID == gc.ID))
                        {
                            histCon.GroupingCodes.Add(gc);
                        }
                    }                    
                }
                   

            });

            return historyConnections;
        }

        /// <summary>
        /// Returns a tuple in the order (end, start), which matches the order of assignment at the
        /// call sites. Both values are formatted as dd-MM-yyyy, and a value stays empty when it is
        /// missing.
        /// </summary>
        private static async Task<(string, string)> LoadDURetDate(int SLI_ID)
        {
            var sqlq = @"
Select MIN(ExtraDateField1) As DURetEndDate, MIN(Current_Education_StartDate) As DUStartDate
From Students
Where SLI_ID = @SLI_ID
And RowType = 'WebHold.ludusHoldId DU'
And AdminSystems_ID = 2
";
            var parameters = new List<SqlParameter> {
                    new SqlParameter("SLI_ID", SLI_ID)
                };

            var cmdDataSet = (await SQLFunctions.Connect()).ReadSqlDataset(sqlq, parameters);

            string DURetEndDate = string.Empty;
            string DURetStartDate = string.Empty;

            // An aggregate with no GROUP BY returns one row even when nothing matches, with NULLs
            // in it, so the DBNull checks below are the real empty case.
            if (cmdDataSet.Tables.Count > 0 && cmdDataSet.Tables[0].Rows.Count > 0)
            {
                DataRow row = cmdDataSet.Tables[0].Rows[0];

                // Handle DURetEndDate
                if (row["DURetEndDate"] != DBNull.Value)
                {
                    var episodeEndDate = (DateTime)row["DURetEndDate"];
                    DURetEndDate = episodeEndDate.ToString("dd-MM-yyyy");
                }

                // Handle DUStartDate
                if (row["DUStartDate"] != DBNull.Value)
                {
                    DURetStartDate = ((DateTime)row["DUStartDate"]).ToString("dd-MM-yyyy");
                }
            }

            return (DURetEndDate, DURetStartDate);
        }

        /// <summary>
        /// Picks the module whose end date, stored as text and parsed with style 105 (dd-mm-yyyy),
        /// is still in the future, taking the one with the latest end date. The result is the
        /// module name with the end date appended directly as dd-MM-yyyy and no separator between
        /// them; it is empty when no module qualifies.
        /// </summary>
        public static async Task<string> LoadCurrentModule(int SLI_ID)
        {

            var sqlq = @"
Select Distinct TOP 1 SkoleFag_betegnelse, Convert(DateTime, slutdato, 105) As EndDate
From Students
Where
SLI_ID = @SLI_ID
And datediff(day, GETDate(), Convert(DateTime, slutdato, 105)) > 0
And skolefag is not null
Order By Convert(DateTime, slutdato, 105) desc
";
            var parameters = new List<SqlParameter> {
                    new SqlParameter("SLI_ID", SLI_ID)
                };

            var cmdDataSet = (await SQLFunctions.Connect()).ReadSqlDataset(sqlq, parameters);

            if (cmdDataSet.Tables.Count > 0 && cmdDataSet.Tables[0].Rows.Count > 0)
            {
                string s = cmdDataSet.Tables[0].Rows[0]["SkoleFag_betegnelse"].ToString();
                if(cmdDataSet.Tables[0].Rows[0]["EndDate"] != null)
                {
                    s += ((DateTime)cmdDataSet.Tables[0].Rows[0]["EndDate"]).ToString("dd-MM-yyyy");
                }
                return s;
            }

            return string.Empty;
        }

        /// <summary>
        /// When the trimmed text ends with ')', the span from the last '(' through the last ')' is
        /// removed. For example, "Name (X)" becomes "Name ", and the trailing space is kept. Null
        /// input returns null, because the ?. comparison with true is false.
        /// </summary>
        private static string RemoveAppendedExtraInfo(string input)
        {
            if (input?.Trim().EndsWith(')') == true)
            {
                return input.Remove(input.LastIndexOf('('), (input.LastIndexOf(')') - input.LastIndexOf('(')) + 1);
            }
            return input;
        }

        /// <summary>
        /// includeAbs is not part of the key, so results with and without absence data are held in
        /// separate caches to avoid returning the wrong shape.
        /// </summary>
        public static SimpleMemoryCache<List<Student>> StudentsCache = new SimpleMemoryCache<List<Student>>();
        public static SimpleMemoryCache<List<Student>> StudentsCacheNoAbs = new SimpleMemoryCache<List<Student>>();

        public static async Task<List<Student>> GetStudentsFromDB(User user, bool showAll, string activityType, ReportInterval _reportInterval, bool includeAbs = true)
        {
            // Keyed by user ID instead of website, with showAll lowercased. A null activityType
            // interpolates as empty.
            var key = $"{user.ID}_{showAll.ToString().ToLower()}_{activityType}_{_reportInterval.FromDate.ToString().Replace(" ", "")}_{_reportInterval.ToDate.ToString().Replace(" ", "")}";

            var cache = includeAbs ? StudentsCache : StudentsCacheNoAbs;

            var students = await cache.GetOrCreate(key, async () =>
            {
                var sqlq = Resources.GetStudents;

                var settings = Settings.WebSettings[user.WebsiteID];

                var sqlfilter = InjectActivityTypeFilterInline(settings.SQLSentence, activityType);

                sqlq = SqlHandler.InjectSqlWhere(sqlq, sqlfilter, activityType, true);

                var parameters = new List<SqlParameter>
                        {
                             new SqlParameter("PapUsersID", user.ID),
                             new SqlParameter("activityType", activityType),
                                new SqlParameter("startDate", _reportInterval.FromDate),
                                new SqlParameter("endDate", _reportInterval.ToDate.Date.AddDays(1).AddMilliseconds(-1)),
                                new SqlParameter("includeAbs", includeAbs),
                                new SqlParameter("ShowAll", showAll),
                                new SqlParameter("UtcOffset", Settings.UserManagement.TimeZoneOffsetString),
                                new SqlParameter("LessonMustBeOver", true),
                            };

                var students = (await SQLFunctions.Connect()).ReadToModelList(sqlq, parameters, ReaderToStudent);

                if (settings.LanguageCenterFeatures)
                {
                    // Enrichment runs for all students at once through Task.WhenAll, and each
                    // student triggers two queries. Each task changes only its own student.
                    // History connections are not loaded on this path.
                    var loadStudentDataTasks = students.Select(async student =>
                    {
                        student.LastName = RemoveAppendedExtraInfo(student.LastName);
                        student.FullName = RemoveAppendedExtraInfo(student.FullName);
                        (student.DURetEndDate, student.DURetStartDate) = await LoadDURetDate(student.SLI_ID);
                        student.CurrentModule = await LoadCurrentModule(student.SLI_ID);
                    });

                    await Task.WhenAll(loadStudentDataTasks);
                }

                return students;
            });

            return students;
        }

        /// <summary>
        /// Not cached. First throws InvalidOperationException when no row matches the SLI_ID.
        /// </summary>
        public static async Task<Student> GetStudentInfo(int SLI_ID)
        {
            var sqlq = Resources.GetStudentInfo;

            var parameters = new List<SqlParameter>
                        {
                             new SqlParameter("SLI_ID", SLI_ID),
                            };

            var student = (await SQLFunctions.Connect()).ReadToModelList(sqlq, parameters, ReaderToStudentInfo).First();

            return student;
        }

        /// <summary>
        /// Not cached. Rows are mapped without the absence columns.
        /// </summary>
        public static async Task<List<Student>> GetStudentsFromSLI(string filter, int pap_UserID)
        {
            var sqlq = Resources.GetStudentsFrom_SLI;

            var parameters = new List<SqlParameter>
                        {
                             new SqlParameter("filter", filter),
                             new SqlParameter("pap_UserID", pap_UserID),
                            };

            var students = (await SQLFunctions.Connect()).ReadToModelList(sqlq, parameters, ReaderToStudentNoAbsence);

            return students.ToList();
        }

        /// <summary>
        /// For a specific activity type, the clause that tests for a NULL ActivityType is replaced
        /// with an equality test, or the test is appended when that clause is absent. Single quotes
        /// in the type are doubled, so "Lab's" becomes 'Lab''s'. For an empty type or "all",
        /// compared without regard to case, the filter is widened so that rows with a NULL
        /// ActivityType also pass.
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
                // Removes the first four characters, which means a leading "And " without its
                // keyword, so the filter can be wrapped. For example, "And X = 1" becomes "AND ((X
                // = 1) OR (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL))".
                if (sqlq.StartsWith("and", StringComparison.CurrentCultureIgnoreCase))
                {
                    sqlq = sqlq.Remove(0, 4);
                }
                sqlq = "AND ((" + sqlq + ") OR (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL))";
            }

            return sqlq;
        }

        /// <summary>
        /// AbsencePercent, FoundChange and Active are read only when the result set has them, so
        /// the same mapper works whether or not the query returned absence columns. When a column
        /// is absent, the value defaults to 0 or false.
        /// </summary>
        public static Student ReaderToStudent(DataRow reader)
        {
            var student = new Student
            {
                AbsencePercent = HasColumn(reader, "AbsencePercent") ? Convert.ToSingle(reader["AbsencePercent"]) : 0,
                FoundChange = HasColumn(reader, "FoundChange") && Convert.ToBoolean(reader["FoundChange"]),
                FullName = RemoveAppendedExtraInfo(reader["FullName"].ToString()),
                Adresse = reader["Adresse"].ToString(),
                City = reader["city"].ToString(),
                PostNummer = reader["PostNummer"].ToString(),
                SLI_ID = (int)reader["SLI_ID"],
                STUDIENR = reader["UserName"].ToString(),
                FirstName = reader["GivenName"].ToString(),
                LastName = RemoveAppendedExtraInfo(reader["SurName"].ToString()),
                IDFromAdminSystem = reader["IDFromAdministrativeSystem"].ToString(),
                BirthDay = reader["BirthDay"].ToString(),
                CPR = reader["SSN"].ToString(),
                CategoryCode = reader["Internship_CategoryCode"].ToString(),
                IsActive = HasColumn(reader, "Active") && Convert.ToBoolean(reader["Active"]),
                PhoneNumber = reader["PhoneNumber"].ToString(),
                MobilePhone = reader["MobilePhone"].ToString(),
            };
            return student;
        }

        public static Student ReaderToStudentInfo(DataRow reader)
        {
            var student = new Student
            {
                FullName = RemoveAppendedExtraInfo(reader["GivenName"].ToString() + " " + reader["SurName"].ToString()).Trim(),
                SLI_ID = (int)reader["SLI_ID"],
                STUDIENR = reader["Username"].ToString(),
                FirstName = reader["GivenName"].ToString(),
                LastName = RemoveAppendedExtraInfo(reader["SurName"].ToString()),
            };
            return student;
        }

        public static Student ReaderToStudentNoAbsence(DataRow row)
        {
            var student = new Student
            {
                FullName = RemoveAppendedExtraInfo(row["FullName"].ToString()),
                Adresse = row["Adresse"].ToString(),
                City = row["city"].ToString(),
                PostNummer = row["PostNummer"].ToString(),
                SLI_ID = (int)row["SLI_ID"],
                STUDIENR = row["UserName"].ToString(),
                FirstName = row["GivenName"].ToString(),
                LastName = RemoveAppendedExtraInfo(row["SurName"].ToString()),
                IDFromAdminSystem = row["IDFromAdministrativeSystem"].ToString(),
                BirthDay = row["BirthDay"].ToString(),
                CPR = row["SSN"].ToString(),
                CategoryCode = row["Internship_CategoryCode"].ToString(),
            };
            return student;
        }

        /// <summary>
        /// Column names are compared with a case-insensitive linear scan over the row's table
        /// columns.
        /// </summary>
        private static bool HasColumn(DataRow dr, string columnName)
        {
            foreach (DataColumn column in dr.Table.Columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }


    }


}
