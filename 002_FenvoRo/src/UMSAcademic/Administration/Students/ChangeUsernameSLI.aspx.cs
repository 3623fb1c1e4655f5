/*
 * Lets a global administrator rename, or clear, a student's or employee's username in the Students
 * and SLI tables. Page_Load lets the page run only when the session has a UserName and its
 * UserVariables marks the user as GlobalAdmin, both on first load and on postback, and otherwise
 * transfers to the login page. btnChangeUsername_Click checks the input, removes the old name
 * through SliService, then runs one parameterized SQL batch. It reports the result in a popup,
 * based on the total number of affected rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using Claims = ELDANOR.Common.Claims;
using static ELDANOR.Common.ContactPersonHelper;
using FenvoRo.Services;
using UMS.UI;

namespace FenvoRo
{
    public partial class ChangeUsernameSLI : UMSPage
    {
        public ChangeUsernameSLI() : base(true) { Load += new EventHandler(Page_Load); }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // The requested path is kept in FromHTTP before the transfer to login, and
                    // reset to empty once a logged-in user reaches the page.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer(@"/Login/Default.aspx");
                }
                else
                {
                    Session["FromHTTP"] = "";
                    UserVariables templateGlobalVariables = (UserVariables)Session["UserVariables"];
                    if (!templateGlobalVariables.GlobalAdmin) Server.Transfer(@"/Login/Default.aspx");

                    ChangeLanguage();
                }
            }
            else
            {
                // The session is checked again on postback, so an expired session or a user
                // without admin rights cannot trigger the handlers.
                UserVariables postBackGlobalVariables = Session["UserVariables"] as UserVariables;
                if (Session["UserName"] == null || postBackGlobalVariables == null || !postBackGlobalVariables.GlobalAdmin) Server.Transfer(@"/Login/Default.aspx");
            }
        }

        private void CloseThisWindow()
        {
            // Reloads the top window at its current address.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        private void ChangeLanguage()
        {
        }

        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            if (CloseConfirm.Checked) CloseThisWindow();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        protected async void btnChangeUsername_Click(object sender, EventArgs e)
        {
            string oldUserName = txtOldUsername.Text.Trim();
            string newUserName = txtNewUsername.Text.Trim();

            // chkStudent and chkEmployee are radio buttons, so at most one is normally set. This
            // check rejects the case where neither is chosen.
            if (!chkEmployee.Checked & !chkStudent.Checked)
            {
                ConfirmHeaderText.Text = "Tomme felter";
                ConfirmText.Text = "Du skal vælge en studerende eller ansat.";
                ChangeConfirmDialog.Show();
                return;
            }

            if (string.IsNullOrWhiteSpace(txtOldUsername.Text))
            {
                ConfirmHeaderText.Text = "Tomme felter";
                ConfirmText.Text = "Du skal skrive et gammelt brugernavn.";
                ChangeConfirmDialog.Show();
                return;
            }
            // The removal runs before the SQL and does not depend on it. It happens even if the
            // batch later fails or matches no rows.
            SliService.RemoveUsername(oldUserName);
            
            string sqlStr;
            // An empty new name deletes the matching Students row instead of renaming it. The SLI
            // update below still runs and writes the empty string into the SLI column.
            if (string.IsNullOrWhiteSpace(txtNewUsername.Text))
            {
                sqlStr = "Delete Students Where studienr = @OldUsername ";
            }
            else
            {
                sqlStr = "Update Students Set studienr = @NewUsername where studienr = @OldUsername ";
            }

            // The type filter completes the first statement, and a matching SLI update is
            // appended. For example, a student rename gives "Update Students Set studienr =
            // @NewUsername where studienr = @OldUsername And UserTypes_ID = 0;" followed by the
            // SLI_ID_Student update.
            if(chkEmployee.Checked)
            {
                sqlStr += "And UserTypes_ID = 1;";
                sqlStr += "Update SLI Set SLI_ID_Employee = @NewUsername where SLI_ID_Employee = @OldUsername;";
            }
            else if (chkStudent.Checked)
            {
                sqlStr += "And UserTypes_ID = 0;";
                sqlStr += "Update SLI Set SLI_ID_Student = @NewUsername where SLI_ID_Student = @OldUsername;";
            }


            int result = 0;
            try
            {
                using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
                {
                    SqlCommand selectCMD =  new SqlCommand(sqlStr, localSQLDBConnection);
                    selectCMD.Parameters.AddWithValue("OldUsername", oldUserName);
                    selectCMD.Parameters.AddWithValue("NewUsername", newUserName);
                    // The returned count covers the whole batch, so result is above zero if either
                    // the Students statement or the SLI update changed a row.
                    result = await selectCMD.ExecuteNonQueryAsync();
                }
            }
            catch (Exception ex)
            {
                // The log entry names the students server and the exception message, while the
                // user sees only a general Danish error.
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName()})" + " Error executing sql in ChangeUsernameSLI - " + Global_asax.userManagement.StudentsServer + "\r\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                ConfirmHeaderText.Text = "Fejl";
                ConfirmText.Text = "Der skete en fejl, ved ændringen af brugernavnet. Fejlen er blevet logget i dit system.";
                ChangeConfirmDialog.Show();
                return;
            }
            // A count of zero means neither table had the old name for the chosen type.
            if (result > 0)
            {
                if(string.IsNullOrWhiteSpace(txtNewUsername.Text))
                {
                    ConfirmHeaderText.Text = "Brugernavnet blev nulstillet";
                    ConfirmText.Text = "Brugernavnet '" + oldUserName + "' er nulstillet der vil blive genereret et nyt. Dette vil tage effekt ved næste kørsel af GetStudents.";
                }
                else
                {
                    ConfirmHeaderText.Text = "Brugernavnet blev ændret";
                    ConfirmText.Text = "Brugernavnet '" + oldUserName + "' er blevet skiftet til '" + newUserName + "'.";
                }

                ChangeConfirmDialog.Show();
            }
            else
            {
                ConfirmHeaderText.Text = "Intet fundet";
                ConfirmText.Text = "Der blev ikke fundet nogle brugere med det indtastet brugernavn, prøv igen.";
                ChangeConfirmDialog.Show();
            }
        }
    }
}
