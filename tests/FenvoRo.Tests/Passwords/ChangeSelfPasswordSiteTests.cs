using System;
using System.Collections.Generic;
using Xunit;

namespace FenvoRo.Tests
{
    // Changing one's own password on the site as it is hosted, behind the licence check, on a site that logs in from its
    // directory (the stand-in slapd, named in DomainAccounts): the teacher logs in with the log-in form and changes his password
    // in his directory from his old one on /FenvoRo/ChangeSelfPassword.aspx.
    [Collection("Global_asax")]
    public class ChangeSelfPasswordSiteTests : IDisposable
    {
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\nuserPassword: Teacher-2024\nunicodePwd:: "
            + Convert.ToBase64String(StandInDirectory.UnicodePwd("Teacher-2024")) + "\n");
        private readonly HostedSite site = new HostedSite();

        public ChangeSelfPasswordSiteTests()
        {
            try
            {
                site.Execute("INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + "');"
                    + "UPDATE Students SET UserDomain = '" + directory.Domain + "' WHERE Studienr = 'teacher1';"
                    + "UPDATE UMSWebGeneralSettings SET UseLoginFrom = " + (int)ELDANOR.Common.SSO.LoginFrom.ActiveDirectory + ";");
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

        private static Answer Change(Browser browser, string oldPassword, string newPassword)
        {
            browser.Get("/FenvoRo/ChangeSelfPassword.aspx");
            return browser.Post(new Dictionary<string, string>
                { ["ChangeYourPasswordOldPass"] = oldPassword, ["ChangeYourPasswordNewPass"] = newPassword, ["ChangeYourPasswordNewPassRepeat"] = newPassword, ["ChangePassword_OKButton"] = "change" });
        }

        [Fact]
        public void A_teacher_changes_his_password_in_his_directory_from_his_old_one_and_the_site_keeps_the_new_one()
        {
            var browser = site.LogIn("teacher1", "Teacher-2024");

            Assert.Contains("wrong_old_password", Change(browser, "Not-Teacher-1", "Sommer2026x").Body);
            Assert.Equal(StandInDirectory.UnicodePwd("Teacher-2024"), directory.Read("cn=teacher1", "unicodePwd"));

            Assert.Contains("password_changed_successfully", Change(browser, "Teacher-2024", "Sommer2026x").Body);
            Assert.Equal(StandInDirectory.UnicodePwd("Sommer2026x"), directory.Read("cn=teacher1", "unicodePwd"));

            // his next log-in takes the new password
            Assert.Equal("Sommer2026x", site.Scalar("SELECT InitialPassword FROM Students WHERE Studienr = 'teacher1'"));
        }
    }
}
