/*
 * Shows a student's absence percentage for the reporting interval in their absence settings, with
 * a link to the full absence page, the period covered and the time the figure was produced. Users
 * whose type is not "student" get the page with its labels left unset.
 */
using System;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using System.Data.Common;
using ELDANOR.Common;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Controllers.Absence.Generators;
using Newtonsoft.Json;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public partial class AbsenceAverage : UMSPage
    {
        public AbsenceAverage() : base(false)
        {
            this.Load += new System.EventHandler(Page_Load);
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject.UserType != "student")
                return;

            // These three-month defaults only last until the settings are read. The settings call
            // below overwrites both ends whenever it completes.
            DateTime fromDate = DateTime.Now.AddMonths(-3);
            DateTime toDate = DateTime.Now;
            using (var localSQLDBConnection =
                   await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                    // The settings are looked up by user name on the pooled "UMS Web" connection,
                    // and its ReportInterval supplies the dates used for the report.
                    AbsenceSettings settings =
                        await Settings.GetAbsenceSettings(localSQLDBConnection, UserVariablesObject.UserName);
                    ReportInterval ReportRange = settings.ReportInterval;

                    fromDate = ReportRange.FromDate;
                    toDate = ReportRange.ToDate;
            }
            // Absence rows are fetched by the student's SLI_ID, converted to int, so a non-numeric
            // value throws here.
            var data = StudentAbsenceGenerator.GenerateStudentAbsence(SqlUtils.GetConnection(), Convert.ToInt32(UserVariablesObject.SLI_ID), fromDate, toDate);
            decimal procent = 0;
            // With no data or zero total minutes, the page shows 0 rather than dividing by zero.
            if (data != null && data.TotalMinutes != 0)
            {
                // The absence share is absent minutes (total minus present) over total minutes.
                // For example, 300 total and 299 present gives 1/300 × 100 ≈ 0.3333.
                procent = ((decimal)(data.TotalMinutes-data.Present) / (decimal)data.TotalMinutes) * 100;
                // This rounds to two decimals: 0.3333 × 100 = 33.33 rounds to 33, and 33 / 100 =
                // 0.33. Decimal Math.Round sends exact midpoints to the even neighbour.
                procent = Math.Round(procent * 100) / 100;
            }

            lblStatus.Text = procent.ToString() + "%";
            lblSeeMore.Text = Global_asax.GetTranslationText("absence_average_see_more");
            lblSeeMore.Target = "_blank";
            lblSeeMore.NavigateUrl = "/ASDashboard/myabsence.aspx";


            lblLastUpdated.Text = Global_asax.GetTranslationText("absence_average_last_updated") + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            lblShownPeriod.Text = fromDate.ToString("dd.MM.yyyy") + " - " + toDate.ToString("dd.MM.yyyy");
        }
    }
}
