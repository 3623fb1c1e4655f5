/*
 * Checks the page that resets IT-rule acceptances and the notice page for users who did not
 * accept, both opened in-process through AccountPages with the IT-rules licence on. The reset page
 * is used as a global administrator of domain SCHOOL, and the constructor seeds accepted rule 1
 * for two users of that domain. Search fills the user name and runs the search click, and the
 * reset click then acts on the user that search found. The notice test gives its page a master
 * built in code, holding the two buttons the page switches.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // The IT-rules pages: a global administrator resets a user's accepted IT rules (ResetITRules), and the notice
    // shown to a user who did not accept them logs him out (221_NoAccept).
    [Collection("Global_asax")]
    public class ITRulesPagesTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { ITRulesLicense = true });
        /// <summary>
        /// GlobalAdmin is set, and Domain SCHOOL matches the seeded history rows.
        /// </summary>
        private readonly UserVariables admin = new UserVariables { UserName = "admin1", Domain = "SCHOOL", GlobalAdmin = true };

        public ITRulesPagesTests()
        {
            // Two rows let the tests show that one user's reset or an unknown name leaves the
            // other rows in place.
            pages.Db.Execute("INSERT INTO ITRulesHistory (ITRule_ID, UserName, Domain, AcceptedRules) VALUES (1, 'anna1', 'SCHOOL', 1);" +
                             "INSERT INTO ITRulesHistory (ITRule_ID, UserName, Domain, AcceptedRules) VALUES (1, 'bo2', 'SCHOOL', 1);");
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Each call opens a fresh page, so the following reset acts on the user this search just
        /// found.
        /// </summary>
        private ResetITRules Search(string userName)
        {
            var page = pages.Open(() => new ResetITRules(), admin, "ControlPanel/ResetITRules.aspx", p => AccountPages.Field<TextBox>(p, "txtUsername").Text = userName);
            AccountPages.Run(page, "btnSearchUser_Click");
            return page;
        }

        [Fact]
        public void Resetting_a_users_IT_rules_deletes_his_acceptance_and_no_one_elses()
        {
            foreach (var user in new[] { "anna1", "bo2" })
            {
                var page = Search(user);
                // A found user makes the result row visible before the reset is run.
                Assert.True(AccountPages.Field<HtmlTableRow>(page, "searchboxresult").Visible);
                AccountPages.Run(page, "btnResetITRules_Click");

                Assert.Equal("resetitrules_success_text", AccountPages.Field<Label>(page, "ConfirmText").Text);
                Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM ITRulesHistory WHERE UserName = '" + user + "'")));
            }
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM ITRulesHistory")));
        }

        [Fact]
        public void An_unknown_username_is_reported_and_nothing_is_deleted()
        {
            var page = Search("nobody");

            // An unknown name shows the error row with its resource key, and both seeded rows
            // remain.
            Assert.True(AccountPages.Field<HtmlTableRow>(page, "errorresult").Visible);
            Assert.Equal("resetitrules_user_not_found", AccountPages.Field<Label>(page, "lblError").Text);
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM ITRulesHistory")));
        }

        [Fact]
        public void The_not_accepted_notice_logs_the_user_out()
        {
            var master = new MasterPage();
            // The master holds a hidden home button and a visible log-in button, so the checks
            // below can see the page swap them.
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new ImageButton { ID = "login_button" });
            var page = pages.Open(() => new NoAccept(), new UserVariables { UserName = "anna1" }, "custom_code/221_NoAccept.aspx",
                p =>
                {
                    p.MasterPageFile = "~/UserManagement/Site.Master";
                    // masterPage is a private field of Page; it is set by reflection so that the
                    // page's Master returns this instance.
                    typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
                });

            AccountPages.Run(page, "Page_Load");

            // Page_Load clears both session entries, shows home, hides log-in and writes the
            // it_rules text into the page's result element.
            Assert.Null(page.Session["UserVariables"]);
            Assert.Null(page.Session["UserName"]);
            Assert.True(master.FindControl("home_button").Visible);
            Assert.False(master.FindControl("login_button").Visible);
            Assert.Contains("it_rules", AccountPages.Field<HtmlGenericControl>(page, "SearchResults").InnerHtml);
        }
    }
}
