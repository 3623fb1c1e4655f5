/*
 * Tests the static AbsenceAdminProvider against a seeded database. The constructor adds three
 * students on two templates and departments, an SMS for student 11, and an administrator's absent
 * notice for student 12 that runs from the day before Day to the day after. The provider calls
 * take no user, so each test first calls As to install a controller for a chosen administrator;
 * the calls that follow act for that user. Admin builds that user either without search
 * restrictions or limited to template HF. The tests then check listings, notice create and modify,
 * deletes, and the error codes returned when a request is refused.
 */
using System;
using System.Linq;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Areas.AbsenceAdmin.Providers;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The absence administration's provider (AbsenceAdmin area): the students with absence SMS or absent notices in a period,
    // one student's SMS and notices, absent notices made and changed, refusals outside the administrator's reach; its texts
    // as the absence apps ask for them by number (ControllerExtensions.SetLanguage).
    [Collection("Global_asax")]
    public class AbsenceAdminProviderTests : IDisposable
    {
        /// <summary>
        /// The site answers for this host header with the absence licence on.
        /// </summary>
        private readonly AreaRequests site = new AreaRequests(new WebSettings { HostHeaderName = "ums.school.test", AbsenceLicense = true });
        /// <summary>
        /// Day is two days before today; the seeded SMS and notice both fall on it.
        /// </summary>
        private static readonly DateTime Day = DateTime.Today.AddDays(-2);

        public AbsenceAdminProviderTests()
        {
            // elev1 and elev3 are template 1 (HF), department D1; elev2 is template 2 (STX),
            // department D2. The notice's WhenCreated and LastUpdated carry an explicit +00:00
            // offset.
            site.Db.Execute(@"
INSERT INTO SLI (ID, SLI_ID_Student, SLI_ID_Employee, GivenName, SurName) VALUES (11, 'elev1', NULL, 'Anna', 'Berg'), (12, 'elev2', NULL, 'Bo', 'Dahl'), (13, 'elev3', NULL, 'Carl', 'Eng');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, UserTypes_ID, TemplateNumber, Skolekode, DepartmentCode, Department, Internship_CategoryCode) VALUES
    (11, 'elev1', 'SCHOOL', 1, 1, '101', 'D1', 'North', 'K1'), (12, 'elev2', 'SCHOOL', 1, 2, '102', 'D2', 'South', 'K2'), (13, 'elev3', 'SCHOOL', 1, 1, '101', 'D1', 'North', 'K1');
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF'), (2, 'STX');
INSERT INTO Absence_SMS (SLI_ID, message, keyword, receivetimestamp, validtimestamp) VALUES (11, 'syg i dag', 'syg', '" + At(Day, 7) + "', '" + At(Day, 7) + @"');
INSERT INTO Absence_AdminAbsentNotices (SLI_ID, Message, StartDate, EndDate, AbsenceStatus, createdBy, WhenCreated, UpdatedBy, LastUpdated, OverwriteManual, OverwriteAutomatic, OverwriteStudentReason) VALUES
    (12, 'Internship', '" + At(Day.AddDays(-1), 0) + "', '" + At(Day.AddDays(1), 0) + "', 1, '1', '" + At(Day, 0) + " +00:00', '1', '" + At(Day, 0) + " +00:00', 0, 0, 0);");
        }

        /// <summary>
        /// Formats a day plus an hour as a SQL date-time literal; hour 7 gives the day's date
        /// followed by 07:00:00.
        /// </summary>
        private static string At(DateTime day, int hour) => day.AddHours(hour).ToString("yyyy-MM-dd HH:mm:ss");

        public void Dispose() => site.Dispose();

        /// <summary>
        /// The user gets ID 1, which later shows up as the createdBy of notices this user makes.
        /// </summary>
        private static UserVariables Admin(bool ignoreRestrictions = true)
        {
            var user = AreaRequests.User("laerer1", 1);
            user.AbsenceAdminGroup = true;
            user.AbsenceIgnoreSearchRestrictionsGroup = ignoreRestrictions;
            // With restrictions, the SQL fragment limits searches to template HF, which leaves out
            // student 12 (elev2, STX).
            user.SearchAccessGroupsSQL = ignoreRestrictions ? "" : "And ConfigurationTable.Template = 'HF'";
            user.LanguageID = LanguageTypes.da_DK;
            return user;
        }

        /// <summary>
        /// The controller context stays in place until the next As, so every provider call in
        /// between acts for this user.
        /// </summary>
        private void As(UserVariables user) => site.Controller(new Areas.AbsenceWarningLog.Controllers.HomeController(), "/AbsenceAdmin/Home", user);

        [Fact]
        public void The_students_with_absence_sms_or_absent_notices_in_the_period_are_listed_with_their_sms()
        {
            As(Admin());
            var persons = AbsenceAdminProvider.LoadPersons(Day, Day, "", "").GetAwaiter().GetResult();
            // elev3 has neither an SMS nor a notice, so only students 11 and 12 are listed; the
            // names are sorted because the row order is not checked.
            Assert.Equal(new[] { "Anna Berg", "Bo Dahl" }, persons.Select(p => p.Fullname).OrderBy(x => x));
            // Filtering on department D1 leaves elev1; elev3 is also in D1 but has nothing in the
            // period.
            Assert.Equal(new[] { "elev1" }, AbsenceAdminProvider.LoadPersons(Day, Day, "D1", "").GetAwaiter().GetResult().Select(p => p.Username));

            var anna = AbsenceAdminProvider.LoadPerson(Day, Day, 11, AbsenceAdminProvider.InfoType.SMS).GetAwaiter().GetResult();
            Assert.Equal("elev1", anna.UserName);
            Assert.Equal("syg i dag", Assert.Single(anna.TextMessages).SmsMessage);
            var bo = AbsenceAdminProvider.LoadPerson(Day, Day, 12, AbsenceAdminProvider.InfoType.AbsentNotices).GetAwaiter().GetResult();
            Assert.Equal("Internship", Assert.Single(bo.AdminAbsentNotices).Message);
        }

        [Fact]
        public void An_absent_notice_is_made_and_changed_but_one_overlapping_another_or_ending_before_it_starts_is_refused()
        {
            As(Admin());
            var notice = new AdminAbsentNotice { SLI_ID = 11, Message = "Sports day", StartDate = Day.AddDays(10), EndDate = Day.AddDays(11), AbsenceStatus = AbsenceCodes.ApprovedAbsence };
            AbsenceAdminProvider.CreateModifyAbsenctNotice(notice).GetAwaiter().GetResult();
            // Reads back the new notice with a one-day period on its start day.
            var made = AbsenceAdminProvider.LoadPerson(Day.AddDays(10), Day.AddDays(10), 11, AbsenceAdminProvider.InfoType.AbsentNotices).GetAwaiter().GetResult().AdminAbsentNotices.Single();
            Assert.Equal("1", made.createdBy);

            made.Message = "Sports days";
            // The loaded dates are turned back to local time before the notice is saved again,
            // matching the kind of dates given when it was made.
            made.StartDate = made.StartDate.ToLocalTime();
            made.EndDate = made.EndDate.ToLocalTime();
            AbsenceAdminProvider.CreateModifyAbsenctNotice(made).GetAwaiter().GetResult();
            Assert.Equal("Sports days", AbsenceAdminProvider.Edit((int)made.ID).GetAwaiter().GetResult().Message);

            var overlapping = new AdminAbsentNotice { SLI_ID = 11, Message = "Other", StartDate = Day.AddDays(11), EndDate = Day.AddDays(12) };
            // This notice starts on the day the first one ends, so it overlaps and is refused with
            // TaskAlreadyExists.
            Assert.Equal(UMSExceptionCode.TaskAlreadyExists, Assert.Throws<UMSException>(() => AbsenceAdminProvider.CreateModifyAbsenctNotice(overlapping).GetAwaiter().GetResult()).ExceptionCode);
            var backwards = new AdminAbsentNotice { SLI_ID = 11, Message = "Other", StartDate = Day.AddDays(20), EndDate = Day.AddDays(19) };
            // The end is a day before the start, which gives CantBeZeroOrLower.
            Assert.Equal(UMSExceptionCode.CantBeZeroOrLower, Assert.Throws<UMSException>(() => AbsenceAdminProvider.CreateModifyAbsenctNotice(backwards).GetAwaiter().GetResult()).ExceptionCode);
        }

        [Fact]
        public void A_student_outside_the_administrators_search_access_is_refused_and_a_notice_deleted_once()
        {
            As(Admin(false));
            // Student 12 is STX and falls outside the HF restriction, so loading is refused. The
            // refused delete of a reason throws a plain Exception with message "Unauthorized".
            Assert.Equal(UMSExceptionCode.NotAllowedToPerfom, Assert.Throws<UMSException>(() => AbsenceAdminProvider.LoadPerson(Day, Day, 12, AbsenceAdminProvider.InfoType.AbsentNotices).GetAwaiter().GetResult()).ExceptionCode);
            Assert.Equal("Unauthorized", Assert.Throws<Exception>(() => AbsenceAdminProvider.DeleteReason(Day, Day, 12, 0).GetAwaiter().GetResult()).Message);

            As(Admin());
            // Deletes the seeded notice, which the test takes to have ID 1 as the table's first
            // and only row.
            AbsenceAdminProvider.Delete(1).GetAwaiter().GetResult();
            Assert.Equal(0, site.Db.Count("SELECT COUNT(*) FROM Absence_AdminAbsentNotices"));
            // Deleting the same ID again, after the row is gone, throws "Unauthorized".
            Assert.Equal("Unauthorized", Assert.Throws<Exception>(() => AbsenceAdminProvider.Delete(1).GetAwaiter().GetResult()).Message);
        }

        [Fact]
        public void An_administrator_with_search_restrictions_deletes_his_students_sms_and_notice_and_they_are_no_longer_listed()
        {
            As(Admin(false));
            // Student 11 is HF, so the restricted administrator may give the notice and delete
            // both items below.
            AbsenceAdminProvider.CreateModifyAbsenctNotice(new AdminAbsentNotice { SLI_ID = 11, Message = "Sports day", StartDate = Day, EndDate = Day, AbsenceStatus = AbsenceCodes.ApprovedAbsence }).GetAwaiter().GetResult();
            var anna = AbsenceAdminProvider.LoadPerson(Day, Day, 11, AbsenceAdminProvider.InfoType.SMS).GetAwaiter().GetResult();

            AbsenceAdminProvider.DeleteSMS((int)Assert.Single(anna.TextMessages).ID).GetAwaiter().GetResult();
            AbsenceAdminProvider.Delete((int)AbsenceAdminProvider.LoadPerson(Day, Day, 11, AbsenceAdminProvider.InfoType.AbsentNotices).GetAwaiter().GetResult().AdminAbsentNotices.Single().ID).GetAwaiter().GetResult();

            Assert.Empty(AbsenceAdminProvider.LoadPerson(Day, Day, 11, AbsenceAdminProvider.InfoType.SMS).GetAwaiter().GetResult().TextMessages);
            Assert.Empty(AbsenceAdminProvider.LoadPerson(Day, Day, 11, AbsenceAdminProvider.InfoType.AbsentNotices).GetAwaiter().GetResult().AdminAbsentNotices);
            // With the SMS and the notice gone, student 11 has nothing in the period and drops out
            // of the listing.
            Assert.DoesNotContain("Anna Berg", AbsenceAdminProvider.LoadPersons(Day, Day, "", "").GetAwaiter().GetResult().Select(p => p.Fullname));
        }

        [Fact]
        public void The_absence_apps_get_the_administrations_texts_in_the_users_language()
        {
            As(Admin());
            // SetLanguage maps the numeric text ID to the text in the current user's language:
            // Danish here, English after the switch.
            Assert.Equal("Gyldigheds dato", ((int)ObjectController.AbsentNoticesGridSMSValidtimestamp).SetLanguage());
            var english = Admin();
            english.LanguageID = LanguageTypes.en;
            As(english);
            Assert.Equal("Valid date", ((int)ObjectController.AbsentNoticesGridSMSValidtimestamp).SetLanguage());
        }
    }
}
