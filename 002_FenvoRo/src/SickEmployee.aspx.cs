/*
 * Runs an admin page that configures how employee sick and healthy reports are handled: settings,
 * departments, events, mail templates, recipients, SMS keywords, time windows, reminder and watch
 * mails. Page_Load checks the session user, kiosk mode, admin flag and license. On first load it
 * then opens the setup window if no settings row exists, and otherwise fills the page's lists.
 * Most editors pair a Populate method, which loads SQL rows into a Rad window, with a Save handler
 * that writes an INSERT or UPDATE and reloads the list. Hidden text boxes carry the edited row id,
 * with empty meaning insert. Deletes park their action and id in Session until confirmed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using ELDANOR.Data;
using Telerik.Web.UI;
using System.Text;
using ELDANOR.Common;
using FenvoRo.Helpers;

namespace FenvoRo
{
    public partial class SickEmployee : UMSPage
    {
        /// <summary>
        /// Report types an event can fire on instead of a day count. The numbers match the
        /// EventType attributes that PopulateDaysDropDown puts on the first, second and last
        /// ddlEventDays items, and the Event column of Sick_Employee_Events. A stored Event of 0
        /// means the row uses its Days value instead. That is how PopulateEvent,
        /// PopulateEventsCheckBox and PopulateEventsComboBox tell the two kinds apart, and
        /// btnEventSave writes Event and Days according to the same rule.
        /// </summary>
        public enum EventType
        {
            OnRecieved = 1,
            OnRecievedChild = 2,
            OnHealthy = 3
        }

        public SickEmployee() : base(true) { }

        /// <summary>
        /// The checks run on every request, postbacks included, in a fixed order. Without
        /// UserVariables in Session the user goes to login. Kiosk mode redirects to the kiosk page,
        /// users who are not global admins are transferred to the logged-in start page, and a
        /// website whose EmployeeSickLicense flag is off goes to the error page. Only after all of
        /// these does the first, non-postback load build the page. Later postbacks go straight to
        /// the event handlers below without refilling any list here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];
            if (userVariables == null)
            {
                // The requested path is kept in Session["FromHTTP"] before handing over to the
                // login page. The return keeps the rest of Page_Load from running for an anonymous
                // request.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else if (userVariables.KioskMode == true)
            {
                // Redirect with endResponse false does not end the request by itself, so the
                // explicit return is what stops further processing for kiosk users.
                Response.Redirect("/COP/kiosk.aspx", false);
                return;
            }
            else if (userVariables.GlobalAdmin == false)
            {
                Server.Transfer("/LoggedIn/Default.aspx");
            }

            // The per-website settings are looked up by the WebSiteID held in Session; a missing
            // WebSiteID converts to 0 and selects that entry. When the license flag is off, the
            // user-facing message comes from SetErrorMessage. CompleteRequest then skips the rest
            // of the pipeline after the non-ending redirect, and the return skips the rest of this
            // method.
            if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].EmployeeSickLicense == false)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            if (!IsPostBack)
            {
                // A second login check that runs only on first load: a session that has
                // UserVariables but no UserName is still sent to the login page, with the path
                // remembered the same way as above.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = ""; //Reset this session for later use

                //Show administration buttons
                if (userVariables.GlobalAdmin == true)
                {
                    SettingsShowAdminButtons.Visible = true;
                }

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;

                // These two fills run only on the first load. PopulateEvent and btnEventSave later
                // read the ddlEventDays items and their EventType attributes on postbacks, so
                // those postbacks depend on the items built here.
                PopulateDaysDropDown();

                LoadCustomFonts();

                // There are three outcomes for a user with GlobalAdmin or the
                // EmployeeSick_Statistics_Group flag. With no settings row visible to
                // IsColumnSelected, the setup window opens straight away with its cancel button
                // hidden, so a first setting has to be saved before anything else. With a settings
                // row, every list on the page is filled. A user with neither flag gets the
                // permission error window. IsColumnSelected queries the database on each call, so
                // the first branch and the else-if can each issue one query.
                if (!IsColumnSelected() && (userVariables.GlobalAdmin || userVariables.EmployeeSick_Statistics_Group))
                {
                    PopulateColumnsFromStudents();
                    PopulateAdminSystem();
                    btnCancelSelectedColumn.Visible = false;

                    // Queues a client call to openWindow with the window's ClientID. It runs when
                    // the AJAX response is processed in the browser. The other handlers open or
                    // close their windows through the same queue with openWindow or closeWindow.
                    RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                       @"openWindow('" + RadSetup.ClientID + @"');");
                }
                else if (IsColumnSelected() && (userVariables.GlobalAdmin || userVariables.EmployeeSick_Statistics_Group))
                {
                    // This is the same fill sequence btnSaveSelectedColumn runs after creating a
                    // setting. ddlMails and ddlKeywords are loaded without the "null" item because
                    // they pick a row to edit or delete, not an optional link. The assign windows'
                    // dropdowns, which do allow no link, are filled later by their own buttons.
                    ChangeLanguage();
                    PopulateEventSettings();
                    PopulateEventsComboBox();
                    PopulateSettings();
                    PopulateActiveDepartments();
                    PopulateEmails(ref ddlMails, false);
                    PopulateSmsKeywordsDropDown(ddlKeywords, false);
                    PopulateLanguages();
                }
                else
                {
                    ShowError("Missing required permissions", "You are missing required permissions to view this page.",
                        "You are missing required permissions to view this page.", false, false);
                }
            }
        }


        #region Eventhandlers

        /// <summary>
        /// Clearing txtID makes btnEditorSave skip its UPDATE block and send only the INSERT, so a
        /// new template is created. The editor body, subject and name are cleared so nothing from a
        /// previously edited template carries over.
        /// </summary>
        protected void btnAddEmail_Click(object sender, System.EventArgs e)
        {
            txtID.Text = "";
            RadEditorDK.Content = "";
            txtSubject.Text = "";
            txtName.Text = "";
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                          @"openWindow('" + RadEmail.ClientID + @"');");
        }

        /// <summary>
        /// Emptying txtKeywordID makes btnSaveSMSKeywords insert a new Sick_Employee_SMSkeywords
        /// row instead of updating one. The language choice is cleared so the user picks which
        /// language's three columns the typed keywords are written to.
        /// </summary>
        protected void btnAddKeywords_Click(object sender, System.EventArgs e)
        {
            txtKeywordID.Text = "";
            txtKeywordsDescription.Text = "";
            txtHealthyKeyword.Text = "";
            txtSickKeyword.Text = "";
            txtSickWithChildKeyword.Text = "";
            ddlLanguage.ClearSelection();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadSMSKeywords.ClientID + @"');");
        }

        /// <summary>
        /// Nothing happens without a selected department. The department's ID goes into
        /// txtDepartmentID, which btnSaveAssignedDepartments reads as the row key. The three
        /// dropdowns are refilled, each with a leading "null" item, before
        /// PopulateAssignDepartmentsWindow sets their SelectedValue. The order matters because the
        /// stored links can only be selected among items that are already loaded.
        /// </summary>
        protected void btnAddMailToDepartment_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddlDepartments.SelectedValue))
            {
                txtDepartmentID.Text = ddlDepartments.SelectedValue;

                PopulateRecipients(ddlRecipientsDepartments);
                PopulateEventSettingDropDown(ddlEventSettingsDepartments);
                PopulateEmails(ref ddlMailTemplateDepartments, true);
                PopulateAssignDepartmentsWindow();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadAssignToDepartment.ClientID + @"');");
            }
        }

        /// <summary>
        /// Opens the event checklist only when an event setting is picked. PopulateEventsCheckBox
        /// reads the same ddlEventSetting value to decide which events show as linked, and
        /// btnSaveSelectedEvents later writes links for that value.
        /// </summary>
        protected void btnAssignEvents_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddlEventSetting.SelectedValue))
            {
                PopulateEventsCheckBox();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                          @"openWindow('" + SelectEvents.ClientID + @"');");
            }
        }

        /// <summary>
        /// Loads the event-setting and keyword dropdowns, both with a "null" item, and records the
        /// settings id in txtSettingsID for btnSaveAssignedEventSetting.
        /// PopulateSettingsAssignWindow parses txtSettingsID as an int and selects the row's
        /// current links. It must therefore run after the dropdowns are filled and the id is set.
        /// </summary>
        protected void btnAssignEventSetting_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddlSettings.SelectedValue))
            {
                PopulateEventSettingDropDown(ddlEventSettings);
                PopulateSmsKeywordsDropDown(ddlKeywordsSettings, true);

                txtSettingsID.Text = ddlSettings.SelectedValue;

                PopulateSettingsAssignWindow();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + AssignEventSetting.ClientID + @"');");
            }
        }

        /// <summary>
        /// Fills the template dropdown with a leading "null" entry, so a new event may have no
        /// template. Clearing txtEventID makes btnEventSave take its INSERT branch. ddlEventDays is
        /// only cleared, not refilled, because its items were built once on first load by
        /// PopulateDaysDropDown.
        /// </summary>
        protected void btnCreateEvent_Click(object sender, System.EventArgs e)
        {
            PopulateEmails(ref ddlEventMailTemplates, true);
            txtEventID.Text = null;
            txtEventDescription.Text = null;
            ddlEventDays.ClearSelection();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                          @"openWindow('" + RadEvent.ClientID + @"');");
        }

        /// <summary>
        /// Clearing txtEventSettingID makes btnSaveEventSetting insert. The template and recipient
        /// dropdowns both get a "null" item, so a new event setting can be saved with no template
        /// or no recipient, and those become SQL NULL.
        /// </summary>
        protected void btnCreateEventSetting_Click(object sender, System.EventArgs e)
        {
            txtEventSettingID.Text = "";
            PopulateEmails(ref ddlEventSettingMails, true);
            PopulateRecipients(ddlEventSettingRecipients);
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadCreateEventSetting.ClientID + @"');");
        }

        /// <summary>
        /// Loads the Students column names into both column dropdowns and the admin systems into
        /// ddlAdminSystem before showing the setup window. btnSaveSelectedColumn reads the selected
        /// texts of all three to build the new settings row.
        /// </summary>
        protected void btnCreateNewSetting_Click(object sender, System.EventArgs e)
        {
            PopulateColumnsFromStudents();
            PopulateAdminSystem();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                   @"openWindow('" + RadSetup.ClientID + @"');");
        }

        /// <summary>
        /// Emptying txtRecipientsID makes btnRecipientsSave insert a new recipient instead of
        /// updating the last one edited.
        /// </summary>
        protected void btnCreateRecipient_Click(object sender, System.EventArgs e)
        {
            txtRecipientsID.Text = "";
            txtRecipientsEmail.Text = "";
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadCreateRecipients.ClientID + @"');");
        }

        /// <summary>
        /// Starts the two-step delete: the action name and the template id wait in Session until
        /// btnYesNoOk runs. Unlike the other delete buttons, this one shows ConfirmWindow through a
        /// startup script. The script registers f on Sys.Application load, and f removes itself
        /// after its first call, so the window opens once when the response has loaded and not
        /// again on later loads.
        /// </summary>
        protected void btnDeleteEmail_Click(object sender, System.EventArgs e)
        {
            if (ddlMails.SelectedItem.Value == null)
                return;

            lblYesNoHeadline.Text = "Er du sikker?";
            lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte email?";
            Session["action"] = "deleteMail";
            Session["SelectedID"] = ddlMails.SelectedItem.Value;
            string script = "function f(){$find(\"" + ConfirmWindow.ClientID +
                "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
                "key", script, true);
        }

        /// <summary>
        /// Same two-step pattern with the action "deleteEvent". btnYesNoOk matches the exact action
        /// string, deletes the event row and reloads cbEvents. An empty combo value means nothing
        /// was chosen, so no confirm window opens.
        /// </summary>
        protected void btnDeleteEvent_Click(object sender, System.EventArgs e)
        {
            if (cbEvents.SelectedValue != "")
            {
                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Er du sikker på at du vil slette det valgte event?";
                Session["action"] = "deleteEvent";
                Session["SelectedID"] = cbEvents.SelectedValue;
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                              @"openWindow('" + ConfirmWindow.ClientID + @"');");
            }
        }

        /// <summary>
        /// Stores "deleteEventSettings" and the event setting id. After confirmation, btnYesNoOk
        /// deletes from Sick_Employee_EventsSettings and then reloads ddlEventSetting.
        /// </summary>
        protected void btnDeleteEventSetting_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddlEventSetting.SelectedValue))
            {
                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte indstilling?";
                Session["action"] = "deleteEventSettings";
                Session["SelectedID"] = ddlEventSetting.SelectedValue;
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                              @"openWindow('" + ConfirmWindow.ClientID + @"');");
            }
        }

        /// <summary>
        /// The confirm window opens only when a keyword set is selected and its value, converted to
        /// a double, is not -1. The language choice is cleared whether or not the window opens.
        /// </summary>
        protected void btnDeleteKeywords_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(ddlKeywords.SelectedValue) && Convert.ToDouble(ddlKeywords.SelectedValue) != -1)
            {
                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte keyword indstilling?";
                Session["action"] = "deleteKeywords";
                Session["SelectedID"] = ddlKeywords.SelectedValue;
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                          @"openWindow('" + ConfirmWindow.ClientID + @"');");
            }
            ddlLanguage.ClearSelection();
        }

        /// <summary>
        /// Stores "deleteRecipient" and the recipient id. After confirmation, btnYesNoOk removes
        /// the row from Sick_Employee_Recepients and reloads ddlRecipients.
        /// </summary>
        protected void btnDeleteRecipient_Click(object sender, System.EventArgs e)
        {
            if (ddlRecipients.SelectedValue != "")
            {
                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte modtager?";
                Session["action"] = "deleteRecipient";
                Session["SelectedID"] = ddlRecipients.SelectedValue;
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                              @"openWindow('" + ConfirmWindow.ClientID + @"');");
            }
        }

        /// <summary>
        /// Checks SelectedItem rather than SelectedValue. With no setting chosen, the info window
        /// explains the problem instead of opening the confirm window. After a confirmed delete,
        /// btnYesNoOk removes the item at ddlSettings.SelectedIndex, so the selection must still
        /// point at the same setting when OK is pressed.
        /// </summary>
        protected void btnDeleteSettings_Click(object sender, System.EventArgs e)
        {
            if (ddlSettings.SelectedItem != null)
            {
                Session["action"] = "deleteSetting";
                Session["SelectedID"] = ddlSettings.SelectedItem.Value;
                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte setting?";
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                              @"openWindow('" + ConfirmWindow.ClientID + @"');");
            }
            else
            {
                lblInfoHeader.Text = "Der skete en fejl";
                lblInfoText.Text = "Ingen setting valgt. Vælg en og prøv igen.";
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadInfoWindow.ClientID + @"');");
            }
        }

        /// <summary>
        /// The checklist is rebuilt from every Sick_Employee_Departments row. This page never
        /// inserts departments itself, so an empty table shows an error and writes an Error entry
        /// to the event log. The entry carries the page path, the name resolved by
        /// GetActualAsyncMethodName, and the item count.
        /// </summary>
        protected void btnEditDepartments_Click(object sender, System.EventArgs e)
        {
            PopulateAllDepartments();
            if (RadChkListDepartments.Items.Count > 0)
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadDepartments.ClientID + @"');");
            else
            {
                ShowError("Fejl", "Der er endnu ingen afdelinger, tjek om services mangler at køre.",
                    "Fejlbeskrivelse: ", false, false);

                Global_asax.objEventLog.WriteEntry(@"(" + HttpContext.Current.Request.Url.AbsolutePath + @")(" +
                    Global_asax.userManagement.GetActualAsyncMethodName("btnEditDepartments_Click") + ") Departments not found | \r\n Count:" + RadChkListDepartments.Items.Count, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The selected template id goes into txtID. PopulateEmail reads it to fill the editor, and
        /// btnEditorSave later uses it to update instead of insert.
        /// </summary>
        protected void btnEditEmail_Click(object sender, System.EventArgs e)
        {
            if (ddlMails.SelectedItem != null)
            {
                txtID.Text = ddlMails.SelectedItem.Value;
                PopulateEmail();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadEmail.ClientID + @"');");
            }
            else
            {
                lblInfoHeader.Text = "Der skete en fejl";
                lblInfoText.Text = "Ingen mail valgt. Vælg en og prøv igen.";
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadInfoWindow.ClientID + @"');");
            }
        }

        /// <summary>
        /// The template dropdown is filled before PopulateEvent, so its SelectedValue can pick the
        /// event's MailTemplateID. txtEventID keeps the id, which is what switches btnEventSave to
        /// its UPDATE branch.
        /// </summary>
        protected void btnEditEvent_Click(object sender, System.EventArgs e)
        {
            if (cbEvents.SelectedValue != "")
            {
                txtEventID.Text = cbEvents.SelectedValue;
                PopulateEmails(ref ddlEventMailTemplates, true);
                PopulateEvent();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                          @"openWindow('" + RadEvent.ClientID + @"');");
            }
        }

        /// <summary>
        /// Same order as btnEditEvent: the template and recipient dropdowns are loaded with their
        /// "null" items first. Then txtEventSettingID is set and PopulateEventSetting selects the
        /// stored links.
        /// </summary>
        protected void btnEditEventSetting_Click(object sender, System.EventArgs e)
        {
            if (ddlEventSetting.SelectedValue != "")
            {
                PopulateEmails(ref ddlEventSettingMails, true);
                PopulateRecipients(ddlEventSettingRecipients);
                txtEventSettingID.Text = ddlEventSetting.SelectedValue;
                PopulateEventSetting();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadCreateEventSetting.ClientID + @"');");
            }
        }

        /// <summary>
        /// Loads the keyword set selected in ddlKeywords, in the language chosen in ddlLanguage,
        /// then opens the window. PopulateSmsKeywordsWindow opens the error window itself when
        /// nothing is selected.
        /// </summary>
        protected void btnEditKeywords_Click(object sender, System.EventArgs e)
        {
            PopulateSmsKeywordsWindow();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadSMSKeywords.ClientID + @"');");
        }

        /// <summary>
        /// Only opens RadEmailSelector. Its template list, ddlMails, is filled at page load and
        /// again after template saves and deletes.
        /// </summary>
        protected void btnEditMailTemplates_Click(object sender, System.EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                 @"openWindow('" + RadEmailSelector.ClientID + @"');");
        }

        /// <summary>
        /// Closes the template selector through the client closeWindow function without writing
        /// anything.
        /// </summary>
        protected void btnEditorCancel_Click(object sender, System.EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                 @"closeWindow('" + RadEmailSelector.ClientID + @"');");
        }

        protected void btnEditorSave_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            // The connection from Connect2SQLServerNoErrorHandling is used without opening it, so
            // this page relies on that call returning an open connection. The using block disposes
            // it even when the early return after the error runs.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand myCommand = new SqlCommand
                {
                    Connection = conn
                };

                if (!String.IsNullOrEmpty(txtID.Text))
                {
                    sbSQL.AppendLine("UPDATE Sick_Employee_MailTemplates");
                    sbSQL.AppendLine("SET Description=@Description, ");
                    sbSQL.AppendLine("MailBody=@MailBody, ");
                    sbSQL.AppendLine("MailSubject=@MailSubject ");
                    sbSQL.AppendLine("WHERE id=@ID");
                    sbSQL.AppendLine("IF @@ROWCOUNT = 0");

                    // SqlClient accepts parameter names with or without the @ prefix, which is why
                    // "ID" here and "@Description" below can be mixed in the same command.
                    myCommand.Parameters.AddWithValue("ID", Convert.ToInt32(txtID.Text));
                }

                sbSQL.AppendLine("INSERT INTO Sick_Employee_MailTemplates");
                sbSQL.AppendLine("(Description, MailBody, MailSubject)");
                sbSQL.AppendLine("VALUES");
                sbSQL.AppendLine("(@Description, @MailBody, @MailSubject)");

                myCommand.Parameters.AddWithValue("@Description", txtName.Text);
                myCommand.Parameters.AddWithValue("@MailBody", RadEditorDK.Content);
                myCommand.Parameters.AddWithValue("@MailSubject", txtSubject.Text);

                myCommand.CommandText = sbSQL.ToString();

                if (myCommand.ExecuteNonQuery() == 0)
                {
                    ShowError("Fejl", "Der skete en fejl under gemning af Sick_Employee_MailTemplates", " ", true, false);
                    return;
                }
                // After a successful save, the department list, the editor fields and ddlMails are
                // refreshed. For a fresh insert txtID stays empty, so PopulateEmail returns
                // without touching the editor.
                PopulateActiveDepartments();
                PopulateEmail();
                PopulateEmails(ref ddlMails, false);
            }
        }

        protected void btnEditRecipient_Click(object sender, System.EventArgs e)
        {
            if (ddlRecipients.SelectedValue != "")
            {
                txtRecipientsID.Text = ddlRecipients.SelectedValue;
                PopulateRecipient();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                    @"openWindow('" + RadCreateRecipients.ClientID + @"');");
            }
        }

        /// <summary>
        /// ddlRecipients is reloaded before radRecipients opens, so the list reflects saves and
        /// deletes made since the page loaded.
        /// </summary>
        protected void btnEditRecipients_Click(object sender, System.EventArgs e)
        {
            PopulateRecipients(ddlRecipients);
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + radRecipients.ClientID + @"');");
        }

        protected void btnEditSMSKeywords_Click(object sender, System.EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + KeywordsSettings.ClientID + @"');");
        }

        /// <summary>
        /// Registers a startup script that calls the client-side close() function when the page
        /// next loads.
        /// </summary>
        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "closeScript", "close();", true);
        }

        /// <summary>
        /// The selected day item decides the kind of event. The three report-type items carry an
        /// EventType attribute, so sqlString is non-null and the row stores that Event with Days 0.
        /// Day items have no attribute, so they store Event 0 with their value as Days. Example:
        /// "14 dage" has value "13", so the row gets Event 0 and Days 13. "Ved modtagelse af
        /// raskmelding" stores Event 3 and Days 0.
        /// </summary>
        protected void btnEventSave_Click(object sender, System.EventArgs e)
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            StringBuilder sbSQL = new StringBuilder();

            string sqlString = ((WebControl)ddlEventDays.SelectedItem).Attributes["EventType"];

            // hvis den indeholder et id skal eventen updates
            if (!String.IsNullOrEmpty(txtEventID.Text))
            {
                sbSQL.AppendLine("UPDATE Sick_Employee_Events SET");
                sbSQL.AppendLine("Description = @Description,");
                if (sqlString != null)
                {
                    sbSQL.AppendLine("Event = @EventType,");
                    sbSQL.AppendLine("Days = '0',");
                    myCommand.Parameters.AddWithValue("EventType", Convert.ToInt32(sqlString));
                }
                else
                {
                    sbSQL.AppendLine("Event = '0',");
                    sbSQL.AppendLine("Days = @Days, ");
                    myCommand.Parameters.AddWithValue("Days", Convert.ToInt32(ddlEventDays.SelectedValue));
                }

                // A "null" template choice becomes MailTemplateID = NULL written into the SQL
                // text. No parameter is added in that case, so Convert.ToInt32 never runs on the
                // sentinel string.
                if (ddlEventMailTemplates.SelectedValue != "null")
                {
                    sbSQL.AppendLine("MailTemplateID = @MailTemplateID");
                    myCommand.Parameters.AddWithValue("MailTemplateID", Convert.ToInt32(ddlEventMailTemplates.SelectedValue));
                }
                else
                {
                    sbSQL.AppendLine("MailTemplateID = NULL");
                }
                sbSQL.AppendLine("WHERE id = @ID");
                myCommand.Parameters.AddWithValue("ID", Convert.ToInt32(txtEventID.Text));
                // new
            }
            else
            {
                // The INSERT's value list is assembled in two pieces. The first fixes Event and
                // Days and opens the parenthesis; the second supplies the template id or NULL and
                // closes it. Every branch must therefore end with ")".
                sbSQL.AppendLine("INSERT INTO Sick_Employee_Events");
                sbSQL.AppendLine("(Description, Event, Days, MailTemplateID)");
                sbSQL.AppendLine("VALUES");

                if (sqlString != null)
                {
                    sbSQL.AppendLine("(@Description, @EventType, 0, ");
                    myCommand.Parameters.AddWithValue("EventType", Convert.ToInt32(sqlString));

                    if (ddlEventMailTemplates.SelectedValue != "null")
                    {
                        sbSQL.AppendLine("@MailTemplateID)");
                        myCommand.Parameters.AddWithValue("MailTemplateID", Convert.ToInt32(ddlEventMailTemplates.SelectedValue));
                    }
                    else
                        sbSQL.AppendLine("NULL)");
                }
                else
                {
                    sbSQL.AppendLine("(@Description, 0, @Days,");
                    myCommand.Parameters.AddWithValue("Days", Convert.ToInt32(ddlEventDays.SelectedValue));
                    if (ddlEventMailTemplates.SelectedValue != "null")
                    {
                        sbSQL.AppendLine("@MailTemplateID)");
                        myCommand.Parameters.AddWithValue("MailTemplateID", Convert.ToInt32(ddlEventMailTemplates.SelectedValue));
                    }
                    else
                        sbSQL.AppendLine("NULL)");
                }
            }

            myCommand.CommandText = sbSQL.ToString();
            // Description is bound after either branch has built its text. SqlClient matches
            // parameters by name, so the order in which they are added does not matter. The combo
            // is reloaded so a new or renamed event appears in cbEvents.
            myCommand.Parameters.AddWithValue("Description", txtEventDescription.Text);
            myCommand.ExecuteNonQuery();
            conn.Close();
            PopulateEventsComboBox();
        }

        /// <summary>
        /// The reminder dropdown and its stored value are loaded before the window opens, so the
        /// window shows the current setting.
        /// </summary>
        protected void btnMailReminder_Click(object sender, System.EventArgs e)
        {
            PopulateMailReminder();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadMailReminder.ClientID + @"');");
        }

        protected void btnRecipientsSave_Click(object sender, System.EventArgs e)
        {
            // hvis den indeholder et id skal eventen updates
            string sqlString;
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            if (!String.IsNullOrEmpty(txtRecipientsID.Text))
            {
                sqlString = @"
UPDATE Sick_Employee_Recepients SET
Description = @Description,
MailAdress = @MailAdress
WHERE id = @ID
";
            }
            else
            {
                sqlString = @"
INSERT INTO Sick_Employee_Recepients
(Description, MailAdress)
VALUES
(@Description, @MailAdress)
";
            }
            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            myCommand.Parameters.AddWithValue("Description", txtRecipientDescription.Text);
            myCommand.Parameters.AddWithValue("MailAdress", txtRecipientsEmail.Text);
            if (!String.IsNullOrEmpty(txtRecipientsID.Text))
                myCommand.Parameters.AddWithValue("ID", Convert.ToInt32(txtRecipientsID.Text));
            myCommand.ExecuteNonQuery();
            conn.Close();
            PopulateRecipients(ddlRecipients);
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + radRecipients.ClientID + @"');");
        }

        protected void btnSaveActiveDepartments_Click(object sender, System.EventArgs e)
        {
            string sqlString = "";
            SqlCommand myCommand = new SqlCommand();
            foreach (RadListBoxItem li in RadChkListDepartments.Items)
            {
                int index = li.Index;
                string initialAttribute = ((WebControl)li).Attributes["initialValue"];
                string controlAttribute = li.Checked.ToString();
                if (controlAttribute != initialAttribute)
                {
                    sqlString += String.Format(@"
UPDATE Sick_Employee_Departments SET
ShowOnWeb = @ShowOnWeb_{0} WHERE
(DepartmentID = @DepartmentID_{1});
", index, index);

                    myCommand.Parameters.AddWithValue(String.Format(@"@ShowOnWeb_{0}", index), li.Checked);
                    // li.Value holds DepartmentID, not the ID column, which is why this UPDATE
                    // filters on DepartmentID while the assign window works with ID.
                    myCommand.Parameters.AddWithValue(String.Format(@"@DepartmentID_{0}", index), li.Value);
                }
            }
            if (sqlString.Length > 0)
            {
                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    myCommand.CommandText = sqlString;
                    myCommand.Connection = conn;
                    // ddlDepartments lists only rows with ShowOnWeb true, so it is reloaded
                    // whenever at least one row changed.
                    if (myCommand.ExecuteNonQuery() != 0)
                        PopulateActiveDepartments();
                }
            }
        }

        /// <summary>
        /// Rewrites all three links of the department in txtDepartmentID in one UPDATE. A "null"
        /// choice writes NULL and so clears an existing link. The row is found by
        /// Sick_Employee_Departments.ID, the value that ddlDepartments items carry. An empty
        /// txtDepartmentID returns before any connection is opened.
        /// </summary>
        protected void btnSaveAssignedDepartments_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();

            if (String.IsNullOrEmpty(txtDepartmentID.Text))
                return;

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            // The commas are placed so the last SET item has none. The first two assignments
            // always end with a comma and the recipient assignment never does, whichever branch
            // each takes.
            sbSQL.AppendLine("UPDATE [Sick_Employee_Departments] SET");
            if (ddlEventSettingsDepartments.SelectedValue != "null")
            {
                sbSQL.AppendLine("[Sick_Employee_Settings_EventsSettingsID] = @Sick_Employee_Settings_EventsSettingsID,");
                myCommand.Parameters.AddWithValue("@Sick_Employee_Settings_EventsSettingsID", Convert.ToInt32(ddlEventSettingsDepartments.SelectedValue));
            }
            else
                sbSQL.AppendLine("[Sick_Employee_Settings_EventsSettingsID] = NULL,");

            if (ddlMailTemplateDepartments.SelectedValue != "null")
            {
                sbSQL.AppendLine("[Sick_Employee_MailTemplatesID] = @Sick_Employee_MailTemplatesID,");
                myCommand.Parameters.AddWithValue("@Sick_Employee_MailTemplatesID", Convert.ToInt32(ddlMailTemplateDepartments.SelectedValue));
            }
            else
                sbSQL.AppendLine("[Sick_Employee_MailTemplatesID] = NULL,");

            if (ddlRecipientsDepartments.SelectedValue != "null")
            {
                sbSQL.AppendLine("[Sick_Employee_RecipientsID] = @Sick_Employee_RecipientsID");
                myCommand.Parameters.AddWithValue("@Sick_Employee_RecipientsID", Convert.ToInt32(ddlRecipientsDepartments.SelectedValue));
            }
            else
                sbSQL.AppendLine("[Sick_Employee_RecipientsID] = NULL");

            sbSQL.AppendLine("WHERE id = @ID");
            myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtDepartmentID.Text));

            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// Same shape as btnSaveAssignedDepartments, but for the settings row in txtSettingsID. The
        /// keyword set and the event setting are written together, a "null" choice writes NULL, and
        /// an empty txtSettingsID returns without writing.
        /// </summary>
        protected void btnSaveAssignedEventSetting_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();

            if (String.IsNullOrEmpty(txtSettingsID.Text))
                return;

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            sbSQL.AppendLine("UPDATE [Sick_Employee_Settings] SET");
            if (ddlKeywordsSettings.SelectedValue != "null")
            {
                sbSQL.AppendLine("[KeywordSettingsID] = @KeywordSettingsID,");
                myCommand.Parameters.AddWithValue("@KeywordSettingsID", Convert.ToInt32(ddlKeywordsSettings.SelectedValue));
            }
            else
                sbSQL.AppendLine("[KeywordSettingsID] = NULL,");

            if (ddlEventSettings.SelectedValue != "null")
            {
                sbSQL.AppendLine("[Sick_Employee_Settings_EventsSettingsID] = @Sick_Employee_Settings_EventsSettingsID");
                myCommand.Parameters.AddWithValue("@Sick_Employee_Settings_EventsSettingsID", Convert.ToInt32(ddlEventSettings.SelectedValue));
            }
            else
                sbSQL.AppendLine("[Sick_Employee_Settings_EventsSettingsID] = NULL");

            sbSQL.AppendLine("WHERE id = @ID");
            myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtSettingsID.Text));

            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
        }

        protected void btnSaveEventSetting_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            // hvis den indeholder et id skal eventen updates
            if (!String.IsNullOrEmpty(txtEventSettingID.Text))
            {
                sbSQL.AppendLine("UPDATE Sick_Employee_EventsSettings SET");
                sbSQL.AppendLine("Description = @Description,");

                if (ddlEventSettingMails.SelectedValue != "null")
                {
                    sbSQL.AppendLine("Sick_Employee_MailTemplatesID = @Sick_Employee_MailTemplatesID,");
                    myCommand.Parameters.AddWithValue("Sick_Employee_MailTemplatesID", Convert.ToInt32(ddlEventSettingMails.SelectedValue));
                }
                else
                {
                    sbSQL.AppendLine("Sick_Employee_MailTemplatesID = NULL,");
                }

                if (ddlEventSettingRecipients.SelectedValue != "null")
                {
                    sbSQL.AppendLine("Sick_Employee_RecipientsID = @Sick_Employee_RecipientsID");
                    myCommand.Parameters.AddWithValue("@Sick_Employee_RecipientsID", Convert.ToInt32(ddlEventSettingRecipients.SelectedValue));
                }
                else
                {
                    sbSQL.AppendLine("Sick_Employee_RecipientsID = NULL");
                }
                sbSQL.AppendLine("WHERE id = @ID");

                myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtEventSettingID.Text));
            }
            else
            {
                sbSQL.AppendLine("INSERT INTO Sick_Employee_EventsSettings");
                sbSQL.AppendLine("(Description, Sick_Employee_MailTemplatesID, Sick_Employee_RecipientsID)");
                sbSQL.AppendLine("VALUES");

                if (ddlEventSettingMails.SelectedValue != "null")
                {
                    sbSQL.AppendLine("(@Description, @Sick_Employee_MailTemplatesID,");
                    myCommand.Parameters.AddWithValue("@Sick_Employee_MailTemplatesID", Convert.ToInt32(ddlEventSettingMails.SelectedValue));
                }
                else
                {
                    sbSQL.AppendLine("(@Description, NULL,");
                }

                if (ddlEventSettingRecipients.SelectedValue != "null")
                {
                    sbSQL.AppendLine("@Sick_Employee_RecipientsID)");
                    myCommand.Parameters.AddWithValue("@Sick_Employee_RecipientsID", Convert.ToInt32(ddlEventSettingRecipients.SelectedValue));
                }
                else
                {
                    sbSQL.AppendLine("NULL)");
                }

                myCommand.Parameters.AddWithValue("@Description", txtEventSettingDescription.Text);
            }
            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
            PopulateEventSettings();
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so the reminder template is written to every
        /// Sick_Employee_Settings row, and PopulateMailReminder reads it back from the first row
        /// returned. Index 0 is the "Ingen" item PopulateMailReminder adds, so choosing it stores
        /// NULL.
        /// </summary>
        protected void btnSaveMailReminder_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            sbSQL.AppendLine("UPDATE Sick_Employee_Settings set");

            if (ddlMailReminderTemplates.SelectedIndex != 0)
            {
                sbSQL.AppendLine("sick_employee_MailTemplatesID = @sick_employee_MailTemplatesID");
                myCommand.Parameters.AddWithValue("@sick_employee_MailTemplatesID", Convert.ToInt32(ddlMailReminderTemplates.SelectedItem.Value));
            }
            else
            {
                sbSQL.AppendLine("sick_employee_MailTemplatesID = NULL");
            }

            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// Creates a Sick_Employee_Settings row from the setup window. It stores the chosen
        /// Students column names for department id and description, the admin system, and the
        /// request host as URL, which IsColumnSelected later matches for users who are not global
        /// admins. A blank description stops with an error before any database call.
        /// </summary>
        protected void btnSaveSelectedColumn_Click(object sender, System.EventArgs e)
        {
            string Description = txtDescription.Text;
            if (String.IsNullOrEmpty(Description))
            {
                ShowError("Fejl", "Mangler indtasting i beskrivelsesfeltet", "Fejlbeskrivelse: ", false, false);
                return;
            }

            string IDColumn = ddlIDColumns.SelectedItem.Text;
            string DescriptionColumn = ddlDescriptionColumns.SelectedItem.Text;
            string URL = Request.Url.Host;
            string adminSystem = ddlAdminSystem.SelectedItem.Text;

            int intID;

            // The INSERT and the SELECT run as one batch, so SCOPE_IDENTITY returns the id of this
            // insert. It is converted to int, which ExecuteScalar hands back for the
            // Convert.ToInt32 below.
            string sqlString = @"
INSERT INTO Sick_Employee_Settings
(Description, DepartmentColumn, DescriptionColumn, URL, AdminSystem)
VALUES 
(@Description, @DepartmentColumn, @DescriptionColumn, @URL, @AdminSystem);

Select Convert(int, SCOPE_IDENTITY()) As ID
";

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand myCommand = new SqlCommand(sqlString, conn);
                myCommand.Parameters.AddWithValue("@Description", Description);
                myCommand.Parameters.AddWithValue("@DepartmentColumn", IDColumn);
                myCommand.Parameters.AddWithValue("@DescriptionColumn", DescriptionColumn);
                myCommand.Parameters.AddWithValue("@URL", URL);
                myCommand.Parameters.AddWithValue("@AdminSystem", adminSystem);

                intID = Convert.ToInt32(myCommand.ExecuteScalar());
            }

            // With a new id, the setting is added to ddlSettings, the list is sorted, the new item
            // is selected by value, and the setup fields are reset. The page then gets the full
            // fill sequence that Page_Load uses once settings exist. This matters when the setting
            // came from the forced setup window, because in that case the page's lists were never
            // filled.
            if (intID != 0)
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = intID.ToString(),
                    Text = Description
                };

                ddlSettings.Items.Add(item);
                ddlSettings.Items.Sort();
                ddlSettings.SelectedIndex = ddlSettings.FindItemByValue(intID.ToString()).Index;
                txtDescription.Text = "";
                ddlIDColumns.SelectedIndex = 0;
                ddlDescriptionColumns.SelectedIndex = 0;
                ddlAdminSystem.SelectedIndex = 0;

                lblInfoHeader.Text = "Ændringer gemt";
                lblInfoText.Text = @"Dine ændringer er blevet gem, men vær opmærksom på at der kan gå op til 5 minutter, før at afdelingerne bliver hentet.<br /><br />Du kan evt. bruge ventetiden på at udfylde SMS keywords.";
                ChangeLanguage();
                PopulateEventSettings();
                PopulateEventsComboBox();
                PopulateSettings();
                PopulateActiveDepartments();
                PopulateEmails(ref ddlMails, false);
                PopulateSmsKeywordsDropDown(ddlKeywords, false);
                PopulateLanguages();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                              @"openWindow('" + RadInfoWindow.ClientID + @"');");
            }
        }

        protected void btnSaveSelectedEvents_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb_sqlString = new StringBuilder();
            SqlCommand myCommand = new SqlCommand();

            for (int i = 0, loopTo = lbEvents.Items.Count - 1; i <= loopTo; i++)
            {
                var item = lbEvents.Items[i];
                myCommand.Parameters.AddWithValue(string.Format("MyEventID_{0}", i), Convert.ToInt32(item.Value));
                string xref = ((WebControl)(item)).Attributes["xref"];

                // A newly checked event gets a link row with no template. SCOPE_IDENTITY in the
                // recipient INSERT appended further down for the same item picks up that row's id.
                // The two statements therefore follow each other in the batch, with no other
                // insert between them.
                if (String.IsNullOrEmpty(xref) & item.Checked)
                {
                    sb_sqlString.AppendLine(string.Format(@"
INSERT INTO [Sick_Employee_Xref_Event_EventsSettings_MailTemplates]
([Sick_Employee_EventsSettingsID], [Sick_Employee_EventID], [Sick_Employee_MailTemplatesID])
VALUES
(@EventSettingsID, @MyEventID_{0}, NULL)
", i));
                }

                myCommand.Parameters.AddWithValue(string.Format("Sick_Employee_EventsSettingsID_{0}", i), Convert.ToInt32(ddlEventSetting.SelectedValue));
                if (item.Checked)
                {
                    // The recipient dropdown is read as the item's child control at index 1, the
                    // position PopulateEventsCheckBox fills. A "null" choice adds no recipient
                    // statement, so an existing recipient row stays as it is.
                    RadDropDownList ddl = ((Control)(item)).Controls[1] as RadDropDownList;
                    if (ddl.SelectedValue != "null")
                    {
                        myCommand.Parameters.AddWithValue(string.Format("RddSelected_{0}", i), Convert.ToInt32(ddl.SelectedValue));
                        myCommand.Parameters.AddWithValue(string.Format("EventXref_{0}", i), xref);

                        // For an existing link, the recipient row is updated through the link
                        // found by event and setting. When no recipient row exists yet, @@RowCount
                        // is 0 and one is inserted for that same link.
                        if (!String.IsNullOrEmpty(xref))
                        {
                            sb_sqlString.AppendLine(string.Format(@"
Update [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable] Set Sick_Employee_RecipientsID = @RddSelected_{0}
Where
Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID = (
    select top 1 id from Sick_Employee_Xref_Event_EventsSettings_MailTemplates
    where
    Sick_Employee_EventID = @EventXref_{1}
    and Sick_Employee_EventsSettingsID = @Sick_Employee_EventsSettingsID_{2}
)

If @@RowCount = 0
    INSERT INTO [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable]
    (Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID, Sick_Employee_RecipientsID)
    VALUES
    ((select top 1 id from Sick_Employee_Xref_Event_EventsSettings_MailTemplates where Sick_Employee_EventID = @EventXref_{3} and Sick_Employee_EventsSettingsID = @Sick_Employee_EventsSettingsID_{4}), @RddSelected_{5})
", i, i, i, i, i, i));
                        }
                        else
                        {
                            sb_sqlString.AppendLine(string.Format(@"
INSERT INTO [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable] (Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID, Sick_Employee_RecipientsID)
VALUES
(SCOPE_IDENTITY(), @RddSelected_{0})
", i));
                        }
                    }
                }

                // A previously linked event that is now unchecked has its link row for this
                // setting deleted. The recipient cleanup appended after the loop runs in the same
                // batch.
                if (!String.IsNullOrEmpty(xref) & !item.Checked)
                {
                    sb_sqlString.AppendLine(string.Format(@"
DELETE FROM [Sick_Employee_Xref_Event_EventsSettings_MailTemplates]
WHERE
[Sick_Employee_EventsSettingsID] = @Sick_Employee_EventsSettingsID_{0}
AND [Sick_Employee_EventID] = @MyEventID_{1}
", i, i));
                }
            }
            // Parameters are added for every item, but a connection is opened only when at least
            // one statement was produced.
            if (sb_sqlString.Length > 0)
            {
                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // Appended last, so it runs after all per-item statements and removes any
                    // recipient row left with a NULL link id. @EventSettingsID is bound only here,
                    // as a string, because only the link INSERTs use it.
                    sb_sqlString.AppendLine("Delete from [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable] where Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID is NULL");
                    myCommand.Connection = conn;
                    myCommand.CommandText = sb_sqlString.ToString();
                    myCommand.Parameters.AddWithValue("EventSettingsID", ddlEventSetting.SelectedValue);

                    myCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// ddlLanguage picks which three keyword columns are written: "dk" targets the _DK columns
        /// and any other value the _UK ones. An update changes only that language's columns and the
        /// description, so both languages can be filled by saving twice. Example: a new set saved
        /// with "eng" stores the texts in Sick_UK, Child_UK and Healthy_UK and empty strings in the
        /// three _DK columns.
        /// </summary>
        protected void btnSaveSMSKeywords_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            // hvis den indeholder et id skal eventen updates
            if (!String.IsNullOrEmpty(txtKeywordID.Text))
            {
                sbSQL.AppendLine("UPDATE Sick_Employee_SMSkeywords SET");
                sbSQL.AppendLine("Description = @Description,");
                if (ddlLanguage.SelectedValue == "dk")
                {
                    sbSQL.AppendLine("Sick_DK = @SickKeyword,");
                    sbSQL.AppendLine("Child_DK = @SickChildKeyword,");
                    sbSQL.AppendLine("Healthy_DK = @HealthyKeyword");
                }
                else
                {
                    sbSQL.AppendLine("Sick_UK = @SickKeyword,");
                    sbSQL.AppendLine("Child_UK = @SickChildKeyword,");
                    sbSQL.AppendLine("Healthy_UK = @HealthyKeyword");
                }
                sbSQL.AppendLine("WHERE id = @ID");

                myCommand.Parameters.AddWithValue("ID", Convert.ToInt32(txtKeywordID.Text));
            }
            else
            {
                sbSQL.AppendLine("INSERT INTO Sick_Employee_SMSkeywords");
                sbSQL.AppendLine("(Description, Sick_DK, Child_DK, Healthy_DK, Sick_UK, Child_UK, Healthy_UK)");
                sbSQL.AppendLine("VALUES");
                if (ddlLanguage.SelectedValue == "dk")
                {
                    sbSQL.AppendLine("(@Description, @SickKeyword, @SickChildKeyword, @HealthyKeyword, '', '', '')");
                }
                else
                {
                    sbSQL.AppendLine("(@Description, '', '', '', @SickKeyword, @SickChildKeyword, @HealthyKeyword)");
                }
            }
            myCommand.CommandText = sbSQL.ToString();
            myCommand.Parameters.AddWithValue("Description", txtKeywordsDescription.Text);
            myCommand.Parameters.AddWithValue("SickKeyword", txtSickKeyword.Text);
            myCommand.Parameters.AddWithValue("SickChildKeyword", txtSickWithChildKeyword.Text);
            myCommand.Parameters.AddWithValue("HealthyKeyword", txtHealthyKeyword.Text);
            myCommand.ExecuteNonQuery();
            conn.Close();
            PopulateSmsKeywordsDropDown(ddlKeywords, false);
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so start and end time are written to every
        /// Sick_Employee_Settings row, and an empty picker stores NULL. SelectedTime holds a
        /// TimeSpan, matching the TimeSpan? cast PopulateTimeSettings uses when reading the values
        /// back.
        /// </summary>
        protected void btnSaveTimeSettings_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            sbSQL.AppendLine("UPDATE Sick_Employee_Settings set ");

            if (RadStartTimePicker.SelectedTime.HasValue)
            {
                sbSQL.AppendLine("StartTime = @StartTime,");
                myCommand.Parameters.AddWithValue("@StartTime", RadStartTimePicker.SelectedTime);
            }
            else
            {
                sbSQL.AppendLine("StartTime = NULL,");
            }

            if (RadEndTimePicker.SelectedTime.HasValue)
            {
                sbSQL.AppendLine("EndTime = @EndTime");
                myCommand.Parameters.AddWithValue("@EndTime", RadEndTimePicker.SelectedTime);
            }
            else
            {
                sbSQL.AppendLine("EndTime = NULL");
            }

            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// The watch settings are written to every settings row. Template and recipient become NULL
        /// when nothing or the "null" item is selected. Interval and sick-period count become NULL
        /// only when no item is selected at all.
        /// </summary>
        protected void btnSaveWatch_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand
            {
                Connection = conn
            };

            sbSQL.AppendLine("UPDATE Sick_Employee_Settings set");

            if (ddlWatchMailTemplate.SelectedIndex != -1 && ddlWatchMailTemplate.SelectedItem.Value != "null")
            {
                sbSQL.AppendLine("WatchMailTemplatesID = @WatchMailTemplatesID,");
                myCommand.Parameters.AddWithValue("@WatchMailTemplatesID", Convert.ToInt32(ddlWatchMailTemplate.SelectedItem.Value));
            }
            else
            {
                sbSQL.AppendLine("WatchMailTemplatesID = NULL,");
            }

            if (ddlWatchInterval.SelectedIndex != -1)
            {
                sbSQL.AppendLine("WatchInterval = @WatchInterval,");
                myCommand.Parameters.AddWithValue("@WatchInterval", Convert.ToInt32(ddlWatchInterval.SelectedItem.Value));
            }
            else
            {
                sbSQL.AppendLine("WatchInterval = NULL,");
            }

            if (ddlWatchSickPeriods.SelectedIndex != -1)
            {
                sbSQL.AppendLine("WatchSickPeriods = @WatchSickPeriods,");
                myCommand.Parameters.AddWithValue("@WatchSickPeriods", Convert.ToInt32(ddlWatchSickPeriods.SelectedItem.Value));
            }
            else
            {
                sbSQL.AppendLine("WatchSickPeriods = NULL,");
            }

            if (ddlWatchRecipient.SelectedIndex != -1 && ddlWatchRecipient.SelectedItem.Value != "null")
            {
                sbSQL.AppendLine("WatchRecipientID = @WatchRecipientID,");
                myCommand.Parameters.AddWithValue("@WatchRecipientID", Convert.ToInt32(ddlWatchRecipient.SelectedItem.Value));
            }
            else
            {
                sbSQL.AppendLine("WatchRecipientID = NULL,");
            }

            // WatchCountChildSick is always written from the checkbox. As the one SET line with no
            // comma, and always present, it lets every earlier line end with a comma.
            sbSQL.AppendLine("WatchCountChildSick = @WatchCountChildSick");
            myCommand.Parameters.AddWithValue("@WatchCountChildSick", chkWatchCountSick.Checked);

            myCommand.CommandText = sbSQL.ToString();
            myCommand.ExecuteNonQuery();
            conn.Close();
        }

        protected void btnSMSKeywordCancel_Click(object sender, System.EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"closeWindow('" + KeywordsSettings.ClientID + @"');");

        }

        /// <summary>
        /// The stored start and end times are loaded into the pickers before the window opens.
        /// </summary>
        protected void btnTimeSettings_Click(object sender, System.EventArgs e)
        {
            PopulateTimeSettings();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadTimeSettingsWindow.ClientID + @"');");
        }

        /// <summary>
        /// Builds the watch dropdowns and selects the stored values before the window opens.
        /// </summary>
        protected void btnWatchSickPeriods_Click(object sender, System.EventArgs e)
        {
            PopulateWatchSick();
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + RadWatchSickPeriods.ClientID + @"');");
        }

        protected void btnYesNoOk_Click(object sender, System.EventArgs e)
        {
            StringBuilder sbSQL = new StringBuilder();
            int intID = 0;
            if (Session["SelectedID"] != null)
            {
                intID = Convert.ToInt32(Session["SelectedID"]);
            }

            if (intID == 0)
            {
                ShowError("Fejl", "Der skete en fejl under sletning", "", false, false);
                return;
            }
            switch (Session["action"].ToString())
            {
                case "deleteMail":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_MailTemplates WHERE ID=@TempId");
                    break;
                case "deleteSetting":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_Settings WHERE id =@TempId");
                    break;
                case "deleteEvent":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_Events WHERE id =@TempId");
                    break;
                case "deleteRecipient":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_Recepients WHERE id =@TempId");
                    break;
                case "deleteEventSettings":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_EventsSettings WHERE id = @TempId");
                    break;
                case "deleteKeywords":
                    sbSQL.AppendLine("DELETE FROM Sick_Employee_SMSkeywords WHERE id = @TempId");
                    break;
                default:
                    ShowError("Wrong action", "The given action was not found. Try again.", @"ID:" + intID + @"; Action:" + Session["action"].ToString(),
                        false, false);
                    break;
            }

            // The DELETE runs in a using block, so the connection is closed on the early error
            // return as well.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand myCommand = new SqlCommand(sbSQL.ToString(), conn);
                myCommand.Parameters.AddWithValue("@TempId", intID);

                if (myCommand.ExecuteNonQuery() == 0)
                {
                    ShowError("Fejl", "Der skete en fejl under sletning", "", false, false);
                    return;
                }

                // Only the list that showed the removed row is refreshed. A deleted setting is
                // removed from ddlSettings by position and the department list is reloaded. The
                // other actions reload their dropdown from the database, and each branch returns
                // once its list is done.
                if (Session["action"].ToString() == "deleteSetting")
                {
                    ddlSettings.Items.RemoveAt(ddlSettings.SelectedIndex);
                    PopulateActiveDepartments();
                    ddlSettings.ClearSelection();
                    return;
                }
                if (Session["action"].ToString() == "deleteEvent")
                {
                    PopulateEventsComboBox();
                    return;
                }
                if (Session["action"].ToString() == "deleteRecipient")
                {
                    PopulateRecipients(ddlRecipients);
                    return;
                }
                if (Session["action"].ToString() == "deleteMail")
                {
                    PopulateEmails(ref ddlMails, false);
                    return;
                }
                if (Session["action"].ToString() == "deleteEventSettings")
                {
                    PopulateEventSettings();
                    return;
                }
                if (Session["action"].ToString() == "deleteKeywords")
                    PopulateSmsKeywordsDropDown(ddlKeywords, false);
            }

        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the page's texts in three layers. First come translation keys through
        /// GetTranslationText, then English literals, then a switch on the user's language code
        /// that overwrites the literals for the codes it lists. Codes without a case keep the
        /// English text. Later assignments win, so the tooltips set from translation keys above are
        /// replaced by the literal tooltips further down.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            ibtnShowFullErrorDescription.ToolTip = Global_asax.GetTranslationText("click_here_to_see_the_full_error_description");

            module_header.Text = Global_asax.GetTranslationText("setup_of_sick_absence_for_employees");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("here_you_can_change_the_settings_used_for_sick_absence_for_employees") + "</p>";
            FunctionPanelHeaderLbl.Text = Global_asax.GetTranslationText("absence_for_employees_setup");
            ddlSettings.DefaultMessage = Global_asax.GetTranslationText("select_a_setting");
            ddlDepartments.DefaultMessage = Global_asax.GetTranslationText("select_a_department");
            ddlKeywords.DefaultMessage = Global_asax.GetTranslationText("select_a_keyword_setting");
            ddlMails.DefaultMessage = Global_asax.GetTranslationText("select_an_email_template");
            ddlRecipients.DefaultMessage = Global_asax.GetTranslationText("select_a_recipient");
            ddlEventSetting.DefaultMessage = Global_asax.GetTranslationText("select_an_event_setting");


            lblAssignEventSettingHeadline.Text = Global_asax.GetTranslationText("assign_an_event_setting");
            lblAssignEventSettingHelpline.Text = Global_asax.GetTranslationText("here_you_can_add_an_event_setting_to_be_used_for_the_selected_setting");
            lblCreateRecipientsHeadline.Text = Global_asax.GetTranslationText("create_new_recipient");
            lblCreateRecipientsHelpline.Text = Global_asax.GetTranslationText("create_a_new_recipient_use_the__symbol_to_separate_emails");
            lblDepartmentHelpline.Text = Global_asax.GetTranslationText("select_active_departments");
            lblDepartmentHelplineHeadline.Text = Global_asax.GetTranslationText("select_the_active_departments_which_you_will_use_to_make_rules_once_these_have_been_selected_they_will_be_available_in_the_dropdown_menu_under_departments");
            lblEditDepartments.ToolTip = Global_asax.GetTranslationText("manage_departments");
            lblEditKeywords.ToolTip = Global_asax.GetTranslationText("manage_keywords");
            lblEditMailTemplates.ToolTip = Global_asax.GetTranslationText("manage_emails");
            lblEditReciptients.ToolTip = Global_asax.GetTranslationText("manage_recipients");
            lblEventHeadline.Text = Global_asax.GetTranslationText("events");
            lblEventHelpline.Text = Global_asax.GetTranslationText("here_you_can_create_an_event");
            lblSelectMailHelpline.Text = Global_asax.GetTranslationText("here_you_can_create_edit_and_delete_email_templates");
            lblSelectEventHelpline.Text = Global_asax.GetTranslationText("select_events_to_be_assigned_to_event_setting");
            lblSelectColumnHeadline.Text = Global_asax.GetTranslationText("setup");
            lblSelectColumnHelpline.Text = Global_asax.GetTranslationText("create_a_new_setting_department_fields_will_be_pulled_from_the_students_table");
            lblRecipientsHeadline.Text = Global_asax.GetTranslationText("setup_of_recipients");
            lblRecipientsHelpline.Text = Global_asax.GetTranslationText("here_you_can_create_edit_and_delete_recipients");
            lblKeywordsHeadline.Text = Global_asax.GetTranslationText("setup_of_sms_keywords");
            lblKeywordsHelpline.Text = Global_asax.GetTranslationText("here_you_can_create_edit_and_delete_sms_keywords");
            lblDepartmentsHelpline.Text = Global_asax.GetTranslationText("select_a_department");
            btnAddMailToDepartment.Text = Global_asax.GetTranslationText("assign");
            btnAssignEventSetting.Text = Global_asax.GetTranslationText("assign");
            btnAssignEvents.Text = Global_asax.GetTranslationText("assign");
            lblAssignSettingHeadline.Text = Global_asax.GetTranslationText("assign_setting");
            lblAssignMailTemplateDepartment.Text = Global_asax.GetTranslationText("email_template");
            lblAssignEventSettingsToDepartment.Text = Global_asax.GetTranslationText("settings");
            btnAddEmail.Text = Global_asax.GetTranslationText("create");
            btnAddKeywords.Text = Global_asax.GetTranslationText("create");
            btnAssignedDepartmentsCancel.Text = Global_asax.GetTranslationText("cancel");
            btnCancelAssign.Text = Global_asax.GetTranslationText("cancel");
            btnCancelEvent.Text = Global_asax.GetTranslationText("cancel");
            btnCancelEventSetting.Text = Global_asax.GetTranslationText("cancel");
            btnCancelSelectEvents.Text = Global_asax.GetTranslationText("cancel");
            btnCancelSelectedColumn.Text = Global_asax.GetTranslationText("cancel");
            btnCreateEvent.Text = Global_asax.GetTranslationText("create");
            btnCreateEventSetting.Text = Global_asax.GetTranslationText("create");
            btnRecipientsSave.Text = Global_asax.GetTranslationText("save");
            btnRecipientsCancel.Text = Global_asax.GetTranslationText("cancel");
            btnSMSKeywordCancel.Text = Global_asax.GetTranslationText("cancel");
            btnSaveActiveDepartments.Text = Global_asax.GetTranslationText("save");
            btnSaveAssignedDepartments.Text = Global_asax.GetTranslationText("save");
            btnSaveAssignedEventSetting.Text = Global_asax.GetTranslationText("save");
            btnSaveEventSetting.Text = Global_asax.GetTranslationText("save");
            btnSaveSMSKeywords.Text = Global_asax.GetTranslationText("save");
            btnSaveSelectedColumn.Text = Global_asax.GetTranslationText("save");
            btnSaveSelectedEvents.Text = Global_asax.GetTranslationText("save");
            btnYesNoCancel.Text = Global_asax.GetTranslationText("cancel");
            btnYesNoOk.Text = @"OK";
            btnCreateNewSetting.Text = Global_asax.GetTranslationText("create");
            btnDeleteSettings.Text = Global_asax.GetTranslationText("delete");
            btnEditEventSetting.Text = Global_asax.GetTranslationText("edit");
            btnDeleteEventSetting.Text = Global_asax.GetTranslationText("delete");
            btnEditEvent.Text = Global_asax.GetTranslationText("edit");
            btnDeleteEvent.Text = Global_asax.GetTranslationText("delete");
            btnEventSave.Text = Global_asax.GetTranslationText("save");
            btnEditEmail.Text = Global_asax.GetTranslationText("edit");
            btnDeleteEmail.Text = Global_asax.GetTranslationText("delete");
            btnEditorSave.Text = Global_asax.GetTranslationText("save");
            btnEditorCancel.Text = Global_asax.GetTranslationText("cancel");
            btnDepartmentCancel.Text = Global_asax.GetTranslationText("cancel");
            btnCreateRecipient.Text = Global_asax.GetTranslationText("create");
            btnEditRecipient.Text = Global_asax.GetTranslationText("edit");
            btnDeleteRecipient.Text = Global_asax.GetTranslationText("delete");
            btnEditKeywords.Text = Global_asax.GetTranslationText("edit");
            btnDeleteKeywords.Text = Global_asax.GetTranslationText("delete");

            // These labels are looked up recursively from the page instead of being used as
            // fields. Their IDs must therefore exist in the control tree, because the Text
            // assignments below use the results without a null check.
            Label lblEventDescription = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblEventDescription");
            Label lblEventIncident = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblEventIncident");
            Label lblEventMailTemplate = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblEventMailTemplate");
            Label lblEventRecievers = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblEventRecievers");

            Label lblDescription = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblDescription");
            Label lblAction = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblAction");
            Label lblMailTemplate = (Label)FindControlHelper.FindControlRecursive(this.Page, "lblMailTemplate");

            btnOK.Text = @"OK";
            btnErrorOK.Text = @"OK";

            lblFunctionHeader.Text = @"Your functions";
            lblSetupDepartmentAdminSystem.Text = @"Admin system:";
            lblSetupDepartmentIDField.Text = @"Department field ID:";
            lblSetupDepartmentDescriptionField.Text = @"Department field description:";
            lblEventDays.Text = @"Number of days:";
            lblEventDescription2.Text = @"Description";
            lblEventDescription.Text = @"Description";
            lblCreateRecipientDescription.Text = @"Description";
            lblCreateEventSettingDescription.Text = @"Description";
            lblDescription.Text = @"Description";
            lblSMSKeywordsDescription.Text = @"Description";
            lblSetupDescription.Text = @"Description";
            lblEventEmailTemplate.Text = @"Choose email template:";
            lblCreateEventSettingEmailTemplate.Text = @"Choose email template::";
            lblWatchChooseEmailTemplate.Text = @"Choose email template::";
            lblSMSKeywordsChooseLanguage.Text = @"Choose language:";
            lblWatchChooseInterval.Text = @"Choose interval:";
            lblCreateEventSettingHelpline.Text = @"A lot of help text for departments";
            lblTimeSettingsHelpline.Text = @"A lot of help text for departments";
            lblSMSKeywordshelpline.Text = @"A lot of help text for departments";
            lblCreateEventSettingHeader.Text = @"Heading";
            lblTimeSettingsHeadline.Text = @"Heading";
            lblSMSKeywordsHeadline.Text = @"Heading";
            lblReminderMail.Text = @"Here you can choose the email template used for the reminder email to the employee";
            lblWatchSickHelptext.Text = @"Here you can create an event";
            lblDepartmentsHelpline.Text = @"Here you must write a help text.";
            lblEventIncident.Text = @"Incident";
            lblAction.Text = @"Incident";
            lblEventMailTemplate.Text = @"Email template";
            lblMailTemplate.Text = @"Email template";
            lblCreateRecipientEmail.Text = @"E-mail";
            lblHealthyKeyword.Text = @"Keywords used to report healthy via SMS";
            lblKeywordSettings.Text = @"Keyword settings";
            lblSickKeyword.Text = @"Keywords used to report sick via SMS";
            lblSickWithChild.Text = @"Keywords used to report sick in the event of the child's first day of illness via SMS";
            lblEventSetting.Text = @"Event settings";
            lblWatchSickHeader.Text = @"Events";
            lblEventsHeadline.Text = @"Event setup";
            lblEventSettingsHeadline.Text = @"Setup event settings";
            lblReminderMailHeadline.Text = @"Reminder email setup for the sick person";
            lblDepartmentsHeadline.Text = @"Department Setup";
            lblSelectMailHeadline.Text = @"Email Template Setup";
            lblSettingsHeader.Text = @"Settings";
            lblEventRecievers.Text = @"Recipients";
            lblCreateEventSettingRecievers.Text = @"Recipients";
            lblAssignRecipient.Text = @"Recipients";
            lblWatchReciever.Text = @"Recipient";
            // lblCreateEventSettingHeader was already set to "Heading" above; this later
            // assignment leaves it as "Header".
            lblCreateEventSettingHeader.Text = @"Header";
            lblTimeSettingsStartTime.Text = @"Start Time";
            lblTimeSettingsEndTime.Text = @"End Time";
            lblSelectEventsHeadline.Text = @"Select Events";
            lblSettingsHelpline.Text = @"Select Setting";

            cbEvents.EmptyMessage = @"Select an Event";
            lblWatchSickPeriodsCount.Text = @"Number of Sick Periods";
            lblWatchSickWithChildCount.Text = @"Count sick periods with child";
            btnSaveTimeSettings.Text = @"Save";
            btnSaveMailReminder.Text = @"Save";
            btnSaveWatch.Text = @"Save";
            btnCloseTimeSettings.Text = @"Cancel";
            btnCloseKeywords.Text = @"Cancel";
            btnCancelMailReminder.Text = @"Cancel";
            btnCancelWatch.Text = @"Cancel";
            btnCloseEmail.Text = @"Close";
            btnCloseRecipient.Text = @"Close";

            lblEditMailTemplates.ToolTip = @"Manage emails";
            lblEditDepartments.ToolTip = @"Manage departments";
            lblEditReciptients.ToolTip = @"Manage recipients";
            lblEditKeywords.ToolTip = @"Manage keywords";
            lblTimeSettings.ToolTip = @"SMS time settings";
            lblMailReminder.ToolTip = @"Reminder email for people who are sick";
            lblWatchSickPeriods.ToolTip = @"Watch sick leave";

            // UserVariables.LanguageID is converted to a LanguageCodes value and matched against
            // numeric codes, two of which share the third case. Each case repeats the full set of
            // literal labels from the block above. A label added to that block therefore needs a
            // matching line in every case to change with the language.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(userVariables.LanguageID))
            {
                case (LanguageCodes)1030:
                    {
                        lblFunctionHeader.Text = "Dine funktioner";
                        lblSetupDepartmentAdminSystem.Text = "Admin system:";
                        lblSetupDepartmentIDField.Text = "Afdelingsfelt ID:";
                        lblSetupDepartmentDescriptionField.Text = "Afdelingsfelt beskrivelse:";
                        lblEventDays.Text = "Antal dage:";
                        lblEventDescription2.Text = "Beskrivelse";
                        lblEventDescription.Text = "Beskrivelse";
                        lblCreateRecipientDescription.Text = "Beskrivelse";
                        lblCreateEventSettingDescription.Text = "Beskrivelse";
                        lblDescription.Text = "Beskrivelse";
                        lblSMSKeywordsDescription.Text = "Beskrivelse";
                        lblSetupDescription.Text = "Beskrivelse";
                        lblEventEmailTemplate.Text = "Vælg e-mail skabelon:";
                        lblCreateEventSettingEmailTemplate.Text = "Vælg e-mail skabelon:";
                        lblWatchChooseEmailTemplate.Text = "Vælg e-mail skabelon:";
                        lblSMSKeywordsChooseLanguage.Text = "Vælg sprog:";
                        lblWatchChooseInterval.Text = "Vælg interval:";
                        lblCreateEventSettingHelpline.Text = "En masse hjælpe tekst til afdelinger";
                        lblTimeSettingsHelpline.Text = "En masse hjælpe tekst til afdelinger";
                        lblSMSKeywordshelpline.Text = "En masse hjælpe tekst til afdelinger";
                        lblCreateEventSettingHeader.Text = "Overskrift";
                        lblTimeSettingsHeadline.Text = "Overskrift";
                        lblSMSKeywordsHeadline.Text = "Overskrift";
                        lblReminderMail.Text = "Her kan du vælge den mailskabalon som bruges til påmindelsesmailen til den ansatte";
                        lblWatchSickHelptext.Text = "Her kan du oprette et event";
                        lblDepartmentsHelpline.Text = "Her skal der skrives en hjælpetekst.";
                        lblEventIncident.Text = "Hændelse";
                        lblAction.Text = "Hændelse";
                        lblEventMailTemplate.Text = "E-mail skabelon";
                        lblMailTemplate.Text = "E-mail skabelon";
                        lblCreateRecipientEmail.Text = "E-mail";
                        lblHealthyKeyword.Text = "Nøgleord der bruges til at raskmelde sig via sms";
                        lblKeywordSettings.Text = "Nøgleords indstillinger";
                        lblSickKeyword.Text = "Nøgleord der bruges til at sygemelde sig via sms";
                        lblSickWithChild.Text = "Nøgleord der bruges til at sygemelde ved tilfælde af barnets første sygedag via sms";
                        lblEventSetting.Text = "Event indstillinger";
                        lblWatchSickHeader.Text = "Events";
                        lblEventsHeadline.Text = "Opsættelse af events";
                        lblEventSettingsHeadline.Text = "Opsættelse af event indstillinger";
                        lblReminderMailHeadline.Text = "Opsættelse af påmindelsesmail til den sygemeldte";
                        lblDepartmentsHeadline.Text = "Opsættelse af afdelinger";
                        lblSelectMailHeadline.Text = "Opsættelse af e-mail skabeloner";
                        lblFunctionHeader.Text = "Dine funktioner";
                        lblSettingsHeader.Text = "Indstillinger";
                        lblEventRecievers.Text = "Modtagere";
                        lblCreateEventSettingRecievers.Text = "Modtagere";
                        lblAssignRecipient.Text = "Modtagere";
                        lblWatchReciever.Text = "Modtager";
                        lblCreateEventSettingHeader.Text = "Overskrift";
                        lblTimeSettingsStartTime.Text = "Start tidspunkt";
                        lblTimeSettingsEndTime.Text = "Slut tidspunkt";
                        lblSelectEventsHeadline.Text = "Vælg events";
                        lblSettingsHelpline.Text = "Vælg indstilling";

                        cbEvents.EmptyMessage = "Vælg et event";
                        lblWatchSickPeriodsCount.Text = "Antal sygeperioder";
                        lblWatchSickWithChildCount.Text = "Tæl sygeperioder med barn med";
                        btnSaveTimeSettings.Text = "Gem";
                        btnSaveMailReminder.Text = "Gem";
                        btnSaveWatch.Text = "Gem";
                        btnCloseTimeSettings.Text = "Fortryd";
                        btnCloseKeywords.Text = "Fortryd";
                        btnCancelMailReminder.Text = "Fortryd";
                        btnCancelWatch.Text = "Fortryd";
                        btnCloseEmail.Text = "Luk";
                        btnCloseRecipient.Text = "Luk";

                        lblEditMailTemplates.ToolTip = "Administrer emails";
                        lblEditDepartments.ToolTip = "Administrer afdelinger";
                        lblEditReciptients.ToolTip = "Administrer modtagere";
                        lblEditKeywords.ToolTip = "Administrer nøgleord";
                        lblTimeSettings.ToolTip = "SMS tidsindstillinger";
                        lblMailReminder.ToolTip = "Reminder email for personer der er sygemeldt";
                        lblWatchSickPeriods.ToolTip = "Overvåge sygefravær";

                        break;
                    }
                case (LanguageCodes)1031:
                    {
                        lblFunctionHeader.Text = "Ihre Funktionen";
                        lblSetupDepartmentAdminSystem.Text = "Adminsystem:";
                        lblSetupDepartmentIDField.Text = "Abteilungs-ID-Feld:";
                        lblSetupDepartmentDescriptionField.Text = "Abteilungsfeldbeschreibung:";
                        lblEventDays.Text = "Anzahl der Tage:";
                        lblEventDescription2.Text = "Beschreibung";
                        lblEventDescription.Text = "Beschreibung";
                        lblCreateRecipientDescription.Text = "Beschreibung";
                        lblCreateEventSettingDescription.Text = "Beschreibung";
                        lblDescription.Text = "Beschreibung";
                        lblSMSKeywordsDescription.Text = "Beschreibung";
                        lblSetupDescription.Text = "Beschreibung";
                        lblEventEmailTemplate.Text = "E-Mail-Vorlage auswählen:";
                        lblCreateEventSettingEmailTemplate.Text = "E-Mail-Vorlage auswählen:";
                        lblWatchChooseEmailTemplate.Text = "E-Mail-Vorlage auswählen:";
                        lblSMSKeywordsChooseLanguage.Text = "Sprache auswählen";
                        lblWatchChooseInterval.Text = "Intervall wählen:";
                        lblCreateEventSettingHelpline.Text = "Viele Hilfetexte für Abteilungen";
                        lblTimeSettingsHelpline.Text = "Viele Hilfetexte für Abteilungen";
                        lblSMSKeywordshelpline.Text = "Viele Hilfetexte für Abteilungen";
                        lblCreateEventSettingHeader.Text = "Überschrift";
                        lblTimeSettingsHeadline.Text = "Überschrift";
                        lblSMSKeywordsHeadline.Text = "Überschrift";
                        lblReminderMail.Text = "Hier können Sie die E-Mail-Vorlage auswählen, die für die Erinnerungs-E-Mail an den Mitarbeiter verwendet werden soll";
                        lblWatchSickHelptext.Text = "Hier können Sie ein Ereignis erstellen";
                        lblDepartmentsHelpline.Text = "Hier muss ein Hilfetext geschrieben werden.";
                        lblEventIncident.Text = "Vorfall";
                        lblAction.Text = "Ereignis";
                        lblEventMailTemplate.Text = "E-Mail-Vorlage";
                        lblMailTemplate.Text = "E-Mail-Vorlage";
                        lblCreateRecipientEmail.Text = "E-mail";
                        lblHealthyKeyword.Text = "Schlüsselwort zum Melden des Gesundheitszustands per SMS";
                        lblKeywordSettings.Text = "Schlüsselworteinstellungen";
                        lblSickKeyword.Text = "Schlüsselwort für die Krankmeldung per SMS";
                        lblSickWithChild.Text = "Schlüsselwörter für die Krankmeldung am 1. Krankheitstag des Kindes per SMS";
                        lblEventSetting.Text = "Ereigniseinstellungen";
                        lblWatchSickHeader.Text = "Ereignisse";
                        lblEventsHeadline.Text = "Veranstaltungsplan";
                        lblEventSettingsHeadline.Text = "Ereigniseinstellungen einrichten";
                        lblReminderMailHeadline.Text = "Erinnerungsmail für die krankgeschriebene Person einrichten";
                        lblDepartmentsHeadline.Text = "Abteilungsüberschrift";
                        lblSelectMailHeadline.Text = "E-Mail-Vorlagen einrichten";
                        lblSettingsHeader.Text = "Einstellungen";
                        lblEventRecievers.Text = "Empfänger";
                        lblCreateEventSettingRecievers.Text = "Empfänger";
                        lblAssignRecipient.Text = "Empfänger";
                        lblWatchReciever.Text = "Empfänger";
                        lblCreateEventSettingHeader.Text = "Überschrift";
                        lblTimeSettingsStartTime.Text = "Startzeit";
                        lblTimeSettingsEndTime.Text = "Endzeit";
                        lblSelectEventsHeadline.Text = "Ereignisse auswählen";
                        lblSettingsHelpline.Text = "Einstellung auswählen";


                        cbEvents.EmptyMessage = "Wählen Sie ein Ereignis aus";
                        lblWatchSickPeriodsCount.Text = "Anzahl der Krankheitstage";
                        lblWatchSickWithChildCount.Text = "Krankheitszeiten mit Kind zählen";
                        btnSaveTimeSettings.Text = "Speichern";
                        btnSaveMailReminder.Text = "Speichern";
                        btnSaveWatch.Text = "Speichern";
                        btnCloseTimeSettings.Text = "Abbrechen";
                        btnCloseKeywords.Text = "Abbrechen";
                        btnCancelMailReminder.Text = "Abbrechen";
                        btnCancelWatch.Text = "Abbrechen";
                        btnCloseEmail.Text = "Schließen";
                        btnCloseRecipient.Text = "Schließen";

                        lblEditMailTemplates.ToolTip = "E-Mails verwalten";
                        lblEditDepartments.ToolTip = "Abteilungen verwalten";
                        lblEditReciptients.ToolTip = "Empfänger verwalten";
                        lblEditKeywords.ToolTip = "Schlüsselwörter verwalten";
                        lblTimeSettings.ToolTip = "SMS-Zeiteinstellungen";
                        lblMailReminder.ToolTip = "Erinnerungs-E-Mail für kranke Personen";
                        lblWatchSickPeriods.ToolTip = "Krankmeldungen überwachen";

                        break;
                    }
                case (LanguageCodes)20:
                case (LanguageCodes)1044:
                    {
                        lblFunctionHeader.Text = "Dine funksjoner";
                        lblSetupDepartmentAdminSystem.Text = "Admin system:";
                        lblSetupDepartmentIDField.Text = "Avdeling ID-felt:";
                        lblSetupDepartmentDescriptionField.Text = "Beskrivelse av avdelingsfelt:";
                        lblEventDays.Text = "Antall dager:";
                        lblEventDescription2.Text = "Beskrivelse";
                        lblEventDescription.Text = "Beskrivelse";
                        lblCreateRecipientDescription.Text = "Beskrivelse";
                        lblCreateEventSettingDescription.Text = "Beskrivelse";
                        lblDescription.Text = "Beskrivelse";
                        lblSMSKeywordsDescription.Text = "Beskrivelse";
                        lblSetupDescription.Text = "Beskrivelse";
                        lblEventEmailTemplate.Text = "Velg e-postmal:";
                        lblCreateEventSettingEmailTemplate.Text = "Velg e-postmal:";
                        lblWatchChooseEmailTemplate.Text = "Velg e-postmal:";
                        lblSMSKeywordsChooseLanguage.Text = "Velg språk:";
                        lblWatchChooseInterval.Text = "Velg intervall:";
                        lblCreateEventSettingHelpline.Text = "Mye hjelpetekst for avdelinger";
                        lblTimeSettingsHelpline.Text = "Mye hjelpetekst for avdelinger";
                        lblSMSKeywordshelpline.Text = "Mye hjelpetekst for avdelinger";
                        lblCreateEventSettingHeader.Text = "Overskrift";
                        lblTimeSettingsHeadline.Text = "Overskrift";
                        lblSMSKeywordsHeadline.Text = "Overskrift";
                        lblReminderMail.Text = "Her kan du velge e-postmalen som brukes for e-postpåminnelsen til den ansatte";
                        lblWatchSickHelptext.Text = "Her kan du opprette en begivenhet";
                        lblDepartmentsHelpline.Text = "En hjelpetekst må skrives her.";
                        lblEventIncident.Text = "Hendelse";
                        lblAction.Text = "Hendelse";
                        lblEventMailTemplate.Text = "E-postmal";
                        lblMailTemplate.Text = "E-postmal";
                        lblCreateRecipientEmail.Text = "E-post";
                        lblHealthyKeyword.Text = "Søkeord brukt til å rapportere helse via SMS";
                        lblKeywordSettings.Text = "Søkeordinnstillinger";
                        lblSickKeyword.Text = "Søkeord brukt til å ringe seg syk via SMS";
                        lblSickWithChild.Text = "Søkeord som brukes til å sykemeldes ved barnets første sykedag via SMS";
                        lblEventSetting.Text = "Event Hendelsesinnstillinger";
                        lblWatchSickHeader.Text = "Hendelser";
                        lblEventsHeadline.Text = "Hendelsesplan";
                        lblEventSettingsHeadline.Text = "Setter opp hendelsesinnstillinger";
                        lblReminderMailHeadline.Text = "Setter opp en e-postpåminnelse for den sykmeldte";
                        lblDepartmentsHeadline.Text = "Avdelingsoverskrift";
                        lblSelectMailHeadline.Text = "Setter opp e-postmaler";
                        lblFunctionHeader.Text = "Dine funksjoner";
                        lblSettingsHeader.Text = "Innstillinger";
                        lblEventRecievers.Text = "Mottakere";
                        lblCreateEventSettingRecievers.Text = "Mottakere";
                        lblAssignRecipient.Text = "Mottakere";
                        lblWatchReciever.Text = "Mottaker";
                        lblCreateEventSettingHeader.Text = "Overskrift";
                        lblTimeSettingsStartTime.Text = "Starttid";
                        lblTimeSettingsEndTime.Text = "Sluttid";
                        lblSelectEventsHeadline.Text = "Velg hendelser";
                        lblSettingsHelpline.Text = "Velg innstilling";
                        cbEvents.EmptyMessage = "Velg en hendelse";
                        lblWatchSickPeriodsCount.Text = "Antall sykeperioder";
                        lblWatchSickWithChildCount.Text = "Tell sykeperioder med barn";
                        btnSaveTimeSettings.Text = "Lagre";
                        btnSaveMailReminder.Text = "Lagre";
                        btnSaveWatch.Text = "Lagre";
                        btnCloseTimeSettings.Text = "Avbryt";
                        btnCloseKeywords.Text = "Avbryt";
                        btnCancelMailReminder.Text = "Avbryt";
                        btnCancelWatch.Text = "Avbryt";
                        btnCloseEmail.Text = "Lukk";
                        btnCloseRecipient.Text = "Lukk";

                        lblEditMailTemplates.ToolTip = "Administrer e-poster";
                        lblEditDepartments.ToolTip = "Administrer avdelinger";
                        lblEditReciptients.ToolTip = "Administrer mottakere";
                        lblEditKeywords.ToolTip = "Administrer nøkkelord";
                        lblTimeSettings.ToolTip = "SMS-tidsinnstillinger";
                        lblMailReminder.ToolTip = "E-postpåminnelse for folk som er syke";
                        lblWatchSickPeriods.ToolTip = "Se sykefravær";

                        break;
                    }

                case (LanguageCodes)1080:
                    {
                        lblFunctionHeader.Text = "Tínar funktiónir";
                        lblSetupDepartmentAdminSystem.Text = "Stýringarskipan:";
                        lblSetupDepartmentIDField.Text = "Deildar-ID-teigur:";
                        lblSetupDepartmentDescriptionField.Text = "Deildarfeltlýsing:";
                        lblEventDays.Text = "Tal av døgum:";
                        lblEventDescription2.Text = "Lýsing";
                        lblEventDescription.Text = "Lýsing";
                        lblCreateRecipientDescription.Text = "Lýsing";
                        lblCreateEventSettingDescription.Text = "Lýsing";
                        lblDescription.Text = "Lýsing";
                        lblSMSKeywordsDescription.Text = "Lýsing";
                        lblSetupDescription.Text = "Lýsing";
                        lblEventEmailTemplate.Text = "Vel teldupostsnið:";
                        lblCreateEventSettingEmailTemplate.Text = "Vel teldupostsnið:";
                        lblWatchChooseEmailTemplate.Text = "Vel teldupostsnið:";
                        lblSMSKeywordsChooseLanguage.Text = "Vel mál:";
                        lblWatchChooseInterval.Text = "Vel millum:";
                        lblCreateEventSettingHelpline.Text = "Nógvur hjálpartekstur til deildir";
                        lblTimeSettingsHelpline.Text = "Nógvur hjálpartekstur til deildir";
                        lblSMSKeywordshelpline.Text = "Nógvur hjálpartekstur til deildir";
                        lblCreateEventSettingHeader.Text = "Yvirskrift";
                        lblTimeSettingsHeadline.Text = "Yvirskrift";
                        lblSMSKeywordsHeadline.Text = "Yvirskrift";
                        lblReminderMail.Text = "Her kanst tú velja teldupostskabelonina, sum verður brúkt til áminningarteldupostin til starvsfólkið";
                        lblWatchSickHelptext.Text = "Her kanst tú stovna eina hending";
                        lblDepartmentsHelpline.Text = "Ein hjálpartekstur skal skrivast her.";
                        lblEventIncident.Text = "Hending";
                        lblAction.Text = "Hending";
                        lblEventMailTemplate.Text = "Teldupostsnið";
                        lblMailTemplate.Text = "Teldupostsnið";
                        lblCreateRecipientEmail.Text = "Teldupostur";
                        lblHealthyKeyword.Text = "Lyklaorð, sum verður brúkt til at melda heilsu umvegis SMS";
                        lblKeywordSettings.Text = "Lyklaorðsinnstillingar";
                        lblSickKeyword.Text = "Lyklaorð, sum verður brúkt til at ringja inn til sjúkar umvegis SMS";
                        lblSickWithChild.Text = "Lyklaorð, sum verða nýtt til at melda sjúkt, um barnið er sjúkt fyrsta dagin umvegis SMS";
                        lblEventSetting.Text = "Hendingarstillingar";
                        lblWatchSickHeader.Text = "Hendingar";
                        lblEventsHeadline.Text = "Hendingarætlan";
                        lblEventSettingsHeadline.Text = "Seta upp hendingarinnstillingar";
                        lblReminderMailHeadline.Text = "Seta upp ein áminningarteldupost til tann, sum er í sjúkrafarloyvi";
                        lblDepartmentsHeadline.Text = "DeildarYvirskrift";
                        lblSelectMailHeadline.Text = "Seta upp teldupostskabelonir";
                        lblSettingsHeader.Text = "Innstillingar";
                        lblEventRecievers.Text = "Móttakarar";
                        lblCreateEventSettingRecievers.Text = "Móttakarar";
                        lblAssignRecipient.Text = "Móttakarar";
                        lblWatchReciever.Text = "Móttakari";
                        lblCreateEventSettingHeader.Text = "Yvirskrift";
                        lblTimeSettingsStartTime.Text = "Byrjanartíð";
                        lblTimeSettingsEndTime.Text = "Endatíð";
                        lblSelectEventsHeadline.Text = "Vel hendingar";
                        lblSettingsHelpline.Text = "Vel innstilling";
                        cbEvents.EmptyMessage = "Vel eina hending";
                        lblWatchSickPeriodsCount.Text = "Tal av sjúkumtíðarskeiðum";
                        lblWatchSickWithChildCount.Text = "Tel sjúkraskeið við barni";
                        btnSaveTimeSettings.Text = "Goym";
                        btnSaveMailReminder.Text = "Goym";
                        btnSaveWatch.Text = "Goym";
                        btnCloseTimeSettings.Text = "Avlýs";
                        btnCloseKeywords.Text = "Avlýs";
                        btnCancelMailReminder.Text = "Avlýs";
                        btnCancelWatch.Text = "Avlýs";
                        btnCloseEmail.Text = "Lukka";
                        btnCloseRecipient.Text = "Lukka";

                        lblEditMailTemplates.ToolTip = "Stýr teldupostum";
                        lblEditDepartments.ToolTip = "Stýr deildum";
                        lblEditReciptients.ToolTip = "Stýr móttakara";
                        lblEditKeywords.ToolTip = "Stýr lyklaorðum";
                        lblTimeSettings.ToolTip = "SMS tíðarinnstillingar";
                        lblMailReminder.ToolTip = "Áminningar teldupostur til fólk, sum eru sjúk";
                        lblWatchSickPeriods.ToolTip = "Vyggja sjúkrafráveru";
                        break;
                    }
            }
        }

        /// <summary>
        /// The keyword fields are reloaded in the newly chosen language only when an existing set
        /// is being edited. For a new set txtKeywordID is empty, so whatever was typed is kept.
        /// Example: switching from "dk" to "eng" while editing shows the _UK columns of the set
        /// selected in ddlKeywords.
        /// </summary>
        protected void ddlLanguage_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            if (!String.IsNullOrEmpty(txtKeywordID.Text))
                PopulateSmsKeywordsWindow();
        }

        /// <summary>
        /// Records the chosen setting's id in Session under SelectedSetting.
        /// </summary>
        protected void ddlSettings_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            Session["SelectedSetting"] = ddlSettings.SelectedItem.Value;
        }

        /// <summary>
        /// Toggles the full error text in ErrorWindow and swaps the arrow image to match. ShowError
        /// decides whether this button is visible at all.
        /// </summary>
        protected void ibtnShowFullErrorDescription_Click(object sender, ImageClickEventArgs e)
        {
            if (!lblFullErrorDescription.Visible)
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

        /// <summary>
        /// Answers whether a setup already exists. Global admins see any Sick_Employee_Settings
        /// row; other users see only rows whose URL equals the request host, the value
        /// btnSaveSelectedColumn stores. Only the presence of a row matters: the DepartmentColumn
        /// value it selects is never read.
        /// </summary>
        private bool IsColumnSelected()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            string sqlString;
            if (userVariables.GlobalAdmin == true)
            {
                sqlString = "Select top 1 DepartmentColumn FROM Sick_Employee_Settings";
            }
            else
            {
                sqlString = "Select top 1 DepartmentColumn FROM Sick_Employee_Settings WHERE URL=@URL";
            }

            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            myCommand.Parameters.AddWithValue("@URL", Request.Url.Host);
            SqlDataReader myReader = myCommand.ExecuteReader();
            if (myReader.HasRows)
            {
                myReader.Close();
                conn.Close();
                return true;
            }

            myReader.Close();
            conn.Close();
            return false;
        }

        /// <summary>
        /// Adds the font names offered in RadEditorDK, the editor whose content btnEditorSave
        /// stores as the template body.
        /// </summary>
        private void LoadCustomFonts()
        {
            RadEditorDK.FontNames.Add("DaxCondensedRegular");
            RadEditorDK.FontNames.Add("Arial");
            RadEditorDK.FontNames.Add("Courier New");
            RadEditorDK.FontNames.Add("Garamond");
            RadEditorDK.FontNames.Add("Georgia");
            RadEditorDK.FontNames.Add("MS Sans Serif");
            RadEditorDK.FontNames.Add("Segoe UI");
            RadEditorDK.FontNames.Add("Tahoma");
            RadEditorDK.FontNames.Add("Times New Roman");
            RadEditorDK.FontNames.Add("Verdana");
        }

        /// <summary>
        /// Fills ddlDepartments with departments whose ShowOnWeb is true, using the table's ID
        /// column as value, the key that btnAddMailToDepartment and btnSaveAssignedDepartments use.
        /// With no such rows the list is disabled and left empty. Otherwise SelectedIndex -1 leaves
        /// nothing chosen.
        /// </summary>
        private void PopulateActiveDepartments()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ddlDepartments.Items.Clear();
            string sqlString = "Select ID, Description from Sick_Employee_Departments Where showOnWeb='true' ORDER BY description";
            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows == false)
            {
                ddlDepartments.Enabled = false;
                myReader.Close();
                conn.Close();
                return;
            }

            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["ID"]),
                    Text = Convert.ToString(myReader["Description"])
                };

                ddlDepartments.Items.Add(item);
            }
            myReader.Close();
            ddlDepartments.SelectedIndex = -1;
            conn.Close();
        }

        /// <summary>
        /// Lists each distinct non-empty AdminSystem from the students table. With fewer than two
        /// entries the dropdown is disabled, since there is at most one value to pick.
        /// </summary>
        private void PopulateAdminSystem()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string sqlString = "select distinct IsNull(AdminSystem, '') as AdminSystem from students where AdminSystem <> ''";
            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            while (myReader.Read())
            {
                ddlAdminSystem.Items.Add(new ListItem(Convert.ToString(myReader["AdminSystem"])));
            }

            myReader.Close();
            conn.Close();

            if (ddlAdminSystem.Items.Count < 2)
                ddlAdminSystem.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the department checklist from every row, ordered by description, with
        /// DepartmentID as value. The ShowOnWeb bit sets both Checked and the initialValue
        /// attribute. btnSaveActiveDepartments later compares the two to find the rows that
        /// changed.
        /// </summary>
        private void PopulateAllDepartments()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            RadChkListDepartments.Items.Clear();
            string strSQL = "Select DepartmentID, Description, ShowOnWeb from Sick_Employee_Departments ORDER BY DESCRIPTION";
            SqlCommand myCommand = new SqlCommand(strSQL, conn);

            SqlDataReader myReader = myCommand.ExecuteReader();
            while (myReader.Read())
            {
                RadListBoxItem li = new RadListBoxItem
                {
                    Value = Convert.ToString(myReader["DepartmentID"]),
                    Text = Convert.ToString(myReader["Description"])
                };
                li.Attributes.Add("initialValue", Convert.ToString(myReader["ShowOnWeb"]));
                li.Checked = Convert.ToBoolean(myReader["ShowOnWeb"]);
                RadChkListDepartments.Items.Add(li);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Selects the department's current event setting, template and recipient in their
        /// dropdowns, which the caller must have filled first. A NULL column leaves that dropdown
        /// as it was after loading. Without a department id it returns before opening a connection.
        /// </summary>
        private void PopulateAssignDepartmentsWindow()
        {
            if (String.IsNullOrEmpty(txtDepartmentID.Text))
                return;

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand(@"
Select [Sick_Employee_Settings_EventsSettingsID], [Sick_Employee_MailTemplatesID], [Sick_Employee_RecipientsID]
from [Sick_Employee_Departments] where [ID] = @ID", conn);
            myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtDepartmentID.Text));
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();

                if (myReader["Sick_Employee_Settings_EventsSettingsID"] != DBNull.Value)
                {
                    ddlEventSettingsDepartments.SelectedValue = Convert.ToString(myReader["Sick_Employee_Settings_EventsSettingsID"]);
                }

                if (myReader["Sick_Employee_MailTemplatesID"] != DBNull.Value)
                {
                    ddlMailTemplateDepartments.SelectedValue = Convert.ToString(myReader["Sick_Employee_MailTemplatesID"]);
                }

                if (myReader["Sick_Employee_RecipientsID"] != DBNull.Value)
                {
                    ddlRecipientsDepartments.SelectedValue = Convert.ToString(myReader["Sick_Employee_RecipientsID"]);
                }
            }

            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reads the Students table's column names from INFORMATION_SCHEMA and adds each one to
        /// both dropdowns, so the department id and description fields are chosen from the same
        /// list. The chosen texts are stored as DepartmentColumn and DescriptionColumn.
        /// </summary>
        private void PopulateColumnsFromStudents()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string sqlString = "select COLUMN_NAME from information_schema.columns where table_name = 'Students'";
            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            while (myReader.Read())
            {
                ddlIDColumns.Items.Add(new ListItem(Convert.ToString(myReader["COLUMN_NAME"])));
                ddlDescriptionColumns.Items.Add(new ListItem(Convert.ToString(myReader["COLUMN_NAME"])));
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Builds the event trigger list. It has three report-type items with value "0" and
        /// EventType attributes 1, 2 and 3, a "3 dage" item with value "3", and one item for each
        /// multiple of 7 up to 30. The report items share value "0", so the attribute, not the
        /// value, tells them apart in btnEventSave and PopulateEvent.
        /// </summary>
        private void PopulateDaysDropDown()
        {
            DropDownListItem item = new DropDownListItem
            {
                Text = "Ved modtagelse af sygemelding",
                Value = 0.ToString()
            };
            item.Attributes.Add("EventType", 1.ToString());
            ddlEventDays.Items.Add(item);

            DropDownListItem item1 = new DropDownListItem
            {
                Text = "Ved modtagelse af sygemelding (barn)",
                Value = 0.ToString()
            };
            item1.Attributes.Add("EventType", 2.ToString());
            ddlEventDays.Items.Add(item1);

            DropDownListItem item2 = new DropDownListItem
            {
                Text = "3 dage",
                Value = 3.ToString()
            };
            ddlEventDays.Items.Add(item2);

            // For i = 7, 14, 21 and 28 the text shows i days while the value is i - 1: "7 dage"
            // carries "6" and "28 dage" carries "27". btnEventSave stores that value as Days, and
            // PopulateEvent selects the item by it, so a stored Days of 13 shows as "14 dage".
            for (int i = 1; i <= 30; i++)
            {
                if (i % 7 == 0)
                {
                    DropDownListItem item7 = new DropDownListItem
                    {
                        Text = i.ToString() + " dage",
                        Value = (i-1).ToString()
                    };
                    ddlEventDays.Items.Add(item7);
                }
            }

            DropDownListItem item3 = new DropDownListItem
            {
                Text = "Ved modtagelse af raskmelding",
                Value = 0.ToString()
            };
            item3.Attributes.Add("EventType", 3.ToString());
            ddlEventDays.Items.Add(item3);
        }

        /// <summary>
        /// Loads the template in txtID into the editor fields. With an empty txtID, or no matching
        /// row, the fields keep their current content.
        /// </summary>
        private void PopulateEmail()
        {
            if (String.IsNullOrEmpty(txtID.Text))
                return;

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string sqlString = "Select ID, Description, MailSubject, MailBody from Sick_Employee_MailTemplates where id=@ID";
            SqlCommand myCommand = new SqlCommand(sqlString, conn);
            myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtID.Text));
            SqlDataReader myReader = myCommand.ExecuteReader();
            if (myReader.HasRows)
            {
                myReader.Read();
                txtID.Text = Convert.ToString(myReader["ID"]);
                txtName.Text = Convert.ToString(myReader["Description"]);
                txtSubject.Text = Convert.ToString(myReader["MailSubject"]);
                RadEditorDK.Content = Convert.ToString(myReader["MailBody"]);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reloads a template dropdown ordered by description. With insertNoItem, a leading "Ingen"
        /// item with value "null" is added first, and the save handlers turn it into NULL. With no
        /// templates, the list is disabled and holds only that item, or nothing when insertNoItem
        /// is false.
        /// </summary>
        private void PopulateEmails(ref RadDropDownList target, bool insertNoItem)
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            target.Items.Clear();
            target.ClearSelection();
            string strSQL = "SELECT ID, Description, MailSubject, MailBody from Sick_Employee_MailTemplates ORDER BY DESCRIPTION;";

            if (insertNoItem)
            {
                DropDownListItem dli = new DropDownListItem
                {
                    Value = "null",
                    Text = "Ingen"
                };
                target.Items.Add(dli);
            }
            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows == false)
            {
                target.Enabled = false;
                myReader.Close();
                conn.Close();
                return;
            }

            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["ID"]),
                    Text = Convert.ToString(myReader["Description"])
                };

                target.Items.Add(item);
            }

            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Loads the event in txtEventID into the event window. A non-zero Days selects the
        /// ddlEventDays item with that value. A zero Days marks a report-type event, found by
        /// scanning for the item whose EventType attribute equals the Event column, since those
        /// items share value "0". Example: Event 2 with Days 0 selects "Ved modtagelse af
        /// sygemelding (barn)". The template is selected by MailTemplateID, and a NULL converts to
        /// an empty string.
        /// </summary>
        private void PopulateEvent()
        {
            SqlCommand myCommand = new SqlCommand();

            if (txtEventID.Text != null)
            {
                myCommand.CommandText = "SELECT Description, Days, MailTemplateID, Event FROM Sick_Employee_Events WHERE id = @EventID ORDER BY DESCRIPTION";
                myCommand.Parameters.AddWithValue("@EventID", txtEventID.Text);
            }
            else
            {
                return;
            }

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            myCommand.Connection = conn;

            SqlDataReader myReader = myCommand.ExecuteReader();
            if (myReader.HasRows)
            {
                myReader.Read();

                txtEventDescription.Text = Convert.ToString(myReader["Description"]);

                // The (Int32) unboxing needs Days to come back as an int. "days" and "Days"
                // address the same column, because lookup by name falls back to a case-insensitive
                // match.
                if ((Int32)myReader["days"] != 0)
                {
                    ddlEventDays.SelectedValue = Convert.ToString(myReader["Days"]);
                }
                else
                {
                    EventType eventType = (EventType)Convert.ToInt32(myReader["Event"]);
                    foreach (DropDownListItem item in ddlEventDays.Items.Cast<DropDownListItem>())
                    {
                        if (Convert.ToDouble(((WebControl)item).Attributes["EventType"]) == (int)eventType)
                        {
                            ddlEventDays.SelectedIndex = item.Index;
                            break;
                        }
                    }
                }

                ddlEventMailTemplates.SelectedValue = Convert.ToString(myReader["MailTemplateID"]);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Fills the checklist with every event for the event setting in ddlEventSetting. The first
        /// half of the UNION returns events linked to that setting, with their recipient. The
        /// second half returns all other events, excluding any in the first half. Each event thus
        /// appears either with its link to this setting or with its other rows, ordered by event
        /// id.
        /// </summary>
        private void PopulateEventsCheckBox()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            lbEvents.Items.Clear();
            SqlCommand myCommand = new SqlCommand(@"
Select Distinct * From (
Select Sick_Employee_Events.id As eventID,Sick_Employee_EventsSettingsID, Sick_Employee_Events.description As eventDescription, mt.Description As mailDescription, Event, Days, MailTemplateID
, [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable].Sick_Employee_RecipientsID
From Sick_Employee_Events
Left OUTER JOIN [Sick_Employee_MailTemplates] mt ON Sick_Employee_Events.MailTemplateID = mt.ID
Left OUTER JOIN [Sick_Employee_Xref_Event_EventsSettings_MailTemplates] ON Sick_Employee_Events.id = [Sick_Employee_Xref_Event_EventsSettings_MailTemplates].[Sick_Employee_EventID]
Left OUTER JOIN [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable] ON Sick_Employee_Xref_Event_EventsSettings_MailTemplates.id = [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable].Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID
Where Sick_Employee_EventsSettingsID = @Sick_Employee_EventsSettingsID
Union
Select Sick_Employee_Events.ID, Sick_Employee_EventsSettingsID, Sick_Employee_Events.description As eventDescription, mt.Description As mailDescription, Event, Days, MailTemplateID
, [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable].Sick_Employee_RecipientsID
From Sick_Employee_Events
Left OUTER JOIN [Sick_Employee_MailTemplates] mt ON Sick_Employee_Events.MailTemplateID = mt.ID
Left OUTER JOIN [Sick_Employee_Xref_Event_EventsSettings_MailTemplates] ON Sick_Employee_Events.id = [Sick_Employee_Xref_Event_EventsSettings_MailTemplates].[Sick_Employee_EventID]
Left OUTER JOIN [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable] ON Sick_Employee_Xref_Event_EventsSettings_MailTemplates.id = [Sick_Employee_Xref_Recipients_MailTemplates_XrefTable].Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID
Where(Sick_Employee_EventsSettingsID <> @Sick_Employee_EventsSettingsID Or Sick_Employee_EventsSettingsID Is Null)
And Sick_Employee_Events.ID Not In (
Select Sick_Employee_Events.ID
From Sick_Employee_Events
Left OUTER JOIN [Sick_Employee_MailTemplates] mt ON Sick_Employee_Events.MailTemplateID = mt.ID
Left OUTER JOIN [Sick_Employee_Xref_Event_EventsSettings_MailTemplates] ON Sick_Employee_Events.id = [Sick_Employee_Xref_Event_EventsSettings_MailTemplates].[Sick_Employee_EventID]
Where Sick_Employee_EventsSettingsID = @Sick_Employee_EventsSettingsID
)
) As TempTable
Order By TempTable.eventID, TempTable.Sick_Employee_EventsSettingsID
", conn);
            myCommand.Parameters.AddWithValue("@Sick_Employee_EventsSettingsID", ddlEventSetting.SelectedValue);
            SqlDataReader myReader = myCommand.ExecuteReader();
            // The UNION covers every event, so no rows means there are no events at all. This is
            // shown as an error with the full-description toggle enabled.
            if (myReader.HasRows == false)
            {
                myReader.Close();
                conn.Close();
                ShowError("Fejl", "Der skete en fejl ved henting af events",
                    "Ingen rækker fundet - SQL", true, false);
                return;
            }
            // x holds the current event id and evenShown whether its item has been created, so the
            // extra rows an event gets from several settings or recipients are skipped. Example:
            // with setting 9 selected, event 5 linked to settings 2 and 7 returns two rows. Only
            // the first creates an item, with an empty xref.
            int x = 0;
            bool evenShown = false;
            while (myReader.Read())
            {
                if ((int)myReader["eventID"] != x)
                {
                    evenShown = false;
                    x = Convert.ToInt32(myReader["eventID"]);
                }
                if (evenShown == false)
                {
                    evenShown = true;

                    RadListBoxItem item = new RadListBoxItem
                    {
                        Text = Convert.ToString(myReader["eventDescription"]),
                        Value = Convert.ToString(myReader["eventID"])
                    };

                    if ((int)myReader["Event"] != 0)
                    {
                        switch ((EventType)Convert.ToInt32(myReader["Event"]))
                        {
                            case EventType.OnRecieved:
                                {
                                    ((WebControl)item).Attributes.Add("Event", "Ved sygemelding");
                                    break;
                                }
                            case EventType.OnRecievedChild:
                                {
                                    ((WebControl)item).Attributes.Add("Event", "Ved barnsyg");
                                    break;
                                }
                            case EventType.OnHealthy:
                                {
                                    ((WebControl)item).Attributes.Add("Event", "Ved raskmelding");
                                    break;
                                }
                        }
                    }
                    else
                    {
                        ((WebControl)item).Attributes.Add("Event", myReader["Days"].ToString() + " dage");
                    }

                    if (myReader["mailDescription"] != DBNull.Value)
                    {
                        ((WebControl)item).Attributes.Add("mailDescription", Convert.ToString(myReader["mailDescription"]));
                    }
                    else
                    {
                        ((WebControl)item).Attributes.Add("mailDescription", "");
                    }

                    // xref holds the event id only when the row's setting is the selected one, and
                    // Checked mirrors it. btnSaveSelectedEvents reads xref back to tell existing
                    // links from new ones.
                    if (myReader["Sick_Employee_EventsSettingsID"] != DBNull.Value)
                    {
                        if (myReader["Sick_Employee_EventsSettingsID"].ToString() == ddlEventSetting.SelectedValue)
                        {
                            ((WebControl)item).Attributes.Add("xref", Convert.ToString(myReader["eventID"]));
                            item.Checked = true;
                        }
                        else
                        {
                            ((WebControl)item).Attributes.Add("xref", "");
                            item.Checked = false;
                        }
                    }
                    else
                    {
                        ((WebControl)item).Attributes.Add("xref", "");
                        item.Checked = false;
                    }

                    // DataBind runs after each Add. The new item is then looked up among
                    // lbEvents.Controls by its value, and its child at index 1 is taken as the
                    // recipient dropdown, the same position btnSaveSelectedEvents reads.
                    lbEvents.Items.Add(item);
                    lbEvents.DataBind();
                    RadDropDownList myDLL = (RadDropDownList)lbEvents.Controls.OfType<RadListBoxItem>().FirstOrDefault(li => li.Value == myReader["eventID"].ToString()).Controls[1];
                    if(myDLL != null)
                    {
                        PopulateRecipients(myDLL);
                        // The stored recipient is selected only for a link to the chosen setting
                        // that has a non-NULL recipient. Otherwise the dropdown stays as
                        // PopulateRecipients left it.
                        if (myReader["Sick_Employee_EventsSettingsID"] != DBNull.Value && myReader["Sick_Employee_EventsSettingsID"].ToString() == ddlEventSetting.SelectedValue && myReader["Sick_Employee_RecipientsID"] != DBNull.Value)
                        {
                            myDLL.SelectedValue = Convert.ToString(myReader["Sick_Employee_RecipientsID"]);
                        }
                    }
                }
            }
            conn.Close();
        }


        /// <summary>
        /// Rebuilds cbEvents with one item per event, whatever setting it belongs to. Each item
        /// gets an Event attribute with a Danish label for the report type, or the Days value
        /// followed by " dage" when Event is 0, so Days 13 reads "13 dage". mailDescription is
        /// empty when the event has no template. item.DataBind runs after the attributes are set.
        /// </summary>
        private void PopulateEventsComboBox()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            cbEvents.Items.Clear();
            cbEvents.Text = "";
            cbEvents.ClearSelection();
            SqlCommand myCommand = new SqlCommand(@"
Select Sick_Employee_Events.id As eventID, Sick_Employee_Events.description As eventDescription, Sick_Employee_MailTemplates.Description As mailDescription, Event, Days, MailTemplateID
FROM Sick_Employee_Events
LEFT OUTER JOIN Sick_Employee_MailTemplates On Sick_Employee_Events.MailTemplateID = Sick_Employee_MailTemplates.ID
", conn);
            SqlDataReader myReader = myCommand.ExecuteReader();
            while (myReader.Read())
            {
                RadComboBoxItem item = new RadComboBoxItem
                {
                    Text = Convert.ToString(myReader["eventDescription"]),
                    Value = Convert.ToString(myReader["eventID"])
                };

                if ((int)myReader["Event"] != 0)
                {
                    switch ((EventType)Convert.ToInt32(myReader["Event"]))
                    {
                        case EventType.OnRecieved:
                            {
                                ((WebControl)item).Attributes.Add("Event", "Ved sygemelding");
                                break;
                            }
                        case EventType.OnRecievedChild:
                            {
                                ((WebControl)item).Attributes.Add("Event", "Ved barnsyg");
                                break;
                            }
                        case EventType.OnHealthy:
                            {
                                ((WebControl)item).Attributes.Add("Event", "Ved raskmelding");
                                break;
                            }
                    }
                }
                else
                {
                    ((WebControl)item).Attributes.Add("Event", myReader["Days"].ToString() + " dage");
                }

                if (myReader["mailDescription"] != DBNull.Value)
                {
                    ((WebControl)item).Attributes.Add("mailDescription", Convert.ToString(myReader["mailDescription"]));
                }
                else
                {
                    ((WebControl)item).Attributes.Add("mailDescription", "");
                }

                cbEvents.Items.Add(item);
                item.DataBind();
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Loads the description and links of the event setting in txtEventSettingID. A NULL
        /// template or recipient leaves that dropdown's selection unchanged, so callers fill both
        /// dropdowns first.
        /// </summary>
        private void PopulateEventSetting()
        {
            SqlCommand myCommand = new SqlCommand();

            if (txtEventSettingID.Text != null)
            {
                myCommand.CommandText = "Select Description, Sick_Employee_MailTemplatesID, Sick_Employee_RecipientsID FROM Sick_Employee_EventsSettings WHERE id = @EventSettingID ORDER BY DESCRIPTION";
                myCommand.Parameters.AddWithValue("@EventSettingID", txtEventSettingID.Text);
            }
            else
            {
                return;
            }

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            myCommand.Connection = conn;

            SqlDataReader myReader = myCommand.ExecuteReader();
            if (myReader.HasRows)
            {
                myReader.Read();

                txtEventSettingDescription.Text = Convert.ToString(myReader["Description"]);
                if (myReader["Sick_Employee_MailTemplatesID"] != DBNull.Value)
                {
                    ddlEventSettingMails.SelectedValue = Convert.ToString(myReader["Sick_Employee_MailTemplatesID"]);
                }

                if (myReader["Sick_Employee_RecipientsID"] != DBNull.Value)
                {
                    ddlEventSettingRecipients.SelectedValue = Convert.ToString(myReader["Sick_Employee_RecipientsID"]);
                }
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Fills an event-setting dropdown with "Ingen" (value "null") followed by all event
        /// settings ordered by description. It serves the department and settings assign windows,
        /// whose save handlers store NULL for the "null" item.
        /// </summary>
        private void PopulateEventSettingDropDown(RadDropDownList target)
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            target.Items.Clear();
            target.ClearSelection();

            DropDownListItem dli = new DropDownListItem
            {
                Value = "null",
                Text = "Ingen"
            };
            target.Items.Add(dli);

            SqlCommand myCommand = new SqlCommand("Select id, Description FROM Sick_Employee_EventsSettings ORDER BY DESCRIPTION", conn);
            {
                SqlDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    DropDownListItem item = new DropDownListItem
                    {
                        Value = Convert.ToString(myReader["id"]),
                        Text = Convert.ToString(myReader["Description"])
                    };

                    target.Items.Add(item);
                }
                myReader.Close();
                conn.Close();
            }
        }

        /// <summary>
        /// Reloads ddlEventSetting, the main event-setting selector used by the assign, edit and
        /// delete buttons. It has no "null" item because each of those needs a real id.
        /// </summary>
        private void PopulateEventSettings()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ddlEventSetting.Items.Clear();
            ddlEventSetting.ClearSelection();
            string strSQL = "Select [ID], [Description] from [Sick_Employee_EventsSettings] ORDER BY DESCRIPTION;";
            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["ID"]),
                    Text = Convert.ToString(myReader["Description"])
                };
                ddlEventSetting.Items.Add(item);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Adds the two keyword languages to ddlLanguage. Their values "dk" and "eng" stay fixed,
        /// because btnSaveSMSKeywords and PopulateSmsKeywordsWindow test only for "dk". Only the
        /// display text follows the user: Danish names when LanguageID is Dansk, English otherwise.
        /// </summary>
        private void PopulateLanguages()
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            // Dansk
            if (userVariables.LanguageID == LanguageTypes.Dansk)
            {
                DropDownListItem item1 = new DropDownListItem
                {
                    Value = "dk",
                    Text = "Dansk"
                };
                ddlLanguage.Items.Add(item1);
                DropDownListItem item2 = new DropDownListItem
                {
                    Value = "eng",
                    Text = "Engelsk"
                };
                ddlLanguage.Items.Add(item2);
            }
            else
            {
                DropDownListItem item1 = new DropDownListItem
                {
                    Value = "dk",
                    Text = "Danish"
                };
                ddlLanguage.Items.Add(item1);
                DropDownListItem item2 = new DropDownListItem
                {
                    Value = "eng",
                    Text = "English"
                };
                ddlLanguage.Items.Add(item2);
            }
        }

        /// <summary>
        /// Fills the template dropdown with its "Ingen" item first, so index 0 means no template in
        /// btnSaveMailReminder. It then selects the template stored in the first
        /// Sick_Employee_Settings row the reader returns.
        /// </summary>
        private void PopulateMailReminder()
        {
            PopulateEmails(ref ddlMailReminderTemplates, true);

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string strSQL = "Select sick_employee_MailTemplatesID from sick_employee_settings";
            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();
                if (myReader["sick_employee_MailTemplatesID"] != DBNull.Value)
                {
                    ddlMailReminderTemplates.SelectedValue = Convert.ToString(myReader["sick_employee_MailTemplatesID"]);
                }
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Loads the description and mail address of the recipient in txtRecipientsID into the edit
        /// window. btnRecipientsSave then updates that row because the id is set.
        /// </summary>
        private void PopulateRecipient()
        {
            SqlCommand myCommand = new SqlCommand();

            if (txtRecipientsID.Text != null)
            {
                myCommand.CommandText = "Select Description, MailAdress FROM Sick_Employee_Recepients WHERE id = @RecipientsID ORDER BY DESCRIPTION";
                myCommand.Parameters.AddWithValue("@RecipientsID", txtRecipientsID.Text);
            }
            else
            {
                return;
            }

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            myCommand.Connection = conn;

            SqlDataReader myReader = myCommand.ExecuteReader();
            if (myReader.HasRows)
            {
                myReader.Read();

                txtRecipientDescription.Text = Convert.ToString(myReader["description"]);
                txtRecipientsEmail.Text = Convert.ToString(myReader["MailAdress"]);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reloads a recipient dropdown with "Ingen" (value "null") first, then every recipient
        /// ordered by description. The value is always the recipient's ID.
        /// </summary>
        private void PopulateRecipients(RadDropDownList target)
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            target.Items.Clear();
            target.ClearSelection();
            string strSQL = "Select ID, Description, MailAdress from Sick_Employee_Recepients ORDER BY DESCRIPTION";

            DropDownListItem dli = new DropDownListItem
            {
                Value = "null",
                Text = "Ingen"
            };
            target.Items.Add(dli);

            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["ID"])
                };

                // A recipient with an empty Description is shown by its MailAdress, so its entry
                // is never blank in any dropdown filled here.
                if (myReader["Description"].ToString().Equals(""))
                {
                    item.Text = Convert.ToString(myReader["MailAdress"]);
                }
                else
                {
                    item.Text = Convert.ToString(myReader["Description"]);
                }

                target.Items.Add(item);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reloads ddlSettings with every settings row, ordered by description, with ID as value
        /// and Description as text.
        /// </summary>
        private void PopulateSettings()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ddlSettings.Items.Clear();
            string strSQL = "Select ID, Description, ResetDepartments, URL, KeywordSettingsID, DepartmentColumn, DescriptionColumn, AdminSystem, Sick_Employee_Settings_EventsSettingsID FROM Sick_Employee_Settings order by description";
            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();
            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["ID"]),
                    Text = Convert.ToString(myReader["Description"])
                };

                ddlSettings.Items.Add(item);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Selects the keyword set and event setting linked to the settings row in txtSettingsID.
        /// txtSettingsID must hold an integer; btnAssignEventSetting ensures this by copying
        /// ddlSettings' value first.
        /// </summary>
        private void PopulateSettingsAssignWindow()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand(@"Select [KeywordSettingsID], [Sick_Employee_Settings_EventsSettingsID] from [Sick_Employee_Settings] where [ID] = @ID", conn);
            myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(txtSettingsID.Text));
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();

                if (myReader["Sick_Employee_Settings_EventsSettingsID"] != DBNull.Value)
                {
                    ddlEventSettings.SelectedValue = Convert.ToString(myReader["Sick_Employee_Settings_EventsSettingsID"]);
                }

                if (myReader["KeywordSettingsID"] != DBNull.Value)
                {
                    ddlKeywordsSettings.SelectedValue = Convert.ToString(myReader["KeywordSettingsID"]);
                }
            }

            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reloads a keyword-set dropdown, with an optional "Ingen"/"null" item. ddlKeywords is
        /// filled without it because it picks a set to edit or delete. ddlKeywordsSettings is
        /// filled with it so a setting can have no keyword set.
        /// </summary>
        private void PopulateSmsKeywordsDropDown(RadDropDownList target, bool insertNoItem)
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            target.Items.Clear();
            target.ClearSelection();

            if (insertNoItem)
            {
                DropDownListItem dli = new DropDownListItem
                {
                    Value = "null",
                    Text = "Ingen"
                };
                target.Items.Add(dli);
            }

            SqlCommand myCommand = new SqlCommand("Select id, description FROM Sick_Employee_SMSkeywords ORDER BY DESCRIPTION", conn);

            SqlDataReader myReader = myCommand.ExecuteReader();

            while (myReader.Read())
            {
                DropDownListItem item = new DropDownListItem
                {
                    Value = Convert.ToString(myReader["id"]),
                    Text = Convert.ToString(myReader["Description"])
                };

                target.Items.Add(item);
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Loads the keyword set selected in ddlKeywords. txtKeywordID receives its id, which makes
        /// the next save an update. With no selection an error window opens and nothing is read.
        /// The ddlLanguage value picks which three columns fill the keyword text boxes.
        /// </summary>
        private void PopulateSmsKeywordsWindow()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand();

            if (!String.IsNullOrEmpty(ddlKeywords.SelectedValue))
            {
                myCommand.CommandText = "Select id, Description, Sick_DK, Sick_UK, Child_DK, Child_UK, Healthy_DK, Healthy_UK from Sick_Employee_SMSkeywords WHERE ID = @ID ORDER BY DESCRIPTION";
                myCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(ddlKeywords.SelectedValue));
            }
            else
            {
                ShowError("Mangler input", "Mangler input",
                    "Mangler input", false, false);
                conn.Close();
                return;
            }

            myCommand.Connection = conn;

            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();
                txtKeywordID.Text = Convert.ToString(myReader["id"]);
                txtKeywordsDescription.Text = Convert.ToString(myReader["Description"]);
                if (ddlLanguage.SelectedValue == "dk")
                {
                    txtHealthyKeyword.Text = Convert.ToString(myReader["Healthy_DK"]);
                    txtSickKeyword.Text = Convert.ToString(myReader["Sick_DK"]);
                    txtSickWithChildKeyword.Text = Convert.ToString(myReader["Child_DK"]);
                }
                else
                {
                    txtHealthyKeyword.Text = Convert.ToString(myReader["Healthy_UK"]);
                    txtSickKeyword.Text = Convert.ToString(myReader["Sick_UK"]);
                    txtSickWithChildKeyword.Text = Convert.ToString(myReader["Child_UK"]);
                }

            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Reads the start and end time from the first settings row and sets each picker only when
        /// its column is not NULL. The cast to TimeSpan? needs time-typed columns.
        /// </summary>
        private void PopulateTimeSettings()
        {
            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string strSQL = "Select endTime, startTime from sick_employee_settings";
            SqlCommand myCommand = new SqlCommand(strSQL, conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();
                if (myReader["startTime"] != DBNull.Value)
                {
                    RadStartTimePicker.SelectedTime = (TimeSpan?)myReader["StartTime"];
                }

                if (myReader["endTime"] != DBNull.Value)
                {
                    RadEndTimePicker.SelectedTime = (TimeSpan?)myReader["endTime"];
                }
            }
            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Builds the watch window: the template and recipient dropdowns get their "null" items,
        /// then the interval and sick-period lists get values 1 to 10, shown as months and as sick
        /// periods. The first settings row then selects the stored values, skipping template and
        /// recipient when they are NULL.
        /// </summary>
        private void PopulateWatchSick()
        {
            PopulateEmails(ref ddlWatchMailTemplate, true);
            PopulateRecipients(ddlWatchRecipient);

            for (int i = 1; i <= 10; i++)
            {
                ddlWatchInterval.Items.Add(new DropDownListItem(i.ToString() + " måned(er)", i.ToString()));
                ddlWatchSickPeriods.Items.Add(new DropDownListItem(i.ToString() + " sygeperiode(r)", i.ToString()));
            }

            SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand myCommand = new SqlCommand("select WatchInterval, WatchRecipientID, WatchSickPeriods, WatchCountChildSick, WatchMailTemplatesID from Sick_Employee_Settings", conn);
            SqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();
                if (myReader["WatchMailTemplatesID"] != DBNull.Value)
                {
                    ddlWatchMailTemplate.SelectedValue = Convert.ToString(myReader["WatchMailTemplatesID"]);
                }

                if (myReader["WatchRecipientID"] != DBNull.Value)
                {
                    ddlWatchRecipient.SelectedValue = Convert.ToString(myReader["WatchRecipientID"]);
                }

                // The interval, the period count and the child checkbox are assigned from the row
                // without a DBNull check, unlike the template and recipient above.
                ddlWatchInterval.SelectedValue = Convert.ToString(myReader["WatchInterval"]);
                ddlWatchSickPeriods.SelectedValue = Convert.ToString(myReader["WatchSickPeriods"]);
                chkWatchCountSick.Checked = Convert.ToBoolean(myReader["WatchCountChildSick"]);
            }

            myReader.Close();
            conn.Close();
        }

        /// <summary>
        /// Fills ErrorWindow's headline, short text and full text, shows the full-description
        /// toggle only when showFullError is true, and opens the window. With shouldUpdate true,
        /// ErrorUpdatePanel.Update() is called so the panel's new labels go out in this response.
        /// </summary>
        private void ShowError(string headline, string shortMessage, string fullMessage, bool showFullError, bool shouldUpdate)
        {
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;
            ibtnShowFullErrorDescription.Visible = showFullError;

            if (shouldUpdate)
                ErrorUpdatePanel.Update();

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(
                @"openWindow('" + ErrorWindow.ClientID + @"');");
        }

        #endregion
    }
}
