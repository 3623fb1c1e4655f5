/*
 * Tests the pages that host the search in two ways. Over HTTP, SiteFixture's started site answers
 * each page asked for without a log-in with a redirect, and answers the autocomplete web method
 * with an error. In process, small nested subclasses expose protected controls and add an Open
 * that runs the page against HttpContext.Current as LoggedInRequest.Begin sets it up. The
 * in-process tests share the static Global_asax fields (userManagement, WebSiteSettings,
 * objEventLog) and HttpContext.Current. So each test sets what it needs before Open, and Dispose
 * clears the context.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The pages that host the search, opened on the started site without a log-in: each is built from its markup
    // and sends the visitor to the log-in page (the site holds no valid licence, so the log-in refuses).
    [Collection("Site")]
    public class SearchPagesOverHttpTests
    {
        /// <summary>
        /// Shared by every test of the "Site" collection; it supplies the site's base Address and
        /// new HTTP clients.
        /// </summary>
        private readonly SiteFixture site;

        public SearchPagesOverHttpTests(SiteFixture site) => this.site = site;

        /// <summary>
        /// The expected Location puts the asked-for path, query included, into ReturnUrl through
        /// HttpUtility.UrlEncode, so "/PrintPage.aspx?PreView=1" becomes
        /// "ReturnUrl=%2fPrintPage.aspx%3fPreView%3d1".
        /// </summary>
        [Theory]
        [InlineData("/ELDANOR_web/Search_Page/SearchPage.aspx")]
        [InlineData("/FenvoRo/PrintPage.aspx")]
        [InlineData("/PrintPage.aspx?PreView=1")]
        [InlineData("/print/ReadPreviewImage.aspx?Template=Letter&EntryType=0")]
        [InlineData("/Website/InfoPage.aspx?TYPE=S&LOGIN=anha01")]
        [InlineData("/ELDANOR-Admin/Moduler/BigPict.aspx?LOGIN=anha01&PICTURESIZE=128")]
        public async Task A_search_page_without_a_log_in_sends_to_the_log_in(string url)
        {
            // The 302 is read from this first response, so the test depends on the client handing
            // back the redirect rather than following it.
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + url);

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // OriginalString compares the header exactly as the site sent it, a relative
                // address not resolved against the host.
                Assert.Equal("/Login/Default.aspx?ReturnUrl=" + HttpUtility.UrlEncode(url), response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task The_autocomplete_service_gives_no_suggestions_without_a_logged_in_user()
        {
            using (var client = site.NewClient())
            {
                // The form fields prefixText and contextKey are posted as the web method's named
                // parameters.
                var response = await client.PostAsync(SiteFixture.Address + "/FenvoRo/Search.asmx/SearchAll",
                    new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { ["prefixText"] = "Han", ["contextKey"] = "all" }));

                // the search is on (the site's setting SearchAutoComplete) and reads the session's user, which there is none of
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                // A string array answer from the service would be serialized as an ArrayOfString
                // element, so its absence shows no suggestion list was written.
                Assert.DoesNotContain("ArrayOfString", await response.Content.ReadAsStringAsync());
            }
        }
    }

    // The picture pop-up and the print page driven in process, behind the log-in: an employee's session.
    [Collection("Global_asax")]
    public class SearchPagesInProcessTests : System.IDisposable
    {
        /// <summary>
        /// Each nested page gives Open, which runs the whole page lifecycle through ProcessRequest
        /// on the current context; BigPict also supplies the userPict image the page's markup would
        /// declare and exposes it as Picture.
        /// </summary>
        private class BigPict : BigPictPage
        {
            public BigPict() { userPict = new HtmlImage(); }
            public HtmlImage Picture => userPict;
            public void Open() => ProcessRequest(HttpContext.Current);
        }

        private class Print : PrintPagePrint
        {
            /// <summary>
            /// Adds a form control with the ID form1 to the page before it is processed.
            /// </summary>
            public Print() { Controls.Add(new HtmlForm { ID = "form1" }); }
            public void Open() => ProcessRequest(HttpContext.Current);
        }

        private class PreviewImage : ReadPreviewImage
        {
            public void Open() => ProcessRequest(HttpContext.Current);
        }

        private class GeneralSearch : SearchPage
        {
            public void Open() => ProcessRequest(HttpContext.Current);
        }

        private class InfoCard : InfoPage
        {
            /// <summary>
            /// Calls AbsencePages.AllControls on the card when it is built, because the properties
            /// below read lblLogin, lblDisplayname, lblType, SchoolComunity and lblCellNumber
            /// directly.
            /// </summary>
            public InfoCard() { FenvoRo.Tests.Absence.AbsencePages.AllControls(this); }
            /// <summary>
            /// Joins login, display name and type with " | " and appends the school-community label
            /// only when its panel is visible, e.g. "anha01 | Anna Hansen | student |
            /// schoolcommnunity" in the test below.
            /// </summary>
            public string Shown => lblLogin.Text + " | " + lblDisplayname.Text + " | " + lblType.Text + (SchoolComunity.Visible ? " | " + LblSchoolComunity.Text : "");
            public string Mobile => lblCellNumber.Text;
            public void Open() => FenvoRo.Tests.Absence.AbsencePages.Load(this);
        }

        private class MergeListSearch : FenvoRo.PrintPage
        {
            public void Open() => ProcessRequest(HttpContext.Current);
        }

        /// <summary>
        /// Builds the page while HttpContext.Current is null, then puts the context back.
        /// Construction sees no current request, while Open later runs on the request
        /// LoggedInRequest.Begin set up. Two tests write the same steps out inline.
        /// </summary>
        private static T NewPage<T>() where T : new()
        {
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new T();
            HttpContext.Current = context;
            return page;
        }

        /// <summary>
        /// Runs before each test: a fresh UserManagement and a logged-in request for the picture
        /// pop-up, whose query carries LOGIN=anha01 and PICTURESIZE=128. A test that needs another
        /// page begins its own request over this one.
        /// </summary>
        public SearchPagesInProcessTests()
        {
            Global_asax.userManagement = new UserManagement.UserManagement();
            LoggedInRequest.Begin("ELDANOR-Admin/Moduler/BigPict.aspx", "LOGIN=anha01&PICTURESIZE=128");
        }

        /// <summary>
        /// Clears the static context so the next test in the collection does not run on this test's
        /// request.
        /// </summary>
        public void Dispose() => HttpContext.Current = null;

        [Fact]
        public void The_picture_pop_up_shows_the_users_picture_in_the_size_asked_for()
        {
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new BigPict();
            HttpContext.Current = context;

            page.Open();

            // 128 is the PICTURESIZE value from the query that the constructor's request carries.
            Assert.Equal(128, page.Picture.Width);
            // the address names the picture encrypted, as the picture handler reads it
            Assert.StartsWith("/GetImage.ashx?", page.Picture.Src);
            // Splits the image address at '?' and parses the part after it; each value is then
            // decrypted with the site's sPicHash, as a reader of that address would do.
            var query = HttpUtility.ParseQueryString(page.Picture.Src.Split('?')[1]);
            string Decrypted(string name) => ELDANOR.Data.Utilities.PasswordCrypto.Decrypt(query[name], Global_asax.userManagement.sPicHash);
            // The decrypted type text is parsed back into PictureTypes and must name User.
            Assert.Equal(ELDANOR.Common.PictureTypes.User, (ELDANOR.Common.PictureTypes)System.Enum.Parse(typeof(ELDANOR.Common.PictureTypes), Decrypted("type")));
            Assert.Equal("anha01", Decrypted("id"));
            Assert.Equal("128", Decrypted("picturesize"));
        }

        [Fact]
        public void The_search_pages_refuse_a_user_outside_the_search_groups_and_a_site_without_the_merge_list_licence()
        {
            // A fresh request for the general search page replaces the constructor's one; the
            // page's refusal is seen as code "34" in the first slot of the session's ErrorMessage
            // array plus a redirect to the error page.
            LoggedInRequest.Begin("ELDANOR_web/Search_Page/SearchPage.aspx");
            NewPage<GeneralSearch>().Open();
            Assert.Equal("34", ((string[])HttpContext.Current.Session["ErrorMessage"])[0]);
            Assert.Equal("/ErrorMessage.aspx", HttpContext.Current.Response.RedirectLocation);

            // One settings entry with MergeListLicense false is set before the merge-list page
            // runs, and a new request is begun; its refusal is code "6".
            Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings { MergeListLicense = false } };
            LoggedInRequest.Begin("FenvoRo/PrintPage.aspx");
            NewPage<MergeListSearch>().Open();
            Assert.Equal("6", ((string[])HttpContext.Current.Session["ErrorMessage"])[0]);
            Assert.Equal("/ErrorMessage.aspx", HttpContext.Current.Response.RedirectLocation);
        }

        [Fact]
        public void The_info_card_of_a_student_the_search_finds_shows_him_and_that_he_lives_in_the_community_home()
        {
            using (var db = new TestDatabase())
            {
                // Points the user management at the test database's file so the page reads the
                // rows inserted below.
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
                Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings { AbsenceLicense = true } };
                // ConfigurationTable row 1 is the template that PrimaryTemplateNumber 1 refers to;
                // SchoolCommunityHome 1 is what the expected text's fourth part depends on.
                db.Execute(@"INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID, PrimaryTemplateNumber, SchoolCommunityHome) VALUES (11, 'anha01', 'SCHOOL', 'Anna Hansen', 1, 1, 1);");
                LoggedInRequest.Begin("Website/InfoPage.aspx", "TYPE=S&LOGIN=anha01");
                var card = NewPage<InfoCard>();

                card.Open();

                Assert.Equal("anha01 | Anna Hansen | student | schoolcommnunity", card.Shown);
            }
        }

        /// <summary>
        /// show 1 gives the label "mobile 20000011" from the ActivitiesSMSPhoneNumbers row, and
        /// show 0 leaves it empty.
        /// </summary>
        [Theory]
        [InlineData(1, "mobile 20000011")]
        [InlineData(0, "")]
        public void The_info_card_shows_a_students_mobile_number_only_when_the_sites_settings_allow_it(int show, string mobile)
        {
            using (var db = new TestDatabase())
            {
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
                // Sets an event log on Global_asax for this test.
                Global_asax.objEventLog = new System.Diagnostics.EventLog("Application", ".", "UMS Web");
                db.Execute(@"INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID, PrimaryTemplateNumber) VALUES (11, 'anha01', 'SCHOOL', 'Anna Hansen', 1, 1);
INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PhoneNumber) VALUES ('anha01', '20000011');");
                // the site's settings row says whether a student's mobile number is shown; the teacher logs in through the log-in page
                db.LoadSite("ShowMobilephoneStudent = " + show).AbsenceLicense = true;
                // The teacher logs in first; the info card's request is begun next, and only then
                // is the teacher kept in that request's session. Keeping the teacher before Begin
                // would put him in a session the card never reads.
                var teacher = db.LogIn("teacher1");
                LoggedInRequest.Begin("Website/InfoPage.aspx", "TYPE=S&LOGIN=anha01");
                Global_asax.KeepLoggedInUser(HttpContext.Current.Session, teacher);
                var card = NewPage<InfoCard>();

                card.Open();

                Assert.Equal(mobile, card.Mobile);
            }
        }

        /// <summary>
        /// With the licence, the response body holds the stored preview bytes; without it, the body
        /// holds a script that sends the top window to the error page.
        /// </summary>
        [Theory]
        [InlineData(true, "PREVIEW-OF-LETTER")]
        [InlineData(false, "top.location.replace('/ErrorMessage.aspx')")]
        public void The_merge_letter_preview_image_is_sent_only_on_a_site_with_the_merge_list_licence(bool licensed, string answer)
        {
            using (var db = new TestDatabase())
            {
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
                // The row is written with a parameter because PrintPreview takes binary data.
                // Description 'Letter' and EntryType 0 match the query Template=Letter&EntryType=0
                // begun below.
                using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + db.File))
                {
                    connection.Open();
                    var insert = new Microsoft.Data.SqlClient.SqlCommand("INSERT INTO ActivitiesWebMergeLists (Description, EntryType, PrintPreview) VALUES ('Letter', 0, @Image)", connection);
                    insert.Parameters.AddWithValue("@Image", System.Text.Encoding.ASCII.GetBytes("PREVIEW-OF-LETTER"));
                    insert.ExecuteNonQuery();
                }
                Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings { MergeListLicense = licensed } };
                LoggedInRequest.Begin("print/ReadPreviewImage.aspx", "Template=Letter&EntryType=0");

                NewPage<PreviewImage>().Open();
                // Flushing pushes the buffered response into LoggedInRequest.Output so the answer
                // can be searched for.
                HttpContext.Current.Response.Flush();

                Assert.Contains(answer, LoggedInRequest.Output.ToString());
                // The null-conditional index gives null when the session holds no ErrorMessage,
                // which is the licensed case.
                Assert.Equal(licensed ? null : "6", ((string[])HttpContext.Current.Session["ErrorMessage"])?[0]);
            }
        }

        /// <summary>
        /// With an empty query the page prints; with PreView=1 it shows the letters without the
        /// window.print() call.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("PreView=1", false)]
        public void The_print_page_shows_the_prepared_letters_and_prints_them_unless_previewed(string query, bool prints)
        {
            LoggedInRequest.Begin("PrintPage.aspx", query);
            // The letters to print are read from the session's HTML entry, so it is filled before
            // the page opens.
            HttpContext.Current.Session["HTML"] = "<p>Dear Anna Hansen</p>";
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new Print();
            HttpContext.Current = context;

            page.Open();
            HttpContext.Current.Response.Flush();

            string html = LoggedInRequest.Output.ToString();
            Assert.Contains("<p>Dear Anna Hansen</p>", html);
            Assert.Equal(prints, html.Contains("window.print();"));
        }
    }
}
