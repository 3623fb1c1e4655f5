/*
 * Serves an employee-only page that shows a localized header and description and sets up the
 * search-result control for taking photos. On first load it checks the session user: with no user
 * it transfers to the login page, with a non-employee it redirects to the error page, and
 * otherwise it shows the home button, gives the results control a new grid-binding setup and sets
 * the language texts. On every request, postbacks included, the results control falls back to a
 * setup stored in session when its own is null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using Telerik.Web.UI.Calendar;
using Utilities;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public class TakePhoto : UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected SearchControls searchcontrol;
        protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected SearchResultControl SearchResultCtl;

        public TakePhoto() : base(true)
        {
            // Wires Page_Load to the Load event, since the handler is not bound by name here.
            this.Load += Page_Load;
        }

        #region MyRegion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                UserVariables UserVariables = (UserVariables)Session["UserVariables"];
                if (UserVariables == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    // Server.Transfer ends the current request by throwing ThreadAbortException,
                    // so the return below is normally not reached.
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                else if (UserVariables.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Passing false means Redirect does not end the response; CompleteRequest
                    // skips the remaining pipeline events, and the return stops the rest of
                    // Page_Load.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                else
                {
                    Master.FindControl("home_button").Visible = true;

                    // The setup uses the TakePhoto page ID, "Start" as both the current and the
                    // initial search type, and hides the active timetable.
                    SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.TakePhoto) { TypeOfUser = "TakePhoto", SearchType = "Start", InitSearchType = "Start", ShowActiveTimetable = false };

                    ChangeLanguage();
                }
            }

            // Runs on postbacks too; when the control has no setup, it reads the session key
            // "dataBindGrid" + "1", that is "dataBindGrid1".
            Global_asax.dataBindGridCls dataBindGrid = SearchResultCtl.dataBindGrid;
            if (dataBindGrid == null)
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + (1).ToString()];
        }

        /// <summary>
        /// Sets English texts first, then overrides them for Danish, German, the two Norwegian
        /// codes and Faroese; any other language keeps English. It reads the session user without a
        /// null check, so it relies on Page_Load having already confirmed the user exists.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            module_header.Text = "Study pictures";

            module_text.Text = "Use a webcam to take pictures directly into the UMS.";

            switch (ELDANOR.Common.GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariables.LanguageID))
            {
                case ELDANOR.Common.LanguageCodes.Danish_Denmark_1030:
                    module_header.Text = "Studie billeder";
                    module_text.Text = "Brug et webcam til at tage billeder direkte ind i UMS'en.";
                    break;
                case ELDANOR.Common.LanguageCodes.German_Germany_1031:
                    module_header.Text = "Studiobilder";
                    module_text.Text = "Nutzen Sie eine Webcam, um Bilder direkt in die UMS aufzunehmen.";
                    break;
                case ELDANOR.Common.LanguageCodes.Norwegian_20:
                case ELDANOR.Common.LanguageCodes.NorwegianBokmål_Norway_1044:
                    module_header.Text = "Studiobilder";
                    module_text.Text = "Bruk et webkamera for å ta bilder direkte inn i UMS.";
                    break;
                case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands_1080:
                    module_header.Text = "Studiomyndir";
                    module_text.Text = "Brúka vevmyndatól til at taka myndir beinleiðis inn í UMS.";
                    break;
            }
        }
    }

    #endregion
}
