/*
 * Tests of the protocol's class list that drive its code without its markup. Open requests the
 * protocol URL as the teacher and builds a bare Page wired to that request. It adds a search box
 * and a ClassList whose declared controls are made by reflection, then runs the list's pre-render,
 * which leaves the students in the session. Each action fills the hidden fields its handler reads
 * and calls the handler with a button whose CommandArgument names the function; the next Open
 * reads the outcome back. Lesson seeds lesson B-1 with Anna (11, elev1) and Bo (12, elev2) on
 * admin server 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using FenvoRo.Tests.AppApi;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence protocol's class list (SearchResultControl on the protocol page) opened for a lesson as the timetables link
    // it (?selectedID=..&username=<activity>&searchscope=activity&currentday=..): after a teacher's registration of two
    // students, one present and one absent, each student is listed with the status registered.
    [Collection("Global_asax")]
    public class ProtocolClassListTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();
        /// <summary>
        /// The logged-in teacher every protocol request is made as.
        /// </summary>
        private readonly UserVariables teacher;

        public ProtocolClassListTests()
        {
            // the teacher logs in through the log-in page, a member of the site's absence registration group, on a site whose employees may change absence status
            site.Db.LoadSite("AbsenceRegisterGroup = 'Absence-Registrars', AllowEmployeesToChangeAbsenceStatus = 1").AbsenceLicense = true;
            teacher = site.Db.LogIn("laerer1", "Absence-Registrars");
        }

        public void Dispose() => site.Dispose();

        /// <summary>
        /// A SearchControls with its controls created by reflection, to stand where the markup
        /// would place the search box.
        /// </summary>
        private class Box : SearchControls
        {
            public Box()
            {
                ID = "searchcontrol";
                // Every instance field of SearchControls, public or not.
                foreach (var field in typeof(SearchControls).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                {
                    // Only concrete Control fields still unset that have a parameterless
                    // constructor are filled; any other field is left as it is.
                    if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(this) == null && field.FieldType.GetConstructor(System.Type.EmptyTypes) != null)
                    {
                        var control = (Control)Activator.CreateInstance(field.FieldType);
                        // The field name is used as the ID, as the markup would name it.
                        control.ID = field.Name;
                        field.SetValue(this, control);
                        Controls.Add(control);
                    }
                }
                // The search scopes, each with its value equal to its text.
                foreach (var scope in new[] { "all", "student", "employee", "course", "guest", "mass" })
                    SearchOption.Items.Add(new ListItem(scope, scope));
            }
        }

        // The class list as the protocol's markup holds it: every control the result list declares.
        private class ClassList : SearchResultControl
        {
            public ClassList()
            {
                ID = "SearchResultCtl";
                // As for the search box: unset concrete Control fields with a parameterless
                // constructor are created, named after the field and added.
                foreach (var field in typeof(SearchResultControl).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                {
                    if (!typeof(Control).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract || field.GetValue(this) != null || field.FieldType.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    // An HtmlGenericControl is built with a div tag; every other type through its
                    // parameterless constructor.
                    var control = field.FieldType == typeof(HtmlGenericControl) ? new HtmlGenericControl("div") : (Control)Activator.CreateInstance(field.FieldType);
                    control.ID = field.Name;
                    // Static, so each control's client ID is its field name.
                    control.ClientIDMode = ClientIDMode.Static;
                    field.SetValue(this, control);
                    Controls.Add(control);
                }
            }

            public void Hide() => SearchDataList.Visible = false;

            /// <summary>
            /// The pre-render is what fills the session list that Students reads.
            /// </summary>
            public void Open() => FenvoRo.Tests.Search.AsyncPageEvent.Run(() => OnPreRender(EventArgs.Empty));

            /// <summary>A click on a student's lesson in the class list: the protocol's change-status button with the lesson and student.</summary>
            public void ChangeStatus(int sliId, string lessonId, AbsenceCodes current)
            {
                // The hidden fields the page's script fills on a click; admin server 3 is the one
                // Lesson inserts.
                changeStatusSLI_ID.Value = sliId.ToString();
                changeStatusID.Value = lessonId;
                changeStatusAdminServer.Value = "3";
                // The status the student has now, as its number.
                changeStatusStatus.Value = ((int)current).ToString();
                // PageFunction_Click is told by the CommandArgument which function to run, here
                // the change of status.
                FenvoRo.Tests.Search.AsyncPageEvent.Run(() => PageFunction_Click(new Button { CommandArgument = ((int)Function.AbsenceProtocolChangeStatusFunction).ToString() }, EventArgs.Empty));
            }

            /// <summary>
            /// Read from the session, so it holds the list of the latest Open.
            /// </summary>
            public List<StudentElement> Students => (List<StudentElement>)Session["AbsenceListItem"];

            /// <summary>The teacher's check-in of a student at a time of the day shown: the check-in window's OK.</summary>
            public void CheckIn(int sliId, TimeSpan time)
            {
                hfvCheckinStudentSLI_ID.Value = sliId.ToString();
                // Only the time of day is set; the day is the one the protocol shows.
                radCheckinTime.SelectedTime = time;
                FenvoRo.Tests.Search.AsyncPageEvent.Run(() => PageFunction_Click(new Button { CommandArgument = ((int)Function.AbsenceProtocolCheckinOnStudentFunction).ToString() }, EventArgs.Empty));
            }

            /// <summary>The card administration's check-in of the student searched for: the check-in button of its confirmation.</summary>
            public void CardAdminCheckIn(string userName)
            {
                // A precise search on the user name, so the check-in is for that student alone.
                Precise.Checked = true;
                dataBindGrid.SearchObject = userName;
                FenvoRo.Tests.Search.AsyncPageEvent.Run(() => OKWarning_Click(new Button { CommandArgument = ((int)Function.CardAdminCheckInFunction).ToString() }, EventArgs.Empty));
            }

            /// <summary>A click on the delete of a card reading in the student's card readings.</summary>
            public void DeleteCardReading(int cardLogId)
            {
                // The card reading's ID, as the delete link of the student's card readings gives
                // it.
                hfvDeleteCardLogId.Value = cardLogId.ToString();
                FenvoRo.Tests.Search.AsyncPageEvent.Run(() => PageFunction_Click(new Button { CommandArgument = ((int)Function.AbsenceProtocolDeleteCardEntryFunction).ToString() }, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Requests the absence average page as the student and returns lblStatus after the page's
        /// load. The other labels and the link are created only so the load finds every control it
        /// sets.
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

        /// <summary>
        /// Registers both students of the lesson, elev1 then elev2, at 08:00 today.
        /// </summary>
        private Task Register(string lessonId, AbsenceCodes elev1, AbsenceCodes elev2) => site.Register(lessonId, DateTime.Today.AddHours(8), elev1, elev2);

        private ClassList Open(string lessonId, int paintMode = -1)
        {
            // The URL as the timetables link a lesson: its ID, admin server 3, activity 1a and
            // today's date.
            site.Request("/Absence_protocol/Protocol.aspx", teacher,
                "selectedID=" + lessonId + "&selectedAdminServer=3&username=1a&searchscope=activity&currentday=" + DateTime.Today.ToString("dd-MM-yyyy"));
            var context = HttpContext.Current;
            // The Page is created with no current context, then given this request's context,
            // request and response through its private fields.
            HttpContext.Current = null;
            var page = new Page();
            HttpContext.Current = context;
            foreach (var (field, value) in new (string, object)[] { ("_context", context), ("_request", context.Request), ("_response", context.Response) })
                typeof(Page).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, value);
            // The search box is placed in a FunctionMenu placeholder.
            var menu = new ContentPlaceHolder { ID = "FunctionMenu" };
            page.Controls.Add(menu);
            menu.Controls.Add(new Box());
            var list = new ClassList();
            page.Controls.Add(list);
            list.Hide(); // the result list is hidden until a search fills it, as the markup has it
            // The search state of the absence protocol, as a first search.
            list.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence)
            {
                TypeOfUser = "Absence", SearchType = "Start", SubPageID = Global_asax.PageIDs.AbsenceProtocol
            };
            list.Open();
            // Set after the list is opened, so the paint mode applies to the action that follows,
            // such as ChangeStatus; -1 is the default.
            HttpContext.Current.Session["CurrentPaintMode"] = paintMode;
            return list;
        }

        [Fact]
        public async Task The_protocols_class_list_shows_the_present_and_the_absent_student_of_the_lesson()
        {
            Lesson();
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            var list = Open("B-1");

            Assert.Equal(new[] { ("elev1", AbsenceCodes.Attended), ("elev2", AbsenceCodes.IllegalAbsence) },
                list.Students.Select(s => (s.Studienr, s.Appointments.Single().Status)));
        }

        [Fact]
        public void A_lesson_not_yet_registered_lists_its_students_with_the_default_status()
        {
            Lesson();

            var list = Open("B-1");

            Assert.Equal(new[] { ("elev1", AbsenceCodes.Attended, 0), ("elev2", AbsenceCodes.Attended, 0) },
                list.Students.Select(s => (s.Studienr, s.Appointments.Single().Status, s.Appointments.Single().TooLate)));
        }

        [Fact]
        public async Task A_student_marked_absent_in_the_class_list_is_absent_in_the_protocol_and_in_his_own_absence_percentage()
        {
            Lesson();
            // A second lesson at 09:00 gives each student two lessons, the base of the percentages
            // checked below.
            site.Lesson("B-2", "Matematik", 9);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.Attended);

            // the teacher paints illegal absence (3) and clicks Bo's lesson in the class list
            Open("B-1", paintMode: (int)AbsenceCodes.IllegalAbsence).ChangeStatus(12, "B-1", AbsenceCodes.Attended);

            // Only Bo (12) changed, to the painted status; Anna keeps hers.
            Assert.Equal(new[] { ("elev1", AbsenceCodes.Attended), ("elev2", AbsenceCodes.IllegalAbsence) },
                Open("B-1").Students.Select(s => (s.Studienr, s.Appointments.Single().Status)));
            // Bo is absent in one of his two lessons: 50 %.
            Assert.Equal("50%", OwnPercentage("elev2", 12));
            Assert.Equal("0%", OwnPercentage("elev1", 11));
        }

        [Fact]
        public void A_student_checked_in_late_is_too_late_in_his_card_lesson_and_present_in_the_next_until_the_check_in_is_deleted()
        {
            site.Lesson("B-2", "Matematik", 9);
            Lesson();
            // Every student's attendance comes from card readings, and a lesson without one falls
            // to default status 3.
            site.Db.Execute(@"UPDATE Absence_TimeTable_Students SET UseCard = 1;
UPDATE SkemaBrikkerAdminServers SET DefaultAbsenceCode = 3;");
            // A global setting, put back in the finally block so other tests of the collection do
            // not see it.
            Global_asax.AbsenceSettings.AbsenceCardPresent = true;
            try
            {
                // the teacher checks Anna in at 08:10 from the class list of the first lesson
                Open("B-1").CheckIn(11, new TimeSpan(8, 10, 0));

                var anna = Open("B-1").Students.Single(s => s.Studienr == "elev1");
                // Checked in at 08:10 for the lesson starting at 08:00: too late by 10 minutes.
                Assert.Equal((AbsenceCodes.TooLate, 10), (anna.Appointments.Single().Status, anna.Appointments.Single().TooLate));
                // The check-in counts as present in the 09:00 lesson; Bo, with no reading, has the
                // default status.
                Assert.Equal(new[] { ("elev1", AbsenceCodes.Attended), ("elev2", AbsenceCodes.IllegalAbsence) },
                    Open("B-2").Students.Select(s => (s.Studienr, s.Appointments.Single().Status)));

                // the check-in deleted: Anna is absent again in both lessons
                var list = Open("B-1");
                // The single card reading that the check-in made is deleted by its ID.
                list.DeleteCardReading(Assert.Single(list.Students.Single(s => s.Studienr == "elev1").CardRows).ID);

                // With no reading left, both lessons fall back to the default illegal absence.
                Assert.Equal(AbsenceCodes.IllegalAbsence, Open("B-1").Students.Single(s => s.Studienr == "elev1").Appointments.Single().Status);
                Assert.Equal(AbsenceCodes.IllegalAbsence, Open("B-2").Students.Single(s => s.Studienr == "elev1").Appointments.Single().Status);
            }
            finally
            {
                Global_asax.AbsenceSettings.AbsenceCardPresent = false;
            }
        }

        [Fact]
        public void The_card_administrations_check_in_of_a_student_is_kept_to_be_counted()
        {
            Lesson();

            Open("B-1").CardAdminCheckIn("elev1");

            // One check-in reading (action 1) for Anna, stored with isCalculated 0.
            Assert.Equal(1, site.Db.Count("SELECT COUNT(*) FROM Absence_CardLog WHERE SLI_ID = 11 AND action = 1 AND isCalculated = 0"));
        }

        [Fact]
        public void The_class_list_opens_after_the_card_administrations_check_in_with_the_reading_made_now()
        {
            Lesson();
            Global_asax.AbsenceSettings.AbsenceCardPresent = true;
            try
            {
                // One second back, so a timestamp made within the same second still falls in the
                // range.
                DateTime before = DateTime.Now.AddSeconds(-1);
                Open("B-1").CardAdminCheckIn("elev1");

                var reading = Assert.Single(Open("B-1").Students.Single(s => s.Studienr == "elev1").CardRows);
                Assert.InRange(reading.create_timestamp, before, DateTime.Now);
            }
            finally
            {
                Global_asax.AbsenceSettings.AbsenceCardPresent = false;
            }
        }

        private void Lesson()
        {
            // Lesson B-1, Dansk, at 08:00.
            site.Lesson("B-1", "Dansk", 8);
            // the students' CPR, the lesson's day (RealStartDate/RealEndDate) apart from its times, the admin server's default status
            site.Db.Execute(@"
INSERT INTO SLI (ID, SLI_ID_Student, CPR, GivenName, SurName) VALUES (11, 'elev1', '0101001111', 'Anna', 'Berg'), (12, 'elev2', '0202002222', 'Bo', 'Dahl');
UPDATE Absence_TimeTable_Students SET CPR = (Select CPR From SLI Where SLI.ID = Absence_TimeTable_Students.SLI_ID);
UPDATE Absence_TimeTableNewEntries SET RealEndDateTime = RealEndDate, RealStartDate = '" + DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + @"', RealEndDate = '" + DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + @"';
INSERT INTO SkemaBrikkerAdminServers (SkemaBrikkerAdminServers_ID, DefaultAbsenceCode, AppendTeacherNoteToStudentReason) VALUES (3, 0, 0);");
        }
    }
}
