/*
 * Drives the SMS warning overview page outside a live request. The page is set up as a request by
 * an absence administrator, and its list control and private binding method are reached by
 * reflection. The first test seeds warning log rows two, one and forty days back and checks which
 * rows appear, in what order and with which type text. The second turns the site's absence licence
 * off and expects a redirect to the error page.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The overview of the absence warnings sent by SMS in the last 30 days.
    [Collection("Global_asax")]
    public class SmsReportOverviewTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// An employee in the absence admin group, the user both tests request the page as.
        /// </summary>
        private static ELDANOR.Data.Models.UserVariables Admin()
        {
            var user = AbsencePages.User("laerer1", 1, "employee");
            user.AbsenceAdminGroup = true;
            return user;
        }

        [Fact]
        public async Task The_overview_lists_the_warnings_of_the_last_30_days_newest_first()
        {
            // Sent dates are UTC with an explicit +00:00 offset; the row 40 days back lies outside
            // the 30-day window and must not appear, while EntryID 1 and 0 show as the two type
            // texts asserted below.
            site.Db.Execute(@"
INSERT INTO SLI (SLI_ID_Student, GivenName, SurName) VALUES ('elev1', 'Anna', 'Berg'), ('elev2', 'Bo', 'Dahl');
INSERT INTO Absence_Reports_WarningsLog (SLI_ID, SentDate, EntryID) VALUES
    (1, '" + DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") + @" +00:00', 0),
    (2, '" + DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + @" +00:00', 1),
    (2, '" + DateTime.UtcNow.AddDays(-40).ToString("yyyy-MM-dd HH:mm:ss") + @" +00:00', 0);");
            site.Request("/UMS_Web/Features/Administration/Reports/SmsReportOverview.aspx", Admin());
            var page = new SmsReportOverview();
            var list = AbsencePages.Control<Telerik.Web.UI.RadListView>(page, "GridListView");

            // BindDataToView is non-public and returns a Task, so it is invoked by reflection and
            // awaited before the data source is read.
            await (Task)typeof(SmsReportOverview).GetMethod("BindDataToView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);

            // The row type cannot be named here, so Name, UserName and Type are read by
            // reflection.
            var rows = ((IEnumerable)list.DataSource).Cast<object>()
                .Select(r => r.GetType().GetProperty("Name").GetValue(r) + "|" + r.GetType().GetProperty("UserName").GetValue(r) + "|" + r.GetType().GetProperty("Type").GetValue(r))
                .ToList();
            // Newest first: the warning from one day ago comes before the one from two days ago.
            Assert.Equal(new[] { "Bo Dahl|elev2|Continuous Absence", "Anna Berg|elev1|High Absence" }, rows);
        }

        [Fact]
        public void Without_the_absence_licence_the_overview_shows_the_licence_error()
        {
            site.Db.Execute("INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (6, 'Ingen licens', 'No licence')");
            // Turns the absence licence off in the shared site settings.
            Global_asax.WebSiteSettings[0].AbsenceLicense = false;
            var context = site.Request("/UMS_Web/Features/Administration/Reports/SmsReportOverview.aspx", Admin());

            AbsencePages.Load(new SmsReportOverview());

            // The page redirects instead of rendering and leaves an error message in the session.
            Assert.Equal("/ErrorMessage.aspx", context.Response.RedirectLocation);
            Assert.NotNull(context.Session["ErrorMessage"]);
        }
    }
}
