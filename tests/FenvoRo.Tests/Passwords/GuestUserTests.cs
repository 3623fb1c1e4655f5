/*
 * Tests for making, printing and deleting guest users. Each test starts from one guest template
 * row in ConfigurationTable and creates users through the pop-up page's own handlers. It then
 * checks the rows the page wrote (Students, GuestUsers, GuestUsersLog and the template's counter)
 * and what GUPrintPage shows. Create fills the form and clicks the create button, and Open loads
 * the pop-up with a query and a session selection. Deleting is checked through the AddUser.exe
 * call recorded in a temporary install folder.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // Guest users (the search's pop-up /popups/GuestUser.aspx and the print of their log-in /GU/GUPrintPage.aspx): a guest user is
    // made under a guest template with the template's next user name and a new password, within the template's longest period;
    // its directory part is AddUser.exe of the UMS install folder (Global_asax.UMSInstallLocation).
    [Collection("Global_asax")]
    public class GuestUserTests : IDisposable
    {
        /// <summary>
        /// The guest-user licence is switched on, so the pop-up and the print page get past their
        /// licence check.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { GULicense = true, DisplayName = "School" });
        /// <summary>
        /// The logged-in office user whose guest group list holds value "1", the Number of the
        /// template row added in the constructor; the colleague test shows a user without this list
        /// gets no print.
        /// </summary>
        private readonly UserVariables admin = new UserVariables { UserName = "office1", GU_Groups = new List<LstItem> { new LstItem { Value = "1", Text = "Guests" } } };

        public GuestUserTests()
        {
            // One template, Number 1, named 'Guests': user names are 'gst' plus a counter starting
            // at 100, periods may last at most 14 days, and the users get the domain
            // 'school.test'.
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, TypeOfStudent, GUUsernamePrefix, GUStartingNumber, GUMaxDays, GUUseCSV, FQDNAddUser) " +
                             "VALUES (1, 'Guests', 'Guest Users', 'gst', 100, 14, 0, 'school.test');");
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Loads the pop-up with an optional query string (for example "?action=delete") and puts
        /// the given selection in the session before Page_Load runs.
        /// </summary>
        private GuestUser Open(string query = "", System.Data.DataTable selection = null)
        {
            // the template list sits in the page, which takes the focus it is given
            var page = pages.Open(() => new GuestUser(), admin, "popups/GuestUser.aspx" + query, p =>
            {
                // The page's Form1 is added to the page, the template drop-down is placed inside
                // it, and the form's protected OnInit is run by reflection so the form is set up
                // before the page is loaded.
                var form = AccountPages.Field<System.Web.UI.HtmlControls.HtmlForm>(p, "Form1");
                p.Controls.Add(form);
                form.Controls.Add(AccountPages.Field<DropDownList>(p, "TemplatesDropDownList"));
                typeof(System.Web.UI.HtmlControls.HtmlForm).GetMethod("OnInit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
                p.ClientIDMode = System.Web.UI.ClientIDMode.AutoID; // the site configuration's mode, which the page reads in a request
                p.Session["SelectedObjects"] = selection; // the selection the search hands the pop-up
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// Fills the form and clicks create, returning the confirm label. Start is today plus
        /// startInDays and end is start plus days, both as dd-MM-yyyy; for example (7, 3) gives a
        /// period from 7 to 10 days ahead.
        /// </summary>
        private string Create(string first, string last, int startInDays, int days, string mail = "")
        {
            var page = Open();
            AccountPages.Field<TextBox>(page, "FirstNameTextBox").Text = first;
            AccountPages.Field<TextBox>(page, "LastNameTextBox").Text = last;
            AccountPages.Field<TextBox>(page, "txtEmail").Text = mail;
            AccountPages.Field<TextBox>(page, "StartDate").Text = DateTime.Today.AddDays(startInDays).ToString("dd-MM-yyyy");
            AccountPages.Field<TextBox>(page, "EndDate").Text = DateTime.Today.AddDays(startInDays + days).ToString("dd-MM-yyyy");
            AccountPages.Run(page, "CreateButton_Click");
            return AccountPages.Field<Label>(page, "ConfirmText").Text;
        }

        [Fact]
        public void Two_guest_users_get_the_templates_next_user_names_and_a_password_and_their_print()
        {
            // The password follows the fixed text, so only the start is compared. The user names
            // come from the counter: 100, then 101.
            Assert.StartsWith(" the_user gst100 has_now_been_created_the_password_is ", Create("Eva", "Holm", 7, 3, "eva@guest.test"));
            Assert.StartsWith(" the_user gst101 has_now_been_created_the_password_is ", Create("Ole", "Vang", 7, 14));

            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Students WHERE UserTypes_ID = 3 AND TemplateNumber = 1 AND UserDomain = 'school.test'")));
            Assert.Equal("Eva Holm", pages.Scalar("SELECT FullName FROM Students WHERE Studienr = 'gst100'"));
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM GuestUsersLog WHERE Action = 'Create' AND PerformedBy = 'office1'")));
            // Each creation advances the template's counter by one, so 100 plus two users gives
            // 102.
            Assert.Equal(102, Convert.ToInt32(pages.Scalar("SELECT GUStartingNumber FROM ConfigurationTable WHERE Number = 1")));

            // The print page finds the user by name and template number in the query.
            var print = pages.Open(() => new GUPrintPage(), admin, "GU/GUPrintPage.aspx?User=gst100&TemplateID=1");
            AccountPages.Run(print, "Page_Load");
            Assert.Equal("Eva Holm", AccountPages.Field<Label>(print, "FullNameLbl").Text);
            Assert.Equal("school.test", AccountPages.Field<Label>(print, "DomainLbl").Text);
            // The printed password must be the InitialPassword stored for the same user.
            Assert.Equal(pages.Scalar("SELECT InitialPassword FROM GuestUsers WHERE UserName = 'gst100'"), AccountPages.Field<Label>(print, "PasswordLbl").Text);
        }

        [Fact]
        public void A_colleague_who_may_not_make_the_templates_guest_users_gets_no_print_of_their_log_in()
        {
            Create("Eva", "Holm", 7, 3);

            // The same query from a user with no guest groups leaves the password label empty.
            var print = pages.Open(() => new GUPrintPage(), new UserVariables { UserName = "teacher2" }, "GU/GUPrintPage.aspx?User=gst100&TemplateID=1");
            AccountPages.Run(print, "Page_Load");
            Assert.Equal("", AccountPages.Field<Label>(print, "PasswordLbl").Text);
        }

        [Fact]
        public void A_period_too_long_or_reversed_a_missing_name_and_a_wrong_mail_address_make_no_guest_user()
        {
            // 15 days is one more than GUMaxDays, and the message carries the limit 14.
            Assert.Equal("duration_exceeded_max_allowed_number_of_days_are14", Create("Eva", "Holm", 7, 15));
            // An end 2 days before the start.
            Assert.Equal("start_date_is_after_end_date", Create("Eva", "Holm", 7, -2));
            Assert.Equal("invalid_first_name", Create("", "Holm", 7, 3));
            Assert.Equal("the_email_entered_is_not_a_valid_email_address", Create("Eva", "Holm", 7, 3, "eva@"));
            // None of the four refused attempts stored a guest user.
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM GuestUsers")));
        }

        [Fact]
        public void Deleting_a_selected_guest_user_removes_him_logs_it_and_AddUser_cleans_him_up()
        {
            Create("Eva", "Holm", 7, 3);
            Create("Ole", "Vang", 7, 3);
            var selection = Global_asax.Init_ResultView();
            // One selected row for gst100, in the column order of Init_ResultView's table and with
            // type "G"; gst101 is not selected and must survive.
            selection.Rows.Add("gst100", "Eva Holm", "G");
            // AddUser.exe calls made while the page runs are recorded in this folder, and exactly
            // one call is expected.
            using (var install = new UmsInstallFolder())
            {
                Open("?action=delete", selection);
                Assert.Equal(new[] { "AddUser.exe [Guests] [cleanup] [gst100]" }, install.Calls(1));
            }

            // After the delete, gst101 is the only row left in both GuestUsers and Students, and
            // the delete is logged once for gst100.
            Assert.Equal("gst101", pages.Scalar("SELECT group_concat(UserName) FROM GuestUsers"));
            Assert.Equal("gst101", pages.Scalar("SELECT group_concat(Studienr) FROM Students"));
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM GuestUsersLog WHERE Action = 'Delete' AND UserName = 'gst100'")));
        }
    }
}
