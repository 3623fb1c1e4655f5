/*
 * Runs the login page: on the first GET it forces HTTPS, forwards a session that is already logged
 * in, finds the website from the host header, and uses that site's settings to choose which login
 * methods to show or start at once (forms, Windows auth, SAML SSO providers, Scrive MitID). The
 * button handlers then carry out the chosen method: a forms login checks the credentials and sets
 * a forms-auth cookie, SSO buttons switch the current SAML configuration and start SSO, and the
 * Scrive buttons open a MitID transaction. The requests share state through the Session keys
 * "websiteID", "UserVariables", "FromHTTP", "ReturnURL" and "LanguageID". Page_Load must store
 * "websiteID" before ChangeLanguage and the SSO handlers read it.
 */
using ComponentSpace.SAML2;
using Microsoft.Data.SqlClient;
using Microsoft.IdentityModel.Tokens;
using static SMSActions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Common;
using Telerik.Web.UI;
using UMS.API;
using ELDANOR.Common.SSO;
using FenvoRo.Scrive;
using ELDANOR.Data.Models;
using System.Net.Sockets;
using System.Security.Policy;
using ELDANOR.Data.Controllers;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
namespace FenvoRo
{
    public partial class UMSLogin : UMSPage
    {
        /// <summary>
        /// Layout modes that SetForm turns into grid classes and control visibility. Page_Load
        /// picks one from the site's Auth_Forms and Auth_WIA flags and from whether any enabled SSO
        /// provider exists; ForceSSO also needs the provider whose button stays visible.
        /// </summary>
        public enum Forms
        {
            FormsOnlyField = 1,
            WIAOnly = 2,
            SSOOnly = 3,
            FormsAndWiaField = 4,
            FormsAndSSOField = 5,
            WiaAndSSO = 6,
            WiaAndFormsAndSSO = 7,
            ForceSSO = 8,
            ScriveOnly = 9
        }

        /// <summary>
        /// Page_Load is attached to Load here, so it runs on every request, postbacks included. Its
        /// body does work only when the request is not a postback.
        /// </summary>
        public UMSLogin() : base(false)
        {
            this.Load += new EventHandler(Page_Load);
        }

        /// <summary>
        /// All setup happens on the first request. Postbacks skip it, so the button handlers run
        /// against control state restored by the page. Each early exit uses Redirect(url, false)
        /// plus CompleteRequest, followed by return so the rest of this method does not run after
        /// the redirect is queued.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // The HTTPS server variable is "off" for plain HTTP. The redirect rebuilds the
                // same host and raw URL (path plus query) under https.
                if (Context.Request.ServerVariables["HTTPS"].ToLower() == "off")
                {
                    string redirectUrl = "https://" + Request.ServerVariables["HTTP_HOST"] + HttpContext.Current.Request.RawUrl;
                    Response.Redirect(redirectUrl, false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // a user logged in (every log-in ends here) is kept in the session as the pages read him and sent on
                if (Session["UserVariables"] != null && Request.IsAuthenticated)
                {
                    // Every successful login sets UserVariables and ends back here. FromHTTP holds
                    // a return URL already checked by IsLocalReturnUrl in btnLogin_Click; if it is
                    // null, Convert.ToString gives "", and the user goes to the default logged-in
                    // page.
                    Global_asax.KeepLoggedInUser(Session, (UserVariables)Session["UserVariables"]);
                    string fromHTTP = HttpUtility.UrlDecode(Convert.ToString(Session["FromHTTP"]));
                    Response.Redirect(string.IsNullOrEmpty(fromHTTP) ? "/LoggedIn/Default.aspx" : fromHTTP, false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                txtUsername.Focus();

                // A host header that matches no site gives -1. Site 0 is then read only to build
                // the log entry, and an unknown host always ends on the error page.
                int webSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
                int webSiteIDActual = webSiteID;
                if (webSiteID == -1)
                {
                    //We fall back to Website no 0
                    webSiteIDActual = 0;
                }
                // Three blocking cases: unknown host, a site error message, or a license error.
                // The first two log and redirect to the error page; a license error alone logs and
                // throws.
                if (webSiteID == -1 || !string.IsNullOrWhiteSpace(Global_asax.WebSiteSettings[webSiteIDActual].ErrorMessage) || !string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSiteIDActual].LicenseError))
                {
                    if (webSiteID == -1 || !string.IsNullOrWhiteSpace(Global_asax.WebSiteSettings[webSiteIDActual].ErrorMessage))
                    {
                        Global_asax.objEventLog.WriteEntry(
                            string.Format(
                                "({0}) - (WebSiteID) - {1}\r\n{2}\r\n{3}",
                                HttpContext.Current.Request.Url.AbsolutePath,
                                webSiteID,
                                Context.Request.ServerVariables["HTTP_HOST"],
                                Global_asax.WebSiteSettings[webSiteIDActual].LicenseError
                                ),
                            EventLogEntryType.Error
                        );
                        // Error message 33 is stored for ErrorMessage.aspx to show after the
                        // redirect.
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    else if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSiteIDActual].LicenseError))
                    {
                        Global_asax.objEventLog.WriteEntry(
                            string.Format(
                                "({0}) - (LicenseError) - {1}\r\n{2}\r\n{3}",
                                HttpContext.Current.Request.Url.AbsolutePath,
                                webSiteID,
                                Context.Request.ServerVariables["HTTP_HOST"],
                                Global_asax.WebSiteSettings[webSiteIDActual].LicenseError
                                ),
                            EventLogEntryType.Error
                        );
                        // This throw sits outside the try below, so notify never shows it; it
                        // leaves Page_Load unhandled.
                        throw new Exception(Global_asax.WebSiteSettings[webSiteIDActual].LicenseError);
                    }
                }

