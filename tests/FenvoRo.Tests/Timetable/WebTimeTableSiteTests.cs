using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FenvoRo.Tests.Timetable
{
    // The web timetable (/WebTimeTable/default.aspx) on the site as it is hosted (its markup, modules and Global.asax start), behind the
    // licence check: a teacher (his account in the directory) logs in with the log-in form and searches the timetable of today, on which
    // a colleague teaches two lessons of two courses.
    [Collection("Global_asax")]
    public class WebTimeTableSiteTests : IDisposable
    {
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n");
        private readonly HostedSite site = new HostedSite();
        private Browser browser;

        public WebTimeTableSiteTests()
        {
            try { Begin(); } catch { Dispose(); throw; }
        }

        private void Begin()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd ");
            site.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + @"');
UPDATE Students SET UserDomain = '" + directory.Domain + @"' WHERE Studienr = 'teacher1';
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, Efternavn, CPR, UserTypes_ID) VALUES (3, 'tith01', 'SCHOOL', 'Tilde Thomsen', 'Thomsen', '0303', 0);
INSERT INTO Table_Aktivitet (Aktivitet, Kort_betegnelse) VALUES ('1a ma', '1a Mathematics'), ('2b bi', '2b Biology');
INSERT INTO SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, Subject, Activity, RealStartDate, RealEndDate, RealStartDateTime, RealEndDateTime, Location) VALUES
 (1, 'L1', 'Mathematics', '1a ma', '" + today + "00:00:00.0000000', '" + today + "00:00:00.0000000', '" + today + "08:00:00.0000000', '" + today + @"09:30:00.0000000', 'Room 12'),
 (1, 'L2', 'English', '1a en', '" + today + "00:00:00.0000000', '" + today + "00:00:00.0000000', '" + today + "10:00:00.0000000', '" + today + @"11:30:00.0000000', 'Room 14');
INSERT INTO SkemaBrikker_Teachers (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0303'), (1, 'L2', '0303');
INSERT INTO SkemaBrikker_Activities (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, Activity) VALUES (1, 'L1', '1a ma'), (1, 'L2', '1a en');");
            browser = site.LogIn("teacher1", "Teacher-2024", "WebSchemaLicense");
        }

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        /// <summary>The text typed in the search box of the timetable, in the search option chosen, and the search button.</summary>
        private Answer Search(string option, string text)
        {
            var page = browser.Get("/WebTimeTable/default.aspx");
            string value = Regex.Match(page.Body, "<option[^>]*value=\"(" + option + "\\|[^\"]*)\"").Groups[1].Value;
            return browser.Post(new Dictionary<string, string> { ["SearchOption"] = value, ["SearchText"] = text, ["StartSearch"] = "" });
        }

        /// <summary>The lessons the timetable draws.</summary>
        private static string[] Lessons(Answer page) =>
            Regex.Matches(page.Body, "AppointmentID&#39;\\)\\.value=&#39;([^&]*)&#164;").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();

        [Fact]
        public void A_course_search_with_one_hit_selects_that_course()
        {
            var page = Search("course", "1a");

            Assert.Equal(200, page.Status);
            Assert.Contains("value=\"1a Mathematics\" name=\"SearchText\"", page.Body);
            Assert.Equal(new[] { "L1" }, Lessons(page));
        }

        [Fact]
        public void A_second_search_after_a_one_hit_search_finds_its_hit()
        {
            var page = Search("course", "1a");

            // "2b" typed in the search box, whose script runs on the new text; the pick's fields then go as the script leaves them
            string box = System.Web.HttpUtility.HtmlDecode(Regex.Match(page.Body, "<input[^>]*name=\"SearchText\"[^>]*>").Value);
            var fields = new[] { "Login", "DisplayName" }.ToDictionary(f => f, f => Regex.Match(page.Body, "name=\"" + f + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
            foreach (Match emptied in Regex.Matches(box, "getElementById\\('(\\w+)'\\)\\.value=''"))
                fields[emptied.Groups[1].Value] = "";
            fields["SearchOption"] = Regex.Match(page.Body, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
            fields["SearchText"] = "2b";
            fields["StartSearch"] = "";

            Assert.Contains("value=\"2b Biology\" name=\"SearchText\"", browser.Post(fields).Body);
        }

        [Fact]
        public void A_teacher_found_by_the_search_shows_her_lessons_of_the_day()
        {
            var page = Search("teacher", "Tilde");

            Assert.Equal(new[] { "L1", "L2" }, Lessons(page));
        }
    }
}
