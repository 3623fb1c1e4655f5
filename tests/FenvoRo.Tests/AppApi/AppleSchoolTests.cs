/*
 * Exercises the Apple School controller in process through AppRequests.Call, using a token made by
 * AbsenceTokenManager. The constructor seeds template 1 ('HF') and two activity rows for elev1.
 * One test lists, adds, lists, deletes and lists again, in that order. The other test checks that
 * a call with no token is answered 401. Each test gets its own AppRequests and database, disposed
 * afterwards, and the Global_asax collection keeps these tests from running in parallel with
 * others that share static site state.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using FenvoRo.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // Apple School Manager's API driven in process with the absence token its page gives the teacher: the teacher picks two
    // activities of the templates the teacher may search, sees them listed and removes one.
    [Collection("Global_asax")]
    public class AppleSchoolTests : IDisposable
    {
        /// <summary>
        /// xUnit creates the class once per test, so each test gets a new AppRequests and Dispose
        /// releases it.
        /// </summary>
        private readonly AppRequests app = new AppRequests();

        public AppleSchoolTests()
        {
            // elev1 is tied to template 1 by updating any existing row and by inserting two
            // activity rows with SLI_ID 11. GetActivities therefore has exactly '1a ma' and '1a
            // en' to offer.
            app.Db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template, ActivitiesADGroupName, TypeOfStudent) VALUES (1, 'HF', '', 'Students');
UPDATE Students SET TemplateNumber = 1 WHERE Studienr = 'elev1';
INSERT INTO Students (SLI_ID, Studienr, UserTypes_ID, TemplateNumber, Aktivitet, Kort_betegnelse) VALUES (11, 'elev1', 1, 1, '1a ma', 'Mathematics 1a'), (11, 'elev1', 1, 1, '1a en', 'English 1a');");
        }

        public void Dispose() => app.Dispose();

        [Fact]
        public void A_teacher_adds_two_activities_sees_them_and_removes_one()
        {
            // Token for laerer1, valid from now until a day ahead and bound to the https host of
            // AppRequests. Every call in this test passes it.
            string token = AbsenceTokenManager.GenerateToken("laerer1", "SCHOOL", 0, DateTime.Now, DateTime.Now.AddDays(1), "https://" + AppRequests.Host);

            // each row is answered as the serializer writes a data row: its values in ItemArray
            var offered = JArray.Parse(app.Call(new AppleSchoolController(), HttpMethod.Get, "/api/AppleSchool/GetActivities", c => c.GetActivities(), token).Content.ReadAsStringAsync().Result);
            // The activity codes in column 0 are sorted before comparing, so the test does not
            // depend on the order the rows arrive in.
            Assert.Equal(new[] { "1a en", "1a ma" }, offered.Select(a => (string)a["ItemArray"][0]).OrderBy(a => a));

            // Call expects a task, so the synchronous action results are wrapped in completed
            // tasks. The answer to this first add is ignored; only the second answer, which lists
            // both activities, is read.
            app.Call(new AppleSchoolController(), HttpMethod.Post, "/api/AppleSchool/AddTeacherActivity", c => System.Threading.Tasks.Task.FromResult(c.AddTeacherActivity()), token, "{\"activity\":\"1a ma\"}");
            var added = app.Call(new AppleSchoolController(), HttpMethod.Post, "/api/AppleSchool/AddTeacherActivity", c => System.Threading.Tasks.Task.FromResult(c.AddTeacherActivity()), token, "{\"activity\":\"1a en\"}");
            var mine = JArray.Parse(added.Content.ReadAsStringAsync().Result);
            // In the teacher's list, column 1 is the activity code and column 2 its description.
            // '1a en' comes first, so mine[1] is the mathematics row.
            Assert.Equal(new[] { "1a en", "1a ma" }, mine.Select(a => (string)a["ItemArray"][1]));
            Assert.Equal("Mathematics 1a", (string)mine[1]["ItemArray"][2]);

            // Deletes by the ID in column 0 of the first listed activity, '1a en'. The ID is sent
            // as a JSON string.
            app.Call(new AppleSchoolController(), HttpMethod.Post, "/api/AppleSchool/DeleteTeacherActivity", c => System.Threading.Tasks.Task.FromResult(c.DeleteTeacherActivity()), token, "{\"ID\":\"" + (string)mine[0]["ItemArray"][0] + "\"}");
            var left = JArray.Parse(app.Call(new AppleSchoolController(), HttpMethod.Get, "/api/AppleSchool/GetTeacherActivities", c => System.Threading.Tasks.Task.FromResult(c.GetTeacherActivities()), token).Content.ReadAsStringAsync().Result);
            // Only '1a ma' is left, so the delete removed just the one row.
            Assert.Equal(new[] { "1a ma" }, left.Select(a => (string)a["ItemArray"][1]));
        }

        [Fact]
        public void A_call_without_the_pages_token_is_refused()
        {
            // No token argument is given, so the request carries no page token and the controller
            // answers 401.
            var response = app.Call(new AppleSchoolController(), HttpMethod.Get, "/api/AppleSchool/GetTeacherActivities", c => System.Threading.Tasks.Task.FromResult(c.GetTeacherActivities()));
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }
    }
}
