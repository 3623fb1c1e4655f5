using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests
{
    // The expired-password page before log-in (/Login/ForgotPassword.aspx): the user is looked up in the site and in his
    // domain's directory (the stand-in slapd), the new password is held to the site's policy, the directory changes it from the old one.
    [Collection("Global_asax")]
    public class ForgotPasswordTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the site settings and the user
        /// management that point at this instance's database are in place before the policy is
        /// loaded below.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// anna1 and bo2 have the old password both as userPassword and as unicodePwd,
        /// base64-encoded as LDIF's "::" requires. carl3 is left out on purpose.
        /// </summary>
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=anna1\nobjectClass: user\ncn: anna1\nsn: Berg\nsAMAccountName: anna1\ndistinguishedName: cn=anna1\nuserPassword: Old-Pass-1\nunicodePwd:: " + Convert.ToBase64String(StandInDirectory.UnicodePwd("Old-Pass-1")) + "\n\n" +
            "dn: cn=bo2\nobjectClass: user\ncn: bo2\nsn: Holm\nsAMAccountName: bo2\ndistinguishedName: cn=bo2\nuserPassword: Old-Pass-2\nunicodePwd:: " + Convert.ToBase64String(StandInDirectory.UnicodePwd("Old-Pass-2")) + "\n");

        /// <summary>
        /// The policy gives a minimum of 8 characters and at least one digit, which the second
        /// test's "short" breaks twice.
        /// </summary>
        public ForgotPasswordTests()
        {
            // the site's password policy as its settings row holds it
            pages.Db.LoadSite("RequireMinimumLength = 1, MinimumPasswordLength = 8, RequireNumeric = 1");
            // Replaces the static list, so the page finds a service account for this directory's
            // domain and no account left by an earlier test.
            Global_asax.domainAccounts = new List<DomainAccount> { new DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
            // All three users are in the directory's domain, but only anna1 and bo2 exist in the
            // directory, so carl3 is known to the site only.
            foreach (string user in new[] { "anna1", "bo2", "carl3" })
                pages.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname) VALUES ('" + user + "', '" + directory.Domain + "', '" + user + "');");
        }

        public void Dispose()
        {
            directory.Dispose();
            pages.Dispose();
        }

        /// <summary>
        /// Both new-password boxes get the same text, so a mismatch is never what is tested. The
        /// result is the notification's message, whose asserts look for keys such as
        /// password_changed_successfully.
        /// </summary>
        private string Change(string userName, string oldPassword, string newPassword)
        {
            // Open fills every null control field that has a parameterless constructor with a new
            // instance, so the fields set below are never null.
            var page = pages.Open(() => new ForgotPassword(), new UserVariables { LanguageID = LanguageTypes.en }, "Login/ForgotPassword.aspx", p =>
            {
                AccountPages.Field<TextBox>(p, "txtUsername").Text = userName;
                AccountPages.Field<TextBox>(p, "txtOldPassword").Text = oldPassword;
                AccountPages.Field<TextBox>(p, "txtPassword").Text = newPassword;
                AccountPages.Field<TextBox>(p, "txtReenteredPassword").Text = newPassword;
                // The panel's default mode is Always, and UpdatePanel only allows Update to be
                // called when the mode is Conditional.
                AccountPages.Field<UpdatePanel>(p, "panel2").UpdateMode = UpdatePanelUpdateMode.Conditional;
            });
            // Run invokes the handler with (page, EventArgs.Empty) and then drains the page's
            // synchronization context, so awaited work has finished before the message is read.
            AccountPages.Run(page, "btnChangePassword_Click");
            // Only LiteralControl children count. Their texts are joined with no separator.
            return string.Concat(AccountPages.Field<RadNotification>(page, "radShowInformation").ContentContainer.Controls.OfType<LiteralControl>().Select(x => x.Text));
        }

        [Fact]
        public void The_directory_changes_a_users_password_from_his_old_one_and_refuses_an_old_password_that_is_not_his()
        {
            Assert.Contains("password_changed_successfully", Change("anna1", "Old-Pass-1", "New-Pass-11"));
            // The stored unicodePwd is compared byte for byte with the encoding of the new
            // password, proving the directory really changed it.
            Assert.Equal(StandInDirectory.UnicodePwd("New-Pass-11"), directory.Read("cn=anna1", "unicodePwd"));

            Assert.Contains("wrong_old_password", Change("bo2", "Not-His-2", "New-Pass-22"));
            // After the refusal bo2's unicodePwd still encodes Old-Pass-2.
            Assert.Equal(StandInDirectory.UnicodePwd("Old-Pass-2"), directory.Read("cn=bo2", "unicodePwd"));
            // A user of the site that his directory does not hold
            Assert.Contains("wrong_username", Change("carl3", "Old-Pass-3", "New-Pass-33"));
        }

        [Fact]
        public void An_unknown_username_and_a_password_that_breaks_the_policy_are_refused_before_the_directory()
        {
            Assert.Contains("wrong_username", Change("nobody", "Old-Pass-1", "New-Pass-11"));
            // "short" has 5 characters and no digit, so one message carries both the length and
            // the number complaints.
            string message = Change("anna1", "Old-Pass-1", "short");
            Assert.Contains("the_password_must_be_at_least_", message);
            Assert.Contains("the_password_must_contain_a_number", message);
            // An empty old password is caught as an incomplete form.
            Assert.Contains("all_fields_must_be_completed", Change("anna1", "", "New-Pass-11"));
        }
    }

    // Changing a user name of a student or an employee (/Popups/ChangeUsernameSLI.aspx, the control panel's pop-up).
    [Collection("Global_asax")]
    public class ChangeUsernameSLITests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        /// <summary>
        /// anna1 is a student (UserTypes_ID 0) linked from an SLI student column, and bo2 an
        /// employee (1) linked from an SLI employee column.
        /// </summary>
        public ChangeUsernameSLITests()
        {
            pages.Db.Execute("INSERT INTO Students (Studienr, UserDomain, UserTypes_ID) VALUES ('anna1', 'SCHOOL', 0);" +
                             "INSERT INTO Students (Studienr, UserDomain, UserTypes_ID) VALUES ('bo2', 'SCHOOL', 1);" +
                             "INSERT INTO SLI (SLI_ID_Student, SLI_ID_Employee) VALUES ('anna1', NULL);" +
                             "INSERT INTO SLI (SLI_ID_Student, SLI_ID_Employee) VALUES (NULL, 'bo2');");
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// The two radio buttons choose which type of user is looked up. The page's answer is read
        /// from the ConfirmText label.
        /// </summary>
        private string Change(string oldName, string newName, bool student, bool employee)
        {
            var page = pages.Open(() => new ChangeUsernameSLI(), new UserVariables { UserName = "admin", GlobalAdmin = true }, "Popups/ChangeUsernameSLI.aspx", p =>
            {
                AccountPages.Field<TextBox>(p, "txtOldUsername").Text = oldName;
                AccountPages.Field<TextBox>(p, "txtNewUsername").Text = newName;
                AccountPages.Field<RadioButton>(p, "chkStudent").Checked = student;
                AccountPages.Field<RadioButton>(p, "chkEmployee").Checked = employee;
            });
            AccountPages.Run(page, "btnChangeUsername_Click");
            return AccountPages.Field<Label>(page, "ConfirmText").Text;
        }

        [Fact]
        public void A_students_and_an_employees_user_names_are_changed_in_the_users_and_their_person()
        {
            Assert.Equal("Brugernavnet 'anna1' er blevet skiftet til 'anna7'.", Change("anna1", "anna7", true, false));
            Assert.Equal("Brugernavnet 'bo2' er blevet skiftet til 'bo8'.", Change("bo2", "bo8", false, true));
            // anna1's row keeps type 0 under the new name, and below both SLI links follow the
            // renames.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("Select Count(*) From Students Where Studienr = 'anna7' And UserTypes_ID = 0")));
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("Select Count(*) From SLI Where SLI_ID_Student = 'anna7'")));
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("Select Count(*) From SLI Where SLI_ID_Employee = 'bo8'")));
        }

        [Fact]
        public void An_unknown_user_name_a_user_of_the_other_type_and_no_type_chosen_change_nothing()
        {
            Assert.Equal("Der blev ikke fundet nogle brugere med det indtastet brugernavn, prøv igen.", Change("nobody", "x", true, false));
            // anna1 exists, but as a student, so searching among employees finds nobody.
            Assert.Equal("Der blev ikke fundet nogle brugere med det indtastet brugernavn, prøv igen.", Change("anna1", "x", false, true));
            Assert.Equal("Du skal vælge en studerende eller ansat.", Change("anna1", "x", false, false));
            // Both original names still exist, proving none of the three refusals changed a row.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("Select Count(*) From Students Where Studienr In ('anna1', 'bo2')")));
        }

        [Fact]
        public void An_empty_new_name_deletes_the_user_so_that_a_new_name_is_made()
        {
            // An empty new name removes the Students row instead of renaming it.
            Assert.StartsWith("Brugernavnet 'anna1' er nulstillet", Change("anna1", "", true, false));
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("Select Count(*) From Students Where Studienr = 'anna1'")));
        }
    }

    // The support center's user activity (/UMSDashBoard/SupportCenter/UserActivity.aspx): the directory objects the user
    // program made or deleted in the chosen days, with the user's name and template, searched by name.
    [Collection("Global_asax")]
    public class UserActivityTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// The search text is set before Page_Load, which binds the list. The page is kept in
        /// lastPage so a test can read its other controls afterwards.
        /// </summary>
        private DataTable Open(string search)
        {
            var page = pages.Open(() => new UserActivity(), new UserVariables { UserName = "admin", GlobalAdmin = true }, "UMSDashBoard/SupportCenter/UserActivity.aspx",
                p => AccountPages.Field<RadTextBox>(p, "SearchValue").Text = search);
            AccountPages.Run(page, "Page_Load");
            var list = AccountPages.Field<RadListView>(page, "RADUserChangeList4Dates");
            lastPage = page;
            return (DataTable)list.DataSource;
        }

        private Page lastPage;

        [Fact]
        public void Todays_made_and_deleted_users_and_groups_are_listed_with_the_users_name_and_template_and_found_by_name()
        {
            // Formatted as text that SQL can compare, so two of the seeded log rows fall on today.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // old1's timestamp lies outside today, so it must not be listed. anna1's full name
            // carries angle brackets.
            pages.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, PrimaryTemplate) VALUES ('anna1', 'SCHOOL', 'Anna <Berg>', 'Students');" +
                "INSERT INTO AddUserLog (ObjectName, Domain, TimeStamp, Created, Deleted, ObjectType) VALUES ('anna1', 'SCHOOL', '" + now + "', 1, 0, 0);" +
                "INSERT INTO AddUserLog (ObjectName, Domain, TimeStamp, Created, Deleted, ObjectType) VALUES ('class1a', 'SCHOOL', '" + now + "', 0, 1, 1);" +
                "INSERT INTO AddUserLog (ObjectName, Domain, TimeStamp, Created, Deleted, ObjectType) VALUES ('old1', 'SCHOOL', '2020-01-01 10:00:00', 1, 0, 0);");

            DataTable rows = Open("");
            // anna1 was created (Created 1, ObjectType 0), giving text-success and fa-user, and
            // her name is shown without the brackets. class1a was deleted as a group (Deleted 1,
            // ObjectType 1), giving text-danger and fa-group. It has no Students row, so its name
            // is empty and its template is N/A.
            Assert.Equal(new[] { "anna1|Anna Berg|Students|text-success|fa-user", "class1a||N/A|text-danger|fa-group" },
                rows.Rows.Cast<DataRow>().Select(r => r["ObjectName"] + "|" + r["displayname"] + "|" + r["template"] + "|" + r["style"] + "|" + r["objectstyle"]));

            // "Berg" matches anna1's display name only.
            Assert.Equal("anna1", Assert.Single(Open("Berg").Rows.Cast<DataRow>())["ObjectName"]);
            Assert.Empty(Open("zed").Rows);
            // With no match the page says so with the search text quoted.
            Assert.Equal("Could not find 'zed'", AccountPages.Field<HtmlGenericControl>(lastPage, "nochangesfound").InnerHtml);
        }
    }
}
