/*
 * Lets a logged-in employee create, end or delete their own active sick registration, which is a
 * Sick_Employee_Registrations row with status 1. On the first request, Page_Load checks the
 * session login, the user type and the site's sick licence. It then sets the translated texts and
 * fills the form from the active row, if there is one. Each button handler reads UserVariables
 * from the session, changes the table, writes an entry through Global_asax.WriteToSickEmployeeLog,
 * updates the EmployeeSick session flag and shows ChangeConfirmDialog. The create handler inserts
 * a row, the well handler sets status to 0, and the delete handler removes the row.
 */
using System;
using System.Text;
using Telerik.Web.UI;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Web;
using static ELDANOR.Common.LanguageTranslation;
using static ELDANOR.Data.Models.UserVariables;

namespace FenvoRo
{
    public partial class Sick_Employee : UMSPage
    {
        private const int PageID = 35;
        /// <summary>
        /// Largest allowed gap in whole days between start and end date for a sick child. For
        /// example, a start on the 1st and an end on the 4th gives 3 and passes, while an end on
        /// the 5th gives 4 and is rejected.
        /// </summary>
        private const int MaxChildSickDays = 3;

        public Sick_Employee() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Checks and form filling run only on the first request, because refilling on postback
            // would overwrite what the user has just entered.
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the requested path before transferring to the login page.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");

                    return;
                }

