/*
 * Drives the SMS template editor as a global administrator. Open logs the user in, builds the page
 * with a RadAjaxManager in its Items, and runs Page_Load by reflection. The tests then set private
 * controls through Get and call click handlers the same way. Results are checked in the
 * SMSTemplates table or by opening the page again and reading its template list.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The SMS template editor (class SMSTemplates, /LanreTia-Web/SMSTemplates.aspx), for the site's global administrators.
    [Collection("Global_asax")]
    public class SmsTemplatesTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        private (SMSTemplates page, PageDriver driver) Open()
        {
            var driver = new PageDriver("LanreTia-Web/SMSTemplates.aspx");
            var user = site.Teacher();
            user.GlobalAdmin = true;
            Global_asax.KeepLoggedInUser(driver.Session, user);
            var page = driver.Make<SMSTemplates>();
            page.Items[typeof(RadAjaxManager)] = new RadAjaxManager();
            PageDriver.Call(page, "Page_Load", null, EventArgs.Empty);
            return (page, driver);
        }

        /// <summary>
        /// Reads a non-public instance field by name. A misspelt name makes GetField return null,
        /// so the GetValue call throws.
        /// </summary>
        private static T Get<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        [Fact]
        public void A_new_template_is_saved_with_its_variables_and_listed()
        {
            // The existing template has EntryID 4, so the new one is expected to get 5.
            site.Db.Execute("INSERT INTO SMSTemplates (Description, TemplateText, EntryType, LanguageID, EntryID) VALUES ('Old', 'Old text', 0, 0, 4);");
            var (page, _) = Open();

            Get<TextBox>(page, "txtDescription").Text = "Closed";
            Get<RadEditor>(page, "RadEditorDK").Content = "The school is closed, <Username>\r\nRegards";
            PageDriver.Call(page, "btnEditorSave_Click", null, EventArgs.Empty);

            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                var reader = new SqlCommand("Select TemplateText, EntryID From SMSTemplates Where Description = 'Closed'", connection).ExecuteReader();
                Assert.True(reader.Read());
                // The stored text is expected to have the <Username> variable rewritten as
                // /{Username/} and the CRLF line break as <br />.
                Assert.Equal("The school is closed, /{Username/}<br />Regards", reader["TemplateText"]);
                Assert.Equal(5, reader["EntryID"]);
            }
            var (reopened, _) = Open();
            // The list is expected in insertion order, with the old template before the new one.
            Assert.Equal(new[] { "Old", "Closed" }, Get<RadDropDownList>(reopened, "ddlSMSTemplates").Items.Cast<DropDownListItem>().Select(x => x.Text));
        }

        [Fact]
        public void A_template_is_deleted_after_the_confirmation()
        {
            site.Db.Execute("INSERT INTO SMSTemplates (Description, TemplateText, EntryType, LanguageID, EntryID) VALUES ('Old', 'Old text', 0, 0, 4);");
            var (page, _) = Open();

            PageDriver.Call(page, "btnDeleteSMSTemplate_Click", null, EventArgs.Empty);
            // The delete button only opens the yes/no dialog. The row goes only when the dialog's
            // OK handler runs.
            Assert.Equal("Er du sikker?", Get<Label>(page, "lblYesNoHeadline").Text);
            PageDriver.Call(page, "btnYesNoOk_Click", null, EventArgs.Empty);

            var (reopened, _) = Open();
            Assert.Empty(Get<RadDropDownList>(reopened, "ddlSMSTemplates").Items);
        }
    }
}
