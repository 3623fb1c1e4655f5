/*
 * Provides a global-admin page that lists JobLogs rows in a Repeater, optionally limited by a date
 * range and a row count, and can send one job's log as a download. The first load shows up to 200
 * rows across all dates; the fetch button reloads using the chosen dates and count, then registers
 * the client script bindDatatables(). A query string with both id and action makes Page_Load call
 * generateLogFile, which writes the log and completes the request. Each query opens its connection
 * in a using block.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public class ViewLogFilesReworked : UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected System.Web.UI.WebControls.Label lblWaringMessage;
        protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected Telerik.Web.UI.RadAjaxLoadingPanel loadingPanel;
        protected Telerik.Web.UI.RadAjaxPanel test;
        protected System.Web.UI.WebControls.Label lblHeadline;
        protected Telerik.Web.UI.RadDatePicker startDate;
        protected Telerik.Web.UI.RadDatePicker endDate;
        protected Telerik.Web.UI.RadTextBox count;
        protected System.Web.UI.WebControls.Button btnFetchReports;
        protected System.Web.UI.WebControls.Repeater LogTable;
        protected Telerik.Web.UI.RadWindow ErrorWindow;
        protected System.Web.UI.UpdatePanel ErrorUpdatePanel;
        protected System.Web.UI.WebControls.Panel ErrorPanel;
        protected System.Web.UI.WebControls.Label lblErrorHeadline;
        protected System.Web.UI.WebControls.Label lblErrorDescription;
        protected System.Web.UI.WebControls.ImageButton ibtnShowFullErrorDescription;
        protected System.Web.UI.WebControls.Label lblFullErrorDescription;
        protected System.Web.UI.WebControls.Button btnErrorOK;

        public ViewLogFilesReworked() : base(true)
        {
            this.Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UserVariables UserVariables = (UserVariables)Session["UserVariables"];
            if (UserVariables == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            if (UserVariables.KioskMode)
            {
                Response.Redirect("/COP/kiosk.aspx", false);
                // Redirect with false does not end the request; CompleteRequest skips the
                // remaining pipeline events and the return stops Page_Load.
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (!UserVariables.GlobalAdmin)
            {
                Server.Transfer("/LoggedIn/Default.aspx");
                return;
            }

            #region Page control

            if (!Page.IsPostBack)
            {
                // MinValue for both dates leaves out the Where clause, and a count of 200 adds Top
                // (200), so this loads the 200 rows the server returns first, with no ORDER BY.
                getLogFiles(DateTime.MinValue, DateTime.MinValue, 200, true);
                ChangeLanguage();
                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
            }

            if (Request.QueryString["id"] != null)
            {
                int id = Convert.ToInt32(Request.QueryString["id"]);
                if (Request.QueryString["action"] != null)
                {
                    // Only the presence of action is checked; a non-numeric id makes
                    // Convert.ToInt32 throw a FormatException.
                    generateLogFile(Convert.ToInt32(id));
                }
            }

            #endregion Page control
        }

        #region Language support functions

        private void ChangeLanguage()
        {
            module_header.Text = "Log filer";
            module_text.Text = "<p>Her kan du se alle dine jobs log filer.</p>";
        }

        #endregion Language support functions

        #region Custom functions

        /// <summary>
        /// Works like the download in the older log page, but URL-encodes the filename in the
        /// header, so a name such as "Nightly Job" becomes "Nightly+Job". With no matching row, the
        /// filename and the log stay empty.
        /// </summary>
        public void generateLogFile(int id)
        {
            string HelpFilename = "";
            string log = "";
            using (SqlConnection UMSConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand("select ProgramName, RunDate, log from JobLogs WHERE ID = @ID", UMSConn);
                Command.Parameters.AddWithValue("@ID", id);

                SqlDataReader myReader = Command.ExecuteReader();

                if (myReader.HasRows)
                {
                    myReader.Read();
                    HelpFilename = $"{myReader["ProgramName"]}_{myReader["RunDate"]}.log";
                    log = Convert.ToString(myReader["log"]);
                    myReader.Close();
                }
            }

            #region Send log to the user as a download

            Response.ContentType = "text/plain";
            Response.AddHeader("content-disposition", $"attachment; filename=\"{HttpUtility.UrlEncode(HelpFilename)}\"");
            Response.Write(log);
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();

            #endregion Send log to the user as a download
        }

        /// <summary>
        /// Reloads only when both dates are picked. An empty or non-numeric count leaves c at 0,
        /// which drops the Top clause and returns every row in the range. The startup script is
        /// registered even when no reload happened.
        /// </summary>
        protected void btnFetchReports_Click(object sender, EventArgs e)
        {
            if (startDate.SelectedDate != null && endDate.SelectedDate != null)
            {
                int c = 0;

                if (Global_asax.userManagement.IsNumeric(count.Text))
                {
                    c = int.Parse(count.Text);
                }

                getLogFiles(startDate.SelectedDate.Value, endDate.SelectedDate.Value, c, true);
            }

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "databindTable", "bindDatatables();", true);
        }

        private void getLogFiles(DateTime StartDate, DateTime EndDate, int Count, bool ShouldBind)
        {
            using (SqlConnection UMSConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand($@"
Select {(Count == 0 ? "" : "Top (@Count)")} ID, RunDate, RunStart, RunEnd, ElapsedSeconds, HasErrors, ProgramName
From JobLogs
{(StartDate != DateTime.MinValue && EndDate != DateTime.MinValue ? "Where RunDate Between @StartDate And @EndDate" : "")}
", UMSConn);
                // Allows up to 300 seconds for the query.
                Command.CommandTimeout = 300;
                Command.Parameters.Add("@Count", SqlDbType.Int).Value = Count;
                Command.Parameters.Add("@StartDate", SqlDbType.Date).Value = StartDate.Date;
                Command.Parameters.Add("@EndDate", SqlDbType.Date).Value = EndDate.Date;

                DataSet Data = new DataSet();

                SqlDataAdapter SqlDataAdapter = new SqlDataAdapter(Command);
                SqlDataAdapter.Fill(Data);

                // The DataSet is filled in memory, so DataBind still works after the using block
                // has disposed the connection.
                LogTable.DataSource = Data;
            }

            if (ShouldBind)
            {
                LogTable.DataBind();
            }
        }

        #endregion Custom functions
    }
}
