/*
 * Lets a logged-in employee find which user owns a PaperCut card number on each configured
 * PaperCut server, and clear that user's card numbers. Page_Load checks the session, the user type
 * and the site's PaperCut license, and wires a double-click postback on the result list. The
 * search handler reads every PaperCutSettings row, asks that server for the user behind the card,
 * and matches the user against the Students table. Each result item stores "username¤settingsId"
 * as its value. The delete handler and the double-click navigation both rely on that value format.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ELDANOR.Data.Models;
using PaperCut;

namespace FenvoRo
{
    public partial class PaperCutSearch : UMSPage
    {
        /// <summary>
        /// Page_Load is attached to Load here, so it runs on first requests and on postbacks alike.
        /// </summary>
        public PaperCutSearch() : base(true) { this.Load += new System.EventHandler(Page_Load); }
        protected void Page_Load(object sender, EventArgs e)
        {
            

            // Read before the login check, but only used once the session is known to hold a user
            // name.
            UserVariables uservariables = (UserVariables)Session["UserVariables"];

            //Valider om brugeren er logget ind

            if (Session["UserName"] == null)
            {
                // The requested path is kept in session across the Server.Transfer to the login
                // page; any request by a logged-in user clears it again.
                Session["FromHTTP"] = Context.Request.Url.AbsolutePath;
                Server.Transfer(@"/Login/Default.aspx");
                return;
            }
            else
            {
                Session["FromHTTP"] = "";
            }

            if (uservariables.UserType != "employee")
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                Response.Redirect("/ErrorMessage.aspx", true);
                this.Context.ApplicationInstance.CompleteRequest();
                return;
            }

            if (!Global_asax.WebSiteSettings[uservariables.WebSiteID].PaperCutLicense)
            {                
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // Writing script that replaces top.location sends the whole browser window to the
                // error page, even when this page sits inside a frame.
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                return;
            }

            // The double-click postback registered below sends "dblClickListItemPaperCut" as its
            // event argument. When it arrives, the top window opens the PaperCut page for the
            // selected "username¤id" value. The value is URL-encoded for the query string, then
            // JavaScript-encoded because it sits inside a quoted script literal.
            if (!string.IsNullOrEmpty(Request[postEventArgumentID]))
                if (Request[postEventArgumentID] == "dblClickListItemPaperCut")
                {
                    Response.Write("<script>top.location.replace('../PaperCut/Default.aspx?ID=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(SearchResult.SelectedValue)) + "');</script>");
                }

            // Re-added on every load, so a double-click on a list item always posts back with the
            // argument checked above.
            SearchResult.Attributes.Add("ondblclick", ClientScript.GetPostBackEventReference(SearchResult, "dblClickListItemPaperCut"));

            ChangeLanguage();

            txtPaperCutId.Focus();
        }

        private void ChangeLanguage()
        {
            lblPaperCutHeader.Text = Global_asax.GetTranslationText("find_papercut_brick_owner");
            btnSearchByPaperCutId.Text = Global_asax.GetTranslationText("search");
        }

        /// <summary>
        /// Clears earlier results first, so an empty or whitespace card number leaves both the list
        /// and the label blank.
        /// </summary>
        protected async void btnSearchByPaperCutId_Click(object sender, EventArgs e)
        {
            string userName = "";
            string fullName = "";
            lblResult.Text = "";
            SearchResult.Items.Clear();

            if (String.IsNullOrWhiteSpace(txtPaperCutId.Text))
            {
                return;
            }



            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                string SqlSelect = "SELECT * FROM PaperCutSettings";
                using (SqlCommand CommandSelect = new SqlCommand(SqlSelect, LocalSQLDBConnection))
                {
                    using (var myReader = await CommandSelect.ExecuteReaderAsync())
                    {
                        while (myReader.Read())
                        {
                            string URL = Convert.ToString(myReader["URL"]);
                            int portnumber = Convert.ToInt32(myReader["PortNumber"]);
                            string token = Convert.ToString(myReader["Token"]);
                            // Reset for each server, so a match from a previous server does not
                            // carry into this server's Students lookup or list item.
                            userName = "";
                            fullName = "";
                            try
                            {
                                //Connection object
                                ServerCommandProxy proxy = new ServerCommandProxy(URL, portnumber, token);
                                // Card numbers are compared as 8 characters. Exactly 8 is used as
                                // typed, and shorter input is left-padded with zeros, e.g. "1234"
                                // becomes "00001234". Longer input does no lookup, so userName
                                // stays "".
                                if (txtPaperCutId.Text.Length == 8)
                                {
                                    userName = proxy.LookUpUserNameByCardNo(txtPaperCutId.Text);
                                }
                                else if (txtPaperCutId.Text.Length < 8)
                                {
                                    userName = proxy.LookUpUserNameByCardNo(txtPaperCutId.Text.PadLeft(8, '0'));
                                }

                                // The full name is only fetched when the card resolved to a user
                                // name.
                                if (!String.IsNullOrEmpty(userName))
                                {
                                    fullName = proxy.GetUserProperty(userName, "full-name");
                                }
                            }
                            catch (Exception ex)
                            {
                                Global_asax.objEventLog.WriteEntry(
                                    "(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Could not connect to PaperCut - "
                                    + Global_asax.userManagement.StudentsServer + "\r\n" + ex.Message,
                                    System.Diagnostics.EventLogEntryType.Error);
                            }

                            // Looks up the PaperCut user name as a student number. Top 1 limits
                            // the result to a single row even if several students share the
                            // number.
                            string SqlUserSelect = @"
SELECT Top 1 Fullname
, Students.STUDIENR As UserName
, Students.UserDomain As Domain
, IsNULL(Students.HomeGroupName, '') As HomeGroupName
, IsNULL(Students.AKTIVITET, '') As AKTIVITET
From Students
WHERE
StudieNR = @Username
";

                            using (SqlCommand cmdSelect = new SqlCommand(SqlUserSelect, LocalSQLDBConnection))
                            {
                                cmdSelect.Parameters.AddWithValue("Username", userName);
                                using (var SqlUsermyReader = await cmdSelect.ExecuteReaderAsync())
                                {
                                    // When the user exists in Students, the value pairs STUDIENR
                                    // with this server's settings id, e.g. "ab123¤2". The text
                                    // adds the home group only when it is not empty, e.g. "ab123 -
                                    // Ann Berg - 1A - Main".
                                    if (SqlUsermyReader.HasRows)
                                    {
                                        SqlUsermyReader.Read();
                                        System.Web.UI.WebControls.ListItem ED = new System.Web.UI.WebControls.ListItem();
                                        ED.Value = SqlUsermyReader["UserName"].ToString() + "¤" + myReader["id"].ToString();
                                        if (SqlUsermyReader["HomeGroupName"].ToString() != "")
                                        {
                                            ED.Text = userName + " - " + fullName + " - " + SqlUsermyReader["HomeGroupName"].ToString() + " - " + myReader["description"].ToString();
                                        }
                                        else
                                        {
                                            ED.Text = userName + " - " + fullName + " - " + myReader["description"].ToString();
                                        }
                                        ED.Selected = false;
                                        SearchResult.Items.Add(ED);
                                    }
                                    else
                                    {
                                        // A user known only to PaperCut is listed only when
                                        // PaperCut returned a full name. The label message is set
                                        // even when fullName is empty. Nothing later in the loop
                                        // clears it, so it stays after the remaining servers are
                                        // processed.
                                        if (!String.IsNullOrEmpty(fullName))
                                        {
                                            System.Web.UI.WebControls.ListItem ED = new System.Web.UI.WebControls.ListItem();
                                            ED.Value = userName + "¤" + myReader["id"].ToString();
                                            ED.Text = userName + " - " + fullName + " - " + myReader["description"].ToString();
                                            ED.Selected = false;
                                            SearchResult.Items.Add(ED);
                                        }
                                        lblResult.Text = "Brugeren ikke fundet i UMS, men i papercut.";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the selected result. The part after "¤" picks the PaperCut server settings row,
        /// and the part before it is the user name whose card numbers are cleared.
        /// </summary>
        protected async void btnDeletePapercutUser_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(SearchResult.SelectedValue))
            {
                return;
            }

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                //papercut server id
                string SqlSelect = "SELECT * FROM PaperCutSettings WHERE ID = @ID";

                try
                {
                    using (SqlCommand CommandSelect = new SqlCommand(SqlSelect, LocalSQLDBConnection))
                    {
                        CommandSelect.Parameters.AddWithValue("ID", SearchResult.SelectedValue.Split('¤')[1]);
                        using (var myReader = await CommandSelect.ExecuteReaderAsync())
                        {
                            // The result of Read is not checked. If no settings row has that ID,
                            // reading the columns throws, and the catch below logs the exception.
                            myReader.Read();
                            string URL = Convert.ToString(myReader["URL"]);
                            int portnumber = Convert.ToInt32(myReader["PortNumber"]);
                            string token = Convert.ToString(myReader["Token"]);
                            myReader.Close();

                            ServerCommandProxy proxy = new ServerCommandProxy(URL, portnumber, token);

                            // Both the primary and the secondary card number are set to an empty
                            // string, so neither number stays linked to this user on that server.
                            proxy.SetUserProperty(SearchResult.SelectedValue.Split('¤')[0], "primary-card-number", "");
                            proxy.SetUserProperty(SearchResult.SelectedValue.Split('¤')[0], "secondary-card-number", "");

                            // The item is removed only after both property calls return. If either
                            // throws, the item stays in the list and the exception is logged.
                            SearchResult.Items.Remove(SearchResult.SelectedItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global_asax.objEventLog.WriteEntry(
                        "(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Could not connect to PaperCut - "
                        + Global_asax.userManagement.StudentsServer + "\r\n" + ex.Message,
                        System.Diagnostics.EventLogEntryType.Error);
                }
            }
        }


    }
}
