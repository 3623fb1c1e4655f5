/*
 * Tests the result list of the general search page in three setups. A minimal ResultList sits on a
 * bare Page and has its DataBindGrid awaited directly. A WholeResultList, whose every control
 * field is filled by reflection, sits on a Page wired to the current request and is driven through
 * PreRender and the click handlers with AsyncPageEvent.Run. The control loaded from its .ascx runs
 * inside a MarkupSite and is reached through MarshalByRefObject classes. Each test gets a new
 * database with three students and a logged-in request. Because Global_asax state is static,
 * dataBindGrid and WebSiteSettings are set before the page event runs.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The search result list of the general search page (SearchResultControl.DataBindGrid) as the page holds it:
    // the search box in the master's FunctionMenu, the result list beside it, an employee logged in on a licensed site;
    // and the same list on the card administration, with the day's card readings.
    [Collection("Global_asax")]
    public class SearchResultControlTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// database, which Dispose removes.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        /// <summary>
        /// Stands in for the master page's search box: the ID searchcontrol, the text box, a scope
        /// list whose six items use the scope as both text and value, the autocomplete extender and
        /// the three hidden inputs.
        /// </summary>
        private class Box : SearchControls
        {
            public Box()
            {
                ID = "searchcontrol";
                Controls.Add(SearchText = new TextBox { ID = "SearchText" });
                Controls.Add(SearchOption = new DropDownList { ID = "SearchOption" });
                foreach (var scope in new[] { "all", "student", "employee", "course", "guest", "mass" })
                    SearchOption.Items.Add(new ListItem(scope, scope));
                Controls.Add(SearchAutoCompleteExtender = new AjaxControlToolkit.AutoCompleteExtender { ID = "SearchAutoCompleteExtender" });
                Controls.Add(Type = new HtmlInputText { ID = "Type" });
                Controls.Add(DisplayName = new HtmlInputText { ID = "DisplayName" });
                Controls.Add(Login = new HtmlInputText { ID = "Login" });
            }
        }

        /// <summary>
        /// Holds just the two divs, the data list and the two check boxes the minimal search needs;
        /// Result reads the bound DataView rather than rendered items, so the search's rows can be
        /// checked without an item template.
        /// </summary>
        private class ResultList : SearchResultControl
        {
            public ResultList()
            {
                ID = "SearchResultCtl";
                foreach (var div in new[] { RightSideContentDiv = new HtmlGenericControl("div"), FunctionPanelHeaderDiv = new HtmlGenericControl("div") })
                    Controls.Add(div);
                Controls.Add(SearchDataList = new DataList());
                Controls.Add(Precise = new CheckBox());
                Controls.Add(DrillDown = new CheckBox());
            }

            public DataView Result => (DataView)SearchDataList.DataSource;
        }

        // The rows of a result list as its markup's item template makes them.
        private class ResultRow : ITemplate
        {
            /// <summary>
            /// Makes each item a Selected check box plus three labels bound to TYPE, LOGIN and
            /// DISPLAYNAME. Each label's DataBinding reads its row through its naming container,
            /// the DataListItem.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new CheckBox { ID = "Selected" });
                foreach (var (id, column) in new[] { ("lblObjectTypeShort", "TYPE"), ("lblLoginName", "LOGIN"), ("lblObjectName", "DISPLAYNAME") })
                {
                    var label = new Label { ID = id };
                    // The lambda captures this iteration's label and column, so each label reads
                    // its own column.
                    label.DataBinding += (s, e) => label.Text = System.Convert.ToString(((DataRowView)((DataListItem)label.NamingContainer).DataItem)[column]);
                    container.Controls.Add(label);
                }
            }
        }

        // The whole result list as its markup holds it: every control the class declares.
        private class WholeResultList : SearchResultControl
        {
            public WholeResultList()
            {
                ID = "SearchResultCtl";
                // Walks the instance fields of SearchResultControl, public and non-public. It
                // skips fields that are not controls, abstract control types, and fields already
                // holding a control.
                foreach (var field in typeof(SearchResultControl).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                {
                    if (!typeof(Control).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract || field.GetValue(this) != null)
                        continue;
                    // HtmlGenericControl is made as a div; any other type comes from its
                    // parameterless constructor. The field's name becomes the ID so FindControl
                    // finds it by that name.
                    var control = field.FieldType == typeof(HtmlGenericControl) ? new HtmlGenericControl("div") : (Control)System.Activator.CreateInstance(field.FieldType);
                    control.ID = field.Name;
                    if (control is DataList list)
                        list.ItemTemplate = new ResultRow();
                    field.SetValue(this, control);
                    Controls.Add(control);
                }
            }

            // the list is made at the page's PreRender, after the clicks' handlers
            public void Load() => AsyncPageEvent.Run(() => OnPreRender(System.EventArgs.Empty));

            public DataList List => SearchDataList;

            /// <summary>A click on the CSV button, then on the OK of the CSV dialog it opens.</summary>
            public void ClickCsvAndOk()
            {
                // Each handler gets a Button whose CommandArgument is the function's number as
                // text; the first call runs the CSV button, the second the OK of its dialog.
                AsyncPageEvent.Run(() => PageFunction_Click(new Button { CommandArgument = ((int)Function.CSVButtonFunction).ToString() }, System.EventArgs.Empty));
                AsyncPageEvent.Run(() => OKWarning_Click(new Button { CommandArgument = ((int)Function.CSVButtonFunction).ToString() }, System.EventArgs.Empty));
            }

            /// <summary>A click on the function panel's "add to the recipient list" button.</summary>
            public void ClickAddToList() =>
                AsyncPageEvent.Run(() => PageFunction_Click(new Button { CommandArgument = ((int)Function.AddToShoppingCartFunction).ToString() }, System.EventArgs.Empty));

            public string HitCount => hitCountLbl.Text;

            /// <summary>A click on the OK of the warning the function "delete multiple users" opens.</summary>
            public void ClickOkToDeleteMassUsers() =>
                AsyncPageEvent.Run(() => OKWarning_Click(new Button { CommandArgument = ((int)Function.DeleteMassUserFunction).ToString() }, System.EventArgs.Empty));
        }

        /// <summary>The whole result list on a page that is the request's handler, the search box in its FunctionMenu.</summary>
        private static WholeResultList OnPage()
        {
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new Page();
            HttpContext.Current = context;
            // the page is the request's, as the handler of it
            foreach (var (field, value) in new (string, object)[] { ("_context", context), ("_request", context.Request), ("_response", context.Response) })
                typeof(Page).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, value);
            var menu = new ContentPlaceHolder { ID = "FunctionMenu" };
            page.Controls.Add(menu);
            menu.Controls.Add(new Box());
            var list = new WholeResultList();
            page.Controls.Add(list);
            return list;
        }

        /// <summary>
        /// Three students, two named Hansen, so a search for "Hansen" has two hits and one for
        /// "Larsen" has one.
        /// </summary>
        public SearchResultControlTests()
        {
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES
 (11, 'anha01', 'SCHOOL', 'Anna Hansen', 1),
 (12, 'bohn02', 'SCHOOL', 'Bo Hansen', 1),
 (13, 'cila03', 'SCHOOL', 'Cilla Larsen', 1);");

            LoggedInRequest.Begin("Search_Page/SearchPage.aspx");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            db.Dispose();
        }

        /// <summary>
        /// The list sits in a Panel beside the FunctionMenu placeholder that holds the search box.
        /// DataBindGrid is awaited directly, with no page event, using the search text, scope and
        /// shopping-cart setting given.
        /// </summary>
        private static async Task<ResultList> Search(string text, string scope)
        {
            // a page outside a hosted site reads no configuration of a request
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new Page();
            HttpContext.Current = context;
            var menu = new ContentPlaceHolder { ID = "FunctionMenu" };
            var holder = new Panel();
            page.Controls.Add(holder);
            holder.Controls.Add(menu);
            menu.Controls.Add(new Box());
            var list = new ResultList();
            holder.Controls.Add(list);
            list.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Search)
            {
                TypeOfUser = "Search", AllowShoppingCart = true, SearchObject = text, SearchScope = scope
            };

            await list.DataBindGrid();
            return list;
        }

        [Fact]
        public void The_list_shows_what_the_search_finds_and_its_functions_mark_missing_numbers_add_recipients_and_export_CSV()
        {
            // Only Anna gets a mobile number, so only Bo should be marked when missing numbers are
            // shown.
            db.Execute("UPDATE Students SET MobilePhone = '+4512345678' WHERE Studienr = 'anha01'");
            var list = OnPage();
            list.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Search) { TypeOfUser = "Search", SearchObject = "Hansen", SearchScope = "student" };
            // A single settings entry with default values, set before the list loads.
            Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings() };

            list.Load();

            // The scope student with "Hansen" matches anha01 and bohn02; Cilla Larsen is left out,
            // giving a hit count of "2".
            Assert.Equal("2", list.HitCount);
            Assert.Equal(new[] { "anha01", "bohn02" }, list.List.Items.Cast<DataListItem>().Select(i => ((Label)i.FindControl("lblLoginName")).Text));

            // the function "show missing numbers" on the list shown
            list.dataBindGrid.ShowNoNumbers = true;
            // Loads again after turning ShowNoNumbers on. Bo, with no number, turns Crimson, Anna
            // keeps the empty colour, and the flag is cleared after use.
            list.Load();

            Assert.Equal(new[] { System.Drawing.Color.Empty, System.Drawing.Color.Crimson }, list.List.Items.Cast<DataListItem>().Select(i => i.ForeColor));
            Assert.False(list.dataBindGrid.ShowNoNumbers);

            // the function "add to the recipient list" with Bo checked, twice: he is on the list once
            var bo = list.List.Items.Cast<DataListItem>().Single(i => ((Label)i.FindControl("lblLoginName")).Text == "bohn02");
            // Checks Bo and adds him twice; the recipient list still holds one row for him, and
            // his check box is cleared after each add.
            for (int i = 0; i < 2; i++)
            {
                ((CheckBox)bo.FindControl("Selected")).Checked = true;
                list.ClickAddToList();
            }

            var recipients = ((UserVariables)HttpContext.Current.Session["UserVariables"]).ShoppingCart;
            Assert.Equal(new[] { "bohn02|Bo Hansen|S" }, recipients.Rows.Cast<DataRow>().Select(r => r["UserName"] + "|" + r["Name"] + "|" + r["Type"]));
            Assert.False(((CheckBox)bo.FindControl("Selected")).Checked);

            // the function "CSV" with Anna checked: the file holds her
            var anna = list.List.Items.Cast<DataListItem>().Single(i => ((Label)i.FindControl("lblLoginName")).Text == "anha01");
            ((CheckBox)anna.FindControl("Selected")).Checked = true;
            // Response.End on .NET Framework throws ThreadAbortException; ResetAbort stops the
            // abort so the test thread can go on to read the response.
            try { list.ClickCsvAndOk(); } catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            Assert.Equal("text/csv", HttpContext.Current.Response.ContentType);
            HttpContext.Current.Response.Flush();
            // The file is a header line and one line per checked row, fields joined by ';' and
            // lines ended by CRLF.
            Assert.Contains("LOGIN;DISPLAYNAME;TYPE\r\nanha01;Anna Hansen;S\r\n", LoggedInRequest.Output.ToString());
        }

        [Fact]
        public void Deleting_a_selected_multiple_user_removes_him_and_AddUser_cleans_him_up()
        {
            // Template 2 is 'Mass'; both multiple users mu1 and mu2 belong to it, and only mu1 is
            // selected below.
            db.Execute("INSERT INTO ConfigurationTable (Number, Template) VALUES (2, 'Mass');" +
                       "INSERT INTO MultipleUsers (UserName, GroupName, ConfigurationTable_ID) VALUES ('mu1', 'grp-a', 2), ('mu2', 'grp-a', 2);");
            // The selection table from Init_ResultView gets one row for mu1, added with three
            // values (login, name, type M), and is stored as the session's SelectedObjects.
            var selection = Global_asax.Init_ResultView();
            selection.Rows.Add("mu1", "mu1", "M");
            HttpContext.Current.Session["SelectedObjects"] = selection;
            var list = OnPage();
            list.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Search) { TypeOfUser = "Search", SearchObject = "mu", SearchScope = "mass" };

            // While the install folder exists, the delete's call of AddUser.exe is recorded; the
            // expected call carries the template Mass, the word cleanup and the user mu1.
            using (var install = new UmsInstallFolder())
            {
                list.ClickOkToDeleteMassUsers();
                Assert.Equal(new[] { "AddUser.exe [Mass] [cleanup] [mu1]" }, install.Calls(1));
            }
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + db.File))
            {
                connection.Open();
                // After the delete only mu2 is left in MultipleUsers.
                Assert.Equal("mu2", new Microsoft.Data.SqlClient.SqlCommand("SELECT group_concat(UserName) FROM MultipleUsers", connection).ExecuteScalar());
            }
        }

        /// <summary>The result list as its markup makes it, beside the master's search box on the page given, loaded with the search given.</summary>
        private static SearchResultControl Loaded(string path, Global_asax.dataBindGridCls search)
        {
            // Begins the request for the given page and wires a Page to it by reflection. The
            // control comes from its .ascx through LoadControl. OnPreRender is protected, so it is
            // invoked by reflection after dataBindGrid is set.
            LoggedInRequest.Begin(path);
            var page = new Page();
            foreach (var (field, value) in new (string, object)[] { ("_context", HttpContext.Current), ("_request", HttpContext.Current.Request), ("_response", HttpContext.Current.Response) })
                typeof(Page).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, value);
            var menu = new ContentPlaceHolder { ID = "FunctionMenu" };
            page.Controls.Add(menu);
            menu.Controls.Add(new Box());
            var list = (SearchResultControl)page.LoadControl("~/FenvoRo/SearchResultControl.ascx");
            page.Controls.Add(list);
            list.dataBindGrid = search;

            AsyncPageEvent.Run(() => typeof(Control).GetMethod("OnPreRender", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { System.EventArgs.Empty }));
            return list;
        }

        /// <summary>A search in the result list as its markup (site/FenvoRo/SearchResultControl.ascx) makes it, on the general search page.</summary>
        public class SearchFromMarkup : System.MarshalByRefObject
        {
            /// <summary>
            /// The class derives from MarshalByRefObject, so a caller in another application domain
            /// reaches it through a proxy. It returns "count: login[ checked], ...", e.g. "1:
            /// cila03 checked" when one student matches.
            /// </summary>
            public string Search(string database, string text)
            {
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = database };
                Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings() };
                var list = Loaded("Search_Page/SearchPage.aspx",
                    new Global_asax.dataBindGridCls(Global_asax.PageIDs.Search) { TypeOfUser = "Search", SearchObject = text, SearchScope = "student" });

                var found = (DataList)list.FindControl("SearchDataList");
                return ((Label)list.FindControl("hitCountLbl")).Text + ": " + string.Join(", ", found.Items.Cast<DataListItem>()
                    .Select(i => ((Label)i.FindControl("lblLoginName")).Text + (((CheckBox)i.FindControl("Selected")).Checked ? " checked" : "")));
            }
        }

        /// <summary>The card administration's start in the result list as its markup makes it: each card reading of the day listed.</summary>
        public class CardReadingsFromMarkup : System.MarshalByRefObject
        {
            /// <summary>
            /// Sets the absence and card licences, then gives the search the card administration's
            /// start. Each item of CardAdminDataList becomes its login, name, time stamp and
            /// terminal joined by spaces.
            /// </summary>
            public string[] Readings(string database)
            {
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = database };
                Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings { AbsenceLicense = true, AbsenceCardsLicense = true } };
                // the search the card administration (Absence_Admin/CardAdmin.aspx) sets up
                var list = Loaded("Absence_Admin/CardAdmin.aspx", new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence)
                    { TypeOfUser = "Absence_Card", SearchType = "Start", InitSearchType = "Start", SubPageID = Global_asax.PageIDs.AbsenceCardAdmin, ShowActiveTimetable = false });

                return ((DataList)list.FindControl("CardAdminDataList")).Items.Cast<DataListItem>()
                    .Select(i => string.Join(" ", new[] { "lblLoginName", "lblObjectName", "lblTimeStamp", "lblTerminalName" }.Select(id => ((Label)i.FindControl(id)).Text))).ToArray();
            }
        }

        [Fact]
        public void The_card_administration_lists_a_students_card_readings_of_the_day_with_their_terminal()
        {
            // 7.9 hours after midnight is 07:54 today, written in the sortable form the database
            // text column takes.
            string checkIn = System.DateTime.Today.AddHours(7.9).ToString("yyyy-MM-dd HH:mm:ss");
            // The SLI row 21 links to 'elev1'; the log row puts that student's reading at the
            // terminal named 'Main door'.
            db.Execute("INSERT INTO SLI (ID, SLI_ID_Student, GivenName, SurName) VALUES (21, 'elev1', 'Anna', 'Berg');"
                + "INSERT INTO Absence_CardTerminals (Name) VALUES ('Main door');"
                + "INSERT INTO Absence_CardLog (SLI_ID, action, timestamp, terminal_id) VALUES (21, 1, '" + checkIn + "', 'Main door');");
            using (var site = new MarkupSite("Web.config", "FenvoRo/SearchResultControl.ascx"))
            {
                var reading = Assert.Single(site.Host<CardReadingsFromMarkup>().Readings(db.File));
                // The expected time is the parsed check-in in DateTime's default text for the
                // current culture.
                Assert.Equal("elev1 Anna Berg " + System.Convert.ToDateTime(checkIn) + " Main door", reading);
            }
        }

        [Fact]
        public void A_search_with_one_hit_lists_it_checked()
        {
            using (var site = new MarkupSite("Web.config", "FenvoRo/SearchResultControl.ascx"))
            {
                var list = site.Host<SearchFromMarkup>();
                // A single hit comes back checked, while two hits come back unchecked; both
                // searches run in the same hosted site.
                Assert.Equal("1: cila03 checked", list.Search(db.File, "Larsen"));
                Assert.Equal("2: anha01, bohn02", list.Search(db.File, "Hansen"));
            }
        }

        [Fact]
        public async Task A_search_lists_the_two_matching_users_and_one_that_matches_nobody_lists_none()
        {
            var found = await Search("Hansen", "student");

            Assert.Equal(new[] { "anha01|Anna Hansen|S", "bohn02|Bo Hansen|S" },
                found.Result.Cast<DataRowView>().Select(r => r["LOGIN"] + "|" + r["DISPLAYNAME"] + "|" + r["TYPE"]));
            // Every found row carries an ActivityClick text that contains drillDownNew.
            Assert.All(found.Result.Cast<DataRowView>(), r => Assert.Contains("drillDownNew", (string)r["ActivityClick"]));

            // "Jensen" matches no student, so the bound view has no rows.
            Assert.Empty((await Search("Jensen", "student")).Result.Cast<DataRowView>());
        }
    }
}
