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
        private readonly AccountPages pages = new AccountPages(new WebSettings { EmployeeSickLicense = true });

        public SickEmployeeSetupTests()
        {
            pages.Db.Execute("INSERT INTO Students (Studienr, UserTypes_ID, AdminSystem) VALUES ('t1', 0, 'Lectio'), ('t2', 0, 'Lectio');");
        }

        public void Dispose() => pages.Dispose();

        private SickEmployee Open()
        {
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
            page.Items[typeof(RadAjaxManager)] = new RadAjaxManager();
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
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        private sealed class HtmlGenericControlStandIn : System.Web.UI.HtmlControls.HtmlGenericControl
        {
            public HtmlGenericControlStandIn(string id) : base("span") { ID = id; }
        }

        private static string Script(Page page) => string.Join(" ", RadAjaxManager.GetCurrent(page).ResponseScripts);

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
            Assert.Contains("RadSetup", Script(first));
            Assert.Equal(new[] { "Lectio" }, AccountPages.Field<DropDownList>(first, "ddlAdminSystem").Items.Cast<ListItem>().Select(i => i.Text));
            Assert.Equal("Main school|Department|DepartmentCode|Lectio", pages.Scalar("SELECT Description || '|' || DepartmentColumn || '|' || DescriptionColumn || '|' || AdminSystem FROM Sick_Employee_Settings"));
            Assert.Contains("Main school", AccountPages.Field<RadDropDownList>(first, "ddlSettings").Items.Cast<DropDownListItem>().Select(i => i.Text));

            var page = Open();
            Assert.DoesNotContain("RadSetup", Script(page));
            AccountPages.Field<TextBox>(page, "txtName").Text = "Welcome back";
            AccountPages.Field<TextBox>(page, "txtSubject").Text = "Get well";
            AccountPages.Field<RadEditor>(page, "RadEditorDK").Content = "<p>Get well soon</p>";
            AccountPages.Run(page, "btnEditorSave_Click");
            Assert.Equal("Get well", pages.Scalar("SELECT MailSubject FROM Sick_Employee_MailTemplates WHERE Description = 'Welcome back'"));

            AccountPages.Field<TextBox>(page, "txtKeywordsDescription").Text = "Standard";
            AccountPages.Field<TextBox>(page, "txtSickKeyword").Text = "SYG";
            AccountPages.Field<TextBox>(page, "txtSickWithChildKeyword").Text = "BARN";
            AccountPages.Field<TextBox>(page, "txtHealthyKeyword").Text = "RASK";
            AccountPages.Run(page, "btnSaveSMSKeywords_Click");
            Assert.Equal("SYG|BARN|RASK", pages.Scalar("SELECT Sick_DK || '|' || Child_DK || '|' || Healthy_DK FROM Sick_Employee_SMSkeywords WHERE Description = 'Standard'"));
        }

        [Fact]
        public void A_set_up_without_a_description_is_refused()
        {
            var page = SetUp("");
            Assert.Equal("Mangler indtasting i beskrivelsesfeltet", AccountPages.Field<Label>(page, "lblErrorDescription").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Settings")));
        }
    }
}
