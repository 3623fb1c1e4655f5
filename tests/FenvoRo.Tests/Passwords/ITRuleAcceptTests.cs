/*
 * Exercises the IT-rule web service and the rule page against a seed of one rule letter, rule
 * settings with a sanction, and three users: two under a template that carries the rule and one
 * under a template without it. Rule calls the service synchronously and parses its XML answer.
 * Agree opens the rule page with the rule's id in its hidden field, clicks agree and checks that
 * the user's ShowITRule flag is cleared. Log2DB records a showing, an acceptance or a decline, and
 * Sanction says whether the user is to be logged off.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // The IT rule a user's template gives him (GetITRule.asmx) and its acceptance on the rule's page (showitrule.aspx): the rule's
    // letter is shown until he accepts it; after too many log-ons without accepting, a rule with a sanction logs him off.
    [Collection("Global_asax")]
    public class ITRuleAcceptTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public ITRuleAcceptTests()
        {
            // The letter's HTML holds a [Fullname] placeholder that the service fills per user.
            // Settings 1 point at that letter, carry a sanction and allow 2 log-ons after showing.
            // Template 1 uses rule 1 and template 2 has none, so carl3 gets no rule.
            pages.Db.Execute(
                "INSERT INTO ActivitiesWebMergeLists (Description, HTML, HTMLCode) VALUES ('IT rules', '<p>Rules for [Fullname]</p>', '<p>Rules</p>');" +
                "INSERT INTO ITRulesSettings (ActivitiesWebMergeListsID, ADGroupName, Sanction, LogonBeforeShowingRule, LogonAfterShowingRule) VALUES (1, '', 1, 0, 2);" +
                "INSERT INTO ConfigurationTable (Number, Template, ITRules_ID) VALUES (1, 'Students', 1);" +
                "INSERT INTO ConfigurationTable (Number, Template) VALUES (2, 'Staff');" +
                "INSERT INTO Students (Studienr, Fullname, TemplateNumber) VALUES ('anna1', 'Anna Berg', 1);" +
                "INSERT INTO Students (Studienr, Fullname, TemplateNumber) VALUES ('bo2', 'Bo Dahl', 1);" +
                "INSERT INTO Students (Studienr, Fullname, TemplateNumber) VALUES ('carl3', 'Carl Eng', 2);");
        }

        public void Dispose() => pages.Dispose();

        private static XmlDocument Rule(string user)
        {
            var xml = new XmlDocument();
            // GetAwaiter().GetResult() blocks on the asynchronous service call so the XML can be
            // loaded at once.
            xml.LoadXml(new GetITRule().GetITRuleForDomainUser(1, user, false).GetAwaiter().GetResult());
            return xml;
        }

        private showitrule Agree(string user)
        {
            // ShowITRule starts true so that the assertion after the click shows the page cleared
            // it.
            var variables = new UserVariables { UserName = user, ShowITRule = true };
            // The hidden field carries rule id 1, the rule the page accepts.
            var page = pages.Open(() => new showitrule(), variables, "ELDANOR.Web/pages/showitrule.aspx", p => AccountPages.Field<HiddenField>(p, "hfvITRule_ID").Value = "1");
            AccountPages.Run(page, "AgreeButton_Click");
            Assert.False(variables.ShowITRule);
            return page;
        }

        [Fact]
        public void Two_users_see_their_rule_until_they_accept_it_on_the_rule_page()
        {
            foreach (var (user, name) in new[] { ("anna1", "Anna Berg"), ("bo2", "Bo Dahl") })
            {
                var rule = Rule(user);
                Assert.Equal("1", rule.GetElementsByTagName("ID")[0].InnerText);
                Assert.Equal("<p>Rules for " + name + "</p>", rule.GetElementsByTagName("ITRuleXML")[0].InnerText);

                // Code 0 records the rule as shown; the agreement that follows stores
                // AcceptedRules as true.
                new GetITRule().Log2DB(1, 0, user); // shown at a log-on
                Agree(user);

                Assert.Equal(true, pages.Scalar("SELECT AcceptedRules FROM ITRulesHistory WHERE UserName = '" + user + "'"));
                // Once the rule is accepted, the service answers "No rule" for that user.
                Assert.Equal("No rule", Rule(user).GetElementsByTagName("ITRuleXML")[0].InnerText);
            }
        }

        [Fact]
        public void A_user_without_a_rule_gets_none_and_accepting_a_rule_not_his_changes_nothing()
        {
            Assert.Equal("No rule", Rule("carl3").GetElementsByTagName("ITRuleXML")[0].InnerText);
            // A user who does not exist gets the same answer as one whose template has no rule.
            Assert.Equal("No rule", Rule("nobody").GetElementsByTagName("ITRuleXML")[0].InnerText);

            var page = Agree("carl3");
            // carl3 is not under a template with rule 1, and agreeing writes no history row.
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM ITRulesHistory")));
        }

        [Fact]
        public void A_rule_with_a_sanction_logs_off_after_too_many_log_ons_without_accepting()
        {
            // Two shown log-ons stay within the limit of 2, so Sanction returns null both times.
            for (int logOn = 1; logOn <= 2; logOn++)
            {
                new GetITRule().Log2DB(1, 0, "anna1");
                Assert.Null(new GetITRule().Sanction(1, "anna1"));
            }
            new GetITRule().Log2DB(1, 0, "anna1");
            // The third showing goes past the limit, and Sanction now returns logoff.
            Assert.Equal("logoff", new GetITRule().Sanction(1, "anna1"));
            // Code 2 records a decline, and Log2DB itself answers logoff.
            Assert.Equal("logoff", new GetITRule().Log2DB(1, 2, "anna1")); // declined

            // Code 1 records acceptance, after which the service offers no rule.
            new GetITRule().Log2DB(1, 1, "anna1"); // accepted
            Assert.Equal("No rule", Rule("anna1").GetElementsByTagName("ITRuleXML")[0].InnerText);
        }
    }
}
