/*
 * Drives the sick leave set-up page the way a postback would. Open builds the page through
 * AccountPages as a global administrator and gives it a master page. It adds each control field of
 * the page to its control tree, named after the field, plus the header labels that the markup
 * would hold. Only then does it run Page_Load. Tests fill text boxes and drop-downs and run click
 * handlers in order, then check the rows written through pages.Scalar and the scripts queued on
 * the RadAjaxManager.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The sick leave module's set-up (/ControlPanel/SickEmployee.aspx): the first set-up takes the Students column that
    // holds the departments, then mail templates and SMS keywords are written; for global administrators.
    [Collection("Global_asax")]
    public class SickEmployeeSetupTests : IDisposable
    {
        /// <summary>
        /// The sick leave licence is switched on for the site.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { EmployeeSickLicense = true });

        public SickEmployeeSetupTests()
        {
            // Two employees (UserTypes_ID 0) from the same admin system, which the set-up offers
            // only once.
            pages.Db.Execute("INSERT INTO Students (Studienr, UserTypes_ID, AdminSystem) VALUES ('t1', 0, 'Lectio'), ('t2', 0, 'Lectio');");
        }

        public void Dispose() => pages.Dispose();

        private SickEmployee Open()
        {
            // The master page holds the home_button and back_button controls. It is put into
            // Page's private masterPage field, so Master returns it without loading the master
            // file.
            var page = pages.Open(() => new SickEmployee(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/SickEmployee.aspx", p =>
            {
                var master = new MasterPage();
                master.Controls.Add(new HtmlGenericControlStandIn("home_button"));
                master.Controls.Add(new HtmlGenericControlStandIn("back_button"));
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            page.Page = page;
            page.ClientIDMode = ClientIDMode.AutoID;
            // Kept in the page's Items under its type, where Script reads it back through
            // RadAjaxManager.GetCurrent.
            page.Items[typeof(RadAjaxManager)] = new RadAjaxManager();
            // DeclaredOnly limits this to SickEmployee's own fields; each control gets the field's
            // name as ID so lookups by ID find it.
            foreach (var field in typeof(SickEmployee).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(page) is Control control)
                {
                    control.ID = field.Name;
                    page.Controls.Add(control);
                }
            }
            // the column headers of the event lists, which the markup holds in their header templates
            foreach (var id in new[] { "lblEventDescription", "lblEventIncident", "lblEventMailTemplate", "lblEventRecievers", "lblDescription", "lblAction", "lblMailTemplate" })
                page.Controls.Add(new Label { ID = id });
            AccountPages.Field<UpdatePanel>(page, "ErrorUpdatePanel").UpdateMode = UpdatePanelUpdateMode.Conditional;
            // Page_Load runs last, after every control and label is in the tree.
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// A span element with the given ID, added to the master page under the names home_button
        /// and back_button.
        /// </summary>
        private sealed class HtmlGenericControlStandIn : System.Web.UI.HtmlControls.HtmlGenericControl
        {
            public HtmlGenericControlStandIn(string id) : base("span") { ID = id; }
        }

        /// <summary>
        /// Joins every script queued on the page's ajax manager into one string, searched for
        /// "RadSetup" below.
        /// </summary>
        private static string Script(Page page) => string.Join(" ", RadAjaxManager.GetCurrent(page).ResponseScripts);

        /// <summary>
        /// Makes the first set-up with the given description, taking Department as the ID column
        /// and DepartmentCode as the description column. An empty description is refused, as the
        /// last test shows.
        /// </summary>
        private SickEmployee SetUp(string description)
        {
            var page = Open();
            AccountPages.Field<TextBox>(page, "txtDescription").Text = description;
            AccountPages.Field<DropDownList>(page, "ddlIDColumns").SelectedValue = "Department";
            AccountPages.Field<DropDownList>(page, "ddlDescriptionColumns").SelectedValue = "DepartmentCode";
            AccountPages.Run(page, "btnSaveSelectedColumn_Click");
            return page;
        }

        [Fact]
        public void The_first_set_up_takes_the_departments_column_then_a_mail_template_and_sms_keywords_are_written()
        {
            var first = SetUp("Main school");
            // With no setting saved yet, the page queues the RadSetup script.
            Assert.Contains("RadSetup", Script(first));
            // Both employees share the admin system, so it is listed once.
            Assert.Equal(new[] { "Lectio" }, AccountPages.Field<DropDownList>(first, "ddlAdminSystem").Items.Cast<ListItem>().Select(i => i.Text));
            // The four fields of the one row, joined: description, the two columns, then the admin
            // system taken from Students.
            Assert.Equal("Main school|Department|DepartmentCode|Lectio", pages.Scalar("SELECT Description || '|' || DepartmentColumn || '|' || DescriptionColumn || '|' || AdminSystem FROM Sick_Employee_Settings"));
            Assert.Contains("Main school", AccountPages.Field<RadDropDownList>(first, "ddlSettings").Items.Cast<DropDownListItem>().Select(i => i.Text));

            // Opening again with a setting saved no longer queues the set-up script.
            var page = Open();
            Assert.DoesNotContain("RadSetup", Script(page));
            AccountPages.Field<TextBox>(page, "txtName").Text = "Welcome back";
            AccountPages.Field<TextBox>(page, "txtSubject").Text = "Get well";
            AccountPages.Field<RadEditor>(page, "RadEditorDK").Content = "<p>Get well soon</p>";
            // Saves a mail template named by txtName, with its subject and HTML body.
            AccountPages.Run(page, "btnEditorSave_Click");
            Assert.Equal("Get well", pages.Scalar("SELECT MailSubject FROM Sick_Employee_MailTemplates WHERE Description = 'Welcome back'"));

            AccountPages.Field<TextBox>(page, "txtKeywordsDescription").Text = "Standard";
            AccountPages.Field<TextBox>(page, "txtSickKeyword").Text = "SYG";
            AccountPages.Field<TextBox>(page, "txtSickWithChildKeyword").Text = "BARN";
            AccountPages.Field<TextBox>(page, "txtHealthyKeyword").Text = "RASK";
            // Saves the three SMS keywords under the description "Standard".
            AccountPages.Run(page, "btnSaveSMSKeywords_Click");
            Assert.Equal("SYG|BARN|RASK", pages.Scalar("SELECT Sick_DK || '|' || Child_DK || '|' || Healthy_DK FROM Sick_Employee_SMSkeywords WHERE Description = 'Standard'"));
        }

        // The events list's item template as the markup has it: a text, then the drop-down of the event's recipient.
        private sealed class EventRow : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl("&nbsp;"));
                container.Controls.Add(new RadDropDownList());
            }
        }

        /// <summary>
        /// Sets the item template before the click, so every listed event is built with its
        /// recipient drop-down. It picks event setting 1, the first row of
        /// Sick_Employee_EventsSettings.
        /// </summary>
        private RadListBox AssignEvents(SickEmployee page)
        {
            var events = AccountPages.Field<RadListBox>(page, "lbEvents");
            events.ItemTemplate = new EventRow();
            AccountPages.Field<RadDropDownList>(page, "ddlEventSetting").SelectedValue = "1";
            AccountPages.Run(page, "btnAssignEvents_Click");
            return events;
        }

        [Fact]
        public void Events_are_assigned_to_an_event_setting_each_with_its_recipient()
        {
            // One site setting, one event setting "Standard", two events ("On sick" on day 0, "A
            // week" after 6 days) and one recipient "HR".
            pages.Db.Execute("INSERT INTO Sick_Employee_Settings (Description, DepartmentColumn, DescriptionColumn, URL) VALUES ('Main school', 'Department', 'Department', 'localhost');"
                + "INSERT INTO Sick_Employee_EventsSettings (Description) VALUES ('Standard');"
                + "INSERT INTO Sick_Employee_Events (Description, Event, Days) VALUES ('On sick', 1, 0), ('A week', 0, 6);"
                + "INSERT INTO Sick_Employee_Recepients (Description, MailAdress) VALUES ('HR', 'hr@school.test');");

            var page = Open();
            var events = AssignEvents(page);
            Assert.Equal(new[] { "On sick", "A week" }, events.Items.Select(i => i.Text));
            var recipient = (RadDropDownList)events.Items[0].Controls[1];
            // Each recipient drop-down starts with "Ingen", then the recipients.
            Assert.Equal(new[] { "Ingen", "HR" }, recipient.Items.Cast<DropDownListItem>().Select(i => i.Text));

            // Only "On sick" is ticked, with "HR" as its recipient.
            events.Items[0].Checked = true;
            recipient.SelectedIndex = 1;
            AccountPages.Run(page, "btnSaveSelectedEvents_Click");
            // A link row for event setting 1 and event 1, and the recipient's ID stored in the
            // recipients link table.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Xref_Event_EventsSettings_MailTemplates WHERE Sick_Employee_EventsSettingsID = 1 AND Sick_Employee_EventID = 1")));
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT Sick_Employee_RecipientsID FROM Sick_Employee_Xref_Recipients_MailTemplates_XrefTable")));

            // A fresh page that assigns the same setting shows the saved choice again: the first
            // event ticked, with HR chosen.
            var again = AssignEvents(Open());
            Assert.Equal(new[] { true, false }, again.Items.Select(i => i.Checked));
            Assert.Equal("HR", ((RadDropDownList)again.Items[0].Controls[1]).SelectedText);
        }

        [Fact]
        public void A_set_up_without_a_description_is_refused()
        {
            // An empty description gets the error label text, and no setting row is written.
            var page = SetUp("");
            Assert.Equal("Mangler indtasting i beskrivelsesfeltet", AccountPages.Field<Label>(page, "lblErrorDescription").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Settings")));
        }
    }
}
