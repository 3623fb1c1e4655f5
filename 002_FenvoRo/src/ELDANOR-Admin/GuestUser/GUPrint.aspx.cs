/*
 * Builds a printable log-in sheet for one guest user, chosen by the User and TemplateID query
 * values, and has the browser print it and then close the window. Page_Load sends visitors with no
 * session username back to the start page, fills the translated headers through ChangeLanguage,
 * then requires the template ID to be among the session user's GU_Groups. It reads the guest's row
 * joined to its template row. If the template names a merge list, the rendered merge list replaces
 * the form's content; otherwise the labels show name, validity, username, domain and initial
 * password.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using UserManagement;

namespace FenvoRo
{
    public partial class GUPrintPage : ELDANORPage
    {
        public GUPrintPage() : base(true)
        {
            // Page_Load runs on each request because it is attached to the Load event here.
            Load += new EventHandler(this.Page_Load);
        }
        protected async void Page_Load(object sender, EventArgs e)
        {
            // In the browser this opens the print dialog, then a 1 ms timer closes the window.
            const string printing = "<script language=\"JavaScript\">window.print();" + "window.setTimeout('window.close();', 1);</script>";
            // The type and key pair lets this script be registered at most once per page.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "Print", printing);
            if (Session["Username"] == null || Session["Username"].ToString() == "")
            {
                // Redirect with false does not end the request at once, so CompleteRequest skips
                // the remaining pipeline and return stops this handler.
                Response.Redirect("/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            this.ChangeLanguage();
            // only a user who may make guest users of the template prints its guests' log-ins
            if (!string.IsNullOrEmpty(Request.QueryString["User"]) && ((UserVariables)Session["UserVariables"]).GU_Groups.Exists(x => x.Value == Request.QueryString["TemplateID"]))
            {
                using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
                {
                    string Username = Request.QueryString["User"];
                    string TemplateID = Request.QueryString["TemplateID"];
                    SqlCommand objCommand = new SqlCommand(@"
SELECT ConfigurationTable.FQDNAddUser AS Domain, GuestUsers.FirstName, GuestUsers.LastName, GuestUsers.UserName, GuestUsers.StartDato, GuestUsers.EndDato, GuestUsers.InitialPassword as password, GUActivitiesWebMergeListsID 
FROM GuestUsers
Join ConfigurationTable on GuestUsers.ConfigurationTable_ID = ConfigurationTable.Number
WHERE
(GuestUsers.username = @Username)
And (ConfigurationTable.Number = @TemplateID) 
", LocalSQLDBConnection);
                    objCommand.Parameters.AddWithValue("Username", Username);
                    objCommand.Parameters.AddWithValue("TemplateID", TemplateID);
                    SqlDataReader reader = objCommand.ExecuteReader();
                    // Only the first matching row is used; when none exists the labels are left
                    // unfilled and the page renders as is.
                    reader.Read();
                    if (!reader.HasRows)
                    {
                        reader.Close();
                        return;
                    }
                    else
                    {
                        // A non-null merge list ID on the template makes the merge-list output
                        // take the place of the standard sheet.
                        if (reader["GUActivitiesWebMergeListsID"] != DBNull.Value)
                        {
                            UserVariables uv = (UserVariables)Session["UserVariables"];
                            UserManagement.UserManagement.MergeLetterOptions MergeOptions = new UserManagement.UserManagement.MergeLetterOptions();
                            // The guest's username is passed as the only entry in the name array,
                            // together with the template's merge list ID.
                            string content = await Global_asax.PrintMergeList(uv, this.Page, new string[] { Username }, Convert.ToInt32(reader["GUActivitiesWebMergeListsID"]), "", false, true, false, ELDANOR.Common.SortOrder.Ascending, MergeOptions);
                            // Setting InnerHtml replaces every control in the form, including the
                            // labels.
                            Form.InnerHtml = content;
                            return;
                        }
                        else
                        { 
                            FullNameLbl.Text = reader["FirstName"].ToString() + " " + reader["LastName"].ToString();
                            // Both dates use the dd-MM-yyyy format, joined as "start - end".
                            ValidLbl.Text = Convert.ToDateTime(reader["StartDato"]).ToString("dd-MM-yyyy") + " - " + Convert.ToDateTime(reader["EndDato"]).ToString("dd-MM-yyyy");
                            LoginLbl.Text = Username;
                            DomainLbl.Text = Convert.ToString(reader["Domain"]);
                            PasswordLbl.Text = Convert.ToString(reader["password"]);
                            reader.Close();
                        }
                    }
                }
            }
            else
            { 
                Response.Redirect("/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }
        public void ChangeLanguage()
        {
            PageTitle.Text = Global_asax.GetTranslationText("guest_user_print");
            TemplateLabel.Text = Global_asax.GetTranslationText("guest_user_print");
            // The sentence is made from two translated fragments around the display name of the
            // site whose index is the session's WebSiteID.
            ExplanationText.Text = Global_asax.GetTranslationText("you_have_now_been_created_as_guest_user_at") + Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].DisplayName + Global_asax.GetTranslationText("_with_the_following_user_information");
            FullNameHeader.Text = Global_asax.GetTranslationText("name");
            ValidHeader.Text = Global_asax.GetTranslationText("valid");
            LoginHeader.Text = Global_asax.GetTranslationText("username");
            DomainHeader.Text = Global_asax.GetTranslationText("domain");
            PasswordHeader.Text = Global_asax.GetTranslationText("password");
        }
    }
} 
