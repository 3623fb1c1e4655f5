/*
 * The tests build absence pages and user controls in process, give them the child controls they
 * read, run their load or click handlers through the AbsencePages helper, and then read labels and
 * fields. Many of those fields are non-public and are reached by reflection. Each test adds
 * lessons for the day with site.Lesson, registers students 11 (elev1) and 12 (elev2) as laerer1,
 * and checks the protocol's hover, the student's info page, the student's own percentage on
 * AbsenceAverage, or the exclusion pop-up. Exclusion rules are made by clicking the pop-up's
 * button or by inserting rows directly, and the rule table is counted over a separate
 * SqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // A teacher's registration of two students, one present and one absent, followed through the absence pages' own
    // code: the lesson's registration history and percentage (the protocol's hover), the student's own absence
    // percentage, and an exclusion rule that takes a course out of the count. Driven in process behind the licence
    // check, with the settings a licensed site holds.
    [Collection("Global_asax")]
    public class AbsenceTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// daysAgo moves the registration back by whole days, and the time stays at 08:00 to match
        /// lessons created at hour 8.
        /// </summary>
        private Task Register(string lessonId, AbsenceCodes elev1, AbsenceCodes elev2, int daysAgo = 0) =>
            site.Register(lessonId, DateTime.Today.AddDays(-daysAgo).AddHours(8), elev1, elev2);

        /// <summary>
        /// Logs in as laerer1 on the protocol page, creates the hover together with the labels,
        /// rows and divs it fills, sets its arguments and runs its load.
        /// </summary>
        private AbsenceInfoHover Hover(int sliId, string lessonId, bool single = true, int daysAgo = 0)
        {
            site.Request("/FenvoRo/WebContent/Absence/Protocol.aspx", AbsencePages.User("laerer1", 1, "employee"));
            var hover = new AbsenceInfoHover();
            // Adding the hover to a fresh Page gives it the Page that a user control reaches
            // through its Page property.
            new Page().Controls.Add(hover);
            foreach (var name in new[] { "lblAbsencePercent", "LblPrecentHelpText" }) AbsencePages.Control<Label>(hover, name);
            foreach (var name in new[] { "absencePercent", "Registrations" }) AbsencePages.Control<HtmlTableRow>(hover, name);
            AbsencePages.Control<HtmlGenericControl>(hover, "AbsenceTrendDiv");
            AbsencePages.Control<HtmlGenericControl>(hover, "registrationHolder");
            // For example, Hover(12, "B-1") today gives "12|B-1|3|1|" followed by today's date as
            // dd-MM-yyyy; single: false puts 0 in the fourth field instead.
            hover.arguments = sliId + "|" + lessonId + "|3|" + (single ? "1" : "0") + "|" + DateTime.Today.AddDays(-daysAgo).ToString("dd-MM-yyyy");
            AbsencePages.Load(hover);
            return hover;
        }

        /// <summary>
        /// GetField returns null for a name the runtime type does not declare, so a misspelled
        /// field name ends in a NullReferenceException here.
        /// </summary>
        private static string Text(object control, string name) =>
            ((Label)control.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control)).Text;

        /// <summary>
        /// Loads AbsenceAverage as the given student and returns its status label, which the tests
        /// compare against a whole-percent string such as "50%".
        /// </summary>
        private string OwnPercentage(string userName, int sliId)
        {
            site.Request("/Absence/AbsenceAverage.aspx", AbsencePages.User(userName, sliId, "student"));
            var page = new AbsenceAverage();
            var status = AbsencePages.Control<Label>(page, "lblStatus");
            AbsencePages.Control<Label>(page, "lblShownPeriod");
            AbsencePages.Control<Label>(page, "lblLastUpdated");
            AbsencePages.Control<HyperLink>(page, "lblSeeMore");
            AbsencePages.Load(page);
            return status.Text;
        }

        [Fact]
        public async Task A_registration_of_two_students_shows_in_the_lessons_hover_with_who_registered_and_the_absence()
        {
            site.Lesson("B-1", "Dansk", 8);

            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            var present = Hover(11, "B-1");
            var absent = Hover(12, "B-1");
            // The labels are parsed as numbers, so the check does not depend on how the label
            // formats its decimals.
            Assert.Equal(0m, decimal.Parse(Text(present, "lblAbsencePercent"), CultureInfo.CurrentCulture));
            Assert.Equal(100m, decimal.Parse(Text(absent, "lblAbsencePercent"), CultureInfo.CurrentCulture));
            foreach (var hover in new[] { present, absent })
            {
                // Both students' histories hold the same registration: the 08:00 lesson and
                // laerer1 as the user who made it.
                var history = ((HtmlGenericControl)typeof(AbsenceInfoHover).GetField("registrationHolder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hover)).InnerHtml;
                Assert.Contains("<td>08:00</td>", history);
                Assert.Contains("<td>laerer1</td>", history);
            }
        }

        private static string History(AbsenceInfoHover hover) =>
            ((HtmlGenericControl)typeof(AbsenceInfoHover).GetField("registrationHolder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hover)).InnerHtml;

        [Fact]
        public async Task The_hover_of_a_past_day_shows_the_days_latest_registration_of_each_lesson_from_the_statistics_tables()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 2);
            site.Lesson("B-2", "Matematik", 10, daysAgo: 2);
            site.Lesson("B-3", "Engelsk", 8, daysAgo: 3);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence, daysAgo: 2);
            await Register("B-2", AbsenceCodes.Attended, AbsenceCodes.Attended, daysAgo: 2);
            await Register("B-3", AbsenceCodes.Attended, AbsenceCodes.Attended, daysAgo: 3);

            // An empty lesson id with single false asks elev2's hover for a whole day two days
            // back. The 08:00 and 10:00 lessons appear, while B-3 from three days back does not,
            // and exactly two laerer1 cells show that each lesson of that day is listed once.
            var history = History(Hover(12, "", single: false, daysAgo: 2));

            Assert.Contains("<td>08:00</td>", history);
            Assert.Contains("<td>10:00</td>", history);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(history, "<td>laerer1</td>").Count);
        }

        [Fact]
        public async Task The_student_sees_the_status_and_who_registered_it_on_the_lessons_info_page()
        {
            site.Lesson("B-1", "Dansk", 8);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            foreach (var (userName, sliId, status) in new[] { ("elev1", 11, "Attended"), ("elev2", 12, "Illegal absence") })
            {
                // The query names lesson B-1 and the same admin value of 3 that the hover's
                // arguments carry.
                site.Request("/FenvoRo_Restored_/FenvoRo/AbsenceInfoPage.aspx", AbsencePages.User(userName, sliId, "student"), "sSkemaID=B-1&sAdminID=3");
                var page = new AbsenceInfoPage();
                var reason = AbsencePages.Control<Label>(page, "absencereason");
                var owner = AbsencePages.Control<Label>(page, "absenceowner");
                AbsencePages.Load(page);

                Assert.Equal(status, reason.Text);
                // The owner label ends with the registering teacher's login in upper case after a
                // space.
                Assert.EndsWith(" LAERER1", owner.Text);
            }
        }

        [Fact]
        public async Task The_students_own_absence_percentage_follows_the_registration()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Matematik", 9);

            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            // With two lessons and only B-1 registered, the unregistered B-2 counts as present:
            // elev2 has 1 absent lesson out of 2, which gives 50%.
            Assert.Equal("0%", OwnPercentage("elev1", 11));
            Assert.Equal("50%", OwnPercentage("elev2", 12));

            await Register("B-2", AbsenceCodes.Attended, AbsenceCodes.ApprovedAbsence);
            // Approved absence counts toward the percentage as well, so elev2 is absent from both
            // lessons, which gives 100%.
            Assert.Equal("100%", OwnPercentage("elev2", 12));
        }

        [Fact]
        public async Task A_late_arrival_counts_its_minutes_and_unregistered_lessons_count_as_present()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Matematik", 9);

            // Registers only elev2, through the overload that takes a full AbsenceRegistration
            // with minutes late.
            await site.Register("B-1", DateTime.Today.AddHours(8), new AbsenceRegistration { SLI_ID = 12, Status = (int)AbsenceCodes.TooLate, TooLate = 9 });

            // 9 late minutes out of two 45-minute lessons is 9/90, which gives 10%.
            Assert.Equal("10%", OwnPercentage("elev2", 12));
        }

        /// <summary>
        /// Builds the exclusion pop-up in course mode with Matematik selected, the given period and
        /// the controls its click handler reads; start and end stay empty when a full period is
        /// used.
        /// </summary>
        private Absence_Exclude ExcludePage(bool fullPeriod, DateTime? start = null, DateTime? end = null)
        {
            site.Request("/popups/Absence_Exclude.aspx", AbsencePages.User("laerer1", 1, "employee"), "Course=true");
            var page = new Absence_Exclude();
            var course = AbsencePages.Control<DropDownList>(page, "SearchField");
            course.Items.Add(new ListItem("(Matematik)", "Matematik"));
            course.SelectedValue = "Matematik";
            AbsencePages.Control<CheckBox>(page, "FullPeriod").Checked = fullPeriod;
            AbsencePages.Control<Telerik.Web.UI.RadDatePicker>(page, "StartDate").SelectedDate = start;
            AbsencePages.Control<Telerik.Web.UI.RadDatePicker>(page, "EndDate").SelectedDate = end;
            AbsencePages.Control<CheckBox>(page, "chkExcludeFromAbsence");
            AbsencePages.Control<Label>(page, "ConfirmHeaderText");
            AbsencePages.Control<Label>(page, "ConfirmText");
            AbsencePages.Control<AjaxControlToolkit.ModalPopupExtender>(page, "ChangeConfirmDialog");
            return page;
        }

        private static void Click(Absence_Exclude page) => AbsencePages.Handle(page, "MakeExceptionButton_Click");

        [Fact]
        public async Task An_exclusion_rule_for_a_course_takes_its_lessons_out_of_the_count()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Matematik", 9);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            Assert.Equal("50%", OwnPercentage("elev2", 12));

            Click(ExcludePage(fullPeriod: true));

            // Excluding Matematik leaves only B-1 in elev2's count, so 45 illegal minutes out of
            // 45 give 100%, while elev1 stays at 0%.
            Assert.Equal("100%", OwnPercentage("elev2", 12));
            Assert.Equal("0%", OwnPercentage("elev1", 11));
        }

        [Fact]
        public async Task An_exclusion_rule_for_a_student_takes_only_that_students_lessons_out_of_the_count()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Matematik", 9);
            await Register("B-1", AbsenceCodes.IllegalAbsence, AbsenceCodes.IllegalAbsence);
            Assert.Equal("50%", OwnPercentage("elev2", 12));

            var page = ExcludePage(fullPeriod: true);
            var selected = new System.Data.DataTable();
            selected.Columns.Add("type");
            selected.Columns.Add("username");
            selected.Columns.Add("ID");
            // Type "E" with elev2's login and an empty id describes a new rule for that student;
            // the page reads its chosen objects from the session's SelectedObjects table.
            selected.Rows.Add("E", "elev2", "");
            System.Web.HttpContext.Current.Session["SelectedObjects"] = selected;
            // The course list is swapped for a hidden one so the rule applies to the student from
            // the session and not to the Matematik course; elev1 stays at 50%, which shows that
            // Matematik was not excluded.
            typeof(Absence_Exclude).GetField("SearchField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, new DropDownList { Visible = false });
            Click(page);

            // With the rule covering every one of elev2's lessons, none are counted, and the page
            // shows 0%.
            Assert.Equal("0%", OwnPercentage("elev2", 12));
            Assert.Equal("50%", OwnPercentage("elev1", 11));
        }

        [Fact]
        public async Task A_students_exclusion_rule_opened_again_shows_its_period_and_history_and_a_new_period_replaces_the_old()
        {
            site.Lesson("B-1", "Dansk", 8);
            await Register("B-1", AbsenceCodes.IllegalAbsence, AbsenceCodes.IllegalAbsence);
            // A student rule that ran from ten days ago to yesterday, so it does not cover today's
            // lesson.
            site.Db.Execute("INSERT INTO Absence_ExcludeRules (StartDate, EndDate, ObjectName, ObjectType, ObjectDisplayName, ExcludeFromAbsence, Owner, OwnerDomain, LastEditor, LastEditorDomain, whencreated, LastEdit) VALUES ('"
                + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd") + "', '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "', 'elev2', 1, '', 1, 'laerer1', 'SCHOOL', 'laerer1', 'SCHOOL', '2026-01-05 10:00:00', '2026-01-05 10:00:00')");
            var selected = new System.Data.DataTable();
            selected.Columns.Add("type");
            selected.Columns.Add("username");
            selected.Columns.Add("ID");
            // The id of 1 refers the page to the rule inserted above.
            selected.Rows.Add("E", "elev2", "1");

            site.Request("/popups/Absence_Exclude.aspx", AbsencePages.User("laerer1", 1, "employee"));
            System.Web.HttpContext.Current.Session["SelectedObjects"] = selected;
            var page = new Absence_Exclude();
            AbsencePages.AllControls(page);
            ((System.Web.UI.HtmlControls.HtmlTableRow)typeof(Absence_Exclude).GetField("courseSearch", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).Visible = false;
            AbsencePages.Load(page);

            Assert.Equal(DateTime.Today.AddDays(-10), page.GetType().GetField("StartDate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page) is Telerik.Web.UI.RadDatePicker start ? start.SelectedDate : null);
            Assert.True(((CheckBox)page.GetType().GetField("chkExcludeFromAbsence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).Checked);
            Assert.StartsWith("Oprettet:", ((TextBox)page.GetType().GetField("HistoryText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).Text);
            Assert.Equal("Undtag elev2 fra fraværsregistering", Text(page, "ExcludeHeaderLbl"));
            // The stored rule ended yesterday, so today's illegal B-1 is still counted: 45 out of
            // 45 gives 100%.
            Assert.Equal("100%", OwnPercentage("elev2", 12));

            // The new period runs from yesterday to tomorrow and so covers today.
            var edit = ExcludePage(false, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            System.Web.HttpContext.Current.Session["SelectedObjects"] = selected;
            typeof(Absence_Exclude).GetField("SearchField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(edit, new DropDownList { Visible = false });
            Click(edit);

            // Exactly one rule row remains, so saving with the same id replaced the old period
            // rather than adding a second rule.
            Assert.Equal(1L, Convert.ToInt64(new SqlCommand("Select Count(*) From Absence_ExcludeRules", Open()).ExecuteScalar()));
            Assert.Equal("0%", OwnPercentage("elev2", 12));
        }

        [Fact]
        public async Task An_exclusion_rule_whose_period_has_passed_changes_nothing()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Matematik", 9);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            Click(ExcludePage(false, DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-1)));

            // A rule that ended yesterday leaves today's Matematik lesson in the count, so elev2
            // keeps 1 absent lesson out of 2.
            Assert.Equal("50%", OwnPercentage("elev2", 12));
        }

        [Fact]
        public void An_exclusion_rule_ending_before_it_starts_is_refused()
        {
            var page = ExcludePage(false, DateTime.Today, DateTime.Today.AddDays(-1));

            Click(page);

            // The pop-up shows this header when the end date is before the start date, and it
            // saves nothing.
            Assert.Equal("Ugyldigt slutdato", Text(page, "ConfirmHeaderText"));
            Assert.Equal(0L, Convert.ToInt64(new SqlCommand("Select Count(*) From Absence_ExcludeRules", Open()).ExecuteScalar()));
        }

        /// <summary>
        /// A separate connection to the test site's database file, used to count rule rows
        /// directly; the callers do not close it.
        /// </summary>
        private SqlConnection Open()
        {
            var conn = new SqlConnection("Data Source=" + site.Db.File);
            conn.Open();
            return conn;
        }
    }
}
