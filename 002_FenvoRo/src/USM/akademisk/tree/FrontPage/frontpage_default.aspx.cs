/*
 * Code-behind for the front page. Page_Load first sends the browser on: unauthenticated visitors
 * to the forms login page, authenticated ones to /login/default.aspx. On the first request of a
 * session it works out the site from the Host header, and on a licence or stored site error it
 * redirects to /ErrorMessage.aspx with the message in Session["ErrorMessage"]. It then sets the
 * site-specific texts through ChangeLanguage, opens the session-expired or logout dialogs from
 * query values, and builds the shortcut icons with MakeShortCuts and DrawIcon. PreRender sets the
 * master page's login and logout links from Session["UserVariables"]. The page state lives in the
 * session keys WebSiteID, UserName, UserVariables, LanguageID and ErrorMessage.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using ELDANOR.Data.Models;
using ELDANOR.Common;


namespace FenvoRo
{
    public partial class Frontpage_Default : UMSPage
    {
        /// <summary>
        /// Set to true when the request carries logout=1, together with showing the logout warning
        /// dialog.
        /// </summary>
        protected bool logginOut;

        public Frontpage_Default() : base(false) 
        {
            
            this.Load += new EventHandler(Page_Load);
            this.PreRender += Page_PreRender;
        }


        /// <summary>
        /// Ensures that the frontpage has the right loginstatus icon
        /// </summary>
        private void Page_PreRender(object sender, EventArgs e)
        {
            // Runs after all event handlers, so the links reflect any session change made during
            // the request. The login_button control is only ever made visible here, never hidden.
            if (Session["UserVariables"] == null)
            {
                ((Control)Master.FindControl("login_button")).Visible = true;
                ((Control)Master.FindControl("LogOutLink")).Visible = false;
                ((Control)Master.FindControl("LogInLink")).Visible = true;
            }
            else
            {
                ((Control)Master.FindControl("LogOutLink")).Visible = true;
                ((Control)Master.FindControl("LogInLink")).Visible = false;
            }
        }

        /// <summary>
        /// Returns one &lt;li&gt; of HTML with three shapes. A non-popup icon is a plain link to
        /// sURL. A popup icon named "Schedule" opens sURL in a new window. Any other popup icon
        /// treats sURL as the element ID of a button rather than an address.
        /// </summary>
        public string DrawIcon(string siFrame, string siFrameSrc, string sURL, bool bPopup, string sIconCSSName,
            string sHeaderText, string sHelpText)
        {
            var sb = new StringBuilder();

            if (bPopup)
            {
                if (sIconCSSName == "Schedule")
                {
                    sb.Append("<li class='hMenuKnapli' onClick=\"window.open('" + sURL + "','_blank');\">");
                    sb.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapIcon " + sIconCSSName +
                              "'></span><span class='hMenuKnapHl'>" + sHeaderText + "</span>");
                    sb.Append("<span class='hMenuKnapText'>" + sHelpText + "</span></a></li>");
                }
                else
                {
                    // For the password shortcut the handler points the iframe
                    // "DisplayResult_ChangePassword_iFrame" at "Popups/Changeselfpassword.aspx"
                    // and clicks "DisplayResult_ShowChangePasswordButton". Returning false stops
                    // the empty href from reloading the page, and the null checks skip an element
                    // that is not on the page.
                    sb.Append("<li class='hMenuKnapli' onclick=\"var iFrame=document.getElementById('" + siFrame +
                              "');var btn=document.getElementById('" + sURL + "');" +
                              "if (iFrame){iFrame.src='" + siFrameSrc + "';}if (btn){btn.click();return false;}\"" +
                              " onmouseover=\"this.style.cursor='pointer'\" onmouseout=\"this.style.cursor='default'\" >");
                    sb.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapIcon " + sIconCSSName +
                              "'></span><span class='hMenuKnapHl'>" + sHeaderText + "</span>");
                    sb.Append("<span class='hMenuKnapText'>" + sHelpText + "</span></a></li>");
                }
            }
            else
            {
                sb.Append("<li class='hMenuKnapli'>");
                sb.Append("<a href='" + sURL + "' class='hMenuKnap'><span class='hMenuKnapIcon " + sIconCSSName +
                          "'></span><span class='hMenuKnapHl'>" + sHeaderText + "</span>");
                sb.Append("<span class='hMenuKnapText'>" + sHelpText + "</span></a></li>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the LanguageID based on the session["UserVariables"] variabel.
        /// Returns the country based LanguageID if the user is not logged in
        /// </summary>
        public int GetLanguageID()
        {
            int localLanguageID;

            // The same lookup as the error page: a guest gets the application default, stored once
            // in the session, and a logged-in user gets their own setting.
            if (Session["UserVariables"] == null)
            {
                if (Session["LanguageID"] == null)
                {
                    Session["LanguageID"] = Global_asax.LanguageID;
                }
                localLanguageID = Convert.ToInt32(Session["LanguageID"]);
            }
            else
            {
                localLanguageID = (int)((UserVariables)Session["UserVariables"]).LanguageID;
            }

            return localLanguageID;
        }

        /// <summary>
        /// Rebuilds the whole icon list on every call and replaces the contents of IconHolder.
        /// Without the CPLicense flag for the site the list is just an empty &lt;ul&gt;.
        /// UserFunctionHeader is hidden whether or not an icon is added.
        /// </summary>
        public void MakeShortCuts()
        {
            var sb = new StringBuilder();
            UserFunctionHeader.Visible = false;

            sb.Append("<ul class='hMenuKnapul'>");

            // Session["WebSiteID"] must already hold a valid index into WebSiteSettings; Page_Load
            // sets it before calling this.
            if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].CPLicense)
            {
                UserFunctionHeader.Visible = false;
                sb.Append(DrawIcon("DisplayResult_ChangePassword_iFrame", "Popups/Changeselfpassword.aspx",
                    "DisplayResult_ShowChangePasswordButton", true,
                    "Password", Global_asax.GetTranslationText("change_your_password"), Global_asax.GetTranslationText("change_your_current_password")));
            }


            sb.Append("</ul>");
            IconHolder.InnerHtml = sb.ToString();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A guest gets a fresh UserVariables instead of null, so this local can be used
                // without a null check.
                UserVariables objUserVariables = Session["UserVariables"] != null ? (UserVariables)Session["UserVariables"] : new UserVariables();

                

                // Redirect with endResponse false does not stop the method, so the session set-up
                // below still runs on both branches.
                if (HttpContext.Current.User == null || !HttpContext.Current.User.Identity.IsAuthenticated)
                {
                    FormsAuthentication.RedirectToLoginPage();
                }
                else
                {
                    Response.Redirect("/login/default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
               

                // The site check and its error redirects happen only once per session, when
                // WebSiteID is first stored.
                if (Session["WebSiteID"] == null)
                {
                    Session["WebSiteID"] =
                        Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"]);

                    // -1 means no site matched the host. Index 0 is then used for every settings
                    // lookup, so the log text and error message come from site 0's settings.
                    var websiteid = Convert.ToInt32(Session["WebSiteID"]);
                    if ((int) Session["WebSiteID"] == -1)
                    {
                        websiteid = 0;
                    }
                    if ((int) Session["WebSiteID"] == -1 ||
                        !string.IsNullOrEmpty(Global_asax.WebSiteSettings[websiteid].LicenseError))
                    {
                        Global_asax.objEventLog.WriteEntry(
                            "(" + HttpContext.Current.Request.Url.AbsolutePath + ") - (WebSiteID) = " +
                            Session["WebSiteID"] + "\r\n" + Global_asax.WebSiteSettings[websiteid].LicenseError,
                            System.Diagnostics.EventLogEntryType.Error);

                        // The site's own stored message takes precedence over the generic text for
                        // code 33. The second element "False" gives the array the same two-entry
                        // shape that SetErrorMessage appears to return.
                        if (string.IsNullOrEmpty(Global_asax.WebSiteSettings[websiteid].ErrorMessage))
                        {
                            Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
                        }
                        else
                        {
                            Session["ErrorMessage"] = new[] {Global_asax.WebSiteSettings[websiteid].ErrorMessage, false.ToString()};
                        }

                        // A licence error overwrites the message text and is also stored as the
                        // site's ErrorMessage, so it is the site-level message from then on.
                        if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[websiteid].LicenseError))
                        {
                            ((string[])Session["ErrorMessage"])[0] = Global_asax.WebSiteSettings[websiteid].LicenseError;
                            Global_asax.WebSiteSettings[websiteid].ErrorMessage = Global_asax.WebSiteSettings[websiteid].LicenseError;
                        }

                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    // A site with no licence problem but with a stored ErrorMessage is still sent
                    // to the error page. The error page blanks this stored text once it has shown
                    // it.
                    var errorMessage = new string[2];
                    if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage))
                    {
                        errorMessage[0] = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage;
                        errorMessage[1] = false.ToString();
                        Session["ErrorMessage"] = errorMessage;
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }

                }

                // A known user name sends the browser to the logged-in area. There is no return,
                // so the label set-up and dialogs below are still prepared for this response.
                if (Session["UserName"] != null)
                {
                    Response.Redirect("~/loggedin/default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                var iLanguageID = GetLanguageID();

                // Texts are set only on the first load, not on postbacks.
                if (!IsPostBack)
                {
                    ChangeLanguage(iLanguageID);
                }

                // Clearing the style before setting it drops any inline styles on the panel,
                // leaving only the white background. UserName is cleared so the visitor is treated
                // as logged out.
                if (Request.QueryString["session"] == "expired")
                {
                    TimeoutPopup.Style.Clear();
                    TimeoutPopup.Style.Value = "background-color:white;";
                    Session["UserName"] = null;
                    sessionTimeout.Show();
                }

                if (Request.QueryString["logout"] == "1")
                {
                    NotLoggedOutDialog.Show();
                    logginOut = true;
                }

                // Runs on postbacks too, because the icon HTML is regenerated on each request.
                MakeShortCuts();
                
            }
            catch (Exception exc)
            {
                // Any exception in the steps above is only logged, and the page renders with
                // whatever was set before the failure.
                Global_asax.objEventLog.WriteEntry(
                    "(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("Page_Load") + ")" + exc.Message,
                    System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected void ChangeConfirm_Close_Click(object sender, EventArgs e)
        {
            int iLanguageID = GetLanguageID();
            
            // Success is detected by comparing the confirmation label with the translated success
            // text. Any other text leaves the password dialog as it is.
            if (ConfirmText.Text == Global_asax.GetTranslationText("password_changed_successfully"))
            {
                ChangePasswordDialog.Hide();//reset the webpage when pass has been changed.
            }
        }

        private void ChangeLanguage(int LanguageID)
        {
            try
            {
                // These throws are caught below and logged as warnings, so a missing site ID
                // leaves every label untouched instead of failing the page.
                if (Session["WebSiteID"] == null) throw new Exception("WebSiteID session variable is nothing");
                if (Global_asax.WebSiteSettings == null) throw new Exception("WebSiteSettings session variable is nothing");

                // Only 0 and 1 have site titles and headlines. Other language IDs keep the default
                // page title and an unset module header.
                switch (LanguageID)
                {
                    case 0:
                        Master.Page.Title =
                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleDK;
                        break;
                    case 1:
                        Master.Page.Title =
                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                        break;

                }

                // The non-short-circuit & evaluates both tests, and the header is blanked only
                // when phone and mail are both empty. In that case support_body is not set here at
                // all.
                if (string.IsNullOrEmpty(
                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PhoneNumber) &
                    string.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SupportMail))
                {
                    support_header.Text = "";
                }
                else
                {
                    support_header.Text = Global_asax.GetTranslationText("support_info");

                    if (
                        string.IsNullOrEmpty(
                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PhoneNumber))
                    {
                        support_body.Text = "";
                    }
                    else
                    {
                        // The phone paragraph comes first and the mail paragraph is appended after
                        // it. With only a mail address set, the body is that single paragraph,
                        // because the phone branch blanked it.
                        support_body.Text = "<p>" + Global_asax.GetTranslationText("you_can_contact_our_support_on_tel")  +
                                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PhoneNumber + "</p>";
                    }

                    if (
                        string.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SupportMail)
                    )
                    {
                        support_body.Text = support_body.Text;
                    }
                    else
                    {
                        support_body.Text = support_body.Text + "<p>" + Global_asax.GetTranslationText("or_by_email") +" " +
                                            Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SupportMail +
                                            "</p>";
                    }
                }
                user_info.Text = "<p>"+Global_asax.GetTranslationText("why_have_not_you_signed_up_for_the_sms_services_o")+"</p>";
                user_info.Text = "";
                UserFunctionHeader.Text = Global_asax.GetTranslationText("your_features");
                switch (LanguageID)
                {
                    case 0:
                        module_header.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineDK;
                        break;
                    case 1:
                        module_header.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                        break;

                }
                welcome_text.Text = "<p>" + Global_asax.GetTranslationText("the_system_was_unable_to_recognise_you_and_log_you_on_automatically_this_could_be_due_to_you_not_being_on_the_school_domain_or_an_installed_firewall") +  ".</p><p>" + Global_asax.GetTranslationText("to_access_further_features_click_the_padlock_and_log_on") +  ".</p>";
                NotloggedOutHeader.Text = Global_asax.GetTranslationText("warning");
                NotloggedOutText.Text = Global_asax.GetTranslationText("logout_is_not_supported_in_your_browser_soto_prevent_unauthorised_access_you_must_close_the_browser_completely");
                NotloggedOut_Close.Text = Global_asax.GetTranslationText("ok");
                SessionTimeoutHeaderTextLbl.Text = Global_asax.GetTranslationText("session_expired");
                SessionTimeoutLabel.Text = Global_asax.GetTranslationText("your_session_has_expired_due_to_inactivity");
                TimeOut_OKButton.Text = Global_asax.GetTranslationText("ok");
            }
            catch (Exception exc)
            {
                Global_asax.objEventLog.WriteEntry(
                    "(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("ChangeLanguage") + ")" + exc.Message,
                    System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        protected void NotloggedOut_Close_Click(object sender, EventArgs e)
        {
            // Convert.ToString turns a missing session value into an empty string, so both a null
            // and an empty user name lead back to the start page.
            if (Convert.ToString(Session["UserName"]) == "")
            {
                Response.Redirect("~/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        protected void TimeOut_OKButton_Click(object sender, EventArgs e)
        {
            sessionTimeout.Hide();
            // Every session key is removed, including WebSiteID, so the next front-page load
            // repeats the site and licence checks.
            Session.Contents.RemoveAll();
            string url = "default.aspx";

            // The script is written straight into the response ahead of the page markup. It
            // replaces the top window's address, so a page shown inside a frame moves the whole
            // window, and no history entry is added.
            Response.Write("<script>\r\n");
            Response.Write("top.location.replace('" + url + "');");
            Response.Write("\r\n</script>");
        }
    }
}