                // Clears the stored return path once a logged-in user reaches the page.
                Session["FromHTTP"] = "";

                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                // Only the employee user type may use this page. Redirect with false plus
                // CompleteRequest ends the pipeline, and the return stops the rest of this method.
                if (UserVariablesObject.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // The sick licence is a per-site setting, looked up by the WebSiteID held in the
                // session.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].EmployeeSickLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Must run before FillSickRegistration, which overwrites the header and help texts
                // when a registration already exists.
                ChangeLanguage();
                FillSickRegistration();
            }
        }

        private void FillSickRegistration()
        {
            SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            StringBuilder sqlStr = new StringBuilder();
            // Selects the active registration. A NULL end date comes back as the current time, so
            // the cast to DateTime below always gets a value.
            sqlStr.AppendLine("SELECT startdate, ISNULL(enddate,getdate()) as enddate, message, sickchild FROM Sick_Employee_Registrations WHERE SLI_ID = @SLI_ID and status = 1");

            UserVariables CurrentUserVariables = (UserVariables)Session["UserVariables"];
            SqlCommand SqlCmd1 = new SqlCommand(sqlStr.ToString(), Connection);
            SqlCmd1.Parameters.AddWithValue("@SLI_ID", CurrentUserVariables.SLI_ID);
            SqlDataReader MyReader = SqlCmd1.ExecuteReader();
            if (MyReader.HasRows)
            {
                // Only the first returned row is shown.
                MyReader.Read();
                RadDateStartDate.SelectedDate = (DateTime)MyReader["StartDate"];
                // The start date of an existing registration cannot be changed.
                RadDateStartDate.Enabled = false;

                DateTime TempDate = DateTime.Today;
                // The end date can be set as far back as yesterday.
                enddate.MinDate = TempDate.AddDays(-1);
                enddate.SelectedDate = (DateTime)MyReader["Enddate"];

                WellRegistrationButton.Visible = true;
                // The difference is 0 only when the start date is today. That case gets the
                // future-registration wording and the delete button. A start yesterday gives -1
                // and uses the other branch.
                if ((Convert.ToDateTime(RadDateStartDate.SelectedDate) - DateTime.Today).TotalDays == 0)
                {
                    SickRegisterHeaderLbl.Text = Global_asax.GetTranslationText("change_future_sick_registration");
                    SickHelpLbl.Text = Global_asax.GetTranslationText("here_you_can_change_your_future_sick_registration");
                    WellRegistrationButton.Text = Global_asax.GetTranslationText("edit");
                    SickRegistrationDeleteButton.Visible = true;
                }
                else
                {
                    SickRegisterHeaderLbl.Text = Global_asax.GetTranslationText("change_sick_registration");
                    SickHelpLbl.Text = Global_asax.GetTranslationText("you_are_currently_registered_as_sick");
                    WellRegistrationButton.Text = Global_asax.GetTranslationText("edit");
                    SickRegistrationDeleteButton.Visible = false;
                }

                if (Convert.ToBoolean(MyReader["sickchild"]) == false)
                {
                    ChildSickchk.Checked = false;
                }
                else
                {
                    ChildSickchk.Checked = true;
                }

                MessageText.Text = Convert.ToString(MyReader["message"]);
                // The message is read-only here, and the well handler does not write the message
                // column.
                MessageText.Enabled = false;

                SickRegistrationButton.Visible = false;
            }
            else
            {
                //Ny angivelse at man skal være syg
                RadDateStartDate.MinDate = DateTime.Today;
                // A new registration cannot start in the past, and its end date must be tomorrow
                // or later.
                RadDateStartDate.Enabled = true;
                RadDateStartDate.SelectedDate = DateTime.Today;

                enddate.MinDate = DateTime.Today.AddDays(1);

                SickRegisterHeaderLbl.Text = Global_asax.GetTranslationText("register_as_sick");
                SickHelpLbl.Text = Global_asax.GetTranslationText("you_can_register_as_sick_here_note_that_both_end_date_and_message_are_optional");

                MessageText.Enabled = true;

                WellRegistrationButton.Visible = false;
                SickRegistrationButton.Visible = true;
            }

            MyReader.Close();
            Connection.Close();
        }



        /// <summary>
        /// Header and help default to the new-registration wording.
        /// </summary>
        private void ChangeLanguage()
        {
            SickRegisterHeaderLbl.Text = Global_asax.GetTranslationText("register_as_sick");
            SickHelpLbl.Text = Global_asax.GetTranslationText("you_can_register_as_sick_here_note_that_both_end_date_and_message_are_optional");
            SickRegistrationCancelButton.Text = Global_asax.GetTranslationText("cancel");
            SickRegistrationButton.Text = Global_asax.GetTranslationText("create");
            MessageLbl.Text = Global_asax.GetTranslationText("message");
            DateLbl.Text = Global_asax.GetTranslationText("period");
            ToFromLabel.Text = Global_asax.GetTranslationText("to");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
            ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            ChildSickLbl.Text = Global_asax.GetTranslationText("sick_child");
            SickRegistrationDeleteButton.Text = Global_asax.GetTranslationText("delete");
        }

        protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        private void CloseThisWindow()
        {
            // Reloads the top-level window, replacing its history entry.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        /// <summary>
        /// Validates the input, writes the log entry, then inserts a new active row.
        /// </summary>
        protected async void SickRegistrationButton_Click(object sender, EventArgs e)
        {
            StringBuilder sqlStr = new StringBuilder();
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            bool errorsfound = true;

            // With no start date picked, the current time is used and the picker is reset to
            // today.
            var StartDate = DateTime.Now;
            if (RadDateStartDate.SelectedDate.HasValue)
            {
                StartDate = RadDateStartDate.SelectedDate.Value;
            }
            else
            {
                RadDateStartDate.SelectedDate = DateTime.Today.Date;
                StartDate = DateTime.Now;
            }

            // A missing expected return date stops the insert and shows a message dialog.
            if (!RadDateExpectedReturnDate.SelectedDate.HasValue)
            {
                if (errorsfound)
                {
                    ConfirmHeaderText.Text = "Manglede indtastning";
                    ConfirmText.Text = "Forventet tilbage skal være udfyldt";
                    ChangeConfirmDialog.Show();
                    return;
                }
            }

            // The child limit is checked only when an end date is given, so an open-ended child
            // registration is not limited.
            if (ChildSickchk.Checked && enddate.SelectedDate.HasValue)
            {
                if ((Convert.ToDateTime(enddate.SelectedDate).Date - Convert.ToDateTime(RadDateStartDate.SelectedDate).Date).TotalDays > MaxChildSickDays)
                {
                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");
                    ConfirmText.Text = Global_asax.GetTranslationText("period_for_sick_child_must_not_be_longer_than") + MaxChildSickDays.ToString() + Global_asax.GetTranslationText("days");
                    ChangeConfirmDialog.Show();

                    return;
                }
            }

            SqlCommand SqlCmd4;

            // systems_id comes from the first Sick_Employee_Systems row described as 'Web'. Status
            // 1 marks the row as active, and the load and the other handlers select on that
            // status.
            sqlStr.AppendLine("\nINSERT INTO Sick_Employee_Registrations (sli_id, systems_id, startdate, message, ExpectedReturnDate, enddate, status, sickchild) \n" +
                "VALUES (@SliID, (SELECT TOP 1 id FROM Sick_Employee_Systems where [Description] = 'Web'), @StartDate, @Message, @ExpectedReturn, @EndDate, 1, @ChildSick)\n");

            // Logged with action code 1 before the insert runs. With no end date, the default
            // DateTime is passed.
            await Global_asax.WriteToSickEmployeeLog("", (int)UserVariablesObject.SLI_ID, "Web", enddate.SelectedDate.GetValueOrDefault(),
                StartDate, MessageText.Text, 1, (int)UserVariablesObject.SLI_ID);

            SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            SqlCmd4 = new SqlCommand(sqlStr.ToString(), Connection);

            SqlCmd4.Parameters.AddWithValue("SliID", UserVariablesObject.SLI_ID);
            SqlCmd4.Parameters.AddWithValue("ChildSick", ChildSickchk.Checked);
            SqlCmd4.Parameters.AddWithValue("StartDate", StartDate);
            SqlCmd4.Parameters.AddWithValue("Message", MessageText.Text);

            // Empty pickers are stored as NULL. A NULL end date later reads as the current time
            // when the page loads.
            if (RadDateExpectedReturnDate.SelectedDate.HasValue)
            {
                SqlCmd4.Parameters.AddWithValue("ExpectedReturn", RadDateExpectedReturnDate.SelectedDate);
            }
            else
            {
                SqlCmd4.Parameters.AddWithValue("ExpectedReturn", DBNull.Value);
            }

            if (enddate.SelectedDate.HasValue)
            {
                SqlCmd4.Parameters.AddWithValue("EndDate", enddate.SelectedDate);
            } else
            {
                SqlCmd4.Parameters.AddWithValue("EndDate", DBNull.Value);
            }


            SqlCmd4.ExecuteNonQuery();
            Connection.Close();

            ConfirmHeaderText.Text = Global_asax.GetTranslationText("you_are_now_registered_as_sick_");
            ConfirmText.Text = Global_asax.GetTranslationText("a_message_has_been_sent_to_the_department_managers_get_well_soon");

            // Keeps the cached session flag in line with the new row.
            UserVariablesObject.EmployeeSick = true;

            ChangeConfirmDialog.Show();
        }
        /// <summary>
        /// Ends the active registration. It sets status to 0, stamps last_modified, clears
        /// checktimestamp and writes the final start and end dates.
        /// </summary>
        protected async void WellRegistrationButton_Click(object sender, EventArgs e)
        {

            SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // An empty end date means the employee is well as of today. Filling both pickers lets
            // the .Value reads below succeed.
            if (String.IsNullOrEmpty(enddate.DateInput.DisplayText))
            {
                enddate.SelectedDate = DateTime.Today;
            }

            if (String.IsNullOrEmpty(RadDateStartDate.DateInput.DisplayText))
            {
                RadDateStartDate.SelectedDate = DateTime.Today;
            }

            DateTime endDateParam = enddate.SelectedDate.Value;
            DateTime startDateParam = RadDateStartDate.SelectedDate.Value;

            // Dates are sent as dd-MM-yyyy text and converted with style 105, which is dd-mm-yyyy,
            // so day and month are not swapped. The time of day is dropped.
            SqlCommand SqlCmd4 = new SqlCommand("\n" +
                "UPDATE Sick_Employee_Registrations SET sickchild=@SickChild, Status=0, last_modified=getdate()\n" +
                ", startdate = Convert(datetime, @StartDate, 105)\n" +
                ", checktimestamp = null\n" +
                ", enddate= Convert(datetime, @EndDate, 105) WHERE sli_id = @SliID AND status = 1\n", Connection);

            SqlCmd4.Parameters.AddWithValue("SickChild", ChildSickchk.Checked);
            SqlCmd4.Parameters.AddWithValue("StartDate", startDateParam.ToString("dd-MM-yyyy"));
            SqlCmd4.Parameters.AddWithValue("EndDate", endDateParam.ToString("dd-MM-yyyy"));
            SqlCmd4.Parameters.AddWithValue("SliID", UserVariablesObject.SLI_ID);

            // Updates every active row for this SLI_ID.
            SqlCmd4.ExecuteNonQuery();
            Connection.Close();

            // Logged with action code 1 after the update, using the dates actually written.
            await Global_asax.WriteToSickEmployeeLog("", (int)UserVariablesObject.SLI_ID, "Web", endDateParam,
                startDateParam, MessageText.Text, 1, (int)UserVariablesObject.SLI_ID);

            ConfirmHeaderText.Text = Global_asax.GetTranslationText("you_are_now_registered_as_being_well");
            // The end date is appended using DateTime's default string form.
            ConfirmText.Text = Global_asax.GetTranslationText("a_message_has_been_sent_to_the_department_managers_that_you_are_expected_back")
                + enddate.SelectedDate.ToString() + Global_asax.GetTranslationText("_we_are_looking_forward_to_seeing_you_again");

            UserVariablesObject.EmployeeSick = false;

            ChangeConfirmDialog.Show();
        }

        protected void SickRegistrationCancelButton_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }
        /// <summary>
        /// The delete button is shown only when the active registration starts today. This removes
        /// the active rows rather than closing them.
        /// </summary>
        protected async void SickRegistrationDeleteButton_Click(object sender, EventArgs e)
        {
            SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            SqlCommand cmd = new SqlCommand("DELETE FROM Sick_Employee_Registrations WHERE sli_id= @SLI_ID AND status = 1", LocalSQLDBConnection);
            cmd.Parameters.AddWithValue("@SLI_ID", UserVariablesObject.SLI_ID);
            await cmd.ExecuteNonQueryAsync();

            LocalSQLDBConnection.Close();

            // Logged with action code 3, default dates and the message "DELETED".
            await Global_asax.WriteToSickEmployeeLog("", (int)UserVariablesObject.SLI_ID, "Web", new DateTime(), new DateTime(), "DELETED",
                3, (int)UserVariablesObject.SLI_ID);

            ConfirmHeaderText.Text = Global_asax.GetTranslationText("your_sick_registration_has_been_deleted");
            // Clears any earlier confirmation text, because only a header is shown for a delete.
            ConfirmText.Text = "";

            UserVariablesObject.EmployeeSick = false;

            ChangeConfirmDialog.Show();
        }
    }

}
