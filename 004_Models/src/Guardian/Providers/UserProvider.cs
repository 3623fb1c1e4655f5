/*
 * Keeps a static, in-memory list of users, each with their grouping codes, and serves it to
 * callers. The list is loaded from two result sets of one SQL query and reloaded on use once it is
 * more than 30 minutes old. GetOtherUsers refreshes first and then returns every cached user who
 * shares at least one grouping code with the given user.
 */
using GuardianMVC.Models;
using GuardianMVC.Providers;
using GuardianWeb.Properties;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELDANOR.Data.Controllers;

namespace GuardianWeb.Providers
{
    public static class UserProvider
    {
        private static List<OtherUser> _papUsers = new List<OtherUser>();
        /// <summary>
        /// MinValue makes the first refresh check always pass.
        /// </summary>
        private static DateTime _lastUpdate = DateTime.MinValue;

        /// <summary>
        /// If loading fails, the exception is swallowed and the timestamp stays old, so the next
        /// GetOtherUsers call retries.
        /// </summary>
        static UserProvider()
        {
            try
            {
                RefreshPapUsers();
            }
            catch (Exception)
            {
                // Loaded on the next call to GetOtherUsers instead.
            }
        }

        private static void RefreshPapUsers()
        {
            // For example, after a load at 10:00, the next call after 10:30 reloads.
            if (_lastUpdate.AddMinutes(30) < DateTime.Now)
            {
                using (var conn = SQLFunctions.Connect())
                {
                    string sqlText = Resources.GetPapUsers;
                    var cmd = new SqlCommand(sqlText, conn);
                    DataSet ds = new DataSet();
                    SqlDataAdapter result = new SqlDataAdapter(cmd);
                    result.Fill(ds);

                    var users = new List<OtherUser>();
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        users.Add(new OtherUser()
                        {
                            ID = (int)row["ID"],
                            UserName = SqlHandler.SafeGetString(row, "UserName"),
                            GivenName = SqlHandler.SafeGetString(row, "GivenName"),
                            SurName = SqlHandler.SafeGetString(row, "SurName"),
                            Email = SqlHandler.SafeGetString(row, "Email"),
                            PhoneNumber = SqlHandler.SafeGetString(row, "MobilePhone"),
                            IsAdmin = (bool)row["IsAdmin"],
                            GroupingCodes = new List<string>()
                        });
                    }
                    // The second result set holds ID/Code pairs; codes whose ID has no user in the
                    // first set are dropped.
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        var user = users.FirstOrDefault(u => u.ID == (int)row["ID"]);
                        user?.GroupingCodes.Add(row["Code"] as string);
                    }
                    // The cache is replaced only after both result sets are processed, so a failed
                    // load leaves the previous list in place.
                    _papUsers = users;
                }

                _lastUpdate = DateTime.Now;
            }
        }

        public static OtherUser[] GetOtherUsers(User user)
        {
            RefreshPapUsers();
            //get all codes the user is part of
            var myGroupCodes = GetUsersGroupCodes(user);
            // The caller is included in the result when they have any codes, since their own codes
            // match.
            return _papUsers.Where(otherUser =>
                        //from that, pull any other users that share those codes
                        otherUser.GroupingCodes.Intersect(myGroupCodes).Any()
                    ).ToArray();
        }

        private static IEnumerable<string> GetUsersGroupCodes(User user)
        {
            var otherUser = _papUsers.FirstOrDefault(u => u.ID == user.ID);
            // A user missing from the cache gets no codes and so an empty result.
            return otherUser?.GroupingCodes ?? new List<string>();
        }
    }
}
