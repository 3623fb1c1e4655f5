/*
 * Runs the web timetable page with no web server. Open puts the licence flag into the static site
 * settings, builds a fake request with a logged-in user and a stored week view, binds it to the
 * page and runs Page_Load. The tests then press the search button handler, or run PreRender and
 * render the week table. The nested Page subclass creates every control field the page declares by
 * reflection, so the handlers find their controls as the markup would make them. Each test gets a
 * fresh database with two students, a teacher and four lessons spread over two weeks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Timetable
{
    // The web timetable (/WebTimeTable/default.aspx) driven in process: the page's Page_Load, PreRender and search button with the controls its
    // markup declares, for a user logged in on a site whose settings hold the timetable licence (and on one whose don't).
    [Collection("Global_asax")]
    public partial class WebTimeTableTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// The Monday of the seeded week; the stored view date and the lesson rows are placed
        /// around it.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 12, 7);

        // The page with each control of its designer file made and placed in its form, as the markup makes them.
        private class Page : WebTimeTable
        {
            public Page()
            {
                var form = new HtmlForm { ID = "form1" };
                Controls.Add(form);
                // DeclaredOnly keeps to the fields of WebTimeTable itself rather than those of
                // System.Web.UI.Page, and the null check skips any control the base constructor
                // already made.
                foreach (var field in typeof(WebTimeTable).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => typeof(Control).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(this) == null))
                {
                    // Activator needs a parameterless constructor; an HtmlGenericControl is given
                    // the div tag, and the others take their defaults.
                    var control = field.FieldType == typeof(HtmlGenericControl) ? new HtmlGenericControl("div") : (Control)Activator.CreateInstance(field.FieldType);
                    // The field name is the ID the markup gives the control, so FindControl and
                    // the rendered names match those of the hosted page.
                    control.ID = field.Name;
                    field.SetValue(this, control);
                    form.Controls.Add(control);
                }
                // These options carry only the scope, while the hosted page's values have more
                // text after a bar. Search compares only the text before the first bar, so it
                // matches both forms.
                foreach (var scope in new[] { "all", "course", "student", "teacher", "room", "autocomplete" })
                    SearchOption.Items.Add(new System.Web.UI.WebControls.ListItem { Value = scope });
            }

            public void LoadPage() => Page_Load(this, EventArgs.Empty);

            /// <summary>
            /// Exposes the protected text box so a test can read what Page_Load left in it.
            /// </summary>
            public new System.Web.UI.WebControls.TextBox SearchText => base.SearchText;

            /// <summary>The search button pressed on the text typed, in the search option chosen; the hits the page shows.</summary>
            public string Search(string option, string text)
            {
                SearchOption.ClearSelection();
                // First throws when no option has the scope, so a mistyped scope fails the test at
                // once.
                SearchOption.Items.Cast<System.Web.UI.WebControls.ListItem>().First(i => i.Value.Split('|')[0] == option).Selected = true;
                SearchText.Text = text;
                Login.Value = DisplayName.Value = ""; // a new text typed, no hit of an earlier search chosen
                StartSearch_Click(StartSearch, EventArgs.Empty);
                return SearchHits.Text;
            }

            public string Week()
            {
                // The PreRender handler is private to WebTimeTable, so it is reached by reflection
                // on the base type. It builds the week into SchemaViewTable, which is then
                // rendered to a string.
                typeof(WebTimeTable).GetMethod("WebTimeTable_PreRender", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] { this, EventArgs.Empty });
                var html = new StringWriter();
                SchemaViewTable.RenderControl(new HtmlTextWriter(html));
                return html.ToString();
            }
        }

        /// <summary>
        /// The first student and the teacher share Monday's Mathematics, Friday's English and the
        /// next Monday's History. Biology on Tuesday belongs only to the second student and to a
        /// teacher code with no link row, so either user's week shows exactly two lessons.
        /// </summary>
        public WebTimeTableTests()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, CPR, UserTypes_ID) VALUES
 (1, 'anha01', 'SCHOOL', 'Anna Hansen', '0101', 1), (2, 'bola02', 'SCHOOL', 'Bo Larsen', '0202', 1), (3, 'tite01', 'SCHOOL', 'Tina Teacher', '0303', 0);
INSERT INTO SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, Subject, Teacher, Activity, Dato, RealStartDate, RealEndDate, RealStartDateTime, RealEndDateTime, Location) VALUES
 (1, 'L1', 'Mathematics', 'TT', '1a ma', '07-12-2026', '2026-12-07 00:00:00.0000000', '2026-12-07 00:00:00.0000000', '2026-12-07 08:00:00.0000000', '2026-12-07 09:30:00.0000000', 'Room 12'),
 (1, 'L2', 'English', 'TT', '1a en', '11-12-2026', '2026-12-11 00:00:00.0000000', '2026-12-11 00:00:00.0000000', '2026-12-11 10:00:00.0000000', '2026-12-11 11:30:00.0000000', 'Room 14'),
 (1, 'L3', 'Biology', 'XX', '2b bi', '08-12-2026', '2026-12-08 00:00:00.0000000', '2026-12-08 00:00:00.0000000', '2026-12-08 08:00:00.0000000', '2026-12-08 09:30:00.0000000', 'Room 20'),
 (1, 'L4', 'History', 'TT', '1a hi', '14-12-2026', '2026-12-14 00:00:00.0000000', '2026-12-14 00:00:00.0000000', '2026-12-14 08:00:00.0000000', '2026-12-14 09:30:00.0000000', 'Room 12');
INSERT INTO SkemaBrikker_Students (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0101'), (1, 'L2', '0101'), (1, 'L3', '0202'), (1, 'L4', '0101');
INSERT INTO SkemaBrikker_Teachers (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0303'), (1, 'L2', '0303'), (1, 'L4', '0303');");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            db.Dispose();
        }

        private static Page Open(string userName, string userType, bool licensed)
        {
            // Set before Page_Load runs, because the licence check reads these settings.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { WebSchemaLicense = licensed } };
            // a page made outside a request reads no configuration of one
            HttpContext.Current = null;
            var page = new Page { ClientIDMode = ClientIDMode.AutoID };
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "WebTimeTable/default.aspx", "", new StringWriter()))
            { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = userName, UserType = userType, FullNameDisplay = userName, LanguageID = LanguageTypes.en });
            // the week view of the week of 7 December, as the page keeps the view chosen
            context.Session["currentViewDate"] = Monday.AddDays(2);
            context.Session["currentViewType"] = "SchemaView";
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            // Page_Load has already run when Open returns, so an unlicensed page has redirected
            // before the test looks at it.
            page.LoadPage();
            return page;
        }

        [Fact]
        public void A_student_and_a_teacher_see_the_week_with_their_two_lessons()
        {
            // The same week is checked once as a student and once as an employee, each with a
            // fresh page and request.
            foreach (var user in new[] { ("anha01", "student"), ("tite01", "employee") })
            {
                var week = Open(user.Item1, user.Item2, licensed: true).Week();

                Assert.Contains("Mathematics", week);
                Assert.Contains("English", week);
                Assert.DoesNotContain("Biology", week);  // another student's lesson, without this teacher
                Assert.DoesNotContain("History", week);  // the next week
                // Compares positions in the rendered HTML, so the week must draw the Monday lesson
                // before the Friday one.
                Assert.True(week.IndexOf("Mathematics") < week.IndexOf("English"), "Monday's lesson comes before Friday's");
            }
        }

        [Fact]
        public void The_course_search_lists_the_courses_whose_name_begins_with_the_text()
        {
            // The key is the course code shown in bold, and the second column is the name shown
            // after it.
            db.Execute("INSERT INTO Table_Aktivitet (Aktivitet, Kort_betegnelse) VALUES ('1a ma', '1a Mathematics'), ('1a en', '1a English'), ('2b bi', '2b Biology');");

            string hits = Open("tite01", "employee", licensed: true).Search("course", "1a");

            Assert.Contains("<b>1a ma</b><br>1a Mathematics", hits);
            Assert.Contains("<b>1a en</b><br>1a English", hits);
            Assert.DoesNotContain("Biology", hits);
        }

        [Fact]
        public void Without_the_timetable_licence_the_page_sends_to_the_error_page_with_its_message()
        {
            var page = Open("anha01", "student", licensed: false);

            Assert.Equal("/ErrorMessage.aspx", HttpContext.Current.Response.RedirectLocation);
            Assert.NotNull(HttpContext.Current.Session["ErrorMessage"]);
            Assert.Equal("", page.SearchText.Text);  // the page stopped before it showed anything
        }
    }
}
