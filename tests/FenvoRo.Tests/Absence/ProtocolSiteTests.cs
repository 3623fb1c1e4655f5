using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ELDANOR.Common;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence protocol of a lesson on the site as it is hosted (its markup, modules and Global.asax start), behind the
    // licence check: a teacher of the absence register group and the statistics' teacher group (his group in the directory)
    // logs in with the log-in form and opens the protocol of his lesson of today with three students, as the timetables link it.
    [Collection("Global_asax")]
    public class ProtocolSiteTests : IDisposable
    {
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n\n" +
            "dn: cn=Absence-Registrators\nobjectClass: group\ncn: Absence-Registrators\nsAMAccountName: Absence-Registrators\nmember: cn=teacher1\n");
        private readonly HostedSite site = new HostedSite();
        private Browser browser;

        /// <summary>The lesson's day: today, or on a weekend the Friday before, the day the page shows when weekends are not shown.</summary>
        private static readonly DateTime SchoolDay = DateTime.Today.AddDays(
            DateTime.Today.DayOfWeek == DayOfWeek.Saturday ? -1 : DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? -2 : 0);

        public ProtocolSiteTests()
        {
            try { Begin(); } catch { Dispose(); throw; }
        }

        private void Begin()
        {
            site.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + @"');
UPDATE Students SET UserDomain = '" + directory.Domain + @"' WHERE Studienr = 'teacher1';
UPDATE UMSWebGeneralSettings SET AbsenceRegisterGroup = 'Absence-Registrators', AbsenceStatTeacherGroup = 'Absence-Registrators', AllowEmployeesToChangeAbsenceStatus = 1, ShowStudentPictures = 1;
INSERT INTO Absence_TimeTable_Teachers (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('B-1', 3, 1);
INSERT INTO SLI (ID, SLI_ID_Student, CPR, GivenName, SurName) VALUES (11, 'elev1', '0101001111', 'Anna', 'Berg'), (12, 'elev2', '0202002222', 'Bo', 'Dahl'), (13, 'elev3', '0303003333', 'Carl', 'Eng');
INSERT INTO SkemaBrikkerAdminServers (SkemaBrikkerAdminServers_ID, DefaultAbsenceCode, AppendTeacherNoteToStudentReason) VALUES (3, 0, 0);");
            Lesson("B-1", "Dansk", SchoolDay, "08");
            foreach (var table in new[] { "Absence_TimeTable_Students", "Absence_Stat_TimeTable_Students" })
                site.Execute("INSERT INTO " + table + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, CPR, Activity) VALUES ('B-1', 3, 11, '0101001111', '1a'), ('B-1', 3, 12, '0202002222', '1a'), ('B-1', 3, 13, '0303003333', '1a')");
            browser = site.LogIn("teacher1", "Teacher-2024", "AbsenceLicense");
        }

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        /// <summary>The teacher's lesson of activity 1a on the day at the hour (45 minutes), as the timetable import writes it.</summary>
        private void Lesson(string id, string subject, DateTime date, string hour)
        {
            string day = date.ToString("yyyy-MM-dd"), stamp = date.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
            foreach (var table in new[] { "Absence_TimeTableNewEntries", "Absence_Stat_TimeTableNewEntries" })
                site.Execute("INSERT INTO " + table + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, Teacher, RealStartDate, RealEndDate, RealStartDateTime, RealEndDateTime, verified, Activity, Course) VALUES ('"
                    + id + "', 3, '" + subject + "', 'teacher1', '" + stamp + "', '" + stamp + "', '"
                    + day + " " + hour + ":00:00', '" + day + " " + hour + ":45:00', 0, '1a', '" + subject + "')");
        }

        private Answer Protocol() =>
            browser.Get("/Absence_protocol/Protocol.aspx?selectedID=B-1&selectedAdminServer=3&username=1a&searchscope=activity&currentday=" + SchoolDay.ToString("dd-MM-yyyy"));

        /// <summary>The class list as the page shows it: each student with the status of his lesson.</summary>
        private static string[] ClassList(Answer page) =>
            Regex.Matches(page.Body, "ClassListRepeater_ctl\\d+_INFO_\\d+\">([^<]*)</span>.*?<span>([^<]*)</span>", RegexOptions.Singleline)
                .Cast<Match>().Select(m => m.Groups[1].Value + ": " + m.Groups[2].Value).ToArray();

        /// <summary>The day the protocol shows (its date picker).</summary>
        private static string Day(Answer page) => Regex.Match(page.Body, "name=\"[^\"]*radGotoDate\" value=\"([^\"]*)\"").Groups[1].Value;

        [Fact]
        public void The_protocol_of_a_lesson_lists_its_three_students_with_their_status()
        {
            var page = Protocol();

            Assert.Equal(new[] { "elev1 Anna Berg: Present", "elev2 Bo Dahl: Present", "elev3 Carl Eng: Present" }, ClassList(page));
        }

        [Fact]
        public void A_student_painted_absent_and_the_lesson_approved_is_saved_absent_and_the_lesson_verified()
        {
            Protocol();

            // the illegal absence paint, a click on Bo in the class list (the page's script fills the change-status fields; employees may
            // change a status on this site by its settings), approve
            browser.Post(new Dictionary<string, string>(), "IllegalAbsencePaint");
            browser.Post(new Dictionary<string, string>
            {
                ["changeStatusSLI_ID"] = "12", ["changeStatusID"] = "B-1", ["changeStatusAdminServer"] = "3", ["changeStatusStatus"] = "0",
                ["AbsenceProtocolChangeStatusButton"] = ""
            });
            var page = browser.Post(new Dictionary<string, string>(), "ApproveLink");

            Assert.Equal(200, page.Status);
            Assert.Equal(3L, Convert.ToInt64(site.Scalar("SELECT status FROM Absence_Register WHERE SLI_ID = 12 AND SkemaBegivenhed_ID = 'B-1' AND owner = 'teacher1'")));
            Assert.Equal(0L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM Absence_Register WHERE SLI_ID <> 12")));
            Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT verified FROM Absence_TimeTableNewEntries WHERE SkemaBegivenhed_ID = 'B-1'")));
            Assert.Contains("elev2 Bo Dahl: Absent", ClassList(Protocol()));
        }

        [Fact]
        public void The_teachers_first_call_of_the_absence_apps_student_card_answers_the_card_of_his_student()
        {
            var card = browser.Get("/Services/AbsenceService.asmx/GetStudentInfo?student=elev2");

            Assert.Equal(200, card.Status);
            Assert.Contains("Bo Dahl", card.Body);
        }

        /// <summary>The lessons of the day the protocol's timeline shows.</summary>
        private static string[] Lessons(Answer page) =>
            Regex.Matches(page.Body, "<span>(\\d\\d:\\d\\d-\\d\\d:\\d\\d [^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The cards of the class list as the page shows them: each student with his card's class and the address of his picture (none where no picture is shown).</summary>
        private static string[] Cards(Answer page) =>
            Regex.Matches(page.Body, "<div class=\"([^\"]*)\">(?:<img src=\"([^\"]*)\"[^>]*>)?<span id=\"[^\"]*ClassListRepeater_ctl\\d+_INFO_\\d+\">([^<]*)</span>")
                .Cast<Match>().Select(m => m.Groups[3].Value + ": " + m.Groups[1].Value + " " + System.Web.HttpUtility.HtmlDecode(m.Groups[2].Value)).ToArray();

        private static Color[] Pixels(Bitmap picture) =>
            Enumerable.Range(0, picture.Width * picture.Height).Select(i => picture.GetPixel(i % picture.Width, i / picture.Width)).ToArray();

        [Fact]
        public void Show_pictures_is_kept_as_the_teachers_choice_and_the_class_list_shows_the_pictures_its_students_allow_when_checked()
        {
            // Anna's picture as the site keeps it (the picture handler's folder, the size the class list asks for); Bo's privacy setting denies his
            string pictures = Path.GetFullPath(Path.Combine(site.Database, "../../Pictures")), annasPicture = Path.Combine(pictures, "elev1-" + PictureSize.Large + ".jpg");
            Directory.CreateDirectory(pictures);
            using (var anna = new Bitmap(3, 2)) { using (var paint = Graphics.FromImage(anna)) paint.Clear(Color.FromArgb(200, 40, 40)); anna.Save(annasPicture, ImageFormat.Jpeg); }
            site.Execute("INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PhoneNumber) VALUES ('teacher1', '20000001'); INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PicturePrivacySetting) VALUES ('elev2', 2);");
            Assert.DoesNotContain("GetImage.ashx", Protocol().Body);

            browser.Post(new Dictionary<string, string> { ["chkShowPictures"] = "on" }, "chkShowPictures");

            Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT AbsenceShowPicts FROM ActivitiesSMSPhoneNumbers WHERE UserName = 'teacher1'")));
            var page = Protocol();
            Assert.Matches("<input id=\"[^\"]*chkShowPictures\" type=\"checkbox\" name=\"[^\"]*\" checked=\"checked\"", page.Body);
            var cards = Cards(page);
            Assert.Equal(3, cards.Length);
            Assert.StartsWith("elev1 Anna Berg: PersonCard_0 /GetImage.ashx?type=", cards[0]);
            Assert.Equal("elev2 Bo Dahl: PersonCardNoPict_0 ", cards[1]);
            Assert.StartsWith("elev3 Carl Eng: PersonCard_0 /GetImage.ashx?type=", cards[2]);
            Assert.NotEqual(cards[0].Split(' ').Last(), cards[2].Split(' ').Last());
            // Anna's picture, fetched as the browser fetches it
            var picture = browser.Get(cards[0].Split(' ').Last());
            using (var shown = new Bitmap(new MemoryStream(picture.Bytes)))
            using (var stored = new Bitmap(annasPicture))
                Assert.Equal(Pixels(stored), Pixels(shown));

            // the log-out link, the log-in form again
            string logOut = Regex.Match(page.Body, "<a id=\"[^\"]*LogOutLink\"[^>]*href=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal("/SAMLSSO/SLOService.aspx", logOut);
            browser.Get(logOut);
            browser = site.LogIn("teacher1", "Teacher-2024", "AbsenceLicense");
            page = Protocol();
            Assert.Matches("<input id=\"[^\"]*chkShowPictures\" type=\"checkbox\" name=\"[^\"]*\" checked=\"checked\"", page.Body);
            Assert.Equal(2, Cards(page).Count(card => card.Contains("/GetImage.ashx?type=")));

            // unchecked again
            browser.Post(new Dictionary<string, string>(), "chkShowPictures");

            Assert.Equal(0L, Convert.ToInt64(site.Scalar("SELECT AbsenceShowPicts FROM ActivitiesSMSPhoneNumbers WHERE UserName = 'teacher1'")));
            page = Protocol();
            Assert.Equal(new[] { "elev1 Anna Berg: PersonCardNoPict_0 ", "elev2 Bo Dahl: PersonCardNoPict_0 ", "elev3 Carl Eng: PersonCardNoPict_0 " }, Cards(page));
            Assert.DoesNotContain("GetImage.ashx", page.Body);
        }

        [Fact]
        public void Grouped_by_activity_the_protocol_of_the_days_lessons_shows_each_activitys_students_and_not_the_whole_class_list()
        {
            // the teacher's second lesson of the day with the class
            Lesson("B-2", "Matematik", SchoolDay, "10");
            Protocol();

            // all the day's lessons marked, then grouped by activity
            browser.Post(new Dictionary<string, string> { ["MarkToDay"] = "on" }, "MarkToDay");
            var page = browser.Post(new Dictionary<string, string> { ["MarkToDay"] = "on", ["chkGroupByActivity"] = "on" }, "chkGroupByActivity");

            Assert.Equal(new[] { "1a" }, Regex.Matches(page.Body, "<div>(\\w+)\\s*<div class").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "elev1 Anna Berg", "elev2 Bo Dahl", "elev3 Carl Eng" }, Regex.Matches(page.Body, "INFO_Activity_\\d+\">([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Empty(ClassList(page));
        }

        [Fact]
        public void The_next_and_previous_day_buttons_change_the_day_shown_and_its_lessons()
        {
            var today = SchoolDay;
            var next = today.AddDays(1);
            while (next.DayOfWeek == DayOfWeek.Saturday || next.DayOfWeek == DayOfWeek.Sunday) next = next.AddDays(1);
            // the teacher's lesson of the next day
            Lesson("B-2", "Matematik", next, "10");
            var page = Protocol();
            Assert.Equal(today.ToString("yyyy-MM-dd"), Day(page));
            Assert.Equal(new[] { "08:00-08:45 Dansk" }, Lessons(page));

            page = browser.Post(new Dictionary<string, string>(), "ScrollNextASPButton");
            Assert.Equal(next.ToString("yyyy-MM-dd"), Day(page));
            Assert.Equal(new[] { "10:00-10:45 Matematik" }, Lessons(page));

            page = browser.Post(new Dictionary<string, string>(), "ScrollPrevASPButton");
            Assert.Equal(today.ToString("yyyy-MM-dd"), Day(page));
            Assert.Equal(new[] { "08:00-08:45 Dansk" }, Lessons(page));
        }
    }
}
