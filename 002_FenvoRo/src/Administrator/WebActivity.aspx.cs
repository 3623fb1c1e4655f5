/*
 * Builds an administrator dashboard showing successful web logins over the last 30 days. Page_Load
 * first reads the session user: without one it sends the request to the login page, and without
 * any of four admin flags to the logged-in start page; otherwise it calls DrawCharts. DrawCharts
 * runs one SQL batch that counts logins per day and user type, then turns the rows into a stacked
 * column chart with one bar per day. It also feeds the summed totals into a donut chart. Both
 * charts are cleared before they are refilled.
 */
using Kendo.Mvc.Extensions;
using System;
using System.Data;
using ELDANOR.Common;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using FenvoRo.App_Start;
using ELDANOR.Data.Models;
using Utilities;
using Microsoft.Data.SqlClient;


namespace FenvoRo
{
    public partial class WebActivity : UMSPage
    {
        public WebActivity() : base(true)
        {
            // The load handler is attached here in the constructor, so every request runs the
            // access check and then redraws the charts.
            Load += this.Page_Load;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            UserVariables _updateUser = (UserVariables)Session["UserVariables"];
            if (_updateUser is null)
            {
                // The requested path is left in session under FromHTTP before the transfer, where
                // the login page can read it.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else if (!_updateUser.GlobalAdmin & !_updateUser.WelcomeAdmin & !_updateUser.EmployeeSick_Admin & !_updateUser.EmployeeSick_Statistics_Group)
            {
                // This runs only when the user holds none of the four flags. The non-short-circuit
                // & evaluates every flag, but the result is the same as with &&.
                Server.Transfer("/LoggedIn/Default.aspx");
            }
            DrawCharts();
        }


        /// <summary>
        /// Create chart with login stat per day
        /// </summary>
        public void DrawCharts()
        {
            // The batch fills #TempDate with the 30 days before today, today excluded, and left
            // joins successful logins onto those days. Each UserName is then classed as 0 when it
            // matches an employee id in sli, 1 when it matches a student id on a row without an
            // employee id, and otherwise @NonUMSUser (-1). Rows are grouped by day and type and
            // ordered by day, which the chart loop below relies on.
            string _Sql = "\n" +
"DECLARE @DAYSBACK AS INTEGER = 30\n" +
"DECLARE @N AS INTEGER = 1\n" +
"DECLARE @NonUMSUser as int = -1\n" +
"        \n" +
"If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))\n" +
"    Drop Table #TempDate\n" +
"\n" +
"CREATE TABLE #TempDate\n" +
"(\n" +
"	STAT_DATE Date\n" +
")\n" +
"\n" +
"WHILE @N <= @DAYSBACK\n" +
"BEGIN\n" +
"	INSERT INTO #TempDate\n" +
"	SELECT GETDATE()-@N AS STAT_DATE\n" +
"\n" +
"	SET @N = @N + 1\n" +
"END\n" +
"\n" +
"Select login.stat_date\n" +
", IsNull(usertype.UserTypes_ID, @NonUMSUser) as usertype\n" +
", Count(IsNull(usertype.UserTypes_ID, @NonUMSUser)) as count\n" +
"From\n" +
"(\n" +
"	Select stat_dates.stat_date, UserName\n" +
"	From #TempDate As stat_dates\n" +
"\n" +
"	left join User_Login_Log On stat_dates.stat_date = Convert(date, User_Login_Log.TimeStamp)\n" +
"		And TimeStamp >= getdate() - 31\n" +
"		And Success = 1\n" +
") As login\n" +
"\n" +
"left join\n" +
"(\n" +
"	Select 0 as UserTypes_ID, SLI_ID_Employee As login From sli Where SLI_ID_Employee Is Not Null\n" +
"	Union\n" +
"	Select 1 as UserTypes_ID, SLI_ID_Student as login From sli Where SLI_ID_Student <> '' And SLI_ID_Employee Is Null\n" +
") As usertype On login.UserName = usertype.login\n" +
"\n" +
"Group By stat_date, IsNull(usertype.UserTypes_ID, @NonUMSUser)\n" +
"Order By stat_date\n";
            DataSet ds = new DataSet();
            // Axis items and series are cleared first, so a redraw does not add to what an earlier
            // draw left.
            WebActivityChart.PlotArea.XAxis.Items.Clear();
            WebActivityChart.PlotArea.Series.Clear();
            try
            {
                using (SqlConnection sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    SqlCommand sqlCommand = new SqlCommand(_Sql, sqlConnection);
                    SqlDataAdapter da = new SqlDataAdapter(sqlCommand);
                    da.Fill(ds);
                    da.Dispose();
                    sqlCommand.Dispose();
                }
            }
            catch (Exception err)
            {
                // On any query failure the error is logged and the method returns, leaving the
                // column chart empty and the donut chart untouched.
                Global_asax.objEventLog.WriteEntry("Error in UMSDashBoard/WebActivity " + String.Join(",", err));
                return;
            }
            // These running totals collect the counts for the whole period per type and feed the
            // donut chart at the end.
            decimal StudentLogin = 0;
            decimal EmployeeLogin = 0;
            decimal NonUMSLogin = 0;

            if (ds.Tables.Count > 0)
            {
                ColumnSeries StudentLoginSerie = new ColumnSeries();
                StudentLoginSerie.Stacked = true;
                StudentLoginSerie.LabelsAppearance.Visible = false;
                StudentLoginSerie.Name = "Student logins";
                StudentLoginSerie.TooltipsAppearance.ClientTemplate = @"#=category#<br/>#= kendo.toString(value,""n0"", ""da-DA"") # number of student logins";

                ColumnSeries EmployeeLoginSerie = new ColumnSeries();
                EmployeeLoginSerie.Stacked = true;
                EmployeeLoginSerie.LabelsAppearance.Visible = false;
                EmployeeLoginSerie.Name = "Employee logins";
                EmployeeLoginSerie.TooltipsAppearance.ClientTemplate = @"#=category#<br/>#= kendo.toString(value,""n0"", ""da-DA"") # number of employee logins";

                ColumnSeries NonUMSLoginSerie = new ColumnSeries();
                NonUMSLoginSerie.Stacked = true;
                NonUMSLoginSerie.LabelsAppearance.Visible = false;
                NonUMSLoginSerie.Name = "Non UMS logins";
                NonUMSLoginSerie.TooltipsAppearance.ClientTemplate = @"#=category#<br/>#= kendo.toString(value,""n0"", ""da-DA"") # number of non UMS logins";

                WebActivityChart.PlotArea.XAxis.LabelsAppearance.RotationAngle = 45;
                WebActivityChart.PlotArea.XAxis.MinorGridLines.Visible = false;
                WebActivityChart.PlotArea.YAxis.MinorGridLines.Visible = false;

                // The default DateTime is 0001-01-01, which no query date equals, so the first row
                // always opens a new day.
                DateTime _DateTime = new DateTime();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Rows arrive sorted by stat_date, so a change of date marks the first row of
                    // a new day. Each day gets one axis item and one item in each series.
                    if (_DateTime != (DateTime)dr["stat_date"])
                    {
                        WebActivityChart.PlotArea.XAxis.Items.Add(new AxisItem { LabelText = Convert.ToDateTime(dr["stat_date"]).ToShortDateString() });
                        _DateTime = Convert.ToDateTime(dr["stat_date"]);

                        SeriesItem StudentLoginValue = new SeriesItem();
                        SeriesItem EmployeeLoginValue = new SeriesItem();
                        SeriesItem NonUMSLoginValue = new SeriesItem();
                        // Every series item starts at zero, so a day missing a type still gets a
                        // bar. This keeps all three series the same length as the axis items.
                        StudentLoginValue.YValue = 0;
                        EmployeeLoginValue.YValue = 0;
                        NonUMSLoginValue.YValue = 0;

                        // A second pass over all rows picks out those for the current day. Because
                        // the outer check fires once per date, each row is added to the totals
                        // exactly once.
                        foreach (DataRow dr1 in ds.Tables[0].Rows)
                        {
                            if ((DateTime)dr1["stat_date"] == _DateTime)
                            {
                                // The usertype value is unboxed straight into UserTypes. Employee
                                // and Student must carry the numbers the query gives them; any
                                // other value, including -1, falls to default.
                                switch ((UserTypes)dr1["usertype"])
                                {
                                    case UserTypes.Employee:
                                        {
                                            EmployeeLoginValue.YValue = (decimal)(int)dr1["count"];
                                            EmployeeLogin = Convert.ToDecimal(EmployeeLogin + (int)dr1["count"]);
                                            break;
                                        }
                                    case UserTypes.Student:
                                        {
                                            StudentLoginValue.YValue = (decimal)(int)dr1["count"];
                                            StudentLogin = Convert.ToDecimal(StudentLogin + (int)dr1["count"]);
                                            break;
                                        }
                                    default:
                                        {
                                            NonUMSLoginValue.YValue = (decimal)(int)dr1["count"];
                                            NonUMSLogin = Convert.ToDecimal(NonUMSLogin + (int)dr1["count"]);
                                            break;
                                        }
                                }
                            }
                        }

                        StudentLoginSerie.Items.Add(StudentLoginValue);
                        EmployeeLoginSerie.Items.Add(EmployeeLoginValue);
                        NonUMSLoginSerie.Items.Add(NonUMSLoginValue);
                    }
                }

                // Series are added in this order, so student counts form the lowest part of each
                // stacked bar.
                WebActivityChart.PlotArea.Series.Add(StudentLoginSerie);
                WebActivityChart.PlotArea.Series.Add(EmployeeLoginSerie);
                WebActivityChart.PlotArea.Series.Add(NonUMSLoginSerie);
            }

            // Distribution of logins per user type
            WebActivityDistributionChart.PlotArea.XAxis.Items.Clear();
            // The donut chart is rebuilt from the totals, so its three slices sum to the same
            // logins as all the column bars together.
            WebActivityDistributionChart.PlotArea.Series.Clear();

            DonutSeries AdminDonutSeries = new DonutSeries();
            // The kendo template formats each value with no decimals in the da-DA culture, like
            // the column tooltips.
            AdminDonutSeries.TooltipsAppearance.ClientTemplate = @"#=category#<br/>#= kendo.toString(value,""n0"",""da-DA"") # logins with this usertype";
            AdminDonutSeries.LabelsAppearance.Visible = false;
            AdminDonutSeries.Items.Add(new SeriesItem { Name = "Students", YValue = StudentLogin });
            AdminDonutSeries.Items.Add(new SeriesItem { Name = "Employee", YValue = EmployeeLogin });
            AdminDonutSeries.Items.Add(new SeriesItem { Name = "non UMS users", YValue = NonUMSLogin });

            // If the dataset had no table, all three slices stay at zero.
            WebActivityDistributionChart.PlotArea.Series.Add(AdminDonutSeries);
        }
    }
}
