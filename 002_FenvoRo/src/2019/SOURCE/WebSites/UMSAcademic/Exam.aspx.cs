/*
 * Drives an exam administration page. On the first request it checks the login and the licence,
 * translates the labels and fills the year and group filter lists. On every request it builds two
 * accordions: one of exams managed here (manual exams first, then exams taken over from an admin
 * server) and one of announced exams not yet taken over. Filter values travel in an
 * ExamsFilterOptions object from the dropdowns, date picker and checkbox into the three Populate
 * methods, which fill the pane lists and the count labels. Button handlers act on the selected
 * pane's ID and store the affected Exams_Monitored ID in Session["ID"] before opening the edit
 * iframe or the yes/no dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Exam;
using UserManagement;

namespace FenvoRo
{
    /// <summary>
    /// Page class whose protected control fields are filled in by the page framework from the
    /// markup controls with matching IDs. Each data method opens its own connection through
    /// Global_asax.userManagement, so no connection is shared between methods.
    /// </summary>
    public class Exam : UMSPage
    {
        /// <summary>
        /// Labels for the page heading, the three exam counters and their captions.
        /// AdminExamCountLbl and NonAdminExamCountLbl must hold integer text, because Page_Load and
        /// btnApplyFilter_Click parse both with Convert.ToInt16 to compute the total.
        /// </summary>
        protected Label module_header;
        protected Label welcome_text;
        protected Label ExamInfoHeader;
        protected Label TotalExamCountHeader;
        protected Label TotalExamCountLbl;
        protected Label AdminExamCountHeader;
        protected Label AdminExamCountLbl;
        protected Label NonAdminExamCountHeader;
        protected Label NonAdminExamCountLbl;
        protected ScriptManager ToolkitScriptManager1;
        protected HtmlGenericControl Wrapper;
        protected HtmlGenericControl LeftSideDiv;
        protected HtmlGenericControl LeftContentDiv;
        protected Label lblFilterHeadline;
        /// <summary>
        /// Filter inputs read by Page_Load and btnApplyFilter_Click. The first item of both
        /// dropdowns is the placeholder "Intet valgt", and its text is compared literally to mean
        /// that no filter is set.
        /// </summary>
        protected DropDownList ddlYear;
        protected DropDownList ddlSchoolName;
        protected Telerik.Web.UI.RadDatePicker radDatePicker;
        protected CheckBox chkShowOld;
        protected Button btnApplyFilter;
        protected Label AdminListHeader;
        /// <summary>
        /// Each popup here is a hidden trigger Button, a Panel with the dialog content and a
        /// ModalPopupExtender whose Show() call opens it from server code. This one reports that no
        /// exam pane is selected.
        /// </summary>
        protected Button NoneSelectedButton;
        protected Panel NoneSelectedPopup;
        protected Label NoneSelectedHeaderLbl;
        protected Label NoneSelectedTextLbl;
        protected Button NoneConfirm_Close;
        protected ModalPopupExtender NoneSelectedDialog;
        /// <summary>
        /// Confirmation dialog used for deletion. DeleteButton_Click fills its texts and stores the
        /// ID, and btnPopupYes_Click carries out the change.
        /// </summary>
        protected Button YesNoPopupButton;
        protected Panel YesNoPopupPanel;
        protected Label lblYesNoPopupHeader;
        protected Label lblYesNoPopupText;
        protected Button btnPopupYes;
        protected Button btnPopupNo;
        protected ModalPopupExtender YesNoPopup;
        protected Button ShowWaitPopup;
        protected Panel WaitPopup;
        protected Label WaitTextLbl;
        protected ModalPopupExtender WaitPopupDialog;
        /// <summary>
        /// Copy options dialog opened by CopyButton_Click. Its two checkboxes decide whether
        /// CopyExam also copies the exam's files and its participants and activities.
        /// </summary>
        protected Button ShowCopySelectPopup;
        protected Panel ShowCopyPanel;
        protected Label lblHeadLineForSelectCopy;
        protected CheckBox chkFiles;
        protected CheckBox chkStudents;
        protected Button btnCopyExamWithOptions;
        protected ModalPopupExtender ShowCopySelectDialog;
        /// <summary>
        /// Dialog hosting an iframe. The create, copy, transfer and edit handlers point the
        /// iframe's src at the popup page with an action query value, then show this dialog.
        /// </summary>
        protected Button ShowEditExamButton;
        protected Panel EditExamPopup;
        protected HtmlIframe iframe_holder_EditExam;
        protected ModalPopupExtender EditExamPopupDialog;
        protected Button ShowCreateExamButton;
        protected Panel CreateExamPopup;
        protected HtmlIframe iframe_holder_CreateExam;
        protected ModalPopupExtender CreateExamPopupDialog;
        protected UpdateProgress updateProgress;
        protected UpdatePanel upSelectedChangedAndLoad;
        /// <summary>
        /// Button whose click handler renders the detail block inside the selected admin pane.
        /// </summary>
        protected Button btnSelectedIndexChanged;
        /// <summary>
        /// Accordion of managed exams. Each pane's ID is the Exams_Monitored ID as text, which the
        /// button handlers convert back with Convert.ToInt32.
        /// </summary>
        protected Accordion AdminExamPaneHolder;
        protected HtmlGenericControl NoAdminFoundDiv;
        protected Label NonAdminListHeader;
        /// <summary>
        /// Accordion of announced exams that are not yet managed. Pane IDs are the exam ID, a
        /// vertical bar, then the admin server ID; TransferButton_Click splits them at the bar.
        /// </summary>
        protected Accordion NonAdminExamPaneHolder;
        protected HtmlGenericControl NoNonAdminFoundDiv;
        protected HtmlGenericControl RightSideDiv;
        protected HtmlGenericControl FunctionPanelHeaderDiv;
        protected Label FunctionPanelHeaderLbl;
        protected HtmlGenericControl RightSideContentDiv;
        protected HtmlGenericControl FunctionPanel;
        protected HtmlGenericControl AddExamButtonDiv;
        protected Telerik.Web.UI.RadToolTip AddExamFunctionButtonLblToolTip;
        protected Label AddExamFunctionButtonLbl;
        protected HtmlGenericControl EditExamButtonDiv;
        protected Telerik.Web.UI.RadToolTip EditExamFunctionButtonLblToolTip;
        protected Label EditExamFunctionButtonLbl;
        protected HtmlGenericControl CopyExamButtonDiv;
        protected Telerik.Web.UI.RadToolTip CopyExamFunctionButtonLblToolTip;
        protected Label CopyExamFunctionButtonLbl;
        protected HtmlGenericControl TransferExamButtonDiv;
        protected Telerik.Web.UI.RadToolTip TransferExamFunctionButtonLblToolTip;
        protected Label TransferExamFunctionButtonLbl;
        protected HtmlGenericControl ExportToCSVexam;
        protected Telerik.Web.UI.RadToolTip ExportToCsvFunctionButtonLblRadToolTip;
        protected Label ExportToCsvFunctionButtonLbl;
        protected HtmlGenericControl DeleteExamButtonDiv;
        protected Telerik.Web.UI.RadToolTip DeleteExamFunctionButtonLblToolTip;
        protected Label DeleteExamFunctionButtonLbl;
        /// <summary>
        /// Function buttons wired to the click handlers of the same names further down.
        /// </summary>
        protected Button EditButton;
        protected Button TransferButton;
        protected Button CopyButton;
        protected Button CreateManualButton;
        protected Button ExportToCsv;
        protected Button DeleteButton;

        /// <summary>
        /// The Load subscription made here is what makes Page_Load run on each request; without it
        /// the accordions and counters would stay empty.
        /// </summary>
        public Exam() : base(true)
        {
            Load += Page_Load;
        }

        /// <summary>
        /// Runs on every request. Only the first GET checks session, licence and language and fills
        /// the dropdowns, because on a postback the dropdown items are restored from view state.
        /// The accordions are rebuilt every time, since panes added in code are not kept across
        /// postbacks.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // The user context is stored in session at login. When it is missing, the current
                // path is saved in Session["FromHTTP"] and the browser is sent to the login page.
                // Redirect with false plus CompleteRequest ends the request without the
                // ThreadAbortException that a plain Redirect raises.
                var varUserVariables = (UserVariables) Session["UserVariables"];
                if (varUserVariables == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return; // Redirect to login
                }
                else
                {
                    Session["FromHTTP"] = "";
                }

                // Order matters here. LicensCheck and ChangeLanguage read session data set at
                // login, and both dropdowns must be filled before the filter below reads
                // SelectedItem, which would be null on an empty list.
                LicensCheck(varUserVariables);
                ChangeLanguage();
                await GetYearItems();
                await GetSchoolGroups();
            }

            // Made visible on every request. PopulateAdminExams or PopulateNonAdminExams hide it
            // again when no admin server is registered or the Exams table is absent.
            TransferExamButtonDiv.Visible = true;

            // home_button is looked up on the master page by ID. FindControl returns null when the
            // master has no such control, which would make this line throw.
            Master.FindControl("home_button").Visible = true;

            // Builds the same filter as btnApplyFilter_Click from the current control values. On a
            // filter postback the posted values are already loaded here, so the lists reflect the
            // new choices even before that handler runs.
            var examsFilterOptions = new ExamsFilterOptions();
            if (ddlYear.SelectedItem.Text != "Intet valgt")
            {
                examsFilterOptions.SelectedYear = ddlYear.SelectedItem.Text;
            }

            if (ddlSchoolName.SelectedItem.Text != "Intet valgt")
            {
                examsFilterOptions.SelectedExamsEditorGroupID = Convert.ToInt32(ddlSchoolName.SelectedItem.Value);

                // The "Uden tilknytning" item carries value -1, but -1 is ExamsFilterOptions'
                // default meaning "no group chosen", so it is remapped to -2. Example: a group
                // item with value 7 gives 7, the ungrouped item gives -2, and the placeholder
                // leaves -1.
                if (Convert.ToDouble(ddlSchoolName.SelectedItem.Value) == -1)
                {
                    examsFilterOptions.SelectedExamsEditorGroupID = -2;
                }
            }

            // SelectedDate is null when no date is picked, which leaves the date condition out of
            // the manual-exam query.
            examsFilterOptions.selectedDate = radDatePicker.SelectedDate;
            examsFilterOptions.showOldExams = chkShowOld.Checked;
            // Order matters: PopulateManualAdminExams overwrites AdminExamCountLbl with its own
            // count, and PopulateAdminExams then adds its count to that text. Reversing them would
            // drop the transferred exams from the counter. Example: 3 manual and 2 transferred
            // exams give 3, then 5.
            await PopulateManualAdminExams(examsFilterOptions);
            await PopulateAdminExams(examsFilterOptions);
            await PopulateNonAdminExams(examsFilterOptions);

            // Both labels are parsed as Int16, so each value and their sum must stay within 32767.
            // NonAdminExamCountLbl keeps its previous text when PopulateNonAdminExams returns
            // early, so that text must also parse as a number.
            TotalExamCountLbl.Text = (Convert.ToInt16(AdminExamCountLbl.Text) + Convert.ToInt16(NonAdminExamCountLbl.Text)).ToString();
        }

        /// <summary>
        /// This method checks whether the studies has the right license in order to use this page.
        /// If the studies do not have license the user gets redirected to the ErrorMessage.aspx to inform them of missing license
        /// </summary>
        /// <param name="UserVariablesObject">Object containing the WebSiteID that we need in order to check if this studies has license</param>
        private void LicensCheck(UserVariables UserVariablesObject)
        {
            //Check if the studies have license for the exam module
            if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamLicense)
            {
                //If the studies do not have license for exams, set error message and redirects to ErrorMessage.aspx where the userfriendly error message is shown
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // Redirects without aborting the thread, then skips the rest of the pipeline. The
                // return leaves only this method, and Page_Load carries on with the statements
                // after the call.
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            //Check if the studies have edit rights for any exams. If not, the error message will be shown and the user is redirected to the ErrorMessage.aspx
            if (UserVariablesObject.ExamEditorGroups.Count == 0)
            {
                // A second error code is stored when the user's ExamEditorGroups list is empty,
                // followed by the same redirect pattern.
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
        }

        /// <summary>
        /// Fills the year filter with the distinct exam years, newest first, after the "Intet
        /// valgt" placeholder. Exams is included only when Global_asax.ExamsTableExists, so the
        /// query still runs where only Exams_Monitored exists.
        /// </summary>
        private async Task GetYearItems()
        {
            ddlYear.Items.Clear();
            ddlYear.Items.Add("Intet valgt");
            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // IsNull maps a NULL year to the empty-string value that the outer Where then
                // removes, so exams without a date add no item. UNION already merges duplicates
                // across the two tables, and Distinct covers the single-table case.
                var sqlStr = @"
Select Distinct IsNull(year, '') As Year
From (
    " + (Global_asax.ExamsTableExists ? @"
    Select YEAR(ExamDate) AS Year From Exams
    union
" : "") + @"
	Select YEAR(ExamDate) AS Year From Exams_Monitored
)
As TempTable
Where
Year <> ''
Order By Year Desc
";
                using (var SQLcmd = new SqlCommand(sqlStr, LocalSQLDBConnection))
                {
                    using (var dr = await SQLcmd.ExecuteReaderAsync())
                    {
                        while (dr.Read())
                        {
                            // Each year becomes both text and value of the item. The filter later
                            // reads SelectedItem.Text and compares it with YEAR(ExamDate) through
                            // the @SelectedYear parameter.
                            ddlYear.Items.Add(dr["year"].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the cababilities for the current user and populates the SchoolGroups dropdown
        /// </summary>
        public async Task GetSchoolGroups()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            //Add Unselected
            ddlSchoolName.Items.Clear();
            // The placeholder must stay first and keep its exact text, because the filter code
            // detects "no group" by comparing SelectedItem.Text with it.
            ddlSchoolName.Items.Add("Intet valgt");

            using (var localSqlDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // Only checks whether any settings row has no editor group. If one exists, an
                // entry with value -1 is offered so those ungrouped exams can be chosen in the
                // filter.
                string sqlStr = @"
Select Top 1 1
From Exams_Monitored_Settings
Where
(Exams_Monitored_Settings.ExamEditor_Groups_ID Is Null)
";
                using (var sqlCmd = new SqlCommand(sqlStr, localSqlDBConnection))
                {
                    using (var dr = await sqlCmd.ExecuteReaderAsync())
                    {
                        if (dr.HasRows)
                        {
                            var addItem = new ListItem
                            {
                                Text = "Uden tilknytning",
                                Value = (-1).ToString()
                            };
                            ddlSchoolName.Items.Add(addItem);
                        }
                    }
                }
            }

            // Lists only the site's editor groups whose GroupName appears in the user's AD group
            // names. Array.IndexOf uses default string equality, so this match is case-sensitive.
            foreach (ExamEditorGroup DB_ExamEditorGroup in Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamEditorGroups)
            {
                if (Array.IndexOf(UserVariablesObject.ADGroups, DB_ExamEditorGroup.GroupName) >= 0)
                {
                    var item = new ListItem
                    {
                        Value = DB_ExamEditorGroup.ID.ToString(),
                        Text = DB_ExamEditorGroup.Description
                    };
                    ddlSchoolName.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds both accordions with the chosen filter. Page_Load has already filled them
        /// during this same postback, so the panes are cleared first; without the two Clear calls
        /// every exam would appear twice.
        /// </summary>
        protected async void btnApplyFilter_Click(object sender, EventArgs e)
        {
            var examsFilterOptions = new ExamsFilterOptions();
            if (ddlYear.SelectedItem.Text != "Intet valgt")
            {
                examsFilterOptions.SelectedYear = ddlYear.SelectedItem.Text;
            }

            if (ddlSchoolName.SelectedItem.Text != "Intet valgt")
            {
                examsFilterOptions.SelectedExamsEditorGroupID = Convert.ToInt32(ddlSchoolName.SelectedItem.Value);

                if (Convert.ToDouble(ddlSchoolName.SelectedItem.Value) == -1)
                {
                    examsFilterOptions.SelectedExamsEditorGroupID = -2;
                }
            }

            examsFilterOptions.selectedDate = radDatePicker.SelectedDate;
            examsFilterOptions.showOldExams = chkShowOld.Checked;
            AdminExamPaneHolder.Panes.Clear();
            NonAdminExamPaneHolder.Panes.Clear();
            await PopulateManualAdminExams(examsFilterOptions);
            await PopulateAdminExams(examsFilterOptions);
            await PopulateNonAdminExams(examsFilterOptions);

            TotalExamCountLbl.Text = (Convert.ToInt16(AdminExamCountLbl.Text) + Convert.ToInt16(NonAdminExamCountLbl.Text)).ToString();
        }

        /// <summary>
        /// Runs from the copy options dialog: copies the selected managed exam and opens the edit
        /// iframe on the new copy. The pane ID is the Exams_Monitored ID, while CopyExam finds the
        /// source by Exam_ID. For manual exams these are equal, because creation sets Exam_ID = ID.
        /// </summary>
        protected async void btnCopyExamWithOptions_Click(object sender, EventArgs e)
        {
            if (AdminExamPaneHolder.SelectedIndex == -1)
            {
                NoneSelectedDialog.Show();
                return;
            }

            if (!String.IsNullOrWhiteSpace(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID))
            {
                // The iframe source is set before the dialog is shown so it loads the create view.
                // Session["ID"] receives the new row's ID returned by CopyExam.
                iframe_holder_EditExam.Attributes["src"] = "../popups/Exam.aspx?action=create";
                Session["ID"] = await CopyExam(Convert.ToInt32(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID), chkFiles.Checked, chkStudents.Checked);
                EditExamPopupDialog.Show();
            }
            else
            {
                NoneSelectedDialog.Show();
            }
        }
 
        /// <summary>
        /// Does nothing: declining the confirmation leaves the data and Session["ID"] unchanged.
        /// </summary>
        protected void btnPopupNo_Click(object sender, EventArgs e) { }
        /// <summary>
        /// Acts on the exam ID that DeleteButton_Click placed in Session["ID"]; the unboxing cast
        /// throws if that entry is missing. An exam with any AD group block flagged InADGroup =
        /// 'True' only gets MarkedForDeletion set in its settings, which removes it from both admin
        /// Populate queries. An exam with no such block is deleted outright.
        /// </summary>
        protected async void btnPopupYes_Click(object sender, EventArgs e)
        {
            int Exams_Monitored_ID = (int)Session["ID"];
            SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync();
            try
            {

                #region "ADGroups reader"
                string sqlStr;
                sqlStr = @"
Select Exams_ADGroupsBlock.ID
From Exams_ADGroupsBlock
Join Exams_Monitored On Exams_Monitored.ID = Exams_ADGroupsBlock.Exams_Monitored_ID
Where
(InADGroup = 'True')
And (Exams_Monitored.ID = @ExamMonitoredID)
";
                SqlCommand sqlCmd = new SqlCommand(sqlStr, localSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("ExamMonitoredID", Exams_Monitored_ID);
                // The reader is used only for HasRows. It must be closed before the second command
                // runs on the same connection, because a connection allows one open reader unless
                // multiple active result sets are enabled.
                SqlDataReader ADGroupsBlocks_reader = await sqlCmd.ExecuteReaderAsync();
                if (ADGroupsBlocks_reader.HasRows)
                {
                    sqlStr = string.Format("UPDATE Exams_Monitored_Settings SET MarkedForDeletion = 'True' where Exams_Monitored_ID = {0}", Exams_Monitored_ID);
                }
                else // Delete
                {
                    sqlStr = string.Format("DELETE FROM Exams_Monitored WHERE ID = {0}", Exams_Monitored_ID);
                }
                ADGroupsBlocks_reader.Close();
                #endregion
                sqlCmd = new SqlCommand(sqlStr, localSQLDBConnection);
                await sqlCmd.ExecuteNonQueryAsync();

                // After the update or delete, the browser is sent to the exam start page and the
                // pipeline is cut short.
                Response.Redirect("/Exam/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

            }
            finally
            {
                // The connection is opened outside a using block, so this finally is what releases
                // it when either query throws.
                if (localSQLDBConnection != null) localSQLDBConnection.Dispose();
            }
        }

        /// <summary>
        /// Determines what happens when an exam is selected in the list of exams
        /// 1. Check if an exam is selected, if not, nothing happens
        /// 2. Display information about the individual exam, such as who created the exam, what activity it is etc.
        /// 3. Populates the exam user list with the exam's users
        /// </summary>
        protected async void btnSelectedIndexChanged_Click(object sender, EventArgs e)
        {
            //Check if an exam is selected, if not, exit the event
            if (AdminExamPaneHolder.SelectedIndex == -1)
            {
                return;
            }

            Session["ExamDate"] = "";
            // The pane ID is passed as a string parameter, and SQL Server converts it when
            // comparing with the integer ID column.
            string selectedID = AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID;
            var Content = new HtmlGenericControl();
            var SelectionDataset = new DataSet();

            //Display information about the individual exam, such as who created the exam, what activity it is etc.
            using (var localSqlDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                var examAutomatic = "";
                // The automatic-exam half of the union is appended only when the Exams table
                // exists, so the statement stays valid without it. Automatic rows take their date,
                // times and texts from the joined Exams row instead of Exams_Monitored.
                if (Global_asax.ExamsTableExists)
                {
                    examAutomatic = @"
Union

--Automatic Exams
Select Top 1 Exams_Monitored.ID
, Exams.ExamDate, Exams.StartTime
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams.EndTime) As time) As realEndTime
, Exams.RoomDescription, Exams.EventName, Exams.EvaluationFormShortDescription
From Exams
Join Exams_Monitored On (Exams.Exam_ID = Exams_Monitored.Exam_ID) And (Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID)
Where
(Exams_Monitored.ID = @ExamsMonitoredID)
";
                }
                // Select * over the union returns at most one manual row and one automatic row for
                // the ID, and only the first row is used. realEndTime adds ExtendEndTime minutes
                // to the end time: EndTime 12:00 with ExtendEndTime 30 gives 12:30.
                var sqlCmd = new SqlCommand($@"
Select *
From (
--Manual Exams
Select ID
, Exams_Monitored.ExamDate, Exams_Monitored.StartTime
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams_Monitored.EndTime) As time) As realEndTime
, RoomDescription, EventName, EvaluationFormShortDescription
From Exams_Monitored
where
(ExamsAdminServers_ID Is Null)
And (Exams_Monitored.ID = @ExamsMonitoredID)

{examAutomatic}
) As TempTable
", localSqlDBConnection);
                sqlCmd.Parameters.AddWithValue("ExamsMonitoredID", selectedID);

                var adapter = new SqlDataAdapter(sqlCmd);
                adapter.Fill(SelectionDataset);
            }

            // With no matching row nothing is added to the pane, so an ID that no longer exists
            // leaves the pane body empty.
            if (SelectionDataset.Tables[0].Rows.Count > 0)
            {
                TimeSpan examStartTime = (TimeSpan)SelectionDataset.Tables[0].Rows[0]["StartTime"];
                TimeSpan realEndTime = (TimeSpan)SelectionDataset.Tables[0].Rows[0]["realEndTime"];
                var NumberOfUsers = 0;

                // Three strings: the short date, then the start and the extended end as two-digit
                // hours and minutes. A 9:05 start and a 12:30 end give "09:05" and "12:30", which
                // MakeContent prints as a date followed by start-end.
                string[] examStartAndEndTime =
                {
                    (Convert.ToDateTime(SelectionDataset.Tables[0].Rows[0]["ExamDate"])).Date.ToShortDateString(),
                    examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                    realEndTime.Hours.ToString("D2") + ":" + realEndTime.Minutes.ToString("D2")
                };
                string ExamsRooms = SelectionDataset.Tables[0].Rows[0]["RoomDescription"].ToString();
                Content.InnerHtml = await MakeContent(examStartAndEndTime, Convert.ToString(SelectionDataset.Tables[0].Rows[0]["EvaluationFormShortDescription"]), ExamsRooms, Convert.ToInt32(selectedID));

                // RefreshUserListUserList returns a tuple whose second item is the participant
                // list control. It is styled and given a fixed ID before being placed under the
                // detail table.
                var returnTuple = await Global_asax.RefreshUserListUserList(Convert.ToInt32(selectedID));
                returnTuple.Item2.CssClass = "popup_textbox";
                returnTuple.Item2.Attributes.Add("Style","border:1px solid silver; width:100%; max-height:200px;min-height:200px; overflow:auto;");
                returnTuple.Item2.ID = "ExamUsersListBox";

                // MakeContent leaves a <NumberOfUsers> token in the participant-count cell, and
                // this line replaces it with the local counter.
                Content.InnerHtml = Content.InnerHtml.Replace("<NumberOfUsers>", NumberOfUsers.ToString());
                // The detail HTML goes in before the list control, so the list renders below the
                // table in the selected pane's content area.
                AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ContentContainer.Controls.Add(Content);
                AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ContentContainer.Controls.Add(returnTuple.Item2);
            }
        }
        
        /// <summary>
        /// Labels that have translation keys go through Global_asax.GetTranslationText. Four texts
        /// without keys are chosen here by the user's language, and English is the fallback for any
        /// language the switch does not list. Both Norwegian variants share the same texts.
        /// </summary>
        private void ChangeLanguage()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            module_header.Text = Global_asax.GetTranslationText("exam_handling");
            welcome_text.Text = Global_asax.GetTranslationText("exam_management");
            ExamInfoHeader.Text = Global_asax.GetTranslationText("exam_info");
            TotalExamCountHeader.Text = Global_asax.GetTranslationText("total_number");
            AdminExamCountHeader.Text = Global_asax.GetTranslationText("managed");
            NonAdminExamCountHeader.Text = Global_asax.GetTranslationText("announced");
            AdminListHeader.Text = Global_asax.GetTranslationText("exams_handled_by_ums");
            NonAdminListHeader.Text = Global_asax.GetTranslationText("announced_exams_not_handled_by_ums");
            NonAdminExamPaneHolder.ToolTip = Global_asax.GetTranslationText("click_to_expand");
            EditExamFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("edit_exam");
            AddExamFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("create_manual_exam");
            TransferExamFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("transfer_exam");
            DeleteExamFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("remove_exam");
            NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("nothing_selected");
            NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("no_exam_is_selected");
            NoneConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            NoAdminFoundDiv.InnerText = Global_asax.GetTranslationText("nothing_found");
            NoNonAdminFoundDiv.InnerText = Global_asax.GetTranslationText("no_announced_exams");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");

            var FunctionPanelHeaderLblText = "Your functions";
            var ExportToCsvFunctionButtonLblText = "Export exam to CSV";
            var CopyExamFunctionButtonLblText = "Copy exam";
            var btnApplyFilterText = "Apply";

            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case LanguageCodes.Danish:
                    FunctionPanelHeaderLblText = "Dine funktioner";
                    btnApplyFilterText = "Anvend";
                    ExportToCsvFunctionButtonLblText = "Eksporter eksamen til CSV";
                    CopyExamFunctionButtonLblText = "Kopier eksamen";
                    break;
                case LanguageCodes.German:
                    FunctionPanelHeaderLblText = "Ihre Funktionen";
                    btnApplyFilterText = "Anwenden";
                    ExportToCsvFunctionButtonLblText = "Prüfung als CSV exportieren";
                    CopyExamFunctionButtonLblText = "Prüfung kopieren";
                    break;
                case LanguageCodes.Norwegian_Nynorsk:
                case LanguageCodes.Norwegian_Bokmal:
                    FunctionPanelHeaderLblText = "Dine funksjoner";
                    btnApplyFilterText = "Søke";
                    ExportToCsvFunctionButtonLblText = "Eksporter eksamen til CSV";
                    CopyExamFunctionButtonLblText = "Kopier eksamen";
                    break;
                case LanguageCodes.Faroese:
                    FunctionPanelHeaderLblText = "Tínar funktiónir";
                    btnApplyFilterText = "Søkja";
                    ExportToCsvFunctionButtonLblText = "Útflyt royndina til CSV";
                    CopyExamFunctionButtonLblText = "Avrita próvtøku";
                    break;
            }

            FunctionPanelHeaderLbl.Text = FunctionPanelHeaderLblText;
            ExportToCsvFunctionButtonLbl.ToolTip = ExportToCsvFunctionButtonLblText;
            CopyExamFunctionButtonLbl.ToolTip = CopyExamFunctionButtonLblText;
            this.btnApplyFilter.Text = btnApplyFilterText;
        }

        /// <summary>
        /// Only opens the copy options dialog. The copy itself runs in btnCopyExamWithOptions_Click
        /// after the user picks the options.
        /// </summary>
        protected void CopyButton_Click(object sender, EventArgs e)
        {
            ShowCopySelectDialog.Show();
        }

        /// <summary>
        /// Copies a monitored exam and its settings row in one SQL batch, optionally with its
        /// manual participants, activities and exclusions, and optionally with the files in its
        /// share folder. Returns the new Exams_Monitored ID.
        /// </summary>
        private async Task<int> CopyExam(int Exam_ID, bool CopyFiles, bool CopyStudents)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The batch first deletes rows with no admin server and no event name, such as the
            // blank rows CreateManualButton_Click inserts. It then copies the descriptive columns
            // of the row whose Exam_ID matches and writes the new identity into Exam_ID as well.
            // Date and time columns are not copied, and PopulateManualAdminExams skips rows whose
            // EndTime is null, so the copy stays unlisted until those columns are filled.
            var SQLStr = String.Format(@"
Delete Exams_Monitored WHERE ExamsAdminServers_ID Is Null AND EventName Is Null

insert into Exams_Monitored (EventName, RoomDescription, EvaluationFormShortDescription)
select EventName, RoomDescription, EvaluationFormShortDescription
from Exams_Monitored
where exam_id = @ExamID

Declare @ID int = SCOPE_IDENTITY()

Update Exams_Monitored Set Exam_ID = @ID Where (ID = @ID)

INSERT INTO Exams_Monitored_Settings (Exams_Monitored_ID, ActivitiesWebMergeListsID, Exams_InternetAccessGroups_ID, Exams_SharedFolders_ID, Exams_HomeDrives_ID, Exams_Printers_Settings_ID, RemovePermissions, ExamEditor_Groups_ID, MarkedForDeletion)
Select @ID, ActivitiesWebMergeListsID, Exams_InternetAccessGroups_ID, Exams_SharedFolders_ID, Exams_HomeDrives_ID, Exams_Printers_Settings_ID, RemovePermissions, ExamEditor_Groups_ID, MarkedForDeletion From Exams_Monitored_Settings where Exams_Monitored_ID = {0}
", Exam_ID);

            // Appends three inserts to the same batch, reusing @ID and the @ExamID parameter:
            // manual usernames, manual activities, and the excluded usernames of those activities.
            if (CopyStudents)
            {
                SQLStr += @"
Insert Into Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName)
Select @ID, UserName
From Exams_Monitored_ManualParticipants
where
(Exams_Monitored_ID = @ExamID)

Insert Into Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity)
Select @ID, Activity
From Exams_Monitored_ManualActivities
where
(Exams_Monitored_ID = @ExamID)

Declare @Exams_Monitored_ManualActivities_ID int = SCOPE_IDENTITY()

Insert Into Exams_ManualActivities_ExcludedParticipants (Exams_Monitored_ManualActivities_ID, Username)
Select @Exams_Monitored_ManualActivities_ID, Username
From Exams_ManualActivities_ExcludedParticipants
Join Exams_Monitored_ManualActivities On (Exams_Monitored_ManualActivities.ID = Exams_ManualActivities_ExcludedParticipants.Exams_Monitored_ManualActivities_ID)
Where
(Exams_Monitored_id = @ExamID)
";
            }
            // The final SELECT is the batch's only result set, because the inserts before it
            // produce row counts rather than rows. The reader's first row therefore carries the
            // new ID.
            SQLStr += "\r\n" + "SELECT @ID As ID";

            var return_ID = -1;
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {

                var sqlCmd = new SqlCommand(SQLStr, localSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("ExamID", Exam_ID);

                var SQLReader = (DbDataReader)await sqlCmd.ExecuteReaderAsync();
                SQLReader.Read();
                return_ID = Convert.ToInt32(SQLReader["ID"]);
                SQLReader.Close();
            }

            // Files are copied only when the site has an exam domain account configured. The copy
            // runs under that account with a NewCredentials logon, which applies the credentials
            // to network access such as the UNC share.
            if (CopyFiles)
            {
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username != null)
                {
                    //Get domain account information for the user account responsible for the exam
                    var impUser = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username;
                    var impPass = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Password;
                    var impDomain = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Domain;

                    var impersonation = new ImpersonateUser(impUser, impPass, impDomain, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
                    if (impersonation != null)
                    {
                        // Folders are named ExamUNC followed by the exam ID and a backslash, so
                        // ExamUNC must end with a separator. Exam 12's folder is ExamUNC plus
                        // "12\".
                        if (Directory.Exists(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Exam_ID.ToString() + "\\"))
                        {
                            var dirInfo = new DirectoryInfo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Exam_ID.ToString() + "\\");
                            var files = dirInfo.GetFiles();

                            if (!Directory.Exists(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + return_ID.ToString() + "\\"))
                            {
                                Directory.CreateDirectory(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + return_ID.ToString() + "\\");
                            }

                            //Copy the files from the original exam to the new exam
                            foreach (FileInfo file in files)
                            {
                                // Only top-level files are copied, not subfolders. FileInfo.CopyTo
                                // without the overwrite flag throws if a file of that name already
                                // exists in the new folder.
                                file.CopyTo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + return_ID.ToString() + "\\" + file.Name);
                            }

                        }
                        impersonation.Dispose();
                    }
                }
            }

            return return_ID;
        }


        /// <summary>
        /// Creates an empty manual exam and opens it in the edit iframe in create mode. The batch
        /// deletes earlier rows that never got an event name, inserts a blank row, copies its
        /// identity into Exam_ID and creates a default settings row. It returns the ID, which goes
        /// to Session["ID"]. A row still lacking an EventName is never listed and is removed by the
        /// next create or copy.
        /// </summary>
        protected async void CreateManualButton_Click(object sender, EventArgs e)
        {
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                var sqlCmd = new SqlCommand(@"
Delete Exams_Monitored WHERE ExamsAdminServers_ID Is Null AND EventName Is Null

INSERT INTO Exams_Monitored (Exam_ID) VALUES (Null)

Declare @ID int = Convert(int, SCOPE_IDENTITY())

Update Exams_Monitored Set Exam_ID = @ID Where (ID = @ID)

INSERT INTO Exams_Monitored_Settings (Exams_Monitored_ID) Select @ID

SELECT @ID As ID
", localSQLDBConnection);
                var SQLReader = (DbDataReader)await sqlCmd.ExecuteReaderAsync();
                SQLReader.Read();
                // The unboxing cast works because @ID is declared int in the batch; returning any
                // other SQL type would make it throw.
                Session["ID"] = (int)SQLReader["ID"];
                SQLReader.Close();
            }

            iframe_holder_EditExam.Attributes["src"] = "../popups/Exam.aspx?action=create";
            EditExamPopupDialog.Show();
        }

        /// <summary>
        /// First step of deletion: records the selected pane's ID in Session["ID"] and asks for
        /// confirmation. Nothing changes in the database until btnPopupYes_Click runs.
        /// </summary>
        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            if (AdminExamPaneHolder.SelectedIndex == -1)
            {
                NoneSelectedDialog.Show();
                return;
            }

            // A pane with a blank ID is treated the same as no selection.
            if (!String.IsNullOrWhiteSpace(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID))
            {
                lblYesNoPopupHeader.Text = "Er du sikker?";
                lblYesNoPopupText.Text = "Du er ved at slette en eksamen, er du helt sikker?<br>Husk at tage backup af filer.";
                Session["ID"] = Convert.ToInt32(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID);
                YesNoPopup.Show();
            }
            else
            {
                NoneSelectedDialog.Show();
            }
        }

        /// <summary>
        /// Opens the selected managed exam in the edit iframe with action=edit and passes its
        /// Exams_Monitored ID through Session["ID"].
        /// </summary>
        protected void EditButton_Click(object sender, EventArgs e)
        {
            if (AdminExamPaneHolder.SelectedIndex == -1)
            {
                NoneSelectedDialog.Show();
                return;
            }

            if (!String.IsNullOrWhiteSpace(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID))
            {
                iframe_holder_EditExam.Attributes["src"] = "../popups/Exam.aspx?action=edit";
                Session["ID"] = Convert.ToInt32(AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID);
                EditExamPopupDialog.Show();
            }
            else
            {
                NoneSelectedDialog.Show();
            }
        }

        /// <summary>
        /// Sends the participant list of the selected managed exam as a CSV download; MakeCSVFil
        /// writes the response and ends the request itself.
        /// </summary>
        protected async void ExportToCsv_Click(object sender, EventArgs e)
        {
            if (AdminExamPaneHolder.SelectedIndex == -1)
            {
                NoneSelectedDialog.Show();
                return;
            }

            string selectedID = AdminExamPaneHolder.Panes[AdminExamPaneHolder.SelectedIndex].ID;
            if (!String.IsNullOrEmpty(selectedID))
            {
                await MakeCSVFil(Convert.ToInt32(selectedID));
            }
            else
            {
                NoneSelectedDialog.Show();
            }
        }

        /// <summary>
        /// Summarises the files in the exam's share folder as "&lt;count&gt; filer - &lt;size&gt;".
        /// Three files give "3 filer - " followed by the text Global_asax.calculateFilesSize makes
        /// from their summed byte length. ID 0 returns an empty string; a missing domain account, a
        /// missing folder or an empty folder all return "Ingen filer uploaded".
        /// </summary>
        private string fillFiles(int Exams_Monitored_id)
        {
            if (Exams_Monitored_id == 0) return "";

            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            Int32 size = 0;
            Int32 fileCount = 0;
            string sizestr = "";

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username == null)
            {
                return ("Ingen filer uploaded");
            }

            //Get domain account information for the user account responsible for the exam
            string impUser = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username;
            string impPass = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Password;
            string impDomain = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Domain;

            // Folder access runs under the site's exam domain account. The using block disposes
            // the impersonation on every path out of the block, including exceptions.
            using (ImpersonateUser impersonation = new ImpersonateUser(impUser, impPass, impDomain, ELDANOR.Common.Impersonation.LogonType.NewCredentials))
            {
                if (impersonation != null)
                {
                    if (Directory.Exists(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Exams_Monitored_id.ToString() + "\\"))
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Exams_Monitored_id.ToString() + "\\");
                        FileInfo[] files = directoryInfo.GetFiles();

                        foreach (FileInfo file in files)
                        {
                            // File lengths are added into an Int32 total, one per top-level file;
                            // files in subfolders are not counted.
                            size = size + ((int)file.Length);
                            fileCount++;
                        }
                        sizestr = Global_asax.calculateFilesSize(size);
                    }
                    impersonation.Dispose();
                }
            }
            //Prepare return string
            if (fileCount > 0)
            {
                return fileCount.ToString() + " filer - " + sizestr;
            }
            return ("Ingen filer uploaded");
        }

        /// <summary>
        /// Builds the HTML detail table shown inside an opened managed-exam pane. It covers times,
        /// evaluation form, rooms, a participant-count token, rules, internet access, network
        /// drive, home drive, printer, file summary, share path and owning editor group. Captions
        /// come from GetTranslationText where a key exists, and the option descriptions come from a
        /// separate settings query.
        /// </summary>
        private async Task<string> MakeContent(string[] examStartAndEndTime, string EvaluationFormShortDescription, string ExamsRooms, int Exams_Monitored_id)
        {
            var content = new StringBuilder();
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            string fileCount = fillFiles(Exams_Monitored_id);
            
            content.Append(@"<table style='width:560px; margin-left:20px;'>");
            content.Append(@"<tr>");

            // The caller in this file always passes three strings (date, start, end), so this
            // branch prints the date with the time range. The else branch prints only the time
            // range.
            if (examStartAndEndTime.Length > 1)
            {
                content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("times") + "</td>");
                content.Append("<td style='white-space:nowrap;'>");
                content.Append(examStartAndEndTime[0] + " " + examStartAndEndTime[1] + "-" + examStartAndEndTime[2] + "<br>");
                content.Append("</td>");
            }
            else
            {
                content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("time") + "</td>");
                content.Append("<td style='white-space:nowrap;'>" + examStartAndEndTime[1] + "-" + examStartAndEndTime[2] + "</td>");
            }
            content.Append(@"<td style='width:100%;'></td>");
            content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("exam_form") + "</td>");
            content.Append("<td style='white-space:nowrap; min-width:200px;vertical-align:Top;'>" + EvaluationFormShortDescription + "</td>");
            content.Append("</tr>");
            content.Append("<tr>");

            // A non-empty room text gets the plural caption and a trailing line break; an empty
            // one gets the singular caption and an empty cell.
            if (!String.IsNullOrWhiteSpace(ExamsRooms))
            {
                content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("rooms") + "</td>");
                content.Append("<td>");
                content.Append(ExamsRooms + "<br>");
                content.Append("</td>");
            }
            else
            {
                content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("room") + "</td>");
                content.Append("<td>" + ExamsRooms + "</td>");
            }
            content.Append(@"<td></td>");
            content.Append("<td style='vertical-align:Top;'>" + Global_asax.GetTranslationText("number_of_participants") + "</td>");
            content.Append("<td style='vertical-align:Top;'><NumberOfUsers></td>");
            content.Append("</tr>");

            var selectionsDetails = new DataSet();
            // This connection call passes "UMS Web" to Connect2SQLServerNoErrorHandlingAsync,
            // unlike the other calls in this class.
            using (var conn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The inner join on Exams_Monitored_Settings means an exam without a settings row
                // returns no row, and the Rows[0] reads below would then throw.
                // CreateManualButton_Click and TransferExam insert that row together with the
                // exam. Left joins with ISNULL turn each unset option into an empty string.
                var sqlCmd = new SqlCommand(@"
SELECT
ISNULL(Exams_HomeDrives.Description, '') As HomeDrive,
ISNULL(ActivitiesWebMergeLists.Description,'') AS ExamRules,
ISNULL(Exams_InternetAccessGroups.Description,'') AS ExamInterNetAccess,
ISNULL(Exams_SharedFolders.Description,'') AS ExamFolder,
ISNULL(Exams_Printers_Settings.Description,'') AS ExamPrinter,
ISNULL(ExamEditor_Groups.Description,'') AS EditorGroup

FROM Exams_Monitored
Join Exams_Monitored_Settings ON Exams_Monitored.ID = Exams_Monitored_Settings.Exams_Monitored_ID

Left Join ExamEditor_Groups On ExamEditor_Groups.ID = Exams_Monitored_Settings.ExamEditor_Groups_ID
Left Join Exams_SharedFolders ON Exams_Monitored_Settings.Exams_SharedFolders_ID = Exams_SharedFolders.ID
Left Join ActivitiesWebMergeLists ON Exams_Monitored_Settings.ActivitiesWebMergeListsID = ActivitiesWebMergeLists.ID
Left Join Exams_InternetAccessGroups ON Exams_Monitored_Settings.Exams_InternetAccessGroups_ID = Exams_InternetAccessGroups.ID
Left Join Exams_HomeDrives ON Exams_Monitored_Settings.Exams_HomeDrives_ID = Exams_HomeDrives.ID
Left Join Exams_Printers_Settings ON Exams_Monitored_Settings.Exams_Printers_Settings_ID = Exams_Printers_Settings.ID

WHERE
(Exams_Monitored.ID = @ExamMonitoredID)
", conn);
                sqlCmd.Parameters.AddWithValue("ExamMonitoredID", Exams_Monitored_id);
                var adapter = new SqlDataAdapter(sqlCmd);
                adapter.Fill(selectionsDetails);
            }

            content.Append("<tr><td colspan='5'>&nbsp;</td></tr>");
            content.Append("<tr>");
            content.Append("<td>" + Global_asax.GetTranslationText("rules") + "</td>");
            // Each option shows its description or a fallback: "Ingen" for rules, network drive,
            // home drive and printer, and "Fuld adgang" when no internet access group is set.
            if (selectionsDetails.Tables[0].Rows[0]["ExamRules"].ToString() != "")
            {
                content.Append("<td>" + selectionsDetails.Tables[0].Rows[0]["ExamRules"].ToString() + "</td>");
            }
            else
            {
                content.Append(@"<td min-width:150px;>Ingen</td>");
            }
            content.Append(@"<td style='width:100%;'></td>");
            content.Append("<td style='white-space:nowrap;'>" + Global_asax.GetTranslationText("internet_access") + "</td>");
            if (selectionsDetails.Tables[0].Rows[0]["ExamInterNetAccess"].ToString() != "")
            {
                content.Append("<td min-width:150px;>" + selectionsDetails.Tables[0].Rows[0]["ExamInterNetAccess"].ToString() + "</td>");
            }
            else
            {
                content.Append("<td min-width:150px;>Fuld adgang</td>");
            }
            content.Append("</tr>");
            content.Append("<tr>");
            content.Append("<td>" + Global_asax.GetTranslationText("network_drive") + "</td>");
            if (selectionsDetails.Tables[0].Rows[0]["ExamFolder"].ToString() != "")
            {
                content.Append("<td>" + selectionsDetails.Tables[0].Rows[0]["ExamFolder"].ToString() + "</td>");
            }
            else
            {
                content.Append(@"<td min-width:150px;>Ingen</td>");
            }
            content.Append(@"<td style='width:100%;'></td>");
            content.Append("<td min-width:200px;>" + Global_asax.GetTranslationText("home_drive") + "</td>");
            if (selectionsDetails.Tables[0].Rows[0]["HomeDrive"].ToString() != "")
            {
                content.Append("<td>" + selectionsDetails.Tables[0].Rows[0]["HomeDrive"].ToString() + "</td>");
            }
            else
            {
                content.Append("<td>Ingen</td>");
            }
            content.Append("</tr>");
            content.Append("<tr>");
            content.Append("<td>Printer: </td>");
            if (selectionsDetails.Tables[0].Rows[0]["ExamPrinter"].ToString() != "")
            {
                content.Append("<td>" + selectionsDetails.Tables[0].Rows[0]["ExamPrinter"].ToString() + "</td>");
            }
            else
            {
                content.Append(@"<td min-width:150px;>Ingen</td>");
            }
            content.Append(@"<td style='width:100%;'></td>");
            content.Append("<td>Fil(er): </td>");
            content.Append("<td>" + fileCount + "</td>");
            content.Append("</tr>");
            content.Append("<tr>");
            content.Append(@"<td></td>");
            content.Append(@"<td min-width:150px;></td>");
            content.Append(@"<td style='width:100%;'></td>");
            content.Append("<td>Filsti: </td>");
            content.Append(@"<td><a href='file:///" + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + "Participants\\" + Exams_Monitored_id + @"' target='_blank' title='Klik for at vise eksamensdrev...'>" + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + @"Participants\" + Exams_Monitored_id + @"</a></td>");
            content.Append("</tr>");
            // EditorGroup is an empty string when the exam has no editor group, so only the
            // caption text remains on this row.
            content.Append(@"<tr><td colspan='5'>Oprettet på " + selectionsDetails.Tables[0].Rows[0]["EditorGroup"] + @"</td></tr>");
            content.Append(@"<tr><td colspan='5'>&nbsp;</td></tr>");
            content.Append(@"<tr><td colspan='5'>" + Global_asax.GetTranslationText("list_of_participants") + @"</td></tr>");
            content.Append(@"<tr><td colspan='5'>");
            content.Append("</div>");
            content.Append("</td></tr>");

            content.Append(@"<tr><td colspan='5'>&nbsp;</td></tr>");
            content.Append("</table>");
            return content.ToString();
        }

        /// <summary>
        /// Exports the exam's participants as semicolon-separated text with a header row and one
        /// line per participant. It sends the text as an attachment and ends the request so no page
        /// markup follows the file.
        /// </summary>
        private async Task MakeCSVFil(int examsID)
        {
            var EventName = "";
            var outputString = "UserName;FullName;EventName;ExamDate;StartTime;EndTime;Activity\r\n";
            using (var localSqldbConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // The batch first copies the exam's identifying row into #ActiveExams_IDS, using
                // the manual columns plus the Exams-based row when that table exists. If nothing
                // matched it returns no result set, leaving a header-only file. The final query
                // unions participants linked through Exams_Participants, manually added usernames,
                // and members of manually added activities minus their excluded usernames, and
                // sorts the result by UserName.
                var sqlCmd = new SqlCommand($@"
DECLARE @ExamID AS Int = {examsID}

Set NoCount On

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveExams_IDS')))
    Drop Table #ActiveExams_IDS

--Make table with active exams
Select *
Into #ActiveExams_IDS
From (
--Manual Exams
Select ID, ExamsAdminServers_ID, Exams_Monitored.EventName, Exams_Monitored.ExamDate, Exams_Monitored.StartTime, Exams_Monitored.EndTime
From Exams_Monitored
Where
ID = @ExamID

{(Global_asax.ExamsTableExists ? @"
Union

--Automatic Exams
Select Exams_Monitored.ID, Exams_Monitored.ExamsAdminServers_ID, Exams.EventName, Exams_Monitored.ExamDate, Exams_Monitored.StartTime, Exams_Monitored.EndTime
From Exams
Join Exams_Monitored On (Exams.Exam_ID = Exams_Monitored.Exam_ID) And (Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID)
Where
Exams_Monitored.ID = @ExamID
" : "")}
) As TempTable

If (@@ROWCOUNT = 0)
	Return

Select Distinct *
From (
--User attached from administrative system
Select Distinct Students.STUDIENR As UserName, Students.FullName, #ActiveExams_IDS.EventName, #ActiveExams_IDS.ExamDate, #ActiveExams_IDS.StartTime, #ActiveExams_IDS.EndTime, Null As Activity
From Students
Join Exams_Participants On (Students.CPR = Exams_Participants.SSN)
Join #ActiveExams_IDS On (Exams_Participants.Exam_ID = #ActiveExams_IDS.ID) And (Exams_Participants.ExamsAdminServers_ID = #ActiveExams_IDS.ExamsAdminServers_ID)
Where
(students.UserTypes_ID = 1)
And (#ActiveExams_IDS.ID = @ExamID)

UNION

---User manually attached
Select distinct Exams_Monitored_ManualParticipants.UserName As UserName, Students.FullName, #ActiveExams_IDS.EventName, #ActiveExams_IDS.ExamDate, #ActiveExams_IDS.StartTime, #ActiveExams_IDS.EndTime, Null As Activity
From Exams_Monitored_ManualParticipants
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualParticipants.Exams_Monitored_ID)
Join students On (students.STUDIENR = Exams_Monitored_ManualParticipants.UserName)
where
(#ActiveExams_IDS.ID = @ExamID)

UNION

--Activity manually attached and user on activity
Select Distinct Students.STUDIENR As UserName, Students.FullName, #ActiveExams_IDS.EventName, #ActiveExams_IDS.ExamDate, #ActiveExams_IDS.StartTime, #ActiveExams_IDS.EndTime, Exams_Monitored_ManualActivities.Activity
From Exams_Monitored_ManualActivities
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualActivities.Exams_Monitored_ID)
Join students On (students.AKTIVITET = Exams_Monitored_ManualActivities.Activity)
where
(students.UserTypes_ID = 1)
And (#ActiveExams_IDS.ID = @ExamID)
--Remove Manually excluded users
And (Students.STUDIENR Not In (
Select Username
From Exams_ManualActivities_ExcludedParticipants
Where
(Exams_ManualActivities_ExcludedParticipants.Exams_Monitored_ManualActivities_ID = Exams_Monitored_ManualActivities.ID)
))

) As TempTable

Order By UserName
", localSqldbConnection);

                var SQLReader = await sqlCmd.ExecuteReaderAsync();
                while (SQLReader.Read())
                {
                    // EventName keeps the value of the last row read and later names the
                    // downloaded file.
                    EventName = Convert.ToString(SQLReader["EventName"]);
                    outputString = Convert.ToString(outputString + SQLReader["UserName"].ToString() + ";");
                    outputString = Convert.ToString(outputString + SQLReader["FullName"].ToString() + ";");
                    outputString = Convert.ToString(outputString + SQLReader["EventName"].ToString() + ";");
                    // Each line follows the header's column order, with the date in short-date
                    // form. Activity is empty when NULL, so a manually added user's line ends with
                    // a semicolon and nothing after it.
                    outputString = outputString + Convert.ToDateTime(SQLReader["ExamDate"]).ToShortDateString().ToString() + ";";
                    outputString = outputString + SQLReader["StartTime"].ToString() + ";";
                    outputString = outputString + SQLReader["EndTime"].ToString() + ";";
                    outputString = Convert.ToString(outputString + ((SQLReader["Activity"] == DBNull.Value) ? "" : SQLReader["Activity"].ToString()));
                    outputString += "\r\n";
                }
                SQLReader.Close();
            }

            #region Make an Excel csv
            // The file name is the URL-encoded event name plus ".csv", or "Exam.csv" when no row
            // was read.
            Response.ContentType = "application/CSV";
            Response.ContentEncoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(EventName))
            {
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(EventName) + ".csv");
            }
            else
            {
                Response.AppendHeader("Content-Disposition", "attachment; filename=Exam.csv");
            }
            // The text is HTML-decoded and passed through Global_asax.ConvertStringToUtf8Bom
            // before being written.
            Response.Write(Global_asax.ConvertStringToUtf8Bom(HttpUtility.HtmlDecode(outputString)));

            // Flush sends the file, SuppressContent drops the page markup that would otherwise be
            // rendered after it, and CompleteRequest skips the remaining pipeline stages.
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
            #endregion

        }

        /// <summary>
        /// This method creates the On Exam header for the actual exam list.
        /// </summary>
        /// <param name="StartAndEndTime">
        /// This variable contains Array's consisting of the date, starttime and endtime, which we need for correctly displaying the exam.
        /// </param>
        /// <param name="Eventname">
        /// This variable contains the name of the exam.
        /// </param>
        /// <param name="EditorDescription">
        /// This variable contains the description of the person that created the exam.
        /// </param>
        /// <returns>
        /// The method returns the HTML that shows the information about an exam in our exam list
        /// </returns>
        private string MakeHeader(string[][] StartAndEndTime, string Eventname, string EditorDescription, bool isManual)
        {
            //Create the exam headerline
            string strExtraRow;

            // The cells use only the first entry of StartAndEndTime, so the array must hold at
            // least one entry or this throws. {"d", "09:00", "12:30"} with event "Exam A" gives
            // the cells d, "09:00 - 12:30" and Exam A, and EditorDescription fills a fourth cell.
            if (isManual)
            {
                strExtraRow = Convert.ToString(@"<td style='width:75px;text-align:left;'>" + StartAndEndTime[0][0] + "</td><td style='width:75px;text-align:left;'>" + StartAndEndTime[0][1] + " - " + StartAndEndTime[0][2] + "</td>" + @"<td style='width:220px;'>" + Eventname + "</td>");
            }
            else
            {
                strExtraRow = Convert.ToString(@"<td style='width:75px;text-align:left;'>" + StartAndEndTime[0][0] + "</td><td style='width:75px;text-align:left;'>" + StartAndEndTime[0][1] + " - " + StartAndEndTime[0][2] + "</td>" + @"<td style='width:220px;'>" + Eventname + "</td>");
            }
            // The header div carries the ExamLineHeader class and the translated click_to_expand
            // text as its tooltip.
            return @"<div class='ExamLineHeader' title = '" + Global_asax.GetTranslationText("click_to_expand") + @"'><table style='position:relative;top:5px;'><tr>" +
               strExtraRow +
               @"<td style='width:220px;'>" + EditorDescription + @"</td></tr></table></div>";
        }

        /// <summary>
        /// This method populates and make all the content in the admin Exam List
        /// </summary>
        /// <param name="examsFilterOptions"></param>
        private async Task PopulateAdminExams(ExamsFilterOptions examsFilterOptions = null)
        {
            string sqlStr = "";
            var AdminCount = 0;
            int OldID = 0;
            string EditorGroupsIDs = "";
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            // A null filter is replaced by the defaults: no year, no group, no date, old exams
            // shown.
            if (examsFilterOptions == null)
            {
                examsFilterOptions = new ExamsFilterOptions();
            }

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // With no admin server registered there are no transferred or announced exams. The
                // non-admin list, its empty notice and the transfer button are hidden, and the
                // method returns, leaving AdminExamCountLbl as PopulateManualAdminExams set it.
                sqlStr = @"select Top 1 ExamsAdminServers_ID from ExamsAdminServers";
                var reader = await new SqlCommand(sqlStr, LocalSQLDBConnection).ExecuteReaderAsync();
                if (reader.HasRows)
                {
                    //We can have Exams that are only announced so we need to show the label and the exams
                    NonAdminListHeader.Visible = true;
                    NonAdminExamPaneHolder.Visible = true;
                }
                else
                {
                    //If we don't have any non-admin servers we hide all non-admin related controls
                    NonAdminListHeader.Visible = false;
                    NonAdminExamPaneHolder.Visible = false;
                    NoNonAdminFoundDiv.Visible = false;
                    TransferExamButtonDiv.Visible = false;
                    reader.Close();
                    return;
                }
                reader.Close();
                // The same early exit happens when the Exams table is absent, since the queries
                // below join it.
                if (!Global_asax.ExamsTableExists)
                {
                    //If we don't have any non-admin servers we hide all non-admin related controls
                    NonAdminListHeader.Visible = false;
                    NonAdminExamPaneHolder.Visible = false;
                    NoNonAdminFoundDiv.Visible = false;
                    TransferExamButtonDiv.Visible = false;
                    return;
                }

                //Create a string of exam editor groupID's which the user belongs to
                var userExamEditorGroups = new List<ExamEditorGroup>();
                // Here AD group names are matched to the site's editor groups case-insensitively.
                // The matching IDs are joined with commas, so groups 4 and 9 give "4,9". With no
                // match the list is "0", which keeps the IN clause valid SQL.
                var adGroups = UserVariablesObject.ADGroups;
                foreach (var groupName in adGroups)
                {
                    ExamEditorGroup dbExamEditorGroup = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamEditorGroups.FirstOrDefault(f => f.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase));

                    if (dbExamEditorGroup != null)
                        userExamEditorGroups.Add(dbExamEditorGroup);
                }
                if (userExamEditorGroups.Count == 0)
                {
                    EditorGroupsIDs = "0";
                }
                else
                {
                    EditorGroupsIDs = string.Join(",", userExamEditorGroups.Select(x => x.ID));
                }

                // Returns one row per monitored exam taken over from an admin server. A row is
                // shown when its editor group is one of the user's or is unset, and when it is not
                // marked for deletion. ExamDateTime is the largest ExamDate + ' ' + StartTime
                // string per exam and drives the newest-first order. Only the year filter is
                // applied in this query.
                sqlStr = @"
Select Distinct Exams_Monitored.ID, Exams_Monitored.Exam_ID, Exams_Monitored.ExamsAdminServers_ID
, Exams.ExamDateTime

From Exams_Monitored
Join Exams_Monitored_Settings On Exams_Monitored_Settings.Exams_Monitored_ID = Exams_Monitored.ID

Join (Select Distinct ExamsAdminServers_ID, Exam_ID, Max(ExamDate + ' ' + StartTime) As ExamDateTime
From Exams
Group By ExamsAdminServers_ID, Exam_ID
) As Exams ON Exams.Exam_ID = Exams_Monitored.Exam_ID And Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID

Where
Exams_Monitored.ExamsAdminServers_ID Is Not Null
AND (Exams_Monitored_Settings.ExamEditor_Groups_ID in (" + EditorGroupsIDs + @")
Or Exams_Monitored_Settings.ExamEditor_Groups_ID Is NULL)
And (MarkedForDeletion = 'False')
";
                if (!String.IsNullOrWhiteSpace(examsFilterOptions.SelectedYear))
                {
                    sqlStr += "And YEAR(Exams_Monitored.ExamDate) = @SelectedYear ";
                }
                #region NotDummy
                sqlStr += "ORDER BY Exams.ExamDateTime Desc";
                #endregion

                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                // The parameter is always added, as an empty string when no year is set, because
                // the command text references it only when a year is chosen.
                sqlCmd.Parameters.AddWithValue("SelectedYear", examsFilterOptions.SelectedYear ?? "");

                var result_set = new DataSet();
                var adapter = new SqlDataAdapter(sqlCmd);
                adapter.Fill(result_set);

                foreach (DataRow exam in result_set.Tables[0].Rows)
                {
                    // OldID skips a row whose ID equals the previous row's, so consecutive rows of
                    // one monitored exam create only one pane.
                    if (OldID != Convert.ToInt32(exam["ID"]))
                    {
                        // Reads every Exams row belonging to this monitored exam, one per sitting
                        // and oldest first, together with the editor group description.
                        var sqlCmd2 = new SqlCommand($@"
Select Exams_Monitored.ID, Exams.Exam_ID, Exams.ExamsAdminServers_ID, Exams.ExamDate, Cast(Exams.StartTime As time) As StartTime, Cast(Exams.EndTime As time) As EndTime
, IsNull(Exams.CourseLevel, '') as CourseLevel
, IsNull(Exams.CourseDescription, '') as CourseDescription, IsNull(Exams.EventName, '') as EventName
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams.EndTime) As time) As realEndTime
, IsNull(ExamEditor_Groups.Description, '') As Description

From Exams_Monitored
Join Exams ON Exams.Exam_ID = Exams_Monitored.Exam_ID And Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID
Join Exams_Monitored_Settings On Exams_Monitored.id = Exams_Monitored_Settings.Exams_Monitored_ID
Left Join ExamEditor_Groups On ExamEditor_Groups.ID = Exams_Monitored_Settings.ExamEditor_Groups_ID

Where
Exams_Monitored.ID = {exam["ID"]}
Order By Exams.ExamDate, Exams.StartTime
", LocalSQLDBConnection);
                        var result_set2 = new DataSet();
                        var adapter2 = new SqlDataAdapter(sqlCmd2);
                        adapter2.Fill(result_set2);

                        var accordian_pane = new AccordionPane();
                        var pane_header = new HtmlGenericControl();
                        var pane_content = new HtmlGenericControl();

                        // PaneHeaderLines is sized for every sitting, then trimmed to
                        // PaneLinesCount by Array.Resize after the loop. The first row always
                        // fills entry 0.
                        var PaneHeaderLines = new string[result_set2.Tables[0].Rows.Count][];
                        var PaneLinesCount = 0;
                        // Rows[0] exists because the first query returned only IDs that join to
                        // Exams. Using the Exams_Monitored ID as pane ID gives transferred panes
                        // the same key format as manual ones, so the button handlers treat both
                        // alike.
                        accordian_pane.ID = Convert.ToString(result_set2.Tables[0].Rows[0]["ID"]);

                        foreach (DataRow result in result_set2.Tables[0].Rows)
                        {
                            TimeSpan examStartTime = (TimeSpan)result["StartTime"];
                            TimeSpan examEndTime = (TimeSpan)result["EndTime"];
                            if (PaneLinesCount == 0)
                            {
                                // Entry format: the short date, the start padded to two-digit
                                // hours and minutes, and the end as its hour followed by padded
                                // minutes, so an end of 9:30 gives "9:30".
                                PaneHeaderLines[PaneLinesCount] = new[]{
                                                                        (Convert.ToDateTime(result["ExamDate"])).Date.ToShortDateString(),
                                                                        examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                                                                        examEndTime.Hours.ToString() + ":" + examEndTime.Minutes.ToString("D2")
                                                                        };
                                PaneLinesCount += 1;
                            }
                            else if (Convert.ToString(result["ExamDate"]) != PaneHeaderLines[PaneLinesCount - 1][0])
                            {
                                PaneHeaderLines[PaneLinesCount] = new[]{
                                                                        (Convert.ToDateTime(result["ExamDate"])).Date.ToShortDateString(),
                                                                        examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                                                                        examEndTime.Hours.ToString() + ":" + examEndTime.Minutes.ToString("D2")
                                                                        };
                            }
                        }
                        Array.Resize(ref PaneHeaderLines, PaneLinesCount);
                        if (result_set2.Tables[0].Rows[0]["CourseLevel"].ToString() != "")
                        {
                            HtmlGenericControl genericControl = pane_header;
                            string newInnerHtml = MakeHeader(PaneHeaderLines, Convert.ToString(result_set2.Tables[0].Rows[0]["EventName"]), Convert.ToString(result_set2.Tables[0].Rows[0]["Description"]), false);
                            genericControl.InnerHtml = newInnerHtml;
                        }
                        else
                        {
                            HtmlGenericControl genericControl = pane_header;
                            string newInnerHtml = MakeHeader(PaneHeaderLines, Convert.ToString(result_set2.Tables[0].Rows[0]["EventName"]), Convert.ToString(result_set2.Tables[0].Rows[0]["Description"]), false);
                            genericControl.InnerHtml = newInnerHtml;
                        }
                        // Only a header is added here. The pane body is filled later by
                        // btnSelectedIndexChanged_Click when this pane is the selected one.
                        accordian_pane.HeaderContainer.Controls.Add(pane_header);
                        AdminExamPaneHolder.Panes.Add(accordian_pane);
                        #region NotDummy
                        AdminCount += 1;
                        #endregion
                        OldID = Convert.ToInt32(exam["ID"]);
                    }
                }
            }
            // AdminCount is added to the number PopulateManualAdminExams already wrote. With no
            // panes, both the label and NoAdminFoundDiv stay as they were.
            if (AdminCount > 0)
            {
                NoAdminFoundDiv.Visible = false;
                AdminExamCountLbl.Text = (Convert.ToInt16(AdminExamCountLbl.Text) + AdminCount).ToString();
            }
        }

        /// <summary>
        /// Lists manual exams (those with no admin server) in the admin accordion, filtered by
        /// editor group, year, date and age, and sets AdminExamCountLbl to their number. Running
        /// first in the sequence, it sets the starting count that PopulateAdminExams adds to.
        /// </summary>
        private async Task PopulateManualAdminExams(ExamsFilterOptions examsFilterOptions = null)
        {
            var adminCount = 0;
            var userExamEditorGroups = new List<ExamEditorGroup>();
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            var EditorGroupsIDs = "";
            if (examsFilterOptions == null)
            {
                examsFilterOptions = new ExamsFilterOptions();
            }


            //Create a string of exam editor groupID's which the user belongs to
            var adGroups = UserVariablesObject.ADGroups;
            foreach (var groupName in adGroups)
            {
                // Here an AD group name must equal the editor group name exactly, with null
                // treated as an empty string on both sides.
                var dbExamEditorGroup = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamEditorGroups.FirstOrDefault(f => (f.GroupName ?? "") == (groupName ?? ""));
                if (dbExamEditorGroup != null)
                    userExamEditorGroups.Add(dbExamEditorGroup);
            }
            if (userExamEditorGroups.Count == 0)
            {
                EditorGroupsIDs = "0";
            }
            else
            {
                EditorGroupsIDs = string.Join(",", userExamEditorGroups.Select(x => x.ID));
            }

            // A concrete group chosen in the filter replaces the user's group list with that one
            // ID. The ungrouped entry (-2) sets the list to "0", and the default -1 keeps the
            // user's own groups.
            if (examsFilterOptions.SelectedExamsEditorGroupID != -1 && examsFilterOptions.SelectedExamsEditorGroupID != -2)
            {
                EditorGroupsIDs = examsFilterOptions.SelectedExamsEditorGroupID.ToString();
            }

            if (examsFilterOptions.SelectedExamsEditorGroupID == -2)
            {
                EditorGroupsIDs = "0";
            }

            string sqlStr = @"
SELECT distinct Exams_Monitored.ID, ExamDate, StartTime, EventName
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams_Monitored.EndTime) As time) As realEndTime
, IsNull(ExamEditor_Groups.Description, '') As Description

FROM Exams_Monitored
Join Exams_Monitored_Settings On Exams_Monitored.id = Exams_Monitored_Settings.Exams_Monitored_ID
Left Join ExamEditor_Groups On ExamEditor_Groups.ID = Exams_Monitored_Settings.ExamEditor_Groups_ID
where
ExamsAdminServers_ID Is Null
And Exams_Monitored.EndTime Is Not Null";

            // The IN clause opens a parenthesis that exactly one of the three following branches
            // closes. -1 adds an OR for rows without a group, -2 adds an AND on a NULL group, and
            // any other value just closes it. With user groups "4,9" and the default, the text is
            // "in (4,9) OR ... IS NULL)".
            sqlStr += @" And (Exams_Monitored_Settings.ExamEditor_Groups_ID in (" + EditorGroupsIDs + @")";

            if (examsFilterOptions.SelectedExamsEditorGroupID == -1)
            {
                sqlStr += @" OR Exams_Monitored_Settings.ExamEditor_Groups_ID IS NULL) ";
            }

            if (examsFilterOptions.SelectedExamsEditorGroupID == -2)
            {
                sqlStr += @" And Exams_Monitored_Settings.ExamEditor_Groups_ID IS NULL) ";
            }

            if (examsFilterOptions.SelectedExamsEditorGroupID != -1 && examsFilterOptions.SelectedExamsEditorGroupID != -2)
            {
                sqlStr += @") ";
            }
            // A row appears only once both EventName and EndTime are set; blank rows from create
            // and untimed copies stay hidden.
            sqlStr += " And (EventName Is Not Null)";
            sqlStr += @"
And (MarkedForDeletion = 'False')";
            if (!String.IsNullOrWhiteSpace(examsFilterOptions.SelectedYear))
            {
                sqlStr += "And YEAR(Exams_Monitored.ExamDate) = @SelectedYear ";
            }

            if (examsFilterOptions.selectedDate.HasValue)
            {
                // The picked date is formatted as dd-MM-yyyy and parsed by CONVERT style 105,
                // which reads the same day-month-year order, so the comparison does not depend on
                // the server's date settings.
                sqlStr += string.Format(@" And Exams_Monitored.ExamDate = CONVERT(Date, '{0:dd-MM-yyyy}', 105)", Convert.ToDateTime(examsFilterOptions.selectedDate));
            }

            if (!examsFilterOptions.showOldExams)
            {
                // When old exams are hidden, DATEDIFF(day, ExamDate, GETDATE()) <= 0 keeps exams
                // dated today or later: today gives 0, yesterday gives 1.
                sqlStr += @" And DATEDIFF(day, Exams_Monitored.ExamDate, GETDATE()) <= 0";
            }
            #region NotDummy
            sqlStr += @" ORDER BY examdate Desc, starttime Desc";
            #endregion

            var resultSet = new DataSet();
            using (var conn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {

                var sqlCmd = new SqlCommand(sqlStr, conn);
                sqlCmd.Parameters.AddWithValue("SelectedYear", examsFilterOptions.SelectedYear ?? "");
                var adapter = new SqlDataAdapter(sqlCmd);
                adapter.Fill(resultSet);
            }

            if (resultSet.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow result in resultSet.Tables[0].Rows)
                {
                    var accordian_pane = new AccordionPane();
                    var pane_header = new HtmlGenericControl();

                    // Manual panes are keyed by Exams_Monitored.ID. The lowercase "id" still finds
                    // the ID column because DataRow name lookup falls back to a case-insensitive
                    // match.
                    accordian_pane.ID = Convert.ToString(result["id"]);
                    TimeSpan examStartTime = (TimeSpan)result["StartTime"];
                    TimeSpan realEndTime = (TimeSpan)result["realEndTime"];
                    // A manual exam has a single sitting, so its header has one line showing the
                    // extended end. Start 9:00, end 12:00 and ExtendEndTime 15 give "09:00" and
                    // "12:15".
                    string[][] PaneHeaderLines = { new[]{
                                                        (Convert.ToDateTime(result["ExamDate"])).Date.ToShortDateString(),
                                                        examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                                                        realEndTime.Hours.ToString("D2") + ":" + realEndTime.Minutes.ToString("D2")
                                                        }};
                    pane_header.InnerHtml = MakeHeader(PaneHeaderLines, Convert.ToString(result["EventName"]), Convert.ToString(result["Description"]), true);
                    accordian_pane.HeaderContainer.Controls.Add(pane_header);
                    AdminExamPaneHolder.Panes.Add(accordian_pane);
                    adminCount += 1;
                }
            }
            if (adminCount > 0)
            {
                NoAdminFoundDiv.Visible = false;
            }
            // Assigned unconditionally, including 0, which resets the counter before
            // PopulateAdminExams adds to it.
            AdminExamCountLbl.Text = adminCount.ToString();
        }

        /// <summary>
        /// Fills the second accordion with exams announced on an admin server but not yet
        /// monitored, and writes their count to NonAdminExamCountLbl. Its two early exits mirror
        /// PopulateAdminExams and hide the whole non-admin section. Only the year filter applies
        /// here.
        /// </summary>
        private async Task PopulateNonAdminExams(ExamsFilterOptions examsFilterOptions = null)
        {
            string sqlStr;
            var AdminCount = 0;

            if (examsFilterOptions == null)
            {
                examsFilterOptions = new ExamsFilterOptions();
            }

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                sqlStr = @"select ExamsAdminServers_ID from ExamsAdminServers";
                var reader = await new SqlCommand(sqlStr, LocalSQLDBConnection).ExecuteReaderAsync();
                if (reader.HasRows)
                {
                    //We can have Exams that are only announced so we need to show the label and the exams
                    NonAdminListHeader.Visible = true;
                    NonAdminExamPaneHolder.Visible = true;
                }
                else
                {
                    //If we don't have any non-admin servers we hide all non-admin related controls
                    NonAdminListHeader.Visible = false;
                    NonAdminExamPaneHolder.Visible = false;
                    NoNonAdminFoundDiv.Visible = false;
                    TransferExamButtonDiv.Visible = false;
                    reader.Close();
                    return;
                }
                reader.Close();
                if (!Global_asax.ExamsTableExists)
                {
                    //If we don't have any non-admin servers we hide all non-admin related controls
                    NonAdminListHeader.Visible = false;
                    NonAdminExamPaneHolder.Visible = false;
                    NoNonAdminFoundDiv.Visible = false;
                    TransferExamButtonDiv.Visible = false;
                    return;
                }
                // An Exams row qualifies when its publication date and start time have passed and
                // the sitting either starts later or is running now. No Exams_Monitored row may
                // have the same Exam_ID and admin server. DATEADD(day, DATEDIFF(day, 0, ExamDate),
                // time) combines the date with the start or end time into one datetime.
                sqlStr = @"
SELECT Exam_ID, examsadminservers_ID, MAX(ExamDate), StartTime
FROM Exams
where
(PublicationDate + ' ' + StartTime) <= GETDATE()
And (
(DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(Starttime as datetime2))) >= GETDATE()
Or
((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(Starttime as datetime2))) <= GETDATE() And (DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2))) >= GETDATE())
)
And exam_ID not in (select Exam_ID from Exams_Monitored where ExamsAdminServers_ID=exams.ExamsAdminServers_ID and Exam_ID=exams.Exam_ID)
";
                if (!String.IsNullOrWhiteSpace(examsFilterOptions.SelectedYear))
                {
                    sqlStr += "And YEAR(Exams.ExamDate) = @SelectedYear ";
                }

                // Grouping by date and start time yields one row per sitting, so an exam with
                // several sittings returns several rows, newest first.
                sqlStr += @"
Group By Exam_ID,examsadminservers_ID,ExamDate,StartTime
Order By ExamDate Desc, StartTime Desc
";

                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("SelectedYear", examsFilterOptions.SelectedYear ?? "");

                var result_set = new DataSet();
                var adapter = new SqlDataAdapter(sqlCmd);
                adapter.Fill(result_set);
                var OldID = 0;
                var OldEA_ID = 0;
                var oldResults = "";
                if (result_set.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow result in result_set.Tables[0].Rows)
                    {
                        // Several rows can belong to one exam. OldID and OldEA_ID skip repeats of
                        // the pair just handled, and oldResults, an "examID,serverID|" list, skips
                        // pairs already seen. Rows (5,1), (5,1), (7,1), (5,1) create panes for 5
                        // and 7 only.
                        if (OldID == 0 || OldID != (int)result["Exam_ID"] || OldEA_ID == 0 || OldEA_ID != (int)result["examsadminservers_ID"])
                        {
                            if (!oldResults.Contains(result["Exam_ID"].ToString() + "," + result["examsadminservers_ID"].ToString() + "|"))
                            {
                                oldResults += result["Exam_ID"].ToString() + "," + result["examsadminservers_ID"].ToString() + "|";
                                OldID = Convert.ToInt32(result["Exam_ID"]);
                                OldEA_ID = Convert.ToInt32(result["examsadminservers_ID"]);

                                // Reads all sittings of the exam on that server, oldest first, to
                                // build the header lines.
                                var sqlCmd2 = new SqlCommand($@"
SELECT exam_id, ExamsAdminServers_ID, ExamDate, Cast(StartTime As Time) As StartTime, Cast(EndTime As Time) As EndTime
, IsNull(CourseLevel, '') as CourseLevel
, IsNull(CourseDescription, '') as CourseDescription,  IsNull(EventName, '') as EventName
FROM Exams
where
exam_id = {OldID}
AND ExamsAdminServers_ID = {OldEA_ID}
Order By ExamDate, StartTime
", LocalSQLDBConnection);

                                var result_set2 = new DataSet();
                                var adapter2 = new SqlDataAdapter(sqlCmd2);
                                adapter2.Fill(result_set2);

                                var accordian_pane = new AccordionPane();
                                var pane_header = new HtmlGenericControl();
                                var pane_content = new HtmlGenericControl();

                                var PaneHeaderLines = new string[result_set2.Tables[0].Rows.Count][];
                                var PaneLinesCount = 0;
                                // The pane ID joins the exam ID and admin server ID with "|", for
                                // example "5|1", which TransferButton_Click splits to create the
                                // monitored row.
                                accordian_pane.ID = result_set2.Tables[0].Rows[0]["exam_id"] + "|" + result_set2.Tables[0].Rows[0]["ExamsAdminServers_ID"];

                                foreach (DataRow result2 in result_set2.Tables[0].Rows)
                                {
                                    TimeSpan examStartTime = (TimeSpan)result2["StartTime"];
                                    TimeSpan examEndTime = (TimeSpan)result2["EndTime"];

                                    // Entry 0 always comes from the first sitting. A later sitting
                                    // adds a line when its ExamDate text differs from the last
                                    // stored date text.
                                    if (PaneLinesCount == 0)
                                    {
                                        PaneHeaderLines[PaneLinesCount] = new[]{
                                                                                (Convert.ToDateTime(result2["ExamDate"])).Date.ToShortDateString(),
                                                                                examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                                                                                examEndTime.Hours.ToString() + ":" + examEndTime.Minutes.ToString("D2")
                                                                                };
                                        PaneLinesCount++;
                                    }
                                    else if (Convert.ToString(result2["ExamDate"]) != PaneHeaderLines[PaneLinesCount - 1][0])
                                    {
                                        PaneHeaderLines[PaneLinesCount] = new[]{
                                                                                (Convert.ToDateTime(result2["ExamDate"])).Date.ToShortDateString(),
                                                                                examStartTime.Hours.ToString("D2") + ":" + examStartTime.Minutes.ToString("D2"),
                                                                                examEndTime.Hours.ToString() + ":" + examEndTime.Minutes.ToString("D2")
                                                                                };
                                        PaneLinesCount++;
                                    }
                                }

                                Array.Resize(ref PaneHeaderLines, PaneLinesCount);
                                if (result_set2.Tables[0].Rows[0]["CourseLevel"].ToString() != "")
                                {
                                    HtmlGenericControl genericControl = pane_header;
                                    // Announced exams have no editor group yet, so the description
                                    // cell is passed as an empty string.
                                    string newInnerHtml = MakeHeader(PaneHeaderLines, Convert.ToString(result_set2.Tables[0].Rows[0]["EventName"]), "", false);
                                    genericControl.InnerHtml = newInnerHtml;
                                }
                                else
                                {
                                    HtmlGenericControl genericControl = pane_header;
                                    string newInnerHtml = MakeHeader(PaneHeaderLines, Convert.ToString(result_set2.Tables[0].Rows[0]["EventName"]), "", false);
                                    genericControl.InnerHtml = newInnerHtml;
                                }
                                accordian_pane.HeaderContainer.Controls.Add(pane_header);
                                NonAdminExamPaneHolder.Panes.Add(accordian_pane);
                                #region NotDummy
                                AdminCount += 1;
                                #endregion
                            }
                        }
                    }
                }
            }
            // The empty notice is shown only when no pane was added, while the counter is written
            // either way.
            if (AdminCount == 0)
            {
                NoNonAdminFoundDiv.Visible = true;
            }
            NonAdminExamCountLbl.Text = AdminCount.ToString();
        }

        /// <summary>
        /// This method fetches the Pane ID of the pane containing the specific exam ID. Then it sets the found Pane as selected
        /// </summary>
        /// <param name="acc">This variable contains either the Admin Accordion or the Non-Admin Accordion by default. Since we can only transfer exams, we don't need the non-admin version of the method</param>
        /// <param name="PaneID">This variable contains the Pane ID for the specific exam</param>
        private void SetCreatedPaneAsSelected(AjaxControlToolkit.Accordion acc, int PaneID)
        {
            //Iterate through all exams int the admin pane
            var count = 0;
            // count advances only for visible panes, so the index that gets set is the pane's
            // position among visible panes. When no pane matches, the current selection is left
            // unchanged.
            foreach (AccordionPane pane in acc.Panes)
            {
                //Iterate through exams that are visible
                if (pane.Visible)
                {
                    //If we find an exam that contains the exam ID in another variable, we mark this exam as selected
                    if (pane.ID == PaneID.ToString())
                    {
                        acc.SelectedIndex = count;
                        break;
                    }
                    count++;
                }
            }
        }

        /// <summary>
        /// Takes over the selected announced exam. It splits the pane ID into exam ID and admin
        /// server ID, creates the monitored row through TransferExam and stores the new ID in
        /// Session["ID"]. It then tries to select that ID in the admin accordion and opens the edit
        /// iframe in create mode. A pane ID without "|" would leave one element and throw on index
        /// 1.
        /// </summary>
        protected async void TransferButton_Click(object sender, EventArgs e)
        {
            if (NonAdminExamPaneHolder.SelectedIndex == -1)
            {
                NoneSelectedDialog.Show();
                return;
            }

            var selectedID = NonAdminExamPaneHolder.Panes[NonAdminExamPaneHolder.SelectedIndex].ID;
            if (!String.IsNullOrEmpty(selectedID))
            {
                var selectedIDs = selectedID.Split('|');
                iframe_holder_EditExam.Attributes["src"] = "../popups/Exam.aspx?action=create";
                Session["ID"] = await TransferExam(Convert.ToString(selectedIDs[0]), Convert.ToString(selectedIDs[1]));
                SetCreatedPaneAsSelected(AdminExamPaneHolder, (int)Session["ID"]);
                EditExamPopupDialog.Show();
            }
            else
            {
                NoneSelectedDialog.Show();
            }
        }

        /// <summary>
        /// Inserts an Exams_Monitored row linking the announced exam to its admin server, adds a
        /// default settings row and returns the new identity. Once the row exists,
        /// PopulateNonAdminExams no longer lists that exam and it becomes a candidate for
        /// PopulateAdminExams.
        /// </summary>
        private async Task<int> TransferExam(string Exam_ID, string AdminServer_ID)
        {
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                var sqlCmd = new SqlCommand(@"
INSERT INTO Exams_Monitored (exam_id, examsadminservers_ID)
VALUES (@ExamID, @AdminServerID)

Declare @ID int = Convert(int, SCOPE_IDENTITY())

INSERT INTO Exams_Monitored_Settings (Exams_Monitored_ID) Select @ID

SELECT @ID As ID
", localSQLDBConnection);
                // Both IDs arrive as strings taken from the pane ID and are sent as string
                // parameters; SQL Server converts them to the column types on insert.
                sqlCmd.Parameters.AddWithValue("ExamID", Exam_ID);
                sqlCmd.Parameters.AddWithValue("AdminServerID", AdminServer_ID);

                var SQLReader = (DbDataReader)await sqlCmd.ExecuteReaderAsync();

                SQLReader.Read();
                var return_ID = Convert.ToInt32(SQLReader["ID"]);
                SQLReader.Close();
                return return_ID;
            }
        }

        /// <summary>
        /// Carries the filter from the controls to the Populate methods. SelectedExamsEditorGroupID
        /// is -1 when no group is chosen, -2 for the ungrouped entry, and otherwise an editor group
        /// ID. An empty SelectedYear means every year, and a null selectedDate means any date.
        /// </summary>
        private class ExamsFilterOptions
        {
            public int SelectedExamsEditorGroupID = -1;
            public string SelectedYear = "";
            public DateTime? selectedDate = null;
            /// <summary>
            /// Defaults to true, so a Populate method given a null or fresh filter does not hide
            /// past exams.
            /// </summary>
            public bool showOldExams = true;
        }
    }
}
