/*
 * Lets a signed-in employee write one text message and send it to students and activities picked
 * earlier in the session; recipients who have no mobile number get the text by email instead. On
 * the first request, Page_Load runs the access checks, and then Init_ResultView, MakeRecipientList
 * and its helper MakeRecipientListFillDataGrid build a recipient DataTable. That table is kept in
 * session under "dt" plus the page path, and the grid, header, tooltip and email footer all read
 * it from there. SendSMSButton_Click turns each table row and each optional copy into SMS objects.
 * It passes them to sendSMS, which removes every message it handles, and then to SendMail, which
 * emails the ones left that have no phone number. Both methods write their counts into
 * SendSMSStatus, and the click handler reads it to choose the final dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;

using Telerik.Web.UI;

using Microsoft.Data.SqlClient;

using ELDANOR;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using ELDANOR.Common.SSO;

using ELDANOR.Data.Controllers.Notifications;
using ELDANOR.Data.Models.App.Notifications;

using static UserManagement.UserManagement;

using SMS = UserManagement.SMS;

namespace FenvoRo;

public partial class SendSMS : UMSPage
{
	/// <summary>
	/// Hooks Page_Load to the Load event here, so no AutoEventWireup naming convention is needed.
	/// </summary>
	public SendSMS() : base(true) => Load += Page_Load;

	/// <summary>
	/// An async void handler, so an exception after an await is not returned to a caller. Only the
	/// close-button flag, the script timeout and the client script registration run on postbacks;
	/// everything else runs on the first request only.
	/// </summary>
	protected async void Page_Load(object sender, EventArgs e)
    {
        // The button is hidden only when the session flag exists and is false, so a missing flag
        // leaves it visible.
        if (Session["ShowClose"] != null && !(bool)Session["ShowClose"])
        {
			CloseButton.Visible = false;
        }

		// Setup Host info
		Server.ScriptTimeout = 800;
		// Read before the login check, but on the first request it is not dereferenced until after
		// the UserName test below.
		UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

        if (!IsPostBack)
        {
            // Attached to both keyup and input, so pasted text is also cut to MaxSMSLength by the
            // function registered at the end of Page_Load.
            SMSText.Attributes.Add("onKeyUp", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength.ToString() + ");");
			SMSText.Attributes.Add("oninput", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength.ToString() + ");");
            if (Session["UserName"] == null)
            {
                // Saves the requested path so the login page can send the user back here
                // afterwards.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                // Passing false avoids aborting the thread, and CompleteRequest skips the rest of
                // the pipeline. The return is still needed because the page lifecycle keeps
                // running this method otherwise.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            // Cleared once the user is known, so a stale return path is not reused by a later
            // login.
            Session["FromHTTP"] = "";
            // Only employee accounts may send. Other user types are redirected to the shared error
            // page with message 23.
            if (UserVariablesObject.UserType != "employee")
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // Both the website's SMS license and the user's own send permission are required. The
            // script below replaces the top window, which also leaves any frame or popup this page
            // is shown in.
            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense || !UserVariablesObject.SMSSendAccess)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                return;
            }

			// Clears any table left over from an earlier visit. Init_ResultView then stores a
			// fresh empty one, and MakeRecipientList fills it, so that order must be kept.
			Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;
            Init_ResultView();
            // Hidden by default; MakeRecipientList shows it again only when at least one activity
            // is selected.
            IncludeFuture.Visible = false;
            // The count returned here adds individually selected users to the distinct users found
            // on the selected activities. For example, 2 students plus an activity with 10
            // students gives 12, which ChangeLanguage shows when the grid has more than one row.
            int usersCount = await MakeRecipientList();
            await LoadSMSTemplates();
            UserMobilePhone.Text = await Global_asax.userManagement.GetPhoneNumber(UserVariablesObject.UserName);
            // Must come before ChangeLanguage, which decides between a single name and a count by
            // looking at the bound grid's row count.
            UpdateDatabind();
            ChangeLanguage(usersCount);
            // Both checkboxes start from the sender's stored preferences. SendSMSButton_Click
            // writes them back to the database only when the user changes either one.
            AllowReply.Checked = UserVariablesObject.smsAllowReplyChecked;
            ReceiveCopy.Checked = UserVariablesObject.smsSendCopyChecked;
            ShowRecipients();
            AllowUCS2.Checked = Global_asax.SMSSettings.AllowUCS2;
        }
        // Registered on every request, because the keyup and input attributes call this function
        // after each postback as well. The alert text is built from two translated fragments
        // around the limit.
        string javaScriptText = @"
                <script language=javascript type='text/javascript'>
                    function textboxMultilineMaxNumber(txt, long)
                    {
                        var maxlength = new Number(long);
                        if (txt.value.length > maxlength)
                        {
                            txt.value = txt.value.substring(0,maxlength);
                            alert('" + Global_asax.GetTranslationText("only") + "' + long + '" + Global_asax.GetTranslationText("characters") + @"');
                        } 
                      }
                </script>
                ";
        ClientScript.RegisterStartupScript(GetType(), "ReturnSelectedValue", javaScriptText);
    }

    private void ChangeLanguage(int UsersCount)
    {
		// Provides the language ID that selects which hard-coded label texts are used below.
		UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

		// With exactly one bound row, the header shows that row's name, whether it is a person or
		// an activity. Otherwise it shows the count passed in from MakeRecipientList.
		if (ResultGridView.Rows.Count == 1)
        {
			// Row 0 of the session table is taken in insertion order. The sort set on DefaultView
			// changes only what the grid displays.
			string ShortName = Convert.ToString(((DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath]).Rows[0]["Name"]);
			// Names longer than 30 characters are shortened through LowestLength with 27 and get
			// "..." appended; shorter names are shown whole.
			if (ShortName.Length > 30)
			{
				ShortName = ShortName[..Global_asax.userManagement.LowestLength(27, ShortName)] + "...";
			}
			SMSSendHeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + ShortName;
        }
        else
        {
            SMSSendHeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + UsersCount + " " + Global_asax.GetTranslationText("recipients");
        }
        // The translated tooltip contains HTML line breaks, which are turned into CRLF so a plain
        // title attribute shows them as lines.
        SMSTemplates.ToolTip = Global_asax.GetTranslationText("select_text_from_template_or_enter_custom_text").Replace("<br>", "\r\n");
        SendSMSButton.Text = Global_asax.GetTranslationText("send");
        SMSPopupHelpLbl.Text = Global_asax.GetTranslationText("enter_a_custom_textmessage_or_select_one_of_the_predefined_messages");
        AllowReply.Text = Global_asax.GetTranslationText("allow_reply_to_sms");
        SMSTemplateLbl.Text = Global_asax.GetTranslationText("select_message");
        SMSMessageLbl.Text = Global_asax.GetTranslationText("message");
        ReceiveCopy.Text = Global_asax.GetTranslationText("send_copy_to_my_phone");
        SelfEnteredNumberLbl.Text = Global_asax.GetTranslationText("send_copy_to_custom_mobile_number");
        SelfEnteredNumber.ToolTip = Global_asax.GetTranslationText("enter_a_custom_mobile_number");
        CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
        IncludeFuture.Text = Global_asax.GetTranslationText("include_future_students");
        WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");

		// Change according to language
		switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
        {
            // These three labels come from fixed strings for each language rather than from the
            // translation table. Danish, German, Norwegian and Faroese have their own texts, and
            // every other language falls to the English default.
            case LanguageCodes.Danish:
                chkSendCopyToMail.Text = string.Format("Send kopi til min egen mail");
                SMSAmount.Text = string.Format("Antal SMS'er:");
                SMSNumberOfCharsUsedLabel.Text = string.Format("Antal tegn tilbage:");
				break;

            case LanguageCodes.German:
                chkSendCopyToMail.Text = string.Format("Senden Sie eine Kopie an meine eigene E-Mail");
                SMSAmount.Text = string.Format("Anzahl der SMS:");
                SMSNumberOfCharsUsedLabel.Text = string.Format("Zeichen:");
                break;

            case LanguageCodes.Norwegian:
                chkSendCopyToMail.Text = string.Format("Send en kopi til min egen e-post");
                SMSAmount.Text = string.Format("Antall SMS:");
                SMSNumberOfCharsUsedLabel.Text = string.Format("Tegn brukt:");
                break;

            case LanguageCodes.Faroese:
                chkSendCopyToMail.Text = string.Format("Send avrit til mín egna teldupost");
                SMSAmount.Text = string.Format("Nummur á SMS:");
                SMSNumberOfCharsUsedLabel.Text = string.Format("Tal av stavum eftir:");
				break;

			default:
                chkSendCopyToMail.Text = string.Format("Send copy to own mail");
                SMSAmount.Text = string.Format("Numbers of SMS:");
                SMSNumberOfCharsUsedLabel.Text = string.Format("Characters used:");
                break;
        }
    }

    public void UpdateDatabind()
    {
        // Binds whatever table is in session. On the first request that is the table
        // MakeRecipientList has just filled.
        ResultGridView.DataSource = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
        ResultGridView.DataBind();
    }

    /// <summary>
    /// Collect students U-number's and activitie's id's that have been selected to send sms to. This id's will be added (later on) to the recipient list
    /// in the database so the smsmanager will handle the send process. 
    /// </summary>
    private async Task<int> MakeRecipientList()
    {
        // Builds two OR-chains of SQL conditions from Session["SelectedObjects"]: one on StudieNr
        // for individual users and one on Students.Aktivitet for activities. Each condition ends
        // with " Or " plus CRLF, six characters, which [..^6] strips from the last one. For
        // example, users U1 and U2 become " (StudieNr = 'U1') Or CRLF (StudieNr = 'U2')".
        string sqlStr;
        string sqlQueryStr = "";
        string sqlGroupsStr = "";

        // Starts true and becomes false at the first individual user, so it stays true only when
        // every selected row is an activity.
        bool ActivitiesOnly = true;

        int usersCount = 0;
        int Count = 0;
        // Always false when the student query is processed, because it is set only in the activity
        // branch that runs afterwards.
        bool bFoundNeverSMS = false;

        //Check if any objects are selected
        DataTable dtSelectedObjects = (DataTable)Session["SelectedObjects"];

        // With no selection, nothing is queried, the session table stays empty and the header
        // shows zero recipients.
        if (dtSelectedObjects == null || dtSelectedObjects.Rows.Count == 0)
        {
            return 0;
        }
        bool IsObjectType = false;
        // Two layouts of the selection table are accepted. One has an ObjectType enum column, and
        // the other has a Type string column where "A" marks an activity.
        if (dtSelectedObjects.Columns.Contains("ObjectType"))
        {
            IsObjectType = true;
        }

        foreach (DataRow dr in dtSelectedObjects.Rows)
        {
            if (IsObjectType)
            {
                if ((ObjectTypes)dr["ObjectType"] == ObjectTypes.Activity)
                {
                    // Doubling single quotes keeps the value inside the SQL string literal it is
                    // pasted into.
                    sqlGroupsStr += " ((Students.Aktivitet = '" + dr["UserName"].ToString().Replace("'", "''") + "')) Or \r\n";
                }
                else
                {
                    sqlQueryStr += " (StudieNr = '" + dr["UserName"].ToString().Replace("'", "''") + "') Or \r\n";
                    ActivitiesOnly = false;
                    usersCount++;
                }
            }
            else
            {
                // In the Type-column layout, rows with an empty Type are skipped and appear
                // neither in the conditions nor in the count.
                if (dr["Type"].ToString() != "")
                {
                    if (dr["Type"].ToString() != "A")
                    {
                        sqlQueryStr += " (StudieNr = '" + dr["UserName"].ToString().Replace("'", "''") + "') Or \r\n";
                        ActivitiesOnly = false;
                        usersCount++;
                    }
                    else
                    {
                        sqlGroupsStr += " ((Students.Aktivitet = '" + dr["UserName"].ToString().Replace("'", "''") + "')) Or \r\n";
                    }
                }
            }
        }

        //Should we generate sms's for user ids...
        if (sqlQueryStr != "")
        {
            // Distinct rows where the primary template matches the row's template, ordered by
            // StudieNr. MakeRecipientListFillDataGrid relies on that ordering to merge consecutive
            // rows of the same student into one grid row.
            sqlStr = @"
Select Distinct FullName, StudieNr, PrimaryTemplate, UserDomain As Domain, 'S' As Type
, IsNull(MobilePhone, '') AS MobileNumber 
, NeverReceiveSMS
From Students
Where
(Students.PrimaryTemplateNumber = students.TemplateNumber)
And (" + sqlQueryStr[..^6] + ")" + @"
Order By StudieNr
";
            // ActivitiesOnly is always false here, because a non-empty user condition means at
            // least one individual was selected.
            await MakeRecipientListFillDataGrid(sqlStr, ActivitiesOnly, bFoundNeverSMS);
        }

        //Should we generate sms's for activity id's
        if (!string.IsNullOrWhiteSpace(sqlGroupsStr))
        {
            // Shown only when activities are selected; its value is passed as FutureUsers when
            // messages for activities are generated.
            IncludeFuture.Visible = true;
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // A Top 1 probe that only checks whether any student on the selected activities
                // has opted out of SMS. The result is passed to the helper to choose which opt-out
                // notice is shown.
                sqlStr = @"
SELECT Top 1 NeverReceiveSMS
FROM Students
Where
(" + sqlGroupsStr[..^6] + ")" + @"
And (NeverReceiveSMS = 'True')
";

                SqlDataReader drSQL2 = await new SqlCommand(sqlStr, LocalSQLDBConnection).ExecuteReaderAsync();
                bFoundNeverSMS = drSQL2.HasRows;
                drSQL2.Close();

                // Produces one grid row per activity with Type 'A'. The mobile number is empty, so
                // the helper's phone checks never read the string 'False' in NeverReceiveSMS as a
                // bool.
                sqlStr = @"
Select Distinct 'A' As Type, Aktivitet As StudieNr, Kort_Betegnelse As FullName, '' As MobileNumber, '' As Domain, 'False' As NeverReceiveSMS
From Students
Where
(" + sqlGroupsStr[..^6] + ")" + @"
Order By Aktivitet, Kort_Betegnelse
";
                await MakeRecipientListFillDataGrid(sqlStr, ActivitiesOnly, bFoundNeverSMS);

                //Count the number of users on the selected activities
				sqlStr = @"
SELECT COUNT(DISTINCT studienr) AS Number
FROM Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Where
(" + sqlGroupsStr[..^6] + ")" + @"
" + Global_asax.userManagement.UsersOnActivityStr + @"
";
               drSQL2 = await new SqlCommand(sqlStr, LocalSQLDBConnection).ExecuteReaderAsync();
                // If no row comes back, Count stays 0 and only individual users are counted.
                if (drSQL2.HasRows)
                {
                    drSQL2.Read();
                    Count = Convert.ToInt32(drSQL2["Number"]);
                }
                drSQL2.Close();
            }
        }
        // Students selected both individually and through an activity are counted in both parts of
        // this sum.
        usersCount += Count;

        // Done
        return usersCount;
    }

    /// <summary>
    /// Make the recipient list (GENERIC)
    /// </summary>
    /// <param name="sqlStr">The actual SELECT sql</param>
    /// <param name="bIsOnlyActivities">Are only activities included?</param>
    private async Task MakeRecipientListFillDataGrid(string sqlStr, bool bIsOnlyActivities, bool bFoundNeverSms)
    {
		// Appends to the table that Init_ResultView stored in session and writes it back at the
		// end. The reader rows must arrive ordered by StudieNr: a new grid row starts whenever
		// StudieNr changes, and the previous row is added to the table only then.
		DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
		DataRow dr = null;
        string oldUserName = "";
        int iCountUsers = 0;
        int iCountUsersNeverReceiveSMS = 0;
        // True once the current user has a usable number or has opted out, so neither case is
        // counted as missing a number.
        bool numberFound = false;
        int iCountUsersWithNoPhonenumber = 0;

        using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            SqlDataReader rstSQL2 = await new SqlCommand(sqlStr, LocalSQLDBConnection).ExecuteReaderAsync();
            while (rstSQL2.Read())
            {
                if (oldUserName != rstSQL2["StudieNr"].ToString())
                {
                    if (dr != null)
                    {
                        // The previous user's row is committed only when the next user starts; the
                        // final row is committed after the loop.
                        dt.Rows.Add(dr);
                        if (!numberFound)
                        {
                            iCountUsersWithNoPhonenumber += 1;
                        }
                        numberFound = false;
                    }
                    // Activity rows go through the same path but never get a number, because their
                    // MobileNumber column is always empty.
                    dr = dt.NewRow();
                    dr["Type"] = rstSQL2["Type"];
                    dr["Domain"] = rstSQL2["Domain"];
                    dr["Name"] = rstSQL2["FullName"].ToString().Replace("'", "''");
                    dr["UserName"] = rstSQL2["StudieNr"].ToString().Replace("'", "''");
                    // Starts empty, so the first qualifying number among a user's rows is kept and
                    // later rows do not overwrite it.
                    dr["Mobile phone"] = "";
                    iCountUsers += 1;
                    oldUserName = Convert.ToString(rstSQL2["StudieNr"]);
                }

                // For example, the rows U1 (no number), U1 ("12345678") and then U2 give U1 the
                // number from its second row, and U2 starts a fresh row.
                if (dr["Mobile phone"].ToString() == "" && rstSQL2["MobileNumber"].ToString() != "")
                {
                    // A number needs more than 4 characters to count. Opted-out users are tallied
                    // separately and marked as found, but their number is not written into the
                    // grid.
                    if (rstSQL2["MobileNumber"].ToString().Length > 4 && !(bool)rstSQL2["NeverReceiveSMS"] && rstSQL2["Type"].ToString() != "A")
                    {
                        numberFound = true;
                        dr["Mobile phone"] = rstSQL2["MobileNumber"];
                    }
                    if (rstSQL2["MobileNumber"].ToString().Length > 4 && (bool)rstSQL2["NeverReceiveSMS"] && rstSQL2["Type"].ToString() != "A")
                    {
                        iCountUsersNeverReceiveSMS += 1;
                        numberFound = true;
                    }
                }
            }

            // Flushes the last user, who has no following row to trigger the commit above.
            if (dr != null)
            {
                dt.Rows.Add(dr);
                if (!numberFound)
                {
                    iCountUsersWithNoPhonenumber += 1;
                }
            }
            rstSQL2.Close();
        }
        // The missing-number notice is shown only when individual users are included. If more than
        // one user lacks a number, the plural text is used; otherwise the single-user text is
        // used.
        if (!bIsOnlyActivities & iCountUsersWithNoPhonenumber > 0)
        {
            if (iCountUsersWithNoPhonenumber > 1)
            {
                MissingNumberRow.Visible = true;
                MissingNumbersLbl.Text = Global_asax.GetTranslationText("info_one_or_more_users_do_not_have_a_mobile_number_these_users_will_receive_an_email_instead");
            }
            else
            {
                MissingNumberRow.Visible = true;
                if (!bIsOnlyActivities)
                {
                    MissingNumbersLbl.Text = Global_asax.GetTranslationText("info_the_selected_user_does_not_have_a_mobile_number_listed_the_user_will_receive_an_email_instead");
                }
                else
                {
                    MissingNumbersLbl.Text = Global_asax.GetTranslationText("info_one_of_the_selected_users_does_not_have_a_mobile_number_the_user_will_receive_an_email_instead");
                }
            }
        }
        // The opt-out notice for individuals appears only if the activity probe found no opt-outs;
        // during the student call that flag is always false. A single opted-out user also opens
        // the confirm dialog.
        if (!bIsOnlyActivities & iCountUsersNeverReceiveSMS > 0 & !bFoundNeverSms)
        {
            if (iCountUsers > 1)
            {
                NeverReceiveSMS.Visible = true;
                lblNeverReceiveSMS.Text = "<br />" + Global_asax.GetTranslationText("one_or_more_users_have_opted_out_of_receiving_sms_messages");
            }
            else
            {
                NeverReceiveSMS.Visible = true;
                if (!bIsOnlyActivities)
                {
                    lblNeverReceiveSMS.Text = "<br />Brugeren(e) vil ikke modtage sms'er.";
                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("opted_out_of_sms_messages");
                    ConfirmText.Text = Global_asax.GetTranslationText("the_selected_user_has_opted_out_of_receiving_sms_messages");
                    ChangeConfirmDialog.Show();
                }
                else
                {
                    lblNeverReceiveSMS.Text = "<br />" + Global_asax.GetTranslationText("one_or_more_users_in_the_selected_course_has_opted_out_of_receiving_sms_messages");
                }
            }
        }
        else if (bIsOnlyActivities & bFoundNeverSms)
        {
            // For an activities-only selection, the opt-out notice depends only on the Top 1
            // probe, because activity rows carry no opt-out data.
            NeverReceiveSMS.Visible = true;
            lblNeverReceiveSMS.Text = "<br />" + Global_asax.GetTranslationText("one_or_more_users_in_the_selected_course_has_opted_out_of_receiving_sms_messages");
        }
        // When individuals are part of the selection and the batch just read held exactly one row
        // group, future students are included by default.
        if (!bIsOnlyActivities & iCountUsers == 1)
        {
            IncludeFuture.Checked = true;
        }

        // Sorting the DefaultView changes the grid's display order only; Rows keeps insertion
        // order.
        dt.DefaultView.Sort = "[UserName]";
		// Stores the same table object back under the page-specific key that every other method
		// reads.
		Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
	}

    public void Init_ResultView()
    {
        DataColumn dcol;

        // Five string columns whose names must match exactly what MakeRecipientListFillDataGrid
        // writes, including the space in "Mobile phone".
        DataTable dt = new();
        dcol = new DataColumn { ColumnName = "Type", DataType = Type.GetType("System.String") };
        dt.Columns.Add(dcol);

        dcol = new DataColumn { ColumnName = "Domain", DataType = Type.GetType("System.String") };
        dt.Columns.Add(dcol);

        dcol = new DataColumn { ColumnName = "UserName", DataType = Type.GetType("System.String") };
        dt.Columns.Add(dcol);

        dcol = new DataColumn { ColumnName = "Name", DataType = Type.GetType("System.String") };
        dt.Columns.Add(dcol);

        dcol = new DataColumn { ColumnName = "Mobile phone", DataType = Type.GetType("System.String") };
        dt.Columns.Add(dcol);

		// Must be stored before MakeRecipientList runs, because the helper reads this table from
		// session and calls NewRow on it.
		Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
		ResultGridView.DataSource = dt;
    }

    /// <summary>
    /// Load the list of smstemplates for the current logged in user
    /// </summary>
    public async Task LoadSMSTemplates()
    {
		// Setup Host info
		UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

        // If the list already has items, only the first item's text is re-translated and the
        // database is not read. Otherwise index 0 becomes the custom-text entry, followed by the
        // templates ordered by description.
        if (SMSTemplates.Items.Count != 0)
        {
            SMSTemplates.Items[0].Text = Global_asax.GetTranslationText("custom_text");
            return;
        }
        SMSTemplates.Items.Clear();
        SMSTemplates.Items.Add(Global_asax.GetTranslationText("custom_text"));
        SMSTemplates.SelectedIndex = 0;
        using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            using SqlDataReader rstSQL = await new SqlCommand("Select * From SMSTemplates WHERE (EntryType = 0) Order By Description", LocalSQLDBConnection).ExecuteReaderAsync();
            while (rstSQL.Read())
            {
                // A template with an ADGroup is listed only if the user's AD groups contain it,
                // compared without regard to case; a template without one is listed for everyone.
                if (rstSQL["ADGroup"].ToString() != "")
                {
                    if ((UserVariablesObject.ADGroups).Contains(rstSQL["ADGroup"].ToString(), StringComparer.OrdinalIgnoreCase))
                    {
                        // Only the description is added, and SMSTemplates_SelectedIndexChanged
                        // looks the template up by that description again.
                        SMSTemplates.Items.Add(rstSQL["Description"].ToString());
                    }
                }
                else
                {
                    SMSTemplates.Items.Add(rstSQL["Description"].ToString());
                }
            }
        }
    }

    protected async void SMSTemplates_SelectedIndexChanged(object sender, EventArgs e)
    {
        using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            // The lookup is by Description alone, so if two templates share a description,
            // whichever row the reader returns first is used.
            string sqlStr = "Select * From SMSTemplates Where (EntryType = 0) AND (Description = @Description)";

            using SqlCommand sqlCmd = new(sqlStr, LocalSQLDBConnection);
			sqlCmd.Parameters.AddWithValue("Description", SMSTemplates.SelectedValue);

			using SqlDataReader rstSQL = await sqlCmd.ExecuteReaderAsync();
			// A match fills the message and stores the template's confidential flag, which sendSMS
			// later reads from the hidden field. Without a match, the text is cleared and the
			// hidden field keeps its earlier value.
			if (rstSQL.HasRows)
			{
				rstSQL.Read();
				SMSText.Text = Convert.ToString(rstSQL["TemplateText"]);
				hfvConfidential.Value = Convert.ToString(rstSQL["confidential"]);
				SMSText.Enabled = true;
			}
			else if (!rstSQL.HasRows)
			{
				SMSText.Text = "";
				SMSText.Enabled = true;
			}
		}
	}

	/// <summary>
	/// Main entry point for sendt sms
	/// </summary>
	protected async void SendSMSButton_Click(object sender, EventArgs e)
    {
        //Unpack variables
        UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

		// Non authorised
		if (UserVariablesObject == null || string.IsNullOrWhiteSpace(UserVariablesObject.UserName))
        {
            // With no session user, the click does nothing and shows no dialog.
            return;
        }
        //Check if the message is empty
        if (SMSText.Text.Contains("<Current Password>"))
        {
            // The placeholder is removed before the blank test, so a message made up only of
            // "<Current Password>" is treated as empty and nothing is sent.
            SMSText.Text = SMSText.Text.Replace("<Current Password>", "");
        }
        if (string.IsNullOrWhiteSpace(SMSText.Text))
        {
            // The blank-message status is copied into the confirm dialog, and the wait popup is
            // hidden because no send will follow.
            SendSMSStatus.Text = Global_asax.GetTranslationText("nothing_sent_since_the_message_is_blank");
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_your_current_password");
			WaitPopupDialog.Hide();
			ConfirmText.Text = SendSMSStatus.Text;
            ChangeConfirmDialog.Show();
            return;
		}

		// The same session table built on the first request; if it has no rows, the handler stops
		// without a message.
		DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
        if (dt == null || dt.Rows.Count == 0)
        {
			WaitPopupDialog.Hide();
			return;
        }

        // userNames collects the individual recipients for a single GenerateSMS call.
        // allSMSMessage gathers every message from all steps, so sendSMS and SendMail receive one
        // combined list.
        List<string> userNames = [];
        List<SMS> allSMSMessage = [];

        foreach (DataRow dr in dt.Rows)
        {
            //if iType == "A" then send message to activity, otherwise send to student...
            if (dr["Type"].ToString() == "A")
            {
                // Each activity row gets its own GenerateSMS call with no user list. If one fails,
                // the error is logged and shown, and the loop continues with the remaining rows.
                try
                {
					//I got a list of activity id's that needs an sms send to all users on the course, so construct it
					GenerateSMSOptions arguments = new()
					{
						FutureUsers = IncludeFuture.Checked,
						AddOnSQL = Global_asax.GenerateTemplateNumbersString(UserVariablesObject)
					};
					// The text first passes through SMSReplaceWebVariables for the sender's
					// website. IncludeFuture and the template-number filter are passed in the
					// options.
					allSMSMessage.AddRange(await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(SMSText.Text, UserVariablesObject.WebSiteID), null, dr["UserName"].ToString(), arguments));
                }
                catch (Exception ex)
                {
                    Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (SMS to ActivtyUsers): " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + ex.Message, EventLogEntryType.Error);
                    lblErrorHeader.Text = "Der er opstået en fejl";
                    lblErrorMessage.Text = "Kunne ikke sende sms til aktiviteter";
                    ErrorDialog.Show();
                }
            }
            else
            {
                userNames.Add(dr["UserName"].ToString());
            }
        }

		//Send out any messages to non-activity users
		if (userNames.Count != 0 && userNames != null)
        {
            // When the page was reached through a precise course search, the searched object is
            // passed to GenerateSMS as the extra argument; otherwise an empty string is passed.
            string AddOnSQ = "";
            if (Session["Precise"] != null)
            {
                if ((int)Session["Precise"] == 1) //individual activities - we need to grab variables and send them within search parameters
                {
                    if (Session["SearchScope"].ToString().ToLower() == "course")
                    {
                        AddOnSQ = Session["SearchObject"].ToString();
                    }
                }
            }

            try
            {
				GenerateSMSOptions arguments = new()
				{
					FutureUsers = true
				};
				// Individuals are always generated with FutureUsers set to true, whatever
				// IncludeFuture shows.
				allSMSMessage.AddRange(await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(SMSText.Text, UserVariablesObject.WebSiteID), userNames.ToArray(), AddOnSQ, arguments));
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (SMS to Users): " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                lblErrorHeader.Text = "Der er opstået en fejl";
                lblErrorMessage.Text = "Kunne ikke sende sms til brugerne";
                ErrorDialog.Show();
            }
        }

        // The sender's own copies start from the same text. Under a precise course search, the
        // activity placeholders are then filled from the search values in session. "<Activity
        // description>" does not contain "<Activity>", so the two replacements cannot interfere
        // with each other.
        string copyToSenderSMS = SMSText.Text;
        if (Session["Precise"] != null)
        {
            if ((int)Session["Precise"] == 1) //individual activities - we need to grab variables and send them within search parameters
            {
                if (Session["SearchScope"].ToString().ToLower() == "course")
                {
                    copyToSenderSMS = copyToSenderSMS.Replace("<Activity>", Convert.ToString(Session["SearchObject"]));
                    copyToSenderSMS = copyToSenderSMS.Replace("<Activity description>", Convert.ToString(Session["SearchDisplayname"]));
                }
            }
        }

        // A phone copy is made only when the box is checked and the sender has a known mobile
        // number.
        if (ReceiveCopy.Checked && !string.IsNullOrEmpty(UserMobilePhone.Text))
        {
            //List set 'em away - browse sql and generate sms's
            try
            {
				GenerateSMSOptions arguments = new()
				{
					FutureUsers = false
				};
				List<SMS> tmpRet = await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(copyToSenderSMS, UserVariablesObject.WebSiteID), [UserVariablesObject.UserName], "", arguments);
                // If GenerateSMS returns nothing for the sender, a plain message is built from the
                // sender's session data, the phone field and the unreplaced copy text.
                if (tmpRet.Count == 0)
                {
                    SMS newMessage = new()
                    {
                        Domain = UserVariablesObject.Domain,
                        Username = UserVariablesObject.UserName,
                        PhoneNumber = UserMobilePhone.Text,
                        Message = copyToSenderSMS
                    };
                    tmpRet.Add(newMessage);
                }
                // Only the first generated message is flagged as going to the sender.
                tmpRet[0].ToSelf = true;
                allSMSMessage.AddRange(tmpRet);
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (SMS to Sender): " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + ex.Message, EventLogEntryType.Warning);
                lblErrorHeader.Text = "Der er opstået en fejl";
                lblErrorMessage.Text = "";
                ErrorDialog.Show();
            }
        }

        //Should we email sms to self
        if (chkSendCopyToMail.Checked)
        {
            try
            {
				GenerateSMSOptions arguments = new()
				{
					FutureUsers = false
				};
				List<SMS> tmpRet = await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(copyToSenderSMS, UserVariablesObject.WebSiteID), [UserVariablesObject.UserName], "", arguments);
                if (tmpRet.Count == 0)
                {
                    SMS newMessage = new()
                    {
                        Domain = UserVariablesObject.Domain,
                        Username = UserVariablesObject.UserName,
                        PhoneNumber = "",
                        Message = copyToSenderSMS
                    };
                    tmpRet.Add(newMessage);
                }
                else
                {
                    tmpRet[0].PhoneNumber = "";
                }

                // The ToSelf flag, together with chkSendCopyToMail, makes SendMail use the copy
                // subject and append the recipient list.
                tmpRet[0].ToSelf = true;
                allSMSMessage.AddRange(tmpRet);
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (Mail to Sender): " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + ex.Message, EventLogEntryType.Warning);
                lblErrorHeader.Text = "Der er opstået en fejl";
                lblErrorMessage.Text = "Kunne ikke sende sms-kopi til mail";
                ErrorDialog.Show();
            }
        }

        //Are any additional numbers entered for sms send
        if (!string.IsNullOrEmpty(SelfEnteredNumber.Text))
        {
            // Numbers are separated by semicolons and trimmed, and empty parts are skipped. For
            // example, "12345678; 87654321;" gives two numbers.
            string[] enteredPhoneNumbers = SelfEnteredNumber.Text.Split(';');
            foreach (string tmpPhoneNumber in enteredPhoneNumbers)
            {
                string PhoneNumber = tmpPhoneNumber.Trim();
                if (!string.IsNullOrEmpty(PhoneNumber))
                {
                    string userNameDummy = "";
                    string domainDummy = "";
                    //Get username and domain from phonenumber
                    (userNameDummy, domainDummy) = await Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(PhoneNumber);


                    try
                    {
						GenerateSMSOptions arguments = new()
						{
							FutureUsers = false
						};
						List<SMS> tmpRet = await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(copyToSenderSMS, UserVariablesObject.WebSiteID), [userNameDummy], "", arguments);
                        SMS newMessage = new()
                        {
                            Domain = domainDummy,
                            Username = userNameDummy,
                            PhoneNumber = PhoneNumber
                        };
                        // The first generated text is used when one exists; otherwise the raw
                        // message box text is used, not the sender-copy text.
                        if (tmpRet.Count != 0)
                        {
                            newMessage.Message = tmpRet[0].Message;
                        }
                        else
                        {
                            newMessage.Message = SMSText.Text;
                        }
                        allSMSMessage.Add(newMessage);
                    }
                    catch (Exception ex)
                    {
                        // A failure here ends the whole handler, so none of the messages collected
                        // so far are sent and the preferences are not saved.
                        Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (SMS to unknown): " + Session["SearchObject"].ToString() + "\r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                        lblErrorHeader.Text = "Der er opstået en fejl";
                        lblErrorMessage.Text = "Kunne ikke sende sms til indtastede telefonnumre";
                        ErrorDialog.Show();
                        return;
                    }
                }
            }
        }

        //Make a log of anyone - send sms to mobile devices
        if (allSMSMessage.Count == 0)
        {
            // An empty combined list is only logged; the wait popup is closed and no result dialog
            // is shown.
            Global_asax.objEventLog.WriteEntry("Invalid SMS sendlist - List is empty sent by: " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + SMSText.Text, EventLogEntryType.Warning);
			WaitPopupDialog.Hide();
            return;
        }

        // sendSMS must run first. It removes every message it handles from the list, so SendMail
        // sees only the ones that were not texted.
        await sendSMS(allSMSMessage);
        await SendMail(HttpContext.Current.Request.Url.AbsolutePath, allSMSMessage);
        WaitPopupDialog.Hide();

        // An empty status means neither sendSMS nor SendMail handled any message, so the
        // nothing-sent text is shown instead.
        if (SendSMSStatus.Text == "")
        {
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("send_status");
            ConfirmText.Text = Global_asax.GetTranslationText("unable_to_find_neither_mobile_number_or_email_for_the_selected_users_nothing_has_been_sent");
            ChangeConfirmDialog.Show();
            SendSMSStatus.Visible = false;
        }
        else
        {
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("send_status");
            ConfirmText.Text = SendSMSStatus.Text;
            ChangeConfirmDialog.Show();
        }

        //Save users smsSend and smsAnswer in the db
        if ((UserVariablesObject.smsAllowReplyChecked != AllowReply.Checked) | (UserVariablesObject.smsSendCopyChecked != ReceiveCopy.Checked))
        {
            using (SqlConnection smsGetPhoneNumbersSQLConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                StringBuilder sqlstr = new("");
				// An update-or-insert: if UPDATE touches no row, @@ROWCOUNT is 0 and a row is
				// inserted for the user.
				sqlstr.Append(@"
Update ActivitiesSMSPhoneNumbers
SET
    SMSSendCopyChecked = @SMSSendCopyChecked,
    SMSAllowReplyChecked = @SMSAllowReplyChecked
WHERE UserName = @Username

IF @@ROWCOUNT = 0
    INSERT INTO ActivitiesSMSPhoneNumbers (UserName, SMSSendCopyChecked, SMSAllowReplyChecked)
    VALUES (@Username, @SMSSendCopyChecked, @SMSAllowReplyChecked)
");

				try
                {
                    SqlCommand objCmd = new(sqlstr.ToString(), smsGetPhoneNumbersSQLConnection);
                    objCmd.Parameters.AddWithValue("SMSSendCopyChecked", ReceiveCopy.Checked);
					objCmd.Parameters.AddWithValue("SMSAllowReplyChecked", AllowReply.Checked);
                    objCmd.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                    objCmd.ExecuteNonQuery();

                    UserVariablesObject.smsAllowReplyChecked = AllowReply.Checked;
                    UserVariablesObject.smsSendCopyChecked = ReceiveCopy.Checked;
                }
                catch (Exception ex)
                {
                    Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Could not save settings to smsphonenumbertable in send sms - " + Global_asax.userManagement.StudentsServer + "\r\n" + ex.Message, EventLogEntryType.Error);
                    lblErrorHeader.Text = "Der er opstået en fejl";
                    lblErrorMessage.Text = "Kunne ikke gemme personlige indstillinger";
                    ErrorDialog.Show();
                }
            }
        }
    }

    /// <summary>
    /// Performs the actual send of SMS
    /// </summary>
    /// <param name="smsTo">List of ALL sms messages to be sent</param>
    public async Task sendSMS(List<SMS> smsTo)
    {
        // sendSMSArr records a "phone CRLF message" key for each handled message; it has one more
        // slot than the list has entries. When the same number and text appear twice, only one
        // copy goes out, and the duplicate stays in the list with its phone number, so SendMail
        // skips it too.
        bool smsModemError = false;
        string[] sendSMSArr = new string[smsTo.Count + 1];
        int counter = 0;
        // Read from the hidden field that SMSTemplates_SelectedIndexChanged sets. It stays false
        // when no template set it.
        bool confidential = false;

        // Nobody to send
        UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
		if (string.IsNullOrEmpty(UserVariablesObject.UserName))
        {
            return;
        }

        if (!string.IsNullOrEmpty(hfvConfidential.Value))
        {
            confidential = Convert.ToBoolean(hfvConfidential.Value);
        }

        // The loop runs from the end so RemoveAt(i) never moves an entry that has not been visited
        // yet. As a result, messages are submitted in reverse order, and the sender copies added
        // last go first.
        for (int i = smsTo.Count - 1; i >= 0; i--)
        {
            SMS userInfo = smsTo[i];
            // Opted-out entries are only logged and stay in the list.
            if (!userInfo.NeverReceiveSMS)
            {
                // An entry is handled only if it has a phone number, a non-blank message and a key
                // not seen before. Handled entries are removed below, whatever the outcome.
                if (!sendSMSArr.Contains(userInfo.PhoneNumber + "\r\n" + userInfo.Message) & !string.IsNullOrEmpty(userInfo.PhoneNumber) & !string.IsNullOrEmpty(userInfo.Message.Trim()))
                {
					ELDANOR.Common.SMS.SMS sms = new()
					{
						SendToPhone = userInfo.PhoneNumber,
						Message = userInfo.Message,
						ModemType = Global_asax.SMSSettings.ModemType,
						SendToUserName = userInfo.Username,
						SendToDomain = userInfo.Domain,
						SendFromUserName = UserVariablesObject.UserName,
						SendFromDomain = UserVariablesObject.Domain,
						WhenSubmitted = DateTime.Now,
						AllowAnswerBack = AllowReply.Checked,
						Confidential = confidential,
						EntryType = EntryTypes.SMS,
						UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
					};
					// After the first general send failure, smsModemError stays true and every
					// later message is logged as ERROR without another send attempt.
					if (!smsModemError)
                    {
                        try
                        {
							// The returned ID and SENT status are logged only after SendSMS2User
							// returns without throwing.
							string tmpRet = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);

							sms.SMS_ID = tmpRet;
							sms.Status = SMSStatus.SENT;
							sms.WhenSent = DateTime.Now;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        }
                        catch (UMSException umsex)
                        {
                            // An opt-out reported by the sender is logged as OPTEDOUT and does not
                            // stop later sends. UserNotFound is ignored completely: nothing is
                            // logged, but the message is still counted and removed.
                            if (umsex.ExceptionCode == UMSExceptionCode.OptedOutOfSms)
                            {
                                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") SendSMS2User Error  = " + umsex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);
                                sms.Status = SMSStatus.OPTEDOUT;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                            }
                            else if (umsex.ExceptionCode != UMSExceptionCode.UserNotFound)
                            {
                                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") SendSMS2User Error  = " + umsex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);
                                sms.Status = SMSStatus.ERROR;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                smsModemError = true;
                            }
                        }
						catch (Exception ex)
                        {
                            Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") SendSMS2User Error  = " + ex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);
							sms.Status = SMSStatus.ERROR;
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
							smsModemError = true;
						}
					}
                    else
                    {
						sms.Status = SMSStatus.ERROR;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") WriteSMS2LogManual Modem error\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);
                    }
                    // The counter includes failed and skipped sends as well as successful ones, so
                    // the status reports messages queued, not messages delivered.
                    sendSMSArr[counter] = userInfo.PhoneNumber + "\r\n" + userInfo.Message;
                    counter += 1;
                    smsTo.RemoveAt(i);
                }
            }
            else
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Brugere vil ikke modtage SMS" + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Warning);
            }
        }
        if (counter != 0)
        {
            // The status is set only when at least one message was handled; SendMail appends its
            // own count to it afterwards.
            SendSMSStatus.Text = Global_asax.GetTranslationText("there_is") + " " + counter.ToString() + " " + Global_asax.GetTranslationText("sms_messages_queued_check_the_log_for_status_");
        }
    }

    /// <summary>
    /// Performs the actual send of mail instead of SMS for users with no SMS
    /// </summary>
    /// <param name="AbsolutePath">The URL of the page the SMS was sent from</param>
    /// <param name="smsTo">List of ALL sms messages- only users with PhoneNumber = "" are actually sent</param>
    public async Task SendMail(string AbsolutePath, List<SMS> smsTo)
    {
        UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
		if (string.IsNullOrEmpty(UserVariablesObject.UserName))
		{
			return;
		}

		// Keys here are "lower-case email CRLF message", so the same text sent to the same address
		// in different letter case is mailed once.
		string[] sendSMSArr = new string[smsTo.Count + 1];
        int counter = 0;
        string emailAddress = "";
        int languageCodesAsInt = (int)UserVariablesObject.LanguageID;
        // Subject and footer templates are chosen by the sender's language from the global SMS
        // strings. The subject is then expanded once for the sender's website and reused for every
        // mail.
        string noNumberEmailSubject = Global_asax.SMSGlobalStrings.Find(f => (int)f.LanguageID == languageCodesAsInt).SMSNoNumberEmailSubject;
        string noNumberRegisteredEmailFooter = Global_asax.SMSGlobalStrings.Find(f => (int)f.LanguageID == languageCodesAsInt).NoNumberRegisteredEmailFooter;
        string smsNoNumberEmailSubjectStr = await Global_asax.GenerateGlobalSMS(noNumberEmailSubject, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");
        string MailSubject = "";

        MailAccount mailAccountSettings;
		using (Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
		{
			// The mail account depends on the site's login source. Active Directory uses a domain
			// account that matches the sender's domain and has a mail server set. Office365 uses
			// the first Office365 account with a server. Any other source throws.
			LoginFrom loginFrom = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom;
			switch (loginFrom)
			{
				case LoginFrom.ActiveDirectory:
					DomainAccount domainAccountSettings = Global_asax.domainAccounts.FirstOrDefault(x => x.Domain.Equals(UserVariablesObject.Domain, StringComparison.OrdinalIgnoreCase) && x.MailAccount != null && !string.IsNullOrWhiteSpace(x.MailAccount.MailServer));

					//check that domain was found
					if (domainAccountSettings == null)
					{
						Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") No domain found matching - " + UserVariablesObject.Domain, EventLogEntryType.Error);
						// When no account is found, a zero-email status is appended and nothing is
						// mailed.
						SendSMSStatus.Text = SendSMSStatus.Text + Global_asax.GetTranslationText("there_is_sent") + counter.ToString() + Global_asax.GetTranslationText("emails_hashave_been_sent");
						return;
					}

					mailAccountSettings = domainAccountSettings.MailAccount;
					break;


				case LoginFrom.Office365:
					mailAccountSettings = Global_asax.mailAccounts.FirstOrDefault(x => x.MailProvider == MailProvider.Office365 && !string.IsNullOrWhiteSpace(x.MailServer));

					//check that account was found
					if (mailAccountSettings == null)
					{
						Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") No mail found for Office 365", EventLogEntryType.Error);
						SendSMSStatus.Text = SendSMSStatus.Text + Global_asax.GetTranslationText("there_is_sent") + counter.ToString() + Global_asax.GetTranslationText("emails_hashave_been_sent");
						return;
					}
					break;

				default:
					throw new NotSupportedException("Login from not support = " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom.ToString());
			}
		}

		// The From address is worked out once from the chosen account and the sender, then used
		// for every mail.
		string FromUser = Global_asax.ReturnMailSenderBasedOnMailProvider(AbsolutePath, UserVariablesObject, mailAccountSettings, mailAccountSettings.MailServerUserName, UserVariablesObject.UserName, UserVariablesObject.Domain);

        //Send out messages to non-available mobile subscribers
        foreach (SMS userInfo in smsTo)
        {
            // Only entries without a phone number and with a non-blank message are mailed; this
            // covers the entries sendSMS left behind with an empty number.
            if (!sendSMSArr.Contains(userInfo.EMail.ToLower() + "\r\n" + userInfo.Message) & string.IsNullOrEmpty(userInfo.PhoneNumber) & !string.IsNullOrEmpty(userInfo.Message.Trim()))
            {
                LoginFrom loginFrom = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom;
                switch (loginFrom)
                {
                    case LoginFrom.ActiveDirectory:
                        //Fetch email address for the user
                        emailAddress = Global_asax.GetEMailFromAD(AbsolutePath, UserVariablesObject, userInfo.Username, userInfo.Domain);
                        if (string.IsNullOrWhiteSpace(emailAddress))
                        {
                            emailAddress = userInfo.EMail;
                        }
                        break;

                    case LoginFrom.Office365:
                        emailAddress = userInfo.EMail;
                        break;
                }

                // An email address was found
                if (!string.IsNullOrWhiteSpace(emailAddress))
                {
                    // The address actually used is written back onto the message object.
                    userInfo.EMail = emailAddress;

                    //Send the message
                    MailSubject = smsNoNumberEmailSubjectStr;
                    // The sender's own email copy gets a fixed copy subject for the language and a
                    // footer that lists every recipient name from the session table.
                    if (chkSendCopyToMail.Checked && userInfo.ToSelf && UserVariablesObject.UserName.Equals(userInfo.Username, StringComparison.OrdinalIgnoreCase))
                    {
                        switch (UserVariablesObject.LanguageID)
                        {
                            case LanguageTypes.Danish:
                                MailSubject = "Email kopi af SMS";
                                noNumberRegisteredEmailFooter = "<br /><br />Denne besked er blevet sendt til:" + "<br />";
                                break;

                            case LanguageTypes.English:
                                MailSubject = "Email copy of SMS";
                                noNumberRegisteredEmailFooter = "<br /><br />This message is also sent to:" + "<br />";
                                break;

                            default:
                                MailSubject = "Email copy of SMS";
                                noNumberRegisteredEmailFooter = "<br /><br />This message is also sent to:" + "<br />";
                                break;
                        }
                        noNumberRegisteredEmailFooter += AddRecipientsToMail();
                    }
                    try
                    {
                        // A blank address or subject is turned into an exception, so it is logged
                        // by the catch below and not counted.
                        if (string.IsNullOrWhiteSpace(userInfo.EMail) || string.IsNullOrWhiteSpace(MailSubject))
                        {
                            throw new Exception("Mail to or mail subject is blank");
                        }

						// CRLF line breaks become HTML breaks because the body is sent as HTML;
						// "Hi CRLF Bye" becomes "Hi<br>Bye". The footer follows the message.
						await Global_asax.userManagement.SendMailAsync(mailAccountSettings.ID, FromUser, userInfo.EMail, MailSubject, userInfo.Message.Replace("\r\n", "<br>") + noNumberRegisteredEmailFooter, true);
                        sendSMSArr[counter] = userInfo.EMail.ToLower() + "\r\n" + userInfo.Message;
                        counter += 1;
                    }
                    catch (Exception ex)
                    {
                        Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")" + "\r\nError sending mail - " + ex.Message + "\r\nFrom user : " + FromUser + "\r\nTo user : " + userInfo.EMail + "\r\nMessage subject : " + MailSubject + "\r\nMessage body : " + userInfo.Message.Replace("\r\n", "<br>") + noNumberRegisteredEmailFooter, EventLogEntryType.Error);
                    }
                }
                else
                {
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")" + "\r\nNo emailadress found." + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Information);
                }
            }
        }
        // Only successful mails are counted, and the count is appended after any SMS status.
        if (counter != 0)
        {
            SendSMSStatus.Text = SendSMSStatus.Text + Global_asax.GetTranslationText("there_is_sent") + " " + counter.ToString() + " " + Global_asax.GetTranslationText("emails_hashave_been_sent");
        }
    }


    /// <summary>
    /// Sends the messages as push notifications
    /// </summary>
    /// <param name="smsTo">List of ALL sms messages to be sent as push notifications</param>
    public async Task SendPush(List<SMS> smsTo)
    {
        // sendPushArr holds each username already queued, so each user gets at most one
        // notification per call, whatever the message.
        string[] sendPushArr = new string[smsTo.Count + 1];
        int counter = 0;
        List<KeyValuePair<string, AlertPushNotification>> notifications = [];

		UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
		if (string.IsNullOrWhiteSpace(UserVariablesObject.UserName))
		{
			return;
		}

		// Open database
		using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            PushNotifications notificationService = new(LocalSQLDBConnection);
            foreach (SMS userInfo in smsTo)
            {
				// Opted-out users are logged and skipped; the same flag controls both SMS and
				// push.
				if (!userInfo.NeverReceiveSMS)
				{
					if (!sendPushArr.Contains(userInfo.Username) & !string.IsNullOrWhiteSpace(userInfo.Message))
					{
						notifications.Add(new KeyValuePair<string, AlertPushNotification>(userInfo.Username, new AlertPushNotification { Message = userInfo.Message }));
						sendPushArr[counter] = userInfo.Username;
						counter += 1;
					}
				}
				else
                {
					Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName()}) User will not receive push notifications\r\nUserName = {userInfo.Username}\r\nMessage = {userInfo.Message}", EventLogEntryType.Warning);
				}
            }

            if (notificationService != null && notifications.Count != 0)
            {
				// Every notification goes out in one broadcast, using the shared encryption, salt
				// and the website's customer ID. The status is then replaced, not appended, with
				// the broadcast's target count.
				PushNotifications.BroadcastResult broadcastResult = await notificationService.SendNotificationBroadcast(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].CustomerID, notifications);
                SendSMSStatus.Text = Global_asax.GetTranslationText("there_is_sent") + " " + broadcastResult.TargetCount.ToString() + " " + Global_asax.GetTranslationText("sms_messages_queued_check_the_log_for_status_");
			}
		}
    }


    /// <summary>
    /// Show recipients if there is more than one.
    /// </summary>
    private void ShowRecipients()
	{
		// Builds a title tooltip that lists courses first and then persons, each under a
		// translated heading. For example, the rows Math (A), Ann and Bo give "courses:", Math, a
		// blank line, then "persons:", Ann, Bo.
		DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
        if (dt == null)
        {
            return;
        }

        string personsStr = "";
        string coursesStr = "";

        // With fewer than two rows, ListInfo stays hidden, because the header already names the
        // single recipient.
        if (dt == null || dt.Rows.Count < 2)
        {
            return;
        }
        else
        {
            ListInfo.Visible = true;
        }

        foreach (DataRow nRow in dt.Rows)
        {
            if (nRow["Type"].ToString() == "A")
            {
                coursesStr += nRow["Name"].ToString() + "\r\n";
            }
            else
            {
                personsStr += nRow["Name"].ToString() + "\r\n";
            }
        }

        // Now show the results
        if (!string.IsNullOrWhiteSpace(coursesStr))
        {
            ListInfo.Attributes["title"] = Global_asax.GetTranslationText("courses") + ":\r\n";
            ListInfo.Attributes["title"] += coursesStr + "\r\n";
        }
        if (!string.IsNullOrWhiteSpace(personsStr))
        {
            ListInfo.Attributes["title"] += Global_asax.GetTranslationText("persons") + ":\r\n";
            ListInfo.Attributes["title"] += personsStr + "\r\n";
        }
    }

    /// <summary>
    /// Concatenates the list with all recipients into a string that can be appended to a EMail
    /// </summary>
    /// <returns>List of users as a string</returns>
    private string AddRecipientsToMail()
	{
		// Used only for the sender's own email copy. It returns null for an empty table, and
		// concatenating null adds nothing to the footer.
		DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
        if (dt == null || dt.Rows.Count == 0)
        {
            return null;
		}

		string sreturn = "";
        foreach (DataRow nRow in dt.Rows)
        {
            // Every row is listed, activities and persons alike, each followed by an HTML line
            // break.
            sreturn += nRow["Name"].ToString() + "<br />";
        }

        return sreturn;
    }
}
