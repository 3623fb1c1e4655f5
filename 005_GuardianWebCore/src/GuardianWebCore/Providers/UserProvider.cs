/*
 * Keeps an in-memory list of users with their grouping codes, reloaded from Resources.GetPapUsers
 * at most once every 30 minutes. It uses that list to find which users share a grouping code with
 * a given user. RefreshPapUsers reads two result sets, users first and then ID/code pairs. It
 * swaps in the finished list before stamping the load time, and GetOtherUsers refreshes before
 * filtering.
 */
using GuardianWebCore.Models;
using GuardianWebCore.Properties;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Data.Controllers;

namespace GuardianWebCore.Providers
{
    public static class UserProvider
    {
        /// <summary>
        /// Replaced as a whole by RefreshPapUsers and never edited in place, so readers see either
        /// the old list or the complete new one.
        /// </summary>
        private static List<OtherUser> _papUsers = new List<OtherUser>();
        /// <summary>
        /// MinValue makes the first call load.
        /// </summary>
        private static DateTime _lastUpdate = DateTime.MinValue;

        public static async Task Initialize()
        {
            await RefreshPapUsers();
        }

        private static async Task RefreshPapUsers()
        {
            // E.g. after a load at 10:00, every call before 10:30 returns here without querying.
            if (_lastUpdate.AddMinutes(30) >= DateTime.Now)
            {
                return;
            }

            using (var conn = await SQLFunctions.Connect())
            {
                var sqlq = Resources.GetPapUsers;

                using (var cmd = new SqlCommand(sqlq, conn))
                {
                    var cmdDataSet = new DataSet();
                    var dataAdapter = new SqlDataAdapter(cmd);
                    dataAdapter.Fill(cmdDataSet);

                    var papUsers = new List<OtherUser>();

                    foreach (DataRow row in cmdDataSet.Tables[0].Rows)
                    {
                        papUsers.Add(new OtherUser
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

                    // Links codes to users by ID; codes whose ID is not in the first result set
                    // are dropped.
                    foreach (DataRow reader in cmdDataSet.Tables[1].Rows)
                    {
                        var otherUser = papUsers.FirstOrDefault(u => u.ID == (int)reader["ID"]);

                        otherUser?.GroupingCodes.Add(reader["Code"] as string);
                    }

                    _papUsers = papUsers;
                }

                // Set only after a successful load, so a failing query leaves the old time and the
                // next call tries again.
                _lastUpdate = DateTime.Now;
            }
        }

        public static async Task<List<OtherUser>> GetOtherUsers(User user)
        {
            await RefreshPapUsers();

            var myGroupCodes = GetUsersGroupCodes(user);

            // The caller matches itself when it has any code; a caller missing from the list has
            // no codes and gets an empty list.
            return _papUsers.Where(otherUser => myGroupCodes.Intersect(otherUser.GroupingCodes).Any()).ToList();
        }

        private static List<string> GetUsersGroupCodes(User user)
        {
            var me = _papUsers.FirstOrDefault(u => u.ID == user.ID);

            return me?.GroupingCodes ?? new List<string>();
        }
    }
}
