/*
 * Code-behind for the SMS sending page. On first load it checks that a user is logged in and
 * allowed to use SMS, shows the home and back buttons, resets the selected-ID list, fills
 * translated texts and a status box from the user's SMS log counts, and sets up the search result
 * grid for SMS. On postbacks only the grid binding is restored, taken from session when the
 * control no longer has it. ChangeLanguage reads UserVariables from session without a null check,
 * so it relies on Page_Load having already rejected a null value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo.SMSCenter
{
    public class SMS : UMSPage
    {
        protected Label module_header;
        protected Label module_text;
        protected SearchControls searchcontrol;
        protected Label SMSHeader;
        protected System.Web.UI.HtmlControls.HtmlTable SMSInfoTable;
        protected System.Web.UI.HtmlControls.HtmlTableCell WarningCell;
        protected System.Web.UI.WebControls.Image WarningImg;
        protected Label SMSstatus_text;
        protected HyperLink SMSLogLink;
        protected SearchResultControl SearchResultCtl;

        /// <summary>
        /// Passes true to the UMSPage base constructor and hooks Page_Load to the page's Load
        /// event.
        /// </summary>
        public SMS()
            : base(true)
        {
            Load += new EventHandler(Page_Load);
        }

        protected async void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // A visitor with no session user name is sent to the login page, with the
                // requested path stored in FromHTTP; Server.Transfer keeps the browser's URL
                // unchanged.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // Clears the stored return path once a logged-in user reaches the page.
                Session["FromHTTP"] = "";

                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                // The null check must come first: because || short-circuits, WebSiteSettings is
                // only indexed by WebSiteID when UserVariables exists. A missing SMS license, a
                // blank user type or a student user all get error message 6.
                if (UserVariablesObject == null || !Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense || string.IsNullOrWhiteSpace(UserVariablesObject.UserType) || UserVariablesObject.UserType == "student")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Redirect with endResponse false plus CompleteRequest ends the request
                    // without the ThreadAbortException that Redirect(url, true) raises, and the
                    // return stops the rest of Page_Load.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;

                // Starts a fresh selection list in session each time the page is opened anew.
                Session["SelectedIDs"] = Global_asax.Init_ResultView();

                await ChangeLanguage();
                
                //Create the searchresultcontrol object
                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.SMS)
                {
                    TypeOfUser = "SMS",
                    AllowShoppingCart = true,
                    SearchType = "Start",
                    InitSearchType = "Start",
                    SubPageID = Global_asax.PageIDs.SMS
                };
            }

            //Test if the dataBindGrid was set. If not then try and load it from the Session variable
            SearchResultControl ctl = SearchResultCtl;
            // On postbacks the control may no longer hold dataBindGrid, so it is reloaded from the
            // session key "dataBindGrid3". If that entry is missing, it stays null.
            if (ctl.dataBindGrid == null)
            {
                ctl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + 3.ToString()];
            }
        }

        private async Task ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            Master.Page.Title = Global_asax.GetTranslationText("send_sms");
            module_header.Text = Global_asax.GetTranslationText("send_sms");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("send_sms_to_selected_users") + "</p>";

            // Counts the user's SMS messages over the site's SMSLogViewDaysBack window. The error
            // count is only fetched when this count is above zero.
            int iCountSMS = await Global_asax.SMSCount(Convert.ToString(Session["UserName"]), Convert.ToString(Session["Domain"]), Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack);
            if (iCountSMS > 0)
            {
                int SMS_Error_count = await Global_asax.CountErrorSMS(Convert.ToString(Session["UserName"]), Convert.ToString(Session["Domain"]), false, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack);
                // Any failed message switches the box to a warning, with the error count in the
                // text and the warning cell shown.
                if (SMS_Error_count > 0)
                {
                    SMSHeader.Text = Global_asax.GetTranslationText("sms_warning");
                    SMSstatus_text.Text = "<p>" + SMS_Error_count.ToString() + " " + Global_asax.GetTranslationText("sms_messages_have_not_been_sent_within_the_past_48_hours") + "</p>";
                    SMSLogLink.Text = Global_asax.GetTranslationText("sms_log");
                    SMSLogLink.ToolTip = Global_asax.GetTranslationText("click_to_check_status");
                    WarningCell.Visible = true;
                }
                else
                {
                    SMSHeader.Text = Global_asax.GetTranslationText("sms_info");
                    // Formats the count with digit grouping, so 12345 becomes "12,345" under an
                    // English culture. Math.Round on the converted int leaves the value unchanged.
                    SMSstatus_text.Text = "<p>" + Global_asax.GetTranslationText("you_have_sent") + " " + String.Format("{0:#,0}", Math.Round((decimal)iCountSMS)) + " " + Global_asax.GetTranslationText("sms_messages_within_the_past") + " " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack.ToString() + " " + Global_asax.GetTranslationText("days") + "</p>";
                    SMSLogLink.Text = Global_asax.GetTranslationText("click_here_to_view_delivery_status");
                    SMSLogLink.Attributes.Add("title", Global_asax.GetTranslationText("click_here_to_view_delivery_status"));
                    SMSLogLink.Visible = true;
                }
            }
            else
            {
                SMSHeader.Text = Global_asax.GetTranslationText("sms_info");
                SMSstatus_text.Text = "<p>" + Global_asax.GetTranslationText("you_have_not_sent_any_sms_messages_within_the_past") + " " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack.ToString() + " " + Global_asax.GetTranslationText("days") + "</p>";
                SMSLogLink.Visible = true;
            }

            // These lines run after every branch, so the link always ends up with the
            // delivery-status text and title and is visible. In the warning branch this replaces
            // the "sms_log" text.
            SMSLogLink.Text = Global_asax.GetTranslationText("click_here_to_view_delivery_status");
            SMSLogLink.Attributes.Add("title", Global_asax.GetTranslationText("click_here_to_view_delivery_status"));
            SMSLogLink.Visible = true;
        }
    }
}
