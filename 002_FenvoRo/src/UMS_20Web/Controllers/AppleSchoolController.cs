/*
 * Serves the Web API actions behind teacher activities: adding one, deleting one, listing the
 * caller's own, and listing the activities the caller may see. Each action takes SQL text from the
 * resources, binds its values as parameters, runs it through SqlUtils and returns the first
 * table's rows or the execute result. GetActivities also appends a filter built by
 * GetSearchAccessGroupsSQL. That helper looks up the caller's directory groups, keeps those that
 * appear in ConfigurationTable, and adds any Guest Users or Multiple Users entries whose groups
 * match.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;

namespace FenvoRo.Controllers
{
    public class AppleSchoolController : ApiController
    {
        [HttpPost]
        public IHttpActionResult AddTeacherActivity()
        {
            // Deserialize the incoming JSON payload into a Dictionary of strings
            var jsonContent = Request.Content.ReadAsStringAsync().Result;
            // The body must be a flat JSON object whose values are all strings, such as
            // {"activity":"Chess"}. A numeric or nested value fails here, and a missing "activity"
            // key throws at the lookup below. Reading .Result blocks until the body has been read.
            var data = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonContent);

            // Prepare SQL command to execute which will insert the teacher activity into the db
            var sql = global::FenvoRo.My.Resources.Resources.AddActivityForAppleSchool;
            var userName = this.GetUsername();
            var activity = data["activity"];
            var sqlParameters = new List<SqlParameter>
            {
                new ("userName", userName),
                new ("activity", activity)
            };

            // Execute the SQL command and process the result
            var result = SqlUtils.ReadSqlDataset(sql, sqlParameters);

            // Only the first result table is returned, so the resource SQL must produce at least
            // one result set.
            return Ok(result.Tables[0].Rows);
        }

        [HttpPost]
        public IHttpActionResult DeleteTeacherActivity()
        {
            // Fetch the posted ID
            var data = JsonSerializer.Deserialize<Dictionary<string, string>>(Request.Content.ReadAsStringAsync().Result);

            // Construct the SQL command and associated parameters
            var sql = global::FenvoRo.My.Resources.Resources.DeleteAppleSchoolActivity;
            var sqlParameters = new List<SqlParameter>
            {
                new ("ID", data["ID"]),
            };

            // Execute the SQL command and process the result
            var result = SqlUtils.ExecuteSql(sql, sqlParameters);

            return Ok(result);
        }

        /// <summary>
        /// With no verb attribute, Web API's naming convention maps this Get-prefixed action to
        /// HTTP GET.
        /// </summary>
        public IHttpActionResult GetTeacherActivities()
        {
            // Prepare SQL command and associated parameter
            var sql = global::FenvoRo.My.Resources.Resources.GetTeacherActivitiesForAppleSchool;
            var userName = this.GetUsername();
            var sqlParameters = new List<SqlParameter>
            {
                new("userName", userName),
            };

            // Execute the SQL command and process the result
            var result = SqlUtils.ReadSqlDataset(sql, sqlParameters);

            return Ok(result.Tables[0].Rows);
        }

        public async Task<IHttpActionResult> GetActivities()
        {
            // Get the currently logged in user
            var userName = this.GetUsername();

            // Prepare SQL command - Start
            var sql = global::FenvoRo.My.Resources.Resources.GetActivitiesForAppleSchool;

            // The helper returns either an empty string or a fragment that starts with " And (".
            // The resource SQL must therefore end in a condition that an And can extend.
            var whereSQL = await GetSearchAccessGroupsSQL(userName);

            sql = sql + " " + whereSQL;

            // Prepare SQL command - End

            // Execute the SQL command and process the result

            var dataSet = SqlUtils.ReadSqlDataset(sql, null);

            return Ok(dataSet.Tables[0].Rows);
        }

        private static async Task<string> GetSearchAccessGroupsSQL(string userName)
        {
            // These start empty so that, when the license check is off or nothing matches, they
            // add nothing to the final concatenation.
            var guestUsers = "";
            var multipleUsers = "";

            var userDomain = await Global_asax.GetUserDomain(userName);
            var userGroups = Global_asax.LoadADGroupsJustSamAccountName(userName, userDomain);

            if (userGroups == null)
            {
                // Return nothing, so the SQL via which the return value of this method is getting used will return zero results
                return "";
            }

            // The site ID comes from the request's host header and selects the settings that
            // decide whether the Guest Users and Multiple Users lookups run.
            var webSiteId = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);

            // All three readers below share this one connection, which the using declaration
            // disposes when the method returns. Each reader is closed before the next command runs
            // on it.
            using var umsConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            var adGroups = "";
            var groupParameters = new List<SqlParameter>();
            foreach (var userGroup in userGroups)
            {
                // The name is taken from the count before the add, which gives @group0, @group1
                // and so on, each unique.
                var parameterName = "@group" + groupParameters.Count;
                adGroups = adGroups + "(ActivitiesADGroupName = " + parameterName + ") Or \r\n";
                groupParameters.Add(new SqlParameter(parameterName, userGroup));
            }

            // This can only be empty when the user has no groups at all.
            if (string.IsNullOrEmpty(adGroups))
            {
                return "";
            }

            // Cutting the last 6 characters removes the trailing " Or \r\n" and keeps the closing
            // bracket. For two groups the result is " ((ActivitiesADGroupName = @group0) Or
            // \r\n(ActivitiesADGroupName = @group1))".
            adGroups = " (" + adGroups.Substring(0, adGroups.Length - 6) + ")";

            var groupCommand = new SqlCommand(
                    "Select Distinct ActivitiesADGroupName " +
                    "FROM ConfigurationTable " +
                    $"Where {adGroups} Order By ActivitiesADGroupName",
                    umsConnection);
            groupCommand.Parameters.AddRange(groupParameters.ToArray());
            var reader = groupCommand.ExecuteReader();

            if (reader.HasRows)
            {
                adGroups = "";
                while (reader.Read())
                {
                    // Only group names that exist in the table are kept. Each one is written as a
                    // literal with its apostrophes doubled, so O'Neil becomes 'O''Neil'.
                    adGroups = adGroups + "(ConfigurationTable.ActivitiesADGroupName = '" + reader["ActivitiesADGroupName"].ToString().
                        Replace("'", "''") + "') Or \r\n";
                }

                // The extra empty-name term lets activities with no group assigned match as well.
                // Guest Users and Multiple Users rows are excluded here and come back only through
                // the Number lists built below.
                adGroups = " ((" + adGroups + " (ConfigurationTable.ActivitiesADGroupName = ''))" +
                      " And (TypeOfStudent != 'Guest Users') And (TypeOfStudent != 'Multiple Users') )";
            }
            else
            {
                // When none of the user's groups are in the table, only ungrouped activities of
                // the other types can match.
                adGroups = " ((ConfigurationTable.ActivitiesADGroupName = '')" +
                           " And (TypeOfStudent != 'Guest Users') And (TypeOfStudent != 'Multiple Users'))";
            }

            reader.Close();

            // Process Guest Users groups
            // BUG FIX, 14/08/2009. If you had more than one Guest Users in configurationtable the group check
            // would fail because of incorrect number of brackets and And not checking.
            if (Global_asax.WebSiteSettings[webSiteId].GULicense)
            {
                var guestUsersList = new List<LstItem>();
                reader = new SqlCommand(
                        "Select Distinct GUADGroup, Number, Template " +
                        "From ConfigurationTable " +
                        "Where (TypeOfStudent = 'Guest Users') And (GUADGroup <> '') Order by Template",
                        umsConnection).ExecuteReader();

                while (reader.Read())
                {
                    for (var iCount = 0; iCount <= userGroups.Count() - 1; iCount++)
                    {
                        // Only the table value is lowercased, so a user group matches only when
                        // its stored form is already lowercase: "Staff" in the table matches
                        // "staff".
                        if ((reader["GUADGroup"].ToString().ToLower() ?? "") == (userGroups[iCount] ?? ""))
                        {
                            guestUsersList.Add(new LstItem
                            {
                                Value = reader["Number"].ToString(),
                                Text = reader["Template"].ToString()
                            });
                        }
                    }
                }

                reader.Close();

                if (guestUsersList.Count > 0)
                {
                    guestUsers = "";
                    foreach (var item in guestUsersList)
                    {
                        guestUsers = guestUsers + "(ConfigurationTable.Number = '" + item.Value.Replace("'", "''") + "') Or ";
                    }

                    // Cutting 4 characters removes the final " Or ". Numbers 5 and 7 give " Or
                    // ((ConfigurationTable.Number = '5') Or (ConfigurationTable.Number = '7') )".
                    guestUsers = " Or (" + guestUsers.Substring(0, guestUsers.Length - 4) + " )";
                }
            }

            // Process Multiple Users groups
            // BUG FIX, 14/08/2009. If you had more than one Multiple Users in configurationtable the group check
            // would fail because of incorrect number of brackets and And not checking.
            if (Global_asax.WebSiteSettings[webSiteId].GULicense)
            {
                var multipleUsersList = new List<LstItem>();
                
                reader = new SqlCommand(
                        "Select Distinct MUADGroup, Number, Template" +
                        " From ConfigurationTable Where (TypeOfStudent = 'Multiple Users') And (MUADGroup <> '') Order by Template",
                        umsConnection).ExecuteReader();

                while (reader.Read())
                {
                    for (var iCount = 0; iCount <= userGroups.Count() - 1; iCount++)
                    {
                        // The same matching is used as for guest groups, but against MUADGroup.
                        if ((reader["MUADGroup"].ToString().ToLower() ?? "") == (userGroups[iCount] ?? ""))
                        {
                            multipleUsersList.Add(new LstItem
                            {
                                Value = reader["Number"].ToString(),
                                Text = reader["Template"].ToString()
                            });
                        }
                    }
                }

                reader.Close();

                if (multipleUsersList.Count > 0)
                {
                    multipleUsers = "";
                    foreach (var item in multipleUsersList)
                    {
                        multipleUsers = multipleUsers + "(ConfigurationTable.Number = '" + item.Value.Replace("'", "''") + "') Or ";
                    }

                    // This builds the same Or-chain shape as the guest list, joined onto the group
                    // filter with a leading " Or ".
                    multipleUsers = " Or (" + multipleUsers.Substring(0, multipleUsers.Length - 4) + " )";
                }
            }

            // The group filter and the two optional Number lists are joined by Or inside one
            // bracket. A Guest Users or Multiple Users row can match by its Number even though the
            // group part excludes its type.
            return " And (" + adGroups + guestUsers + multipleUsers + ")";
        }
    }
}
