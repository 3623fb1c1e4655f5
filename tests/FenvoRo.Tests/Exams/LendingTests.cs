/*
 * Tests that the lending page lists only the logged-in user's lent items, with recalled items
 * before the rest. The test seeds items, puts the user in the session, calls the page's non-public
 * BindDataToView and reads the list view's DataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Lending;
using FenvoRo.Tests.Sso;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The lending page (/FenvoRo/Lending.aspx) driven in process: the items lent to the logged-in user, recalled ones first.
    [Collection("Global_asax")]
    public class LendingTests : IDisposable
    {
        /// <summary>
        /// A site with its own database for each test, disposed afterwards.
        /// </summary>
        private readonly SsoSite site = new SsoSite();

        public void Dispose() => site.Dispose();

        [Fact]
        public void The_user_s_lent_items_are_listed_with_the_recalled_one_first()
        {
            // The recalled calculator is inserted after the book, so listing it first shows the
            // sort rather than the insert order; the other user's projector must not appear.
            site.Db.Execute(@"INSERT INTO LendingItems (UserName, Title, LendingType, LendingDate, ReturnDate, Recalled) VALUES
 ('student1', 'Physics 2', 1, '2026-08-15 00:00:00', '2027-06-30 00:00:00', 0),
 ('student1', 'Graphing calculator', 0, '2026-09-01 00:00:00', NULL, 1),
 ('teacher1', 'Projector', 0, '2026-09-01 00:00:00', NULL, 0);");
            var context = site.Request("FenvoRo/Lending.aspx");
            context.Session["UserVariables"] = new UserVariables { UserName = "student1", LanguageID = LanguageTypes.en };
            var page = SsoSite.Open<Lending>(context);
            typeof(Lending).GetMethod("BindDataToView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, null);

            var items = ((IEnumerable<LendingItem>)((RadListView)page.FindControl("GridListView")).DataSource).ToList();
            Assert.Equal(new[] { "Graphing calculator", "Physics 2" }, items.Select(x => x.Title));
            // The stored lending type 1 comes back as LendingType.BOSS.
            Assert.Equal(LendingType.BOSS, items[1].LendingType);
            // A NULL ReturnDate stays null on the item.
            Assert.Null(items[0].ReturnDate);
        }
    }
}
