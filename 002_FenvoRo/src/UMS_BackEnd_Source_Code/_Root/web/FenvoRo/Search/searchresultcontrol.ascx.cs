/*
 * Code-behind for a search results user control that colours result rows by internet block state,
 * exports recent blocks as a CSV download, removes blocks for the objects stored in
 * Session["SelectedIDs"], and checks block access before opening the create-block popup. Each
 * method opens its own connection through Global_asax.userManagement with the "UMS Web" name and
 * disposes it when done. Failures are shown to the user through the labels of NoneSelectedDialog.
 * Block state is read from the InternetBlock table, and rows flagged Old are ignored throughout.
 */
using AjaxControlToolkit;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using UMS.Logic;
using UserManagement;
using Utilities;
using static FenvoRo.Global_asax;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {

        /// <summary>
        /// Colours the login and name labels of each row by its current block state: red means
        /// blocked, orange means a partly blocked activity, and rows with no active block keep
        /// their colour.
        /// </summary>
        private async Task SetBlockedStatus(DataList SearchDataList)
        {
            // An empty or hidden list returns before any connection is opened.
            if (SearchDataList.Items == null
                || SearchDataList.Items.Count == 0 ||
                !SearchDataList.Visible)
            {
                return;
            }

            // One connection serves every query issued for every row in the loop.
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                foreach (System.Web.UI.WebControls.DataListItem row in SearchDataList.Items)
                {
                    var objectTypeShortLabel = (Label)row.FindControl("lblObjectTypeShort");
                    var seletedLogin = (Label)row.FindControl("lblLoginName");
                    var lblObjectName = (Label)row.FindControl("lblObjectName");


                    // Rows whose type label is empty are skipped entirely.
                    if (!string.IsNullOrEmpty(objectTypeShortLabel.Text.ToLower()))
                    {
                        var loginText = seletedLogin.Text;
                        // Type "a", in any case, marks an activity row whose login label holds the
                        // activity name; every other type is checked as a single user name.
                        if (objectTypeShortLabel.Text.ToLower() != "a")
                        {
                            // "Now" is UTC shifted by the configured offset, and a block counts
                            // only while BlockFrom <= now <= BlockTo; Top 1 is used because only
                            // existence matters.
                            SqlCommand cmdSelectBlocks = new SqlCommand(@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

Select Top 1 UserName
From InternetBlock
where
(UserName = @Username)
And (BlockTo >= @GetDate)
AND (BlockFrom <= @GetDate)
AND (InternetBlock.Old = 'False')
", LocalSQLDBConnection);
                            cmdSelectBlocks.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);
                            cmdSelectBlocks.Parameters.AddWithValue("Username", loginText);


                            using (DbDataReader rdrBlocked = (DbDataReader)await cmdSelectBlocks.ExecuteReaderAsync())
                            {
                                if (rdrBlocked.HasRows)
                                {
                                    seletedLogin.ForeColor = System.Drawing.Color.Red;
                                    lblObjectName.ForeColor = System.Drawing.Color.Red;
                                }
                                rdrBlocked.Close();
                            }
                        }
                        else
                        {
                            // Counts non-Old block rows that are active now for students in this
                            // activity, matching both the student number and the activity.
                            SqlCommand cmdSelectBlocks = new SqlCommand(@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

SELECT COUNT(InternetBlock.UserName) AS StudentsCount
FROM ConfigurationTable
JOIN Students ON ConfigurationTable.Number = Students.TemplateNumber
JOIN InternetBlock ON InternetBlock.UserName = Students.StudieNr And InternetBlock.Activity = Students.Aktivitet
WHERE
(BlockTo >= @GetDate AND BlockFrom <= @GetDate)
AND (InternetBlock.Old = 'False')
And InternetBlock.Activity = @Activity
And Students.Aktivitet = @Activity
", LocalSQLDBConnection);

                            cmdSelectBlocks.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);
                            // The label text is trimmed before it is compared with the Aktivitet
                            // column.
                            cmdSelectBlocks.Parameters.AddWithValue("Activity", loginText.Trim());

                            SqlDataReader rdrBlocked = await cmdSelectBlocks.ExecuteReaderAsync();

                            // A COUNT aggregate always yields exactly one row, so Read is not
                            // checked.
                            rdrBlocked.Read();

                            int activityCount = Convert.ToInt32(rdrBlocked["StudentsCount"]);

                            rdrBlocked.Close();

                            // The group size is queried only when at least one block was found;
                            // with zero blocks the colours stay unchanged.
                            if(activityCount > 0)
                            {
                                //Check if all in group are blocked 
                                SqlCommand cmd = new SqlCommand(string.Format(@"select COUNT(studienr) as GroupCount
from Students
where (AKTIVITET = @Activity)"), LocalSQLDBConnection);

                                cmd.Parameters.AddWithValue("Activity", loginText.Trim());

                                rdrBlocked = cmd.ExecuteReader();

                                rdrBlocked.Read();

                                int GroupCount = (int)rdrBlocked["GroupCount"];

                                // Example: 5 blocked of a group of 5 gives red, 2 of 5 gives
                                // orange; a count above the group size is also treated as fully
                                // blocked.
                                if (activityCount >= GroupCount)
                                {
                                    seletedLogin.ForeColor = System.Drawing.Color.Red;
                                    lblObjectName.ForeColor = System.Drawing.Color.Red;
                                }
                                else
                                {
                                    seletedLogin.ForeColor = System.Drawing.Color.Orange;
                                    lblObjectName.ForeColor = System.Drawing.Color.Orange;
                                }
                            }

                            // Closes the group-count reader, or the already closed count reader
                            // when no block was found.
                            if (rdrBlocked != null)
                            {
                                    rdrBlocked.Close();
                            }
                            
                        }

                    }
                }
            }
        }




        /// <summary>
        /// Streams a CSV of blocks whose BlockFrom is today or later, ending the response
        /// afterwards.
        /// </summary>
        private async Task MakeCSVFileInternetBlock()
        {
            // The header columns follow the same order as the format arguments below.
            string outputString = "id,username,BlockFrom,BlockTo,ByUserName\r\n";

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {

                // DATEDIFF counts day boundaries, so a block starting yesterday at 23:00 gives 1
                // at 01:00 today and is excluded, while future starts give negative values and are
                // included.
                SqlCommand cmd = new SqlCommand(@"
Select *
From InternetBlock
Where
DATEDIFF(day, BlockFrom, GetDate()) < 1
", LocalSQLDBConnection);

                using (SqlDataReader rdr = await cmd.ExecuteReaderAsync())
                {
                    while (rdr.Read())
                    {
                        outputString += string.Format("{0},{1},{2},{3},{4}\r\n",
                            rdr["id"],
                            rdr["username"],
                            rdr["BlockFrom"],
                            rdr["BlockTo"],
                            rdr["ByUserName"]);
                    }
                }
            }

            // The Content-Disposition header makes the browser save the output as
            // InternetBlockExport.csv instead of displaying it.
            Response.ContentType = "text/octet-stream";
            Response.ContentEncoding = Encoding.Default;
            Response.AppendHeader("Content-Disposition", "attachment; filename=InternetBlockExport.csv");
            // The whole text is HTML-decoded before it is written.
            Response.Write(HttpUtility.HtmlDecode(outputString));
            Response.Flush();
            // Suppressing content and completing the request keep the page markup from being
            // appended after the CSV.
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();

            await Task.CompletedTask;

        }

        /// <summary>
        /// Finds the non-Old blocks that match the session selection and passes them to
        /// Global_asax.InternetBlockAddRemove with false, then resets the grid search type.
        /// </summary>
        private async Task RemoveBlocked()
        {
            DataTable SelectedObjects = (DataTable)Session["SelectedIDs"];
            // A missing selection and an empty selection show different dialog headers.
            if (SelectedObjects == null)
            {
                NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("error");
                NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("could_not_find_any_users");
                NoneSelectedDialog.Show();

                return;
            }

            if (SelectedObjects.Rows.Count == 0)
            {
                NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("no_active_or_future_blocks_found");
                NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("could_not_find_any_users");
                NoneSelectedDialog.Show();

                return;
            }

            // The joins keep only blocks whose student's primary template has internet block
            // settings; the open parenthesis is closed after the loop.
            string strSql = @"
Select Distinct InternetBlock.ID, InternetBlock.UserName, InternetBlock.PutInADGroup
, Students.UserDomain As Domain
From InternetBlock
Join Students On (Students.Studienr = InternetBlock.Username)
Join ConfigurationTable On (ConfigurationTable.Number = Students.PrimaryTemplateNumber)
Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID)
Where
(InternetBlock.Old = 'False')
And (
";
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            // The index makes parameter names unique per row, for example @UserName0, then
            // @BlockID1.
            int paramIndex = 0;
            foreach (DataRow SelectedObject in SelectedObjects.Rows)
            {
                // Activity rows match by activity and exact period, with dates parsed in style 105
                // (dd-mm-yyyy); rows with a real blockID match that block; any other row matches
                // all blocks of its user name.
                if (SelectedObject["Type"].ToString() == "A")
                {
                    strSql += string.Format("(InternetBlock.Activity = @UserName{0} And BlockFrom = CONVERT(datetime, @BlockFrom{0}, 105) AND BlockTo = CONVERT(datetime, @BlockTo{0}, 105)) OR \r\n", paramIndex);
                    sqlParameters.Add(new SqlParameter("UserName" + paramIndex, SelectedObject["UserName"].ToString()));
                    sqlParameters.Add(new SqlParameter("BlockFrom" + paramIndex, SelectedObject["blockFrom"].ToString()));
                    sqlParameters.Add(new SqlParameter("BlockTo" + paramIndex, SelectedObject["blockTo"].ToString()));
                }
                else if (!string.IsNullOrWhiteSpace(SelectedObject["blockID"].ToString()) && SelectedObject["blockID"].ToString() != "-1")
                {
                    strSql += string.Format("(InternetBlock.ID = @BlockID{0}) Or \r\n", paramIndex);
                    sqlParameters.Add(new SqlParameter("BlockID" + paramIndex, SelectedObject["blockID"].ToString()));
                }
                else
                {
                    strSql += string.Format("(InternetBlock.UserName = @UserName{0}) Or \r\n", paramIndex);
                    sqlParameters.Add(new SqlParameter("UserName" + paramIndex, SelectedObject["UserName"].ToString()));
                }
                paramIndex++;
            }

            // Every clause ends in " OR \r\n" or " Or \r\n", which is 6 characters, so this
            // removes the last connector. The earlier Rows.Count check guarantees at least one
            // clause.
            strSql = strSql.Substring(0, strSql.Length - 6) + "\r\n)\r\n";

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand cmdSelectFinishedTempUsers = new SqlCommand(strSql, LocalSQLDBConnection);
                cmdSelectFinishedTempUsers.Parameters.AddRange(sqlParameters.ToArray());
                DataSet ds = new DataSet();

                SqlDataAdapter da = new SqlDataAdapter(cmdSelectFinishedTempUsers);
                da.Fill(ds);

                // No matching block shows a dialog and skips removal.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("no_active_or_future_blocks_found");
                    NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("no_blocks_found_for_this_user_please_try_again");
                    NoneSelectedDialog.Show();
                    return;
                }

                Global_asax.InternetBlockAddRemove(ds, false);

                // Sets the grid's search type to "INIT" after removal.
                dataBindGrid.SearchType = "INIT";
            }
        }

        /// <summary>
        /// Shows the create-block popup only if the selection passes an access check against the
        /// student data.
        /// </summary>
        private async Task AddBlock(DataTable SelectedObjects)
        {
            bool isActivitySelected = false;
            // A single activity row switches the lookup column to AKTIVITET for all selected
            // names.
            foreach(DataRow SelectedObject in SelectedObjects.Rows)
            {
                if (SelectedObject["Type"].ToString() == "A")
                {
                    isActivitySelected = true;
                    break;
                }
            }

            // check if any of the users were imported and have no block type assigned to them 
            // then you dont have an access to block them
            bool isNoAccess = false;

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Matches students who are still current (no end date, or an end date today or
                // later in style 105), whose template has block settings and whose UserTypes_ID is
                // not 0. The {items} list is filled by SqlHelper.AddArrayParameters.
                SqlCommand cmdSelectNoBlockTypeUsers = new SqlCommand(@"
Select Distinct StudieNr
From Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Where
(ConfigurationTable.InternetBlockSettings_ID Is Not Null)
And (UserTypes_ID <> 0)
AND (Students.SLUTDATO IS Null OR CONVERT(DATE, Students.SLUTDATO, 105) >= CONVERT(DATE, GETDATE()))
AND (students." + (isActivitySelected ? "AKTIVITET" : "StudieNr") + " in ({items}))", LocalSQLDBConnection);


                var allowedActivities = SelectedObjects.AsEnumerable().Select((item) =>
                {
                    return item["UserName"];
                }).ToArray();


                SqlHelper.AddArrayParameters(cmdSelectNoBlockTypeUsers, "items", allowedActivities);

                using (DbDataReader rdrWithTypes = (DbDataReader)await cmdSelectNoBlockTypeUsers.ExecuteReaderAsync())
                {
                    // Access is denied only when no selected name matches; for example, 3 selected
                    // with 1 eligible passes the check.
                    isNoAccess = !rdrWithTypes.HasRows;
                    rdrWithTypes.Close();
                }
            }

            if (isNoAccess)
            {
                UserVariables chuWebUV = (UserVariables)Session["UserVariables"];

                NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("no_access");

                // The message wording depends on whether more than one object was selected.
                if (SelectedObjects.Rows.Count > 1)
                {
                    NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("you_do_not_have_access_to_block_one_or_more_of_the_selected_users");
                }
                else
                {
                    NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("you_do_not_have_access_to_block");
                }

                NoneSelectedDialog.Show();
                return;
            }

            // The iframe source is set before the popup is shown, so the dialog loads
            // wwwblock.aspx.
            iframe_holder_CreateBlock.Attributes["src"] = "../popups/wwwblock.aspx";

            CreateBlockPopupDialog.Show();
        }

    }
}
