/*
 * Drives several MVC area controllers in process through AreaRequests: the absence warning log,
 * digital post log, STIL roles and web rights. AreaRequests builds each controller a request with
 * a session holding the given user. The constructor seeds three students in templates 1 and 2 and
 * one employee, laerer1 with SLI 1, who is the acting user in most tests. Admin makes that user an
 * absence administrator, with or without search restrictions. Each test adds its own rows, calls
 * an action and unwraps its model, and Rows takes the rows out of the Kendo DataSourceResult
 * inside a JsonResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The MVC areas' lists driven in process through their controllers: each lists the rows of its table the user may see.
    [Collection("Global_asax")]
    public class AreaGridTests : IDisposable
    {
        /// <summary>
        /// The site holds the absence licence, so the absence warning log opens. One test switches
        /// the licence off through Global_asax.WebSiteSettings[0], which is this same settings
        /// object.
        /// </summary>
        private readonly AreaRequests site = new AreaRequests(new WebSettings { HostHeaderName = "ums.school.test", AbsenceLicense = true });

        public AreaGridTests()
        {
            // elev1 and elev3 share school code 101, department D1 and template 1 ('HF'), while
            // elev2 is in D2 under template 2. The department and search-access filters are
            // checked against this split.
            site.Db.Execute(@"
INSERT INTO SLI (ID, SLI_ID_Student, SLI_ID_Employee, GivenName, SurName) VALUES (11, 'elev1', NULL, 'Anna', 'Berg'), (12, 'elev2', NULL, 'Bo', 'Dahl'), (13, 'elev3', NULL, 'Carl', 'Eng'),
    (1, NULL, 'laerer1', 'Tina', 'Teacher');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, FullName, UserTypes_ID, TemplateNumber, Skolekode, DepartmentCode, Department, Internship_CategoryCode) VALUES
    (11, 'elev1', 'SCHOOL', 'Anna Berg', 1, 1, '101', 'D1', 'North', 'K1'),
    (12, 'elev2', 'SCHOOL', 'Bo Dahl', 1, 2, '102', 'D2', 'South', 'K2'),
    (13, 'elev3', 'SCHOOL', 'Carl Eng', 1, 1, '101', 'D1', 'North', 'K1'),
    (1, 'laerer1', 'SCHOOL', 'Tina Teacher', 0, 3, '', NULL, NULL, NULL);
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF'), (2, 'STX'), (3, 'Staff');");
        }

        public void Dispose() => site.Dispose();

        /// <summary>
        /// By default the user ignores search restrictions. Passing false together with an SQL
        /// fragment makes the controllers limit rows by that fragment, as the second warning log
        /// test shows.
        /// </summary>
        private static UserVariables Admin(bool ignoreRestrictions = true, string accessSql = "")
        {
            var user = AreaRequests.User("laerer1", 1);
            user.AbsenceAdminGroup = true;
            user.AbsenceIgnoreSearchRestrictionsGroup = ignoreRestrictions;
            user.SearchAccessGroupsSQL = accessSql;
            return user;
        }

        /// <summary>
        /// The casts require a JsonResult whose Data is a DataSourceResult; a redirect or any other
        /// result throws InvalidCastException here.
        /// </summary>
        private static List<T> Rows<T>(ActionResult result) => ((DataSourceResult)((JsonResult)result).Data).Data.Cast<T>().ToList();

        [Fact]
        public void The_absence_warning_log_lists_the_warnings_sent_in_the_period_newest_first()
        {
            // Dates are built from today, so the rows stay inside or outside the period whatever
            // day the test runs. The rows from two and one days ago are inside; the one from forty
            // days ago is outside.
            site.Db.Execute(@"INSERT INTO Absence_Reports_WarningsLog (SLI_ID, SentDate, EntryID) VALUES
    (11, '" + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + @" 10:00:00 +01:00', 0),
    (12, '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + @" 10:00:00 +01:00', 1),
    (13, '" + DateTime.Today.AddDays(-40).ToString("yyyy-MM-dd") + @" 10:00:00 +01:00', 0);");
            var controller = site.Controller(new Areas.AbsenceWarningLog.Controllers.HomeController(), "/AbsenceWarningLog/Home/Grid_Read", Admin());

            // No filter arguments are given, so the rows show the action's default period.
            var rows = Rows<Areas.AbsenceWarningLog.Models.AbsenceWarningLogEntry>(controller.Grid_Read(new DataSourceRequest()).GetAwaiter().GetResult());

            Assert.Equal(new[] { "Bo Dahl", "Anna Berg" }, rows.Select(r => r.Name));  // the last 30 days only, newest first
            // EntryID selects the report type: elev2's row with EntryID 1 reads 'Continuous
            // Absence', and elev1's row with 0 reads 'High Absence'.
            Assert.Equal(new[] { "Continuous Absence", "High Absence" }, rows.Select(r => r.ReportType));
            // Each row also carries the student's school code and Internship_CategoryCode from
            // Students; for elev2 these are '102' and 'K2'.
            Assert.Equal("102", rows[0].Instnr);
            Assert.Equal("K2", rows[0].Henvisningskode);
        }

        [Fact]
        public void The_absence_warning_log_filters_by_department_and_keeps_to_the_persons_the_user_may_search()
        {
            site.Db.Execute(@"INSERT INTO Absence_Reports_WarningsLog (SLI_ID, SentDate, EntryID) VALUES
    (11, '" + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + @" 10:00:00 +00:00', 0),
    (12, '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + @" 10:00:00 +00:00', 1),
    (13, '" + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd") + @" 10:00:00 +00:00', 0);");
            // Reads the grid for a given user and department, leaving the two other filter
            // arguments null. A new controller is built for each read, so each read uses its own
            // session and user.
            var read = new Func<UserVariables, string, List<Areas.AbsenceWarningLog.Models.AbsenceWarningLogEntry>>((user, department) =>
                Rows<Areas.AbsenceWarningLog.Models.AbsenceWarningLogEntry>(site.Controller(new Areas.AbsenceWarningLog.Controllers.HomeController(), "/AbsenceWarningLog/Home/Grid_Read", user)
                    .Grid_Read(new DataSourceRequest(), null, null, department).GetAwaiter().GetResult()));

            // Department D1 keeps elev1 and elev3. elev2 in D2 drops out even though all three
            // rows fall within the period.
            Assert.Equal(new[] { "Anna Berg", "Carl Eng" }, read(Admin(), "D1").Select(r => r.Name));
            // a user whose search access covers the template HF only sees its students
            Assert.Equal(new[] { "Anna Berg", "Carl Eng" }, read(Admin(false, "And ConfigurationTable.Template = 'HF'"), "").Select(r => r.Name));
        }

        [Fact]
        public void The_absence_warning_log_page_refuses_a_site_without_the_absence_licence_and_a_user_outside_the_admin_group()
        {
            // The page checks the licence on the shared settings object when it is requested, so
            // changing the flag there is enough. The flag is set back before the second check.
            Global_asax.WebSiteSettings[0].AbsenceLicense = false;
            var result = site.Controller(new Areas.AbsenceWarningLog.Controllers.HomeController(), "/AbsenceWarningLog", Admin()).Index();
            Assert.Equal("/ErrorMessage.aspx", ((RedirectResult)result).Url);

            Global_asax.WebSiteSettings[0].AbsenceLicense = true;
            var user = Admin();
            user.AbsenceAdminGroup = false;
            var controller = site.Controller(new Areas.AbsenceWarningLog.Controllers.HomeController(), "/AbsenceWarningLog", user);
            // A user outside the admin group gets the same redirect, and the session receives an
            // error message for that page to show.
            Assert.Equal("/ErrorMessage.aspx", ((RedirectResult)controller.Index()).Url);
            Assert.NotNull(controller.Session["ErrorMessage"]);
        }

        [Fact]
        public void The_digital_post_log_lists_the_letters_the_user_sent_and_a_global_admin_sees_every_letter()
        {
            // Letters 1 and 2 were sent by SLI 1, the acting user, and letter 3 by SLI 2. Only the
            // first letter has a WhenSent value.
            site.Db.Execute(@"
INSERT INTO SLI (ID, SLI_ID_Student, SLI_ID_Employee, GivenName, SurName) VALUES (2, NULL, 'laerer2', 'Ulla', 'Other');
INSERT INTO DigitalPostLog (SLI_ID, SenderSLI_ID, Confidential, Status, StatusMessage, SendToMail, WhenSubmitted, WhenSent, Label, Message, DigitalPostStatusMessage, SenderSystem) VALUES
    (11, 1, 0, 1, '', 'anna@home.test', '2026-12-01 09:00:00 +00:00', '2026-12-01 09:05:00 +00:00', 'Absence letter', '<p>Dear Anna</p>', '', 0),
    (12, 1, 0, 0, '', '', '2026-12-02 09:00:00 +00:00', NULL, 'Meeting', '<p>Dear Bo</p>', '', 0),
    (13, 2, 0, 1, '', '', '2026-12-03 09:00:00 +00:00', NULL, 'Other teacher', '<p>Dear Carl</p>', '', 0);");
            var user = Admin();
            // DigitalPostAllowed must be set; otherwise the area sends the user to the front page,
            // as the next test shows.
            user.DigitalPostAllowed = true;
            var controller = site.Controller(new Areas.DigitalPostLog.Controllers.HomeController(), "/DigitalPostLog/Home/Grid_Read", user);

            var rows = Rows<Areas.DigitalPostLog.Providers.DigitalPostLogEntry>(controller.Grid_Read(new DataSourceRequest(), "").GetAwaiter().GetResult());

            Assert.Equal(new[] { "Meeting", "Absence letter" }, rows.Select(r => r.Label));  // the user's own letters, newest first
            // RecipientName joins the recipient's names from SLI and adds the username in
            // parentheses.
            Assert.Equal("Anna Berg (elev1)", rows[1].RecipientName);
            Assert.Equal(ELDANOR.Common.DigitalPost.Status.SentDigitalPost, rows[1].Status);
            Assert.Null(rows[0].WhenSent);

            // Once GlobalAdmin is set, the same user sees all three letters, including the one
            // sent by SLI 2. The controller is built again after the flag is set.
            user.GlobalAdmin = true;
            Assert.Equal(3, Rows<Areas.DigitalPostLog.Providers.DigitalPostLogEntry>(site.Controller(new Areas.DigitalPostLog.Controllers.HomeController(), "/DigitalPostLog/Home/Grid_Read", user)
                .Grid_Read(new DataSourceRequest(), "").GetAwaiter().GetResult()).Count);
            // GetMessage returns the stored HTML as plain content. The test takes ID 2 to be the
            // second inserted letter.
            Assert.Equal("<p>Dear Bo</p>", ((ContentResult)controller.GetMessage(2).GetAwaiter().GetResult()).Content);
        }

        [Fact]
        public void The_digital_post_log_sends_a_user_without_digital_post_to_the_front_page()
        {
            // Admin leaves DigitalPostAllowed false, so both the page and its data read redirect
            // to '/' instead of returning data.
            var controller = site.Controller(new Areas.DigitalPostLog.Controllers.HomeController(), "/DigitalPostLog", Admin());

            Assert.Equal("/", ((RedirectResult)controller.Index()).Url);
            Assert.Equal("/", ((RedirectResult)controller.Grid_Read(new DataSourceRequest(), "").GetAwaiter().GetResult()).Url);
        }

        [Fact]
        public void The_stil_roles_overview_lists_the_persons_with_roles_at_the_institution()
        {
            site.Db.Execute(@"
INSERT INTO UNICAccountSettings (ID, InstitutionNumber) VALUES (1, '101001'), (2, '202002');
INSERT INTO STILInstitutionRoles (UNICAccountSettings_ID, SLI_ID, Role, UserType, ExcludeFromInstitution) VALUES
    (1, 11, 3, 1, 0), (1, 11, 4, 1, 0), (1, 1, 7, 0, 0), (2, 12, 3, 1, 0);");
            // STILAccounts is a static field shared across tests. It is cleared here so a value
            // left by an earlier test is not reused.
            Areas.STILRoles.Providers.AccountProvider.STILAccounts = null;
            var controller = site.Controller(new Areas.STILRoles.Controllers.OverviewController(), "/STILRoles/Overview/Index/1", Admin());

            // Index takes the UNICAccountSettings ID. Institution 1 has roles for SLI 11 (roles 3
            // and 4) and SLI 1, while SLI 12's role belongs to institution 2 and is left out.
            var accounts = (List<Models.STIL.STILAccount>)((ViewResult)controller.Index(1).GetAwaiter().GetResult()).Model;

            Assert.Equal(new[] { "laerer1", "elev1" }, accounts.Select(a => a.UserName));
            // elev1's two role rows at the institution are merged into one STILinstitution entry
            // that holds both roles.
            Assert.Equal(new[] { 3, 4 }, accounts[1].STILinstitution.Single().Roles);
            Assert.Equal(1, controller.ViewBag.UNICAccountSettings_ID);
        }

        [Fact]
        public void The_stil_roles_account_search_lists_the_students_and_employees_found_and_refuses_a_user_without_stil_groups()
        {
            // the institution's administrators are the members of its group; the users log in through the log-in page
            site.Db.Execute("INSERT INTO UNICAccountSettings (ID, InstitutionNumber, STILADGroup) VALUES (1, '101001', 'STIL-Admins');");
            site.Db.LoadSite().AbsenceLicense = true;
            // Searches for 'er' and returns the view's model list. Each call builds a new
            // controller for the given logged-in user.
            var search = new Func<UserVariables, List<Models.STIL.STILAccount>>(u =>
                (List<Models.STIL.STILAccount>)((ViewResult)site.Controller(new Areas.STILRoles.Controllers.AccountsController(), "/STILRoles/Accounts", u).Index("er").GetAwaiter().GetResult()).Model);

            Assert.Empty(search(site.Db.LogIn("laerer1")));  // no STIL groups: nothing is searched

            // Logging in with the institution's group name makes the user a member, so the search
            // runs and finds one student and one employee.
            var accounts = search(site.Db.LogIn("laerer1", "STIL-Admins"));
            Assert.Equal(new[] { "Anna Berg", "Tina Teacher" }, accounts.Select(a => a.FirstName + " " + a.LastName));
            Assert.Equal(new[] { (int)ELDANOR.Common.UserTypes.Student, (int)ELDANOR.Common.UserTypes.Employee }, accounts.Select(a => (int)a.UserType));
        }

        [Fact]
        public void The_web_rights_pages_list_the_access_groups_and_custom_groups_and_count_them()
        {
            // Each group table gets two rows, so each list shows two names and each ViewBag count
            // is 2.
            site.Db.Execute(@"
INSERT INTO UMSWebRightsAccessGroups (Name, Description) VALUES ('Office', 'The office staff'), ('Teachers', 'All teachers');
INSERT INTO UMSWebRightsCustomGroups (Name, Description) VALUES ('Counsellors', 'Student counsellors'), ('IT', 'The IT department');");

            var groups = (List<Areas.WebRights.Providers.AccessGroup>)((ViewResult)site.Controller(new Areas.WebRights.Controllers.AccessGroupsController(), "/WebRights/AccessGroups", Admin()).Index()).Model;
            var customGroups = (List<Areas.WebRights.Providers.CustomGroup>)((ViewResult)site.Controller(new Areas.WebRights.Controllers.CustomGroupsController(), "/WebRights/CustomGroups", Admin()).Index()).Model;
            var home = site.Controller(new Areas.WebRights.Controllers.HomeController(), "/WebRights", Admin());
            // Index is called only for the counts it puts in ViewBag; its result is not used.
            home.Index();

            Assert.Equal(new[] { "Office", "Teachers" }, groups.Select(g => g.Name));
            Assert.Equal(new[] { "Counsellors", "IT" }, customGroups.Select(g => g.Name));
            Assert.Equal(2, home.ViewBag.AccessGroupsCount);
            Assert.Equal(2, home.ViewBag.CustomGroupsCount);
        }
    }
}
