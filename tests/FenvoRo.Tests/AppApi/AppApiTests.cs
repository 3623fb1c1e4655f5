/*
 * Tests the mobile app's API controllers in process through AppRequests.Call, which runs one
 * action for a given method and path, with an optional token and body, and returns its
 * HttpResponseMessage. Most tests seed tables, log in through LoginController to get a token, call
 * an endpoint with it, and check the JSON or status code. Licence checks are tested by removing
 * entries from Global_asax.WebSiteSettings[0].LicenseManager. That setting is global state, which
 * is why the class is in the shared collection. The parking test talks to a local
 * ParkingService.Service on a free port. The event-log test swaps an environment variable and
 * Global_asax.objEventLog and puts both back in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using ELDANOR.Licenses;
using FenvoRo.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The mobile app's API driven in process through its controllers: the log-in gives a token, and each controller answers
    // the token's user with the user's items; the licence a controller checks is refused on a site without it.
    [Collection("Global_asax")]
    public class AppApiTests : IDisposable
    {
        /// <summary>
        /// The licences the default site holds. AppRequests built without arguments holds none,
        /// which the refused log-in test relies on.
        /// </summary>
        private static readonly LicenseTypes[] Licensed = { LicenseTypes.App, LicenseTypes.WebAccessGrades, LicenseTypes.ModuleHomework, LicenseTypes.UMSAcademic };
        /// <summary>
        /// Not readonly, because one test disposes this site and replaces it with an unlicensed
        /// one.
        /// </summary>
        private AppRequests app = new AppRequests(Licensed);

        public void Dispose() => app.Dispose();

        /// <summary>
        /// Blocks on the read and gives an empty string when the response has no content.
        /// </summary>
        private static string Text(HttpResponseMessage response) => response.Content?.ReadAsStringAsync().Result ?? "";

        private string LogIn(string username, string password, string deviceId = "device-1")
        {
            // The JSON body is built by string concatenation from the arguments, with PhoneType 1.
            var response = app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
                "{\"Username\":\"" + username + "\",\"Password\":\"" + password + "\",\"DeviceId\":\"" + deviceId + "\",\"DeviceName\":\"Phone\",\"PhoneType\":1}");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The log-in must succeed before a test goes on; the Token field of the answer is
            // returned.
            return (string)JObject.Parse(Text(response))["Token"];
        }

        [Fact]
        public void The_app_logs_in_with_the_password_and_gets_a_token_stored_for_its_device_with_its_settings()
        {
            // Three menus: one with no licence, one needing the grades licence (held), and one
            // needing the parking licence (not held). Push settings are added for customer 0.
            app.Db.Execute("INSERT INTO AppMenus (Name, SortOrder, LicenseType) VALUES ('News', 1, NULL), ('Grades', 2, " + (int)LicenseTypes.WebAccessGrades + "), ('Parking', 3, " + (int)LicenseTypes.CityParking + ");"
                + "INSERT INTO AppPushSettings (CustomerID, HubName, HubConnectionString) VALUES (0, 'ums-hub', 'Endpoint=sb://127.0.0.1/;SharedAccessKeyName=Listen;SharedAccessKey=x');");
            var response = app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
                "{\"Username\":\"elev1\",\"Password\":\"secret1\",\"DeviceId\":\"device-1\",\"DeviceName\":\"Phone\",\"PhoneType\":1}");
            var answer = JObject.Parse(Text(response));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The token has three dot-separated parts, the shape of a JSON Web Token.
            Assert.Equal(3, ((string)answer["Token"]).Split('.').Length);
            Assert.Equal("elev1", (string)answer["AppSettings"]["UserVariables"]["UserName"]);
            Assert.Equal("Anna", (string)answer["AppSettings"]["UserVariables"]["FirstName"]);
            Assert.Equal(new[] { "News", "Grades" }, answer["AppSettings"]["AppMenuListOrder"].Select(m => (string)m["Name"]));  // the parking menu's licence is not held
            // the notification hub the app registers with, and its tags: the user's own and the customer's broadcast
            Assert.Equal("ums-hub", (string)answer["AppSettings"]["PushSettings"]["HubName"]);
            // Each tag starts with the customer ID 0; the user tag adds "user" and the user name.
            Assert.Equal(new[] { "0#user#elev1", "0#broadcast" }, answer["AppSettings"]["PushSettings"]["Tags"].Select(t => (string)t));
            // Exactly one stored token row for this user and device, with PhoneType 1 saved as
            // DeviceType.
            Assert.Equal(1, app.Db.Count("SELECT COUNT(*) FROM AppTokens WHERE UserName = 'elev1' AND DeviceId = 'device-1' AND DeviceType = 1"));
        }

        [Fact]
        public void A_wrong_password_and_a_site_without_the_app_licence_are_refused()
        {
            var wrong = app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
                "{\"Username\":\"elev1\",\"Password\":\"nope\",\"DeviceId\":\"d\",\"DeviceName\":\"Phone\",\"PhoneType\":1}");
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);

            // Dispose the licensed site first, then build one without any licences.
            app.Dispose();
            app = new AppRequests();
            var unlicensed = app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
                "{\"Username\":\"elev1\",\"Password\":\"secret1\",\"DeviceId\":\"d\",\"DeviceName\":\"Phone\",\"PhoneType\":1}");
            Assert.Equal(HttpStatusCode.Unauthorized, unlicensed.StatusCode);
            // A refused log-in stores no token.
            Assert.Equal(0, app.Db.Count("SELECT COUNT(*) FROM AppTokens"));
        }

        [Fact]
        public void A_call_without_a_token_with_a_forged_one_or_after_log_out_is_refused()
        {
            string token = LogIn("elev1", "secret1");
            // Returns only the status code; a null argument makes the call without a token.
            Func<string, HttpStatusCode> news = t => app.Call(new NewsController(), HttpMethod.Get, "/api/News/GetNewsFeed", c => c.GetNewsFeed(), t).StatusCode;

            Assert.Equal(HttpStatusCode.OK, news(token));
            Assert.Equal(HttpStatusCode.Unauthorized, news(null));
            // Keeps the header and payload and replaces everything after the last dot with "AAAA",
            // so only the signature is wrong.
            Assert.Equal(HttpStatusCode.Unauthorized, news(token.Substring(0, token.LastIndexOf('.') + 1) + "AAAA"));

            // the log-out deletes the device's token (its forms sign-out reads the hosted site's configuration, which a call in process lacks)
            app.Call(new LoginController(), HttpMethod.Post, "/api/Login/DeleteToken", c => c.DeleteToken(), token);
            Assert.Equal(0, app.Db.Count("SELECT COUNT(*) FROM AppTokens WHERE UserName = 'elev1'"));
            // The token is still correctly signed, yet it is refused once its stored row is gone.
            Assert.Equal(HttpStatusCode.Unauthorized, news(token));
        }

        [Fact]
        public void The_news_feed_gives_the_users_two_published_news_and_is_refused_without_the_app_licence()
        {
            // Two HF news are published; one is for STX, which the HF student does not get, and
            // one has a publish start far ahead.
            app.Db.Execute(@"INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate, PublishEndDate) VALUES
    ('HF', 'Exams', 'The exam plan', 0, '2026-01-01', NULL), ('HF', 'Party', 'Friday bar', 0, '2026-02-01', NULL), ('STX', 'Other', 'Not for HF', 0, '2026-02-01', NULL),
    ('HF', 'Later', 'Not yet', 0, '2999-01-01', NULL);");
            string token = LogIn("elev1", "secret1");

            var feed = JArray.Parse(Text(app.Call(new NewsController(), HttpMethod.Get, "/api/News/GetNewsFeed", c => c.GetNewsFeed(), token)));
            // Newest publish start first, so Party comes before Exams.
            Assert.Equal(new[] { "Party", "Exams" }, feed.Select(n => (string)n["Title"]));

            // Removing the App licence from the live list after log-in turns the same token's call
            // into Forbidden with a "License not found" text, not Unauthorized.
            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.Remove(LicenseTypes.App);
            var refused = app.Call(new NewsController(), HttpMethod.Get, "/api/News/GetNewsFeed", c => c.GetNewsFeed(), token);
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.Contains("License not found", Text(refused));
        }

        [Fact]
        public void The_grades_are_the_users_own_two_newest_first_and_are_refused_without_the_grades_licence()
        {
            // Two grades for elev1 and one for laerer1, which must not appear in elev1's list.
            app.Db.Execute(@"INSERT INTO Grades (UserName, DueDate, EvaluationFormDescription, CourseDescription, EvaluationFormShortDescription, GradeValue, Comment, ECTS) VALUES
    ('elev1', '2026-06-01', 'Oral', 'Mathematics', '7-step', '10', '', '5'), ('elev1', '2026-06-10', 'Written', 'English', '7-step', '12', 'Fine', '5'),
    ('laerer1', '2026-06-10', 'Written', 'Not a student', '7-step', '02', '', '5');");
            string token = LogIn("elev1", "secret1");

            var grades = JArray.Parse(Text(app.Call(new GradesController(), HttpMethod.Get, "/api/Grades/GetGrades", c => c.GetGrades(), token)));
            // The later due date comes first, so English (grade 12) is at index 0.
            Assert.Equal(new[] { "English", "Mathematics" }, grades.Select(g => (string)g["CourseDescription"]));
            Assert.Equal("12", (string)grades[0]["GradeValue"]);

            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.Remove(LicenseTypes.WebAccessGrades);
            Assert.Equal(HttpStatusCode.Forbidden, app.Call(new GradesController(), HttpMethod.Get, "/api/Grades/GetGrades", c => c.GetGrades(), token).StatusCode);
        }

        [Fact]
        public void The_school_information_gives_its_two_pages_with_their_picture_addresses()
        {
            // Rows are inserted out of order; SortOrder puts Office (1) before Library (2). Office
            // has no picture file.
            app.Db.Execute("INSERT INTO AppSchoolInformation (Title, Text, PictureFileName, SortOrder) VALUES ('Library', 'Open 8-16', 'library.jpg', 2), ('Office', 'Room 1', NULL, 1);");
            string token = LogIn("elev1", "secret1");

            var items = JObject.Parse(Text(app.Call(new SchoolInformationController(), HttpMethod.Get, "/api/SchoolInformation/GetSchoolInformation", c => c.GetSchoolInformation(), token)))["Items"];
            Assert.Equal(new[] { "Office", "Library" }, items.Select(i => (string)i["Title"]));
            // The picture address is built from the request host, the /App/InfoPictures/ path and
            // the file name.
            Assert.Equal("http://" + AppRequests.Host + "/App/InfoPictures/library.jpg", (string)items[1]["PictureUrl"]);
        }

        [Fact]
        public void The_subscriptions_are_saved_and_read_back_for_the_tokens_user()
        {
            string token = LogIn("elev1", "secret1");
            // AppSubTimeTable is left unset, so it reads back false.
            var command = new ELDANOR.Data.Models.Settings.UpdateSubscriptionCommand { AppSubNews = true, AppSubGrades = true, AppSubTimeTableHoursBefore = 2 };

            Assert.Equal(HttpStatusCode.OK, app.Call(new SettingsController(), HttpMethod.Post, "/api/Settings/UpdateSubscriptions", c => c.UpdateSubscriptions(command), token).StatusCode);
            var read = JObject.Parse(Text(app.Call(new SettingsController(), HttpMethod.Get, "/api/Settings/GetSubscriptions", c => c.GetSubscriptions(), token)));

            Assert.True((bool)read["AppSubNews"]);
            Assert.True((bool)read["AppSubGrades"]);
            Assert.False((bool)read["AppSubTimeTable"]);
            Assert.Equal(2, (int)read["AppSubTimeTableHoursBefore"]);
            // Saving keeps one subscription row for the user.
            Assert.Equal(1, app.Db.Count("SELECT COUNT(*) FROM SubScriptions WHERE UserName = 'elev1'"));
        }

        [Fact]
        public void The_timetable_gives_the_users_two_registered_lessons_and_its_settings()
        {
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            // Three lessons today. The student links only L1 and L2 to SLI_ID 11, and only L1 is
            // verified.
            app.Db.Execute(@"INSERT INTO Absence_TimeTableNewEntries (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, Teacher, RealStartDate, RealEndDate, verified) VALUES
    ('L1', 1, 'Mathematics', 'laerer1', '" + today + " 08:00:00', '" + today + @" 09:00:00', 1), ('L2', 1, 'English', 'laerer1', '" + today + " 10:00:00', '" + today + @" 11:00:00', 0),
    ('L3', 1, 'Biology', 'other', '" + today + " 12:00:00', '" + today + @" 13:00:00', 0);
INSERT INTO Absence_TimeTable_Students (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('L1', 1, 11), ('L2', 1, 11);
INSERT INTO WebSchemaSettings (StartWorkHour, EndWorkHour, SaturdayOffHour, SundayOffHour, StartupView, ScrollToOnHour, ShowTimeOnBlocks) VALUES ('08:00', '16:00', 1, 1, 'Week', 0, 1);");
            string token = LogIn("elev1", "secret1");

            // The timetable argument is passed as given; the settings call takes none.
            var lessons = JArray.Parse(Text(app.Call(new TimetableController(), HttpMethod.Get, "/api/Timetable/GetTimetable", c => c.GetTimetable("ZW4"), token)));
            var settings = JObject.Parse(Text(app.Call(new TimetableController(), HttpMethod.Get, "/api/Timetable/GetTimetableSettings", c => c.GetTimetableSettings(), token)));

            Assert.Equal(new[] { "Mathematics", "English" }, lessons.Select(l => (string)l["Subject"]));
            Assert.True((bool)lessons[0]["Verified"]);
            Assert.Equal("08:00", (string)settings["StartWorkHour"]);
        }

        [Fact]
        public void A_teacher_gives_homework_to_two_lessons_and_a_student_reads_it_while_a_student_may_not_give_any()
        {
            var day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // Three lessons tomorrow with one student row and one teacher row each, so the teacher
            // may give homework to any of them.
            app.Db.Execute(@"INSERT INTO SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, Subject, Teacher, RealStartDate, RealStartDateTime, RealEndDateTime) VALUES
    (1, 'L1', 'Mathematics', 'TT', '" + day + "', '" + day + " 08:00:00', '" + day + @" 09:00:00'), (1, 'L2', 'English', 'TT', '" + day + "', '" + day + " 10:00:00', '" + day + @" 11:00:00'),
    (1, 'L3', 'History', 'TT', '" + day + "', '" + day + " 12:00:00', '" + day + @" 13:00:00');
INSERT INTO SkemaBrikker_Students (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0101'), (1, 'L2', '0101'), (1, 'L3', '0101');
INSERT INTO SkemaBrikker_Teachers (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0303'), (1, 'L2', '0303'), (1, 'L3', '0303');");
            string teacher = LogIn("laerer1", "secret2", "device-2"), student = LogIn("elev1", "secret1");
            // The homework JSON is sent Base64Url-encoded as the request body.
            Func<string, string, string> body = (id, text) => Base64Url("{\"TimetableId\":\"" + id + "\",\"AdminServerId\":1,\"UmsHomework\":\"" + text + "\"}");

            foreach (var lesson in new[] { ("L1", "Page 10"), ("L2", "Essay") })
            {
                var given = app.Call(new HomeworkController(), HttpMethod.Post, "/api/Homework/UpdateHomework", c => c.UpdateHomework(), teacher, body(lesson.Item1, lesson.Item2));
                // Each homework the teacher gives answers 201 Created.
                Assert.Equal(HttpStatusCode.Created, given.StatusCode);
            }
            // The student's attempt on L3 is Forbidden, so L3 has no homework and the read-back
            // below holds only the two the teacher gave.
            Assert.Equal(HttpStatusCode.Forbidden, app.Call(new HomeworkController(), HttpMethod.Post, "/api/Homework/UpdateHomework", c => c.UpdateHomework(), student, body("L3", "x")).StatusCode);

            var homework = JArray.Parse(Text(app.Call(new HomeworkController(), HttpMethod.Get, "/api/Homework/GetHomework", c => c.GetHomework("ZW4"), student)));
            Assert.Equal(new[] { "Page 10", "Essay" }, homework.Select(h => (string)h["UmsHomework"]));
        }

        [Fact]
        public void Parking_lists_the_users_two_places_and_their_plates()
        {
            // Template HF is linked to places 1 and 2 and Staff to place 3. SLI_ID 11 has two
            // plates on place 1, and SLI_ID 1 has one plate on place 3.
            app.Db.Execute(@"INSERT INTO ParkingAdminServers (ID, SystemType, Url, UserName, Password) VALUES (1, 0, 'http://127.0.0.1:9/', '', '');
INSERT INTO ParkingPlaces (ID, ParkingAdminServers_ID, Description, MaxLicensePlates) VALUES (1, 1, 'North lot', 2), (2, 1, 'South lot', 1), (3, 1, 'Staff lot', 1);
INSERT INTO ParkingSettings (ID, Template) VALUES (1, 'HF'), (2, 'Staff');
INSERT INTO ParkingSettings_Xref_ParkingPlaces (ParkingSettings_ID, ParkingPlaces_ID) VALUES (1, 1), (1, 2), (2, 3);
INSERT INTO Parking_Users (SLI_ID, RegNo, ParkingPlaces_ID, WhenCreated) VALUES (11, 'AB12345', 1, '2026-01-01'), (11, 'CD67890', 1, '2026-01-02'), (1, 'EF11111', 3, '2026-01-01');");
            string token = LogIn("elev1", "secret1");

            var places = JArray.Parse(Text(app.Call(new ParkingController(), HttpMethod.Get, "/api/Parking/GetParkingPlaces", c => c.GetParkingPlaces(), token)));
            // Asks for the plates on place 1.
            var plates = JArray.Parse(Text(app.Call(new ParkingController(), HttpMethod.Get, "/api/Parking/GetParkingPlates", c => c.GetParkingPlates(1, 0), token)));

            Assert.Equal(new[] { "North lot", "South lot" }, places.Select(p => (string)p["Description"]));
            // The plate on the Staff place, held by SLI_ID 1, is not listed.
            Assert.Equal(new[] { "AB12345", "CD67890" }, plates.Select(p => (string)p["LicensePlate"]));
        }

        [Fact]
        public void A_plate_registered_from_the_app_is_sent_to_the_parking_service_for_each_of_the_users_places_and_deleted_there_again()
        {
            // The stand-alone service listens on a free port and starts with two zone names.
            int port = SiteFixture.FreePort();
            using (var service = new ParkingService.Service(port, null, new[] { "Zone North", "Zone South" }))
            {
                // Parking server type 3 points at that service; the HF template again gets places
                // 1 and 2.
                app.Db.Execute(@"INSERT INTO ParkingAdminServers (ID, SystemType, Url, UserName, Password) VALUES (1, 3, 'http://127.0.0.1:" + port + @"/', '', '');
INSERT INTO ParkingPlaces (ID, ParkingAdminServers_ID, Description, MaxLicensePlates) VALUES (1, 1, 'North lot', 2), (2, 1, 'South lot', 1);
INSERT INTO ParkingSettings (ID, Template) VALUES (1, 'HF');
INSERT INTO ParkingSettings_Xref_ParkingPlaces (ParkingSettings_ID, ParkingPlaces_ID) VALUES (1, 1), (1, 2);");
                string token = LogIn("elev1", "secret1");

                // The plate is sent with spaces.
                var created = app.Call(new ParkingController(), HttpMethod.Post, "/api/Parking/CreateRegistration", c => c.CreateRegistration(), token,
                    "{\"LicensePlate\":\"AB 12 345\",\"PlaceId\":1,\"System\":3}");

                Assert.Equal(HttpStatusCode.OK, created.StatusCode);
                Assert.Equal(2, service.Users.Count);  // registered at both of the student's places
                // The spaces are removed before the plate is stored, both at the service and in
                // the database.
                Assert.All(service.Users.Values, u => Assert.Equal("AB12345", ((System.Collections.ArrayList)u["Plates"])[0]));
                Assert.Equal("anna@home.test", service.Users["1"]["Email"]);
                // One row per place, each holding the user ID the service returned.
                Assert.Equal(2, app.Db.Count("SELECT COUNT(*) FROM Parking_Users WHERE SLI_ID = 11 AND RegNo = 'AB12345' AND UserIDFromParkingSystem IS NOT NULL"));

                // the same plate again is refused: it exists at every place
                var again = app.Call(new ParkingController(), HttpMethod.Post, "/api/Parking/CreateRegistration", c => c.CreateRegistration(), token,
                    "{\"LicensePlate\":\"AB12345\",\"PlaceId\":1,\"System\":3}");
                // The plate written without spaces matches the stored one and gets BadRequest.
                Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);

                // Count is used here to read a single scalar, the lowest row ID on place 1.
                int plateId = app.Db.Count("SELECT MIN(ID) FROM Parking_Users WHERE ParkingPlaces_ID = 1");
                var deleted = app.Call(new ParkingController(), HttpMethod.Delete, "/api/Parking/DeleteRegistration", c => c.DeleteRegistration(), token,
                    "{\"ID\":" + plateId + ",\"PlaceID\":1,\"System\":3}");
                Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
                // the plate is taken off every place it is registered at, at the service too
                Assert.Equal(0, app.Db.Count("SELECT COUNT(*) FROM Parking_Users"));
                Assert.Empty(service.Users);
            }
        }

        [Fact]
        public void The_apps_log_messages_reach_the_event_log_for_a_token_and_the_about_page_gives_the_versions()
        {
            // the site's event log in a folder of its own, as the start command gives the site (MONO_EVENTLOG_TYPE)
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // A new folder named by a fresh Guid gives this test an event log of its own; the
            // previous value is put back in finally.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ums-events-" + Guid.NewGuid().ToString("N")));
            try
            {
                // Opens the Application log with source "UMS Web", stored in the folder set above.
                var log = new System.Diagnostics.EventLog("Application", ".", "UMS Web");
                // The global log the app's debug endpoint writes to; it is reset to null in
                // finally.
                Global_asax.objEventLog = log;
                // Two version rows; the about page is expected to give the later one.
                app.Db.Execute("INSERT INTO DatabaseVersion (Version) VALUES ('2.0.1'), ('2.0.2');");
                string token = LogIn("elev1", "secret1");
                // Only entries added after this count are checked.
                int before = log.Entries.Count;

                foreach (var message in new[] { "Crash on start", "Sync failed" })
                {
                    // CreateLog returns a plain Task, so the lambda awaits it and returns
                    // OkResult, giving Call an action result.
                    app.Call(new DebugController(), HttpMethod.Post, "/api/Debug/CreateLog", async c => { await c.CreateLog(Base64Url(message)); return new System.Web.Http.Results.OkResult(c); }, token);
                }
                // The same call without a token must not reach the log.
                app.Call(new DebugController(), HttpMethod.Post, "/api/Debug/CreateLog", async c => { await c.CreateLog(Base64Url("Without a token")); return new System.Web.Http.Results.OkResult(c); });
                var about = JObject.Parse(Text(app.Call(new AboutController(), HttpMethod.Get, "/api/About/GetVersion", c => c.GetVersion())));

                var messages = log.Entries.Cast<System.Diagnostics.EventLogEntry>().Skip(before).Select(e => e.Message).ToList();
                Assert.Contains(messages, m => m.Contains("(AppService Log) ") && m.Contains("Crash on start"));
                Assert.Contains(messages, m => m.Contains("(AppService Log) ") && m.Contains("Sync failed"));
                Assert.DoesNotContain(messages, m => m.Contains("(AppService Log) ") && m.Contains("Without a token"));
                Assert.Equal("2.0.2", (string)about["DatabaseVersion"]);
                // The application version is the one in Global_asax.UMSVersionNumber.
                Assert.Equal(Global_asax.UMSVersionNumber, (string)about["UmsVersion"]);
            }
            finally
            {
                Global_asax.objEventLog = null;
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
        }

        [Fact]
        public void The_password_change_gives_the_policy_in_the_users_language_and_checks_the_new_password_before_the_directory()
        {
            // The password endpoints check these two licences in addition to the default ones.
            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.AddRange(new[] { LicenseTypes.STUDENT, LicenseTypes.NEW_API_AND_API_KEYS });
            // the site's password policy as its settings row holds it; the site keeps its licences
            var licences = Global_asax.WebSiteSettings[0].LicenseManager;
            // LoadSite replaces the site's settings; the licence manager saved above is put back
            // on the new settings.
            app.Db.LoadSite("UseLoginFrom = " + (int)ELDANOR.Common.SSO.LoginFrom.Login + ", PasswordPolicyDescriptionDK = 'Mindst 8 tegn', " +
                "PasswordPolicyDescriptionUS = 'At least 8 characters', RequireMinimumLength = 1, MinimumPasswordLength = 8")
                .LicenseManager = licences;
            // The settings call takes no token; the language goes in Base64Url-encoded.
            Func<string, string> policy = language => (string)JObject.Parse(Text(app.Call(new PasswordController(), HttpMethod.Get, "/api/Password/GetChangePasswordSettings",
                c => c.GetChangePasswordSettings(Base64Url(language)))))["ResetPasswordPolicyDescription"];

            Assert.Equal("Mindst 8 tegn", policy("da-DK"));
            Assert.Equal("At least 8 characters", policy("en-US"));

            // a too short password is refused by the policy; a good one on a site whose passwords are kept in the database is not for the app to change
            var tooShort = app.Call(new PasswordController(), HttpMethod.Post, "/api/Password/ChangePassword",
                c => c.ChangePassword(Base64Url("elev1"), Base64Url("en"), Base64Url("secret1"), Base64Url("short"), Base64Url("short")));
            // This password meets the minimum length but is refused because the site logs in with
            // passwords held in its database.
            var database = app.Call(new PasswordController(), HttpMethod.Post, "/api/Password/ChangePassword",
                c => c.ChangePassword(Base64Url("elev1"), Base64Url("en"), Base64Url("secret1"), Base64Url("Longer-secret-9"), Base64Url("Longer-secret-9")));
            Assert.Equal(HttpStatusCode.BadRequest, tooShort.StatusCode);
            // The too-short password is refused by the policy, before the database check that
            // gives this text.
            Assert.DoesNotContain("You can not use this feature", Text(tooShort));
            Assert.Equal(HttpStatusCode.BadRequest, database.StatusCode);
            Assert.Contains("You can not use this feature", Text(database));

            // Without NEW_API_AND_API_KEYS the settings call becomes Forbidden.
            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.Remove(LicenseTypes.NEW_API_AND_API_KEYS);
            Assert.Equal(HttpStatusCode.Forbidden, app.Call(new PasswordController(), HttpMethod.Get, "/api/Password/GetChangePasswordSettings",
                c => c.GetChangePasswordSettings(Base64Url("en"))).StatusCode);
        }

        [Fact]
        public void On_a_cloud_log_in_site_only_the_user_logged_in_to_the_app_changes_his_password_with_the_repeat_alike()
        {
            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.AddRange(new[] { LicenseTypes.STUDENT, LicenseTypes.NEW_API_AND_API_KEYS });
            var licences = Global_asax.WebSiteSettings[0].LicenseManager;
            // The site now logs its users in through a cloud account, with the same licences kept.
            app.Db.LoadSite("UseLoginFrom = " + (int)ELDANOR.Common.SSO.LoginFrom.Azure365).LicenseManager = licences;
            string student = LogIn("elev1", "secret1"), teacher = LogIn("laerer1", "secret2", "device-2");
            // Every change names elev1 with a fixed old password; only the token and the repeated
            // password vary.
            Func<string, string, HttpResponseMessage> change = (token, repeat) => app.Call(new PasswordController(), HttpMethod.Post, "/api/Password/ChangePassword",
                c => c.ChangePassword(Base64Url("elev1"), Base64Url("en"), Base64Url("old"), Base64Url("Longer-secret-9"), Base64Url(repeat)), token);

            // No token gives Unauthorized.
            Assert.Equal(HttpStatusCode.Unauthorized, change(null, "Longer-secret-9").StatusCode);
            // The teacher's token names another user than elev1, so the change stops before the
            // cloud account step.
            Assert.DoesNotContain("Microsoft 365", Text(change(teacher, "Longer-secret-9")));
            // The repeat differs from the new password, so this change also stops before that
            // step.
            Assert.DoesNotContain("Microsoft 365", Text(change(student, "Longer-secret-8")));
            // the student's own change goes on to his Microsoft 365 account, which this site's users have none of
            Assert.Contains("No Microsoft 365 user elev1", Text(change(student, "Longer-secret-9")));
        }

        /// <summary>
        /// Standard Base64 of the UTF-8 bytes, with the trailing '=' removed, '+' turned into '-'
        /// and '/' into '_'; for example "ab+/==" becomes "ab-_".
        /// </summary>
        private static string Base64Url(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
