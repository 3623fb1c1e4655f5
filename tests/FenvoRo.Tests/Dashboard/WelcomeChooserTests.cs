/*
 * Two test classes. WelcomeChooserTests opens the welcome portal chooser for users with different
 * accepted portals and checks the HTML written into its container. AppSearchGroupsTests searches
 * activities on the app news recipient page and adds the selected one to the news named in the
 * session. Both run in the Global_asax collection, since WelcomeChooserTests changes the shared
 * site settings.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The welcome portal chooser: the site's welcome portal and those the user has accepted offered to choose from.
    [Collection("Global_asax")]
    public class WelcomeChooserTests : IDisposable
    {
        /// <summary>
        /// The site's own welcome portal is 1.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { WelcomeSettings_ID = 1 });

        public WelcomeChooserTests()
        {
            // IDs 1 to 3 in order: New students, New employees, Guests.
            pages.Db.Execute("INSERT INTO WelcomeSettings (Description) VALUES ('New students'), ('New employees'), ('Guests');");
        }

        public void Dispose() => pages.Dispose();

        private string Offered(UserVariables user)
        {
            var page = pages.Open(() => new SelectWelcomeModule(), user, "UMS_Root/ELDANOR/UMS_WEB/SelectWelcomeModule.aspx");
            AccountPages.Run(page, "Page_Load");
            // A container with no HTML gives "".
            return AccountPages.Field<HtmlGenericControl>(page, "container").InnerHtml ?? "";
        }

        [Fact]
        public void The_sites_portal_and_the_accepted_ones_are_offered()
        {
            // Portal 1 (the site's, "New students") and the accepted portal 2 are offered; portal
            // 3, "Guests", is not.
            string offered = Offered(new UserVariables { UserName = "t1", WelcomeAccepted_IDs = new List<int> { 2 } });
            Assert.Contains("onClick(1)", offered);
            Assert.Contains("New students", offered);
            Assert.Contains("onClick(2)", offered);
            Assert.DoesNotContain("Guests", offered);
        }

        [Fact]
        public void With_one_portal_or_none_on_the_site_nothing_is_offered_to_choose()
        {
            // Only the site's portal, so there is no choice to offer.
            Assert.Equal("", Offered(new UserVariables { UserName = "t1" }));
            // Changes the shared site settings: with no site portal either, nothing is offered.
            Global_asax.WebSiteSettings[0].WelcomeSettings_ID = 0;
            Assert.Equal("", Offered(new UserVariables { UserName = "t1" }));
        }
    }
}

namespace FenvoRo.Tests.Dashboard
{
    // The app news' recipient groups: activities searched and added as recipients of the news being edited.
    [Collection("Global_asax")]
    public class AppSearchGroupsTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { AppBasicLicense = true });

        public void Dispose() => pages.Dispose();

        [Fact]
        public void Activities_found_are_listed_and_the_chosen_one_is_added_to_the_news_being_edited_only()
        {
            // s1 and s2 have "Class" in their short name; t1's "Staff" does not match.
            pages.Db.Execute("INSERT INTO Students (Studienr, UserTypes_ID, Aktivitet, Kort_betegnelse) VALUES ('s1', 1, '1a', 'Class 1a'), ('s2', 1, '1b', 'Class 1b'), ('t1', 0, 'staff', 'Staff');");
            var page = pages.Open(() => new AppSearchGroups(), new UserVariables { UserName = "t1", LanguageID = ELDANOR.Common.LanguageTypes.en }, "Impact_AcademicWeb/AppSearchGroups.aspx");
            AccountPages.Field<System.Web.UI.WebControls.TextBox>(page, "SearchField").Text = "Class";
            AccountPages.Run(page, "SearchActivityButton_Click");
            var found = AccountPages.Field<System.Web.UI.WebControls.ListBox>(page, "SearchResult");
            // Each found item's value is the activity.
            Assert.Equal(new[] { "1a", "1b" }, System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Web.UI.WebControls.ListItem>(found.Items), i => i.Value));

            found.Items[1].Selected = true;
            AccountPages.Run(page, "AddButton_Click");
            // Without CurrentNewsID in the session, the add writes no recipient.
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM AppNews_Recipients")));

            // Once news 5 is being edited, the same selection is added to it and confirmed.
            page.Session["CurrentNewsID"] = 5;
            AccountPages.Run(page, "AddButton_Click");
            Assert.Equal("1b has been added", AccountPages.Field<System.Web.UI.WebControls.Label>(page, "AddResultLbl").Text);
            Assert.Equal("1b", pages.Scalar("SELECT Activity FROM AppNews_Recipients WHERE AppNews_ID = 5"));
        }
    }
}