                // From here on webSiteID is a real site, because -1 was redirected above.
                // ChangeLanguage and the later SSO and login postbacks read this value back from
                // Session.
                Session["websiteID"] = webSiteID;

                if (Global_asax.WebSiteSettings[webSiteID].ShowLogoOnLogin)
                {
                    imgLogo.ImageUrl = Global_asax.WebSiteSettings[webSiteID].LogoFileName;
                }
                else
                {
                    imgLogo.Visible = false;
                }

                // Sites whose login source is Azure AD send the forgot-password link to Azure's
                // own change-password page instead of the local one.
                if (Global_asax.WebSiteSettings[webSiteID].UseLoginFrom == LoginFrom.AzureAd)
                {
                    //HARDCODED URL to AZURE
                    ForgotPasswordHref.HRef = "https://account.activedirectory.windowsazure.com/ChangePassword.aspx";
                }

                setBackgroudImage();

                // Both flags stay false if the settings entry is null. The later checks then treat
                // the site as having neither forms nor Windows auth.
                bool showForms = false;
                bool showWindowsAuth = false;


                try
                {
                    // ChangeLanguage reads Session "WebSiteID". Session keys are case-insensitive,
                    // so this is the value stored just above. The site's SAML configuration is
                    // loaded next so that a forced SSO below can start against it.
                    ChangeLanguage();
                    Global_asax.LoadSAMLConfigurationProgrammatically(webSiteID);

                    #region Show ssoSetting
                    //If no ssoSettings is set for the website we will set it to the setup page below

                     if (Global_asax.WebSiteSettings[webSiteID].ssoSettings.Count == 0 & (bool)Global_asax.WebSiteSettings[webSiteID].SetSSO == true)
                        {
                         
                        // Bootstrap case: a site that has no SSO settings but has SetSSO set signs
                        // in a made-up "SetSSO" global-admin user. The cookie is non-persistent,
                        // the user is on site 0 with no AD groups, and the browser goes to the SSO
                        // setup page. The & evaluates both sides, and a null SetSSO fails the bool
                        // cast, which lands in the catch below.
                        FormsAuthentication.SetAuthCookie("SetSSO", false);

                        ELDANOR.Data.Models.UserVariables userObject = new ELDANOR.Data.Models.UserVariables();
                        userObject.UserName = "SetSSO";
                        userObject.GlobalAdmin = true;
                        userObject.WebSiteID = 0;
                        userObject.ADGroups = new List<string>().ToArray();
                        Session["UserVariables"] = userObject;


                        string redirectUrl = "https://" + Request.ServerVariables["HTTP_HOST"] + "/ControlPanel/SsoSetup/Default.aspx";
                        Response.Redirect(redirectUrl, false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }

                     if (Global_asax.WebSiteSettings[webSiteID] != null)
                     {
                        // Forms and Windows auth visibility come straight from the site flags. The
                        // forgot-password area follows the CPLicense flag.
                        showForms = Global_asax.WebSiteSettings[webSiteID].Auth_Forms;
                        showWindowsAuth = Global_asax.WebSiteSettings[webSiteID].Auth_WIA;
                        bool showRememberMe = Global_asax.WebSiteSettings[webSiteID].ShowRememberMe;
                         ForgotPassword.Visible = Global_asax.WebSiteSettings[webSiteID].CPLicense;

                        forms_login.Visible = showForms;
                        WindowsAuth.Visible = showWindowsAuth;
                        divRememberMe.Visible = showRememberMe;

                        // UMSWebRightsForceShow sends the browser to WebRights before any login
                        // method is shown.
                        if (Global_asax.WebSiteSettings[webSiteID].UMSWebRightsForceShow)
                        {
                            Response.Redirect("/WebRights/Home", false);
                            Context.ApplicationInstance.CompleteRequest();
                            return;
                        }
                        if (Global_asax.WebSiteSettings[webSiteID].ssoSettings.Count > 0)
                        {
                            // Providers are checked in a fixed order: ADFS, UniLogin, WAYF, Azure
                            // AD. For each type only the first enabled entry counts. The first one
                            // with ForcedLogin set starts SSO at once and stops the checks.
                            // Example: ADFS enabled but not forced and WAYF enabled and forced
                            // gives a visible ADFS button, then WAYF forces, and SetForm(ForceSSO)
                            // hides every button except WAYF.
                            var AdfsBTNSetting = Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.ADFS && x.Enabled == true);
                            if (AdfsBTNSetting != null)
                            {
                                this.btnADFS.Visible = AdfsBTNSetting.Enabled;
                                if ((bool)AdfsBTNSetting.ForcedLogin == true)
                                {
                                    // SSO is started for this provider, and the ForceSSO layout
                                    // leaves only its button visible, in case the page is still
                                    // rendered.
                                    DoForceLogin(AdfsBTNSetting);
                                    SetForm(Forms.ForceSSO, AdfsBTNSetting);
                                    return;
                                }
                            }
                            else
                            {
                                this.btnADFS.Visible = false;
                            }

                            // Same steps as ADFS, for UniLogin. It is reached only when ADFS did
                            // not force a login.
                            var UniLoginBtnSetting = Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.UniLogin && x.Enabled == true);
                            if (UniLoginBtnSetting != null)
                            {
                                this.btnUniLogin.Visible = UniLoginBtnSetting.Enabled;
                                if ((bool)UniLoginBtnSetting.ForcedLogin == true)
                                {
                                    DoForceLogin(UniLoginBtnSetting);
                                    SetForm(Forms.ForceSSO, UniLoginBtnSetting);
                                    return;
                                }
                            }
                            else
                            {
                                this.btnUniLogin.Visible = false;
                            }

                            // Same steps for WAYF. It is reached only if neither ADFS nor UniLogin
                            // forced a login.
                            var WAYFBtnSetting = Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.WAYF && x.Enabled == true);
                            if (WAYFBtnSetting != null)
                            {
                                this.btnWAYF.Visible = WAYFBtnSetting.Enabled;
                                if ((bool)WAYFBtnSetting.ForcedLogin == true)
                                {
                                    DoForceLogin(WAYFBtnSetting);
                                    SetForm(Forms.ForceSSO, WAYFBtnSetting);
                                    return;
                                }
                            }
                            else
                            {
                                this.btnWAYF.Visible = false;
                            }

                            // Same steps for Azure AD, the last provider checked.
                            var btnAzureSetting = Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.AzureAd && x.Enabled == true);
                            if (btnAzureSetting != null)
                            {
                                btnAzureAd.Visible = btnAzureSetting.Enabled;
                                if ((bool)btnAzureSetting.ForcedLogin == true)
                                {
                                    DoForceLogin(btnAzureSetting);
                                    SetForm(Forms.ForceSSO, btnAzureSetting);
                                    return;
                                }
                            }
                            else
                            {
                                btnAzureAd.Visible = false;
                            }
                            
