/*
 * Calls the app's absence controller through AppRequests, which sets up a site with the given
 * licences, using the token from logging in as elev1. Each test adds what its endpoint reads.
 * These are absence settings and a registered lesson for the absence figures, SMS keywords for
 * calling in sick, a display code for checking in, and a first absence for the overlap check. Some
 * tests replace the app with one holding other licences, disposing the first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Licenses;
using FenvoRo.Controllers;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The app's absence API (api/Absence/...) with the token of the app's log-in: a student's own absence of a registered
    // lesson, the app versions and the licence it is refused without, calling in sick by the absence SMS keywords, and
    // a future absence that overlaps another.
    [Collection("Global_asax")]
    public class AbsenceApiTests : IDisposable
    {
        /// <summary>
        /// Reassigned by tests that need other licences; Dispose releases whichever instance is
        /// current.
        /// </summary>
        private AppRequests app = new AppRequests(LicenseTypes.App, LicenseTypes.PublishToAppAbsence);

        public void Dispose() => app.Dispose();

        /// <summary>
        /// Missing content reads as an empty string.
        /// </summary>
        private static string Text(HttpResponseMessage response) => response.Content?.ReadAsStringAsync().Result ?? "";

        /// <summary>
        /// Base64url without padding: '+' and '/' become '-' and '_' and trailing '=' are cut, so
        /// "da-DK", five bytes, encodes to eight characters with one '=' and ends as seven.
        /// </summary>
        private static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Logs in as elev1 and returns the Token field of the JSON answer.
        /// </summary>
        private string LogIn() => (string)JObject.Parse(Text(app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
            "{\"Username\":\"elev1\",\"Password\":\"secret1\",\"DeviceId\":\"d\",\"DeviceName\":\"Phone\",\"PhoneType\":1}")))["Token"];

        /// <summary>
        /// The language goes base64url-encoded as the argument and the app version in the Version
        /// header, which the old-version test sets to 1.
        /// </summary>
        private HttpResponseMessage UserAbsence(string token, string version) =>
            app.Call(new AbsenceController(), HttpMethod.Get, "/api/Absence/GetUserAbsence", c => c.GetUserAbsence(Base64Url("da-DK")), token,
                headers: new Dictionary<string, string> { ["Version"] = version });

        [Fact]
        public void A_student_reads_his_own_absence_of_a_registered_lesson_through_the_app()
        {
            // Settings row 1 is linked to template 1 through Absence_ID.
            app.Db.Execute(@"
INSERT INTO AbsenceSettings (ID, AllowStudentsReason, TooLate, ShowPercentOnStudentStat, UseCutoffDay, CutoffDayOfMonth, DaysBack,
    StudentReasonDaysBack, UseCards, ShowCourse, ShowActivity, ShowGrades, TimeIntervalForCalculation, ViewAccessDaysBack, ViewAccessDaysForward)
VALUES (1, 1, 10, 1, 0, 0, 7, 7, 0, 1, 1, 0, 4, 0, 0);
INSERT INTO ConfigurationTable (Number, Template, Absence_ID) VALUES (1, 'HF', 1);");
            // A lesson from 08:00 to 08:45 yesterday, which gives the 45 total minutes asserted
            // below.
            var start = DateTime.Today.AddDays(-1).AddHours(8).ToString("yyyy-MM-dd HH:mm:ss");
            var end = DateTime.Today.AddDays(-1).AddHours(8).AddMinutes(45).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var table in new[] { "Absence_TimeTableNewEntries", "Absence_Stat_TimeTableNewEntries" })
            {
                app.Db.Execute("INSERT INTO " + table + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, Teacher, RealStartDate, RealEndDate, RealStartDateTime, verified, Activity, Course) VALUES ('B-1', 3, 'Dansk', 'laerer1', '"
                    + start + "', '" + end + "', '" + start + "', 1, '1a', 'Dansk')");
                // The student table name is made by replacing the suffix, so
                // Absence_Stat_TimeTableNewEntries gives Absence_Stat_TimeTable_Students.
                app.Db.Execute("INSERT INTO " + table.Replace("TimeTableNewEntries", "TimeTable_Students") + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, Activity) VALUES ('B-1', 3, 11, '1a')");
            }
            app.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate, ActivityType = 'Hold'");
            // Opens its own connection to the test database file for the registration call.
            using (var conn = new SqlConnection("Data Source=" + app.Db.File))
            {
                conn.Open();
                var block = new TimetableBlock { TimeTableID = "B-1", AdminServerID = 3, TimeTableBlockRealDate = DateTime.Today.AddDays(-1).AddHours(8) };
                // Student 11, elev1, is registered absent, so his present minutes stay 0.
                block.AbsenceRegistrations.Add(new AbsenceRegistration { SLI_ID = 11, Status = (int)AbsenceCodes.IllegalAbsence });
                Registration.UpdateUsersAbsence(conn, "laerer1", new List<TimetableBlock> { block }).GetAwaiter().GetResult();
            }

            var response = UserAbsence(LogIn(), "2");
            var answer = JObject.Parse(Text(response));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(45, (int)answer["StudentAbsence"]["TotalMinutes"]);
            Assert.Equal(0, (int)answer["StudentAbsence"]["Present"]);
            Assert.Equal("Dansk", (string)answer["StudentAbsencePrCourse"][0]["course"]);
        }

        [Fact]
        public void An_old_app_version_and_a_site_without_the_absence_licence_are_refused()
        {
            var token = LogIn();
            var old = UserAbsence(token, "1");
            // Version 1 is answered with BadRequest and a 'not supported' text.
            Assert.Equal(HttpStatusCode.BadRequest, old.StatusCode);
            Assert.Contains("not supported", Text(old));

            app.Dispose();
            // A site with only the App licence refuses the same call with Forbidden.
            app = new AppRequests(LicenseTypes.App);
            Assert.Equal(HttpStatusCode.Forbidden, UserAbsence(LogIn(), "2").StatusCode);
        }

        [Fact]
        public void Calling_in_sick_runs_the_sick_keyword_with_the_reason_and_is_refused_without_keywords()
        {
            var token = LogIn();
            // The body is sent base64url-encoded; AbsenceType 0 matches the SYG keyword inserted
            // below.
            Func<HttpResponseMessage> callIn = () => app.Call(new AbsenceController(), HttpMethod.Post, "/api/Absence/StudentCallInSick", c => c.StudentCallInSick(), token,
                Base64Url("{\"AbsenceType\":0,\"AbsenceReason\":\"fever\"}"), new Dictionary<string, string> { ["Version"] = "2" });

            // With no keyword rows the call is refused.
            var refused = callIn();
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("No keywords found", Text(refused));

            app.Db.Execute("INSERT INTO AbsenceSMSSettings (Keyword, AbsenceType, Employee) VALUES ('SYG', 0, 0), ('RASK', 1, 0)");
            var called = callIn();
            Assert.Equal(HttpStatusCode.OK, called.StatusCode);
            Assert.Contains("Absence registered", Text(called));
            // The reason is stored as a future absence for elev1.
            Assert.Equal(1, app.Db.Count("SELECT COUNT(*) FROM Absence_FutureStudentAbsence WHERE SLI_ID = 11 AND Reason = 'fever'"));
        }

        [Fact]
        public void A_student_checks_in_with_the_campus_displays_code_and_out_again()
        {
            app.Dispose();
            // This site also holds the timetable licence.
            app = new AppRequests(LicenseTypes.App, LicenseTypes.AccessToAppTimetable);
            var token = LogIn();
            Func<bool> checkedIn = () => (bool)JToken.Parse(Text(app.Call(new AbsenceController(), HttpMethod.Get, "/api/Absence/GetCheckInStatus", c => c.GetCheckInStatus(), token)));
            Global_asax.QrCrypto.AddCode("4711").GetAwaiter().GetResult(); // the manual code the campus display shows

            var checkIn = app.Call(new AbsenceController(), HttpMethod.Post, "/api/Absence/CheckInManual", c => c.CheckInManual("4711"), token);
            Assert.Equal(HttpStatusCode.OK, checkIn.StatusCode);
            Assert.True(checkedIn());

            var checkOut = app.Call(new AbsenceController(), HttpMethod.Post, "/api/Absence/CheckOut", c => c.CheckOut(), token);
            Assert.Equal(HttpStatusCode.OK, checkOut.StatusCode);
            Assert.False(checkedIn());
            // Both the check-in and the check-out are logged as calculated card rows.
            Assert.Equal(2, app.Db.Count("SELECT COUNT(*) FROM Absence_CardLog WHERE SLI_ID = 11 AND isCalculated = 1"));
        }

        [Fact]
        public void A_future_absence_overlapping_another_is_refused()
        {
            var token = LogIn();
            Func<string, HttpResponseMessage> create = from => app.Call(new AbsenceController(), HttpMethod.Post, "/api/Absence/CreateFutureStudentAbsence",
                c => c.CreateFutureStudentAbsence(new ELDANOR.Data.Models.Absence.FutureStudentReason
                {
                    StartDateTime = DateTime.Parse(from), EndDateTime = DateTime.Parse(from).AddHours(4), Reason = "dentist"
                }), token);
            // Three days ahead, so both absences lie in the future.
            var day = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd ");

            Assert.Equal(HttpStatusCode.OK, create(day + "08:00").StatusCode);
            // 08:00–12:00 is made; 10:00–14:00 overlaps it and is refused, leaving one row.
            Assert.Equal(HttpStatusCode.BadRequest, create(day + "10:00").StatusCode);
            Assert.Equal(1, app.Db.Count("SELECT COUNT(*) FROM Absence_FutureStudentAbsence WHERE SLI_ID = 11"));
        }
    }
}
