/*
 * Popup page where an employee searches for users or activities and attaches the chosen one to the
 * exam whose ID is in Session["ID"], either as a manual participant or as a manual activity.
 * Page_Load guards access, and ChangeLangauge picks the mode from Session["ActionType"], which
 * decides whether searching lists students and guests or activities. AddButton_Click passes the
 * exam's date and time window and the selection to Global_asax.CheckForExamOnUsers. An empty
 * result lets it insert at once; otherwise it stores the returned rows in
 * Session["ExamsUsersFound"] and opens a notification. The buttons in that notification move the
 * users, insert anyway, or insert the activity with those users excluded, all acting on the list
 * box's current selection.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Searches;

namespace FenvoRo
{
	/// <summary>
	/// Code-behind for the popup. Every database write uses SearchResult.SelectedValue as the user
	/// name or activity and Session["ID"] as the exam key.
	/// </summary>
	public class ExamUsersPopup : UMSPage
    {
        /// <summary>
        /// Exam window values copied from the session keys "ExamDate", "ExamStarttime" and
        /// "ExamEndtime". Page_Load clears them on each request, so they only hold values inside
        /// the handler that fills them.
        /// </summary>
        private string ExamDate;
        private string ExamStartTime;
        private string ExamEndTime;

        public ExamUsersPopup()
            : base(true)
        {
            // Page_Load runs through this subscription.
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // If the session keys are missing, these empty strings are what CheckForExamOnUsers
            // receives later in the same request.
            ExamDate = "";
            ExamStartTime = "";
            ExamEndTime = "";

            if (!Page.IsPostBack)
            {
                // Read before the login check. It is only dereferenced after that check has
                // passed.
                UserVariables objUserVariables = (UserVariables)Session["UserVariables"];

                if (Session["UserName"] == null)
                {
                    // Stores the current path before transferring to the login page, so the login
                    // flow can come back here. A logged-in request clears it below.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }

                // Only employees may use the popup. Any other user type is sent to the error page
                // with message 23.
                if (objUserVariables.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    // The redirect is called with endResponse false, so CompleteRequest ends the
                    // pipeline and the return stops the rest of Page_Load.
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // The exam feature must be licensed for the current site, looked up by
                // Session["WebSiteID"]. If it is not, the user gets error message 6.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                ChangeLangauge();
            }

            // Runs on postbacks too, so the search box keeps focus after every button click.
            SearchField.Focus();
        }

        /// <summary>
        /// Sets button visibility and captions for the current mode. Only the value "activity" in
        /// Session["ActionType"] selects activity mode, and anything else, including a missing key,
        /// selects user mode.
        /// </summary>
        private void ChangeLangauge()
        {
            if (Session["ActionType"] != null && Session["ActionType"].ToString() == "activity")
            {
                SearchUserButton.Visible = false;
                SearchActivityButton.Visible = true;
                AddButton.Text = Global_asax.GetTranslationText("add_course");
                SearchHeaderLbl.Text = Global_asax.GetTranslationText("course");
            }
            else
            {
                SearchUserButton.Visible = true;
                SearchActivityButton.Visible = false;
                AddButton.Text = Global_asax.GetTranslationText("add_user");
                SearchHeaderLbl.Text = Global_asax.GetTranslationText("user");
            }

            SearchResultHedaerLbl.Text = Global_asax.GetTranslationText("search_results");
            SearchUserButton.Text = "Søg bruger";
            SearchActivityButton.Text = Global_asax.GetTranslationText("search");
            btnActivityCancel.Text = Global_asax.GetTranslationText("cancel");
            btnStudentCancel.Text = Global_asax.GetTranslationText("cancel");
        }

        protected async void AddButton_Click(object sender, EventArgs e)
        {
            // Stops with a notification when nothing is selected in the list box. A null exception
            // is passed, so only the message is logged.
            if (string.IsNullOrEmpty(SearchResult.SelectedValue))
            {
                Exception ex = null;
                doErrorHandling("Nothing selected", "Please select an item", Global_asax.userManagement.GetActualAsyncMethodName("AddButton_Click"), ref ex);
                return;
            }

            string LastTempUserName;
            AddResultLbl.Text = "";

            // The window is read only when all three keys exist. If they exist but any is empty,
            // the click is dropped silently with no message. If any key is missing, the empty
            // strings set in Page_Load are used.
            if (Session["ExamDate"] != null & Session["ExamStarttime"] != null & Session["ExamEndtime"] != null)
            {
                ExamDate = Convert.ToString(Session["ExamDate"]);
                ExamStartTime = Convert.ToString(Session["ExamStarttime"]);
                ExamEndTime = Convert.ToString(Session["ExamEndtime"]);
                if (string.IsNullOrEmpty(ExamDate) || string.IsNullOrEmpty(ExamStartTime) || string.IsNullOrEmpty(ExamEndTime))
                {
                    return;
                }
            }

            // Returns the rows for the selection, each with a UserName and an attachedType. The
            // same list later decides between inserting directly and opening the notification.
            var ExamsUsersFound = await Global_asax.CheckForExamOnUsers(Convert.ToInt32(Session["ID"]), ExamDate, ExamStartTime, ExamEndTime, SearchResult.SelectedValue.Replace("'", "''"), Convert.ToString(Session["ActionType"]));

            // Make sure the Label controls are empty.
            lblCanBeMoved.Text = "";
            lblCantBeMoved.Text = "";

            LastTempUserName = "";
            // Only a change of UserName from the previous row adds a name, so repeats are
            // collapsed only when they sit next to each other. For rows (a,0), (a,1), (b,1),
            // lblCantBeMoved gets "a<br />" and lblCanBeMoved gets "b<br />", and a's second row
            // is ignored.
            foreach (Global_asax.ExamsUsersFound objExamsUsersFound in ExamsUsersFound)
            {
                if (LastTempUserName != objExamsUsersFound.UserName)
                {
                    LastTempUserName = objExamsUsersFound.UserName;

                    // attachedType 0 puts the name in the cannot-be-moved label; any other value
                    // puts it in the can-be-moved label.
                    if (objExamsUsersFound.attachedType == 0)
                    {
                        lblCantBeMoved.Text = lblCantBeMoved.Text + objExamsUsersFound.UserName + "<br />";
                    }
                    else
                    {
                        lblCanBeMoved.Text = lblCanBeMoved.Text + objExamsUsersFound.UserName + "<br />";
                    }
                }
            }

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                string localSQLCommandText;
                if (Session["ActionType"] != null && Session["ActionType"].ToString() == "activity")
                {
                    // Any returned row blocks the direct insert. The list is kept in the session
                    // because btnMoveUserActivity_Click and btnDontMoveUserActivity_Click run on
                    // later postbacks and read it back.
                    if (ExamsUsersFound.Count > 0)
                    {
                        Session["ExamsUsersFound"] = ExamsUsersFound;

                        RadActivity.Show();

                        return;
                    }

                    localSQLCommandText = "INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID,Activity) VALUES (@ID, @SearchText)";

                    try
                    {
                        SqlCommand localCommand = new SqlCommand(localSQLCommandText, localSQLDBConnection);

                        // The selected value is sent as a parameter here, not in the quote-doubled
                        // form passed to CheckForExamOnUsers.
                        localCommand.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                        localCommand.Parameters.AddWithValue("ID", Session["ID"]);

                        await localCommand.ExecuteNonQueryAsync();
                    }
                    catch (Exception ex)
                    {
                        doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("AddButton_Click"), ref ex);
                        return;
                    }

                    AddResultLbl.Text = SearchResult.SelectedValue + " er tilføjet";
                }
                else
                {
                    // The user-mode counterpart: rows returned are saved for btnMoveStudent_Click
                    // and shown through radShowInformation instead of RadActivity.
                    if (ExamsUsersFound.Count > 0)
                    {
                        Session["ExamsUsersFound"] = ExamsUsersFound;

                        radShowInformation.Show();

                        return;
                    }

                    localSQLCommandText = "INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID,UserName) VALUES (@ID, @SearchText)";

                    try
                    {
                        SqlCommand localCommand = new SqlCommand(localSQLCommandText, localSQLDBConnection);

                        localCommand.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                        localCommand.Parameters.AddWithValue("ID", Session["ID"]);

                        await localCommand.ExecuteNonQueryAsync();
                    }
                    catch (Exception ex)
                    {
                        doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("AddButton_Click"), ref ex);
                        return;
                    }

                    AddResultLbl.Text = SearchResult.SelectedValue + " er tilføjet";
                }
            }
        }

        /// <summary>
        /// Fills the list box with students first and then guest users that match the search text.
        /// Each entry's value is the user name and its text is "username-fullname".
        /// </summary>
        protected async void SearchUserButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            SearchResult.Items.Clear();

            var Students = await Global_asax.Search.GetStudents(UserVariablesObject, SearchField.Text, false, false);

            foreach (Student StudentItem in Students)
            {
                ListItem NewItem = new ListItem
                {
                    Value = StudentItem.Username,
                    Text = StudentItem.Username + "-" + StudentItem.Fullname,
                    Selected = false
                };

                SearchResult.Items.Add(NewItem);
            }

            var GuestUsers = await Global_asax.Search.GetGuestUsers(UserVariablesObject, SearchField.Text, false, false);

            foreach (Searches.GuestUser GuestItem in GuestUsers)
            {
                ListItem NewItem = new ListItem
                {
                    Value = GuestItem.Username,
                    Text = GuestItem.Username + "-" + GuestItem.Fullname,
                    Selected = false
                };

                SearchResult.Items.Add(NewItem);
            }
        }

        /// <summary>
        /// Fills the list box with the matching activities that have at least one student of user
        /// type 1, showing the distinct student count in brackets.
        /// </summary>
        protected async void SearchActivityButton_Click(object sender, EventArgs e)
        {
            UserVariables localUserVariables = (UserVariables)Session["UserVariables"];
            SearchResult.Items.Clear();

            IEnumerable<ActivityType> localActivities = await Global_asax.Search.GetActivities(localUserVariables, SearchField.Text, false, false);

            // With no activities, no UNION lines would be built, and removing six characters from
            // an empty builder would throw. The early return leaves the list box empty instead.
            if (localActivities.Count() == 0)
            {
                return;
            }

            StringBuilder SQL = new StringBuilder();
            List<string> ActivityValues = new List<string>();

            foreach (ActivityType localActivity in localActivities)
            {
                // The index is the list length before the two adds, so it runs 0, 2, 4, … and
                // lines up with the step-2 parameter loop below. Two activities produce
                // @Login0/@DisplayName0 and @Login2/@DisplayName2.
                int ValueIndex = ActivityValues.Count;
                SQL.AppendLine("Union Select @Login" + ValueIndex + " As Login, @DisplayName" + ValueIndex + " As DISPLAYNAME");
                ActivityValues.Add(localActivity.Activity);
                ActivityValues.Add(localActivity.Fullname);
            }

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                // Every line starts with "Union ", and Remove(0, 6) strips that word from the
                // first line only, leaving a valid union of parameter rows. The left join followed
                // by numberofstudents > 0 drops activities with no counted students. The rest come
                // back sorted by DISPLAYNAME.
                string sqlQuery = string.Format(@"
select Activities.*, Counters.numberofstudents As studentcount
From (
{0}
) As Activities
Left Join (
	Select Count(Distinct StudieNr) As numberofstudents, Aktivitet
	From students
	Where
    UserTypes_ID = 1
	Group By Aktivitet
) As Counters On Activities.LOGIN = Counters.Aktivitet
Where
Counters.numberofstudents > 0
Order By DISPLAYNAME
", SQL.Remove(0, 6));

                try
                {
                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, localSQLDBConnection))
                    {
                        // i steps by two through the flat list. Even positions hold the activity
                        // and odd positions hold its full name, matching the parameter names
                        // generated above.
                        for (int i = 0; i < ActivityValues.Count; i += 2)
                        {
                            sqlCmd.Parameters.AddWithValue("Login" + i, ActivityValues[i]);
                            sqlCmd.Parameters.AddWithValue("DisplayName" + i, ActivityValues[i + 1]);
                        }

                        using (SqlDataReader SQLReader = await sqlCmd.ExecuteReaderAsync())
                        {
                            while (SQLReader.Read())
                            {
                                ListItem NewItem = new ListItem
                                {
                                    Value = Convert.ToString(SQLReader["LOGIN"])
                                };

                                // The name is shown only when it differs from the activity key.
                                // LOGIN "X1", DISPLAYNAME "Math" and count 12 give "X1-Math (12)",
                                // while LOGIN and DISPLAYNAME both "X1" give "X1 (12)".
                                if (SQLReader["LOGIN"].ToString() == SQLReader["DISPLAYNAME"].ToString())
                                {
                                    NewItem.Text = Convert.ToString(SQLReader["LOGIN"]);
                                }
                                else
                                {
                                    NewItem.Text = SQLReader["LOGIN"].ToString() + "-" + SQLReader["DISPLAYNAME"].ToString();
                                }

                                NewItem.Text = NewItem.Text + " (" + SQLReader["studentcount"].ToString() + ")";
                                
                                NewItem.Selected = false;

                                SearchResult.Items.Add(NewItem);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("SearchActivityButton_Click"), ref ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Logs to the application event log and then shows the message in a Telerik notification.
        /// Title and content must both be non-empty or an ArgumentNullException is thrown before
        /// anything is logged.
        /// </summary>
        private void doErrorHandling(string title, string content, string method, ref Exception ex)
        {
            if (string.IsNullOrEmpty(title) | string.IsNullOrEmpty(content))
            {
                throw new ArgumentNullException("Title or Content is empty.");
            }

            if (ex != null)
            {
                // The exception message is appended right after the content with no separator.
                Global_asax.objEventLog.WriteEntry("(" + method + ") " + content + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            else
            {
                Global_asax.objEventLog.WriteEntry("(" + method + ") " + content, System.Diagnostics.EventLogEntryType.Error);
            }

            RadNotification radErrorHandling;

            try
            {
                // Uses the master page's notification when the lookup succeeds. If the lookup
                // throws, a centred fading notification is created and added to form1 for this
                // request.
                radErrorHandling = (RadNotification)Master.FindControl("RadErrorHandling");
            }
            catch (Exception)
            {
                radErrorHandling = new RadNotification
                {
                    Position = NotificationPosition.Center,
                    ID = "RadErrorHandling",
                    Animation = NotificationAnimation.Fade,
                    AnimationDuration = 20,
                    EnableShadow = true,
                    EnableRoundedCorners = false,
                    VisibleOnPageLoad = false
                };

                form1.Controls.Add(radErrorHandling);
            }

            radErrorHandling.Title = title;
            radErrorHandling.Show(content);
        }

        /// <summary>
        /// Handles the move choice from the user-mode notification. It passes the rows that
        /// AddButton_Click saved in the session, together with the exam ID and the selection, to
        /// Global_asax.MoveStudent.
        /// </summary>
        protected async void btnMoveStudent_Click(object sender, EventArgs e)
        {
            List<Global_asax.ExamsUsersFound> ExamsUsersFound = (List<Global_asax.ExamsUsersFound>)Session["ExamsUsersFound"];

            try
            {
                // Any exception from the move shows the error notification and returns, so the
                // success text below appears only after MoveStudent completes.
                await Global_asax.MoveStudent(Convert.ToInt32(Session["ID"]), ExamsUsersFound, SearchResult.SelectedValue.Replace("'", "''"));
            }
            catch (Exception ex)
            {
                doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("btnMoveStudent_Click"), ref ex);
                return;
            }

            AddResultLbl.Text = SearchResult.SelectedValue + " er blevet flyttet";
        }

        /// <summary>
        /// Activity-mode counterpart of btnMoveStudent_Click. It hands the saved rows to
        /// Global_asax.MoveActivity.
        /// </summary>
        protected async void btnMoveUserActivity_Click(object sender, EventArgs e)
        {
            List<Global_asax.ExamsUsersFound> ExamsUsersFound = (List<Global_asax.ExamsUsersFound>)Session["ExamsUsersFound"];

            try
            {
                await Global_asax.MoveActivity(Convert.ToInt32(Session["ID"]), ExamsUsersFound, SearchResult.SelectedValue.Replace("'", "''"));
            }
            catch (Exception ex)
            {
                doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("btnMoveUserActivity_Click"), ref ex);
                return;
            }

            AddResultLbl.Text = SearchResult.SelectedValue + " er blevet flyttet";
        }

        /// <summary>
        /// Inserts the selected activity for the exam even though conflicting rows were found. The
        /// saved row list is not used here.
        /// </summary>
        protected async void btnAllowActivity_Click(object sender, EventArgs e)
        {
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                string localSQLCommandText = "INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity) VALUES (@ID, @SearchText)";
                SqlCommand localCommand = new SqlCommand(localSQLCommandText, localSQLDBConnection);

                localCommand.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                localCommand.Parameters.AddWithValue("ID", Session["ID"]);

                await localCommand.ExecuteNonQueryAsync();
            }

            AddResultLbl.Text = SearchResult.SelectedValue + " er blevet tilføjet";
        }

        /// <summary>
        /// Inserts the selected user as a manual participant despite the reported rows. It is the
        /// same single INSERT that AddButton_Click runs when no rows are found.
        /// </summary>
        protected async void BtnAllowStudent_Click(object sender, EventArgs e)
        {
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                string localSQLCommandText = "INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName) VALUES (@ID, @SearchText)";
                SqlCommand localCommand = new SqlCommand(localSQLCommandText, localSQLDBConnection);

                localCommand.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                localCommand.Parameters.AddWithValue("ID", Session["ID"]);

                await localCommand.ExecuteNonQueryAsync();
            }

            AddResultLbl.Text = SearchResult.SelectedValue + " er blevet tilføjet";
        }

        /// <summary>
        /// Inserts the selected activity and records each reported user as excluded from it. It
        /// repeats the selection and session-window checks of AddButton_Click and re-runs
        /// CheckForExamOnUsers instead of reading the saved list.
        /// </summary>
        protected async void btnDontMoveUserActivity_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(SearchResult.SelectedValue))
            {
                Exception ex = null;
                doErrorHandling("Nothing selected", "Please select an item", Global_asax.userManagement.GetActualAsyncMethodName("btnDontMoveUserActivity_Click"), ref ex);
                return;
            }

            string LastTempUserName;

            AddResultLbl.Text = "";

            if (Session["ExamDate"] != null & Session["ExamStarttime"] != null & Session["ExamEndtime"] != null)
            {
                ExamDate = Convert.ToString(Session["ExamDate"]);
                ExamStartTime = Convert.ToString(Session["ExamStarttime"]);
                ExamEndTime = Convert.ToString(Session["ExamEndtime"]);
                if (string.IsNullOrEmpty(ExamDate) || string.IsNullOrEmpty(ExamStartTime) || string.IsNullOrEmpty(ExamEndTime))
                {
                    return;
                }
            }

            var ExamsUsersFound = await Global_asax.CheckForExamOnUsers(
                                     Convert.ToInt32(Session["ID"]),
                                     ExamDate,
                                     ExamStartTime,
                                     ExamEndTime,
                                     SearchResult.SelectedValue.Replace("'", "''"),
                                     Convert.ToString(Session["ActionType"])
                                 );

            try
            {
                // The activity insert and the exclusion inserts run as one batch. This lets
                // SCOPE_IDENTITY pick up the new activity row's key in @InserterID for every
                // following insert.
                string SQLStr = @"
Declare @InserterID As Int = 0

INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity)
VALUES
(@ID, @SearchText)

Set @InserterID = (Select Convert(int, SCOPE_IDENTITY()) As ID)
";

                LastTempUserName = "";
                string SQLInsertStr = "";
                List<string> ExcludedUserNames = new List<string>();
                // Uses the same adjacent-duplicate rule as AddButton_Click. Each new name gets a
                // parameter numbered by its position in ExcludedUserNames, so rows a, a, b give
                // @UserName0 = a and @UserName1 = b. With no rows, only the activity is inserted.
                foreach (Global_asax.ExamsUsersFound objExamsUsersFound in ExamsUsersFound)
                {
                    if (LastTempUserName != objExamsUsersFound.UserName)
                    {
                        SQLInsertStr += @"
Insert Into Exams_ManualActivities_ExcludedParticipants (Exams_Monitored_ManualActivities_ID, UserName)
VALUES
(@InserterID, @UserName" + ExcludedUserNames.Count + @")
";
                        ExcludedUserNames.Add(objExamsUsersFound.UserName);
                        LastTempUserName = objExamsUsersFound.UserName;
                    }
                }

                SQLStr = SQLStr + SQLInsertStr;

                using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                {
                    SqlCommand localCommand = new SqlCommand(SQLStr, localSQLDBConnection);

                    localCommand.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                    localCommand.Parameters.AddWithValue("ID", Session["ID"]);

                    // The parameter numbers must match the @UserName suffixes built into the batch
                    // text above.
                    for (int i = 0; i < ExcludedUserNames.Count; i++)
                    {
                        localCommand.Parameters.AddWithValue("UserName" + i, ExcludedUserNames[i]);
                    }

                    await localCommand.ExecuteNonQueryAsync();
                }
            }
            catch (Exception ex)
            {
                doErrorHandling("Could not connect", "an error has occurred when connection to SQL", Global_asax.userManagement.GetActualAsyncMethodName("btnDontMoveUserActivity_Click"), ref ex);
                return;
            }

            AddResultLbl.Text = SearchResult.SelectedValue + " er tilføjet";
        }

        // Control declarations
        // auto-generated

        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        /// <summary>
        /// Host form that receives the fallback notification created in doErrorHandling.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager radScriptManager;
        protected System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;
        protected System.Web.UI.WebControls.Label SearchHeaderLbl;
        protected System.Web.UI.WebControls.TextBox SearchField;
        protected System.Web.UI.WebControls.Button SearchUserButton;
        protected System.Web.UI.WebControls.Button SearchActivityButton;
        protected System.Web.UI.WebControls.Label SearchResultHedaerLbl;
        /// <summary>
        /// The selected value is the user name or activity key used by every add and move handler.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox SearchResult;
        protected System.Web.UI.WebControls.GridView ResultGridView;
        protected System.Web.UI.WebControls.Label AddResultLbl;
        protected System.Web.UI.WebControls.Button AddButton;
        /// <summary>
        /// Shown by AddButton_Click in user mode when rows are returned. It holds the move, allow
        /// and cancel buttons.
        /// </summary>
        protected Telerik.Web.UI.RadNotification radShowInformation;
        protected Label ActiveOnExamsIDs;
        protected Button BtnAllowStudent;
        protected Button btnMoveStudent;
        protected Button btnStudentCancel;
        /// <summary>
        /// Shown by AddButton_Click in activity mode when rows are returned. It holds the move,
        /// allow, don't-move and cancel buttons.
        /// </summary>
        protected Telerik.Web.UI.RadNotification RadActivity;
        /// <summary>
        /// Filled with one name per line by AddButton_Click for rows whose attachedType is 0.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblCantBeMoved;
        /// <summary>
        /// Filled by AddButton_Click for rows whose attachedType is non-zero.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblCanBeMoved;
        protected System.Web.UI.WebControls.Button btnAllowActivity;
        protected System.Web.UI.WebControls.Button btnMoveUserActivity;
        protected System.Web.UI.WebControls.Button btnDontMoveUserActivity;
        protected System.Web.UI.WebControls.Button btnActivityCancel;
    }
}
