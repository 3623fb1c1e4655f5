/*
 * Shows a signed-in user the IT rules that apply to them and records when they accept. Page_Load
 * sets read-only mode from the query string, sends users without a session login to the login
 * page, and sets the translated labels. PreRender runs after any button handler and loads the rule
 * HTML into ITRuleHolder. In read-only mode that HTML is an already accepted rule read from the
 * database; otherwise it comes from GetITRule as XML. The rule ID goes into a hidden field, which
 * AgreeButton_Click reads on postback to check the rule against the user's template, add the user
 * to the rule's AD group when needed, and mark the rule as accepted. State is shared through
 * Session["UserVariables"] and the per-request OnlyShow flag.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public class showitrule : UMSPage
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ajaxScriptManager;
        /// <summary>
        /// Carries the rule ID from PreRender to the next postback, where AgreeButton_Click filters
        /// both of its queries by it; it is empty until a rule has been rendered.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfvITRule_ID;
        protected System.Web.UI.WebControls.ImageButton CloseButton;
        protected System.Web.UI.WebControls.Label ITRuleHeaderLbl;
        protected System.Web.UI.WebControls.ImageButton lang_dk;
        protected System.Web.UI.WebControls.ImageButton lang_uk;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ITRuleHolder;
        protected System.Web.UI.WebControls.Button AgreeButton;
        protected System.Web.UI.WebControls.Button DisagreeButton;
        /// <summary>
        /// Holds the numeric LanguageID, which PreRender passes to GetITRuleForDomainUser to choose
        /// the rule's language.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox DisplayLanguage;
        protected System.Web.UI.WebControls.Button WarningButton;
        protected System.Web.UI.WebControls.Panel WarningPopup;
        protected System.Web.UI.WebControls.Label lblExceptionDialogHeader;
        protected System.Web.UI.WebControls.Label lblExceptionDialogText;
        protected System.Web.UI.WebControls.Button OKWarning;
        protected AjaxControlToolkit.ModalPopupExtender ExceptionDialog;
        /// <summary>
        /// True when the page was opened with accept=false, meaning the rule is only viewed and not
        /// accepted. It is reset on every request and set in Page_Load, so the click handlers and
        /// PreRender always see the current value.
        /// </summary>
        private bool OnlyShow = false;
        public showitrule() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.PreRender += new System.EventHandler(this.showitrule_PreRender);
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // In read-only mode the disagree button is hidden here; ChangeLanguage also hides the
            // flags and relabels the agree button as "ok".
            if (Request.QueryString["accept"] == "false")
            {
                OnlyShow = true;
                DisagreeButton.Visible = false;
            }
            // Users without a session login have the requested path saved in FromHTTP so the login
            // page can return them to it; the return skips ChangeLanguage.
            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else
            {
                // Clears any stored return path once the user is known to be logged in.
                Session["FromHTTP"] = "";
            }
            ChangeLanguage();
        }
        private void ChangeLanguage()
        {
            // The code expects Session["UserVariables"] to be set whenever UserName is set, and
            // dereferences it without a null check.
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            ITRuleHeaderLbl.Text = Global_asax.GetTranslationText("it_rule", null, null);

            // Translated texts mark line breaks with <br>, but tooltips are plain text, so each
            // <br> becomes CRLF.
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window", null, null).Replace("<br>", "\r\n");

            if (OnlyShow)
            {
                AgreeButton.Text = Global_asax.GetTranslationText("ok", null, null);
                AgreeButton.ToolTip = Global_asax.GetTranslationText("closes_this_window", null, null).Replace("<br>", "\r\n");
                DisagreeButton.Visible = false;
                lang_dk.Visible = false;
                lang_uk.Visible = false;
            }
            else
            {
                AgreeButton.ToolTip = Global_asax.GetTranslationText("accept_the_it_rules_shown", null, null).Replace("<br>", "\r\n");
            }

            lang_dk.ToolTip = Global_asax.GetTranslationText("vælg_dansk", null, null);
            lang_uk.ToolTip = Global_asax.GetTranslationText("select_english", null, null);

            // The flag for the current language is drawn taller, 25 against 15, so the active
            // choice stands out.
            if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
            {
                lang_dk.Height = new Unit(25);
                lang_uk.Height = new Unit(15);
            }
            else
            {
                lang_dk.Height = new Unit(15);
                lang_uk.Height = new Unit(25);
            }

            DisplayLanguage.Text = Convert.ToInt32(UserVariablesObject.LanguageID).ToString();

            DisagreeButton.ToolTip = Global_asax.GetTranslationText("reject_these_it_rules_please_note_that_this_action_could_result_in_restricted_access_to_the_school_systems", null, null).Replace("<br>", "\r\n");

        }
        /// <summary>
        /// Reloads the whole frameset through a script written to the response. After a view only,
        /// the current top page reloads; in accept mode the top window goes to noaccept.aspx
        /// instead.
        /// </summary>
        private void CloseThisWindow()
        {
            if (OnlyShow)
            {
                Response.Write("<script>top.location.replace(top.location.href);</script>");
            }
            else
            {
                Response.Write("<script>top.location.replace('../noaccept.aspx');</script>");
            }
        }
        protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            // A user who accepted earlier stops being prompted; one who never accepted stays
            // flagged to see the rule again.
            UserVariablesObject.ShowITRule = !UserVariablesObject.AcceptedITRule;
            CloseThisWindow();
        }
        protected void DisagreeButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            UserVariablesObject.ShowITRule = !UserVariablesObject.AcceptedITRule;
            CloseThisWindow();
        }
        protected async void AgreeButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The domain is filled only for sites that log in from AD. When it is empty, the
            // domain clause is left out of the SQL, and the @Domain parameter is still supplied
            // but not referenced.
            string domain = "";
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == ELDANOR.Common.SSO.LoginFrom.AD)
            {
                domain = UserVariablesObject.Domain;
            }
           using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Checks that the rule ID in the hidden field is the rule configured on the user's
                // student template, and reads the template number and the rule's AD group name
                // from that one row.
                SqlCommand GetITRuleInformationFromTemplate = new SqlCommand(@"
SELECT Top 1 ConfigurationTable.Number, ITRulesSettings.ADGroupName
FROM Students
Join ConfigurationTable ON Students.TemplateNumber = ConfigurationTable.Number
Join ITRulesSettings ON ConfigurationTable.ITRules_ID = ITRulesSettings.ID
Where
(Students.StudieNr = @Username)
" + (string.IsNullOrWhiteSpace(domain) ? "" : "And (Students.UserDomain = @Domain)") + @"
And ITRulesSettings.ID = @ITRuleID
", LocalSQLDBConnection);
                GetITRuleInformationFromTemplate.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                GetITRuleInformationFromTemplate.Parameters.AddWithValue("Domain", domain);
                GetITRuleInformationFromTemplate.Parameters.AddWithValue("ITRuleID", hfvITRule_ID.Value);
                SqlDataReader GetITRuleInformationFromTemplateReader = await GetITRuleInformationFromTemplate.ExecuteReaderAsync();
                // If the rule does not belong to the user's template, the prompt flag is cleared
                // and the page reloads without recording acceptance; AcceptedITRule is left
                // unchanged.
                if (!GetITRuleInformationFromTemplateReader.HasRows)
                {
                    GetITRuleInformationFromTemplateReader.Close();
                    UserVariablesObject.ShowITRule = false;
                    Response.Write("<script>top.location.replace(top.location.href);</script>");
                    return;
                }
                GetITRuleInformationFromTemplateReader.Read();
                int TemplateNumber = Convert.ToInt32(GetITRuleInformationFromTemplateReader["Number"]);
                string ADGroupName = Convert.ToString(GetITRuleInformationFromTemplateReader["ADGroupName"]);
                GetITRuleInformationFromTemplateReader.Close();

                // Group membership is handled only when the rule names a group and the site uses
                // AD login; Join=true asks CheckGroupMembership to create the group and add the
                // user if needed.
                if (!string.IsNullOrWhiteSpace(ADGroupName))
                {
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == ELDANOR.Common.SSO.LoginFrom.AD)
                    {
                        await CheckGroupMembership(ADGroupName, Convert.ToString(UserVariablesObject.UserName), Convert.ToString(UserVariablesObject.Domain), true, TemplateNumber);
                    }
                }

                // The timestamp is built in SQL from UTC shifted to the offset string from
                // DateTimeHelper. The statement only updates existing history rows, so if no row
                // matches the user and rule, nothing is recorded.
                SqlCommand UpdateITRuleHistory = new SqlCommand(@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + ELDANOR.Data.Models.Helpers.DateTimeHelper.GetTimeZoneOffsetAsString() + @"')

UPDATE ITRulesHistory SET WebPageLastShown = @GetDate, LogonTimesBeforeShowingRule = LogonTimesBeforeShowingRule + 1, AcceptedRules = 1
WHERE
UserName = @Username
" + (string.IsNullOrWhiteSpace(domain) ? "" : "AND Domain = @Domain") + @"
And ITRule_ID = @ITRuleID
", LocalSQLDBConnection);
                UpdateITRuleHistory.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                UpdateITRuleHistory.Parameters.AddWithValue("Domain", domain);
                UpdateITRuleHistory.Parameters.AddWithValue("ITRuleID", hfvITRule_ID.Value);
               await UpdateITRuleHistory.ExecuteNonQueryAsync();
            }
            // The session flags are set only after the history update has completed, so the reload
            // no longer shows the prompt.
            UserVariablesObject.ShowITRule = false;
            UserVariablesObject.AcceptedITRule = true;
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }
        /// <summary>
        /// Checks whether the user belongs to GroupName. With Join set and no match, it creates the
        /// group in the template's AD container and adds the user. It binds with the service
        /// account stored for the domain and returns quietly when the domain has none.
        /// </summary>
        public async System.Threading.Tasks.Task CheckGroupMembership(string GroupName, string UserName, string Domain, bool Join, int TemplateNumber)
        {

            if (string.IsNullOrWhiteSpace(UserName))
            {
                throw new System.ArgumentException("Username can't be nothing");
            }
            System.DirectoryServices.DirectoryEntry entry;
            ELDANOR.Common.DomainAccount DomainAccountForDomain;
            // Domains are compared case-insensitively by lowercasing both sides.
            DomainAccountForDomain = Global_asax.domainAccounts.FirstOrDefault(x => x.Domain.ToLower() == Domain.ToLower());
            if(DomainAccountForDomain == null)
            {
                return;
            }
            entry = new System.DirectoryServices.DirectoryEntry("LDAP://" + Domain, DomainAccountForDomain.Username, DomainAccountForDomain.Password);
            string page = null;
            bool groupFound = false;

            List<string> GroupsListMemberOf = Global_asax.AD_WEB.GetMemberOfGroups(UserName, entry);

            string securityGroupSearchString = ("LDAP://" + Domain + "/CN=" + GroupName).ToLower();


            foreach (string group in GroupsListMemberOf)
            {
                if (group.ToLower().Contains(securityGroupSearchString))
                {
                    groupFound = true;
                    break;
                }
            }

            // The non-short-circuit & evaluates both operands; the branch runs only when Join is
            // true and no matching group was found.
            if (Join & groupFound == false)
            {
       using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Builds the container DN from the template. For example, OU "Groups" and AD
                // string "DC=corp,DC=local" give "OU=Groups,DC=corp,DC=local"; with an empty OU,
                // the AD string is used as it is.
                SqlCommand GetITRuleInformationFromTemplate = new SqlCommand("select ADStringAddUser, SecurityGroupOUAddUser from ConfigurationTable where Number = @TemplateNumber", LocalSQLDBConnection);
                GetITRuleInformationFromTemplate.Parameters.AddWithValue("@TemplateNumber", TemplateNumber.ToString());
                SqlDataReader GetITRuleInformationFromTemplateReader = await GetITRuleInformationFromTemplate.ExecuteReaderAsync();
                GetITRuleInformationFromTemplateReader.Read();
                if (GetITRuleInformationFromTemplateReader["SecurityGroupOUAddUser"].ToString() != "")
                {
                    page = "OU=" + GetITRuleInformationFromTemplateReader["SecurityGroupOUAddUser"].ToString() + "," + GetITRuleInformationFromTemplateReader["ADStringAddUser"].ToString();
                }
                else
                {
                    page = Convert.ToString(GetITRuleInformationFromTemplateReader["ADStringAddUser"]);
                }
                    GetITRuleInformationFromTemplateReader.Close();
                }
                // Group creation is attempted every time the user is not already a member, whether
                // or not the group already exists.
                try
                {
                    Global_asax.AD_WEB.CreateSecurityGroupNoErrorHandling(GroupName, GroupName, page, "", entry);
                }
                catch (DirectoryServicesCOMException error)
                {
                    // Only this one HResult opens the error dialog. Other
                    // DirectoryServicesCOMException values are caught and ignored, and other
                    // exception types propagate.
                    if (error.HResult == -2147016656)
                    {
                        lblExceptionDialogHeader.Text = "Could not create security group";
                        lblExceptionDialogText.Text = "There were an unexcepted error when creating a group.";
                        ExceptionDialog.Show();
                    }
                }
                // The user is added whether or not creating the group succeeded.
                Global_asax.AD_WEB.AddUser2GroupNoErrorHandling(GroupName, UserName, entry);


            }
        }

        /// <summary>
        /// Changes the session language and rebuilds the labels; PreRender runs after this handler,
        /// so the rule text on the same response is already in the new language.
        /// </summary>
        protected void lang_dk_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];
            UserVariablesObject.LanguageID = LanguageTypes.Danish;
            ChangeLanguage();
            DisplayLanguage.Text = Convert.ToInt32(UserVariablesObject.LanguageID).ToString();
        }

        protected void lang_uk_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];
            UserVariablesObject.LanguageID = LanguageTypes.English;
            ChangeLanguage();
            DisplayLanguage.Text = Convert.ToInt32(UserVariablesObject.LanguageID).ToString();
        }
        /// <summary>
        /// Chooses the rule HTML and the rule ID after the click handlers have run, then writes the
        /// HTML into ITRuleHolder.
        /// </summary>
        private async void showitrule_PreRender(object sender, System.EventArgs e)
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            string domain = "";
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == ELDANOR.Common.SSO.LoginFrom.AD)
            {
                domain = UserVariablesObject.Domain;
            }


            string HTMle;


            // In read-only mode the rule comes from the merge-list entries of rules this user has
            // accepted; only the first returned row is used.
            if (OnlyShow)
            {
           using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand cITRule = new SqlCommand(@"
Select HTMLCodeDK, HTMLCode, ID 
From ActivitiesWebMergeLists 
Where 
ID IN (
select ITRulesSettings.ActivitiesWebMergeListsID 
From ITRulesHistory
Join ITRulesSettings On (ITRulesHistory.ITRule_ID = ITRulesSettings.ID)
where 
(UserName = @Username)
" + (string.IsNullOrWhiteSpace(domain) ? "" : "And (Domain = @Domain)") + @"
And (AcceptedRules = 1)
)
", LocalSQLDBConnection);
                cITRule.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                cITRule.Parameters.AddWithValue("Domain", domain);
                SqlDataReader rITRule = await cITRule.ExecuteReaderAsync();
                // With no accepted rule, an error is logged and ITRuleHolder is left as it was.
                if (!rITRule.HasRows)
                {
                    Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("showitrule_PreRender") + ") Username = " + UserVariablesObject.UserName.ToString() + " - No it rule found", System.Diagnostics.EventLogEntryType.Error);
                    rITRule.Close();
                    return;
                }
                rITRule.Read();
                // The column for the user's language is preferred, and the other language is used
                // when it is blank.
                if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                {
                    if (string.IsNullOrWhiteSpace(rITRule["HTMLCodeDK"].ToString()))
                    {
                        HTMle = Convert.ToString(rITRule["HTMLCode"]);
                    }
                    else
                    {
                        HTMle = Convert.ToString(rITRule["HTMLCodeDK"]);
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(rITRule["HTMLCode"].ToString()))
                    {
                        HTMle = Convert.ToString(rITRule["HTMLCodeDK"]);
                    }
                    else
                    {
                        HTMle = Convert.ToString(rITRule["HTMLCode"]);
                    }
                }
                hfvITRule_ID.Value = Convert.ToString(rITRule["ID"]);
                rITRule.Close();
                }
            }
            else
            {

                GetITRule getITRule = new GetITRule();

                XmlDocument ReturnXML = new XmlDocument();
                string sITRule;
                sITRule = await getITRule.GetITRuleForDomainUser(Convert.ToInt32(DisplayLanguage.Text), (string.IsNullOrWhiteSpace(domain) ? "" : domain + @"\") + UserVariablesObject.UserName, false);
                ReturnXML.LoadXml(sITRule);

                // The first ITRuleXML element's text is the rule HTML.
                HTMle = ReturnXML.GetElementsByTagName("ITRuleXML").Item(0).InnerText;
               string elementLanguage = "English";

                if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                {
                    elementLanguage = "Danish";
                }

                // Without an ID element, the hidden field and the button texts are left as they
                // were. The button texts are XML documents stored inside the element text, with
                // one child element per language named "English" or "Danish".
                if (ReturnXML.GetElementsByTagName("ID").Count > 0)
                {
                    hfvITRule_ID.Value = ReturnXML.GetElementsByTagName("ID").Item(0).InnerText;

                    if (ReturnXML.GetElementsByTagName("AcceptButtonText").Item(0) != null)
                    {
                        System.Xml.XmlDocument AcceptButtonTextXML = new System.Xml.XmlDocument();
                        AcceptButtonTextXML.LoadXml(ReturnXML.GetElementsByTagName("AcceptButtonText").Item(0).InnerText);
                        AgreeButton.Text = AcceptButtonTextXML.GetElementsByTagName(elementLanguage).Item(0).InnerText;
                    }
                    if (ReturnXML.GetElementsByTagName("DeclineButtonText").Item(0) != null)
                    {
                        System.Xml.XmlDocument AcceptButtonTextXML = new System.Xml.XmlDocument();
                        AcceptButtonTextXML.LoadXml(ReturnXML.GetElementsByTagName("DeclineButtonText").Item(0).InnerText);
                        DisagreeButton.Text = AcceptButtonTextXML.GetElementsByTagName(elementLanguage).Item(0).InnerText;
                    }
                }
            }
            // The HTML is inserted as raw markup, so the rule's own formatting is rendered.
            ITRuleHolder.InnerHtml = HTMle;
        }
    }
    
}
