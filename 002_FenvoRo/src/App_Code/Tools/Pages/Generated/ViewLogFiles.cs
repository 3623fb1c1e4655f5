/*
 * Provides a global-admin page that lists JobLogs rows in a RadGrid and can send one job's log
 * text as a file download. Page_Load turns away missing, kiosk and non-admin users, sets the
 * labels on first load, and when the query string has both id and action it calls generateLogFile,
 * which writes the log and completes the request. The grid gets its rows through NeedDataSource,
 * which loads without binding, while the paging, page-size and sort handlers reload and bind
 * explicitly. Init trims the filter menu, and PreRender hides the ID column and swaps two columns
 * on first load.
 */
using System;
using System.Data;
using FenvoRo;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using ELDANOR.Data.XmlConversionModels.TimeTableModels;

namespace FenvoRo
{
    public class ViewLogFiles : UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected System.Web.UI.WebControls.Label lblWaringMessage;
        protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected Telerik.Web.UI.RadAjaxPanel radAjaxPanel1;
        protected System.Web.UI.WebControls.Label lblHeadline;
        protected Telerik.Web.UI.RadGrid RadLogFiles;
        protected Telerik.Web.UI.RadWindow ErrorWindow;
        protected System.Web.UI.UpdatePanel ErrorUpdatePanel;
        protected System.Web.UI.WebControls.Panel ErrorPanel;
        protected System.Web.UI.WebControls.Label lblErrorHeadline;
        protected System.Web.UI.WebControls.Label lblErrorDescription;
        protected System.Web.UI.WebControls.ImageButton ibtnShowFullErrorDescription;
        protected System.Web.UI.WebControls.Label lblFullErrorDescription;
        protected System.Web.UI.WebControls.Button btnErrorOK;

        public ViewLogFiles() : base(true)
        {
            this.Load += Page_Load;
        }

        /// <summary>
        /// Reads ProgramName, RunDate and log for one ID and writes the log as a plain-text
        /// attachment named "&lt;ProgramName&gt;_&lt;RunDate text&gt;.log". RunDate is turned into
        /// text with ToString under the current culture. With no matching row, both the filename
        /// and the log stay empty, so the response is an empty attachment.
        /// </summary>
        public void generateLogFile(int id)
        {
            SqlConnection UMSConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            //Download files

            StringBuilder sql = new StringBuilder();
            SqlDataReader myReader;
            string HelpFilename = "";
            string log = "";

            sql.AppendLine("select ProgramName, RunDate, log from JobLogs ");
            sql.AppendLine("WHERE ID = @ID");




            SqlCommand Command = new SqlCommand(sql.ToString(), UMSConn);
            Command.Parameters.AddWithValue("@ID", id);

            myReader = Command.ExecuteReader();




            if (myReader.HasRows == true)
            {
                // Only the first matching row is read.
                myReader.Read();
                HelpFilename = myReader["ProgramName"].ToString() + "_" + myReader["RunDate"].ToString() + ".log";
                log = Convert.ToString(myReader["log"]);
            }

            myReader.Close();
            UMSConn.Close();

            Response.ContentType = "text/plain";
            Response.AddHeader("content-disposition", "attachment; filename=\"" + HelpFilename + "\"");
            Response.Write(log);
            Response.Flush();
            // Flush has already sent the headers and the log; SuppressContent keeps the page's own
            // markup, rendered later in the lifecycle, out of the download, and CompleteRequest
            // skips the remaining pipeline events.
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();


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
                // Redirect with false does not end the request; the return only stops the rest of
                // Page_Load.
                Response.Redirect("/COP/kiosk.aspx", false);

                return;
            }
            if (!UserVariables.GlobalAdmin)
            {
                // Server.Transfer ends the request here, so the code below runs only for global
                // admins.
                Server.Transfer("/LoggedIn/Default.aspx");
            }

            if (!Page.IsPostBack)
            {
                ChangeLanguage();
                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;




            }

            // Checked on every request, postbacks included. Only the presence of action matters,
            // not its value, and a non-numeric id makes Convert.ToInt32 throw a FormatException.
            if (Request.QueryString["id"] != null)
            {
                int id = Convert.ToInt32(Request.QueryString["id"]);
                if (Request.QueryString["action"] != null)
                {
                    generateLogFile(Convert.ToInt32(id));
                }
            }
        }
        /// <summary>
        /// Each grid change runs the full query again and rebinds the grid.
        /// </summary>
        protected void RadGrid1_PageIndexChanged(object sender, GridPageChangedEventArgs e)
        {
            getLogFiles(true);
        }
        protected void RadGrid1_PageSizeChanged(object sender, GridPageSizeChangedEventArgs e)
        {
            getLogFiles(true);
        }
        protected void RadGrid1_SortCommand(object sender, GridSortCommandEventArgs e)
        {
            getLogFiles(true);
        }
        #region Language support functions
        private void ChangeLanguage()
        {
            module_header.Text = "Log filer";

            module_text.Text = "<p>Her kan du se alle dine jobs log filer.</p>";

        }
        #endregion
        /// <summary>
        /// Loads every JobLogs row, without filtering, into a DataSet and assigns it as the grid
        /// source. ShouldBind is false from NeedDataSource because the grid binds itself after that
        /// event, and true from the paging and sorting handlers, which must bind explicitly.
        /// </summary>
        private void getLogFiles(bool ShouldBind)
        {
            SqlConnection UMSConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            DataSet Data = new DataSet();
            StringBuilder sql = new StringBuilder();

            sql.AppendLine("select ID, RunDate, RunStart, RunEnd, ElapsedSeconds, HasErrors, ProgramName from JobLogs ");

            SqlCommand Command = new SqlCommand(sql.ToString(), UMSConn);
            SqlDataAdapter myAdapter = new SqlDataAdapter(Command);

            myAdapter.Fill(Data);

            UMSConn.Close();

            RadLogFiles.DataSource = Data;

            if (ShouldBind == true)
            {
                RadLogFiles.DataBind();

            }
        }

        protected void RadLogFiles_Init(object sender, EventArgs e)
        {
            // Keeps only the NoFilter, Contains, EqualTo, GreaterThan and LessThan filter options.
            GridFilterMenu menu = RadLogFiles.FilterMenu;
            int i = 0;

            while (i < menu.Items.Count)
            {
                if (menu.Items[i].Text == "NoFilter" || menu.Items[i].Text == "Contains" ||
                    menu.Items[i].Text == "EqualTo" || menu.Items[i].Text == "GreaterThan" ||
                    menu.Items[i].Text == "LessThan")
                {
                    // The index advances only when an item is kept, because RemoveAt shifts the
                    // following items down one place.
                    i++;
                }
                else
                {
                    menu.Items.RemoveAt(i);
                }
            }
        }
        protected void RadLogFiles_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            getLogFiles(false);
        }

        protected void RadLogFiles_PreRender(object sender, EventArgs e)
        {

            // Hidden on every render, so the ID stays in the data but is not shown.
            RadLogFiles.MasterTableView.GetColumn("ID").Visible = false;


            if (!Page.IsPostBack)
            {
                reOrderColumns();
            }
        }

        /// <summary>
        /// Swaps the template column named LogTemplateColumn with the ProgramName column; PreRender
        /// calls it only on the first load.
        /// </summary>
        private void reOrderColumns()
        {
            GridColumn logTemplateColumn = RadLogFiles.MasterTableView.GetColumn("LogTemplateColumn");
            GridColumn programName = RadLogFiles.MasterTableView.GetColumn("ProgramName");

            RadLogFiles.MasterTableView.SwapColumns(logTemplateColumn, programName);
        }
    }
}
