/*
 * Code-behind for a page listing SMS absence warnings sent in the last 30 days. On a first,
 * non-postback load, Page_Load sends users without a session login to the login page, sends users
 * lacking the absence license or admin group to the error page, sets the heading text in the
 * user's language, then awaits BindDataToView. BindDataToView reads the warnings log joined with
 * student records and binds those rows to GridListView. The master page's home button is shown on
 * every request.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Controllers;

namespace FenvoRo
{
    public class SmsReportOverview : UMSPage
    {
        protected Label module_header;
        protected Label module_text;
        protected RadScriptManager radScriptManager;
        protected RadAjaxManager RadAjaxManager1;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected System.Web.UI.WebControls.Image imgLoading;
        protected RadListView GridListView;

        public SmsReportOverview() : base(true)
        {
            // Page_Load is attached to Load here in the constructor, so it runs on every request,
            // postbacks included.
            this.Load += new EventHandler(Page_Load);
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Saves the requested path before Server.Transfer runs the login page inside
                    // the same request, leaving the browser's URL unchanged.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath; // Store referring URL in session
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";

                // If WebSiteID is missing from the session, Convert.ToInt32 of null returns 0, so
                // the settings stored under 0 are checked.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].AbsenceLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Passing false with CompleteRequest skips the rest of the pipeline without
                    // aborting the thread, but page code keeps running, hence the return.
                    Response.Redirect("/ErrorMessage.aspx", false );
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (!((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).AbsenceAdminGroup)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false );
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Navigation
                Master.FindControl("back_button").Visible = true;

                ChangeLanguage();

                await BindDataToView();
            }

            Master.FindControl("home_button").Visible = true;
        }

        private void ChangeLanguage()
        {
            // en_GB and en_US share the English text, and any other language also falls back to
            // English.
            switch (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID)
			{
				case ELDANOR.Common.LanguageTypes.da_DK:
					module_header.Text = "SMS Advarselsoversigt";
                    module_text.Text = "<p>Her kan du se en liste over SMS'er som er blevet sendt ud inden for de sidste 30 dage.</p>";
					break;
				case ELDANOR.Common.LanguageTypes.en_GB:
				case ELDANOR.Common.LanguageTypes.en_US:
					module_header.Text = "SMS Warning Overview";
                    module_text.Text = "<p>Here you can see a list of SMSs that have been sent out within the last 30 days.</p>";
					break;
				case ELDANOR.Common.LanguageTypes.de_DE:
					module_header.Text = "Übersicht über SMS-Warnungen";
                    module_text.Text = "<p>Hier sehen Sie eine Liste der SMS, die in den letzten 30 Tagen versendet wurden.</p>";
					break;
				default:
					module_header.Text = "SMS Warning Overview";
                    module_text.Text = "<p>Here you can see a list of SMSs that have been sent out within the last 30 days.</p>";
					break;
			}
		}

        private async System.Threading.Tasks.Task BindDataToView()
        {
            var LogEntries = new List<object>();

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // IsNull turns a missing name part into an empty string; a NULL SurName leaves a
                // trailing space after GivenName, which the later Trim removes.
                string sqlQuery = @"
Select IsNull(SLI.GivenName, '') As GivenName, IsNull(SLI.SurName, '') As SurName, SLI.SLI_ID_Student As UserName
, Absence_Reports_WarningsLog.SentDate, Absence_Reports_WarningsLog.EntryID
From Absence_Reports_WarningsLog
Join SLI On SLI.ID = Absence_Reports_WarningsLog.SLI_ID
Where
SentDate >= @since
Order By SentDate Desc
";

                using (SqlCommand SQLCmd = new SqlCommand(sqlQuery, LocalSQLDBConnection))
                {
                    // SqlClient adds the @ prefix to the name itself. The window is measured from
                    // the current UTC time, so a run at noon UTC includes rows from noon UTC 30
                    // days earlier onward.
                    SQLCmd.Parameters.AddWithValue("since", DateTime.UtcNow.AddDays(-30));

                    using (SqlDataReader rdr = await SQLCmd.ExecuteReaderAsync())
                    {
                        while (rdr.Read())
                        {
                            // Unboxing casts succeed only when the reader returns a DateTimeOffset
                            // for SentDate and a value of the enum's underlying type for EntryID.
                            LogEntries.Add(new
                            {
                                Name = (rdr["GivenName"].ToString() + " " + rdr["SurName"].ToString()).Trim(),
                                UserName = rdr["UserName"].ToString(),
                                SentDate = (DateTimeOffset)rdr["SentDate"],
                                Type = ((AbsenceWarningReportEntryID)rdr["EntryID"]).GetEnumDescription()
                            });
                        }

                        rdr.Close();
                    }
                }
            }

            // The list is fully built before binding, so the grid does not need the connection
            // that has already been closed.
            GridListView.DataSource = LogEntries;
            GridListView.DataBind();
        }
    }
}