                            // SSO settings exist but none is enabled, so the layout is chosen as
                            // if there were no SSO. A "!= false" test means true here. If both
                            // forms and WIA are off, no branch matches and SetForm is not called.
                            if (AdfsBTNSetting == null && UniLoginBtnSetting == null && WAYFBtnSetting == null && btnAzureSetting == null)
                            {
                                if (showForms == true && showWindowsAuth != false)
                                {
                                    this.SetForm(Forms.FormsAndWiaField);
                                }
                                else if (showForms != true && showWindowsAuth != false)
                                {
                                    this.SetForm(Forms.WIAOnly);
                                }
                                else if (showForms == true && showWindowsAuth != true)
                                {
                                    this.SetForm(Forms.FormsOnlyField);
                                }
                            }
                            else
                            {
                                // At least one SSO button is shown. The table is the same as above
                                // but with SSO added, and when both forms and WIA are off the page
                                // falls to SSOOnly.
                                if (showForms == true && showWindowsAuth != false)
                                {
                                    this.SetForm(Forms.WiaAndFormsAndSSO);
                                }
                                else if (showForms != true && showWindowsAuth != false)
                                {
                                    this.SetForm(Forms.WiaAndSSO);
                                }
                                else if (showForms == true && showWindowsAuth != true)
                                {
                                    this.SetForm(Forms.FormsAndSSOField);
                                }
                                else
                                {
                                    SetForm(Forms.SSOOnly);
                                }
                            }
                        }
                        else
                        {
                            // The site has no SSO settings at all. The comments give the layout
                            // for each forms/WIA combination; when both are off, the Scrive MitID
                            // settings decide.
                            if (showForms == true && showWindowsAuth != false)//Show only forms + winAuth
                            {
                                this.SetForm(Forms.FormsAndWiaField);
                            }
                            else if (showForms != true && showWindowsAuth != false)//Show only WinAuth
                            {
                                this.SetForm(Forms.WIAOnly);
                            }
                            else if (showForms == true && showWindowsAuth != true)//Show only forms
                            {
                                this.SetForm(Forms.FormsOnlyField);
                            }
                            else if (showForms != true && showWindowsAuth != true)
                            {
                                // With no forms, no WIA and no SSO, a site using MitID shows only
                                // the Scrive login. If a "Scrive_MitID" cookie exists, its value
                                // is used as the username for a direct login instead.
                                if (Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitID || Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitIDErhverv)
                                {
                                    if (Request.Cookies["Scrive_MitID"] == null)
                                    {
                                        SetForm(Forms.ScriveOnly);
                                    }
                                    else
                                    {
                                        //Login with data saved in cookie
                                        string username = Request.Cookies["Scrive_MitID"].Value;
                                        // The cookie value goes to GetRealLoginInformation with no
                                        // password and the Scrive/MitID source. A non-persistent
                                        // auth cookie follows, then the redirect to the login
                                        // handler page.
                                        Session["UserVariables"] = await Global_asax.GetRealLoginInformation(UMSPrograms.Login, username, null, true, LoginFrom.Scrive, LoginProvider.MitID);
                                        FormsAuthentication.SetAuthCookie(username, false);
                                        Response.Redirect("..\\login\\default.aspx", false);
                                        Context.ApplicationInstance.CompleteRequest();
                                        return;
                                    }
                                }
                               
                            }
                            // The SSO options block is hidden in every case of this no-SSO branch.
                            this.ssoOptions.Visible = false;

                        }
                        
                    }

                    // MitID buttons follow the site flags only when the eID hub license is set.
                    // Without the license they keep the visibility given in the markup.
                    if (Global_asax.WebSiteSettings[webSiteID].Scrive_eID_HubLicense)
                    {
                        ScriveMitID.Visible = Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitID;
                        ScriveMitID_Erhverv.Visible = Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitIDErhverv;
                    }

                    // Nothing is configured: no forms, no WIA, no MitID and no SSO. Since the
                    // branch above set no layout for this case, the browser is sent straight to
                    // the Windows login page with a ReturnUrl of /UMSLogin/winlogin.aspx.
                    if (showForms == false && showWindowsAuth == false && !Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitID && !Global_asax.WebSiteSettings[webSiteID].Scrive_dkMitIDErhverv && Global_asax.WebSiteSettings[webSiteID].ssoSettings.Count == 0)
                    {
                        Response.Redirect("winlogin.aspx?ReturnUrl=%2fUMSLogin%2fwinlogin.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    #endregion



                }
                catch (Exception sex)
                {
                    // Any failure in setup shows a notification with the exception message, single
                    // quotes removed. The page then renders with whatever layout was set before
                    // the failure.
                    notify.Show("An error has occurred: " + sex.Message.Replace("'", ""));
                }
            }
        }



        public async Task WebserviceTest()
        {
            using (var con = await ELDANOR.Data.Controllers.DBController.CreateUMSConnection())
            {
                var serverUrl = HttpContext.Current.Request.ServerVariables["HTTP_HOST"];

                #region SMS

                #region SMS Actions

                var path = HttpContext.Current.Request.Url.AbsolutePath;

                AppOptions options = new AppOptions();
                options.Username = "10001";
                options.School = true;
                options.Username = "Stud_100001";

                StudyQuiz studyQuiz = new StudyQuiz();
                StudyQuiz.UserResult userResult = new StudyQuiz.UserResult();
                StudyQuiz.GroupsResult groupsResult = new StudyQuiz.GroupsResult();


                dalleFenModemNew dalleFenModemNew = new dalleFenModemNew();
                gatewayapiNew gatewayapiNew = new gatewayapiNew();

                SMSservice sMS_Webservice = new SMSservice();
                SMSservice.SMSRecipientsRequest sms_Recipients = new SMSservice.SMSRecipientsRequest();

                SMSservice.SMSRecipientRequest sMSRecipient = new SMSservice.SMSRecipientRequest
                {
                    CountryCode = "+45",
                    MobileNumber = "12345678"
                };
                sms_Recipients.Recipients.Add(sMSRecipient);



                #endregion

                #region ELDANOR.API

                edCom.Options options2 = new edCom.Options();
                options2.AllDepartments = true;
                edCom eDCom = new edCom();

                Intranote.DocuNote_Options intranoteOptions = new Intranote.DocuNote_Options();
                intranoteOptions.AllDepartments = true;
                Intranote.EmployeeRequest employeeRequest = new Intranote.EmployeeRequest();
                employeeRequest.AllDepartments = true;
                employeeRequest.AllUsers = true;
                Intranote intranote = new Intranote();


                Boss boss = new Boss();
                Boss.ActivityRequest bossActivityRequest = new Boss.ActivityRequest();
                bossActivityRequest.AllDepartments = true;
                bossActivityRequest.AllActivities = true;
                Boss.StudentRequest bossStudentRequest = new Boss.StudentRequest();
                bossStudentRequest.AllUsers = true;
                bossStudentRequest.AllDepartments = true;
                bossStudentRequest.Departments.AddRange(new string[] { "DEPARTMENT_KEY_1", "DEPARTMENT_KEY_2", "DEPARTMENT_KEY_3"});
                Boss.EmployeeRequest bossEmployeeRequest = new Boss.EmployeeRequest();
                bossEmployeeRequest.AllUsers = true;
                bossEmployeeRequest.AllDepartments = true;
                bossStudentRequest.Departments.AddRange(new string[] { "DEPARTMENT_KEY_1", "DEPARTMENT_KEY_2", "DEPARTMENT_KEY_3" });
                Reindex reindex = new Reindex();

                NorvoRix.UserRequest norvoRixUserRequest = new NorvoRix.UserRequest();
                norvoRixUserRequest.AllUsers = true;
                norvoRixUserRequest.Customer = NorvoRix.CustomerName.dalleFen;
                norvoRixUserRequest.Usernames = new string[] { "151", "161" };
                NorvoRix norvoRix = new NorvoRix();


                DataExport.ActivityRequest dataExport_ActivityRequest = new DataExport.ActivityRequest();
                dataExport_ActivityRequest.AllActivities = true;
                dataExport_ActivityRequest.OnlyActiveActivities = true;

                dataExport_ActivityRequest.AllDepartments = true;

                DataExport.UserRequest dataExport_User_request2 = new DataExport.UserRequest();
                dataExport_User_request2.AllUsers = true;
                dataExport_ActivityRequest.OnlyActiveUsers = true;
                dataExport_User_request2.Usernames = new string[] { 1.ToString() };

                DataExport.UserRequest dataExport_User_request = new DataExport.UserRequest();
                dataExport_User_request.AllUsers = true;
                dataExport_ActivityRequest.OnlyActiveUsers = true;
                dataExport_User_request.Usernames = new string[] { 1.ToString() };
                dataExport_User_request.ShowInitialPassword = true;

                DataExport.ActivityRequest dataExport_ActivityRequest2 = new DataExport.ActivityRequest();
                dataExport_ActivityRequest2.AllActivities = true;
                dataExport_ActivityRequest2.Activities = new string[] { 1.ToString() };
                DataExport dataExport = new DataExport();

                Bibliomatik bibliomatik = new Bibliomatik();
                #endregion

                #endregion
            }
        }

        /// <summary>
        /// Uses a custom background image if the file exists under the UMSLogin folder, one level
        /// above the private bin path, and otherwise uses the default image. The relative path
        /// string is written as the body's background-image style.
        /// </summary>
        private void setBackgroudImage()
        {
            string path = "images/cover-background-custom.jpg";
            if (!System.IO.File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\UMSLogin\\" + path))
            {
                path = "images/cover-background.jpg";
            }
            myBody.Style["background-image"] = path;
        }

        /// <summary>
        /// Writes grid classes and visibility for the chosen layout. Single-method layouts center
        /// one column (col-md-6, offset 3); two-part layouts use a wider container (col-md-10,
        /// offset 1) split into halves. LoginMethod is read only for ForceSSO, and every Forms
        /// value has a case.
        /// </summary>
        private void SetForm(Forms selectedForm, WebSettings.ssoSetting LoginMethod = null)
        {
            // The forgot-password area spans the full width in every layout.
            ForgotPassword.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
            switch (selectedForm)
            {
                case Forms.FormsOnlyField:
                    //Construct page FormsOnly eg. LoginFrom = Database
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");;
                    forms_login.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    // Forms only: the Windows/SSO panel is hidden, and the forms block fills the
                    // centered column.
                    WindowsAndSSO.Visible = false;
                    break;
                case Forms.FormsAndWiaField:
                    forms_login.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    loginForm.Attributes.Add("class", "col-md-10 col-md-offset-1 centering");
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    break;
                case Forms.WIAOnly:
                    // Windows only: only the outer container changes, and the inner blocks keep
                    // the classes from the markup.
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");
                    break;
                case Forms.WiaAndFormsAndSSO:
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    forms_login.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    loginForm.Attributes.Add("class", "col-md-10 col-md-offset-1 centering");
                    break;
                case Forms.WiaAndSSO:
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    ssoOptions.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");
                    break;
                case Forms.FormsAndSSOField:
                    forms_login.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-6");
                    loginForm.Attributes.Add("class", "col-md-10 col-md-offset-1 centering");
                    break;
                case Forms.SSOOnly:
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");
                    break;
                case Forms.ScriveOnly:
                    ScriveMitID_LoginHolder.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");
                    break;
                 case Forms.ForceSSO:
                    // Forced SSO hides forms, Windows auth and every SSO button, then shows only
                    // the button matching LoginMethod's type. With a null LoginMethod no button is
                    // left visible.
                    WindowsAndSSO.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
                    WindowsAuth.Visible = false;
                    forms_login.Visible = false; 
                    loginForm.Attributes.Add("class", "col-md-6 col-md-offset-3 centering");
                    this.btnADFS.Visible = false;
                    this.btnUniLogin.Visible = false;
                    this.btnWAYF.Visible = false;
                    this.btnAzureAd.Visible = false;

                    if (LoginMethod != null)
                    {
                        if (LoginMethod.SSOType == SSOTypes.ADFS)
                        {
                            this.btnADFS.Visible = true;
                        }
                        else if (LoginMethod.SSOType == SSOTypes.WAYF)
                        {
                            this.btnWAYF.Visible = true;
                        }
                        else if (LoginMethod.SSOType == SSOTypes.UniLogin)
                        {
                            this.btnUniLogin.Visible = true;
                        }
                        else if (LoginMethod.SSOType == SSOTypes.AzureAd)
                        {
                            this.btnAzureAd.Visible = true;
                        }
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// The hidden field carries the language picked in the browser; an empty value does
        /// nothing. The redirect to the same URL makes the next request a plain GET, so Page_Load
        /// runs its first-request path and ChangeLanguage applies the stored LanguageID there.
        /// </summary>
        protected void btnChangeLanguage_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(hfvLanguage.Value))
            {
                Session["LanguageID"] = Global_asax.convertLanguageToEnum(hfvLanguage.Value);
                ChangeLanguage();
                Response.Redirect(Request.Url.AbsoluteUri, false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Sets titles, placeholders, tooltips and labels for the current language. The site is
        /// read from Session "WebSiteID"; if it is unset, Convert.ToInt32 gives 0 and site 0 is
        /// used. Danish uses the DK title and headline, and the other languages use the US ones.
        /// </summary>
        private void ChangeLanguage()
        {
            var language = Global_asax.GetLanguageID();
            // The placeholder is removed first. A language with no case (default) therefore ends
            // with no placeholder, and the other texts stay as in the markup.
            txtUsername.Attributes.Remove("placeholder");

            switch (language)
            {
                case LanguageTypes.Danish: //Dansk/Danish
                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleDK;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineDK;
                    txtUsername.Attributes.Add("placeholder", "Brugernavn");//"Username"
                    txtUsername.ToolTip = "Indtast dit brugernavn";
                    txtPassword.ToolTip = "Indtast dit kodeord";
                    lblbRememberMe.Text = "Husk mig?";//"Remember me?
                    btnLogin.Text = "Log ind";//"Login"
                    lblHelpTextForUsername.Text = "Brugernavn";//Username
                    lblHelpTextForPassword.Text = "Kodeord";//Password
                    btnForgotPassword.Text = "Skift kodeord";//Change password
                    lblSelectLoginMethod.Text = "Vælg login type";//Select login type
                    // Writing the language back into the hidden field keeps the browser's
                    // selection in step with what was applied.
                    hfvLanguage.Value = "danish";
                    break;
                case LanguageTypes.English: //Engelsk/English
                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Username");
                    txtUsername.ToolTip = "Enter your username";
                    txtPassword.ToolTip = "Enter your password";
                    lblbRememberMe.Text = "Remember me?";
                    btnLogin.Text = "Login";
                    lblHelpTextForUsername.Text = "Username";
                    lblHelpTextForPassword.Text = "Password";
                    btnForgotPassword.Text = "Change password";
                    lblSelectLoginMethod.Text = "Select login type";
                    hfvLanguage.Value = "english";
                    break;
                case LanguageTypes.Norwegian: //Norsk/Norwegian
                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Brukernavn");
                    txtUsername.ToolTip = "Skriv inn brukernavnet ditt";
                    txtPassword.ToolTip = "Indtast dit ditt passord";
                    lblbRememberMe.Text = "Husk meg?";
                    btnLogin.Text = "logg inn";
                    lblHelpTextForUsername.Text = "Brukernavn";
                    lblHelpTextForPassword.Text = "Passord";
                    btnForgotPassword.Text = "Skift passord";
                    lblSelectLoginMethod.Text = "Login type";
                    hfvLanguage.Value = "no";
                    break;
                case LanguageTypes.German:
                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Brukernavn");
                    txtUsername.ToolTip = "Skriv inn brukernavnet ditt";
                    txtPassword.ToolTip = "Indtast dit ditt passord";
                    lblbRememberMe.Text = "Husk meg?";
                    btnLogin.Text = "logg inn";
                    lblHelpTextForUsername.Text = "Brukernavn";
                    lblHelpTextForPassword.Text = "Passord";
                    btnForgotPassword.Text = "Skift passord";
                    lblSelectLoginMethod.Text = "Login type";
                    hfvLanguage.Value = "german";
                    break;
                default:
                    break;

            }
        }



        /// <summary>
        /// This method prepares the provider for instant SSO.
        /// </summary>
        private void DoForceLogin(WebSettings.ssoSetting loginMethod)
        {
            // A null setting does nothing. Otherwise the site's current SAML configuration is
            // switched to this provider. The ReturnUrl query value is kept in Session and passed
            // to InitiateSSO only when it is not empty; if not, null is passed. The provider's
            // Name selects the partner used for SSO.
            if (loginMethod != null)
            {
                Global_asax.ChangeCurrentSamlConfiguration(Convert.ToInt32(Session["websiteID"]), loginMethod);
                Session["ReturnURL"] = Request.QueryString["ReturnUrl"];
                if(Session["ReturnURL"] != null && !string.IsNullOrEmpty(Convert.ToString(Session["ReturnURL"])))
                    SAMLServiceProvider.InitiateSSO(Response, Convert.ToString(Session["ReturnURL"]), loginMethod.Name);
                else
                    SAMLServiceProvider.InitiateSSO(Response, null, loginMethod.Name);
            }
        }

        /// <summary>
        /// GetRealLoginInformation returns the user on success and throws on failure, so everything
        /// after it in the try runs only for valid credentials. The session user is set before the
        /// cookie, so the next Page_Load sees both and forwards the user.
        /// </summary>
        protected async void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                imgLogo.Focus();
                Session["UserVariables"] = await Global_asax.GetRealLoginInformation(UMSPrograms.Login, txtUsername.Text, txtPassword.Text);
                UserVariables userVariables = (UserVariables)Session["UserVariables"];

                string returnUrl = Request.QueryString["ReturnURL"];
                // Only a return URL that passes IsLocalReturnUrl is kept. Page_Load later
                // redirects to FromHTTP, and any other value is dropped in favour of the default
                // page.
                Session["FromHTTP"] = IsLocalReturnUrl(returnUrl) ? returnUrl : null;
                if (chkRememberMe.Checked)
                {
                    // Remember-me sets a persistent cookie named Domain\UserName.
                    // RedirectFromLoginPage then sends the browser on using the forms-auth
                    // redirect rules.
                    FormsAuthentication.SetAuthCookie(userVariables.Domain + "\\" + userVariables.UserName, true);
                    FormsAuthentication.RedirectFromLoginPage(userVariables.Domain + "\\" + userVariables.UserName, true);
                }
                else
                {
                    // Without remember-me the cookie is session-only. The browser goes to the
                    // login handler page, which leads back through Page_Load.
                    FormsAuthentication.SetAuthCookie(userVariables.Domain + "\\" + userVariables.UserName, false);
                    Response.Redirect("..\\login\\default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
            }
            catch (ELDANOR.UMSException uex)
            {
                
                // An expired password or a required change is not a failed login. The username is
                // stored for ForgotPassword.aspx, which lets the user set a new password.
                if(uex.ExceptionCode == UMSExceptionCode.PasswordExpired || uex.ExceptionCode == UMSExceptionCode.PasswordChangeRequired)
                {
                    Session["ChangePasswordUsername"] = txtUsername.Text;
                    Response.Redirect("ForgotPassword.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                else
                {
                    // Other login errors shake the form in the browser and write a warning with
                    // the exception text to the event log.
                    string script = "shakeForm();";
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ShakeScript", script, true);

                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ") The user '" + txtUsername.Text + " - (Logon) - " + String.Join(",", uex) + "\r\n", EventLogEntryType.Warning);
                }
                
            }
            catch (Exception ex)
            {
                // Any other failure is handled the same way as a failed login: the form shakes and
                // a warning is logged.
                string script = "shakeForm();";
                System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ShakeScript", script, true);
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ") The user '" + txtUsername.Text + " - (Logon) - " + String.Join(",", ex) + "\r\n", EventLogEntryType.Warning);
            }
        }

        private static bool IsLocalReturnUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            string decoded = HttpUtility.UrlDecode(url).Trim();
            Uri relativeUri;
            return Uri.TryCreate(decoded, UriKind.Relative, out relativeUri)
                && !decoded.StartsWith("//")
                && !decoded.StartsWith("/\\")
                && !decoded.StartsWith("\\");
        }

        /// <summary>
        /// Windows login is handled by winlogin.aspx. The ReturnUrl passed to it is
        /// /UMSlogin/winlogin.aspx.
        /// </summary>
        protected void btnWindowsAuth_Click(object sender, EventArgs e)
        {
            Response.Redirect("winlogin.aspx?ReturnUrl=%2fUMSlogin%2fwinlogin.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        protected void btnUniLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Looks up the first enabled UniLogin provider for the site stored in Session,
                // makes it the current SAML configuration, and starts SSO with no return URL. If
                // no such provider exists, providerSettings is null and the failure ends in the
                // catch, which shows a notification.
                var providerSettings = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ssoSettings.FirstOrDefault(x => x.SSOType == SSOTypes.UniLogin && x.Enabled == true);
                Global_asax.ChangeCurrentSamlConfiguration(Convert.ToInt32(Session["websiteID"]), providerSettings);

                SAMLServiceProvider.InitiateSSO(Response, null, providerSettings.Name);
            }
            catch (Exception ex)
            {
                notify.Show("An error has occurred:  " + ex.Message.Replace("'", ""));
            }
        }

        protected void btnADFS_Click(object sender, EventArgs e)
        {
            try
            {
                // ADFS works like UniLogin but passes the "returnURL" query value when the query
                // string has any entries. Query keys are matched without case, so "ReturnUrl" also
                // matches.
                var providerSettings = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ssoSettings.FirstOrDefault(x => x.SSOType == SSOTypes.ADFS && x.Enabled == true);
                string returnURL = null;

                Global_asax.ChangeCurrentSamlConfiguration(Convert.ToInt32(Session["websiteID"]), providerSettings);
                if (Request.QueryString.Count > 0)
                    returnURL = Request.QueryString["returnURL"];

                SAMLServiceProvider.InitiateSSO(Response, returnURL, providerSettings.Name);

            }
            catch (Exception ex)
            {
                notify.Show("An error has occurred: " + ex.Message.Replace("'", ""));
            }
        }

        protected void btnWAYF_Click(object sender, EventArgs e)
        {
            try
            {
                // WAYF follows the same steps as UniLogin and starts SSO with no return URL.
                var providerSettings = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ssoSettings.FirstOrDefault(x => x.SSOType == SSOTypes.WAYF && x.Enabled == true);
                Global_asax.ChangeCurrentSamlConfiguration(Convert.ToInt32(Session["websiteID"]), providerSettings);

                SAMLServiceProvider.InitiateSSO(Response, null, providerSettings.Name);

            }
            catch (Exception ex)
            {
                notify.Show("An error has occurred: " + ex.Message.Replace("'", ""));
            }
        }

        protected void btnAzureAd_Click(object sender, EventArgs e)
        {
            try
            {
                // Azure AD follows the same steps as ADFS and passes the "returnURL" query value
                // when one is present.
                var providerSettings = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ssoSettings.FirstOrDefault(x => x.SSOType == SSOTypes.AzureAd && x.Enabled == true);
                string returnURL = null;
                Global_asax.ChangeCurrentSamlConfiguration(Convert.ToInt32(Session["websiteID"]), providerSettings);

                if (Request.QueryString.Count > 0)
                    returnURL = Request.QueryString["returnURL"];
                SAMLServiceProvider.InitiateSSO(Response, returnURL, providerSettings.Name);
            }
            catch (Exception ex)
            {
                notify.Show("An error has occurred: " + ex.Message.Replace("'", ""));
            }
        }

        protected async void btnScrive_MitID_Click(object sender, EventArgs e)
        {
            // Personal MitID login; the employee flag stays false.
            await RunScrive();
        }

        protected async void btnScrive_MitIDErhverv_Click(object sender, EventArgs e)
        {
            // Business (Erhverv) MitID login, with the employee flag set.
            await RunScrive(true);
        }

        /// <summary>
        /// Starts a Scrive MitID transaction and sends the browser to its access URL. An already
        /// authenticated user goes to the login handler page instead. The site is found again from
        /// the host header, not from Session, and its Scrive environment and access token build the
        /// service.
        /// </summary>
        private async Task RunScrive(bool EmployeeLogin = false)
        {
            try
            {
                if (HttpContext.Current.User != null && HttpContext.Current.User.Identity.IsAuthenticated)
                {
                    Response.Redirect("..\\login\\default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                LanguageCodes languageCode = Global_asax.GetLanguageID().Convert_LanguageTypes_To_LanguageCodes();
                int webSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"]);

                WebSettings ws = Global_asax.WebSiteSettings[webSiteID];

                var scrive = new ScriveService(ws.Scrive_Enviroment, ws.Scrive_AccessToken);
                // The transaction is opened for the Login program in the current UI language,
                // converted to a language code. EmployeeLogin chooses between the business and
                // personal flows.
                var newTransaction = await scrive.StartMitIDTransaction(UMSPrograms.Login, languageCode, EmployeeLogin);
                Response.Redirect(newTransaction.AccessUrl, false);
                Context.ApplicationInstance.CompleteRequest();

            }
            catch (Exception ex)
            {
                // The error is shown and then rethrown, so it also leaves the async click handler
                // that awaited this method.
                notify.Show("An error has occurred: " + ex.Message.Replace("'", ""));
                throw;
            }
        }
    }
}
