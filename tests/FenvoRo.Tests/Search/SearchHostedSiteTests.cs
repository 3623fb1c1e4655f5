using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The pages that host the shared search on the site as it is hosted (its markup, modules and Global.asax start), behind the
    // licence check: a teacher of the search group, template A's reset-password and internet-block groups, the SMS senders and
    // the absence administrators (his groups in the directory) logs in with the log-in form; students Mia Dahl (template A),
    // Emil Dahl (template B) and Noah Friis (A).
    [Collection("Global_asax")]
    public class SearchHostedSiteTests : IDisposable
    {
        /// <summary>
        /// Each group entry lists cn=teacher1 as a member, so his log-in gives him Searchers,
        /// Reset-A, Block-A, SMS-Senders and Absence-Admins but not the template B groups.
        /// </summary>
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\nmail: teacher1@school.test\ndistinguishedName: cn=teacher1\n" + string.Concat(
            new[] { "Searchers", "Reset-A", "Block-A", "SMS-Senders", "Absence-Admins" }.Select(g => "\ndn: cn=" + g + "\nobjectClass: group\ncn: " + g + "\nsAMAccountName: " + g + "\nmember: cn=teacher1\n")));
        private readonly HostedSite site = new HostedSite();

        public SearchHostedSiteTests()
        {
            try
            {
                site.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + @"');
UPDATE Students SET UserDomain = '" + directory.Domain + @"' WHERE Studienr = 'teacher1';
UPDATE UMSWebGeneralSettings SET SMSAccessGroup = 'SMS-Senders', AbsenceAdminGroup = 'Absence-Admins';
INSERT INTO ConfigurationTable (Number, Template, TypeOfStudent, ActivitiesADGroupName, CSPADGroup, InternetBlockADGroup) VALUES (1, 'A', 'Students', 'Searchers', 'Reset-A', 'Block-A'), (2, 'B', 'Students', 'Searchers', 'Reset-B', 'Block-B');
INSERT INTO SLI (ID, SLI_ID_Student, GivenName, SurName) VALUES (11, 'midah1', 'Mia', 'Dahl'), (12, 'emdah2', 'Emil', 'Dahl'), (13, 'nofri3', 'Noah', 'Friis');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID, TemplateNumber, PrimaryTemplateNumber, MobilePhone) VALUES
 (11, 'midah1', 'SCHOOL', 'Mia Dahl', 1, 1, 1, '20000011'), (12, 'emdah2', 'SCHOOL', 'Emil Dahl', 1, 2, 2, '20000012'),
 (13, 'nofri3', 'SCHOOL', 'Noah Friis', 1, 1, 1, '20000013');");
            }
            catch
            {
                // When the constructor throws there is no instance for xUnit to dispose, so the
                // site and directory that have already started are released here.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        /// <summary>The logins the page's result list shows.</summary>
        private static string[] Found(Answer page) =>
            Regex.Matches(page.Body, "_lblLoginName[^\"]*\">([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The search box filled in and the search button clicked.</summary>
        private static Answer Search(Browser browser, string text) =>
            browser.Post(new Dictionary<string, string> { ["SearchText"] = text, ["StartSearch"] = "search" });

        /// <summary>Mail account 5, which delivers to a pickup folder beside the site's database; the folder.</summary>
        private string AddPickupMailAccount()
        {
            // A folder named "mail" beside the site's database; mail account 5 uses it as its
            // server, so sent mails land there as files.
            string pickup = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(site.Database), "mail")).FullName;
            site.Execute("INSERT INTO MailAccounts (ID, MailServer, MailAccountFrom) VALUES (5, '" + pickup + "', 'ums@school.test');");
            return pickup;
        }

        [Fact]
        public void The_general_search_for_Dahl_lists_both_and_a_chosen_suggestion_opens_his_precise_result()
        {
            var browser = site.LogIn("teacher1", "Teacher-2024");
            browser.Get("/ELDANOR_web/Search_Page/SearchPage.aspx");

            // "Dahl" matches midah1 and emdah2; they are sorted here because this test does not
            // check the order.
            Assert.Equal(new[] { "emdah2", "midah1" }, Found(Search(browser, "Dahl")).OrderBy(x => x));

            // the suggestion "Mia Dahl" chosen: the page's script fills in the search's hidden fields and clicks
            var chosen = browser.Post(new Dictionary<string, string>
                { ["SearchText"] = "Mia Dahl", ["Login"] = "midah1", ["DisplayName"] = "Mia Dahl", ["Type"] = "student", ["SearchPrefix"] = "Mia", ["StartSearchOnSelect"] = "" });
            // With the hidden fields naming one login, the result narrows to that student alone.
            Assert.Equal(new[] { "midah1" }, Found(chosen));
        }

        [Fact]
        public void The_general_search_sorts_its_result_by_name_after_a_box_is_checked()
        {
            var browser = site.LogIn("teacher1", "Teacher-2024");
            browser.Get("/ELDANOR_web/Search_Page/SearchPage.aspx");
            Search(browser, "Dahl");

            // After the box is checked, the result is expected in the order midah1 then emdah2.
            var sorted = browser.Post(new Dictionary<string, string> { ["SearchText"] = "Dahl", ["Type"] = "all", ["Selected"] = "on" }, "A2");

            Assert.Equal(new[] { "midah1", "emdah2" }, Found(sorted));
        }

        [Fact]
        public void An_sms_written_in_the_pop_up_of_the_sms_page_to_a_student_found_there_is_queued_for_him_with_a_copy_to_the_senders_mail()
        {
            int port = SiteFixture.FreePort();
            string pickup = AddPickupMailAccount();
            // The modem address points at the local gateway, and the domain account's mail goes
            // through account 5, which carries the copy to the sender.
            site.Execute("UPDATE SMSSettings SET ModemURL = 'http://127.0.0.1:" + port + "/send'; UPDATE DomainAccounts SET MailAccounts_ID = 5;");
            using (var gateway = new SmsGateway.Gateway(port, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(site.Database), "sent.txt")))
            {
                var browser = site.LogIn("teacher1", "Teacher-2024", "SMSLicense");
                browser.Get("/FenvoRo/SMSCenter/SMS.aspx");
                Assert.Equal(new[] { "midah1" }, Found(Search(browser, "Mia")));

                // Mia checked, "send SMS": the send pop-up opens in its frame, at the address the frame names from the page's
                var page = browser.Post(new Dictionary<string, string> { ["Selected"] = "on", ["SMSButton"] = "" });
                // The pop-up's address is the src of the iframe named iframe_holder_SMS and is
                // resolved against the SMS page's path before it is loaded.
                string popup = Regex.Match(Regex.Match(page.Body, "<iframe[^>]*iframe_holder_SMS[^>]*>").Value, "src=\"([^\"]*)\"").Groups[1].Value;
                Assert.Equal(200, browser.Get(new Uri(new Uri("http://127.0.0.1/FenvoRo/SMSCenter/SMS.aspx"), popup).AbsolutePath).Status);
                var sent = browser.Post(new Dictionary<string, string> { ["SMSText"] = "Hello Mia", ["chkSendCopyToMail"] = "on", ["SendSMSButton"] = "" });

                Assert.Equal(200, sent.Status);
                // The page reports the one mail it sent, the copy to teacher1.
                Assert.Contains("1 emails", sent.Body);
                // 20000011 is midah1's MobilePhone, which the gateway received together with the
                // text.
                Assert.Equal(new[] { "20000011|Hello Mia" }, gateway.Sent.Select(x => x.To + "|" + x.Message));
                Assert.Equal("midah1", site.Scalar("SELECT SendToUserName FROM SMSLog"));
                string mail = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(pickup).Single());
                // The copy is addressed to teacher1's mail from the directory.
                Assert.Contains("teacher1@school.test", mail);
                Assert.Contains("Hello Mia", mail);
            }
        }

        [Fact]
        public void The_merge_letter_of_two_courses_found_by_the_merge_list_search_is_mailed_to_the_teacher_once_for_each()
        {
            string pickup = AddPickupMailAccount();
            // GlobalMailAddress 5 refers to the mail account just added. The two courses, Ma7x and
            // Ma7y, each have one student, and "Math 7" matches both short names.
            site.Execute("INSERT INTO Table_DatabaseInformation (GlobalMailAddress) VALUES (5);"
                + "INSERT INTO ActivitiesWebMergeLists (Description, EntryType, ShowOnWeb, ADGroup, HTML) VALUES ('Welcome', 0, 1, '', '<p>Dear [Fullname]</p>');"
                + "INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID, TemplateNumber, PrimaryTemplateNumber, Aktivitet, Kort_betegnelse) VALUES"
                + " (11, 'midah1', 'SCHOOL', 'Mia Dahl', 1, 1, 1, 'Ma7x', 'Math 7x'), (13, 'nofri3', 'SCHOOL', 'Noah Friis', 1, 1, 1, 'Ma7y', 'Math 7y');");
            var browser = site.LogIn("teacher1", "Teacher-2024", "MergeListLicense");
            browser.Get("/FenvoRo/PrintPage.aspx");
            var found = Search(browser, "Math 7");

            // both courses checked, "print": the merge-letter pop-up, whose "mail to me" mails each course's letter
            var fields = Regex.Matches(found.Body, "name=\"([^\"]*\\$Selected)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => "on");
            Assert.Equal(2, fields.Count);
            fields["PrintButton"] = "";
            browser.Post(fields);
            // The print post stores the selection; the pop-up is then loaded so the next post goes
            // to it.
            browser.Get("/popups/Print.aspx");
            var mailed = browser.Post(new Dictionary<string, string> { ["MergeLetter"] = "Welcome", ["MailButton"] = "" });

            Assert.Equal(200, mailed.Status);
            // One mail file per course, two in all.
            Assert.Equal(2, System.IO.Directory.GetFiles(pickup).Length);
        }

        [Fact]
        public void The_reset_password_search_of_a_template_A_group_member_suggests_and_finds_Mia_not_Emil()
        {
            // teacher1 is in Reset-A but not in Reset-B, so this search sees template A's students
            // only.
            var browser = site.LogIn("teacher1", "Teacher-2024", "CSPLicense");
            browser.Get("/COP/default.aspx");

            var page = Search(browser, "Dahl");
            // The suggestions come from the page's datalist; emdah2, in template B, is left out of
            // both the suggestions and the result.
            string suggestions = Regex.Match(page.Body, "<datalist.*?</datalist>", RegexOptions.Singleline).Value;
            Assert.Equal(new[] { "Mia Dahl" }, Regex.Matches(suggestions, "value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "midah1" }, Found(page));
        }

        [Fact]
        public void The_card_administrations_search_finds_a_students_readings()
        {
            // The date with a trailing space, so a time can be appended to make each timestamp.
            string day = DateTime.Today.ToString("yyyy-MM-dd ");
            site.Execute("INSERT INTO Absence_CardTerminals (Name) VALUES ('Main door');"
                + "INSERT INTO Absence_CardLog (SLI_ID, action, timestamp, terminal_id) VALUES (11, 1, '" + day + "07:55:00', 'Main door'), (11, 2, '" + day + "15:05:00', 'Main door'), (13, 1, '" + day + "08:01:00', 'Main door');");
            var browser = site.LogIn("teacher1", "Teacher-2024", "AbsenceLicense", "AbsenceCardsLicense");
            // Opening the page lists all three readings.
            Assert.Equal(3, Found(browser.Get("/Absence_Admin/CardAdmin.aspx")).Length);

            var chosen = browser.Post(new Dictionary<string, string>
                { ["SearchText"] = "Mia Dahl", ["Login"] = "midah1", ["DisplayName"] = "Mia Dahl", ["Type"] = "student", ["SearchPrefix"] = "mid", ["StartSearchOnSelect"] = "" });

            // Choosing midah1 leaves only his two readings.
            Assert.Equal(new[] { "midah1", "midah1" }, Found(chosen));
        }

        [Fact]
        public void The_internet_block_page_opens_for_a_member_of_a_templates_block_group_without_lessons_today()
        {
            var browser = site.LogIn("teacher1", "Teacher-2024", "InternetBlockLicense", "WebSchemaLicense");

            // teacher1 is in Block-A, template A's block group, and a 200 shows the page opened
            // for him.
            Assert.Equal(200, browser.Get("/FenvoRo/Default/InternetBlock/InternetBlock.aspx").Status);
        }

        [Fact]
        public void A_student_on_the_search_page_lands_on_the_error_page_with_its_message()
        {
            var browser = site.LogIn("student1", "Student-2024");

            var refused = browser.Get("/ELDANOR_web/Search_Page/SearchPage.aspx");

            // The search page answers a student with a redirect to the error page rather than with
            // the search.
            Assert.Equal(302, refused.Status);
            Assert.Equal("/ErrorMessage.aspx", refused.Location);
            // The error page shows the message after the redirect is followed.
            Assert.Contains("You have no access to the search", browser.Get(refused.Location).Body);
        }
    }
}
