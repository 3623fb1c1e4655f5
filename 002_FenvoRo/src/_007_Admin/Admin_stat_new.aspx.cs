/*
 * Shows sick-leave statistics charts, but only to users who pass the login, license and
 * statistics-group checks. Page_Load runs those checks and adjusts the search options on the first
 * request only. The PreRender handler runs on every request and reads session keys to decide what
 * to draw. An empty SearchObject shows the department and school overview; otherwise SearchScope
 * picks the single department chart or the employee chart. MakeStatChart fills each chart from
 * GetData, which sums the statistics per date and also sets that chart's navigator range. The help
 * button restores the search keys from their Prev_ counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Threading.Tasks;
using Telerik.Web.UI;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class Admin_stat_new : UMSPage
    {
        public Admin_stat_new() : base(true)
        {
            // Both page events are wired by hand here; the PreRender handler is what draws the
            // charts, so it must stay attached.
            Load += Page_Load;
            PreRender += Admin_stat_new_PreRender;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // All setup runs only on the first request; postbacks rely on the state it leaves in
            // the controls and the session.
            if (!Page.IsPostBack)
            {
                await LicensAndAccessCheck();

                // Removes four search scopes from the list; each value ends in a pipe, so
                // FindByValue needs the exact string including it.
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("mass|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("guest|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("student|"));
                searchcontrol.SearchOption.Items.Remove(searchcontrol.SearchOption.Items.FindByValue("course|"));

                ListItem item = new ListItem(Global_asax.GetTranslationText("departments"), "man_depart|");
                // Inserts the departments scope at the autocomplete item's position, just before
                // it; the part of man_depart| before the pipe matches the man_depart case that
                // PreRender reads from SearchScope.
                searchcontrol.SearchOption.Items.Insert(searchcontrol.SearchOption.Items.IndexOf(searchcontrol.SearchOption.Items.FindByValue("autocomplete")), item);

                // Defaults are set only when no search exists yet, so a search chosen earlier in
                // the session survives a fresh visit; an empty SearchObject makes PreRender show
                // the overview.
                if (Session["SearchObject"] == null)
                {
                    Session["SearchObject"] = "";
                    Session["NewSearch"] = false;
                    Session["SearchDisplayName"] = "";
                    Session["Precise"] = 1;
                }

                ChangeLanguage();
                // Both navigation buttons start hidden on the first request; PreRender shows
                // home_button again once a search is active.
                Master.FindControl("back_button").Visible = false;
                Master.FindControl("home_button").Visible = false;
            }
        }

        //Checks Session, licences and department access
        private async Task LicensAndAccessCheck()
        {
            // Without a user name, the current path is stored in FromHTTP before the transfer to
            // the login page, and the return skips the remaining checks.
            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else
            {
                Session["FromHTTP"] = "";

                UserVariables _uservariables = (UserVariables)Session["UserVariables"];

                // Both the site-wide license for the session's WebSiteID and the user's statistics
                // group flag must be true; if either is false, the user goes to the error page
                // with message 6.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].EmployeeSickLicense || !_uservariables.EmployeeSick_Statistics_Group)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Passing endResponse false avoids aborting the thread, and CompleteRequest
                    // then makes ASP.NET skip the remaining pipeline events.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // A user who manages no department keeps the school overview, but the department
                // overview block is hidden.
                if (!await CheckDepartmentAccess())
                {
                    department_container.Visible = false;
                }
            }
        }

        public async Task<bool> CheckDepartmentAccess()
        {
            DataSet statsDataset = new DataSet();

            using (SqlConnection insightsconn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Counts the manager rows for the session user name; a count of one or more means
                // the user manages at least one department.
                SqlCommand queryGetIdOverview = new SqlCommand("Select Count(id) As accesscount From Sick_Employee_Departments_Managers Where username = @username", insightsconn);
                queryGetIdOverview.Parameters.AddWithValue("@username", Convert.ToString(Session["username"]));
                SqlDataAdapter da = new SqlDataAdapter(queryGetIdOverview);
                da.Fill(statsDataset);
            }

            // COUNT returns one row even when nothing matches, so row 0 always exists and its
            // value unboxes as int.
            if ((int)statsDataset.Tables[0].Rows[0]["accesscount"] > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //Changes language
        private void ChangeLanguage()
        {
            module_header.Text = "Ansatte syge statistik";
            AllStat_Header.Text = "Overblik for dine afdelinger";
            School_stat_header.Text = "Overblik for hele skolen";
        }


        //Page prerender
        private async void Admin_stat_new_PreRender(object sender, EventArgs e)
        {
            // Runs on every request after control events have updated the session, so the charts
            // follow the latest SearchObject.
            if (Session["SearchObject"].ToString() == "")
            {
                MakeStatChart("department", true);
                MakeStatChart("school", true);

                AllStatPanel.Visible = true;
            }
            else
            {
                AllStatPanel.Visible = false;

                Master.FindControl("home_button").Visible = true;
                // Sets the search box text only when it differs from the stored display name.
                if (searchcontrol.SearchText.Text != Session["SearchDisplayName"].ToString())
                    searchcontrol.SearchText.Text = Convert.ToString(Session["SearchDisplayName"]);

                // For any scope not listed below, the department and employee panels stay as they
                // are while the overview stays hidden.
                switch (Session["SearchScope"].ToString())
                {
                    case "man_depart":
                        //department

                        SingleDepartmentHeader.Text = "Oversigt for " + Session["SearchObject"].ToString();

                        // The two panels are toggled against each other so only the single
                        // department chart shows for a department search.
                        DepartmentPanel.Visible = true;
                        EmployeePanel.Visible = false;

                        MakeStatChart("department", false);
                        break;
                    case "employee":
                    case "teacher":

                        //employee
                        EmployeePanel.Visible = true;

                        await MakeStatChart4Employee();

                        break;
                } //end scope switch
            }
        }

        //Employee
        public async Task MakeStatChart4Employee()
        {
            EmployeeHeader.Text = "Overblik for " + Session["SearchObject"].ToString();

            using (SqlConnection insightsconn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The query has no WHERE clause, so the chart receives every row of the table;
                // only the header depends on SearchObject.
                var queryGetProjects = new SqlCommand("select * from Sick_Employee_Stat_Calculated", insightsconn);
                DataSet statsLogins = new DataSet();

                SqlDataAdapter da2 = new SqlDataAdapter(queryGetProjects);
                da2.Fill(statsLogins);

                SickChartEmployee.DataSource = statsLogins;
            }

            // The DataSet is held in memory, so binding still works after the connection block has
            // closed.
            SickChartEmployee.DataBind();
        }

        //Search (Help button)
        protected void btnHomeHelper_Click(object sender, EventArgs e)
        {
            // If Prev_SearchObject is empty, SearchObject also becomes empty, and PreRender shows
            // the overview. If the two keys differ, SearchObject takes the previous value and
            // Prev_SearchObject is cleared.
            if (Session["Prev_SearchObject"].ToString() == "")
            {
                Session["SearchObject"] = Session["Prev_SearchObject"];
                Session["Prev_SearchObject"] = "";
            }
            if (Session["SearchObject"].ToString() != Session["Prev_SearchObject"].ToString())
            {
                Session["SearchObject"] = Session["Prev_SearchObject"];
                Session["Prev_SearchObject"] = "";
            }
            Session["SearchScope"] = Session["Prev_SearchScope"];
            Session["SearchDisplayName"] = Session["Prev_SearchDisplayName"];
            // The script reloads the page with location.replace, which replaces the current
            // history entry and renders the page with the restored session values.
            Response.Write("<script>location.replace('Admin_stat_new.aspx');</script>");
        }

        //Make chart
        private async void MakeStatChart(string sType, bool bHomepage)
        {
            // The lowercased sType chooses the chart, and bHomepage matters only for departments;
            // an unknown type binds nothing.
            switch (sType.ToLower())
            {
                case "department":
                    //department chart
                    if (bHomepage)
                        {
                        // GetData sets the navigator range on the chart it picks from the same
                        // sType and bHomepage, so both switches must choose the same chart.
                        SickChartDepartments.DataSource = await GetData(sType, bHomepage);
                        SickChartDepartments.DataBind();
                    }
                    else
                    {
                        SickChartSingleDepartment.DataSource = await GetData(sType, bHomepage);
                        SickChartSingleDepartment.DataBind();
                    }
                    break;
                case "school":
                    //school chart
                    SickChartSchool.DataSource = await GetData(sType, bHomepage);
                    SickChartSchool.DataBind();
                    break;
            }
        }

        //Get chart data
        protected async Task<DataTable> GetData(string sType, bool bHomepage)
        {
            String strSQL = "";
            DataSet statsDataset = new DataSet();

            using (SqlConnection insightsconn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                switch (sType.ToLower())
                {
                    case "department":
                        //get chart data for department

                        //homepage
                        if (bHomepage)
                        {
                            // Takes one department whose DepartmentID equals SearchObject, that is
                            // shown on the web and managed by the session user in the session
                            // domain, then sums its counts per date.
                            strSQL = @"
select date, sum(numberofemployees) as employee_count, sum(sick_employees) as sick_employees_count, sum(childsick_employees) as sickchild_count
from Sick_Employee_Stat_Calculated
WHERE
Department_id = (
    select top 1 Sick_Employee_Departments.ID
    from Sick_Employee_Departments
    Join Sick_Employee_Departments_Managers On Sick_Employee_Departments.id = Sick_Employee_Departments_Managers.sick_employee_departments_id 
    Where 
    Sick_Employee_Departments.showonweb = 1 
    And Sick_Employee_Departments.DepartmentID=@departmentId
    And Sick_Employee_Departments_Managers.username=@username 
    And Sick_Employee_Departments_Managers.userdomain =@userdomain
)
Group by date
";
                         } else
                        {
                            // The single department view matches only on DepartmentID, with no
                            // manager or showonweb filter, and takes the first match.
                            strSQL = @"
Select date, sum(numberofemployees) as employee_count, sum(sick_employees) as sick_employees_count, sum(childsick_employees) as sickchild_count
From Sick_Employee_Stat_Calculated
WHERE Department_id = (select top 1 id from Sick_Employee_Departments where Sick_Employee_Departments.DepartmentID=@departmentId)
group by date
";
                         }
                        break;
                    case "school":
                        //get chart data for school

                        strSQL = @"
Select Date, sum(numberofemployees) As employee_count, sum(sick_employees) As sick_employees_count, sum(childsick_employees) As sickchild_count
From Sick_Employee_Stat_Calculated
Where
Department_id In (select distinct Sick_Employee_Departments.ID from Sick_Employee_Departments where Sick_Employee_Departments.showonweb = 1) 
Group by date
";
                        break;
                }

                SqlCommand queryGetProjects = new SqlCommand(strSQL, insightsconn);
                // All three parameters are added whichever query was chosen; the school query uses
                // none of them. SearchObject is sent as the department id.
                queryGetProjects.Parameters.AddWithValue("@departmentId", Convert.ToString(Session["SearchObject"]));
                queryGetProjects.Parameters.AddWithValue("@username", Convert.ToString(Session["UserName"]));
                queryGetProjects.Parameters.AddWithValue("@userdomain", Convert.ToString(Session["Domain"]));

                SqlDataAdapter da = new SqlDataAdapter(queryGetProjects);
                da.Fill(statsDataset);
            }


            // Builds the table the charts bind to: a row number, the date, two counts as float,
            // and their total.
            DataTable da2 = new DataTable();
            da2.Columns.Add("ID", typeof(Int32));
            da2.Columns.Add("SickDate", typeof(DateTime));
            da2.Columns.Add("Syg", typeof(float));
            da2.Columns.Add("BarnSyg", typeof(float));
            da2.Columns.Add("Total", typeof(float));

            int i = 0;

            DateTime From = new DateTime();
            DateTime To = new DateTime();

            // Each query row becomes one chart row. For example, a date with 3 sick and 2
            // child-sick employees gives Syg 3, BarnSyg 2 and Total 5, and ID counts from 0.
            foreach (DataRow row in statsDataset.Tables[0].Rows)
            {
                if (i == 0)
                {
                    From = Convert.ToDateTime(row["date"]);
                }

                da2.Rows.Add(
                    i,
                    row["date"],
                    row["sick_employees_count"],
                    row["sickchild_count"],
                    (int)row["sick_employees_count"] + (int)row["sickchild_count"]
                    );
                i += 1;
                To = Convert.ToDateTime(row["date"]);
            }

            // From and To are the dates of the first and last rows returned; when no rows come
            // back, both keep DateTime's default value.
            switch (sType.ToLower())
            {
                case "department":
                    if (bHomepage)
                    {
                        SickChartDepartments.Navigator.RangeSelector.From = From;
                        SickChartDepartments.Navigator.RangeSelector.To = To;
                    }
                    else
                    {
                        SickChartSingleDepartment.Navigator.RangeSelector.From = From;
                        SickChartSingleDepartment.Navigator.RangeSelector.To = To;
                    }
                    break;
                case "school":
                    SickChartSchool.Navigator.RangeSelector.From = From;
                    SickChartSchool.Navigator.RangeSelector.To = To;
                    break;
            }

            return da2;
        }
    }
}
