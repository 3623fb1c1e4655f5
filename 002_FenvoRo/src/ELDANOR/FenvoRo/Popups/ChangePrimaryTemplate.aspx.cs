/*
 * Lets a global administrator look up a user by number and see that user's current primary
 * template. The administrator picks a new template from the ones the user already has rows for,
 * and the choice is written to the SLI and Students tables. On the first request, Page_Load sends
 * anyone without Session["UserName"] or without GlobalAdmin to the login page, and otherwise shows
 * only the search row. btnSearchUser_Click runs two queries, fills the result labels and, through
 * LoadTemplates, the dropdown, then swaps the search row for the result rows.
 * btnChangeUsername_Click builds an update batch from the user's types, runs it and reports the
 * outcome in ChangeConfirmDialog; the close handlers reload the top-level window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using ELDANOR.Data.Models;
using ELDANOR.Common;

namespace FenvoRo;

public class ChangePrimaryTemplate : ELDANORPage
{
    protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
    protected HtmlForm form1;
    protected ScriptManager ToolkitScriptManager1;
    protected HtmlGenericControl ContentHolder;
    protected ImageButton CloseButton;
    protected Label lblHeadline;
    protected Label lblHelpline;
    protected HtmlTableRow searchbox;
    protected Label lblChooseType;
    protected TextBox txtUsername;
    protected Button btnSearchUser;
    protected HtmlTableRow errorresult;
    protected Label lblError;
    protected HtmlTableRow searchboxresult;
    protected Label Label1;
    protected Label lblSearchedUser;
    protected Label lblActivePrimaryTemplate;
    protected HtmlTableRow templateselector;
    protected Label Label2;
    protected DropDownList ddlTemplates;
    protected Button btnChangeTemplate;
    protected Button btnCancel;
    protected Button ChangeConfirmOK;
    protected Panel ChangeConfirmPopup;
    protected Label ConfirmHeaderText;
    protected Label ConfirmText;
    protected Button ChangeConfirm_Close;
    protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
    protected CheckBox CloseConfirm;
    protected Button CloseWindow;

    public ChangePrimaryTemplate() : base(authorizeAccessGroupId: true)
    {
        // Page_Load is attached in the constructor, so it runs on every request, postbacks
        // included.
        Load += Page_Load;
    }

    protected void CloseButton_Click(object sender, ImageClickEventArgs e)
    {
        CloseThisWindow();
    }

    /// <summary>
    /// Without the CloseConfirm tick, the postback changes nothing and the popup stays open.
    /// </summary>
    protected void CloseWindow_Click(object sender, EventArgs e)
    {
        // Close the window
        if (CloseConfirm.Checked)
            CloseThisWindow();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The login and admin checks run only on the first request; postbacks from the buttons
        // skip them.
        if (!Page.IsPostBack)
        {
            if (Session["UserName"] == null)
            {
                // The requested path is kept in FromHTTP before the transfer; it is cleared just
                // below once a logged-in user gets through.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            Session["FromHTTP"] = "";
            var UserVariables = (UserVariables)Session["UserVariables"];

            if (!UserVariables.GlobalAdmin)
            {
                Server.Transfer("/Login/Default.aspx");
            }

            ChangeLanguage();

            // Default views
            searchboxresult.Visible = false;
            searchbox.Visible = true;
            templateselector.Visible = false;
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        CloseThisWindow();
    }

    protected async void btnChangeUsername_Click(object sender, EventArgs e)
    {
        // The error texts are set first, so any path that does not reach the success branch shows
        // the error dialog: no matching user type, a thrown exception or zero affected rows.
        ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_primary_template_error_header");
        ConfirmText.Text = Global_asax.GetTranslationText("change_primary_template_error_text");

        var usertypes = await Global_asax.LoadUserTypes(txtUsername.Text);

        var updateUser = false;
        // The batch opens by resolving the chosen template number to its name in
        // ConfigurationTable, so each update below stores that same name alongside the number.
        var sqlStr =
            @"
Declare @TemplateName as nvarchar(250) = (Select Template From ConfigurationTable Where Number = @SelectedValue)
";

        // The two type blocks are independent. A user who is both employee and student gets all
        // four updates, touching Students rows with UserTypes_ID 0 and 1 alike.
        if (usertypes.Contains(UserTypes.Employee))
        {
            updateUser = true;
            sqlStr += @"
Update SLI Set Primary_Template_Employees = @TemplateName Where SLI_ID_Employee = @UserName
Update Students Set PrimaryTemplate = @TemplateName, PrimaryTemplateNumber = @SelectedValue Where Studienr = @UserName And UserTypes_ID = 0
";
        }

        if (usertypes.Contains(UserTypes.Student))
        {
            updateUser = true;
            sqlStr += @"
Update SLI Set Primary_Template_Students = @TemplateName Where SLI_ID_Student = @UserName
Update Students Set PrimaryTemplate = @TemplateName, PrimaryTemplateNumber = @SelectedValue Where Studienr = @UserName And UserTypes_ID = 1
";
        }

        // With neither type, the SQL is never run; the failure is logged and the preset error
        // dialog is shown.
        if (!updateUser)
        {
            Global_asax.objEventLog.WriteEntry(
                $"({Global_asax.userManagement.GetActualAsyncMethodName()}) " +
                $"Error - User not found as employee or student", EventLogEntryType.Error);
            ChangeConfirmDialog.Show();
            return;
        }

        try
        {
            // The using declaration disposes the connection when the try block ends, whether or
            // not the command throws.
            using var LocalSQLDBConnection =
                await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("ELDANOR Web");
            var objsqlcomm = new SqlCommand(sqlStr, LocalSQLDBConnection);
            objsqlcomm.Parameters.AddWithValue("@UserName", txtUsername.Text);
            objsqlcomm.Parameters.AddWithValue("@SelectedValue", ddlTemplates.SelectedItem.Value);

            // Success is any positive total affected-row count for the batch; if no row matched,
            // the error texts stay. Hiding btnChangeTemplate keeps the same selection from being
            // submitted again.
            if (await objsqlcomm.ExecuteNonQueryAsync() > 0)
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_primary_template_success_header");
                ConfirmText.Text = string.Format(Global_asax.GetTranslationText("change_primary_template_success_text"),
                    txtUsername.Text, ddlTemplates.SelectedItem.Text);
                btnChangeTemplate.Visible = false;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged, with the students server name; the dialog below still
            // opens with the error text.
            Global_asax.objEventLog.WriteEntry(
                $"({Global_asax.userManagement.GetActualAsyncMethodName()}) " +
                $"Error executing sql in {nameof(btnChangeUsername_Click)} - " +
                $"{Global_asax.userManagement.StudentsServer}\r\n" +
                ex.Message,
                EventLogEntryType.Error);
        }

        ChangeConfirmDialog.Show();
    }

    protected async void btnSearchUser_Click(object sender, EventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(txtUsername.Text))
        {
            errorresult.Visible = false;

            // The connection is opened before the try, so a failure to connect is not caught by
            // the handler below.
            var myConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("ELDANOR Web");
            var myDataSet = new DataSet();

            try
            {
                // Two result sets come back. Tables[0] holds the distinct primary templates for
                // the number, and Tables[1] holds the distinct template name and number pairs that
                // feed the dropdown.
                var SQLStr =
                    @"
Select Distinct PrimaryTemplate From Students Where STUDIENR = @StudieNummer;
Select Distinct Template, TemplateNumber From Students Where STUDIENR = @StudieNummer;
";
                var UserSearchCommand = new SqlCommand(SQLStr, myConnection);
                UserSearchCommand.Parameters.AddWithValue("@StudieNummer", txtUsername.Text);
                var usersda = new SqlDataAdapter(UserSearchCommand);

                usersda.Fill(myDataSet);
                if (myDataSet.Tables[0].Rows.Count > 0)
                {
                    // If several distinct primary templates exist, only the first row's value is
                    // shown.
                    var primarytemplate = myDataSet.Tables[0].Rows[0]["PrimaryTemplate"].ToString();

                    lblActivePrimaryTemplate.Text = primarytemplate;
                    lblSearchedUser.Text = txtUsername.Text;

                    searchboxresult.Visible = true;
                    searchbox.Visible = false;

                    LoadTemplates(myDataSet.Tables[1]);
                    // The connection is closed here because the return skips the close at the end
                    // of the method.
                    myConnection.Close();
                    return;
                }

                // A number with no Students row shows the not-found message and leaves the search
                // row visible.
                errorresult.Visible = true;
                lblError.Text = Global_asax.GetTranslationText("change_primary_template_user_not_found");
            }
            catch (Exception ex)
            {
                string StrError = ex.Message;
                Global_asax.objEventLog.WriteEntry(
                    $"({Global_asax.userManagement.GetActualAsyncMethodName()}) " +
                    $"Error executing sql - \r\n" + StrError,
                    EventLogEntryType.Error);
            }

            myConnection.Close();
        }
    }

    protected void ChangeConfirmOK_Click(object sender, EventArgs e)
    {
        // Close the window
        if (CloseConfirm.Checked)
            CloseThisWindow();
    }

    protected void ChangeLanguage()
    {
    }

    private void CloseThisWindow()
    {
        // Reloading the top-level window at its own URL replaces the page that hosts this popup;
        // replace adds no history entry.
        Response.Write("<script>top.location.replace(top.location.href);</script>");
    }

    private void LoadTemplates(DataTable dataTable)
    {
        // Each row becomes one ListItem appended to ddlTemplates, and its Value is the
        // TemplateNumber later sent as @SelectedValue. DataRow lookup falls back to a
        // case-insensitive match, so "template" reads the Template column.
        foreach (DataRow row in dataTable.Rows)
        {
            ListItem item = new ListItem();
            item.Text = row["template"].ToString();
            item.Value = row["TemplateNumber"].ToString();
            ddlTemplates.Items.Add(item);
        }

        templateselector.Visible = true;
        btnChangeTemplate.Visible = true;
    }
}
