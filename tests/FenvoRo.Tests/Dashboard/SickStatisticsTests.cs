/*
 * Drives the sick leave statistics page. Open builds it through AccountPages with a master page
 * and a search control whose text box and two options are set by hand, then runs Page_Load. It
 * then sets the session's search object, scope and display name, and runs PreRender, which fills
 * the charts. Days flattens a chart's bound DataTable into "MM-dd:sick+child=total" for each day,
 * so one string checks every row.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The sick leave statistics (/_007_Admin/Admin_stat_new.aspx): the sick and child-sick employees per day of the whole
    // school and of a department searched for; the panel of the user's own departments only for their managers.
    [Collection("Global_asax")]
    public class SickStatisticsTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { EmployeeSickLicense = true });

        public SickStatisticsTests()
        {
            // Three departments, where Closed (ShowOnWeb 0) is hidden; boss1 in domain school
            // manages Science. Statistics cover two days, including a day in Closed with 4 sick
            // and 4 child-sick.
            pages.Db.Execute("INSERT INTO Sick_Employee_Departments (ID, DepartmentID, Description, ShowOnWeb) VALUES (1, 'D1', 'Science', 1), (2, 'D2', 'Languages', 1), (3, 'D3', 'Closed', 0);"
                + "INSERT INTO Sick_Employee_Departments_Managers (Sick_Employee_Departments_ID, UserName, UserDomain) VALUES (1, 'boss1', 'school');"
                + "INSERT INTO Sick_Employee_Stat_Calculated (Date, Department_ID, NumberOfEmployees, Sick_Employees, ChildSick_Employees) VALUES "
                + "('2026-12-01', 1, 10, 2, 1), ('2026-12-02', 1, 10, 1, 0), ('2026-12-01', 2, 8, 3, 0), ('2026-12-01', 3, 5, 4, 4);");
        }

        public void Dispose() => pages.Dispose();

        private Admin_stat_new Open(UserVariables user, string searchObject = "", string scope = "")
        {
            // The domain must match the managers row for boss1 to count as Science's manager.
            user.Domain = "school";
            var page = pages.Open(() => new Admin_stat_new(), user, "_007_Admin/Admin_stat_new.aspx", p =>
            {
                var master = new MasterPage();
                master.Controls.Add(new Label { ID = "home_button" });
                master.Controls.Add(new Label { ID = "back_button" });
                p.MasterPageFile = "~/UMSStatistics/UMSStatistics/SickEmployeeMaster.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            var search = AccountPages.Field<SearchControls>(page, "searchcontrol");
            search.SearchText = new TextBox();
            search.SearchOption = new DropDownList();
            search.SearchOption.Items.Add(new ListItem("all", "all"));
            search.SearchOption.Items.Add(new ListItem("autocomplete", "autocomplete"));
            AccountPages.Run(page, "Page_Load");
            // Set after Page_Load and before PreRender, so the search applies to the charts built
            // in PreRender.
            page.Session["SearchObject"] = searchObject;
            page.Session["SearchScope"] = scope;
            page.Session["SearchDisplayName"] = searchObject;
            AccountPages.Run(page, "Admin_stat_new_PreRender");
            return page;
        }

        /// <summary>
        /// A user in the statistics group who manages Science.
        /// </summary>
        private static UserVariables Boss => new UserVariables { UserName = "boss1", EmployeeSick_Statistics_Group = true };

        private static string Days(Admin_stat_new page, string chart) =>
            string.Join(" ", ((DataTable)AccountPages.Field<RadHtmlChart>(page, chart).DataSource).Rows.Cast<DataRow>()
                .Select(r => $"{(DateTime)r["SickDate"]:MM-dd}:{r["Syg"]}+{r["BarnSyg"]}={r["Total"]}"));

        [Fact]
        public void A_manager_sees_the_days_of_the_school_and_of_a_department_searched_for()
        {
            var page = Open(Boss);
            Assert.True(AccountPages.Field<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "department_container").Visible);
            // For 12-01, Science (2+1) and Languages (3+0) give 5+1=6; Closed's 4+4 is not
            // counted. 12-02 has Science only.
            Assert.Equal("12-01:5+1=6 12-02:1+0=1", Days(page, "SickChartSchool"));
            // For a manager, the second search option's value becomes "man_depart|".
            Assert.Equal("man_depart|", AccountPages.Field<SearchControls>(page, "searchcontrol").SearchOption.Items[1].Value);

            var searched = Open(Boss, "D2", "man_depart");
            Assert.Equal("Oversigt for D2", AccountPages.Field<Label>(searched, "SingleDepartmentHeader").Text);
            // Searching D2 in the manager scope charts only Languages, 3+0=3, and hides the
            // whole-school panel.
            Assert.Equal("12-01:3+0=3", Days(searched, "SickChartSingleDepartment"));
            Assert.False(AccountPages.Field<RadAjaxPanel>(searched, "AllStatPanel").Visible);
        }

        [Fact]
        public void A_user_managing_no_department_sees_the_school_only_and_one_outside_the_statistics_group_is_refused()
        {
            var page = Open(new UserVariables { UserName = "t9", EmployeeSick_Statistics_Group = true });
            // A user managing no department gets no department panel and an empty department
            // chart.
            Assert.False(AccountPages.Field<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "department_container").Visible);
            Assert.Equal("", Days(page, "SickChartDepartments"));

            var refused = Open(new UserVariables { UserName = "t9" });
            // A user outside the statistics group is refused with error code "6" in the session.
            Assert.Equal(new[] { "6" }, (string[])refused.Session["ErrorMessage"]);
        }
    }
}
