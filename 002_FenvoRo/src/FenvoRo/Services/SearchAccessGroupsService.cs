/*
 * Gives each user the configuration template numbers they may search, read from ConfigurationTable
 * by matching the user's AD group names, guest-user numbers and multiple-user numbers.
 * GetGroupsForUser takes a per-user semaphore and asks a static cache, and on a miss it runs the
 * private SearchAccessGroupsSQL. That method loads AD groups onto the UserVariables object, then
 * calls the public overload, which writes every result onto the same object: a reusable WHERE
 * fragment, three template lists and a list of activity names. RemoveUser and ClearCache drop
 * cached entries, so the next request queries again.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using FenvoRo.Caching;

namespace FenvoRo.Services
{
    public static class SearchAccessGroupsService
    {
        /// <summary>
        /// Process-wide cache keyed by user name, built with a six-hour absolute and a twelve-hour
        /// sliding lifetime.
        /// </summary>
        private static readonly SimpleMemoryCache<List<Template>> Cache =
            new(absoluteTtl: TimeSpan.FromHours(6), slidingTtl: TimeSpan.FromHours(12));

        /// <summary>
        /// One semaphore per user name, so requests for different users don't wait on each other;
        /// entries are added here and nothing in this class removes them.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> CacheAsyncLock = new();

        // Thread-safely get or lazy-compute for async work (no deadlocks on .Result)
        public static async Task<List<Template>> GetGroupsForUser(
            UserVariables UserVariablesObject, UMSPrograms UMSProgram, LoginFrom UseLoginFrom)
        {
            // The key is the same UserName string that RemoveUser uses, so eviction and lookup
            // stay in step.
            var semaphore = CacheAsyncLock.GetOrAdd(UserVariablesObject.UserName.ToString(), _ => new SemaphoreSlim(1));
            List<Template> TemplateList = new();

            // A second request for the same user waits here while the first one fills the cache
            // entry.
            await semaphore.WaitAsync();
            try
            {
                TemplateList = await Cache.GetOrCreate(UserVariablesObject.UserName.ToString(),
                    () => SearchAccessGroupsSQL(UserVariablesObject, UMSProgram, UseLoginFrom));
            }
            finally
            {
                semaphore.Release();
            }

            return TemplateList;
        }

        public static void RemoveUser(UserVariables UserVariablesObject)
        {
            // Evicts only this user's templates; the next GetGroupsForUser call queries the
            // database again.
            Cache.RemoveEntry(UserVariablesObject.UserName.ToString());
        }
        public static void ClearCache()
        {
            Cache.Clear();
        }

        /// <summary>
        /// Cache factory: the list it returns is the one stored on UserVariablesObject by the
        /// public overload.
        /// </summary>
        private static async Task<List<Template>> SearchAccessGroupsSQL(
            UserVariables UserVariablesObject,
            UMSPrograms UMSProgram,
            LoginFrom UseLoginFrom)
        {
            // Populate AD groups (group membership)
            UserVariablesObject.ADGroups = (await GroupMembershipService.GetGroupsForUser(
                    UserVariablesObject, UMSProgram, UseLoginFrom))
                .ToArray();

            if (UserVariablesObject.ADGroups == null)
                return UserVariablesObject.SearchAccessGroupsSQLList;

            // Run the database lookup
            await SearchAccessGroupsSQL(UserVariablesObject);

            return UserVariablesObject.SearchAccessGroupsSQLList;
        }



        /// <summary>
        /// Fills UserVariablesObject from ConfigurationTable and needs ADGroups, GU_Groups and
        /// MU_Groups set first. With no AD groups it returns early, leaving the empty lists and
        /// strings, and guest and multiple-user numbers are not looked up.
        /// </summary>
        public static async Task SearchAccessGroupsSQL(UserVariables UserVariablesObject)
        {
            string SQL;
            SqlDataReader MyReader;
            string CombinedADGroups;
            string GuestUsers = "";
            string MultipleUsers = "";

            // Fresh structures for this refresh
            UserVariablesObject.SearchAccessGroupsSQL = "";
            // These are reset before any query runs, so a call that returns early leaves no stale
            // results from an earlier refresh.
            UserVariablesObject.SearchAccessGroupsSQLActivities = "";

            UserVariablesObject.SearchAccessGroupsSQLList = new List<Template>();
            UserVariablesObject.SearchAccessGroupsGUSQLList = new List<Template>();
            UserVariablesObject.SearchAccessGroupsMUSQLList = new List<Template>();
            UserVariablesObject.SearchAccessGroupsSQLActivitiesList = new List<string>();

            using SqlConnection LocalSQLDBConnection =
                await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

            CombinedADGroups = "";
            foreach (string Group in UserVariablesObject.ADGroups)
            {
                // Single quotes are doubled so a group name stays inside its SQL string literal.
                CombinedADGroups += "(ActivitiesADGroupName = '" + Group.Replace("'", "''") + "') Or \r\n";
            }

            if (string.IsNullOrEmpty(CombinedADGroups)) return;

            // Cuts the trailing " Or \r\n", six characters. For groups A and B this gives "
            // ((ActivitiesADGroupName = 'A') Or \r\n(ActivitiesADGroupName = 'B'))".
            CombinedADGroups = " (" + CombinedADGroups.Substring(0, CombinedADGroups.Length - 6) + ")";

            // This first query keeps only those AD groups that appear in ConfigurationTable.
            SQL = "Select Distinct ActivitiesADGroupName FROM ConfigurationTable Where " + CombinedADGroups + " Order By ActivitiesADGroupName";

            var command = new SqlCommand(SQL, LocalSQLDBConnection);

            MyReader = await command.ExecuteReaderAsync();

            if (MyReader.HasRows)
            {
                CombinedADGroups = "";
                while (MyReader.Read())
                {
                    CombinedADGroups += "(ConfigurationTable.ActivitiesADGroupName = '" + MyReader["ActivitiesADGroupName"].ToString().Replace("'", "''") + "') Or \r\n";
                }

                // Rebuilds the filter from the matched names plus rows with a blank group name,
                // and leaves out guest and multiple-user rows. If only A matched, the result is "
                // (((ConfigurationTable.ActivitiesADGroupName = 'A') Or \r\n
                // (ConfigurationTable.ActivitiesADGroupName = '')) And (TypeOfStudent != ...)
                // ...)".
                CombinedADGroups = " ((" + CombinedADGroups + " (ConfigurationTable.ActivitiesADGroupName = '')) And (TypeOfStudent != 'Guest Users') And (TypeOfStudent != 'Multiple Users') )";
            }
            else
            {
                // With no matching groups, only templates with a blank group name are reachable,
                // and guest and multiple-user types are still left out.
                CombinedADGroups = " ((ConfigurationTable.ActivitiesADGroupName = '') And (TypeOfStudent != 'Guest Users') And (TypeOfStudent != 'Multiple Users'))";
            }

            // SqlClient lets a connection have only one open reader by default, so each reader is
            // closed before the next command runs.
            MyReader.Close();

            if (UserVariablesObject.GU_Groups.Count > 0)
            {
                GuestUsers = "";
                foreach (var Group in UserVariablesObject.GU_Groups)
                {
                    GuestUsers += "(ConfigurationTable.Number = '" + (Convert.ToString(Group.Value) ?? "").Replace("'", "''") + "') Or ";
                }

                // Drops the trailing " Or ", four characters. Values 5 and 7 give " Or
                // ((ConfigurationTable.Number = '5') Or (ConfigurationTable.Number = '7') )".
                GuestUsers = " Or (" + GuestUsers.Substring(0, GuestUsers.Length - 4) + " )";
            }

            if (UserVariablesObject.MU_Groups.Count > 0)
            {
                MultipleUsers = "";
                foreach (var Group in UserVariablesObject.MU_Groups)
                {
                    MultipleUsers += "(ConfigurationTable.Number = '" + (Convert.ToString(Group.Value) ?? "").Replace("'", "''") + "') Or ";
                }

                MultipleUsers = " Or (" + MultipleUsers.Substring(0, MultipleUsers.Length - 4) + " )";
            }

            // The stored fragment begins with " And (" so other queries can append it to their own
            // WHERE clause. It ORs the AD-group filter with the guest and multiple-user number
            // filters.
            UserVariablesObject.SearchAccessGroupsSQL = " And (" + CombinedADGroups + GuestUsers + MultipleUsers + ")";

            if (CombinedADGroups.Length != 0)
            {
                // Rows found through the AD-group filter go to SearchAccessGroupsSQLList, ordered
                // by Number.
                SQL = "Select Number, ActivitiesADGroupName FROM ConfigurationTable Where " + CombinedADGroups + " Order By Number";

                var command2 = new SqlCommand(SQL, LocalSQLDBConnection);
                MyReader = await command2.ExecuteReaderAsync();

                while (MyReader.Read())
                {
                    var template = new Template
                    {
                        TemplateNumber = Convert.ToInt32(MyReader["Number"]),
                        AccessGroup = Convert.ToString(string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])) ? null : MyReader["ActivitiesADGroupName"])
                    };

                    // Every matching row is added, including rows with a blank group name.
                    UserVariablesObject.SearchAccessGroupsSQLList.Add(template);

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])))
                    {
                        // Keeps the activity-name list free of case-insensitive duplicates. The
                        // first spelling seen is kept, and this list is shared by all three
                        // queries.
                        if (UserVariablesObject.SearchAccessGroupsSQLActivitiesList
                            .Find(x => x.Equals(MyReader["ActivitiesADGroupName"].ToString(), StringComparison.OrdinalIgnoreCase)) == null)
                        {
                            UserVariablesObject.SearchAccessGroupsSQLActivitiesList.Add(Convert.ToString(MyReader["ActivitiesADGroupName"]));
                        }
                    }
                }
                MyReader.Close();
            }

            if (GuestUsers.Length != 0)
            {
                // Remove(0, 4) strips the leading " Or " so the number filter can stand alone
                // after WHERE.
                SQL = "Select Number, ActivitiesADGroupName FROM ConfigurationTable Where " + GuestUsers.Remove(0, 4) + " Order By Number";

                var command3 = new SqlCommand(SQL, LocalSQLDBConnection);
                MyReader = await command3.ExecuteReaderAsync();

                while (MyReader.Read())
                {
                    var template = new Template
                    {
                        TemplateNumber = Convert.ToInt32(MyReader["Number"]),
                        AccessGroup = Convert.ToString(string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])) ? null : MyReader["ActivitiesADGroupName"])
                    };

                    // Guest rows go to their own list, but their group names still feed the shared
                    // activity list.
                    UserVariablesObject.SearchAccessGroupsGUSQLList.Add(template);

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])))
                    {
                        if (UserVariablesObject.SearchAccessGroupsSQLActivitiesList
                            .Find(x => x.Equals(MyReader["ActivitiesADGroupName"].ToString(), StringComparison.OrdinalIgnoreCase)) == null)
                        {
                            UserVariablesObject.SearchAccessGroupsSQLActivitiesList.Add(Convert.ToString(MyReader["ActivitiesADGroupName"]));
                        }
                    }
                }
                MyReader.Close();
            }

            if (MultipleUsers.Length != 0)
            {
                // Same pattern as the guest query, using the multiple-user number filter.
                SQL = "Select Number, ActivitiesADGroupName FROM ConfigurationTable Where " + MultipleUsers.Remove(0, 4) + " Order By Number";

                var command4 = new SqlCommand(SQL, LocalSQLDBConnection);
                MyReader = await command4.ExecuteReaderAsync();

                while (MyReader.Read())
                {
                    var template = new Template
                    {
                        TemplateNumber = Convert.ToInt32(MyReader["Number"]),
                        AccessGroup = Convert.ToString(string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])) ? null : MyReader["ActivitiesADGroupName"])
                    };

                    // Multiple-user rows go to SearchAccessGroupsMUSQLList, apart from the
                    // AD-group and guest results.
                    UserVariablesObject.SearchAccessGroupsMUSQLList.Add(template);

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(MyReader["ActivitiesADGroupName"])))
                    {
                        if (UserVariablesObject.SearchAccessGroupsSQLActivitiesList
                            .Find(x => x.Equals(MyReader["ActivitiesADGroupName"].ToString(), StringComparison.OrdinalIgnoreCase)) == null)
                        {
                            UserVariablesObject.SearchAccessGroupsSQLActivitiesList.Add(Convert.ToString(MyReader["ActivitiesADGroupName"]));
                        }
                    }
                }
                // The connection is disposed when the method ends, after this last reader is
                // closed.
                MyReader.Close();
            }
        }
    }
}
