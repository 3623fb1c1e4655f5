/*
 * Builds three charts of SMS traffic over the last 30 days for users holding one of four admin or
 * statistics rights. Page_Load checks the session and those rights, then fills, in turn, an hourly
 * average of outgoing and queued SMS, a donut of message counts per sender category, and daily
 * received and sent totals. Each fill method gets its own connection, clears its chart, runs a
 * T-SQL batch into a DataSet and turns the rows into Telerik series. The SQL converts every
 * plotted number to decimal so the (decimal?) casts unbox without error.
 */
using System;
using System.Data;
using System.Web;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using ELDANOR.Data.Models;

namespace FenvoRo;

public class SMSActivity : UMSPage
{
    protected RadHtmlChart SMSActivityChart;
    protected RadHtmlChart SMSDistriChart;
    protected RadHtmlChart SMSOutActivityChart;

    public SMSActivity() : base(true)
    {
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var UserVars = (UserVariables) Session["UserVariables"];
        // Without UserVariables in session, the requested path is saved under FromHTTP before the
        // request is transferred to the login page.
        if (UserVars == null)
        {
            Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
            Server.Transfer("/Login/Default.aspx");
            return;
        }

        // Any one of the four flags is enough; a user with none of them is sent to the logged-in
        // start page.
        if (!(UserVars.GlobalAdmin || UserVars.WelcomeAdmin || UserVars.EmployeeSick_Admin ||
              UserVars.EmployeeSick_Statistics_Group)) Server.Transfer("/LoggedIn/Default.aspx");

        SMSActivityPrHour();
        SMSGrouping();
        TotalSMSActivity();
    }

    public void TotalSMSActivity()
    {
        var conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

        // #TempDate gets one row per day for the 30 days before today (GETDATE()-1 through
        // GETDATE()-30), so today is not plotted. Left-joining the per-day counts to it gives
        // exactly 30 rows per result set, with 0 on days without traffic. The first result set
        // counts SMSReceiveLog rows, and the second counts SMSlog rows that reached the gateway.
        var SQLcmd = @"
        DECLARE @DAYSBACK AS INTEGER = 30
        DECLARE @N AS INTEGER = 1
        
        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2
        )

        WHILE @N <= @DAYSBACK
        BEGIN
	        INSERT INTO #TempDate
	        SELECT GETDATE()-@N AS STAT_DATE

	        SET @N = @N + 1
        END

        select s1.stat_date,convert(decimal,isnull(s2.sms_count,0)) as sms_count from
        (
        select convert(date,STAT_DATE) as stat_date from #TempDate
        ) as s1
        left join
        (
        select count(id) as sms_count,convert(date,receivedfromgateway) as stat_date from SMSReceiveLog
        where datediff(day, receivedfromgateway, getdate())<=@DAYSBACK
        group by convert(date,receivedfromgateway)
        ) as s2
        on convert(date,s1.STAT_DATE)=s2.stat_date
        order by stat_date

        select s1.stat_date,convert(decimal,isnull(s2.sms_count,0)) as sms_count from
        (
        select convert(date,STAT_DATE) as stat_date from #TempDate
        ) as s1
        left join
        (
        select count(id) as sms_count,convert(date,WhenSentFromGateway) as stat_date from SMSlog
        where WhenSentFromGateway is not null 
		and datediff(day, WhenSentFromGateway, getdate())<=@DAYSBACK
        group by convert(date,WhenSentFromGateway)
        ) as s2
        on convert(date,s1.STAT_DATE)=s2.stat_date
        order by stat_date
        ";

        var ds = new DataSet();

        SMSOutActivityChart.PlotArea.XAxis.Items.Clear();
        SMSOutActivityChart.PlotArea.Series.Clear();
        var cmd = new SqlCommand(SQLcmd.ToString(), conn);
        var adapter = new SqlDataAdapter(cmd);
        // The batch returns two result sets, which Fill stores as Tables[0] for received SMS and
        // Tables[1] for sent SMS.
        adapter.Fill(ds);
        conn.Close();

