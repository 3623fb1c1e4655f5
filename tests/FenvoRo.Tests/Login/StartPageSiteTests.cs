using System;
using Xunit;

namespace FenvoRo.Tests
{
    // The logged-in start page on the site as it is hosted, with the texts its start command seeds (sql/translations.sql),
    // behind the licence check: a teacher (his account in the directory) logs in with the log-in form.
    [Collection("Global_asax")]
    public class StartPageSiteTests : IDisposable
    {
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n");
        private readonly HostedSite site = new HostedSite();

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        [Fact]
        public void After_the_log_in_the_start_page_shows_the_log_out_link_in_the_sites_language()
        {
            site.Execute("INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '"
                + StandInDirectory.ServicePassword + "'); UPDATE Students SET UserDomain = '" + directory.Domain + "' WHERE Studienr = 'teacher1';");

            var page = site.LogIn("teacher1", "Teacher-2024").Get("/LoggedIn/Default.aspx");

            Assert.Equal(200, page.Status);
            Assert.Contains(">Log out</a>", page.Body);
            Assert.Contains("title=\"Log out of UMS\"", page.Body);
        }
    }
}
