/*
 * Shows a support page that lists user and group objects logged as created or deleted in a chosen
 * date range, and a chart of daily add and delete counts. Page_Load first checks the session's
 * user variables and admin flags. On the first request it sets both date pickers to today and
 * fills the list and the chart; later date changes and the search button refill both.
 * FillObjectList queries AddUserLog joined to Students, with an optional search term passed as a
 * parameter, and binds the rows to the list view. FillChart runs a fixed SQL batch that returns
 * rows per day and action, then folds them into two stacked area series. Both methods catch their
 * errors and show a message panel instead of throwing.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.Web.UI.Calendar;
using Telerik.Web.UI.HtmlChart.PlotArea;

namespace FenvoRo {
	public class UserActivity : UMSPage {
		protected RadDatePicker logStartDate;
		protected RadDatePicker logEndDate;
		protected RadTextBox SearchValue;
		protected System.Web.UI.WebControls.Button startsearch;
		protected System.Web.UI.WebControls.Label lblStartdate;
		protected System.Web.UI.WebControls.Label lblEnddate;
		protected HtmlGenericControl JobStatusList_Holder;
		protected RadListView RADUserChangeList4Dates;
		protected HtmlGenericControl nochangesfound;
		protected RadHtmlChart ADActivityChart;
		protected HtmlGenericControl NoChartData;
		protected RadToolTipManager AutoTooltipUserdetails;

		/// <summary>
		/// Wires Page_Load to the Load event here, so it runs without relying on handler naming;
		/// true is passed to the UMSPage base.
		/// </summary>
		public UserActivity() : base(true) {

			Load += Page_Load;
		}

		protected void Page_Load(object sender, EventArgs e) {
			ELDANOR.Data.Models.UserVariables MyUserVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
			//If this fails send to login page
			if (MyUserVariables == null) {
				// Stores the requested path in session under FromHTTP before the transfer to the
				// login page.
				Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
				Server.Transfer("/Login/Default.aspx");
				return;
			}
			// The non-short-circuit & still needs all four flags to be false before the user is
			// sent away, so any one admin flag grants access.
			if (MyUserVariables.GlobalAdmin == false & MyUserVariables.WelcomeAdmin == false & MyUserVariables.EmployeeSick_Admin == false & MyUserVariables.EmployeeSick_Statistics_Group == false) {
				Server.Transfer("/LoggedIn/Default.aspx");
			}
			// Only the first request seeds the dates; on postbacks the pickers keep their posted
			// values and the event handlers do the refilling.
			if (!Page.IsPostBack) {
				logStartDate.SelectedDate = DateTime.Now;
				logEndDate.SelectedDate = DateTime.Now;
				FillObjectList();
				FillChart();
			}
			// Labels are refreshed on every request and show an empty string when a picker has no
			// date.
			lblStartdate.Text = logStartDate.SelectedDate.HasValue ? logStartDate.SelectedDate.Value.ToShortDateString() : "";
			lblEnddate.Text = logEndDate.SelectedDate.HasValue ? logEndDate.SelectedDate.Value.ToShortDateString() : "";
		}

		public void FillObjectList() {
			// Both dates are required; without them the method returns before binding or
			// rebinding, so the list keeps its previous state.
			if (!logStartDate.SelectedDate.HasValue || !logEndDate.SelectedDate.HasValue) return;
			// Created = 1 gives the green style and anything else gives red; the object type's
			// enum number picks the icon, and other types get NULL. Dates are written as
			// dd-MM-yyyy to match SQL style 105, and the end bound is pushed to 23:59 so the last
			// day is covered. Object names with no student row get an empty display name and the
			// template N/A.
			string ToExec = @"
        Select
        ObjectName, log.domain, TimeStamp, style, objectstyle,
        isnull(replace(replace(fullname,'<',''),'>',''),'') as displayname,
        isnull(primarytemplate,'N/A') as template
        From
        (
        Select *
        ,
        Case Created
        When 1 Then 'text-success'
        Else 'text-danger'
        End as style,
        Case objecttype
        When " + ((int)ELDANOR.Data.Models.COM_SearchObjectType.gruppe).ToString() + @" Then 'fa-group'
        When " + ((int)ELDANOR.Data.Models.COM_SearchObjectType.person).ToString() + @" Then 'fa-user'
        End as objectstyle
        From AddUserLog
        Where timestamp >= Convert(DateTime,'" + logStartDate.SelectedDate.Value.ToString("dd-MM-yyyy") + @" 00:00:000',105)
        And timestamp <= Convert(DateTime,'" + logEndDate.SelectedDate.Value.ToString("dd-MM-yyyy") + @" 23:59:000 ',105)
        ) as Log
        Left Join
        (Select Distinct StudieNr, FullName, PrimaryTemplate From Students)
        as students
        on log.objectname=students.STUDIENR";
			// The filter is appended after the join as an outer WHERE, so it can match either the
			// student's full name or the logged object name.
			if (!string.IsNullOrEmpty(SearchValue.Text)) {
				string SearchParams = "";
				SearchParams = " Where (FullName like @Search or ObjectName like @Search)";
				ToExec += SearchParams;
			}
			ToExec += @"
        order by ObjectName,timestamp
        ";
			try {
				DataSet ds = new DataSet();
				using (SqlConnection connection2 = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web")) { ;
					SqlCommand command = new SqlCommand(ToExec.ToString(), connection2);
					// The parameter is always added, even when no filter was appended; wrapping it
					// in % makes a search for ab match any name containing ab.
					command.Parameters.AddWithValue("Search", "%" + SearchValue.Text + "%");
					SqlDataAdapter da = new SqlDataAdapter(command);
					da.Fill(ds);
					da.Dispose();
					command.Dispose();
				}
				RADUserChangeList4Dates.DataSource = ds.Tables[0];
				if (ds.Tables[0].Rows.Count > 0) {
					nochangesfound.Visible = false;
				} else {
					// A custom message is written only when a search term was given; otherwise the
					// panel keeps its existing text.
					if (!string.IsNullOrEmpty(SearchValue.Text)) {
						nochangesfound.InnerHtml = "Could not find '" + HttpUtility.HtmlEncode(SearchValue.Text) + "'";
					}
					nochangesfound.Visible = true;
				}
			} catch (Exception) {
				// The exception is swallowed here, and the Rebind below still runs.
				nochangesfound.InnerHtml = "Error selecting changes:-(";
				nochangesfound.Visible = true;
			}
			RADUserChangeList4Dates.Rebind();
		}

		public void FillChart() {
			// Clears the old series and axis labels so repeated calls on one request do not add to
			// the previous chart.
			ADActivityChart.PlotArea.Series.Clear();
			ADActivityChart.PlotArea.XAxis.Items.Clear();
			// The temp table holds 30 timestamps, today minus 0 to 29 days, cut to dates to give
			// one row per day. Deleted and created counts per day are unioned and left-joined onto
			// those days. A day can yield two rows, one per action, while a day without activity
			// yields action '' and count 0. Counts are converted to decimal because the C# code
			// unboxes them as decimal.
			string ToExec = @"
        Declare @DAYSBACK AS INTEGER = 30
        Declare @N AS INTEGER = 0

        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2
        )

        While @N <= (@DAYSBACK-1)
        BEGIN
	        INSERT INTO #TempDate
	        Select GETDATE() -@N AS STAT_DATE
	        Set @N = @N + 1
        End

        Select
        ISNULL(counters.stat_date, alldates.stat_date) as stat_date,
        Case deleted
        When 0 then 'added'
        When 1 then 'deleted'
        Else ''
        End as action,
        Convert(decimal, IsNull(number, 0)) as count
        From
        (
        Select convert(Date, stat_date) As stat_date From #TempDate
        ) as alldates
        left join
        (
        Select 1 as deleted
		, Count(id) as number
		, Convert(date, TimeStamp) as stat_date
        From AddUserLog
        Where TimeStamp >= getdate() - 30
        and Deleted = 1
        Group By Convert(date, TimeStamp)
        Union
        Select 0 as deleted
		, Count(id) as number
		, Convert(date, TimeStamp) as stat_date
        From AddUserLog
        Where TimeStamp >= getdate() - getdate() -(@DAYSBACK - 1)
        And Created = 1
        Group By Convert(date, TimeStamp)
        ) as counters
        On alldates.stat_date=counters.stat_date
        Order By alldates.stat_date

        Drop Table #TempDate
        ";
			try {
				DataSet ds = new DataSet();
				ADActivityChart.PlotArea.XAxis.Items.Clear();
				ADActivityChart.PlotArea.Series.Clear();
				using (SqlConnection connection2 = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web")) { ;
					SqlCommand command = new SqlCommand(ToExec, connection2);
					SqlDataAdapter da = new SqlDataAdapter(command);
					da.Fill(ds);
					da.Dispose();
					command.Dispose();
				}
				if (ds.Tables[0].Rows.Count > 0) {
					//Assume we have one or more rows and can then construct the chart!
					AreaSeries MyDeletedSeries = new AreaSeries();
					AreaSeries MyAddedSeries = new AreaSeries();
					MyDeletedSeries.Stacked = true;
					MyDeletedSeries.Appearance.FillStyle.BackgroundColor = Color.Red;
					MyDeletedSeries.LabelsAppearance.Visible = false;
					MyDeletedSeries.MarkersAppearance.Visible = false;
					MyDeletedSeries.Name = "Deleted objects";

					MyAddedSeries.Stacked = true;
					MyAddedSeries.Appearance.FillStyle.BackgroundColor = Color.Green;
					MyAddedSeries.LabelsAppearance.Visible = false;
					MyAddedSeries.MarkersAppearance.Visible = false;
					MyAddedSeries.Name = "Added objects";
					MyAddedSeries.TooltipsAppearance.ClientTemplate = @"#= kendo.toString(value,""n0"",""da-DA"") # created objects";
					MyDeletedSeries.TooltipsAppearance.ClientTemplate = @"#= kendo.toString(value,""n0"",""da-DA"") # deleted objects";

					ADActivityChart.PlotArea.XAxis.LabelsAppearance.RotationAngle = 45;
					ADActivityChart.PlotArea.XAxis.MinorGridLines.Visible = false;
					ADActivityChart.PlotArea.YAxis.MinorGridLines.Visible = false;
					// The start value differs from the dates the query returns, so the first row
					// always opens a new axis entry.
					DateTime ThisDate = DateTime.Now.AddMonths(-6);
					SeriesItem addedSeries = null;
					SeriesItem deletedSeries = null;
					foreach (DataRow rs in ds.Tables[0].Rows) {
						// Rows come ordered by date, so rows for one day are next to each other.
						// Each new date adds one axis label and one zero point to each series,
						// which keeps the axis and both series aligned by index. For example, a
						// day with 5 added and 2 deleted gives two rows, and the second row fills
						// the points created by the first.
						if (ThisDate != (DateTime)rs["stat_date"]) {
							AxisItem NewAxisDate = new AxisItem();
							NewAxisDate.LabelText = Convert.ToDateTime(rs["stat_date"]).ToShortDateString();
							ADActivityChart.PlotArea.XAxis.Items.Add(NewAxisDate);
							ThisDate = Convert.ToDateTime(rs["stat_date"]);
							addedSeries = new SeriesItem();
							deletedSeries = new SeriesItem();
							addedSeries.YValue = 0;
							deletedSeries.YValue = 0;
							MyAddedSeries.Items.Add(addedSeries);
							MyDeletedSeries.Items.Add(deletedSeries);
						}
						switch (rs["action"].ToString().ToLower()) {
							case "added":
								addedSeries.YValue = (decimal)rs["count"];
								break;
							case "deleted":
								deletedSeries.YValue = (decimal)rs["count"];
								break;
							// The empty action of a day without activity leaves both points at
							// zero.
							default:
								addedSeries.YValue = 0;
								deletedSeries.YValue = 0;
								break;
						}
					}
					// The deleted series is added before the added series, which sets their order
					// in the stack.
					ADActivityChart.PlotArea.Series.Add(MyDeletedSeries);
					ADActivityChart.PlotArea.Series.Add(MyAddedSeries);
					ADActivityChart.Visible = true;
					NoChartData.Visible = false;
				} else {
					ADActivityChart.Visible = false;
					NoChartData.Visible = true;
				}
			} catch (Exception ex) {
				NoChartData.InnerHtml = "Error selecting data";
				NoChartData.Visible = true;
				ADActivityChart.Visible = false;
				// Joining the single exception writes its full ToString text to the event log.
				Global_asax.objEventLog.WriteEntry("Error in UMSDashBoard/UserActivity " + string.Join(",", ex));
			}
		}

		/// <summary>
		/// The chart query ignores the pickers and always covers the days back from today, but it
		/// is rebuilt here together with the list.
		/// </summary>
		protected void logStartDate_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e) {
			lblStartdate.Text = Convert.ToString(logStartDate.SelectedDate);
			FillObjectList();
			FillChart();
		}

		protected void logEndDate_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e) {
			lblEnddate.Text = Convert.ToString(logEndDate.SelectedDate);
			FillObjectList();
			FillChart();
		}

		/// <summary>
		/// Search uses the current SearchValue text and the pickers' dates as posted back.
		/// </summary>
		protected void startsearch_Click(object sender, EventArgs e) {
			FillObjectList();
			FillChart();
		}
	}
}
