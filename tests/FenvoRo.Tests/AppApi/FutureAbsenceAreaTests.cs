/*
 * Drives the future absence area's HomeController in process. The constructor seeds three
 * students: elev1 and elev3 in department D1 under 'HF', and elev2 in D2 under 'STX'. It also
 * seeds three future absences, two five days ahead and one forty days ahead. Read calls Grid_Read
 * for the period from today to ten days ahead, so the forty-day absence never shows. Admin builds
 * the acting user with or without search restrictions, and Home gives each action a new controller
 * carrying that user in its session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ELDANOR.Data.Models;
using FenvoRo.Areas.FutureAbsence.Controllers;
using FenvoRo.Areas.FutureAbsence.Providers;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The future absence area (/FutureAbsence/Home): the future absences the students registered, for the students the
    // administrator may see; deleted softly and restored, given a note and a status; refused for others.
    [Collection("Global_asax")]
    public class FutureAbsenceAreaTests : IDisposable
    {
        private readonly AreaRequests site = new AreaRequests(new WebSettings { HostHeaderName = "ums.school.test", AbsenceLicense = true });
        /// <summary>
        /// Five days ahead keeps the first two absences inside Read's ten-day window whatever day
        /// the test runs. Being static, the value is computed once and shared by every test in the
        /// class.
        /// </summary>
        private static readonly string Day = DateTime.Today.AddDays(5).ToString("yyyy-MM-dd");

        public FutureAbsenceAreaTests()
        {
            site.Db.Execute(@"
INSERT INTO SLI (ID, SLI_ID_Student, SLI_ID_Employee, GivenName, SurName) VALUES (11, 'elev1', NULL, 'Anna', 'Berg'), (12, 'elev2', NULL, 'Bo', 'Dahl'), (13, 'elev3', NULL, 'Carl', 'Eng');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, UserTypes_ID, TemplateNumber, Skolekode, DepartmentCode, Department, Internship_CategoryCode) VALUES
    (11, 'elev1', 'SCHOOL', 1, 1, '101', 'D1', 'North', 'K1'), (12, 'elev2', 'SCHOOL', 1, 2, '102', 'D2', 'South', 'K2'), (13, 'elev3', 'SCHOOL', 1, 1, '101', 'D1', 'North', 'K1');
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF'), (2, 'STX');
INSERT INTO Absence_FutureStudentAbsence (ID, SLI_ID, StartDateTime, EndDateTime, Reason) VALUES
    (1, 11, '" + Day + @" 08:00:00', '" + Day + @" 12:00:00', 'Dentist'),
    (2, 12, '" + Day + @" 10:00:00', '" + Day + @" 14:00:00', 'Driving test'),
    (3, 13, '" + DateTime.Today.AddDays(40).ToString("yyyy-MM-dd") + @" 08:00:00', '" + DateTime.Today.AddDays(41).ToString("yyyy-MM-dd") + @" 16:00:00', 'Trip');");
        }

        public void Dispose() => site.Dispose();

        private static UserVariables Admin(bool ignoreRestrictions = true)
        {
            var user = AreaRequests.User("laerer1", 1);
            user.AbsenceAdminGroup = true;
            user.AbsenceIgnoreSearchRestrictionsGroup = ignoreRestrictions;
            // A restricted user's access covers only template 'HF', which holds elev1 and elev3.
            user.SearchAccessGroupsSQL = ignoreRestrictions ? "" : "And ConfigurationTable.Template = 'HF'";
            return user;
        }

        private HomeController Home(UserVariables user) => site.Controller(new HomeController(), "/FutureAbsence/Home/Grid_Read", user);

        /// <summary>
        /// The period runs from today to ten days ahead. By default deleted rows are hidden and no
        /// department filter is applied.
        /// </summary>
        private List<FutureAbsenceEntry> Read(UserVariables user, bool showDeleted = false, string department = "") =>
            ((DataSourceResult)((JsonResult)Home(user).Grid_Read(new DataSourceRequest(), showDeleted, DateTime.Today, DateTime.Today.AddDays(10), department).GetAwaiter().GetResult()).Data)
                .Data.Cast<FutureAbsenceEntry>().ToList();

        [Fact]
        public void The_grid_lists_the_future_absences_in_the_period()
        {
            var rows = Read(Admin());
            Assert.Equal(new[] { "Anna Berg", "Bo Dahl" }, rows.Select(r => r.Name));
            Assert.Equal("Dentist", rows[0].Reason);
            // An absence with no admin status set reads as 'Pending'.
            Assert.Equal("Pending", rows[0].AdminStatusName);
            // D1 holds elev1 and elev3, but elev3's absence lies outside the period, which leaves
            // one row.
            Assert.Equal(new[] { "Anna Berg" }, Read(Admin(), department: "D1").Select(r => r.Name));
            // a user whose search access covers the template HF only sees its students
            Assert.Equal(new[] { "Anna Berg" }, Read(Admin(false)).Select(r => r.Name));
        }

        [Fact]
        public void A_deleted_absence_leaves_the_list_until_restored_and_the_note_and_status_are_kept()
        {
            // SoftDelete takes the absence ID and the student's SLI_ID. Its JSON answer is an
            // anonymous object, so 'result' is read by reflection.
            object answer = ((JsonResult)Home(Admin()).SoftDelete(2, 12).GetAwaiter().GetResult()).Data;
            Assert.True((bool)answer.GetType().GetProperty("result").GetValue(answer));
            Assert.Equal(new[] { "Anna Berg" }, Read(Admin()).Select(r => r.Name));
            // With showDeleted set, the row comes back flagged Deleted instead of being left out.
            Assert.True(Read(Admin(), showDeleted: true).Single(r => r.ID == 2).Deleted);

            Home(Admin()).Restore(2, 12).GetAwaiter().GetResult();
            // After the restore, UpdateAdminFields stores the note and the status; the status is
            // passed as the enum's int value.
            Home(Admin()).UpdateAdminFields(2, 12, "Papers seen", (int)FutureAbsenceAdminStatus.Approved).GetAwaiter().GetResult();
            var row = Read(Admin()).Single(r => r.ID == 2);
            Assert.Equal("Papers seen", row.AdminNote);
            Assert.Equal("Approved", row.AdminStatusName);
        }

        [Fact]
        public void Changes_are_refused_outside_the_admin_group_the_search_access_an_unknown_status_or_a_wrong_student()
        {
            var notAdmin = Admin();
            notAdmin.AbsenceAdminGroup = false;
            // Without the absence admin flag, the soft delete is forbidden.
            Assert.Equal((int)HttpStatusCode.Forbidden, ((HttpStatusCodeResult)Home(notAdmin).SoftDelete(1, 11).GetAwaiter().GetResult()).StatusCode);
            // Absence 2 belongs to elev2 under 'STX', which is outside the restricted user's
            // search access.
            Assert.Equal((int)HttpStatusCode.Forbidden, ((HttpStatusCodeResult)Home(Admin(false)).SoftDelete(2, 12).GetAwaiter().GetResult()).StatusCode);
            // Status 9 is refused as an unknown status.
            Assert.Equal((int)HttpStatusCode.Forbidden, ((HttpStatusCodeResult)Home(Admin()).UpdateAdminFields(1, 11, "x", 9).GetAwaiter().GetResult()).StatusCode);
            // Absence 1 belongs to SLI 11, so pairing it with SLI 12 is refused.
            Assert.Equal((int)HttpStatusCode.Forbidden, ((HttpStatusCodeResult)Home(Admin()).SoftDelete(1, 12).GetAwaiter().GetResult()).StatusCode);
            // None of the refused calls changed any row: both absences in the period still have no
            // note.
            Assert.Equal(2, Read(Admin()).Count(r => r.AdminNote == null));
        }
    }
}
