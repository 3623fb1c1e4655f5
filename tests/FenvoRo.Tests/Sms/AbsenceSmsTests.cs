using System;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Dallefen.SMS;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The absence pages' SMS (FenvoRo.Dallefen.SMS.SMSHandler): an SMS to a student goes through the modem and is logged as an
    // absence registration's; its templates are those without a group and those of the sender's groups.
    [Collection("Global_asax")]
    public class AbsenceSmsTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();
        /// <summary>
        /// Making the driver sets HttpContext.Current to a request for the absence service, and
        /// SendSMS runs under that request.
        /// </summary>
        private readonly PageDriver driver = new PageDriver("Services/AbsenceService.asmx");

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Returns SendSMS's result string; refusals come back as the exception SendSMS threw.
        /// </summary>
        private string Send(string message, string userName, string activity = "")
        {
            string result = null;
            Exception error = null;
            // run as the page's async handlers run, its awaits coming back to the request's thread
            driver.Run(async () =>
            {
                // The sender is site.Teacher(), which the log below records as teacher1.
                try { result = await SMSHandler.SendSMS(message, userName, activity, false, false, true, site.Teacher()); }
                catch (Exception ex) { error = ex; }
            });
            // The exception is caught inside the async lambda and rethrown here, after the pump
            // has ended, so Assert.Throws<Exception> sees its exact type and message.
            if (error != null) throw error;
            return result;
        }

        /// <summary>
        /// Opens a new connection to the site's database file for each call and fills a table with
        /// every row of the result.
        /// </summary>
        private System.Data.DataTable Query(string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                var table = new System.Data.DataTable();
                new Microsoft.Data.SqlClient.SqlDataAdapter(new Microsoft.Data.SqlClient.SqlCommand(sql, connection)).Fill(table);
                return table;
            }
        }

        [Fact]
        public void Sms_to_two_students_go_through_the_modem_and_the_log_and_one_to_a_student_without_a_number_is_not_sent()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.AddUser("student2", "Sue Student", "20000002");
            // A null number stands for a student without a mobile phone.
            site.AddUser("student3", "Nick Nonumber", null);

            // "1" means sent; the <School displayname> placeholder is replaced, as the gateway
            // check shows, by "The School".
            Assert.Equal("1", Send("You were absent today, <School displayname>", "student1"));
            Assert.Equal("1", Send("You were absent today, <School displayname>", "student2"));
            // "0" and no gateway entry and no log row: only two messages and two log rows are
            // expected.
            Assert.Equal("0", Send("You were absent today", "student3"));

            // The messages are sorted before comparing, because the order they reach the gateway
            // is not fixed.
            Assert.Equal(new[] { "20000001|You were absent today, The School", "20000002|You were absent today, The School" },
                site.Gateway.Sent.Select(x => x.To + "|" + x.Message).OrderBy(x => x));
            var log = Query("Select SendToUserName, SendFromUserName, EntryType, AllowAnswerBack From SMSLog Order By SendToUserName");
            Assert.Equal(2, log.Rows.Count);
            Assert.Equal("student1", log.Rows[0]["SendToUserName"]);
            Assert.Equal("teacher1", log.Rows[0]["SendFromUserName"]);
            // EntryType is stored as the enum's integer value.
            Assert.Equal((int)ELDANOR.Common.SMS.EntryTypes.AbsenceRegistration, log.Rows[0]["EntryType"]);
            // Rows[1] is student2 because of the ORDER BY.
            Assert.Equal(true, log.Rows[1]["AllowAnswerBack"]);
        }

        [Fact]
        public void An_empty_message_no_recipient_or_no_sms_licence_is_refused()
        {
            // A message of spaces only counts as empty.
            Assert.Equal("Message is empty.", Assert.Throws<Exception>(() => Send("  ", "student1")).Message);
            Assert.Equal("Need aleast one receptient.", Assert.Throws<Exception>(() => Send("Hello", "")).Message);
            // The licence is switched off only after the first two checks, so those two are
            // refused while the licence is on.
            Global_asax.WebSiteSettings[0].SMSLicense = false;
            Assert.Equal("No sms license found.", Assert.Throws<Exception>(() => Send("Hello", "student1")).Message);
            // No refused call reaches the modem.
            Assert.Empty(site.Gateway.Sent);
        }

        [Fact]
        public void The_templates_are_those_without_a_group_and_those_of_the_senders_groups()
        {
            // There are four templates: an ungrouped one, one for Absence-Staff, one for Others,
            // and an ungrouped one with EntryType 1. Only the first two are expected, so the
            // EntryType 1 template is left out even though it has no group.
            site.Db.Execute("INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('For all', 'Absent', '', 0, 0);" +
                            "INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('For staff', 'Late', 'Absence-Staff', 0, 1);" +
                            "INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('For others', 'Other', 'Others', 0, 0);" +
                            "INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('Not absence', 'News', '', 1, 0);");
            var teacher = site.Teacher();
            // The groups are set directly on the user object; on this site they are what decides.
            teacher.ADGroups = new[] { "Absence-Staff" };

            var templates = SMSHandler.LoadSMSTemplates(teacher).GetAwaiter().GetResult();
            // A confidential column of 1 comes back as True and 0 as False.
            Assert.Equal(new[] { "For all|Absent|False", "For staff|Late|True" }, templates.Select(x => x.Description + "|" + x.TemplateText + "|" + x.Confidential));
        }

        [Fact]
        public void On_a_site_logging_in_from_the_directory_the_templates_are_chosen_by_the_senders_groups_there()
        {
            // In the directory, teacher1 is a member of Others only; Absence-Staff has no members.
            using (var directory = new StandInDirectory(
                "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n\n" +
                "dn: cn=Others\nobjectClass: group\ncn: Others\nsAMAccountName: Others\nmember: cn=teacher1\n\n" +
                "dn: cn=Absence-Staff\nobjectClass: group\ncn: Absence-Staff\nsAMAccountName: Absence-Staff\n"))
            {
                site.Db.Execute("INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('For staff', 'Late', 'Absence-Staff', 0, 1);" +
                                "INSERT INTO SMSTemplates (Description, TemplateText, ADGroup, EntryType, confidential) VALUES ('For others', 'Other', 'Others', 0, 0);");
                // This service account for the directory's domain is what the group lookup binds
                // with.
                Global_asax.domainAccounts.Add(new ELDANOR.Common.DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword });
                var teacher = site.Teacher();
                teacher.Domain = directory.Domain;
                teacher.ADGroups = new[] { "Absence-Staff" }; // what the log-in gave him; the directory is asked instead

                var templates = SMSHandler.LoadSMSTemplates(teacher).GetAwaiter().GetResult();
                // Only the Others template is returned, so the directory's groups are used in
                // place of the Absence-Staff group set on the object.
                Assert.Equal("For others", Assert.Single(templates).Description);
            }
        }
    }
}
