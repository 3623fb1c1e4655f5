/*
 * Tests the mass-user pop-up against template 2, which has user prefix mu, group prefix grp-,
 * counter 1, at most 30 days, domain school.test, and a service account for that domain. Create
 * opens the page as office1, wires in its form and template list, runs Page_Load, then fills the
 * group, the count and the end date and clicks create. It returns the page so its label can be
 * read. The user rows are written before the directory step, which starts AddUser.exe from the
 * install folder and reports an error when there is none.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // Multiple (mass) users (the search's pop-up /popups/MultipleUsers.aspx): a number of users is made in a group under a template,
    // named by the template's prefix and counter, within its longest period; the directory's part is AddUser.exe of the UMS
    // install folder (Global_asax.UMSInstallLocation), started for the template's new users and for their group.
    [Collection("Global_asax")]
    public class MultipleUsersTests : IDisposable
    {
        /// <summary>
        /// Both the activity and the mass-user licences are on.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { ActivityWebLicense = true, MULicense = true });
        /// <summary>
        /// office1's only mass group has value 2, the number of the seeded template; clearing this
        /// list later makes the page refuse him.
        /// </summary>
        private readonly UserVariables admin = new UserVariables { UserName = "office1", MU_Groups = new List<LstItem> { new LstItem { Value = "2", Text = "Mass" } } };

        public MultipleUsersTests()
        {
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, TypeOfStudent, MUUsernamePrefix, MUGroupNamePrefix, MUStartingNumber, MUMaxDays, FQDNAddUser) " +
                             "VALUES (2, 'Mass', 'Multiple Users', 'mu', 'grp-', 1, 30, 'school.test');" +
                             "INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('school.test', 'svc', 'pw');");
        }

        public void Dispose() => pages.Dispose();

        private MultipleUsers Create(string group, string number, int days)
        {
            var page = pages.Open(() => new MultipleUsers(), admin, "popups/MultipleUsers.aspx", p =>
            {
                // the template list sits in the page's form, which takes the focus it is given
                var form = AccountPages.Field<System.Web.UI.HtmlControls.HtmlForm>(p, "form1");
                p.Controls.Add(form);
                form.Controls.Add(AccountPages.Field<DropDownList>(p, "TemplatesDropDownList"));
                // The form joins the page and takes the template list before its protected OnInit
                // is run through reflection.
                typeof(System.Web.UI.HtmlControls.HtmlForm).GetMethod("OnInit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
                // The page reads the client id mode during the request, so it is set before
                // Page_Load.
                p.ClientIDMode = System.Web.UI.ClientIDMode.AutoID;
            });
            AccountPages.Run(page, "Page_Load");
            AccountPages.Field<TextBox>(page, "GroupNameTextBox").Text = group;
            AccountPages.Field<TextBox>(page, "NumberOfUsers").Text = number;
            // The end date is days after today, in dd-MM-yyyy; no start date is filled in.
            AccountPages.Field<TextBox>(page, "EndDate").Text = DateTime.Today.AddDays(days).ToString("dd-MM-yyyy");
            AccountPages.Run(page, "CreateButton_Click");
            return page;
        }

        [Fact]
        public void Two_users_are_made_in_the_group_and_found_by_the_search_and_AddUser_makes_them_and_the_group()
        {
            MultipleUsers page;
            // Calls(2) returns the two AddUser.exe runs made while the folder exists: one for the
            // group and one for the mass add.
            using (var install = new UmsInstallFolder())
            {
                page = Create("course", "2", 10);
                // The group's name is the prefix plus the typed name: grp- + course = grp-course.
                Assert.Equal(new[] { "AddUser.exe [Mass] [groups] [grp-course]", "AddUser.exe [Mass] [massadd]" }, install.Calls(2));
            }

            // Names come from the prefix and the counter, mu + 1 and mu + 2, and the inner ORDER
            // BY fixes the order of the concatenation.
            Assert.Equal("mu1,mu2", pages.Scalar("SELECT group_concat(UserName) FROM (SELECT UserName FROM MultipleUsers WHERE GroupName = 'grp-course' ORDER BY UserName)"));
            // Each user has a 10-character initial password and the template's domain.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM MultipleUsers WHERE length(InitialPassword) = 10 AND UserDomain = 'school.test'")));
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM MultipleUsersLog WHERE Action = 'Create' AND PerformedBy = 'office1' AND Template = 'Mass'")));
            // The search finds the new group by its full prefixed name.
            Assert.NotNull(Global_asax.Search.GetMultipleUsersGroup("grp-course").GetAwaiter().GetResult());
            Assert.StartsWith("the_users_have_now_been_created", AccountPages.Field<Label>(page, "ConfirmText").Text);
        }

        [Fact]
        public void A_number_that_is_not_one_and_a_period_too_long_make_no_users_and_a_user_without_groups_is_refused()
        {
            // A count that is not a number is refused.
            Assert.Equal("invalid_number_of_users", AccountPages.Field<Label>(Create("course", "two", 10), "ConfirmText").Text);
            // 31 days is past the template's 30, and the message puts a space before the limit.
            Assert.Equal("duration_exceeded_max_allowed_number_of_days_are 30", AccountPages.Field<Label>(Create("course", "2", 31), "ConfirmText").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM MultipleUsers")));
            // without a UMS install folder the directory's part fails after the users are made
            Assert.Equal("error_during_creation", AccountPages.Field<Label>(Create("course", "2", 10), "ConfirmText").Text);

            // With no mass groups left, Page_Load sends office1 to the error page.
            admin.MU_Groups.Clear();
            var page = pages.Open(() => new MultipleUsers(), admin, "popups/MultipleUsers.aspx");
            AccountPages.Run(page, "Page_Load");
            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
        }
    }
}
