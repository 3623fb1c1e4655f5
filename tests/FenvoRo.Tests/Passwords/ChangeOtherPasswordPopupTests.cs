/*
 * Drives the change-other-password pop-up for a helpdesk user in Students' CSPADGroup. Open loads
 * the site with a maximum user count and AlwaysResetPasswordInAD, logs the user in and puts the
 * chosen users into the session as the search's selection. It then runs Page_Load, which fills the
 * page's own table in the session. Running the button handler afterwards resets the listed users.
 * The tests check that table, the directory's attributes, Students.InitialPassword and
 * ResetPasswordLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // The search's change-other-password pop-up (/popups/changeOtherPassword.aspx): the selected users of the templates the
    // user may reset (a member of the template's ConfigurationTable.CSPADGroup, logged in through the log-in page) are reset in their domain's
    // directory (the stand-in slapd) and the site's database, as the site's settings reset them there (AlwaysResetPasswordInAD); others, too many (the site's
    // CSP_MaxUsers) and disabled ones are refused.
    [Collection("Global_asax")]
    public class ChangeOtherPasswordPopupTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// Neither entry has a password. carl3 is missing because he is never offered.
        /// </summary>
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=anna1\nobjectClass: user\ncn: anna1\nsn: Berg\nsAMAccountName: anna1\ndistinguishedName: cn=anna1\n\n" +
            "dn: cn=bo2\nobjectClass: user\ncn: bo2\nsn: Dahl\nsAMAccountName: bo2\ndistinguishedName: cn=bo2\n");

        public ChangeOtherPasswordPopupTests()
        {
            Global_asax.domainAccounts = new List<DomainAccount> { new DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
            // Only template 1 names Helpdesk. anna1 and bo2 use it and carl3 uses template 2, and
            // both templates add users in the directory's domain.
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser, CSPADGroup) VALUES (1, 'Students', '" + directory.Domain + "', 'Helpdesk');" +
                             "INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser) VALUES (2, 'Staff', '" + directory.Domain + "');" +
                             "INSERT INTO Students (Studienr, Fullname, TemplateNumber, PrimaryTemplateNumber, UserTypes_ID) VALUES ('anna1', 'Anna Berg', 1, 1, 0);" +
                             "INSERT INTO Students (Studienr, Fullname, TemplateNumber, PrimaryTemplateNumber, UserTypes_ID) VALUES ('bo2', 'Bo Dahl', 1, 1, 0);" +
                             "INSERT INTO Students (Studienr, Fullname, TemplateNumber, PrimaryTemplateNumber, UserTypes_ID) VALUES ('carl3', 'Carl Eng', 2, 2, 1);");
        }

        public void Dispose()
        {
            directory.Dispose();
            pages.Dispose();
        }

        private changeOtherPassword Open(int maxUsers, params string[] selected)
        {
            // With maxUsers 1 and two selected users the page refuses. The other tests pass 0.
            var site = pages.Db.LoadSite("CSP_MaxUsers = " + maxUsers + ", AlwaysResetPasswordInAD = 1");
            site.CSPLicense = site.DisableEnableLicense = true;
            var admin = pages.Db.LogIn("helpdesk1", "Helpdesk");
            Global_asax.domainAccounts = new List<DomainAccount> { new DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
            var page = pages.Open(() => new changeOtherPassword(), admin, "popups/changeOtherPassword.aspx", p =>
            {
                var selection = Global_asax.Init_ResultView();
                foreach (string user in selected)
                    selection.Rows.Add(user.TrimEnd('!'), user, "S", null, null, null, user.EndsWith("!"));
                p.Session["SelectedObjects"] = selection;
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// The page keeps its table in the session under "dt" followed by the request's path.
        /// </summary>
        private static DataTable Rows(changeOtherPassword page) => (DataTable)page.Session["dt" + page.Request.Url.AbsolutePath];

        [Fact]
        public void Two_users_of_a_permitted_template_are_listed_and_reset_in_their_directory()
        {
            var page = Open(0, "anna1", "bo2");
            // The header text is made from the key and the count of the selected users.
            Assert.Equal("you_have_selected 2 users", AccountPages.Field<Label>(page, "ChangeOtherPasswordHeaderLbl").Text);
            Assert.Equal(new[] { "anna1", "bo2" }, new[] { Rows(page).Rows[0]["UserName"], Rows(page).Rows[1]["UserName"] });

            // Ticking this box is why pwdLastSet must read "0" below.
            AccountPages.Field<CheckBox>(page, "ShowChangePasswordAtNextLogon").Checked = true;
            AccountPages.Run(page, "ChangeOtherPasswordButton_Click");
            foreach (DataRow row in Rows(page).Rows)
            {
                // each one's new password, shown to the user, set in his directory as its service account reads it and stored for his log-in
                string user = (string)row["UserName"];
                // The new password is what the Status column shows.
                Assert.Equal(row["Password"], row["Status"]);
                Assert.Equal(StandInDirectory.UnicodePwd((string)row["Password"]), directory.Read("cn=" + user, "unicodePwd"));
                Assert.Equal(row["Password"], pages.Scalar("SELECT InitialPassword FROM Students WHERE Studienr = '" + user + "'"));
                // to be changed at his next log-on
                Assert.Equal("0", System.Text.Encoding.UTF8.GetString(directory.Read("cn=" + user, "pwdLastSet")));
            }
            // One log row for each reset user, with the helpdesk user's name on it.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM ResetPasswordLog WHERE ByUserName = 'helpdesk1' AND UserName IN ('anna1', 'bo2')")));
        }

        [Fact]
        public void A_user_of_another_template_is_not_offered_and_too_many_users_are_refused()
        {
            var page = Open(0, "carl3");
            AccountPages.Run(page, "ChangeOtherPasswordButton_Click");
            // the log-in keeps the list to the users of the templates of his group
            Assert.Empty(Rows(page).Rows);
            Assert.Equal(DBNull.Value, pages.Scalar("SELECT InitialPassword FROM Students WHERE Studienr = 'carl3'"));

            page = Open(1, "anna1", "bo2");
            Assert.Equal("Maks antal = 1", AccountPages.Field<Label>(page, "lblErrorText").Text);
        }

        [Fact]
        public void A_disabled_user_is_shown_with_the_reason_and_the_button_only_closes()
        {
            // The log row gives bo2's reason for being disabled.
            pages.Db.Execute("INSERT INTO DisableEnableLog (ByUserName, UserName, Action, Reason, TimeStamp) VALUES ('admin1', 'bo2', 'disable', 'Left the school', '2026-01-05');");
            var page = Open(0, "anna1", "bo2!");
            Assert.Equal("user_has_been_disabled", AccountPages.Field<Label>(page, "ChangeOtherPasswordHeaderLbl").Text);
            // The help text ends with the reason joined to its key.
            Assert.EndsWith("reasonLeft the school", AccountPages.Field<Label>(page, "ChangeOtherPasswordHelpLbl").Text);

            AccountPages.Run(page, "ChangeOtherPasswordButton_Click");
            // After the button, the first row's Status is still empty, so no password was set.
            Assert.Equal(DBNull.Value, Rows(page).Rows[0]["Status"]);
        }
    }
}
