/*
 * Loads per-student pause intervals for timetable events from SQL Server and keeps them in a
 * short-lived memory cache. The cache key is built from the admin server, the event id and the
 * student id. EnsurePausesLoaded fills the cache for a batch of events with one query.
 * GetPausesForEvent reads one event through the cache and falls back to a single-event query. Both
 * paths use LoadPausesFromDb, which groups its rows with EventToKey. Because StudentPause derives
 * from StudentEvent, the same key function works on requested events and on loaded pauses, so the
 * grouped results line up with the requests.
 */
using System;
using System.Collections.Concurrent;
using ELDANOR.Data.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenvoRo.Caching;
using ELDANOR.Common;
using ELDANOR.Data.XmlConversionModels;
using System.Data;
using Microsoft.Data.SqlClient;
using static FenvoRo.Global_asax;
using System.Linq;

namespace FenvoRo.Services
{
    public static class AppointmentPausesService
    {
        /// <summary>
        /// Both cache spans are three minutes, so pause rows are kept only briefly before they have
        /// to be read from the database again.
        /// </summary>
        private static readonly SimpleMemoryCache<IEnumerable<StudentPause>> Cache =
            new(TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(3));

        public static async Task EnsurePausesLoaded(IEnumerable<StudentEvent> events)
        {
            // Only events whose key is not cached take part in the batch query; when every event
            // is cached, the loader gets an empty sequence and sends no SQL.
            var appointmensThatNeedLoaded = events.Where(a => !Cache.IsCached(EventToKey(a)));

            var pauses = await LoadPausesFromDb(appointmensThatNeedLoaded);

            foreach (var e in appointmensThatNeedLoaded)
            {
                var key = EventToKey(e);
                // The lookup indexer yields an empty sequence for a key with no rows, so an event
                // without pauses is cached as an empty list instead of being left out.
                Cache.InsertEntry(key, pauses[key].ToList());
            }

        }

        public static async Task<IEnumerable<StudentPause>> GetPausesForEvent(StudentEvent e)
        {
            return await Cache.GetOrCreate(
                EventToKey(e),
                () =>
                {
                    return LoadPausesFromDbForEvent(e);
                });
        }

        public static async Task<IEnumerable<StudentPause>> LoadPausesFromDbForEvent(StudentEvent e)
        {
            var key = EventToKey(e);

            // Runs the batch loader with a one-element list; if the event has no pause rows, the
            // missing key gives an empty list rather than an exception.
            return (await LoadPausesFromDb([e]))[key].ToList();
        }

        public static async Task<Lookup<string, StudentPause>> LoadPausesFromDb(IEnumerable<StudentEvent> events)
        {
            var loadedPauses = new List<StudentPause>();

            // With no events nothing is queried and an empty lookup is returned, which also avoids
            // building a WHERE clause with no conditions.
            if (events.Count() > 0)
            {
                using (var localSqldbConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                {
                    var q = @"
Select Distinct SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, SLI_ID, StartTime, EndTime
From TimeTable_PausesPrStudentPrBlock 
Where
";

                    // Each event gets its own parenthesised condition whose parameter names carry
                    // the event's index, e.g. two events give @SLI_ID0 and @SLI_ID1 along with
                    // their other ids, joined by OR below.
                    var o = events.Select((e, i) => $"(SLI_ID = @SLI_ID{i} AND SkemaBegivenhed_ID = @SkemaBegivenhed_ID{i} AND SkemaBrikkerAdminServers_ID = @SkemaBrikkerAdminServers_ID{i})\r\n");

                    // Parameters use the same index as the conditions in o, so every placeholder
                    // in the query has exactly one matching value.
                    var p = events.SelectMany((e, i) =>
                    {
                        return new SqlParameter[]
                        {
                            new SqlParameter($"@SLI_ID{i}", e.SLI_ID),
                            new SqlParameter($"@SkemaBegivenhed_ID{i}", e.EventId),
                            new SqlParameter($"@SkemaBrikkerAdminServers_ID{i}", e.AdminServer),

                        };
                    });

                    q += string.Join(" OR ", o);

                    using (var sqlCmd = new SqlCommand(q, localSqldbConnection))
                    {
                        sqlCmd.Parameters.AddRange(p.ToArray());

                        using (var reader = await sqlCmd.ExecuteReaderAsync())
                        {
                            while (reader.Read())
                            {
                                var a = new StudentPause
                                {
                                    AdminServer = Convert.ToInt32(reader["SkemaBrikkerAdminServers_ID"]),
                                    EventId = Convert.ToString(reader["SkemaBegivenhed_ID"]),
                                    SLI_ID = Convert.ToInt32(reader["SLI_ID"]),
                                    StartTime = Convert.ToDateTime(reader["StartTime"]),
                                    EndTime = Convert.ToDateTime(reader["EndTime"]),
                                };
                                loadedPauses.Add(a);
                            }
                        }
                    }
                }
            }

            // Rows are grouped with EventToKey, which accepts a StudentPause because it derives
            // from StudentEvent.
            return (Lookup<string, StudentPause>)loadedPauses.ToLookup(EventToKey);
        }

        public static string EventToKey(StudentEvent e)
        {
            // Example: AdminServer 3, EventId "A12" and SLI_ID 42 give the key "3-A12-42".
            return e.AdminServer.ToString() + "-" + e.EventId + "-" + e.SLI_ID.ToString();
        }

    }

}
