/*
 * A dialog that blocks internet access for the users or activities chosen elsewhere in the site.
 * On first load, it checks login, the site's internet-block license and the user's block groups,
 * then builds a recipient DataTable in the session, keyed by this page's path, and binds it to the
 * grid. OK either blocks for the slider's number of minutes starting now or plans a block for a
 * chosen date and time range. It looks up each matching student, inserts one InternetBlock row per
 * student in a single batch, applies the blocks at once if they start within a minute, and then
 * reloads the top-level window.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using Telerik.Web.UI;

namespace FenvoRo
{
    public partial class WWWBlock : UMSPage
    {
        public WWWBlock() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // The client-side slider handler is attached on every request, including postbacks.
            Slider_TargetControl.Attributes.Add("onchange", "SliderChanged();");
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = (HttpContext.Current).Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";

                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].InternetBlockLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // The script navigates the top-level window, so the error page replaces the
                    // whole browser window rather than only this dialog.
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                if ((((UserVariables)Session["UserVariables"])).Internet_Block_Groups == null)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Order matters here: the session table must exist and be filled before it is
                // bound, and ChangeLanguage reads its row count for the header.
                LoadDefault();

                Init_ResultView();
                await MakeRecipientList();
                UpdateDatabind();
                ChangeLanguage();
            }
        }

        private void LoadDefault()
        {
            // The default is a 45-minute block, with the planned time range set to run from now
            // until 45 minutes later.
            Slider_TargetControl.Text = "45";
            RadBlockStartTime.SelectedTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            RadBlockEndTime.SelectedTime = new TimeSpan(DateTime.Now.AddMinutes(45).Hour, DateTime.Now.AddMinutes(45).Minute, DateTime.Now.AddMinutes(45).Second);
            
            radStartDate.SelectedDate = DateTime.Now;
            // MinDate keeps the picker from offering dates before today.
            radStartDate.MinDate = DateTime.Now;
        }

        private void ChangeLanguage()
        {
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window");

            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];

            // With more than one recipient, the header shows a count. Otherwise it shows the
            // single name, cut with "..." when it is longer than 30 characters. With an empty
            // table, Rows[0] throws, the error is caught, and the name stays empty.
            if (dt.Rows.Count > 1)
            {
                HeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + dt.Rows.Count.ToString() + Global_asax.GetTranslationText("users");
            }
            else
            {
                string Name = "";
                try
                {
                    Name = Convert.ToString(dt.Rows[0]["Name"]);
                    if (Name.Length > 30)
                    {
                        Name = Name.Substring(0, Global_asax.userManagement.LowestLength(27, Name)) + "...";
                    }
                }
                catch (Exception) { }
                HeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + Name;
            }

            HelpLbl.Text = Global_asax.GetTranslationText("block_the_selected_users");
            BlockNextMinutesSection.Text = Global_asax.GetTranslationText("block_for_the_next_minutes");
            BlockPlanningSection.Text = Global_asax.GetTranslationText("plan_future_block");

            BlockTimeLbl.Text = Global_asax.GetTranslationText("time");
            toTimeLbl.Text = Global_asax.GetTranslationText("to");
            DateLbl.Text = Global_asax.GetTranslationText("date");
            OKButton.Text = Global_asax.GetTranslationText("ok");
        }

        /// <summary>
        /// Single quotes are doubled so a value fits inside a T-SQL string literal; for example,
        /// O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSqlString(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            TimeSpan BlockFrom, BlockTo;
            DateTime StartDateTime;
            String SqlString;
            DataSet ds = new DataSet();
            Boolean Inserted = false;
            StringBuilder strInsert = new StringBuilder();
            bool isActivity = false;

            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            // If nothing is selected, the method returns without saving anything or closing the
            // window.
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }
            if (BlockNextMinutesSection.Checked)
            {
                // The start is the current time truncated to the whole minute; at 10:17:42 with
                // the slider at 45, the block runs from 10:17:00 to 11:02:00.
                StartDateTime = (DateTime.Now).AddSeconds(-DateTime.Now.Second).AddMilliseconds(-DateTime.Now.Millisecond);
                BlockFrom = new TimeSpan(0, 0, 0);
                BlockTo = new TimeSpan(0, Convert.ToInt32(Slider_TargetControl.Text), 0);
            }
            else
            {
                if (radStartDate.SelectedDate != null)
                {
                    StartDateTime = radStartDate.SelectedDate.Value;
                }
                else
                {
                    NoneSelectedHeaderLbl.Text = "Fejl";
                    NoneSelectedTextLbl.Text = "Den indtastede dato kunne ikke fortolkes korrekt. Prøv igen!";
                    NoneSelectedDialog.Show();
                    return;
                }

                if ((RadBlockStartTime.SelectedTime != null) && (RadBlockEndTime.SelectedTime != null))
                {
                    // Seconds are dropped, so planned blocks start and end on whole minutes of the
                    // chosen date.
                    BlockFrom = new TimeSpan(RadBlockStartTime.SelectedTime.Value.Hours, RadBlockStartTime.SelectedTime.Value.Minutes, 0);
                    BlockTo = new TimeSpan(RadBlockEndTime.SelectedTime.Value.Hours, RadBlockEndTime.SelectedTime.Value.Minutes, 0);
                }
                else
                {
                    NoneSelectedHeaderLbl.Text = "Fejl";
                    NoneSelectedTextLbl.Text = "Det indtastede tidspunkt kunne ikke fortolkes korrekt. Prøv igen!";
                    NoneSelectedDialog.Show();
                    return;
                }
            }

            // A single activity row is enough to add the activity column and the extra activity
            // clause to the lookup query.
            foreach (DataRow row in dt.Rows)
            {
                if (row["Type"].ToString() == "A")
                {
                    isActivity = true;
                    break;
                }
            }

            SqlString = "\n"
                + "Select Distinct StudieNr, PutInADGroup\n"
                + ", ConfigurationTable.FQDNAddUser As Domain\n"
                + (isActivity ? ", Aktivitet" : "")
                + "\nFrom Students\n"
                + "Join ConfigurationTable On (ConfigurationTable.Number = Students.PrimaryTemplateNumber)\n"
                + "Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID) \n"
                + "Where\n"
                + "(Students.UserTypes_ID <> 0)\n"
                + "And (\n";

            // Each selected row adds one OR condition: activity rows match Aktivitet, and all
            // other rows match StudieNr.
            foreach (DataRow row in dt.Rows)
            {
                if (row["Type"].ToString() == "A")
                {
                    SqlString += " (Aktivitet = '" + EscapeSqlString(row["UserName"]) + "') Or \r\n";
                }
                else
                {
                    SqlString += " (StudieNr = '" + EscapeSqlString(row["UserName"]) + "') Or \r\n";
                }
            }

            // The last six characters are the trailing " Or \r\n", which is removed before the
            // condition group is closed.
            SqlString = SqlString.Substring(0, SqlString.Length - 6) + "\r\n)\r\n";

            if (isActivity)
            {
                SqlString = SqlString + Global_asax.userManagement.UsersOnActivityStr;
            }

            using (var Sqlconn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (DbDataReader objData = new Microsoft.Data.SqlClient.SqlCommand(SqlString, Sqlconn).ExecuteReader())
                {
                    // The table variable collects each inserted ID, together with the domain and
                    // group read from the lookup, so that the batch's final SELECT can return
                    // them.
                    strInsert.AppendLine("DECLARE @output TABLE (ID int, UserName NvarChar(100), Domain NvarChar(100), PutInADGroup NvarChar(100))");
                    while (objData.Read())
                    {
                        Inserted = true;
                        // One INSERT is written per matched student; all of them share the
                        // @BlockFrom, @BlockTo and @UserName parameters added below, and Old is
                        // always written as 'false'.
                        strInsert.AppendLine(string.Format(@"
INSERT INTO InternetBlock (UserName, BlockFrom, BlockTo, ByUserName, PutInADGroup, Old{0})
OUTPUT inserted.ID, inserted.UserName, '{1}' As Domain, '{2}' As PutInADGroup INTO @output
VALUES('{3}', @BlockFrom, @BlockTo, @UserName, '{4}', 'false'{5})
",
            isActivity ? ", Activity" : "",
            EscapeSqlString(objData["Domain"]),
            EscapeSqlString(objData["PutInADGroup"]),
            EscapeSqlString(objData["STUDIENR"]),
            EscapeSqlString(objData["PutInADGroup"]),
            isActivity ? string.Format(", '{0}'", EscapeSqlString(objData["AKTIVITET"])) : "")
                        ); 
                    }
                }

                // The batch runs only if the lookup matched at least one student; its last
                // statement returns the @output rows, which Fill loads into ds.
                if (Inserted)
                {
                    strInsert.AppendLine("Select * From @output");
                    ds.Clear();
                    var cmd = new Microsoft.Data.SqlClient.SqlCommand(strInsert.ToString(), Sqlconn);
                    cmd.Parameters.AddWithValue("UserName", Session["UserName"]);
                    cmd.Parameters.AddWithValue("BlockFrom", StartDateTime + BlockFrom);
                    cmd.Parameters.AddWithValue("BlockTo", StartDateTime + BlockTo);
                    new Microsoft.Data.SqlClient.SqlDataAdapter(cmd).Fill(ds);

                    // Blocks that start no more than one minute from now are applied at once from
                    // the returned rows; later planned blocks are only stored. For example, a
                    // block starting at 10:17:00 passes the check at 10:17:42.
                    if ((StartDateTime + BlockFrom).AddMinutes(-1) <= DateTime.Now)
                    {
                        Global_asax.InternetBlockAddRemove(ds, true);
                    }
                }
            }

            CloseThisWindow();
        }

        private void CloseThisWindow()
        {
            // Reloading the top-level window at its current address closes the dialog and
            // refreshes the page behind it.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        #region Convert Grid
        public void Init_ResultView()
        {
            ResultGridView.DataSource = Global_asax.Init_ResultView();
            // The table is stored under "dt" plus the page path, the same key that the other
            // methods read.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = ResultGridView.DataSource;
        }

        private async System.Threading.Tasks.Task MakeRecipientList()
        {
            // The selected objects and the keyed session table are passed together, and the later
            // steps read that same session entry.
            await Global_asax.MakeRecipientList(
                (UserVariables)Session["UserVariables"],
                (DataTable)Session["SelectedObjects"],
                (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath],
                null
            );
        }

        public void UpdateDatabind()
        {
            // The grid is bound to whatever the session entry holds after MakeRecipientList.
            ResultGridView.DataSource = Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            ResultGridView.DataBind();
        }
        #endregion

    }
}
