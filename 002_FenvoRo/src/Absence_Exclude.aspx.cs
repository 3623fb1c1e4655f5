/*
 * A pop-up page that creates or edits one absence-exclusion rule, either for the object in the
 * first row of the Session["SelectedObjects"] DataTable (type, username, ID) or, in course mode
 * (query string Course=true), for a course picked from a dropdown. On first load it checks the
 * session, the site's absence license and the user type, fills the course list in course mode,
 * sets the texts, and prefills dates, the exclude checkbox and history from the existing rule row.
 * On a click of the exception button, MakeExceptionButton_Click reads and validates the dates and
 * maps the type letter to a numeric code. CreateRule then runs an update-or-insert batch on
 * Absence_ExcludeRules, passes the saved rule ID to the stored procedure
 * SP_Absence_ActivateExcludeRules, and closes the pop-up by writing a script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using Telerik.Web.UI;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using System.Data;

namespace FenvoRo
{
    public partial class Absence_Exclude : UMSPage
    {
        public Absence_Exclude() : base(true)
        {
            // Page_Load is attached to the Load event here by hand instead of through automatic
            // event wiring.
            Load += new EventHandler(Page_Load);
        }

        /// <summary>
        /// Load and initialize the attendance page in different modes
        /// </summary>
        protected async void Page_Load(Object sender, EventArgs e)
        {
            // Page Initialize
            // Display data
            if (!IsPostBack)
            {
                // The pickers' ranges are widened so that DateTime.MinValue and DateTime.MaxValue
                // can be set as the "always" period by LoadSelected.
                StartDate.MinDate = DateTime.MinValue;
                EndDate.MaxDate = DateTime.MaxValue;

                // Respond to session timeout
                ELDANOR.Data.Models.UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                // UserVariablesObject is read before this check but used only after it passes; the
                // requested path is stored in FromHTTP before the transfer to the login page and
                // cleared once the user is known.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                // Check webpage access
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense == false)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Data.ErrorMessagesNumbersEnum.ModuleNotLicensed);
                    Response.Redirect((@"/ErrorMessage.aspx"), false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                // Check accesswrite privilege
                if (UserVariablesObject.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Data.ErrorMessagesNumbersEnum.ContactAdmin);
                    Response.Redirect((@"/ErrorMessage.aspx"), false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                // The Course parameter must equal "true" exactly. courseSearch.Visible is set
                // before ChangeLanguage and LoadSelected run, because both branch on it to tell
                // course mode apart. The "Altid" checkbox is shown only when the user's
                // AbsenceAllowExcludeCourseForeverGroup flag is set.
                if (Request.QueryString["Course"] != null && Request.QueryString["Course"] == "true")
                {
                    FullPeriod.Visible = UserVariablesObject.AbsenceAllowExcludeCourseForeverGroup;
                    courseSearch.Visible = true;
                    await SearchCourseList_Fill();
                }
                else
                {
                    ExcludeHeader.Visible = true;
                }
                ChangeLanguage();
                await LoadSelected();
            }
        }

        private void ChangeLanguage()
        {
            //-----------------------------------------------------------
            // Static texts
            //-----------------------------------------------------------
            SettingsLbl.Text = "Indstillinger:";
            chkExcludeFromAbsence.Text = "Skal timer tælle med i den samlede statistik?";

            // Search 
            CourseSelectLbl.Text = "Vælg fag:";

            // Select period
            ExcludePeriodLbl.Text = "Vælg periode:";
            FullPeriod.Text = "Altid";

            // Buttons
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window");

            // History
            HistoryLbl.Text = "Historik:";
            HistoryText.Text = "Endnu ingen historik";

            // Buttons
            MakeExceptionButton.Text = "Undtag";
            MakeExceptionCancelButton.Text = "Fortryd";

            // Course mode has a fixed header and hides the exclude-from-statistics setting, so
            // that checkbox is never shown for courses.
            if (courseSearch.Visible)
            {
                ExcludeHeaderLbl.Text = "Opret undtagelse for fag";
                courseSearch.Visible = true;
                ExcludeHelpLbl.Text = "";
                SettingsLbl.Visible = false;
                chkExcludeFromAbsence.Visible = false;
            }
            else
            {
                // Outside course mode this expects Session["SelectedObjects"] to hold at least one
                // row; only the first row is read.
                DataTable SelectedObjects = (DataTable)Session["SelectedObjects"];
                switch (SelectedObjects.Rows[0]["type"].ToString().ToLower())
                {
                    case "a":  // Abstract group designated by "A" (=> class)
                        ExcludeHeaderLbl.Text = string.Format("Undtag {0} fra fraværsregistering", SelectedObjects.Rows[0]["username"]);
                        ExcludeHelpLbl.Text = "Undtag det valgte hold fra fraværregistering";
                        break;
                    case "c":  // Course designated by "C"
                        // An empty course name leaves the header label unchanged.
                        if (SelectedObjects.Rows[0]["username"].ToString() != "")
                        {
                            ExcludeHeaderLbl.Text = string.Format("Ret undtagelse for faget {0}", SelectedObjects.Rows[0]["username"]);
                        }
                        ExcludeHelpLbl.Text = "";
                        SettingsLbl.Visible = false;
                        chkExcludeFromAbsence.Visible = false;
                        break;
                    default:
                        ExcludeHeaderLbl.Text = string.Format("Undtag {0} fra fraværsregistering", SelectedObjects.Rows[0]["username"]);
                        ExcludeHelpLbl.Text = "Undtag den valgte person fra fraværregistering";
                        break;
                }
            }
        }

        /// <summary>
        /// Close this pop-up window
        /// </summary>
        protected void CloseThisWindow()
        {
            // The version number in the query string makes the script URL change with each
            // version. The inline script then closes the iframe dialog that hosts this page, and
            // CompleteRequest makes the application skip the remaining pipeline steps.
            Response.Write("<script src='../include/FunctionPages.js?version=" + Global_asax.UMSVersionNumber + "' type='text/javascript'></script>");
            Response.Write(@"
<script>
    CloseIframePopup('DisplayResult_SearchResultCtl_CreateExceptionPopupDialog');
</script>
");
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Loads existing information if an registration is selected
        /// </summary>
        private async Task LoadSelected()
        {
            // With no selection the controls keep their defaults; otherwise the rule is looked up
            // by the ID in the first row.
            DataTable dt = (DataTable)Session["SelectedObjects"];
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                string sqlStr = @"SELECT * FROM Absence_ExcludeRules WHERE ID = @ID".ToString();
                SqlCommand custom3 = new SqlCommand(sqlStr, LocalSQLDBConnection);
                custom3.Parameters.AddWithValue("@ID", dt.Rows[0]["ID"]);
                using (SqlDataReader sqlReader = await custom3.ExecuteReaderAsync())
                {
                    // When no rule exists yet, course mode defaults to "always" and locks the date
                    // controls. Server-side min/max validation is skipped so the extreme dates are
                    // accepted. Outside course mode nothing is prefilled.
                    if (!sqlReader.HasRows)
                    {
                        if (courseSearch.Visible)
                        {
                            FullPeriod.Checked = true;
                            StartDate.SkipMinMaxDateValidationOnServer = true;
                            EndDate.SkipMinMaxDateValidationOnServer = true;
                            StartDate.SelectedDate = DateTime.MinValue;
                            EndDate.SelectedDate = DateTime.MaxValue;
                            StartDate.Enabled = false;
                            EndDate.Enabled = false;
                            FullPeriod.Enabled = false;
                        }
                    }
                    else
                    {
                        // Only the first matching row is read.
                        sqlReader.Read();
                        // In course mode an existing rule is always shown as the locked "always"
                        // period, whatever dates are stored.
                        if (courseSearch.Visible)
                        {
                            FullPeriod.Checked = true;
                            StartDate.SelectedDate = DateTime.MinValue;
                            EndDate.SelectedDate = DateTime.MaxValue;
                            StartDate.Enabled = false;
                            EndDate.Enabled = false;
                            FullPeriod.Enabled = false;
                        }
                        else
                        {
                            // An end date of 3000-01-01 is the marker CreateRule stores for
                            // "always". Trace: FullPeriod checked, so MinValue/MaxValue are stored
                            // as 1900-01-01/3000-01-01, which reloads here as FullPeriod checked
                            // with the pickers disabled.
                            if (Convert.ToDateTime(sqlReader["EndDate"]) == new DateTime(3000, 1, 1))
                            {
                                FullPeriod.Checked = true;
                                StartDate.SelectedDate = DateTime.MinValue;
                                EndDate.SelectedDate = DateTime.MaxValue;
                                StartDate.Enabled = false;
                                EndDate.Enabled = false;
                            }
                            else
                            {
                                StartDate.SelectedDate = (System.DateTime)sqlReader["StartDate"];
                                EndDate.SelectedDate = (System.DateTime)sqlReader["EndDate"];
                                FullPeriod.Checked = false;
                            }
                            chkExcludeFromAbsence.Checked = Convert.ToBoolean(sqlReader["ExcludeFromAbsence"]);

                        }
                        // The history lists the creator and creation time, and adds the last
                        // editor and edit time only when LastEdit differs from whencreated.
                        HistoryText.Text = "Oprettet:\r\n";
                        HistoryText.Text = string.Format("{0}{1}\r\n", HistoryText.Text, sqlReader["Owner"]);
                        HistoryText.Text = string.Format("{0}{1}\r\n", HistoryText.Text, sqlReader["whencreated"]);
                        if ((System.DateTime)sqlReader["whencreated"] != (System.DateTime)sqlReader["LastEdit"])
                        {
                            HistoryText.Text = HistoryText.Text + "Sidst rettet:\r\n";
                            HistoryText.Text = string.Format("{0}{1}\r\n", HistoryText.Text, sqlReader["LastEditor"]);
                            HistoryText.Text = string.Format("{0}{1}\r\n", HistoryText.Text, sqlReader["LastEdit"]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers data from the input and updates the db
        /// </summary>
        protected async void MakeExceptionButton_Click(object sender, EventArgs e)
        {
            // This MinValue/MaxValue pair means the full period; CreateRule recognises exactly
            // this pair.
            DateTime haveStartDate = DateTime.MinValue, haveEndDate = DateTime.MaxValue;

            // Get full period input clicked
            try
            {
                // SelectedDate is nullable; an empty picker makes .Value throw, which the catch
                // below turns into the invalid-dates dialog.
                if (FullPeriod.Checked == false)
                {
                    haveStartDate = StartDate.SelectedDate.Value;
                    haveEndDate = EndDate.SelectedDate.Value;
                }
            }
            catch (Exception)
            {
                ConfirmHeaderText.Text = "Ugyldigt valg";
                ConfirmText.Text = "De indtastede dato'er er ugyldige";
                ChangeConfirmDialog.Show();
                return;
            }
            if (FullPeriod.Checked == false)
            {
                // Validate startdate is less than enddate
                if (haveEndDate < haveStartDate)
                {
                    ConfirmHeaderText.Text = "Ugyldigt slutdato";
                    ConfirmText.Text = "Den indtastede slutdato er ugyldig";
                    ChangeConfirmDialog.Show();
                    return;
                }
            }
            string sObjectName;
            string sObjectType;
            int ID = 0;

            DataTable SelectedObjects = (DataTable)Session["SelectedObjects"];
            // When the course dropdown is visible, the selected course code is the name and the
            // type is "C". ID stays 0, so CreateRule inserts a new rule.
            if (SearchField.Visible)
            {
                sObjectName = SearchField.SelectedValue;
                sObjectType = "C";
            }
            else
            {
                sObjectName = Convert.ToString(SelectedObjects.Rows[0]["username"]);
                sObjectType = Convert.ToString(SelectedObjects.Rows[0]["type"].ToString().ToLower());
                // An empty ID becomes 0, which makes CreateRule skip the UPDATE and insert.
                ID = Convert.ToInt32(SelectedObjects.Rows[0]["ID"].ToString() == "" ? 0 : SelectedObjects.Rows[0]["ID"]);
            }

            // The type letter becomes the stored ObjectType code: "a" becomes "0", "c" becomes
            // "2", and anything else becomes "1". For example, a row type of "C" is lowercased to
            // "c" and stored as "2".
            switch (sObjectType.ToLower())
            {
                case "a":  // Abstract group designated by "A" (=> class)
                    sObjectType = "0";
                    break;
                case "c":  // Course designated by "C"
                    sObjectType = "2";
                    break;
                default:
                    sObjectType = "1";
                    break;
            }

            // A blank name, such as an empty dropdown selection, stops here before anything is
            // written.
            if(string.IsNullOrWhiteSpace(sObjectName))
            {
                ConfirmHeaderText.Text = "Ugyldigt valg";
                ConfirmText.Text = "De indtastede dato'er er ugyldige";
                ChangeConfirmDialog.Show();
                return;
            }
            await CreateRule(sObjectName, sObjectType, haveStartDate, haveEndDate, ID);
        }

        public async Task CreateRule(string sObjectName, string sObjectType, DateTime StartDate, DateTime EndDate, int ID = 0)
        {
            string SQLStr = "";
            // Only the exact MinValue/MaxValue pair is rewritten to 1900-01-01/3000-01-01; any
            // range picked by the user is stored as chosen.
            if (StartDate == DateTime.MinValue & EndDate == DateTime.MaxValue)
            {
                StartDate = new DateTime(1900, 1, 1);
                EndDate = new DateTime(3000, 1, 1);
            }
            bool excludeFromAbsence = chkExcludeFromAbsence.Checked;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
          
            // With a nonzero ID the UPDATE runs first and resets DeleteOldRegistrations,
            // DefaultStatus and LastChecked, but not ObjectName or ObjectType. The appended block
            // inserts only when @@ROWCOUNT is 0 after it.
            if (ID != 0)
            {
                SQLStr = @"
UPDATE Absence_ExcludeRules SET 
StartDate = convert(datetime, @Startdate, 105), EndDate = convert(datetime, @EndDate, 105)
, ExcludeFromAbsence = @ExcludeFromAbsence, DeleteOldRegistrations = 0, DefaultStatus = 0
, LastEditor = @Username, LastEditorDomain = @Domain, LastEdit = GETDATE(), LastChecked = DATEADD(d, -1, GETDATE())
WHERE ID = @ID
";
            }
            // Either way the batch ends with a one-column result named ID: the new identity
            // converted to int after an insert, or the passed @ID after an update.
            SQLStr += @"
IF @@ROWCOUNT = 0 
Begin
    INSERT INTO Absence_ExcludeRules 
    (StartDate, EndDate, ObjectName, ObjectType, ObjectDisplayName, ExcludeFromAbsence, DeleteOldRegistrations, DefaultStatus, Owner, OwnerDomain, LastEditor, LastEditorDomain)
    VALUES
	(@Startdate, @EndDate, @ObjectName, @ObjectType, '', @ExcludeFromAbsence, 0, 0, @Username, @Domain, @Username, @Domain)
	Select Convert(int, SCOPE_IDENTITY()) as ID
End
Else
Begin
	Select @ID as ID
End
";
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand custom5 = new SqlCommand(SQLStr, LocalSQLDBConnection);
                custom5.Parameters.AddWithValue("StartDate", StartDate);
                custom5.Parameters.AddWithValue("EndDate", EndDate);
                custom5.Parameters.AddWithValue("ExcludeFromAbsence", excludeFromAbsence);
                custom5.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                custom5.Parameters.AddWithValue("Domain", UserVariablesObject.Domain);
                custom5.Parameters.AddWithValue("ID", ID);
                custom5.Parameters.AddWithValue("ObjectName", sObjectName);
                custom5.Parameters.AddWithValue("ObjectType", sObjectType);
           
                // ExecuteScalar returns that ID column, and it is unboxed directly as int.
                Object sqlResult = await custom5.ExecuteScalarAsync();
                ID = (int)sqlResult;

                // The stored procedure runs only after the rule row is saved, so it receives the
                // real rule ID. It uses the configured command timeout.
                SqlCommand command = new SqlCommand("SP_Absence_ActivateExcludeRules", LocalSQLDBConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = Global_asax.userManagement.CommandTimeOut;
                command.Parameters.AddWithValue("Rule_ID", ID);
                command.Parameters.AddWithValue("Excluded", true);
                command.Parameters.AddWithValue("DeleteRule", false);
                await command.ExecuteNonQueryAsync();
            }
            // SearchObject is cleared in the session before the pop-up closes.
            Session["SearchObject"] = "";
            CloseThisWindow();
        }

        protected void MakeExceptionCancelButton_Click(object sender, EventArgs e)
        {
            // Cancel closes the pop-up without writing anything.
            CloseThisWindow();
        }

        /// <summary>
        /// Fills the course dropdown from Absence_TimeTableNewEntries, leaving out rows with a null
        /// course and replacing null descriptions with empty strings. Each item shows "(course)
        /// short - description" and uses the course code as its value. For example, course MA1 with
        /// short text Mat and description Matematik shows "(MA1) Mat - Matematik" with the value
        /// MA1.
        /// </summary>
        private async Task SearchCourseList_Fill()
        {
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                string sqlStr = @"
Select Course, IsNull(DescriptionShort, '') As DescriptionShort, IsNull(Description, '') As Description
From Absence_TimeTableNewEntries
Where 
(Course Is Not Null)
Group by Course, DescriptionShort, Description
order by DescriptionShort
";
                SqlCommand command = new SqlCommand(sqlStr, LocalSQLDBConnection);

                SqlDataReader reader = await command.ExecuteReaderAsync();
                while (reader.Read())
                {
                    SearchField.Items.Add(new ListItem(string.Format("({0}) {1} - {2}", reader["course"], reader["DescriptionShort"], reader["Description"]), reader["course"].ToString()));
                }
                reader.Close();
            }
        }
    }
}
