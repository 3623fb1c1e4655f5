/*
 * Answers whether a given student id or activity is one the current user may register absence for,
 * using lists cached per user and object type. IsAllowedAbsenceObject takes a per-user semaphore,
 * fetches the list through the cache and loads it from SQL Server on a miss, then checks
 * membership. RemoveAllowedAbsenceObject drops one user's two lists so the next check reloads
 * them, and ClearCache drops every user's lists. Both loaders select rows linked to events where
 * the current user's SLI_ID appears in the teachers table.
 */
using System.Collections.Concurrent;
using ELDANOR.Data.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenvoRo.Caching;
using ELDANOR.Common;
using ELDANOR.Data.XmlConversionModels;
using System;
using Microsoft.Data.SqlClient;
using static FenvoRo.Global_asax;
using System.Threading;

namespace FenvoRo.Services
{
    public static class AllowedAbsenceEntitiesService
    {
        /// <summary>
        /// Lists are kept with spans of six and twelve hours, so they can lag behind the database
        /// until they expire or are removed through the methods below.
        /// </summary>
        private static readonly SimpleMemoryCache<List<string>> Cache =
            new(TimeSpan.FromHours(6), TimeSpan.FromHours(12));

        /// <summary>
        /// Holds one semaphore per SLI_ID, created on first use. Concurrent checks for the same
        /// user therefore wait for each other, and a missing list is loaded by the first caller
        /// while later callers find it in the cache.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> CacheAsyncLock = new();

        public static async Task<bool> IsAllowedAbsenceObject(UserVariables UserVariablesObject,
            ObjectTypes ObjectType, string searchObject)
        {
            var semaphore =
                CacheAsyncLock.GetOrAdd(UserVariablesObject.SLI_ID.ToString(), _ => new SemaphoreSlim(1));
            // Object types other than Student and Activity leave this list empty, so the method
            // returns false for them.
            var screenListRows = new List<string>();

            await semaphore.WaitAsync();
            try
            {
                // The key is the SLI_ID, a CRLF, then the object type's integer value;
                // RemoveAllowedAbsenceObject builds the same strings to drop these entries.
                if (ObjectType == ObjectTypes.Student)
                    screenListRows = await Cache.GetOrCreate(
                        $"{UserVariablesObject.SLI_ID}\r\n{(int)ObjectType}",
                        async () =>
                        {
                            return await LoadAllowedAbsenceStudent(UserVariablesObject);
                        });

                if (ObjectType == ObjectTypes.Activity)
                    screenListRows = await Cache.GetOrCreate(
                        $"{UserVariablesObject.SLI_ID}\r\n{(int)ObjectType}",
                        async () =>
                        {
                            return await LoadAllowedAbsenceActivity(UserVariablesObject);
                        });
            }
            finally
            {
                // Released in finally so a failing load does not leave the user's semaphore held
                // and block every later check for that user.
                semaphore.Release();
            }

            // Membership is an exact string match against the loaded ids or activity names.
            return screenListRows.Contains(searchObject);
        }

        public static void RemoveAllowedAbsenceObject(UserVariables UserVariablesObject)
        {
            // Removes both the student and the activity entry, so the next check for this user
            // queries the database again for either type.
            Cache.RemoveEntry(
                $"{UserVariablesObject.SLI_ID}\r\n{(int)ObjectTypes.Student}");
            Cache.RemoveEntry(
                $"{UserVariablesObject.SLI_ID}\r\n{(int)ObjectTypes.Activity}");
        }

        public static void ClearCache()
        {
            Cache.Clear();
        }

        private static async Task<List<string>> LoadAllowedAbsenceStudent(UserVariables UserVariablesObject)
        {
            var Students = new List<string>();

            var SQLStr = @"
Select Distinct Absence_TimeTable_Students.SLI_ID, SLI.SLI_ID_Student
From Absence_TimeTableNewEntries

Join Absence_TimeTable_Students on Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID 
	AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
	AND IsNull(Absence_TimeTableNewEntries.Activity, '') = IsNull(Absence_TimeTable_Students.Activity, '')

Join Absence_TimeTable_Teachers on Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Teachers.SkemaBegivenhed_ID 
	AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Teachers.SkemaBrikkerAdminServers_ID

Join SLI On SLI.ID = Absence_TimeTable_Students.SLI_ID

Where
Absence_TimeTable_Teachers.SLI_ID = @SLI_ID
";
            using (var LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                using (var cmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
                {
                    cmd.Parameters.AddWithValue("SLI_ID", UserVariablesObject.SLI_ID);

                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        while (reader.Read())
                        {
                            // Each row adds the student's SLI_ID and, when present, the linked
                            // SLI_ID_Student, so a search string may match either id.
                            Students.Add(reader["SLI_ID"].ToString());

                            if (reader["SLI_ID_Student"] != DBNull.Value)
                                Students.Add(reader["SLI_ID_Student"].ToString());
                        }
                    }
                }
            }

            return Students;
        }

        private static async Task<List<string>> LoadAllowedAbsenceActivity(UserVariables UserVariablesObject)
        {
            var Activities = new List<string>();

            // Returns only non-empty activity names from events where the user appears in the
            // teachers table.
            var SQLStr = @"
Select Distinct Absence_Stat_TimeTableNewEntries.Activity
From Absence_Stat_TimeTableNewEntries

Join Absence_Stat_TimeTable_Teachers on Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Teachers.SkemaBegivenhed_ID 
	AND Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Teachers.SkemaBrikkerAdminServers_ID

Where
Absence_Stat_TimeTableNewEntries.Activity Is Not Null
And Absence_Stat_TimeTableNewEntries.Activity <> ''
And Absence_Stat_TimeTable_Teachers.SLI_ID = @SLI_ID
";
            using (var LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                using (var cmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
                {
                    cmd.Parameters.AddWithValue("SLI_ID", UserVariablesObject.SLI_ID);

                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        while (reader.Read())
                        {
                            Activities.Add(reader["Activity"].ToString());
                        }
                    }
                }
            }

            return Activities;
        }
    }

}
