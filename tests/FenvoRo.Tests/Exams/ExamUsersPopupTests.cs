/*
 * Tests that the exam pop-up adds students to a monitored exam and moves them from a clashing
 * exam, running the page in process against a seeded test database. Popup fills the page's control
 * fields itself and invokes its private click handlers by name. Open gives each call a fresh
 * request and session that carry exam 1's day and its 09:00 to 12:00 hours, with an employee
 * logged in. Participants reads the stored result straight from the database. The tests share
 * Global_asax statics, so the collection attribute keeps them from running in parallel with other
 * tests that use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Mono;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // Adding participants to a monitored exam with the exam's pop-up (ExamUsersPopup), driven in process for an
    // employee on a site whose settings hold the exam licence: a free student is added, one who sits another exam at
    // the same time is only offered for moving, and moving takes her out of the other exam into this one.
    [Collection("Global_asax")]
    public class ExamUsersPopupTests : IDisposable
    {
        /// <summary>
        /// A new database per test, because xUnit builds a new instance of the class for each fact;
        /// Dispose removes it.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        /// <summary>
        /// The page is never parsed from markup, so its designer fields would be null; this
        /// subclass fills them before any handler runs.
        /// </summary>
        private class Popup : ExamUsersPopup
        {
            public Popup()
            {
                // Only the instance fields declared on ExamUsersPopup itself whose type is a
                // Control; fields of type HtmlGenericControl are left null.
                foreach (var field in typeof(ExamUsersPopup).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => typeof(Control).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(System.Web.UI.HtmlControls.HtmlGenericControl)))
                {
                    var control = (Control)Activator.CreateInstance(field.FieldType);
                    // The ID is the field's name, so finding a control by its field name gives
                    // this same instance.
                    control.ID = field.Name;
                    field.SetValue(this, control);
                    // Adding each control to the page puts it in the page's control tree, as
                    // parsed markup would.
                    Controls.Add(control);
                }
            }

            /// <summary>
            /// The label the add handler fills with the users who can only be moved; each name is
            /// followed by "&lt;br /&gt;", and it is empty when there are none.
            /// </summary>
            public string Moveable => lblCanBeMoved.Text;

            /// <summary>
            /// Acts as if the user had been picked in the search list and the named button clicked:
            /// the item is added already selected, then the private handler gets (this,
            /// EventArgs.Empty).
            /// </summary>
            public void Choose(string userName, string handler)
            {
                SearchResult.Items.Add(new ListItem(userName, userName) { Selected = true });
                // The current context is saved so it can be put back however the handler ends.
                var previous = SynchronizationContext.Current;
                var requestContext = new PageSynchronizationContext();
                // The handler runs while a PageSynchronizationContext is current, and Run is
                // called on it before this method returns.
                SynchronizationContext.SetSynchronizationContext(requestContext);
                try
                {
                    // A handler name that does not exist makes GetMethod return null, so Invoke
                    // then throws NullReferenceException; an exception inside the handler arrives
                    // wrapped in TargetInvocationException.
                    typeof(ExamUsersPopup).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] { this, EventArgs.Empty });
                    requestContext.Run();
                }
                finally
                {
                    // Putting the saved context back keeps the page's context from staying on the
                    // test thread.
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
        }

        /// <summary>
        /// Seeds three exams on one day: exam 1 from 09:00 to 12:00, exam 2 from 10:00 to 11:00
        /// holding the second student, and exam 3 from 12:00 to 13:00 holding the first. The
        /// participant rows refer to exams 2 and 3 by the order the exams are inserted.
        /// </summary>
        public ExamUsersPopupTests()
        {
            // Gives the ASP.NET runtime an application path and a virtual root, which in-process
            // requests need.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Static state shared by the whole process: user management reads this test's
            // database, and the only site settings row carries the exam licence.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { ExamLicense = true } };
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES (1, 'anha01', 'SCHOOL', 'Anna Hansen', 1), (2, 'bola02', 'SCHOOL', 'Bo Larsen', 1);
INSERT INTO Exams_Monitored (EventName, ExamDate, StartTime, EndTime, ExtendEndTime) VALUES
 ('Mathematics A', '2026-12-14 00:00:00.0000000', '09:00', '12:00', 0),
 ('English B', '2026-12-14 00:00:00.0000000', '10:00', '11:00', 0),
 ('History C', '2026-12-14 00:00:00.0000000', '12:00', '13:00', 0);
INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName) VALUES (2, 'bola02'), (3, 'anha01');");
        }

        /// <summary>
        /// Clearing the current context stops this test's request from being seen by the next test
        /// on the thread.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
            db.Dispose();
        }

        /// <summary>
        /// Each call builds a new page, request and session, so a second Open starts with nothing
        /// left from the first.
        /// </summary>
        private static Popup Open()
        {
            HttpContext.Current = null;
            var page = new Popup { ClientIDMode = ClientIDMode.AutoID };
            // The response is written to a StringWriter that nothing reads.
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "UMS_FULL_DLL/FenvoRo2/ExamUsersPopup.aspx", "", new StringWriter()))
            { ApplicationInstance = new HttpApplication() };
            // An in-process session that holds the logged-in employee and the exam values below.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = "tite01", UserType = "employee", LanguageID = LanguageTypes.en });
            // what the exam pop-up keeps when its add-user button opens this one: the exam and its time
            context.Session["ID"] = 1;
            // The day is written day-month-year. With 09:00 to 12:00, exam 2 (10:00 to 11:00) lies
            // inside this time, while exam 3 begins at 12:00, the moment this one ends.
            context.Session["ActionType"] = "user";
            context.Session["ExamDate"] = "14-12-2026";
            context.Session["ExamStarttime"] = "09:00";
            context.Session["ExamEndtime"] = "12:00";
            // Page has no public way to take a context, so its non-public SetContext binds the
            // page to this request and its session.
            typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            return page;
        }

        /// <summary>
        /// The participant user names of one exam, sorted, so a test can compare them with an
        /// ordered array.
        /// </summary>
        private string[] Participants(int exam)
        {
            var names = new List<string>();
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + db.File))
            {
                connection.Open();
                var reader = new Microsoft.Data.SqlClient.SqlCommand("SELECT UserName FROM Exams_Monitored_ManualParticipants WHERE Exams_Monitored_ID = " + exam + " ORDER BY UserName", connection).ExecuteReader();
                while (reader.Read()) names.Add((string)reader["UserName"]);
            }
            return names.ToArray();
        }

        /// <summary>
        /// The first student is in exam 3, which starts at 12:00 as exam 1 ends. She is added to
        /// exam 1, nothing is offered for moving, and exam 3 still has her.
        /// </summary>
        [Fact]
        public void An_exam_that_ends_when_this_one_begins_or_after_it_ends_is_no_hindrance()
        {
            var popup = Open();
            popup.Choose("anha01", "AddButton_Click");

            Assert.Equal("", popup.Moveable);
            Assert.Equal(new[] { "anha01" }, Participants(1));
            Assert.Equal(new[] { "anha01" }, Participants(3));
        }

        /// <summary>
        /// The first add uses a page of its own. The second student's exam 2 (10:00 to 11:00)
        /// overlaps 09:00 to 12:00, so the add only offers him for moving. The move, on the same
        /// popup, puts him in exam 1, empties exam 2 and leaves exam 3 alone.
        /// </summary>
        [Fact]
        public void Two_students_are_added_to_the_exam_one_of_them_moved_from_an_exam_at_the_same_time()
        {
            Open().Choose("anha01", "AddButton_Click");

            var popup = Open();
            popup.Choose("bola02", "AddButton_Click");
            Assert.Equal("bola02<br />", popup.Moveable);
            Assert.Equal(new[] { "anha01" }, Participants(1));

            popup.Choose("bola02", "btnMoveStudent_Click");

            Assert.Equal(new[] { "anha01", "bola02" }, Participants(1));
            Assert.Empty(Participants(2));
            Assert.Equal(new[] { "anha01" }, Participants(3));
        }
    }
}
