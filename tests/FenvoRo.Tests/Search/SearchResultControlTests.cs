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
    // the search box in the master's FunctionMenu, the result list beside it, an employee logged in on a licensed site.
    [Collection("Global_asax")]
    public class SearchResultControlTests : System.IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        private class Box : SearchControls
        {
            public Box()
            {
                ID = "searchcontrol";
                Controls.Add(SearchText = new TextBox { ID = "SearchText" });
                Controls.Add(Type = new HtmlInputText { ID = "Type" });
                Controls.Add(DisplayName = new HtmlInputText { ID = "DisplayName" });
                Controls.Add(Login = new HtmlInputText { ID = "Login" });
            }
        }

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

        public SearchResultControlTests()
        {
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            Global_asax.SearchAutoComplete = true;
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, GivenName, SurName, Fullname, UserTypes_ID) VALUES
 (11, 'anha01', 'SCHOOL', 'Anna', 'Hansen', 'Anna Hansen', 1),
 (12, 'bohn02', 'SCHOOL', 'Bo', 'Hansen', 'Bo Hansen', 1),
 (13, 'cila03', 'SCHOOL', 'Cilla', 'Larsen', 'Cilla Larsen', 1);");

            LoggedInRequest.Begin("Search_Page/SearchPage.aspx");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            db.Dispose();
        }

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
        public async Task A_search_lists_the_two_matching_users_and_one_that_matches_nobody_lists_none()
        {
            var found = await Search("Hansen", "student");

            Assert.Equal(new[] { "anha01|Anna Hansen|S", "bohn02|Bo Hansen|S" },
                found.Result.Cast<DataRowView>().Select(r => r["LOGIN"] + "|" + r["DISPLAYNAME"] + "|" + r["TYPE"]));
            Assert.All(found.Result.Cast<DataRowView>(), r => Assert.Contains("drillDownNew", (string)r["ActivityClick"]));

            Assert.Empty((await Search("Jensen", "student")).Result.Cast<DataRowView>());
        }
    }
}
