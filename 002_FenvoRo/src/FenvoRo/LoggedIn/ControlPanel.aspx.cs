/*
 * Renders the control panel landing page as two HTML icon lists, after turning away users who may
 * not see it: one list for global administrators and one for features gated by role and licence.
 * Page_Load sends users without session variables to login, kiosk users to the kiosk page, and
 * users with no admin role and no STIL groups to the logged-in start page. On the first request,
 * DrawButtonsGlobalAdmin and DrawButtons build their lists with DrawIcon and write them into
 * divGlobalAdmin and IconHolder. Popup icons carry script that points one of the page's iframes at
 * a page such as ChangePrimaryTemplate.aspx and clicks a button by id, pairing with the panel and
 * ModalPopupExtender fields below.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using System.Text;
using ELDANOR.Common;

namespace FenvoRo;

public class ControlPanel : ELDANORPage
{
    protected ScriptManager ToolkitScriptManager1;
    protected Label lblGlobalAdminHeadline;
    protected HtmlGenericControl divGlobalAdmin;
    protected Label UserFunctionHeader;
    protected HtmlGenericControl IconHolder;
    protected Button ShowChangeSMSEmailButton;
    protected Panel ChangeSMSEmailPopup;
    protected HtmlIframe changeSMSEmail_iFrame;
    protected AjaxControlToolkit.ModalPopupExtender ChangeSMSEmailDialog;
    protected Button ShowPrimaryTemplateButton;
    protected Panel ChangePrimaryTemplatePopup;
    protected HtmlIframe ShowPrimaryTemplateIframe;
    protected AjaxControlToolkit.ModalPopupExtender ShowPrimaryTemplateDialog;
    protected Button ShowITRulesResetButton;
    protected Panel ITRulesResetPopup;
    protected HtmlIframe ITRulesResetIframe;
    protected AjaxControlToolkit.ModalPopupExtender ShowITRulesResetDialog;
    protected Button ShowStudentProgress;
    protected Panel ShowStudentProgressPopup;
    protected HtmlIframe ShowStudentProgress_Iframe;
    protected AjaxControlToolkit.ModalPopupExtender ShowStudentProgressDialog;

    public ControlPanel() : base(authorizeAccessGroupId: true)
    {
        // Page_Load runs on every request, postbacks included, so the access checks below repeat
        // on each postback.
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
         var UserVariables = (UserVariables)Session["UserVariables"];

        // Check for on screen ELDANOR user
        if (UserVariables == null)
        {
            // The requested path is kept in FromHTTP before handing over to the login page, and
            // the return stops the rest of Page_Load.
            Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
            Server.Transfer("/Login/Default.aspx");
            return;
        }

        if (UserVariables.KioskMode)
        {
            // Passing false for endResponse lets the request finish normally instead of ending it,
            // so the return is what stops the remaining checks.
            Response.Redirect("/COP/kiosk.aspx", false);
            return;
        }

        //Only allow webadmin forward
        if (!UserVariables.GlobalAdmin & !UserVariables.WelcomeAdmin & !UserVariables.EmployeeSick_Admin & !UserVariables.EmployeeSick_Statistics_Group & !UserVariables.LinkCollectionAdmin & (UserVariables.STIL_Groups == null || UserVariables.STIL_Groups.Count == 0))
        {
            // The condition uses non-short-circuit &, so every flag is read; the STIL part uses
            // ||, so Count is only read on a non-null list. For example, a user whose only role is
            // LinkCollectionAdmin stays, while one with no role and an empty STIL_Groups list is
            // transferred.
            Server.Transfer("/LoggedIn/Default.aspx");
        }

        if (!IsPostBack)
        {
            // Both lists are built only on the first request; postbacks do not rebuild them.
            DrawButtonsGlobalAdmin();
            DrawButtons();
        }

        // These lookups run on every request and expect the master page to contain controls with
        // these ids.
        Master.FindControl("home_button").Visible = true;
        Master.FindControl("back_button").Visible = false;
        
        // ChangeLanguage runs on every request, so the header text is set even on postbacks that
        // skip drawing the icons.
        ChangeLanguage();
    }

    private void ChangeLanguage()
    {
        UserFunctionHeader.Text = Global_asax.GetTranslationText("your_features");
    }

    /// <summary>
    /// For global admins the icons come in this order: Web Rights; the two SLI popups when
    /// Global_asax.UsingSLI is set; the IT rules popup when licensed; and the webservice tester
    /// when any of six licences is set. Dashboard, login setup, logs, image tester and languages
    /// follow and are always added. Non-admins still get an empty list written, and then the
    /// headline and div are hidden.
    /// </summary>
    private void DrawButtonsGlobalAdmin()
    {
        var UserVariables = (UserVariables)Session["UserVariables"];

        var icons = new StringBuilder();

        icons.Append("<ul class='hMenuKnapul'>");

        if (UserVariables.GlobalAdmin)
        {
            // open webrights
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                // Danish users get fixed Danish texts; every other language gets the English texts
                // in the else branch.
                icons.Append(DrawIcon("", "", "/WebRights/Home", false, "bi-people", "Web rettigheder",
                        "Opsæt rettigheder til ELDANOR Web baseret på brugere og grupper.", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "/WebRights/Home", false, "bi-people", "Web Rights", "Set up rights for ELDANOR Web based on users and groups.", newIcon: true));
            }

            if (Global_asax.UsingSLI)
            {
                // Change SLI username
                icons.Append(DrawIcon("DisplayResult_changeSMSEmail_iFrame", "../Popups/ChangeUsernameSLI.aspx",
                        "DisplayResult_ShowChangeSMSEmailButton", true, "bi-person", Global_asax.GetTranslationText("change_sli_username"),
                        Global_asax.GetTranslationText("change_an_sli_username_here"), newIcon: true));

                //Change Primary Template
                if (UserVariables.LanguageID == LanguageTypes.DK)
                {
                    // Popup icons pass the iframe id first, then the page it should load, then, in
                    // the URL slot, the id of the button to click.
                    icons.Append(DrawIcon("DisplayResult_ShowPrimaryTemplateIframe", "ChangePrimaryTemplate.aspx",
                        "DisplayResult_ShowPrimaryTemplateButton", true, "bi-person", "Skift primær template",
                        "Skift primær template på en bruger", newIcon: true));
                }
                else
                {
                    icons.Append(DrawIcon("DisplayResult_ShowPrimaryTemplateIframe", "ChangePrimaryTemplate.aspx",
                        "DisplayResult_ShowPrimaryTemplateButton", true, "bi-person", "Change the primary template", "Change the users primary template", newIcon: true));
                }
            }

            //Only ITRule licensed systems
            if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].ITRulesLicense)
            {
                if (UserVariables.LanguageID == LanguageTypes.DK)
                {
                    icons.Append(DrawIcon("DisplayResult_ITRulesResetIframe", "ResetITRules.aspx",
                        "DisplayResult_ShowITRulesResetButton", true, "bi-person", "Reset IT Regler",
                        "Reset IT Regler på en bruger", newIcon: true));
                }
                else
                {
                    icons.Append(DrawIcon("DisplayResult_ITRulesResetIframe", "ResetITRules.aspx",
                        "DisplayResult_ShowITRulesResetButton", true, "bi-person", "Reset IT Rules", "Reset IT Rules for user", newIcon: true));
                }
            }

            // Go to webserviceTest.aspx
            if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].ReindexLicense |
                Global_asax.WebSiteSettings[UserVariables.WebSiteID].BossLicense |
                Global_asax.WebSiteSettings[UserVariables.WebSiteID].ElbekOfVejrup_FagsystemLicense |
                Global_asax.WebSiteSettings[UserVariables.WebSiteID].SafeticketLicense |
                Global_asax.WebSiteSettings[UserVariables.WebSiteID].edComLicense |
                Global_asax.WebSiteSettings[UserVariables.WebSiteID].DocuNoteLicense)
            {
                // The licence test above uses non-short-circuit |, so all six settings are read
                // and any one being true adds the icon. The English call leaves newIcon false, so
                // DrawIcon renders it in the older layout, with hMenuKnapIcon on a span instead of
                // a bi icon element.
                if (UserVariables.LanguageID == LanguageTypes.DK)
                {
                    icons.Append(DrawIcon("", "", "WebServiceTester.aspx", false, "bi-globe", "Test dine webservices",
                        "Test dine webservices som f.eks ReIndex og Boss", newIcon: true));
                }
                else
                {
                    icons.Append(DrawIcon("", "", "WebServiceTester.aspx", false, "bi-globe", "Test your webservices",
                        "Test your webservices"));
                }
            }

            //Go to ELDANOR Dashboard
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "/ELDANORDashBoard/default.aspx", false, "bi-clipboard-data", "ELDANOR DashBoard",
                        "Oversigt og status omkring ELDANOR", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "/ELDANORDashBoard/default.aspx", false, "bi-clipboard-data", "ELDANOR DashBoard",
                        "Overview and status of the ELDANOR", newIcon: true));
            }

            //Go to Login Options
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "/ControlPanel/LoginOptions/default.aspx", false, "bi-clipboard-data", "ELDANOR Login opsætning",
                        "Opsætning af din login boks", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "/ControlPanel/LoginOptions/default.aspx", false, "bi-clipboard-data", "ELDANOR Login setup",
                        "setup ELDANOR login", newIcon: true));
            }



            //Go to the logs overview
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "ViewLogsReworked.aspx", false, "bi-journal-text", "Log filer",
                        "Her kan du se dine jobs log filer", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "ViewLogsReworked.aspx", false, "bi-journal-text", "Log files",
                        "Here you can see your jobs logs", newIcon: true));
            }

            //Go to ImageWebserviceTester.aspx
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "ImageWebserviceTester.aspx", false, "bi-file-earmark-image",
                        "Test billeder", "Test billeder fra ELDANOR", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "ImageWebserviceTester.aspx", false, "bi-file-earmark-image", "Test images",
                        "Test images from ELDANOR", newIcon: true));
            }

            // Go to languages
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "/ControlPanel/LanguageSelector/Default.aspx", false, "bi-translate",
                        "Sprog", "Vælg hvilke sprog der bliver vist på ELDANOR Web", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "/ControlPanel/LanguageSelector/Default.aspx", false, "bi-translate",
                        "Language", "Select which languages should be shown on ELDANOR Web", newIcon: true));
            }
        }

        icons.Append("</ul>");
        divGlobalAdmin.InnerHtml = icons.ToString();

        // For non-admins the empty list is still assigned; hiding the div and its headline keeps
        // it off the page.
        if (!UserVariables.GlobalAdmin)
        {
            lblGlobalAdminHeadline.Visible = false;
            divGlobalAdmin.Visible = false;
        }
    }

    /// <summary>
    /// Each block pairs a licence flag from Global_asax.WebSiteSettings for the user's WebSiteID
    /// with role flags from the session. A user matching none of them gets an empty list in
    /// IconHolder.
    /// </summary>
    private void DrawButtons()
    {
        // logged on user session variable
        var UserVariables = (UserVariables)Session["UserVariables"];

        var icons = new StringBuilder();
        
        icons.Append("<ul class='hMenuKnapul'>");

        if (UserVariables.GlobalAdmin || UserVariables.WelcomeAdmin)
        {
            //Go to Welcome Plugin Settings
            if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].WelcomeLicense)
            {
                // Welcome setup needs both the role (GlobalAdmin or WelcomeAdmin) and the Welcome
                // licence. Its texts come from the translation lookup rather than fixed strings.
                icons.Append(DrawIcon("", "", "WelcomeModule.aspx", false, "bi-door-open",
                    Global_asax.GetTranslationText("welcome_setup"),
                    Global_asax.GetTranslationText("administration_page_for_welcome_module"), newIcon: true));
            }
        }

        // Sick employee
        if (UserVariables.EmployeeSick_Admin || UserVariables.GlobalAdmin || UserVariables.EmployeeSick_Statistics_Group)
        {
            // Sick absence also needs a non-empty session user name and a user type other than
            // "student", so students never see it even with an admin flag.
            if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].EmployeeSickLicense && Session["UserName"].ToString() != "" &&
                UserVariables.UserType != "student")
            {
                icons.Append(DrawIcon("", "", "SickEmployee.aspx", false, "bi-file-earmark-medical",
                    Global_asax.GetTranslationText("sick_absence_for_employees"),
                    Global_asax.GetTranslationText("setup_of_sick_absence_for_employees"), newIcon: true));
            }
        }

        if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].LinksLicense)
        {
            // The licence is checked first and then the role; either GlobalAdmin or
            // LinkCollectionAdmin is enough.
            if (UserVariables.GlobalAdmin || UserVariables.LinkCollectionAdmin)
            {
                icons.Append(DrawIcon("", "", "LinkCollection.aspx", false, "bi-link-45deg",
                    Global_asax.GetTranslationText("link_collection"),
                    Global_asax.GetTranslationText("create_your_own_links"), newIcon: true));
            }
        }

        // Send sms from csv
        if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].SMSLicense && Session["UserName"].ToString() != "" &&
            UserVariables.UserType != "" && UserVariables.UserType != "student")
        {
            // The CSV SMS icon needs the licence, a user name, a user type that is neither empty
            // nor "student", and one of the two roles. Its texts are Danish for every language.
            if (UserVariables.SmsCsvAdmin || UserVariables.GlobalAdmin)
            {
                icons.Append(DrawIcon("", "", "SmsFromCsv.aspx", false, "bi-chat-dots",
                     "Afsendelse af sms fra csv", "Forsendelse af sms fra csv", newIcon: true));
            }
        }

        // take student photo
        if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].PhotoBoothLicense &&
            !string.IsNullOrEmpty(Global_asax.WebSiteSettings[UserVariables.WebSiteID].AppSelfieUNC) &&
            UserVariables.PhotoBoothMode)
        {
            // The photo icon needs the licence, a non-empty AppSelfieUNC setting and
            // PhotoBoothMode on the session user.
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "TakePhoto.aspx", false, "bi-camera", "Tag studie profil billede",
                    "Her kan du tage billeder af de studerende til brug på ELDANOR Web", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "TakePhoto.aspx", false, "bi-camera", "Take student picture", "Here you can take pictures of the students to use in ELDANOR Web", newIcon: true));
            }
        }

        // Bruger administration
        if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].STILSettings && UserVariables.STIL_Groups != null && UserVariables.STIL_Groups.Count > 0)
        {
            // STIL user admin appears when the site has STILSettings and the user belongs to at
            // least one STIL group; no admin flag is required.
            if (UserVariables.LanguageID == LanguageTypes.DK)
            {
                icons.Append(DrawIcon("", "", "/STILRoles/home", false, "bi-person-badge",
                    "STIL Brugeradmin",
                    "Lader dig sætte ekstra roller på brugere fra ELDANOR til STIL", newIcon: true));
            }
            else
            {
                icons.Append(DrawIcon("", "", "/STILRoles/home", false, "bi-person-badge", "STIL Useradmin", "Lets you set extra roles on users from ELDANOR to STIL", newIcon: true));
            }
        }


        icons.Append("</ul>");
        IconHolder.InnerHtml = icons.ToString();
    }

    /// <summary>
    /// Returns one list item of markup for the menu lists. newIcon selects the layout with a
    /// Bootstrap Icons element and honours targetBlank; without it, the older layout puts
    /// iconCSSName on a span and ignores targetBlank. When ShowAsPopup is true, URL is used as an
    /// element id rather than a link. For example, the primary-template icon sets the src of
    /// DisplayResult_ShowPrimaryTemplateIframe to ChangePrimaryTemplate.aspx, then clicks
    /// DisplayResult_ShowPrimaryTemplateButton, and return false keeps the empty href from being
    /// followed.
    /// </summary>
    public string DrawIcon(string iFrameId, string iFrameSrc, string URL, bool ShowAsPopup, string iconCSSName,
        string HeaderText, string HelpText, bool newIcon = false, bool targetBlank = false)
    {
        var icon = new StringBuilder();

        if (newIcon)
        {
            if (ShowAsPopup)
            {
                // If no element has the button id, the script does not return false, so the
                // anchor's empty href is followed as well.
                icon.Append("<li class='hMenuKnapli' onclick=\"var iFrame=document.getElementById('" +
                            iFrameId + "');var btn=document.getElementById('" + URL +
                            "');if (iFrame){iFrame.src='" + iFrameSrc +
                            "';}if (btn){btn.click();return false;}\" onmouseover=\"this.style.cursor='pointer'\" onmouseout=\"this.style.cursor='default'\" >");
                icon.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapNewIcon text-center'><i class='bi " +
                            iconCSSName + "'></i></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
                icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");

                return icon.ToString();
            }
            else
            {
                if (targetBlank)
                {
                    // With targetBlank, the list item's click handler opens URL in a new window.
                    icon.Append("<li class='hMenuKnapli' onClick=\"window.open('" + URL +
                                "','_blank');\">");
                    icon.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapNewIcon text-center'><i class='bi " +
                                iconCSSName + "'></i></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
                    icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");
                    return icon.ToString();
                }
                else
                {
                    icon.Append("<li class='hMenuKnapli'>");
                    icon.Append("<a href='" + URL + "' class='hMenuKnap'><span class='hMenuKnapNewIcon text-center'><i class='bi " +
                                iconCSSName + "'></i></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
                    icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");
                    return icon.ToString();
                }
            }
        }

        if (ShowAsPopup)
        {
            // The comparison lowercases iconCSSName, so Schedule or SCHEDULE also matches. In this
            // branch, iFrameId and iFrameSrc are not used.
            if (iconCSSName.ToLower() is "schedule" or "absense_stat" or "sharedfolder" or "absense_student")
            {
                // These icons open in a new window instead of a popup
                icon.Append("<li class='hMenuKnapli' onClick=\"window.open('" + URL +
                            "','_blank');\">");
                icon.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapIcon " +
                            iconCSSName + "'></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
                icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");
            }
            else
            {
                icon.Append("<li class='hMenuKnapli' onclick=\"var iFrame=document.getElementById('" +
                            iFrameId + "');var btn=document.getElementById('" + URL +
                            "');if (iFrame){iFrame.src='" + iFrameSrc +
                            "';}if (btn){btn.click();return false;}\" onmouseover=\"this.style.cursor='pointer'\" onmouseout=\"this.style.cursor='default'\" >");
                icon.Append("<a href='' class='hMenuKnap'><span class='hMenuKnapIcon " +
                            iconCSSName + "'></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
                icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");
            }
        }
        else
        {
            // Without a popup, the icon is a plain link to URL.
            icon.Append("<li class='hMenuKnapli'>");
            icon.Append("<a href='" + URL + "' class='hMenuKnap'><span class='hMenuKnapIcon " + iconCSSName +
                        "'></span><span class='hMenuKnapHl'>" + HeaderText + "</span>");
            icon.Append("<span class='hMenuKnapText'>" + HelpText + "</span></a></li>");
        }

        return icon.ToString();
    }
}