        // recieved sms
        if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
        {
            var columvalues = new AreaSeries();
            // Both series set Stacked, so the sent area is drawn on top of the received one and
            // its upper edge shows the sum.
            columvalues.Stacked = true;
            columvalues.LabelsAppearance.Visible = false;
            columvalues.MarkersAppearance.Visible = false;
            columvalues.Name = "Recieved SMS";
            // The chart fills in category and value on the client, formatting the value as a whole
            // number.
            columvalues.TooltipsAppearance.ClientTemplate =
                "#=category#<br/>#= kendo.toString(value,\"n0\",\"da-DA\") # incoming SMS";
            SMSOutActivityChart.PlotArea.XAxis.LabelsAppearance.RotationAngle = 45;
            SMSOutActivityChart.PlotArea.XAxis.MinorGridLines.Visible = false;
            SMSOutActivityChart.PlotArea.YAxis.MinorGridLines.Visible = false;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Axis labels are added only in this loop. The sent series reuses them, which
                // lines up because both result sets come from the same #TempDate dates in the same
                // date order.
                SMSOutActivityChart.PlotArea.XAxis.Items.Add(new AxisItem
                {
                    LabelText = Convert.ToDateTime(dr["stat_date"])
                        .ToShortDateString()
                });

                var seriesItem = new SeriesItem {YValue = (decimal?) dr["sms_count"]};

                columvalues.Items.Add(seriesItem);
            }

