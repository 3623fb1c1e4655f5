/*
 * Shows, for the student in the session, the absence status of one timetable event, and who
 * registered it and when. On a first request, Page_Load checks the site's absence licence, the
 * login and the user type, and sends the user to an error or login page if any check fails. It
 * then needs both sSkemaID and sAdminID in the query string before calling FillAbsenceInfo.
 * FillAbsenceInfo runs one SQL query and writes the result into the absencereason and absenceowner
 * labels.
 */
using System;
using System.Data.Common;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using UserManagement;
using ELDANOR;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Common.Absence;


/// <remarks>
/// UMS-AVD-ID: PRE-0272
///--------------
///The purpose of the page is to show when a guardian or the student them self made an absent notice concerning the selected student and when that notice is expected received in the school s administration
///
/// </remarks>
namespace FenvoRo
{
    public class AbsenceInfoPage : UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected HtmlForm form1;
        protected HtmlImage userpicture;
        protected HtmlTable TableInfoHolder;
        protected Label absencereason;
        protected Label absenceowner;
        /// <summary>
        /// Page_Load is attached to Load here, in code, rather than through markup.
        /// </summary>
        public AbsenceInfoPage() : base(true)
        {
            Load += new global::System.EventHandler(Page_Load);
        }
        public void ChangeLanguage()
        {
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            #region Checks

            // The access checks run only on the first request; postbacks go straight to the
            // query-string check.
            if (!Page.IsPostBack)
            {
                // Convert.ToInt32 turns a missing WebSiteID (null) into 0, so the settings for
                // site 0 are read in that case.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].AbsenceLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(ErrorMessageBox.AbsenceLicence);
                    // Redirecting with false and then calling CompleteRequest does not stop the
                    // page code by itself, so the return below is what keeps the rest of Page_Load
                    // from running.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (Session["UserName"] == null)
                {
                    // The requested path is saved in FromHTTP before control passes to the login
                    // page.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // The saved path is cleared once a logged-in user is on the page.
                Session["FromHTTP"] = "";

                // A user whose UserType is empty or null gets the same absence-licence error
                // message as an unlicensed site.
                if (string.IsNullOrEmpty(((UserVariablesCore)Session["UserVariables"]).UserType))
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(ErrorMessageBox.AbsenceLicence);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                ChangeLanguage();
            }

            // A missing or empty sSkemaID or sAdminID ends the request here and leaves both labels
            // unfilled.
            if (string.IsNullOrEmpty(Request.QueryString["sSkemaID"])
                | string.IsNullOrEmpty(Request.QueryString["sAdminID"])
                | Request.QueryString["sSkemaID"] == null
                | Request.QueryString["sAdminID"] == null)
            {
                return;
            }
            #endregion Checks

            FillAbsenceInfo();

        }


        #region Functions areas

        public void FillAbsenceInfo()
        {
            // The student is always the one in the session's UserVariables, not one named in the
            // query string.
            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            int SliId = (int)UserVariables.SLI_ID;
            string SkemaID = Request.QueryString["sSkemaID"];
            // A non-numeric sAdminID makes Convert.ToInt32 throw, while SkemaID is passed on to
            // the query as a string.
            int AdminID = Convert.ToInt32(Request.QueryString["sAdminID"]);

            // The query joins the register row to its timetable entry and left-joins any
            // administrative notice for the same student whose StartDate to EndDate range contains
            // the event's RealStartDate. Each CASE takes owner, timestamp and status from the
            // notice when the override flag that matches autoregister ('False' uses
            // OverwriteManual, 'True' uses OverwriteAutomatic) is 'True'. For example, with
            // autoregister 'False' and OverwriteManual 'True', owner becomes 'Administrative
            // notice', timestamp becomes LastUpdated and status becomes AbsenceStatus. The later
            // WHEN branches apply only when autoregister is neither value.
            string Sql = @"
SELECT Distinct
(
Case 
	When Absence_Register.autoregister = 'False' Then (Case When Absence_AdminAbsentNotices.OverwriteManual = 'True' Then 'Administrative notice' Else Absence_Register.owner End)
	When Absence_Register.autoregister = 'True' Then (Case When Absence_AdminAbsentNotices.OverwriteAutomatic = 'True' Then 'Administrative notice' Else Absence_Register.owner End)
	When Absence_Register.status Is Null Then Null
	When Absence_AdminAbsentNotices.AbsenceStatus Is Null Then Absence_Register.owner
End) As owner
, (
Case 
	When Absence_Register.autoregister = 'False' Then (Case When Absence_AdminAbsentNotices.OverwriteManual = 'True' Then Absence_AdminAbsentNotices.LastUpdated Else Absence_Register.timestamp End)
	When Absence_Register.autoregister = 'True' Then (Case When Absence_AdminAbsentNotices.OverwriteAutomatic = 'True' Then Absence_AdminAbsentNotices.LastUpdated Else Absence_Register.timestamp End)
	When Absence_Register.status Is Null Then Null
	When Absence_AdminAbsentNotices.AbsenceStatus Is Null Then Absence_Register.timestamp
End) As timestamp
, (
Case 
	When Absence_Register.autoregister = 'False' Then (Case When Absence_AdminAbsentNotices.OverwriteManual = 'True' Then Absence_AdminAbsentNotices.AbsenceStatus Else Absence_Register.status End)
	When Absence_Register.autoregister = 'True' Then (Case When Absence_AdminAbsentNotices.OverwriteAutomatic = 'True' Then Absence_AdminAbsentNotices.AbsenceStatus Else Absence_Register.status End)
	When Absence_Register.status Is Null Then Absence_AdminAbsentNotices.AbsenceStatus
	When Absence_AdminAbsentNotices.AbsenceStatus Is Null Then Absence_Register.status
End) As status
FROM Absence_Register

Join Absence_TimeTableNewEntries On (Absence_Register.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID AND Absence_Register.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)

Left Join Absence_AdminAbsentNotices ON (Absence_Register.SLI_ID = Absence_AdminAbsentNotices.SLI_ID) 
    And (Absence_TimeTableNewEntries.RealStartDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate)
Where
Absence_Register.SLI_ID = @SliId
and Absence_Register.SkemaBegivenhed_ID = @ScheduleId
and Absence_Register.SkemaBrikkerAdminServers_ID = @AdminId";


            using (var Con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (var SqlCmd = new SqlCommand(Sql, Con))
                {
                    // The parameter names have no @ prefix, which SqlClient accepts, and
                    // AddWithValue sends SkemaID as a string.
                    SqlCmd.Parameters.AddWithValue("ScheduleId", SkemaID);
                    SqlCmd.Parameters.AddWithValue("AdminId", AdminID);
                    SqlCmd.Parameters.AddWithValue("SliId", SliId);

                    using (var ReaderCheckStatus = SqlCmd.ExecuteReader())
                    {
                        // Each row overwrites both labels, so when several notices match, the
                        // values from the last row read are the ones shown.
                        while (ReaderCheckStatus.Read())
                        {
                            // A NULL status, or a code other than the three listed, leaves
                            // absencereason unchanged.
                            if (ReaderCheckStatus["status"] != DBNull.Value)
                            switch ((AbsenceCodes)ReaderCheckStatus["status"])
                            {
                                case AbsenceCodes.IllegalAbsence:
                                    absencereason.Text = Global_asax.GetAbsenceStatusName(AbsenceCodes.IllegalAbsence);
                                    break;
                                case AbsenceCodes.TooLate:
                                    absencereason.Text = Global_asax.GetAbsenceStatusName(AbsenceCodes.TooLate);
                                    break;
                                case AbsenceCodes.Attended:
                                    absencereason.Text = Global_asax.GetAbsenceStatusName(AbsenceCodes.Attended);
                                    break;
                            }
                            // The timestamp is shown as day-month-year with a 24-hour time,
                            // followed by the owner in upper case. A NULL owner becomes an empty
                            // string.
                            if (ReaderCheckStatus["timestamp"] != DBNull.Value)
                            absenceowner.Text = Global_asax.GetTranslationText("registered")
                                + " "
                                + Convert.ToDateTime(ReaderCheckStatus["timestamp"])
                                .ToString("dd-MM-yyyy HH:mm:ss")
                                + Global_asax.GetTranslationText("by")
                                + " "
                                + ReaderCheckStatus["owner"].ToString().ToUpper();
                        }
                    }
                }
            }

        }

        #endregion Functions areas
    }
}
