/*
 * Shows how much power, money and CO2 the power-save settings have saved, as a stacked column
 * chart with one series per setting, plus running totals. On first load, Page_Load checks login,
 * the site's power-save license and the user's permission, then draws either a 12-month view or,
 * when the query string carries viewmonth, a day-by-day view of one month. DrawPowerSaveGraph
 * reads each setting's watt, cost and CO2 figures and turns summed saved seconds into those
 * values. The drill-down button works with a hidden text box: a month name there opens that
 * month's view, and the value "DrilledDown" returns to the 12-month view.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Data.Common;

using Telerik.Web.UI;
using System.Globalization;

namespace FenvoRo
{
    public partial class PowerSave : UMSPage
    {
        public PowerSave() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = (HttpContext.Current).Request.Url.AbsolutePath;
                    // The requested path is kept in the session before handing the request over to
                    // the login page.
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";

                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PowerSaveLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Passing false together with CompleteRequest skips the rest of the pipeline
                    // without ending the thread, so the explicit return is what stops this method.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (((UserVariables)Session["UserVariables"]).Powersave == false)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Labels are translated before the graph is drawn, because DrawPowerSaveGraph
                // overwrites GraphHeader with a view-specific title.
                ChangeLanguage();

                if (!string.IsNullOrEmpty(Request.QueryString["viewmonth"]))
                {
                    // Series and axis items are cleared so that only what DrawPowerSaveGraph adds
                    // appears on the chart.
                    PowerSaveGraph.PlotArea.Series.Clear();
                    PowerSaveGraph.PlotArea.XAxis.Items.Clear();
                    DrawPowerSaveGraph(true);
                }
                else
                {
                    PowerSaveGraph.PlotArea.Series.Clear();
                    PowerSaveGraph.PlotArea.XAxis.Items.Clear();
                    DrawPowerSaveGraph(false);
                }
            }

            // This runs on postbacks too, so in month view the hidden box always says
            // "DrilledDown" and a click on btnDrillDown goes back to the 12-month view.
            if (!string.IsNullOrEmpty(Request.QueryString["viewmonth"]))
            {
                txtDrillDownCategory.Text = "DrilledDown";
            }
        }

        private void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("power_save");
            module_header.Text = Global_asax.GetTranslationText("power_save");
            welcome_text.Text = Global_asax.GetTranslationText("get_an_overview_of_saved_power_consumption");
            GraphHeader.Text = Global_asax.GetTranslationText("graph_header");
        }

        private void DrawPowerSaveGraph(bool IsMonth)
        {
            string SQLString;
            Microsoft.Data.SqlClient.SqlDataReader objdata1;
            Microsoft.Data.SqlClient.SqlDataReader objdata2;
            decimal savedWTHour = 0;
            decimal savedAmount = 0;
            decimal savedCO2KWHHour = 0;
            // intMonth is indexed by month number 1..12, leaving slot 0 unused; intDays is indexed
            // by day number minus 1.
            int[] intMonth = new int[13];
            for (int i = 0; i <= intMonth.Length - 1; i++)
            {
                intMonth[i] = 0;
            }

            int[] intDays = new int[32];
            for (int i = 0; i <= intDays.Length - 1; i++)
            {
                intDays[i] = 0;
            }

            Microsoft.Data.SqlClient.SqlConnection cn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            try
            {
                // Returns one row per power-save setting that has at least one savings row,
                // together with the watt, cost and CO2 factors used in every calculation below.
                SQLString = "\n"
                    + "SELECT DISTINCT Powersave_Savings.Powersave_Settings_ID AS id, Powersave_Settings.description\n"
                    + ", Powersave_Settings.average_watt AS watt, Powersave_Settings.kwh_cost AS cost, Powersave_Settings.co2_kwh AS co2\n"
                    + "FROM Powersave_Savings\n"
                    + "JOIN Powersave_Settings ON Powersave_Savings.Powersave_Settings_ID = Powersave_Settings.ID\n";

                // The further readers below are opened on cn while objdata1 is still open, which
                // SqlClient only allows on a connection with multiple active result sets enabled.
                objdata1 = new Microsoft.Data.SqlClient.SqlCommand(SQLString, cn).ExecuteReader();

                if (objdata1.HasRows)
                {
                    while (objdata1.Read())
                    {
                        // Both arrays are reset for each setting, so one series never carries
                        // values from the previous setting.
                        for (int i = 0; i <= intMonth.Length - 1; i++)
                        {
                            intMonth[i] = 0;
                        }

                        for (int i = 0; i <= intDays.Length - 1; i++)
                        {
                            intDays[i] = 0;
                        }

                        SQLString = "\n"
                            + "SELECT SUM(saved_seconds) AS saved_seconds\n"
                            + "FROM Powersave_savings \n"
                            + "WHERE\n"
                            + "Powersave_Settings_ID = @ID\n";

                        Microsoft.Data.SqlClient.SqlCommand cmdcn1 = new Microsoft.Data.SqlClient.SqlCommand(SQLString, cn);
                        cmdcn1.Parameters.AddWithValue("ID", objdata1["id"]);
                        objdata2 = cmdcn1.ExecuteReader();
                        // An aggregate without GROUP BY always returns exactly one row, so the
                        // result of Read is not checked.
                        objdata2.Read();

                        // This converts seconds to hours, multiplies by watts, divides by 1000 to
                        // get kWh, then multiplies by cost; for example, 7200 s at 500 W and cost
                        // 2 gives 2 h × 500 / 1000 = 1 kWh, and 1 × 2 = 2.
                        decimal savedHour = Convert.ToDecimal(objdata2["saved_seconds"]) / 60 / 60 * (Convert.ToDecimal(objdata1["watt"])) / 1000 * Convert.ToDecimal(objdata1["cost"]);
                        savedAmount += savedHour;
                        savedWTHour += Convert.ToDecimal(objdata2["saved_seconds"]) / 60 / 60 * (Convert.ToDecimal(objdata1["watt"]) / 1000);
                        // The CO2 total is kWh times the setting's co2 value divided by 1000,
                        // summed over all settings.
                        savedCO2KWHHour += Convert.ToDecimal(objdata2["saved_seconds"]) / 60 / 60 * (Convert.ToDecimal(objdata1["watt"]) / 1000) * (Convert.ToDecimal(objdata1["co2"]) / 1000);
                        objdata2.Close();

                        if (IsMonth)
                        {
                            GraphHeader.Text = Global_asax.GetTranslationText("dkk_savedfor") + " " + GetMonthName(Convert.ToInt32(Request.QueryString["viewmonth"])) + " " + Global_asax.GetTranslationText("month");
                            SQLString = "\n"
                                + "SELECT DAY(datetime) as day_number, SUM(saved_seconds) as saved_seconds \n"
                                + ", (select description from Powersave_Settings where ID = @ID) as description \n"
                                + "FROM Powersave_Savings \n"
                                + "WHERE\n"
                                + "(Powersave_Settings_ID = @ID) \n"
                                + "AND (MONTH(datetime) = @ViewMonth) \n"
                                + "AND (YEAR(datetime) = @ViewYear) \n"
                                + "GROUP BY DAY(datetime)\n"
                                + "ORDER BY day_number\n";
                        }
                        else
                        {
                            GraphHeader.Text = Global_asax.GetTranslationText("showing_savings_for_the_past_12_months");
                            // The window runs from the date twelve months ago to today, with both
                            // dates sent as dd-MM-yyyy text and parsed by SQL Server style 105.
                            SQLString = "\n"
                                + "SELECT MONTH(datetime) as month_number, YEAR(datetime) as year, SUM(saved_seconds) as saved_seconds\n"
                                + ", (select description from Powersave_Settings where ID = @ID) as description \n"
                                + "FROM Powersave_Savings \n"
                                + "WHERE\n"
                                + "(Powersave_Settings_ID = @ID) \n"
                                + string.Format("AND (datetime BETWEEN Convert(datetime, '{0:dd-MM-yyyy}', 105) AND Convert(datetime, '{1:dd-MM-yyyy}', 105))\n", DateTime.Now.AddMonths(-12), DateTime.Now)
                                + "GROUP BY MONTH(datetime), YEAR(datetime)\n"
                                + "ORDER BY year,month_number\n";
                        }

                        Microsoft.Data.SqlClient.SqlCommand cmdcn2 = new Microsoft.Data.SqlClient.SqlCommand(SQLString, cn);
                        cmdcn2.Parameters.AddWithValue("ID", objdata1["id"]);
                        // Both month parameters are always supplied; only the month query refers
                        // to them, and without a query-string value they default to the current
                        // month and year.
                        cmdcn2.Parameters.AddWithValue("ViewMonth", !string.IsNullOrWhiteSpace(Request.QueryString["viewmonth"]) ? Convert.ToInt32(Request.QueryString["viewmonth"]) : DateTime.Now.Month);
                        cmdcn2.Parameters.AddWithValue("ViewYear", !string.IsNullOrWhiteSpace(Request.QueryString["year"]) ? Convert.ToInt32(Request.QueryString["year"]) : DateTime.Now.Year);
                        objdata2 = cmdcn2.ExecuteReader();

                        if (objdata2.HasRows)
                        {
                            while (objdata2.Read())
                            {
                                savedHour = Convert.ToDecimal(objdata2["saved_seconds"]) / 60 / 60 * Convert.ToDecimal(objdata1["watt"]) / 1000 * Convert.ToDecimal(objdata1["cost"]);

                                if (IsMonth)
                                {
                                    // Each day's amount is rounded to a whole number before it is
                                    // stored in its day slot; days with no rows stay 0.
                                    intDays[Convert.ToInt32(objdata2["day_number"]) - 1] = Convert.ToInt32(Math.Round(savedHour).ToString().Replace(",", "."));
                                }
                                else
                                {
                                    // Rows are ordered by year, so when the same month number
                                    // occurs in both years of the window, the later year's value
                                    // is written last.
                                    intMonth[Convert.ToInt32(objdata2["month_number"])] = Convert.ToInt32(Math.Round(savedHour).ToString().Replace(",", "."));
                                }
                            }
                        }

                        ColumnSeries s = new ColumnSeries();
                        s.Stacked = true;
                        s.LabelsAppearance.Visible = false;

                        // The series takes the setting's description, which shows as its legend
                        // name.
                        s.Name = Convert.ToString(objdata1["description"]);

                        s.TooltipsAppearance.DataFormatString = Global_asax.GetTranslationText("saved") + " {0} kr. <br>" + Global_asax.GetTranslationText("click_to_switch_to_monthly_display");


                        if (IsMonth)
                        {
                            // One item is added per slot of intDays, in day order.
                            foreach (int day in intDays)
                            {
                                s.SeriesItems.Add((decimal)day);
                            }
                        }
                        else
                        {
                            for (int Index = 1; Index <= 12; Index++)
                            {
                                // Index 1 maps to the month eleven months back and Index 12 to the
                                // current month; for example, if it is now March, Index 1 gives
                                // April and Index 12 gives March. The inner loop finds that
                                // month's slot, so the items run oldest to newest.
                                int intMonthNumber = DateTime.Now.AddMonths(-(12 - Index)).Month;
                                for (int Index2 = 1; Index2 <= 12; Index2++)
                                {
                                    if (Index2 == intMonthNumber)
                                    {
                                        if (intMonth[Index] >= 0)
                                            s.SeriesItems.Add((decimal)intMonth[Index2]);
                                        else
                                            s.SeriesItems.Add(0);
                                        break;
                                    }
                                }
                            }
                        }

                        PowerSaveGraph.PlotArea.Series.Add(s);
                    }

                    // The totals cover all settings and all time, not just the period shown, and
                    // are set only when at least one setting was found; "#,0" formats them with
                    // group separators and no decimals.
                    SavedkWh.Text = string.Format("{0:#,0}", Math.Round(savedWTHour));
                    SavedCO2.Text = string.Format("{0:#,0}", Math.Round(savedCO2KWHHour));
                    SavedAmount.Text = string.Format("{0:#,0}", Math.Round(savedAmount));
                }

                objdata1.Close();
            }
            finally
            {
                // Disposing the connection in finally releases it even when a query or conversion
                // throws.
                cn?.Dispose();
            }

            if (IsMonth)
            {
                string monthWijen = Request.QueryString["viewmonth"];
                string year = Request.QueryString["year"];
                // Both viewmonth and year must be present in the query string here to build the
                // first day of the month.
                DateTime firstDay = new DateTime(Convert.ToInt32(year), Convert.ToInt32(monthWijen), 1);
                // One label is added per day until the date rolls into the next month; for
                // February 2023, labels 1 to 28 are added and Index 29 reaches 1 March and stops.
                for (int Index = 1; Index <= 31; Index++)
                {
                    DateTime Hold = firstDay.AddDays(Index - 1);
                    if (Hold.Month != Convert.ToDouble(monthWijen))
                    {
                        break;
                    }
                    else
                    {
                        PowerSaveGraph.PlotArea.XAxis.Items.Add(Index.ToString());
                    }
                }
            }
            else
            {
                // Axis labels use the same oldest-to-newest month order as the series items, so
                // the columns line up with their month names.
                for (int Index = 1; Index <= 12; Index++)
                {
                    int intMonthNumber = DateTime.Now.AddMonths(-(12 - Index)).Month;
                    for (int Index2 = 1; Index2 <= 12; Index2++)
                    {
                        if (Index2 == intMonthNumber)
                        {
                            PowerSaveGraph.PlotArea.XAxis.Items.Add(GetMonthName(Index2));
                            break;
                        }
                    }
                }
            }
        }

        public string GetMonthName(int MonthNumber)
        {
            // The user's language is converted to a LanguageCodes value, and underscores in its
            // name are replaced with hyphens to form a culture name.
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(((UserVariables)Session["UserVariables"]).LanguageID).ToString().Replace('_', '-'));
            return cultureInfo.DateTimeFormat.GetMonthName(MonthNumber);
        }
        public int GetMonthNumber(string MonthName)
        {
            LanguageCodes languageCodes = GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(((UserVariables)Session["UserVariables"]).LanguageID);
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(languageCodes.ToString().Replace('_', '-'));
            // The name must match that culture's full month name exactly ("MMMM"); otherwise
            // ParseExact throws a FormatException.
            return DateTime.ParseExact(MonthName, "MMMM", cultureInfo).Month;
        }

        protected void btnDrillDown_Click(object sender, EventArgs e)
        {
            if (txtDrillDownCategory.Text == "DrilledDown")
            {
                Response.Redirect("default.aspx", false);
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            int monthNumber = GetMonthNumber(txtDrillDownCategory.Text);
            int year;
            // This picks the year that the month had within the past 12 months; for example, in
            // March 2024, month 11 gives AddMonths(-10), which is May 2023, so 2023, while month 2
            // gives February 2024, so 2024.
            year = DateTime.Now.AddMonths(-(monthNumber - 1)).Year;
            Response.Redirect("default.aspx?viewmonth=" + monthNumber.ToString() + "&year=" + year.ToString(), false);
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
