/*
 * Runs the hosted site as a browser would, behind the licence check. The constructor ties a
 * directory to the site's database: teacher1 is made a member of the group UMS-Admins, which
 * becomes the site's global administrator group, and teacher1 and student1 get templates and ages.
 * Each test then logs in as teacher1 through the log-in form and requests pages or posts buttons.
 * If setup fails, the constructor disposes the site and the directory itself before rethrowing,
 * since xUnit never calls Dispose on an instance whose constructor threw.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The operations dashboard and the welcome portal administration on the site as it is hosted (its markup, modules and
    // Global.asax start), behind the licence check: an administrator of the site's global administrator group (his group in
    // the directory) logs in with the log-in form and uses the page's buttons.
    [Collection("Global_asax")]
    public class AdminSiteTests : IDisposable
    {
        /// <summary>
        /// teacher1 is a user and the only member of UMS-Admins, the group later made global
        /// administrator.
        /// </summary>
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n\n" +
            "dn: cn=UMS-Admins\nobjectClass: group\ncn: UMS-Admins\nsAMAccountName: UMS-Admins\nmember: cn=teacher1\n");
        private readonly HostedSite site = new HostedSite();

        public AdminSiteTests()
        {
            try
            {
                // The domain account lets the site reach the directory, and teacher1's UserDomain
                // points at it. The ages feed the dashboard's over and under 18 counts.
                site.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + @"');
UPDATE Students SET UserDomain = '" + directory.Domain + @"', Template = 'Staff', Age = 40 WHERE Studienr = 'teacher1';
UPDATE Students SET Template = 'HF', Age = 17 WHERE Studienr = 'student1';
UPDATE UMSWebGeneralSettings SET GlobalAdmin = 'UMS-Admins';");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        [Fact]
        public void The_dashboards_template_CSV_counts_the_users_of_each_template_by_age()
        {
            // Logs in and loads the dashboard first, so the button post that follows goes to it.
            var browser = site.LogIn("teacher1", "Teacher-2024");
            Assert.Equal(200, browser.Get("/Public/UMSDashboard.aspx").Status);

            var csv = browser.Post(new Dictionary<string, string> { ["btnExportTemplateCSV"] = "" });

            Assert.Equal("text/csv", csv.ContentType.Split(';')[0]);
            // Each template row counts its users by age: HF's user, aged 17, is under 18, and
            // Staff's, aged 40, over. The byte order mark is trimmed before splitting.
            Assert.Equal(new[] { "Template,User Count,Over 18,Under 18,No Age", "HF,1,0,1,0", "Staff,1,1,0,0" },
                csv.Body.TrimStart('\uFEFF').Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void The_dashboard_opens_with_the_users_the_uni_sync_found_missing_a_UNI_Login_since_yesterday()
        {
            site.Execute("INSERT INTO UniSyncSettings (UseUniSync) VALUES (1);"
                + "INSERT INTO Students_Before_Criteria (CPR, Fornavne, Efternavn) VALUES ('0101051111', 'Anna', 'Berg');"
                + "INSERT INTO SLI_UsersWihtNoUniLogin (SSN, BirthDay, WhenAdded) VALUES ('0101051111', '010105', '" + DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") + "');");

            var dashboard = site.LogIn("teacher1", "Teacher-2024").Get("/Public/UMSDashboard.aspx");

            // The date is shown as day-month-year, and the CPR number with its last four digits
            // masked.
            Assert.Contains(DateTime.Today.AddDays(-2).ToString("dd-MM-yyyy") + " Anna Berg 010105-XXXX<br>", dashboard.Body);
        }

        [Fact]
        public void The_dashboards_template_panel_shows_each_templates_name_and_user_count()
        {
            site.Execute(@"
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF'), (2, 'Staff');
UPDATE Students SET TemplateNumber = 2 WHERE Studienr = 'teacher1';
UPDATE Students SET TemplateNumber = 1 WHERE Studienr = 'student1';
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, TemplateNumber) VALUES (3, 'student2', 'SCHOOL', 'Sue Student', 'student', 1);");

            var page = site.LogIn("teacher1", "Teacher-2024").Get("/Public/UMSDashboard.aspx");

            // HF counts two users, the seeded student1 and the one inserted here.
            Assert.Contains(">HF 2</div>", page.Body);
            Assert.Contains(">Staff 1</div>", page.Body);
        }

        [Fact]
        public void The_welcome_admins_new_portal_is_saved_with_the_first_style()
        {
            site.Execute("INSERT INTO WelcomeStyles (Description, IsSystem) VALUES ('Standard', 1), ('Dark', 0);");
            // The third argument names the licence the welcome administration needs.
            var browser = site.LogIn("teacher1", "Teacher-2024", "WelcomeLicense");
            Assert.Equal(200, browser.Get("/ControlPanel/WelcomeModule.aspx").Status);

            // "create new portal" opens its window; its description typed in and saved
            browser.Post(new Dictionary<string, string> { ["btnCreateNewSetting"] = "" });
            Assert.Equal(200, browser.Post(new Dictionary<string, string> { ["txtPortalDescription"] = "Open house", ["btnAddPortal"] = "" }).Status);

            // The new portal is stored with WelcomeStyles_ID 1, the first style inserted.
            Assert.Equal("Open house:1", site.Scalar("SELECT Description || ':' || WelcomeStyles_ID FROM WelcomeSettings"));
        }
    }
}