            SMSOutActivityChart.PlotArea.Series.Add(columvalues);
        }

        // send sms
        if ((ds.Tables.Count > 0) && (ds.Tables[1].Rows.Count > 0))
        {
            var columvalues = new AreaSeries();
            columvalues.Stacked = true;
            columvalues.LabelsAppearance.Visible = false;
            columvalues.MarkersAppearance.Visible = false;
            columvalues.Name = "Sent SMS";
            columvalues.TooltipsAppearance.ClientTemplate =
                "#=category#<br/>#= kendo.toString(value,\"n0\",\"da-DA\") # sent SMS";


            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                var seriesItem = new SeriesItem {YValue = (decimal?) dr["sms_count"]};

                columvalues.Items.Add(seriesItem);
            }

            SMSOutActivityChart.PlotArea.Series.Add(columvalues);
        }
    }

    public void SMSGrouping()
    {
        var conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

        // For each SendFromUserName, SMS with a gateway time and a WhenSent within 30 days are
        // counted and given a category. The first matching WHEN wins, so a domain starting with
        // 'SMS sub' becomes Subscription before the broader 'SMS %' test is reached. MAX picks the
        // alphabetically last label if one user name falls into several categories. Counts are
        // then summed per category, and a single Incoming row adds the count of received SMS.
        var SQLcmd = @"
        select convert(decimal,sum(send_count)) as smscount,sender as sender_system from
        (
        select SendFromUserName,
        MAX (CASE 
        WHEN SendFromDomain LIKE 'SMS sub%' THEN 'Subscription'
        WHEN SendFromUserName = 'Absence' THEN 'Absence'
        WHEN SendFromUserName IN ('Keywords','Grade','Timetable','Password Reset') THEN 'Self service'
        WHEN SendFromDomain LIKE 'SMS %' THEN 'System'
        WHEN SendFromDomain = 'kiosk' THEN 'Sýstem'
        ELSE 'Sent by users'
        END) AS SENDER,
        COUNT(ID) AS send_count
        from SMSLog
        where WhenSentFromGateway is not null
        and datediff(day, WhenSent, getdate())<=30
        group by SendFromUserName
        ) as cleanup
        group by sender
        UNION
        select count(id) as sms_count,'Incoming' as sender_system from SMSReceiveLog
        where datediff(day, ReceivedFromGateway, getdate())<=30
        ";

        var ds = new DataSet();

        SMSDistriChart.PlotArea.XAxis.Items.Clear();
        SMSDistriChart.PlotArea.Series.Clear();

        // A failed query is swallowed. The DataSet then has no tables, so the check below skips
        // drawing and the chart stays cleared.
        try
        {
            var cmd = new SqlCommand(SQLcmd.ToString(), conn);
            var adapter = new SqlDataAdapter(cmd);
            adapter.Fill(ds);
        }
        catch (Exception)
        {
        }
        finally
        {
            conn.Close();
        }

        if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
        {
            var columvalues = new DonutSeries();
            columvalues.TooltipsAppearance.ClientTemplate =
                "#=category#<br/>#= kendo.toString(value,\"n0\",\"da-DA\") # number of SMS for this system";
            columvalues.LabelsAppearance.Visible = false;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The Incoming row's count(id) is an int, but UNION takes decimal from the first
                // branch's higher-precedence type, so every smscount unboxes as decimal; Name
                // gives each slice its category text.
                var seriesItem = new SeriesItem
                {
                    YValue = (decimal?) dr["smscount"],
                    Name = Convert.ToString(dr["sender_system"])
                };

                columvalues.Items.Add(seriesItem);
            }

            SMSDistriChart.PlotArea.Series.Add(columvalues);
        }
    }

    public void SMSActivityPrHour()
    {
        var conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

        // #TempDate holds 720 rows, 24 hours for each of the 30 days before today. Each SMSLog row
        // is matched to the temp row with its WhenSent date and hour, then counted per day and
        // hour, along with how many reached the gateway more than 300 seconds after WhenSent.
        var SQLcmd = @"
        DECLARE @DAYSBACK AS INTEGER = 30
        DECLARE @N AS INTEGER = 1
        DECLARE @IHOUR AS INTEGER = 0

        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2,
	        HOUR_DAY INTEGER
        )

        WHILE @N <= @DAYSBACK
        BEGIN
	        WHILE @IHOUR < 24
	        BEGIN
		        INSERT INTO #TempDate
		        SELECT GETDATE()-@N AS STAT_DATE,@IHOUR AS HOUR_DAY 
		
		        SET @IHOUR = @IHOUR + 1
	        END
	
	        SET @IHOUR = 0	
	        SET @N = @N + 1
        END


        select s1.hour_day as hours,
        convert(decimal,isnull(s2.send_avg,0)) as smscount,
        convert(decimal,isnull(s2.queue_avg,0)) as queue_count from
        (
        select distinct HOUR_DAY from #TempDate
        ) as s1
        left join
        (
        select 
        stat.hour_day,
        sum(send_count)/(count(stat.hour_day)) as send_avg,sum(stat.Queue_count)/(count(stat.hour_day)) as queue_avg 
        from
        (
        select 
        count(id) as send_count,
        CONVERT(DATE,#TempDate.STAT_DATE) as stat_date,
        #tempdate.HOUR_DAY as hour_day,
        (sum(
        Case
        WHEN datediff(SECOND, WhenSent, whensentfromgateway)>300 THEN 1
        Else 0
        End)) As Queue_count
        from SMSLog,#TempDate
        where CONVERT(DATE,WhenSent)=CONVERT(DATE,#TempDate.STAT_DATE)
        AND DATEPART(HOUR,WhenSent)=#tempdate.HOUR_DAY
        group by CONVERT(DATE,#TempDate.STAT_DATE),#tempdate.HOUR_DAY
        ) as stat
        group by stat.hour_day
        ) as s2
        on s1.HOUR_DAY=s2.hour_day
        ";

        var ds = new DataSet();

        SMSActivityChart.PlotArea.XAxis.Items.Clear();
        SMSActivityChart.PlotArea.Series.Clear();
        // As in SMSGrouping, a failed query leaves no tables and an empty chart.
        try
        {
            var cmd = new SqlCommand(SQLcmd.ToString(), conn);
            var adapter = new SqlDataAdapter(cmd);
            adapter.Fill(ds);
        }
        catch (Exception)
        {
        }
        finally
        {
            conn.Close();
        }

        if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
        {
            var sendvalues = new AreaSeries();
            var queuevalues = new AreaSeries();
            sendvalues.LabelsAppearance.Visible = false;
            sendvalues.MarkersAppearance.Visible = false;
            sendvalues.TooltipsAppearance.ClientTemplate =
                "#=category#<br/>#= kendo.toString(value,\"n0\",\"da-DA\") # sent SMS";
            queuevalues.TooltipsAppearance.ClientTemplate =
                "#=category#<br/>#= kendo.toString(value,\"n0\",\"da-DA\") # number of queued SMS<br/>Higher numbers of queued SMS could indicate a bottelneck (too few ports in gateway)";
            queuevalues.LabelsAppearance.Visible = false;
            queuevalues.MarkersAppearance.Visible = false;
            sendvalues.Name = "Outgoing SMS";
            queuevalues.Name = "Queue size";
            SMSActivityChart.PlotArea.XAxis.LabelsAppearance.RotationAngle = 45;
            SMSActivityChart.PlotArea.XAxis.MinorGridLines.Visible = false;
            SMSActivityChart.PlotArea.YAxis.MinorGridLines.Visible = false;

            // The final SELECT has no ORDER BY, so rows arrive in server order. Each label is
            // added in the same pass as its two values, which keeps them paired.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // HOUR_DAY is an INTEGER column, so the value arrives as a boxed int.
                if (dr["hours"] is int)
                    switch ((int) dr["hours"])
                    {
                        // Hours 0 to 8 get a leading zero at both ends; for example, 3 becomes
                        // "03:00 - 04:00". Hour 9 needs its own case because its end hour, 10, has
                        // two digits.
                        case var expression when 0 <= expression && expression <= 8:
                        {
                            var axisItem = new AxisItem();
                            axisItem.LabelText = "0" + dr["hours"] + ":00 - 0" + ((int) dr["hours"] + 1) + ":00";
                            SMSActivityChart.PlotArea.XAxis.Items.Add(axisItem);
                            break;
                        }
                        case 9:
                            SMSActivityChart.PlotArea.XAxis.Items.Add(new AxisItem
                                {LabelText = "0" + dr["hours"] + ":00 - 10:00"});
                            break;
                        default:
                        {
                            var expression = (int) dr["hours"];
                            switch (expression)
                            {
                                // Hours 10 to 22 need no padding; for example, 14 becomes "14:00 -
                                // 15:00". Hour 23 wraps to 00:00.
                                case var @case when 10 <= @case && @case <= 22:
                                    SMSActivityChart.PlotArea.XAxis.Items.Add(new AxisItem
                                        {LabelText = dr["hours"] + ":00 - " + ((int) dr["hours"] + 1) + ":00"});
                                    break;
                                case 23:
                                    SMSActivityChart.PlotArea.XAxis.Items.Add("23:00 - 00:00");
                                    break;
                            }

                            break;
                        }
                    }

                // smscount is the average for that hour over only the days that had SMS in it,
                // using integer division. For example, 12 and 5 messages at 09 on two days and
                // none on the others give (12+5)/2 = 8. Hours with no traffic on any day come
                // through the left join as 0.
                var sendSeriesItem = new SeriesItem {YValue = (decimal?) dr["smscount"]};
                sendvalues.Items.Add(sendSeriesItem);
                var queueSeriesItem = new SeriesItem {YValue = (decimal?) dr["queue_count"]};
                queuevalues.Items.Add(queueSeriesItem);
            }

            SMSActivityChart.PlotArea.Series.Add(sendvalues);
            SMSActivityChart.PlotArea.Series.Add(queuevalues);
        }
    }
}
