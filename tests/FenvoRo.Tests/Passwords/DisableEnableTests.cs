/*
 * Tests disabling through ActivateDeactivate with directory accounts anna1, bo2 and carl3, each
 * starting at userAccountControl 512. The constructor adds template Students (number 1, disable
 * group Disablers) and template Staff (number 2), both on the directory's domain. It puts anna1
 * and bo2 in Students and carl3 in Staff, switches the licence on and logs teacher1 in as a member
 * of Disablers. Disable builds the selection table in the session, runs Page_Load, types a reason
 * and clicks the disable button. AccountControl then reads each account back from the directory
 * over LDAP.
 */
using System;
using System.Data;
using System.DirectoryServices;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // Disabling and enabling the users selected in the search (/popups/ActivateDeactivate.aspx, class ActivateDeactivate, in
    // LibrarySite/DisableEnable.cs): the accounts in their domain's directory (the stand-in slapd) are disabled with the reason
    // logged, and a user outside the templates the disabler may handle is left as he is. The disabler, logged in through the log-in
    // page, is a member of the group of the template Students whose users he may disable (ConfigurationTable.DisableEnableADGroup).
    [Collection("Global_asax")]
    public class DisableEnableTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        private readonly UserVariables user;
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=anna1\nobjectClass: user\ncn: anna1\nsn: Berg\nsAMAccountName: anna1\ndistinguishedName: cn=anna1\nuserAccountControl: 512\n\n" +
            "dn: cn=bo2\nobjectClass: user\ncn: bo2\nsn: Holm\nsAMAccountName: bo2\ndistinguishedName: cn=bo2\nuserAccountControl: 512\n\n" +
            "dn: cn=carl3\nobjectClass: user\ncn: carl3\nsn: Lund\nsAMAccountName: carl3\ndistinguishedName: cn=carl3\nuserAccountControl: 512\n");

        public DisableEnableTests()
        {
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser, DisableEnableADGroup) VALUES (1, 'Students', '" + directory.Domain + "', 'Disablers');" +
                             "INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser) VALUES (2, 'Staff', '" + directory.Domain + "');" +
                             "INSERT INTO Students (Studienr, Fullname, PrimaryTemplateNumber, TemplateNumber) VALUES ('anna1', 'Anna Berg', 1, 1);" +
                             "INSERT INTO Students (Studienr, Fullname, PrimaryTemplateNumber, TemplateNumber) VALUES ('bo2', 'Bo Holm', 1, 1);" +
                             "INSERT INTO Students (Studienr, Fullname, PrimaryTemplateNumber, TemplateNumber) VALUES ('carl3', 'Carl Lund', 2, 2);");
            pages.Db.LoadSite().DisableEnableLicense = true;
            // The log-in comes after the templates are written, so it can resolve which templates
            // the Disablers group covers.
            user = pages.Db.LogIn("teacher1", "Disablers");
        }

        public void Dispose()
        {
            directory.Dispose();
            pages.Dispose();
        }

        private ActivateDeactivate Disable(string reason, params string[] userNames)
        {
            // UserName, Name, Type and a boolean Disabled make up the selection the page takes
            // from SelectedObjects. Each user is added with its name as both UserName and Name,
            // Type "S" and Disabled false.
            var selected = new DataTable();
            selected.Columns.Add("UserName");
            selected.Columns.Add("Name");
            selected.Columns.Add("Type");
            selected.Columns.Add("Disabled", typeof(bool));
            foreach (string userName in userNames) selected.Rows.Add(userName, userName, "S", false);
            var page = pages.Open(() => new ActivateDeactivate(), user, "popups/ActivateDeactivate.aspx");
            // The selection must be in the session before Page_Load runs, because Page_Load reads
            // it.
            page.Session["SelectedObjects"] = selected;
            AccountPages.Run(page, "Page_Load");
            AccountPages.Field<TextBox>(page, "ReasonText").Text = reason;
            AccountPages.Run(page, "DisableButton_Click");
            return page;
        }

        private int AccountControl(string userName)
        {
            // Binds with the service account and takes the single entry that matches the
            // sAMAccountName.
            using (var root = new DirectoryEntry("LDAP://" + directory.Domain, StandInDirectory.ServiceAccount, StandInDirectory.ServicePassword))
                return Convert.ToInt32(new DirectorySearcher(root, "(sAMAccountName=" + userName + ")").FindOne().Properties["userAccountControl"][0]);
        }

        [Fact]
        public void Two_users_are_disabled_in_their_directory_with_the_reason_logged()
        {
            var page = Disable("Left the school", "anna1", "bo2");
            Assert.Equal("", AccountPages.Field<Label>(page, "ConfirmText").Text);
            // In Active Directory's userAccountControl, 514 is 512 with the account-disabled flag
            // 2 set.
            Assert.Equal(514, AccountControl("anna1"));
            Assert.Equal(514, AccountControl("bo2"));
            // The LIKE pattern expects the logged reason as the disabler's name, a middle part,
            // then the typed text. A distinct count of 2 means both users were logged as disabled
            // by teacher1.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("Select Count(Distinct UserName) From DisableEnableLog Where ByUserName = 'teacher1' And Action = 'disable' And Reason Like 'teacher1 - % - Left the school'")));
            // GetAllDisabledReasons for anna1 returns text that ends with the reason just logged.
            Assert.EndsWith(" - Left the school", Global_asax.GetAllDisabledReasons("anna1", null).GetAwaiter().GetResult());
        }

        [Fact]
        public void A_user_outside_the_disablers_templates_is_not_offered_and_left_enabled()
        {
            var page = Disable("No reason", "carl3");
            // the log-in keeps the list to the users of the templates of his group
            Assert.Empty(((DataTable)page.Session["dt" + page.Request.Url.AbsolutePath]).Rows);
            Assert.Equal(512, AccountControl("carl3"));
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("Select Count(*) From DisableEnableLog")));
        }
    }
}
