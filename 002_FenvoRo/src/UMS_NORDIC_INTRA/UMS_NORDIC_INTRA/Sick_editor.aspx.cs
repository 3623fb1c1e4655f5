/*
 * Lets staff list who is sick on a chosen day and register, edit, close or delete one employee's
 * sick-leave periods, all stored through the "UMS Web" SQL connection. Page_Load runs on the first
 * request only; it checks login and licence, trims the search options, seeds the session search
 * keys and sets the calendar to today. PreRender runs after any button handler and picks the view
 * from Session["SearchObject"]. An empty value shows the day list; an employee number shows that
 * employee's history and loads one period into the edit form. Each write handler runs one SQL
 * batch and then redirects to the same URL, so the next request re-reads everything from the
 * database. The hidden field SelectedSickID carries the chosen registration ID between requests,
 * and the Prev_* session keys let the home button undo a search switch.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Diagnostics;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    /// <summary>
    /// Code-behind for the sick-leave editor. The protected fields are filled by ASP.NET from the
    /// markup controls that have the same IDs.
    /// </summary>
    public class Sick_editor : UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected Label module_header;
        protected Label module_text;
        protected SearchControls searchcontrol;
        protected Telerik.Web.UI.RadAjaxManager radAjaxmanager;
        protected Telerik.Web.UI.RadAjaxPanel SickOnSelectedDayPanel;
        protected Label SickDayList_Header;
        protected Telerik.Web.UI.RadCalendar SickOverview_Calender;
        protected Telerik.Web.UI.RadDatePicker CsvStartDate;
        protected Telerik.Web.UI.RadDatePicker CsvEndDate;
        protected Button btnGenerateCSV;
        protected Telerik.Web.UI.RadListView RADSickEmployeeList4Day;
        protected System.Web.UI.HtmlControls.HtmlGenericControl NoneFoundTextHolder;
        protected Label lblNoEmployeesFound;
        protected Telerik.Web.UI.RadAjaxPanel SickHistoryOverviewPanel;
        protected Label lblCreateEditSickPeriod;
        protected Label LblchkFlex;
        protected CheckBox chkFlex;
        protected Label lblemployeeEditSickDay_SickChildchk;
        protected CheckBox employeeEditSickDay_SickChildchk;
        protected Telerik.Web.UI.RadDatePicker employeeEditSickDay_startdate;
        protected Telerik.Web.UI.RadDatePicker radExpectedReturnDate;
        protected Telerik.Web.UI.RadDatePicker employeeEditSickDay_enddate;
        protected TextBox employeeEditSickDay_MessageText;
        protected TextBox employeeEditSickDay_MessageFromUser;
        protected Button employeeEditSickDay_MarkAsSickbtn;
        protected Button employeeEditSickDay_EditSickbtn;
        protected Button employeeEditSickDay_MarkAsWellNowbtn;
        protected Button employeeEditSickDay_DeleteSickbtn;
        /// <summary>
        /// The four hidden fields hold the start date, end date, child-sick flag and flex flag of
        /// the period loaded by FillSickDataForSelectedSickPeriod. Dates are stored as dd-MM-yyyy
        /// text and flags as "True"/"False".
        /// </summary>
        protected HiddenField hiddenFlex;
        protected HiddenField hiddenChildSick;
        protected HiddenField hiddenStartDate;
        protected HiddenField hiddenEndDate;
        /// <summary>
        /// Holds the ID of the registration shown in the edit form. An empty string means none is
        /// chosen, and FillSickHistory4Employee then offers the newest history row instead.
        /// </summary>
        protected HiddenField SelectedSickID;
        protected Label SickHistory_Header;
        protected Telerik.Web.UI.RadListView RADListHistory4SelectedUser;
        protected System.Web.UI.HtmlControls.HtmlGenericControl NoHistoryFoundTextHolder;
        protected Label lblNoHistory4EmployeeFound;
        protected Telerik.Web.UI.RadAjaxPanel ReportSickPanel;
        protected Telerik.Web.UI.RadWindow ErrorWindow;
        protected System.Web.UI.UpdatePanel ErrorUpdatePanel;
        protected Panel ErrorPanel;
        protected Label lblErrorHeadline;
        protected Label lblErrorDescription;
        protected ImageButton ibtnShowFullErrorDescription;
        protected Label lblFullErrorDescription;
        protected Button btnErrorOK;
        protected Button btnHomeHelper;
        protected Button btnSwitchSearchObject;
        protected Button btnSwitchSickID;
        /// <summary>
        /// These three client-side inputs supply the scope, employee number and display name that
        /// btnSwitchSearchObject_Click copies into the session.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText SelectedType;
        protected System.Web.UI.HtmlControls.HtmlInputText SelectedLogin;
        protected System.Web.UI.HtmlControls.HtmlInputText SelectedDisplayname;

        protected Telerik.Web.UI.RadToolTipManager AutoToolTip;

        /// <summary>
        /// Page_Load fires before the postback control events and PreRender fires after them, so
        /// PreRender sees any session or hidden-field changes the handlers made.
        /// </summary>
        public Sick_editor() : base(true)
        {
            Load += new EventHandler(Page_Load);
            PreRender += new EventHandler(Sick_editor_PreRender);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first GET. On postbacks the controls keep their view state and the
            // calendar keeps the date the user picked.
            if (!Page.IsPostBack)
            {
                // Called first so that the search and session setup below is reached only by a
                // logged-in, licensed user.
                LicensAndAccessCheck();

                // Removes these scopes from the search dropdown so the search control offers only
                // its remaining scopes on this page.
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("mass|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("guest|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("student|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("course|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("all|"));

                // The keys are seeded only when absent, so a search chosen earlier in the session
                // survives a fresh load. An empty SearchObject makes PreRender show the day
                // overview.
                if (Session["SearchObject"] == null)
                {
                    Session["SearchObject"] = "";
                    Session["NewSearch"] = false;
                    Session["SearchDisplayName"] = "";
                    Session["Precise"] = 1;
                }

                ChangeLanguage();

                // Both buttons are hidden on entry. PreRender shows the home button again once an
                // employee is selected.
                Master.FindControl("back_button").Visible = false;
                Master.FindControl("home_button").Visible = false;

                InitPage();
            }
        }

        private void InitPage()
        {
            // The first render lists today's sick registrations and starts the edit-form heading
            // empty.
            SickOverview_Calender.SelectedDate = DateTime.Today;
            lblCreateEditSickPeriod.Text = "";
        }

        private void LicensAndAccessCheck()
        {
            // Without a session user, the requested path is kept in Session["FromHTTP"] and the
            // request is handed to the login page.
            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
            }
            else
            {
                Session["FromHTTP"] = "";

                // The licence flag is looked up in Global_asax.WebSiteSettings, keyed by the
                // user's WebSiteID.
                UserVariables userVariables = (UserVariables)Session["UserVariables"];

                // Check for adgang til modulet.
                if (!(Global_asax.WebSiteSettings[userVariables.WebSiteID].EmployeeSickLicense))
                {
                    // The message built by Global_asax.SetErrorMessage for code 6 is put in the
                    // session before redirecting to /ErrorMessage.aspx.
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
                }
            }
        }

        private void ChangeLanguage()
        {
            module_header.Text = "Sygemeld ansatte";
            SickDayList_Header.Text = "Dagens sygemeldinger";
        }

        /// <summary>
        /// Decides on every request which panel to show, based on the session search state left by
        /// Page_Load or a handler.
        /// </summary>
        private void Sick_editor_PreRender(object sender, EventArgs e)
        {
            // With no employee chosen, the day list is refilled for the calendar date.
            // SelectedSickID is cleared so that a later employee selection starts from that
            // employee's newest period.
            if (Session["SearchObject"] == null || Session["SearchObject"].ToString() == "")
            {
                SickOnSelectedDayPanel.Visible = true;

                FillSickListAll4SelectedDay();
                SelectedSickID.Value = "";
            }
            else
            {
                // The home button lets btnHomeHelper_Click restore the previous search.
                Master.FindControl("home_button").Visible = true;

                SickOnSelectedDayPanel.Visible = false;
                SickHistoryOverviewPanel.Visible = true;
                ReportSickPanel.Visible = true;

                // The employee's own message is shown read-only here.
                // SetDefaultDialogInputBox_Settings makes it writable again for a new
                // registration.
                employeeEditSickDay_MessageFromUser.ReadOnly = true;

                // A mismatch means a different employee was just selected. For example, if the
                // session name was switched from A to B while the box still shows A, the box
                // becomes B, the form resets to create mode and the selected ID is cleared.
                if (Session["SearchDisplayName"] != null && searchcontrol.SearchText.Text.ToString() != Session["SearchDisplayName"].ToString())
                {
                    searchcontrol.SearchText.Text = Convert.ToString(Session["SearchDisplayName"]);
                    SetDefaultDialogInputBox_Settings();
                    SelectedSickID.Value = "";
                }

                // Runs on every request while an employee is selected. It may reload the selected
                // period into the form and overwrite unsaved input.
                FillSickHistory4Employee();
            }
        }

        /// <summary>
        /// Puts the form in create mode. Only the mark-as-sick button is visible, the checkboxes
        /// are cleared, the start date is now, and the end and expected return dates are empty.
        /// </summary>
        private void SetDefaultDialogInputBox_Settings()
        {
            lblCreateEditSickPeriod.Text = "Opret sygemelding";

            employeeEditSickDay_MarkAsSickbtn.Visible = true;
            employeeEditSickDay_EditSickbtn.Visible = false;
            employeeEditSickDay_MarkAsWellNowbtn.Visible = false;
            employeeEditSickDay_DeleteSickbtn.Visible = false;

            chkFlex.Checked = false;
            employeeEditSickDay_SickChildchk.Checked = false;
            employeeEditSickDay_startdate.SelectedDate = DateTime.Now;
            employeeEditSickDay_enddate.Clear();

            employeeEditSickDay_MessageText.Text = "";
            employeeEditSickDay_MessageFromUser.Text = "";
            employeeEditSickDay_MessageFromUser.ReadOnly = false;
            radExpectedReturnDate.SelectedDate = null;
        }

        /// <summary>
        /// Loads all registrations of the active employee whose SLI_ID_Employee equals
        /// Session["SearchObject"], newest start first. It binds them to the history list and may
        /// load one into the edit form.
        /// </summary>
        private void FillSickHistory4Employee()
        {
            // Hent historik info

            SickHistory_Header.Text = "Historik for (" + Session["SearchObject"].ToString().ToUpper() + ") " + Session["SearchDisplayName"];

            using (SqlConnection con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
              // The two calendar-date placeholders appear only in SQL comment lines, so the result
              // does not depend on the calendar. sickdays counts both ends: a period from day 1 to
              // day 3 gives DATEDIFF 2 + 1 = 3, and an open period counts up to today. Open
              // periods show 'Sygemeldt' as enddate text. The icon class columns stay empty when
              // the message or note is empty or missing from the left join.
              string sqlCmd = string.Format(@"
--Declare @SearchObject nvarchar(100) = ''

SELECT Sick_Employee_Registrations.ID, Sick_Employee_Registrations.message
, RTrim(LTrim(SLI.GivenName + ' ' + SLI.SurName)) As FullName, SLI.SLI_ID_Employee As StudieNr
, Convert(Date, Sick_Employee_Registrations.StartDate) As StartDate
, (CASE WHEN Sick_Employee_Registrations.EndDate Is Not Null THEN Format(Sick_Employee_Registrations.EndDate, 'dd-MM-yyyy') ELSE 'Sygemeldt' END) As enddate

, Sick_Employee_Notes.Note
, (CASE WHEN Sick_Employee_Registrations.Message <> '' THEN 'fa fa-comment' ELSE '' END) AS MESSAGECLASS
, (CASE WHEN Sick_Employee_Notes.Note <> '' THEN 'fa fa-file-text' ELSE '' END) AS NOTECLASS
, (CASE WHEN Sick_Employee_Registrations.EndDate Is Not Null THEN DATEDIFF(DAY, Sick_Employee_Registrations.StartDate, Sick_Employee_Registrations.EndDate) + 1 ELSE DATEDIFF(DAY, Sick_Employee_Registrations.StartDate, getdate()) + 1 END) AS sickdays

FROM Sick_Employee_Registrations
Join SLI On SLI.ID = Sick_Employee_Registrations.SLI_ID And SLI_Employee_Active = 1
Left Join Sick_Employee_Notes On Sick_Employee_Registrations.ID = Sick_Employee_Notes.Sick_Employee_RegistrationsID

Where
SLI.SLI_ID_Employee = @SearchObject

--And (Convert(datetime, '{0:dd-MM-yyyy}', 110) >= Sick_Employee_Registrations.StartDate)
--And (Convert(datetime, '{1:dd-MM-yyyy}', 110) <= Sick_Employee_Registrations.EndDate Or Sick_Employee_Registrations.EndDate Is Null) 

Order By Sick_Employee_Registrations.StartDate Desc
", SickOverview_Calender.SelectedDate, SickOverview_Calender.SelectedDate);

                using (SqlCommand cmd = new SqlCommand(sqlCmd, con))
                {
                    // The employee number is passed as a parameter, not formatted into the SQL
                    // text.
                    cmd.Parameters.AddWithValue("SearchObject", Session["SearchObject"]);

                    DataSet dataSet = new DataSet();
                    var SqlAdap = new SqlDataAdapter(cmd);
                    SqlAdap.Fill(dataSet);
                    SqlAdap.Dispose();

                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        NoHistoryFoundTextHolder.Visible = false;

                        // -1 stands for no selection, used when the hidden field is empty.
                        int SelectedSickID4Employee = -1;

                        if (!string.IsNullOrEmpty(SelectedSickID.Value))
                        {
                            SelectedSickID4Employee = Convert.ToInt32(SelectedSickID.Value);
                        }

                        // The loop body always ends with break, so only the first row (the newest
                        // period) is tested. It is loaded when Global_asax.CheckDate rejects its
                        // enddate text and either its ID matches the selection or nothing is
                        // selected.
                        foreach (DataRow sickrow in dataSet.Tables[0].Rows)
                        {
                            // Check om der er Sick_Employee_RegistrationsID i forvejeñ valgt. Ellers, hvis historik find, vælg da nyeste relevante.
                            if ((!Global_asax.CheckDate(sickrow["enddate"]) && (int)sickrow["ID"] == SelectedSickID4Employee) || (!Global_asax.CheckDate(sickrow["enddate"]) && (SelectedSickID.Value == "")))
                            {
                                FillSickDataForSelectedSickPeriod((int)sickrow["ID"]);
                            }
                            break;
                        }
                    }
                    else
                    {
                        // With no rows, the list is still bound to the empty DataSet and this
                        // notice is shown instead.
                        lblNoHistory4EmployeeFound.Text = "Endnu ingen sygemeldinger :-)";
                        NoHistoryFoundTextHolder.Visible = true;
                    }

                    // The DataSet is disconnected, so binding after the connection is disposed
                    // still works.
                    RADListHistory4SelectedUser.DataSource = dataSet;
                }
            }

            RADListHistory4SelectedUser.DataBind();
        }

        /// <summary>
        /// Switches the form to edit mode and loads one registration with its note into the
        /// controls and hidden fields. It records iID as the selection, or shows an error when the
        /// row is missing.
        /// </summary>
        private void FillSickDataForSelectedSickPeriod(int iID)
        {
            employeeEditSickDay_MarkAsSickbtn.Visible = false;
            employeeEditSickDay_EditSickbtn.Visible = true;
            employeeEditSickDay_MarkAsWellNowbtn.Visible = true;
            employeeEditSickDay_DeleteSickbtn.Visible = true;

            lblCreateEditSickPeriod.Text = "Ret sygeperiode";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // iID is an int, so only digits enter the SQL text. The note column becomes ''
                // when no note row exists, because NULL <> '' is not true and falls to ELSE.
                string strstmt = string.Format(@"
Select Sick_Employee_Registrations.*
, (CASE WHEN Sick_Employee_Notes.Note <> '' Then Sick_Employee_Notes.Note ELSE '' END) As note

From Sick_Employee_Registrations
Left Join Sick_Employee_Notes on Sick_Employee_Registrations.id = Sick_Employee_Notes.Sick_Employee_RegistrationsID And Sick_Employee_RegistrationsID = {0}

Where
Sick_Employee_Registrations.id = {1}
", iID, iID);

                using (SqlCommand cmd = new SqlCommand(strstmt.ToString(), Connection))
                {
                    DataSet dataSet = new DataSet();
                    var SqlAdap = new SqlDataAdapter(cmd);
                    SqlAdap.Fill(dataSet);
                    SqlAdap.Dispose();

                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // The heading first ends in " - ?". It is replaced below when CheckDate
                        // accepts the row's enddate.
                        lblCreateEditSickPeriod.Text = "Ret sygeperioden " + dataSet.Tables[0].Rows[0]["startdate"].ToString() + " - ?";

                        chkFlex.Checked = Convert.ToBoolean(dataSet.Tables[0].Rows[0]["flex"]);
                        employeeEditSickDay_SickChildchk.Checked = Convert.ToBoolean(dataSet.Tables[0].Rows[0]["sickchild"]);
                        employeeEditSickDay_startdate.SelectedDate = (DateTime?)dataSet.Tables[0].Rows[0]["startdate"];
                        employeeEditSickDay_MessageText.Text = Convert.ToString(dataSet.Tables[0].Rows[0]["note"]);
                        employeeEditSickDay_MessageFromUser.Text = Convert.ToString(dataSet.Tables[0].Rows[0]["message"]);

                        if (Global_asax.CheckDate(dataSet.Tables[0].Rows[0]["enddate"]))
                        {
                            lblCreateEditSickPeriod.Text = "Ret sygeperioden " + dataSet.Tables[0].Rows[0]["startdate"].ToString() + " - " + dataSet.Tables[0].Rows[0]["enddate"].ToString();

                            employeeEditSickDay_enddate.SelectedDate = (DateTime?)dataSet.Tables[0].Rows[0]["enddate"];
                            // A period that already has an end date cannot be closed again, so the
                            // well-now button is hidden.
                            employeeEditSickDay_MarkAsWellNowbtn.Visible = false;

                            hiddenEndDate.Value = Convert.ToDateTime(dataSet.Tables[0].Rows[0]["enddate"]).ToString("dd-MM-yyyy");
                        }
                        else
                        {
                            // Open periods store DateTime.MinValue, which formats as 01-01-0001.
                            hiddenEndDate.Value = DateTime.MinValue.ToString("dd-MM-yyyy");
                        }

                        // The expected return date is cleared when CheckDate rejects it, so a
                        // value from an earlier period does not linger.
                        if (Global_asax.CheckDate(dataSet.Tables[0].Rows[0]["ExpectedReturnDate"]))
                        {
                            radExpectedReturnDate.SelectedDate = (DateTime?)dataSet.Tables[0].Rows[0]["ExpectedReturnDate"];
                        }
                        else
                        {
                            radExpectedReturnDate.SelectedDate = null;
                        }

                        // Copies the loaded values into the hidden fields. Booleans become "True"
                        // or "False" through Convert.ToString.
                        hiddenStartDate.Value = Convert.ToDateTime(employeeEditSickDay_startdate.SelectedDate).ToString("dd-MM-yyyy");
                        hiddenChildSick.Value = Convert.ToString(employeeEditSickDay_SickChildchk.Checked);
                        hiddenFlex.Value = Convert.ToString(chkFlex.Checked);

                        // Remembering the ID lets FillSickHistory4Employee re-select this period
                        // on later requests.
                        SelectedSickID.Value = iID.ToString();
                    }
                    else
                    {
                        // The full error text includes the SQL statement, and the details button
                        // is shown. The update panel is not refreshed.
                        ShowError("Der skete en fejl", "Der skete en fejl da vi forsøgte at hente syge.", "" + strstmt + " " + Global_asax.userManagement.GetActualAsyncMethodName("FillSickDataForSelectedSickPeriod"), true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the day overview with every active employee's registration that covers the
        /// calendar date, and sets the list heading.
        /// </summary>
        private void FillSickListAll4SelectedDay()
        {
            // Hent liste over hvem der er syge p? den valgte dag
            DateTime SelectedDate = Convert.ToDateTime(DateTime.MinValue.Date);

            // When the calendar's SelectedDate equals DateTime.MinValue, the difference is zero
            // and the calendar is reset to today before it is used in the query.
            if (SelectedDate.Date - SickOverview_Calender.SelectedDate.Date == TimeSpan.Zero)
            {
                SickOverview_Calender.SelectedDate = DateTime.Today;
            }

            // Compares the dates as short date strings in the current culture, so only the day
            // matters.
            if (SickOverview_Calender.SelectedDate.ToShortDateString() == DateTime.Today.ToShortDateString())
            {
                SickDayList_Header.Text = "Dagens sygemeldinger";
            }
            else
            {
                SickDayList_Header.Text = "Sygemeldinger For " + SickOverview_Calender.SelectedDate.ToShortDateString();
            }

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlCommand cmd = new SqlCommand(String.Format(@"
SELECT Sick_Employee_Registrations.ID, Sick_Employee_Registrations.message
, Convert(Date, Sick_Employee_Registrations.StartDate) As StartDate
, Convert(Date, Sick_Employee_Registrations.ExpectedReturnDate) As ExpectedReturnDate
, IsNull(Format(Sick_Employee_Registrations.EndDate, 'dd-MM-yyyy'), 'Sygemeldt') as Enddate
, RTrim(LTrim(SLI.GivenName + ' ' + SLI.SurName)) As FullName, SLI.SLI_ID_Employee As StudieNr
, Sick_Employee_Notes.Note
, (CASE WHEN Sick_Employee_Registrations.Message <> '' THEN 'fa fa-comment' ELSE '' END) AS MESSAGECLASS
, (CASE WHEN Sick_Employee_Notes.Note <> '' THEN 'fa fa-file-text' ELSE '' END) AS NOTECLASS

FROM Sick_Employee_Registrations
JOIN SLI On SLI.ID = Sick_Employee_Registrations.SLI_ID And (SLI_Employee_Active = 1)
Left Join Sick_Employee_Notes On Sick_Employee_Registrations.ID = Sick_Employee_Notes.Sick_Employee_RegistrationsID

Where
Convert(datetime,'{0:dd-MM-yyyy}', 105) >= startdate 
And (Convert(datetime,'{1:dd-MM-yyyy}', 105) <= enddate or enddate is null) 

ORDER BY Sick_Employee_Registrations.StartDate, SLI.SLI_ID_Employee
", SickOverview_Calender.SelectedDate, SickOverview_Calender.SelectedDate).ToString(), Connection))
            {
                DataSet dataSet = new DataSet();
                var SqlAdap = new SqlDataAdapter(cmd);
                SqlAdap.Fill(dataSet);
                SqlAdap.Dispose();

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    // The empty-list notice is shown only when no registration covers the day.
                    NoneFoundTextHolder.Visible = false;
                }
                else
                {
                    lblNoEmployeesFound.Text = "Ingen syge meldinger på valgt dag.";
                    NoneFoundTextHolder.Visible = true;
                }

                RADSickEmployeeList4Day.DataSource = dataSet;
            }

            RADSickEmployeeList4Day.DataBind();
        }

        /// <summary>
        /// Restores the search saved by btnSwitchSearchObject_Click and reloads the page. If
        /// SearchObject is "E2" and Prev_SearchObject is "E1", SearchObject becomes "E1" and the
        /// previous value is cleared.
        /// </summary>
        protected void btnHomeHelper_Click(object sender, EventArgs e)
        {
            // An empty previous value is copied into SearchObject, which sends PreRender to the
            // day overview.
            if (Session["Prev_SearchObject"] != null && Session["Prev_SearchObject"].ToString() == "")
            {
                Session["SearchObject"] = Session["Prev_SearchObject"];
                Session["Prev_SearchObject"] = "";
            }

            if (Session["SearchObject"] != null && Session["Prev_SearchObject"] != null)
            {
                if (Session["SearchObject"].ToString() != Session["Prev_SearchObject"].ToString())
                {
                    Session["SearchObject"] = Session["Prev_SearchObject"];
                    Session["Prev_SearchObject"] = "";
                }
            }

            // Scope and display name are restored unconditionally. They may become null when no
            // switch happened before.
            Session["SearchScope"] = Session["Prev_SearchScope"];
            Session["SearchDisplayName"] = Session["Prev_SearchDisplayName"];

            Response.Redirect("/Sick_Employee/Sick_editor.aspx", false);
            Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
        }

        /// <summary>
        /// Both calendar events refill the day list. PreRender fills it again afterwards while no
        /// employee is selected.
        /// </summary>
        protected void SickEmployeeOverview_Calender_DefaultViewChanged(object sender, Telerik.Web.UI.Calendar.DefaultViewChangedEventArgs e)
        {
            FillSickListAll4SelectedDay();
        }

        protected void SickOverview_Calender_SelectionChanged(object sender, Telerik.Web.UI.Calendar.SelectedDatesEventArgs e)
        {
            FillSickListAll4SelectedDay();
        }

        /// <summary>
        /// Saves the current search into the Prev_* keys, then takes the new employee from the
        /// three client inputs. The redirect makes PreRender show that employee's history.
        /// </summary>
        protected void btnSwitchSearchObject_Click(object sender, EventArgs e)
        {
            Session["Prev_SearchObject"] = Session["SearchObject"];
            Session["Prev_SearchScope"] = Session["SearchScope"];
            Session["Prev_SearchDisplayName"] = Session["SearchDisplayName"];

            Session["SearchObject"] = SelectedLogin.Value;
            Session["SearchScope"] = SelectedType.Value;
            Session["SearchDisplayName"] = SelectedDisplayname.Value;

            Response.Redirect("/Sick_Employee/Sick_editor.aspx", false);
            Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
        }

        /// <summary>
        /// Fills the error window and writes the full message to the event log, or the short
        /// message when the full one is empty. It then queues a script that opens the window after
        /// the AJAX response.
        /// </summary>
        private void ShowError(string headline, string shortMessage, string fullMessage, bool showFullError, bool shouldUpdate)
        {
            // S?tter tekst i label
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;

            // S?tter om at man skal kunne se de dybere detaljer, eller ikke.
            ibtnShowFullErrorDescription.Visible = showFullError;

            // Hvis updatepanelet skal opdateres, g?r det.
            if (shouldUpdate)
            {
                // shouldUpdate refreshes the error panel when the caller runs outside it, so the
                // new label texts reach the browser.
                ErrorUpdatePanel.Update();
            }

            // Skriver fejlen til eventloggen.
            if (!string.IsNullOrEmpty(fullMessage))
            {
                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("ShowError") + ")" + fullMessage, EventLogEntryType.Error);
            }
            else
            {
                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("ShowError") + ")" + shortMessage, EventLogEntryType.Error);
            }

            // Viser RadWindow'et
            Telerik.Web.UI.RadAjaxManager.GetCurrent(this.Page).ResponseScripts.Add(string.Format("$find('{0}').show();", ErrorWindow.ClientID));
        }

        /// <summary>
        /// Toggles the full error text and swaps the arrow image to match its state.
        /// </summary>
        protected void ibtnShowFullErrorDescription_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (lblFullErrorDescription.Visible == false)
            {
                lblFullErrorDescription.Visible = true;
                ibtnShowFullErrorDescription.ImageUrl = "../WelcomeModule/Images/errorArrowClicked.png";
            }
            else
            {
                lblFullErrorDescription.Visible = false;
                ibtnShowFullErrorDescription.ImageUrl = "../WelcomeModule/Images/errorArrow.png";
            }
        }

        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            // Registers a startup script that calls the client-side close() function.
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "closeScript", "close();", true);
        }

        /// <summary>
        /// Loads the period whose ID the client wrote into SelectedSickID. An empty value makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        protected void btnSwitchSickID_Click(object sender, EventArgs e)
        {
            FillSickDataForSelectedSickPeriod(Convert.ToInt32(SelectedSickID.Value));
        }

        /// <summary>
        /// Saves the form over the selected registration, upserts its note and writes a log row.
        /// With no session user it goes to login, and with no search object it reloads the page.
        /// </summary>
        protected void employeeEditSickDay_EditSickbtn_Click(object sender, EventArgs e)
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            if (userVariables == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
            }
            else if (Session["SearchObject"] == null)
            {
                Response.Redirect("/Sick_Employee/Sick_editor.aspx", false);
                Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
            }
            else
            {
                DateTime startdate;
                int iNewStatus;
                DateTime enddate;

                startdate = employeeEditSickDay_startdate.SelectedDate.Value;

                // The expected return date is the picker value or the current time when the picker
                // is empty. This value is written to ExpectedReturnDate.
                if (radExpectedReturnDate.SelectedDate != null)
                {
                    enddate = Convert.ToDateTime(radExpectedReturnDate.SelectedDate);
                }
                else
                {
                    enddate = DateTime.Now;
                }

                // Holds an SQL fragment, not a value. The literal NULL leaves the period open.
                var sEnddate = "NULL";

                if (string.IsNullOrEmpty(employeeEditSickDay_startdate.DateInput.DisplayText))
                {
                    throw new Exception("Fejl - ingen start dato sat ind!");
                }

                // An empty end date gives status 1, an end before the start throws, and otherwise
                // status 0 with a Convert fragment. Equal start and end dates pass here, unlike in
                // the mark-as-sick handler.
                if (string.IsNullOrEmpty(employeeEditSickDay_enddate.DateInput.DisplayText))
                {
                    iNewStatus = 1;
                }
                else if (employeeEditSickDay_startdate.SelectedDate > employeeEditSickDay_enddate.SelectedDate)
                {
                    throw new Exception("Slutdato SKAL være efter startdato.");
                }
                else
                {
                    iNewStatus = 0;
                    sEnddate = string.Format("Convert(Datetime, '{0:dd-MM-yyyy}', 105)", Convert.ToDateTime(employeeEditSickDay_enddate.SelectedDate));
                }

                // Changing the picker here does not affect the SQL, because enddate has already
                // been captured.
                radExpectedReturnDate.SelectedDate = DateTime.Now;

                // The note update is tried first. @@rowcount 0 means no note row exists yet, so
                // one is inserted. Placeholder {5} is not used in the text. The log takes {6} to
                // {9}, and the checkbox booleans are written as 'True'/'False' strings into the
                // bit-style columns.
                string strstmt = String.Format(@"
UPDATE Sick_Employee_Registrations SET last_modified = getdate(), sickchild = '{0}', startdate = Convert(Datetime, '{1:dd-MM-yyyy}', 105), ExpectedReturnDate = Convert(Datetime, '{2:dd-MM-yyyy}', 105)
, enddate = {3}, status = @NewStatus, checktimestamp = NULL, flex = '{4}'
WHERE
id = @SickID

update Sick_Employee_Notes SET note = @Note where Sick_Employee_RegistrationsID = @SickID

If @@rowcount = 0
    insert into Sick_Employee_Notes (Sick_Employee_RegistrationsID, Note) values (@SickID, @Note)

INSERT INTO Sick_Employee_Log (Log_Time, SLI_ID, SystemID, EndDate, StartDate, Message, Status, SickChild, EditedBy) 
Values (GETDATE(), (Select ID From SLI Where SLI_ID_Employee = @SearchObject), (SELECT TOP 1 ID FROM Sick_Employee_Systems WHERE Description = 'web'), {6}, Convert(Datetime, '{7:dd-MM-yyyy}', 105), 'Rettet i sygemeldning via web.', {8}, '{9}', @EditedBy)
"
, employeeEditSickDay_SickChildchk.Checked, startdate, enddate, sEnddate, chkFlex.Checked, Session["SearchObject"], sEnddate, startdate, iNewStatus, employeeEditSickDay_SickChildchk.Checked, userVariables.SLI_ID);

                using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                using (SqlCommand cmd = new SqlCommand(strstmt, Connection))
                {
                    cmd.Parameters.AddWithValue("@Note", employeeEditSickDay_MessageText.Text);
                    // The ID goes in as the hidden-field string, so the SQL side must convert it
                    // to match id.
                    cmd.Parameters.AddWithValue("@SickID", SelectedSickID.Value);
                    cmd.Parameters.AddWithValue("@NewStatus", iNewStatus);
                    cmd.Parameters.AddWithValue("@SearchObject", Session["SearchObject"]);
                    cmd.Parameters.AddWithValue("@EditedBy", userVariables.SLI_ID);
                    cmd.ExecuteNonQuery();
                }

                // Reloading the same URL lets PreRender rebuild the history from the saved data.
                Response.Redirect(Request.RawUrl, false);
            }
        }

        protected void employeeEditSickDay_DeleteSickbtn_Click(object sender, EventArgs e)
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];
            // The log row always records status 0 for a deletion.
            int iNewStatus = 0;
            string sEnddate;

            // The log's end date comes from the picker, or NULL when it is empty.
            if (employeeEditSickDay_enddate.SelectedDate != null)
            {
                sEnddate = string.Format("Convert(Datetime, '{0:dd-MM-yyyy}', 105)", Convert.ToDateTime(employeeEditSickDay_enddate.SelectedDate));
            }
            else
            {
                sEnddate = "NULL";
            }

            // Placeholder {0} is not used in the text. Both deletes match on @SickID, and the note
            // delete runs after the registration is gone.
            string strstmt = String.Format(@"
INSERT INTO Sick_Employee_Log (Log_Time, SLI_ID, SystemID, EndDate, StartDate, Message, Status, SickChild, EditedBy)
Values (GETDATE(), (Select ID From SLI Where SLI_ID_Employee = @SearchObject), (SELECT TOP 1 ID FROM Sick_Employee_Systems WHERE Description = 'web'), {1}, Convert(Datetime, '{2:dd-MM-yyyy}', 105), 'Slettet sygemeldning via web.', {3}, '{4}', @EditedBy)

DELETE FROM Sick_Employee_Registrations WHERE id = @SickID
DELETE FROM Sick_Employee_Notes WHERE Sick_Employee_RegistrationsID = @SickID
", Session["SearchObject"], sEnddate, Convert.ToDateTime(employeeEditSickDay_startdate.SelectedDate), iNewStatus, employeeEditSickDay_SickChildchk.Checked, userVariables.SLI_ID);

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlCommand cmd = new SqlCommand(strstmt, Connection))
            {
                cmd.Parameters.AddWithValue("@SickID", (SelectedSickID.Value));
                cmd.Parameters.AddWithValue("@SearchObject", Session["SearchObject"]);
                cmd.Parameters.AddWithValue("@EditedBy", userVariables.SLI_ID);
                cmd.ExecuteNonQuery();
            }

            Response.Redirect(Request.RawUrl, false);
        }

        /// <summary>
        /// Closes every status-1 registration of the employee with today's end date and status 0. A
        /// log row is added only when at least one row changed.
        /// </summary>
        protected void employeeEditSickDay_MarkAsWellNowbtn_Click(object sender, EventArgs e)
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            // An empty start date becomes today. Here it feeds only the log row's StartDate.
            if (string.IsNullOrEmpty(employeeEditSickDay_startdate.DateInput.DisplayText))
            {
                employeeEditSickDay_startdate.SelectedDate = DateTime.Today.Date;
            }

            // The registration's SLI_ID is looked up in Students by StudieNr with UserTypes_ID 0,
            // while the log looks it up in SLI. Placeholders {2} and {3} are not used in the text.
            string strstmt = String.Format(@"
UPDATE Sick_Employee_Registrations SET sickchild = '{0}',flex = '{1}', enddate = GETDATE(), status = 0, checktimestamp = NULL, last_modified = GETDATE()
WHERE
SLI_ID = (SELECT TOP 1 SLI_ID FROM Students WHERE StudieNr = @SearchObject AND UserTypes_ID = 0)
AND status = 1

If @@rowcount > 0
    INSERT INTO Sick_Employee_Log (Log_Time, SLI_ID, SystemID, EndDate, StartDate, Message, Status, SickChild, EditedBy)
    Values (GETDATE(), (Select ID From SLI Where SLI_ID_Employee = @SearchObject), (SELECT TOP 1 ID FROM Sick_Employee_Systems WHERE Description = 'web'), GETDATE(), Convert(Datetime, '{4:dd-MM-yyyy}', 105), 'Raskmelding sygemeldning via web.', 0, '{5}', @SLI_ID)
", employeeEditSickDay_SickChildchk.Checked, chkFlex.Checked, Session["SearchObject"], Session["SearchObject"], Convert.ToDateTime(employeeEditSickDay_startdate.SelectedDate), employeeEditSickDay_SickChildchk.Checked);

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlCommand cmd = new SqlCommand(strstmt, Connection))
            {
                cmd.Parameters.AddWithValue("@SLI_ID", userVariables.SLI_ID);
                cmd.Parameters.AddWithValue("@SearchObject", Session["SearchObject"]);
                cmd.ExecuteReader();
            }

            Response.Redirect(Request.RawUrl, false);
        }

        /// <summary>
        /// Creates a new registration with status 1 and a note row for the employee in
        /// Session["SearchObject"]. It requires an expected return date and, when an end date is
        /// given, one after the start.
        /// </summary>
        protected void employeeEditSickDay_MarkAsSickbtn_Click(object sender, EventArgs e)
        {
            // An empty start date becomes today before SelectedDate.Value is read.
            if (string.IsNullOrEmpty(employeeEditSickDay_startdate.DateInput.DisplayText))
            {
                employeeEditSickDay_startdate.SelectedDate = DateTime.Today;
            }

            DateTime startdate;
            DateTime expecteddate;
            string sEnddate;

            startdate = employeeEditSickDay_startdate.SelectedDate.Value;
            if (radExpectedReturnDate.SelectedDate == null)
            {
                // A missing expected return date stops the save before any SQL runs.
                ShowError("Fejl", "Forventet tilbage dato skal være udfyldt.", "", false, true);
                return;
            }
            else
            {
                expecteddate = Convert.ToDateTime(radExpectedReturnDate.SelectedDate);
            }

            if (string.IsNullOrEmpty(employeeEditSickDay_enddate.DateInput.DisplayText))
            {
                sEnddate = "NULL";
            }
            else if (employeeEditSickDay_startdate.SelectedDate >= employeeEditSickDay_enddate.SelectedDate)
            {
                ShowError("Fejl", "Slutdato SKAL være større end startdato.", "", false, false);
                return;
            }
            else
            {
                sEnddate = "Convert(Datetime, '" + Convert.ToDateTime(employeeEditSickDay_enddate.SelectedDate).ToString("dd-MM-yyyy") + "', 105)";
            }

            // Placeholders {1} and {6} are not used in the text. The note row finds the new
            // registration as the highest ID for that employee's SLI_ID in Students.
            string strstmt = String.Format(@"
INSERT INTO Sick_Employee_Registrations (sickchild, sli_id, systems_id, startdate, ExpectedReturnDate, enddate, status, flex , Message)
VALUES ('{0}', (SELECT TOP 1 SLI_ID FROM students WHERE studienr = @SearchObject AND UserTypes_ID = 0)
, (SELECT TOP 1 ID FROM Sick_Employee_Systems WHERE Description = 'web'), Convert(datetime, '{2:dd-MM-yyyy}', 105), Convert(datetime, '{3:dd-MM-yyyy}', 105), {4}, 1, '{5}', @MessageFromUser)

Insert Into Sick_Employee_Notes (Sick_Employee_RegistrationsID, Note)
Values ((SELECT MAX(ID) FROM Sick_Employee_Registrations where SLI_ID = (SELECT TOP 1 SLI_ID FROM Students WHERE StudieNr = @SearchObject)), @Note)
", employeeEditSickDay_SickChildchk.Checked, Session["SearchObject"], startdate, expecteddate, sEnddate, chkFlex.Checked, Session["SearchObject"]);

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlCommand cmd = new SqlCommand(strstmt, Connection))
            {
                cmd.Parameters.AddWithValue("@Note", employeeEditSickDay_MessageText.Text);
                cmd.Parameters.AddWithValue("@MessageFromUser", employeeEditSickDay_MessageFromUser.Text);
                cmd.Parameters.AddWithValue("@SearchObject", Session["SearchObject"]);
                cmd.ExecuteNonQuery();
            }

            Response.Redirect(Request.RawUrl, false);
        }

        protected void btnGenerateCSV_Click(object sender, EventArgs e)
        {
            // Nothing happens unless both export dates are chosen.
            if (!CsvStartDate.SelectedDate.HasValue || !CsvEndDate.SelectedDate.HasValue) return;

            DateTime startdate = CsvStartDate.SelectedDate.Value;
            DateTime enddate = CsvEndDate.SelectedDate.Value;

            // Both dates go to export.aspx as dd-MM-yyyy query values.
            Response.Redirect("export.aspx?startdate=" + startdate.ToString("dd-MM-yyyy") + "&enddate=" + enddate.ToString("dd-MM-yyyy"), false);
            Context.ApplicationInstance.CompleteRequest(); // Vigtig ifbm "Response.Redirect()"
        }
    }
}
