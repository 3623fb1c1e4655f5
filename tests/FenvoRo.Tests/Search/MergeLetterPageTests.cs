/*
 * Drives the merge-letter pop-up in process. A logged-in request and session are built, the chosen
 * users and the entry type are put in the session, and Page_Load runs before the button handlers
 * are invoked by name. Letters come from ActivitiesWebMergeLists. Mail goes to a pickup folder
 * that the MailAccounts row names as its server, and digital post goes to a local HttpListener
 * whose address is set in DigitalPost.ServerUrl. The site settings and the user management are
 * static, shared through Global_asax, so this class sits in the Global_asax collection and Dispose
 * clears the static request context and server address.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Absence;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The merge-letter pop-up (/popups/Print.aspx, class Print) that the search result's print and CSV buttons open for the
    // users chosen, driven in process behind the licence check: an employee of a site with the merge-list licence.
    [Collection("Global_asax")]
    public class MergeLetterPageTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly string pickup = Path.Combine(Path.GetTempPath(), "fenvoro-mail-" + Guid.NewGuid().ToString("N"));

        public MergeLetterPageTests()
        {
            // The page reaches the students through this static user management, so it points at
            // this test's database file.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            // Licences for merge lists and CSV export. DigitalPostSettings_ID 7 is expected back
            // in DigitalPostLog.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { MergeListLicense = true, CSVExportLicense = true, DigitalPostSettings_ID = 7 } };
            Global_asax.objEventLog = new System.Diagnostics.EventLog("Application", ".", "UMS Web");
            Directory.CreateDirectory(pickup);
            // Of the four letters, only "Welcome" suits an employee in "teachers": "Staff only"
            // requires the staff group, "Hidden" is not shown on the web, and "Users" is entry
            // type 2, which the CSV export uses. bohn02 has no private mail address.
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, PrivateMail, TemplateNumber, CPR) VALUES
 (11, 'anha01', 'SCHOOL', 'Anna Hansen', 'anna@home.test', 1, '0101001111'),
 (12, 'bohn02', 'SCHOOL', 'Bo Hansen', NULL, 1, '0202002222');
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF');
INSERT INTO ActivitiesWebMergeLists (Description, EntryType, ShowOnWeb, ADGroup, HTML) VALUES
 ('Welcome', 0, 1, '', '<p>Dear [Fullname], your user name is [Studienr]</p>'),
 ('Staff only', 0, 1, 'staff', '<p>[Fullname]</p>'),
 ('Hidden', 0, 0, '', '<p>[Fullname]</p>'),
 ('Users', 2, 1, '', '<p>[Studienr];[Fullname]</p>');
INSERT INTO MailAccounts (MailServer, MailAccountFrom) VALUES ('" + pickup + @"', 'ums@school.test');
INSERT INTO Table_DatabaseInformation (GlobalMailAddress) VALUES (1);");
        }

        public void Dispose()
        {
            // HttpContext.Current and ServerUrl are static, so they are cleared to keep them from
            // leaking into the next test.
            HttpContext.Current = null;
            ELDANOR.API.DigitalPost.ServerUrl = null;
            db.Dispose();
            Directory.Delete(pickup, true);
        }

        private static DataTable Chosen(params (string login, string name)[] users)
        {
            // The rows take the shape of the search result view: login, name and "S".
            var chosen = Global_asax.Init_ResultView();
            foreach (var (login, name) in users)
                chosen.Rows.Add(login, name, "S");
            return chosen;
        }

        /// <summary>Opens the pop-up for the users chosen in the search, as the search result's print (0) or CSV (2) button does.</summary>
        private Print Open(DataTable chosen, int entryType, string[] groups = null)
        {
            // Creates the request context and session that the page reads; the session entries
            // below overwrite the logged-in user that Begin stored.
            LoggedInRequest.Begin("popups/Print.aspx");
            var session = HttpContext.Current.Session;
            // SLI_ID 1 is the sender that the digital-post log records, and ADGroups decides which
            // group-restricted letters are offered.
            session["UserVariables"] = new UserVariables { UserName = "teacher1", UserType = "employee", SLI_ID = 1, ADGroups = groups ?? new[] { "teachers" }, DigitalPostAllowed = true };
            session["SelectedObjects"] = chosen;
            // 0 selects the print letters and 2 selects the CSV templates among the
            // ActivitiesWebMergeLists rows.
            session["EntryType"] = entryType;
            var context = HttpContext.Current;
            // The page is constructed while no context is current, and the context is restored
            // before any control or handler touches the session.
            HttpContext.Current = null;
            var page = new Print();
            HttpContext.Current = context;
            AbsencePages.AllControls(page);
            // The subject box starts disabled; the mail test enables it through
            // cbEnableCustomSubject_CheckedChanged.
            Control<TextBox>(page, "txbCustomSubject").Enabled = false;
            // ScriptManager.GetCurrent(page) looks under this key, so page code that asks for the
            // manager gets one without markup.
            page.Items[typeof(ScriptManager)] = new ScriptManager();
            AbsencePages.Handle(page, "Page_Load");
            return page;
        }

        private static T Control<T>(Page page, string name) => AccountPages.Field<T>(page, name);

        private static void Click(Page page, string handler)
        {
            // A handler that ends the response does so by aborting the thread, which reaches here
            // wrapped by the reflective call. ResetAbort cancels the abort so the test can go on
            // and check the result.
            try { AbsencePages.Handle(page, handler); }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException is ThreadAbortException) { Thread.ResetAbort(); }
        }

        [Fact]
        public void Two_chosen_users_get_the_letter_each_on_its_own_page_in_the_preview()
        {
            var page = Open(Chosen(("anha01", "Anna Hansen"), ("bohn02", "Bo Hansen")), 0);

            var recipients = (DataTable)Control<GridView>(page, "ResultGridView").DataSource;
            Assert.Equal(new[] { "anha01", "bohn02" }, recipients.Rows.Cast<DataRow>().Select(r => (string)r["UserName"]));
            // Only "Welcome" remains once the group, visibility and entry-type rules of the seeded
            // letters are applied.
            Assert.Equal(new[] { "Welcome" }, Control<DropDownList>(page, "MergeLetter").Items.Cast<ListItem>().Select(i => i.Text));

            Click(page, "PreviewButton_Click");

            // Each user's copy has [Fullname] and [Studienr] filled in, and the copies are joined
            // by the user management's page-break string, one page per user.
            Assert.Equal("<p>Dear Anna Hansen, your user name is anha01</p>" + Global_asax.userManagement.PageBreakStr + "<p>Dear Bo Hansen, your user name is bohn02</p>",
                HttpContext.Current.Session["HTML"]);
        }

        [Fact]
        public void A_letter_for_a_group_is_offered_only_to_its_members_and_a_search_that_chose_nobody_gives_no_letter()
        {
            // With the staff group, "Staff only" is offered as well; with no chosen rows there are
            // no recipients.
            var page = Open(Chosen(), 0, new[] { "staff" });

            Assert.Empty(((DataTable)Control<GridView>(page, "ResultGridView").DataSource).Rows);
            Assert.Equal(new[] { "Staff only", "Welcome" }, Control<DropDownList>(page, "MergeLetter").Items.Cast<ListItem>().Select(i => i.Text));

            Click(page, "PrintButton_Click");
            // With no recipients the printed HTML is empty.
            Assert.Equal("", HttpContext.Current.Session["HTML"]);
        }

        [Fact]
        public void The_csv_export_gives_a_line_per_user_as_a_file()
        {
            // bohn02 is chosen first, but the output is expected to begin with anha01's line.
            var page = Open(Chosen(("bohn02", "Bo Hansen"), ("anha01", "Anna Hansen")), 2);

            Click(page, "CSVButton_Click");

            Assert.Equal("application/CSV", HttpContext.Current.Response.ContentType);
            // Each line holds login and name, separated by ";", as the "Users" template lays out
            // [Studienr];[Fullname].
            Assert.EndsWith("anha01;Anna Hansen\r\nbohn02;Bo Hansen", LoggedInRequest.Output.ToString());
        }

        [Fact]
        public void A_site_without_the_merge_list_and_csv_licences_refuses_the_pop_up()
        {
            // Settings with neither licence replace the licensed ones for this test.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings() };

            var page = Open(Chosen(("anha01", "Anna Hansen")), 0);

            // The page stores an error code in the session and fills no letter list.
            Assert.Equal("6", ((string[])HttpContext.Current.Session["ErrorMessage"])[0]);
            Assert.Empty(Control<DropDownList>(page, "MergeLetter").Items);
        }

        [Fact]
        public void The_letter_is_mailed_to_the_private_mail_of_each_user_and_a_user_without_one_is_listed_as_not_reached()
        {
            var page = Open(Chosen(("anha01", "Anna Hansen"), ("bohn02", "Bo Hansen")), 0);
            Control<CheckBox>(page, "cbEnableCustomSubject").Checked = true;
            // The checkbox handler is called by hand, as a postback would call it, so that the
            // custom subject is used.
            AbsencePages.Handle(page, "cbEnableCustomSubject_CheckedChanged");
            Control<TextBox>(page, "txbCustomSubject").Text = "Your new user";

            Click(page, "MailToUsersPrivate");

            // Exactly one mail file is expected, for anha01; bohn02 has no private mail address
            // and is listed in the not-sent label instead.
            var mail = Directory.GetFiles(pickup).Select(File.ReadAllText).Single();
            Assert.Contains("To: anna@home.test", mail);
            Assert.Contains("Subject: Your new user", mail);
            Assert.Equal("(bohn02)  - Ingen mail adresse fundet<br />", Control<Label>(page, "lblNotSentContent").Text);
        }

        [Fact]
        public void The_letter_goes_to_digital_post_and_is_logged_and_without_a_server_each_user_is_listed_as_not_reached()
        {
            var page = Open(Chosen(("anha01", "Anna Hansen")), 0);
            // No server address is set yet, so sending fails and the user is listed with a pointer
            // to the server log.
            Click(page, "DigitalPostUsersButton_Click");
            Assert.Equal("(anha01) Anna Hansen - see_server_log_for_errors<br />", Control<Label>(page, "lblNotSentContent").Text);

            var received = new List<string>();
            var listener = new HttpListener();
            // The listener thread answers exactly one request with 200 and keeps its body for the
            // asserts below.
            int port = new Random().Next(20000, 40000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/memo/");
            listener.Start();
            var server = new Thread(() =>
            {
                var call = listener.GetContext();
                received.Add(new StreamReader(call.Request.InputStream).ReadToEnd());
                call.Response.StatusCode = 200;
                call.Response.Close();
            });
            server.Start();
            ELDANOR.API.DigitalPost.ServerUrl = "http://127.0.0.1:" + port + "/memo/";
            try
            {
                // A fresh request and page are opened after the address is set, so the second send
                // goes to the listener.
                page = Open(Chosen(("anha01", "Anna Hansen")), 0);
                Click(page, "DigitalPostUsersButton_Click");
                // Waits up to 10 s for the listener thread; the finally block stops the listener
                // even when sending throws.
                server.Join(10000);
            }
            finally
            {
                listener.Stop();
            }

            // The body carries anha01's CPR and the letter with her name filled in.
            Assert.Contains("\"CPR\":\"0101001111\"", received.Single());
            Assert.Contains("Dear Anna Hansen", received.Single());
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + db.File))
            {
                connection.Open();
                var log = new Microsoft.Data.SqlClient.SqlCommand("Select SLI_ID, SenderSLI_ID, Status, Label, DigitalPostSettings_ID From DigitalPostLog", connection).ExecuteReader();
                Assert.True(log.Read());
                // The log row holds anha01's SLI_ID 11, sender SLI_ID 1 from the session user, the
                // SentToServer status, the letter's description, and settings ID 7 from the web
                // settings.
                Assert.Equal((11, 1, (int)ELDANOR.Common.DigitalPost.Status.SentToServer, "Welcome", 7),
                    (Convert.ToInt32(log["SLI_ID"]), Convert.ToInt32(log["SenderSLI_ID"]), Convert.ToInt32(log["Status"]), (string)log["Label"], Convert.ToInt32(log["DigitalPostSettings_ID"])));
            }
        }
    }
}
