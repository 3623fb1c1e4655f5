/*
 * Walks a signed-in user through the ordered welcome pages of one welcome setting, one page per
 * step, and records the setting as accepted after the last step. Page_Load checks the session
 * user, picks the welcome setting, applies its style and loads the page rows into a DataSet held
 * in Session["myDS"]. The Next and Back handlers then move Session["currentPage"] and call
 * RenderPages, which shows one panel: custom HTML, SMS subscriptions, contact details, IT rules,
 * password change or photo upload. Each handler reads shared session state (UserVariables, myDS,
 * PageCount, currentPage), so GenerateDataset has to fill the DataSet before any paging or
 * rendering can index into it. Finishing the last page saves the acceptance and redirects to the
 * logged-in area.
 */
using System;
using System.Web.UI;
using Telerik.Web.UI;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using ELDANOR;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using System.Data;
using static FenvoRo.Global_asax;
using AjaxControlToolkit;
using System.Drawing;
using System.DirectoryServices;
using ELDANOR.Common.SSO;
using System.Web;
using Graph.API;
using Microsoft.Graph;
using System.Xml;
using System.Threading.Tasks;
using UserManagement;
using System.IO;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Drawing.Imaging;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Dallefen.Common;
using Microsoft.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Net.Mail;
using ELDANOR.Common.SMS;
using System.IdentityModel.Tokens.Jwt;
using TimeTable;

namespace FenvoRo.WelcomeModule
{
    public partial class Default : ELDANOR.Common.UMSPage
    {
        /// <summary>
        /// One HttpClient shared by every instance of this page. It is used only for the Graph
        /// change-password POST in ChangePassWord.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Graph endpoint for the signed-in user's own password change. ChangePassWord posts to it
        /// with the bearer token typed into txtGraphToken.
        /// </summary>
        public static readonly Uri RequestUri = new Uri("https://graph.microsoft.com/v1.0/me/changePassword");
        /// <summary>
        /// Starts true on each request. Page_Load overwrites it from the website settings only for
        /// Azure AD sites on a first (non-postback) request.
        /// </summary>
        public bool UseUMSToChangePassword = true;
        /// <summary>
        /// Zero-based index of the first welcome page. It seeds Session["currentPage"] and is the
        /// reset value when the stored index is past the last row. DrawPaging declares a local with
        /// the same name that is one-based.
        /// </summary>
        const int CurrentPage = 0;
        /// <summary>
        /// Page_Load is attached to the Load event by hand here. Removing this line stops the whole
        /// page flow.
        /// </summary>
        public Default() : base(ignoreWebSiteMatch: true)
        {
            Load += new EventHandler(Page_Load);
        }
        /// <summary>
        /// These public fields are assigned only inside the !IsPostBack branch of Page_Load for
        /// Azure AD sites. On a postback they keep their defaults, except UseAzureAD, which is also
        /// cleared when UsePWDReset is true.
        /// </summary>
        public string _clientId;
        public string authority;
        public string redirectUri;
        public bool UseAzureAD;
        public bool UsePWDReset;

        /// <summary>
        /// Runs on every request. The first GET validates the user, picks the setting, styles the
        /// page and renders the current step. Postbacks skip to the reset-mode check and the paging
        /// label.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            // The session user can be null if the session expired. Only the first GET checks for
            // that, so postback handlers assume it is present.
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (!this.IsPostBack)
            {
                if (UserVariablesObject == null)
                {
                    // Stores the requested path in Session["FromHTTP"] before the transfer to the
                    // login page. The return stops the rest of the method if control comes back.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // The stored path is cleared once a logged-in user reaches this page.
                Session["FromHTTP"] = "";
                // Without the welcome license the user skips the module and goes to the logged-in
                // start page.
                if (!WebSiteSettings[UserVariablesObject.WebSiteID].WelcomeLicense)
                {
                    // Redirect with endResponse false plus CompleteRequest ends the pipeline
                    // without aborting the thread. The return is still needed because this method
                    // would otherwise keep running.
                    Response.Redirect("../LoggedIn/default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }


                // An id in the query string selects a different welcome setting than the one
                // already in the session.
                if (!string.IsNullOrWhiteSpace(Request.QueryString["id"]))
                {
                    // Users who are neither WelcomeAdmin nor GlobalAdmin may only open a setting
                    // they already accepted or the site's default one.
                    if (!UserVariablesObject.WelcomeAdmin & !UserVariablesObject.GlobalAdmin)
                    {
                        // For example, with site default 5 and accepted IDs [2, 3], id=3 or id=5
                        // is allowed and id=7 redirects. A non-numeric id makes Convert.ToInt32
                        // throw a FormatException.
                        if (UserVariablesObject.WelcomeAccepted_IDs.Contains(Convert.ToInt32(Request.QueryString["id"])) || WebSiteSettings[UserVariablesObject.WebSiteID].WelcomeSettings_ID == Convert.ToInt32(Request.QueryString["id"]))
                        {
                            UserVariablesObject.WelcomeSettings_ID = Convert.ToInt32(Request.QueryString["id"]);
                        }
                        else
                        {
                            Response.Redirect("../LoggedIn/default.aspx", false);
                            Context.ApplicationInstance.CompleteRequest();
                            return;
                            //Hacking attempt tryed to change welcomesettingsID
                        }
                    }
                    else
                    {
                        // Admins may open any setting id.
                        UserVariablesObject.WelcomeSettings_ID = Convert.ToInt32(Request.QueryString["id"]);
                    }
                }

                // The site logo replaces the default image only when a file name is configured.
                if (!string.IsNullOrWhiteSpace(WebSiteSettings[UserVariablesObject.WebSiteID].LogoFileName))
                {
                    SchoolLogo.ImageUrl = WebSiteSettings[UserVariablesObject.WebSiteID].LogoFileName;
                }

                // When no style row matches, CSS and BackgroundImage stay empty strings. The href
                // then becomes "Styles/" and the image URL becomes "Images/".
                WelcomeStyles SelectedStyle = GetSelectedStyleSetting();
                if (SelectedStyle != null)
                {
                    // Every content panel gets the same background image so that switching pages
                    // does not change the backdrop.
                    SelectedCSS.Attributes.Add("href", "Styles/" + SelectedStyle.CSS);
                    CustomContent.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    UpdateInfo.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    smsSubscriptions.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    ITRules.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    changeOwnPassword.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    updatePhoto.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                    updatePhoto.Style.Add("background-image", "url('Images/" + SelectedStyle.BackgroundImage + "')");
                }

                // When the setting has no pages, GenerateDataset issues a redirect and leaves
                // Session["myDS"] unchanged. That is why the null check below can still fire in
                // the same request.
                GenerateDataset();

                // Without a DataSet nothing can be rendered, so a localized error is shown and the
                // method stops before paging.
                if (Session["myDS"] == null)
                {
                    switch (UserVariablesObject.LanguageID)
                    {
                        case LanguageTypes.Danish:
                            ShowError(title: "Fejl", headline: "Der skete en fejl", shortMessage: "Kunne ikke oprette dataset", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                            break;
                        case LanguageTypes.German:
                            ShowError(title: "Fehler", headline: "Ein Fehler ist passiert", shortMessage: "Datensatz konnte nicht erstellt werden", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                            break;
                        case LanguageTypes.English:
                        case LanguageTypes.OldEnglish:
                        default:
                            ShowError(title: "Error", headline: "Error", shortMessage: "Could not create dataset", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                            break;
                    }
                    return;
                }

                DataSet ds = (DataSet)Session["myDS"];
                // PageCount is the last zero-based row index, not the number of rows: 3 page rows
                // give 2. The Next and Back handlers compare currentPage against this value.
                int PageCount = ds.Tables[0].Rows.Count - 1;
                Session["PageCount"] = PageCount;

                // currentPage is only seeded when missing, so a reload returns to the page the
                // user was on.
                if (Session["currentPage"] == null)
                {
                    Session["currentPage"] = CurrentPage;
                }

                // Sets the headline and slogan, then renders the current page. This must run after
                // the DataSet and currentPage exist.
                await ChangePageLanguage();

                // Only Azure AD sites load Graph client details. The other login sources change
                // passwords through AD_WEB in ChangePassWord.
                if (WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == LoginFrom.AzureAD)
                {
                    UseUMSToChangePassword = WebSiteSettings[UserVariablesObject.WebSiteID].UseUMSToChangePassword;
                    if (UseUMSToChangePassword)
                    {
                        // An empty result means no Graph connection is known for this user. A
                        // localized error is shown and UseAzureAD stays false.
                        List<Office365UserInfo> creds = await GetGraphClientsForUsers(new List<string> { UserVariablesObject.UserName });
                        if (creds.Count == 0)
                        {
                            switch (UserVariablesObject.LanguageID)
                            {
                                case LanguageTypes.Danish:
                                    ShowError(title: "Fejl", headline: "Der skete en fejl", shortMessage: "Kunne ikke finde Azure information", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                                    break;
                                case LanguageTypes.German:
                                    ShowError(title: "Fehler", headline: "Ein Fehler ist passiert", shortMessage: "Azure information wurde nicht gefunden", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                                    break;
                                case LanguageTypes.English:
                                case LanguageTypes.OldEnglish:
                                default:
                                    ShowError(title: "Error", headline: "Error", shortMessage: "Could not find Azure information", fullMessage: "", showFullError: false, key: "error", shouldUpdate: false);
                                    break;
                            }
                        }
                        else
                        {
                            UseAzureAD = true;
                            // First throws InvalidOperationException when no returned entry has
                            // the user's name. Null names on either side compare as empty strings.
                            Office365UserInfo oui = creds.First(x => (x.UserName ?? "") == (UserVariablesObject.UserName ?? ""));
                            _clientId = oui.GraphClient.connection.ClientId;
                            // The authority is built from the connection's tenant id, and the
                            // redirect URI is the current host over https.
                            authority = "https://login.microsoftonline.com/" + oui.GraphClient.connection.TenantId;
                            redirectUri = "https://" + Request.ServerVariables["HTTP_HOST"];
                            // The OK button starts disabled on this path.
                            // ChangePassword_OKButton_Click enables it again after each attempt.
                            ChangePassword_OKButton.Enabled = false;
                        }
                    }
                }
            }
            // Evaluated on every request, postbacks included. Self and SelfService users reset
            // their password without the old one, so the old-password section is hidden and the
            // Azure AD change flow is turned off.
            UsePWDReset = UserVariablesObject.LoginProvider == LoginProvider.Self || UserVariablesObject.LoginProvider == LoginProvider.SelfService;
            if (UsePWDReset)
            {
                OldPasswordSection.Visible = false;
                UseAzureAD = false;
            }
            // DrawPaging also shows or hides the Back button and sets the Next tooltip, so it runs
            // on every request.
            lblPaging.Text = DrawPaging();
        }
        /// <summary>
        /// Shared by Page_Load and ChangeLanguage. The headlines come from WelcomeSettings and the
        /// body comes from the current page row.
        /// </summary>
        private async Task ChangePageLanguage()
        {
            ChangeHeadlines();
            await RenderPages();
        }
        /// <summary>
        /// Loads the pages linked to the session's WelcomeSettings_ID, ordered by OrderNumber. Row
        /// position in Tables[0] is the page index used by currentPage, RenderPages and
        /// LoadCustomContent.
        /// </summary>
        private void GenerateDataset()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            DataSet ds = new DataSet();

            using (SqlConnection MainConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // The setting id is an int, so only digits reach the SQL text. Because the WHERE
                // clause filters on the joined table, pages not linked to this setting are dropped
                // as they would be by an inner join.
                SqlCommand queryShowSettings = new SqlCommand(string.Format(@"
SELECT WelcomePages.ID, WelcomePages.HTML_DK, WelcomePages.HTML_US, WelcomePages.HTML_DE, WelcomePages.PageType
FROM WelcomePages
Left Join WelcomeSettingsPages On WelcomePages.ID = WelcomeSettingsPages.WelcomePages_ID
WHERE
WelcomeSettingsPages.WelcomeSettings_ID = {0}
Order by OrderNumber asc
", UserVariablesObject.WelcomeSettings_ID), MainConnection);

                SqlDataAdapter daSettings = new SqlDataAdapter(queryShowSettings);
                // Fill puts the result into Tables[0], the only table the rest of the page reads.
                daSettings.Fill(ds);
            }

            //No Pages Redirect to welcome screen
            if (ds.Tables[0].Rows.Count == 0)
            {
                // A setting with no pages counts as accepted. SaveWelcomeAccepted is called only
                // when the id is not in the list yet, so the stored list gets no duplicate.
                if (!UserVariablesObject.WelcomeAccepted_IDs.Contains(UserVariablesObject.WelcomeSettings_ID))
                {
                    SaveWelcomeAccepted();
                }
                Response.Redirect("../LoggedIn/default.aspx", false);
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // Stored only when at least one page exists. Every later handler reads the pages from
            // here rather than querying again.
            Session["myDS"] = ds;
        }
        /// <summary>
        /// pageID is a row index into Session["myDS"], not a WelcomePages.ID. All three language
        /// versions are decoded and merged with the user's variables, and one of them is returned.
        /// </summary>
        public async Task<string> LoadCustomContent(int pageID)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            DataSet ds = (DataSet)Session["myDS"];

            string[] usernames = { UserVariablesObject.UserName };
            // With reverse true, "/{" and "/}" become "<" and ">", then "<br />" and "<br>" become
            // CRLF. For example, "/{b/}Hi/{br /}there" becomes "<b>Hi<br />there" and then
            // "<b>Hi\r\nthere".
            string htmlDK = ReplaceStuff(Convert.ToString(ds.Tables[0].Rows[pageID]["HTML_DK"]), true);
            string htmlENG = ReplaceStuff(Convert.ToString(ds.Tables[0].Rows[pageID]["HTML_US"]), true);
            string htmlDE = ReplaceStuff(Convert.ToString(ds.Tables[0].Rows[pageID]["HTML_DE"]), true);
            // The single-element usernames array limits the merge to this user. With
            // ReturnLetterIfUserNotFound true, the text is returned even when the user lookup
            // finds nothing.
            string LoadWelcomeDK = await userManagement.ReplaceVariablesTags(htmlDK, usernames, "", "", false, false, false, false, "gbkspi", ELDANOR.Common.SortOrder.DepartmentTitlePrimaryofficeName, 0,
                new UserManagement.UserManagement.MergeLetterOptions
                {
                    ReturnLetterIfUserNotFound = true
                });
            string LoadWelcomeENG = await userManagement.ReplaceVariablesTags(htmlENG, usernames, "", "", false, false, false, false, "gbkspi", ELDANOR.Common.SortOrder.DepartmentTitlePrimaryofficeName, 0,
                new UserManagement.UserManagement.MergeLetterOptions
                {
                    ReturnLetterIfUserNotFound = true
                });
            string LoadWelcomeDE = await userManagement.ReplaceVariablesTags(htmlDE, usernames, "", "", false, false, false, false, "gbkspi", ELDANOR.Common.SortOrder.DepartmentTitlePrimaryofficeName, 0,
                new UserManagement.UserManagement.MergeLetterOptions
                {
                    ReturnLetterIfUserNotFound = true
                });

            // Danish, English and German each pick their version. OldEnglish and any other
            // language fall through to the English text.
            if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
            {
                return LoadWelcomeDK;
            }
            if (UserVariablesObject.LanguageID == LanguageTypes.English)
            {
                return LoadWelcomeENG;
            }
            if (UserVariablesObject.LanguageID == LanguageTypes.German)
            {
                return LoadWelcomeDE;
            }
            return LoadWelcomeENG;
        }

        /// <summary>
        /// The forward direction (reverse false) doubles single quotes, encodes angle brackets as
        /// "/{" and "/}", and turns CRLF into "&lt;br /&gt;". The reverse direction skips the quote
        /// step, so doubled quotes are not undone.
        /// </summary>
        private string ReplaceStuff(string content, bool reverse = false)
        {
            if (!reverse)
            {
                content = replacePlings(content);
            }
            content = replaceCustomTags(content, reverse);
            content = ReplaceBreaks(content, reverse);
            return content;
        }

        private string replacePlings(string content)
        {
            // For example, "it's" becomes "it''s".
            string content2 = content.Replace("'", "''");
            return content2;
        }

        /// <summary>
        /// The forward direction turns "&lt;p&gt;" into "/{p/}". The reverse direction turns it
        /// back. Any literal "/{" already in the text is also converted on reverse.
        /// </summary>
        private string replaceCustomTags(string content, bool reverse = false)
        {
            string ReplaceOpenTag;
            if (!reverse)
            {
                ReplaceOpenTag = content.Replace("<", "/{");
                ReplaceOpenTag = ReplaceOpenTag.Replace(">", "/}");
            }
            else
            {
                ReplaceOpenTag = content.Replace("/{", "<");
                ReplaceOpenTag = ReplaceOpenTag.Replace("/}", ">");
            }

            return ReplaceOpenTag;
        }
        /// <summary>
        /// The reverse direction maps both "&lt;br /&gt;" and "&lt;br&gt;" to CRLF. The forward
        /// direction writes only "&lt;br /&gt;". A bare "\n" without "\r" is left as it is in both
        /// directions.
        /// </summary>
        private string ReplaceBreaks(string content, bool reverse = false)
        {
            string ReplaceOpenTag;
            if (reverse)
            {
                ReplaceOpenTag = content.Replace("<br />", "\r\n");
                ReplaceOpenTag = ReplaceOpenTag.Replace("<br>", "\r\n");
            }
            else
            {
                ReplaceOpenTag = content.Replace("\r\n", "<br />");
            }
            return ReplaceOpenTag;
        }
        /// <summary>
        /// Builds the page list one number per line and brackets the current page. Both session
        /// values are zero-based and are shifted to one-based here. For example, PageCount 2 and
        /// currentPage 1 give "1", "[2]", "3". A missing session value converts to 0.
        /// </summary>
        public string DrawPaging()
        {
            StringBuilder sb = new StringBuilder();

            int CurrentPage = Convert.ToInt32(Session["currentPage"]) + 1;
            int PageCount = Convert.ToInt32(Session["PageCount"]) + 1;

            for (int i = 1; i <= PageCount; i++)
            {
                if (i == CurrentPage)
                {
                    sb.AppendLine("[" + i.ToString() + "]");
                }
                else
                {
                    sb.AppendLine(i.ToString());
                }
            }

            //hide or show previous
            if (CurrentPage == 1)
            {
                // There is no previous page on the first page, so Back is hidden.
                radImageButtonBack.Visible = false;
            }
            else
            {
                radImageButtonBack.Visible = true;
                // These tooltips are fixed strings assigned here and do not go through
                // GetTranslationText.
                radImageButtonBack.ToolTip = "Tryk for at gå til forrige side";
            }

            // On the last page Next finishes the module instead of advancing, so its tooltip
            // changes.
            if (CurrentPage == PageCount)
            {
                radImageButtonNext.ToolTip = "Tryk for afslutte";
            }
            else
            {
                radImageButtonNext.ToolTip = "Tryk for at gå til næste side";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Advances one page, or finishes the module when the current page is the last one. Lost
        /// session values send the user to the logged-in start page instead of throwing.
        /// </summary>
        protected async void radImageButtonNext_Click(object sender, EventArgs e)
        {
            if (Session["currentPage"] == null || Session["PageCount"] == null)
            {
                Response.Redirect("../LoggedIn/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // With PageCount 2 (three pages) and currentPage 2, 3 > 2 means finish. The (int)
            // casts require both values to be stored as boxed ints, which is how this page stores
            // them.
            if ((int)Session["currentPage"] + 1 > (int)Session["PageCount"])
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                // Removing the DataSet and count makes the next visit rebuild them from the
                // database.
                Session.Remove("myDS");
                Session.Remove("PageCount");
                Session.Remove("CurrentPage");

                // The Contains check keeps the same setting id from being saved twice.
                if (!UserVariablesObject.WelcomeAccepted_IDs.Contains(UserVariablesObject.WelcomeSettings_ID))
                {
                    SaveWelcomeAccepted();
                }

                Response.Redirect("../LoggedIn/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // Only the index changes here. DrawPaging and RenderPages read it back from the
            // session.
            Session["currentPage"] = (int)Session["currentPage"] + 1;
            lblPaging.Text = DrawPaging();
            await RenderPages();
        }

        /// <summary>
        /// Adds the current setting to the user's accepted list and writes the whole list to
        /// ActivitiesSMSPhoneNumbers. Setting id 0 is ignored.
        /// </summary>
        private void SaveWelcomeAccepted()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject.WelcomeSettings_ID == 0)
            {
                return;
            }

            UserVariablesObject.WelcomeAccepted = true;
            // The in-memory list is updated first, so the rest of the session sees the acceptance
            // even before the database write.
            UserVariablesObject.WelcomeAccepted_IDs.Add(UserVariablesObject.WelcomeSettings_ID);
            UserVariablesObject.WelcomeAccepted_IDs.Sort();


            // Builds one line per distinct id with a trailing CRLF. For example, [1, 3, 5] gives
            // "1\r\n3\r\n5\r\n". The list is never empty here because an id was just added.
            string AcceptedString = UserVariablesObject.WelcomeAccepted_IDs.Distinct().Cast<int>().Aggregate("", (current, item) => current + (item.ToString() + "\r\n"));
            // Drops the trailing CRLF, so "1\r\n3\r\n5\r\n" becomes "1\r\n3\r\n5".
            AcceptedString = AcceptedString.Substring(0, AcceptedString.Length - 2);

            // Updates the user's row and inserts one only when the update touched no rows. A user
            // without an existing row still gets the list saved.
            var createquery =
                @"
UPDATE ActivitiesSMSPhoneNumbers SET WelcomeAccepted_IDs = @IDs WHERE UserName = @UserName

IF @@ROWCOUNT = 0
    INSERT INTO ActivitiesSMSPhoneNumbers (UserName, WelcomeAccepted_IDs)
    VALUES (@UserName, @IDs)
";
            using (SqlConnection MainConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand(createquery, MainConnection);
                cmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                cmd.Parameters.AddWithValue("IDs", AcceptedString);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Moves one page back. From the first page it wraps to the last page, so with PageCount 2
        /// an index of 0 becomes 2.
        /// </summary>
        protected async void radImageButtonBack_Click(object sender, EventArgs e)
        {
            if (Session["currentPage"] == null || Session["PageCount"] == null)
            {
                Response.Redirect("../LoggedIn/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            //Decrease page or loop around
            if ((int)Session["currentPage"] - 1 < 0)
            {
                Session["currentPage"] = Session["PageCount"];
            }
            else
            {
                Session["currentPage"] = (int)Session["currentPage"] - 1;
            }

            lblPaging.Text = DrawPaging();

            // Next is enabled again because the password and IT-rule pages can leave it disabled.
            radImageButtonNext.Enabled = true;
            await RenderPages();
        }

        /// <summary>
        /// Shows exactly one panel for each known PageType and loads that panel's data. The index
        /// is checked against the row count first so that a shorter DataSet cannot cause an
        /// out-of-range row access.
        /// </summary>
        private async Task RenderPages()
        {
            DataSet ds = (DataSet)Session["myDS"];

            // For example, with 2 rows and a stored index of 4, the index resets to 0.
            if (ds.Tables[0].Rows.Count <= Convert.ToInt32(Session["currentPage"]))
            {
                Session["currentPage"] = CurrentPage;
            }

            // The column value is unboxed straight to WelcomePagesTypes, so its stored type must
            // match the enum's underlying type or an InvalidCastException follows.
            WelcomePagesTypes PageTypes = (WelcomePagesTypes)ds.Tables[0].Rows[Convert.ToInt32(Session["currentPage"])]["PageType"];

            switch (PageTypes)
            {
                case WelcomePagesTypes.Custom:
                    ITRules.Visible = false;
                    UpdateInfo.Visible = false;
                    CustomContent.Visible = true;
                    smsSubscriptions.Visible = false;
                    changeOwnPassword.Visible = false;
                    updatePhoto.Visible = false;
                    // Custom pages show the row's merged HTML in the user's language.
                    lblCustomContent.Text = await LoadCustomContent(Convert.ToInt32(Session["currentPage"]));
                    break;
                case WelcomePagesTypes.SMS:
                    ITRules.Visible = false;
                    UpdateInfo.Visible = false;
                    CustomContent.Visible = false;
                    smsSubscriptions.Visible = true;
                    changeOwnPassword.Visible = false;
                    updatePhoto.Visible = false;
                    // Labels are set first, then section visibility, then the current number and
                    // the saved subscription choices.
                    ChangeLanguageSMSSubs();
                    SetupAccess();
                    await GetCurrentNumber();
                    GetCurrentSubscriptions();
                    break;
                case WelcomePagesTypes.UserInfo:
                    ITRules.Visible = false;
                    UpdateInfo.Visible = true;
                    CustomContent.Visible = false;
                    smsSubscriptions.Visible = false;
                    changeOwnPassword.Visible = false;
                    updatePhoto.Visible = false;
                    // The stored values are loaded before the labels are translated.
                    await LoadUserInfo();
                    ChangeLanguageUserInfo();
                    break;
                case WelcomePagesTypes.ITRules:
                    ITRules.Visible = true;
                    UpdateInfo.Visible = false;
                    CustomContent.Visible = false;
                    smsSubscriptions.Visible = false;
                    changeOwnPassword.Visible = false;
                    updatePhoto.Visible = false;
                    ChangeLanguageItRules();
                    // showitrule_PreRender is async void and is not awaited. RenderPages continues
                    // as soon as it reaches its first incomplete await.
                    showitrule_PreRender();
                    break;
                case WelcomePagesTypes.ChangePassword:
                    ITRules.Visible = false;
                    UpdateInfo.Visible = false;
                    CustomContent.Visible = false;
                    smsSubscriptions.Visible = false;
                    changeOwnPassword.Visible = true;
                    updatePhoto.Visible = false;
                    // This can disable Next when the password must be changed at first logon.
                    await ChangePasswordLoad();
                    break;
                case WelcomePagesTypes.UpdatePhoto:
                    ITRules.Visible = false;
                    UpdateInfo.Visible = false;
                    CustomContent.Visible = false;
                    smsSubscriptions.Visible = false;
                    changeOwnPassword.Visible = false;
                    updatePhoto.Visible = true;
                    await LoadPhotoUpdateService();
                    // The photo page reuses the row's custom HTML as the guidelines text.
                    lblGuidelines.Text = await LoadCustomContent(Convert.ToInt32(Session["currentPage"]));
                    break;
                // Unknown page types change no panel visibility.
                default:
                    break;
            }
        }

        // Update UserInfo
        private void ChangeLanguageUserInfo()
        {
            // Only members of UserVariablesCore are read here.
            var vars = (UserVariablesCore)(UserVariables)Session["UserVariables"];

            lblNameHeader.Text = Global_asax.GetTranslationText("name");
            lblAdressHeader.Text = Global_asax.GetTranslationText("address");
            lblPrivateMailHeader.Text = Global_asax.GetTranslationText("private_email");
            lblPhoneNumberHeader.Text = Global_asax.GetTranslationText("home_phone");
            lblPrivateMobileNumberHeader.Text = Global_asax.GetTranslationText("private_mobile");
            // A setting of zero or more shows the mail-forwarding hint. A negative setting leaves
            // the label's visibility unchanged.
            if (vars.UserinfoMailSetting >= 0)
            {
                lblRedirectEmail.Visible = true;
            }

            // Danish and German get their own texts. English, OldEnglish and anything else get the
            // English texts.
            switch (vars.LanguageID)
            {
                case LanguageTypes.Danish:
                    lblUserInfoHeadline.Text = "Opdater dine informationer";
                    lblUserInfoHelpline.Text = "Vi har registreret følgende informationer om dig, ret dem og tryk videre!";
                    lblClaimWarning.Text = "Navn og adresse kan ikke ændres da dette hentes automatisk via skolens andre systemer.";
                    lblRedirectEmail.Text = "Videresendelse af mail til privat mail kan slåes til i Dine Oplysninger når du er færdig.";
                    break;
                case LanguageTypes.German:
                    lblUserInfoHeadline.Text = "Ihre Angaben aktualisieren";
                    lblUserInfoHelpline.Text = "Wir haben folgende Informationen aufgenommen. Bitte korrigieren und weiter drücken.";
                    lblClaimWarning.Text = "Name und Adresse können nicht geändert werden, da diese automatisch dem CPR-Register entnommen werden. ";
                    lblRedirectEmail.Text = "Das Weiterleiten von E-Mails an private E-Mails kann in Ihren Informationen aktiviert werden, wenn Sie fertig sind.";
                    break;
                case LanguageTypes.English:
                case LanguageTypes.OldEnglish:
                default:
                    lblUserInfoHeadline.Text = "Update your information";
                    lblUserInfoHelpline.Text = "We have registered the following information about you, correct them and continue!";
                    lblClaimWarning.Text = "Name and address can not be changed as this is automatically retrieved via the CPR registry.";
                    lblRedirectEmail.Text = "Forwarding mail to private mail can be found in Your Information when you are done.";
                    break;
            }

            chkDontAllowSms.Text = Global_asax.GetTranslationText("i_do_not_want_to_receive_sms_messages_from_the_school");
            lblDontAllowSmsSet.Text = Global_asax.GetTranslationText("i_do_not_want_to_receive_sms_messages_from_the_school");
            EditUserInfoButton.Text = Global_asax.GetTranslationText("save");
        }

        /// <summary>
        /// Fills the contact-details form from the user's stored info. Name and address are
        /// display-only labels, while mail and phone numbers go into editable fields.
        /// </summary>
        private async Task LoadUserInfo()
        {
            var address = "";

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            global::Dallefen.Common.UserInfo userInfo;
            using (var SQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                userInfo = new global::Dallefen.Common.UserInfo(SQLDBConnection, UserVariablesObject.UserName);
            }
            lblName.Text = userInfo.FirstName + " " + userInfo.LastName;
            // With Place set, the address reads "Adress<br />Place<br />Zip, City". Otherwise
            // Place is left out: "Main St 1", "", "8000", "Aarhus" gives "Main St 1<br />8000,
            // Aarhus".
            if (!String.IsNullOrEmpty(userInfo.Place) & !String.IsNullOrEmpty(userInfo.Place))
            {
                address = userInfo.Adress + "<br />" + userInfo.Place + "<br />" + userInfo.ZipCode + ", " + userInfo.City;
            }
            else if (String.IsNullOrEmpty(userInfo.Place))
            {
                address = userInfo.Adress + "<br />" + userInfo.ZipCode + ", " + userInfo.City;
            }
            lblUserAdress.Text = address;

            if (!String.IsNullOrEmpty(userInfo.PrivateMail))
            {
                txtPrivateMail.Text = userInfo.PrivateMail;
            }
            // Marks which number is used as the SMS mobile. A match with the private mobile checks
            // the private box. A match with the phone number checks the phone box, but only if it
            // differs from both work numbers. Comparisons ignore case.
            if (!string.IsNullOrWhiteSpace(userInfo.MobilePhone))
            {
                if (userInfo.MobilePhone.Equals(userInfo.PrivateMobilePhone, StringComparison.OrdinalIgnoreCase))
                {
                    chkPrivateMobileNumber.Checked = true;
                }
                else if (!userInfo.MobilePhone.Equals(userInfo.WorkMobilePhone, StringComparison.OrdinalIgnoreCase)
                    && !userInfo.MobilePhone.Equals(userInfo.WorkPhoneNumber, StringComparison.OrdinalIgnoreCase)
                    && userInfo.MobilePhone.Equals(userInfo.PhoneNumber, StringComparison.OrdinalIgnoreCase))
                {
                    chkPhoneNumber.Checked = true;
                }
            }
            txtPrivateMobileNumber.Text = userInfo.PrivateMobilePhone;
            lblPhoneNumber.Text = userInfo.PhoneNumber;
            txtPhoneNumber.Text = userInfo.PhoneNumber;

            // The opt-out label and checkbox are set only when the flag is true. Otherwise they
            // keep their markup defaults.
            if (userInfo.NeverReceiveSMS)
            {
                lblDontAllowSmsSet.Visible = true;
                chkDontAllowSms.Checked = userInfo.NeverReceiveSMS;
            }
        }

        /// <summary>
        /// Handles request to save changes in alternativ contact details.
        /// </summary>
        public async Task SaveInfo(string infoType)
        {

            // Only infoType "userinfo" (any case) does anything. Other values open the connection
            // and return without saving.
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                if (infoType.ToLower() == "userinfo")
                {

                    string userMobilePhone = "";
                    // The mobile used for SMS comes from the checked box. The private mobile wins
                    // if both are checked, and an empty string means none.
                    if (chkPrivateMobileNumber.Checked)
                    {
                        userMobilePhone = txtPrivateMobileNumber.Text;
                    }
                    else if (chkPhoneNumber.Checked)
                    {
                        userMobilePhone = txtPhoneNumber.Text;
                    }
                    else
                    {
                        userMobilePhone = "";
                    }

                    // validateInfo carries only the form values. VerifyUserInfo returns the object
                    // that is saved, or throws.
                    global::Dallefen.Common.UserInfo validateInfo = new global::Dallefen.Common.UserInfo
                    {
                        MobilePhone = userMobilePhone,
                        PrivateMobilePhone = txtPrivateMobileNumber.Text,
                        PrivateMail = txtPrivateMail.Text,
                    };
                    global::Dallefen.Common.UserInfo userInfo = new global::Dallefen.Common.UserInfo();
                    try
                    {
                        // Any exception from validation shows its message in WarningPopup and
                        // stops the save, so nothing is written for invalid input.
                        userInfo = VerifyUserInfo(LocalSQLDBConnection, UserVariablesObject.UserName, validateInfo, UserVariablesObject);
                    }
                    catch (ELDANOR.UMSException ex)
                    {
                        if (ex.ExceptionCode == UMSExceptionCode.PrivateMobileNotAllowed)
                        {
                            WarningHeaderLbl.Text = ex.Message;
                            // Registers a client script that shows the popup once after the page
                            // loads and then unhooks itself, so a later partial postback does not
                            // reopen it.
                            string show = "function f(){$find(\"" + WarningPopup.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", show, true);
                            return;
                        }

                        if (ex.ExceptionCode == UMSExceptionCode.PrivateNumberNotAllowed)
                        {
                            WarningHeaderLbl.Text = ex.Message;
                            string show = "function f(){$find(\"" + WarningPopup.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", show, true);
                            return;
                        }

                        WarningHeaderLbl.Text = ex.Message;
                        string showWarning = "function f(){$find(\"" + WarningPopup.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", showWarning, true);
                        return;
                    }
                    catch (Exception ex)
                    {
                        WarningHeaderLbl.Text = ex.Message;
                        string show = "function f(){$find(\"" + WarningPopup.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", show, true);
                        return;
                    }

                    // The identity and preference fields are set from the session and the form
                    // after validation, so VerifyUserInfo does not decide them.
                    userInfo.Username = UserVariablesObject.UserName;
                    userInfo.Domain = UserVariablesObject.Domain;
                    userInfo.NeverReceiveSMS = chkDontAllowSms.Checked;
                    userInfo.LanguageID = UserVariablesObject.LanguageID;
                    // UserType "employee" maps to Employee. Any other value, including null, maps
                    // to Student.
                    userInfo.UserType = UserVariablesObject.UserType == "employee" ? UserTypes.Employee : UserTypes.Student;

                    // Reads the currently stored mobile so that the new value can be compared with
                    // it. A missing record counts as an empty number.
                    var data = await GetPhoneNumbers(new List<string>(1) { UserVariablesObject.UserName });
                    var oldData = data.FirstOrDefault();
                    string oldMobilePhone = (oldData != null ? oldData.MobilePhone : null) ?? "";

                    // An unchanged mobile is passed as null. The confirmation check below then
                    // finds no number, so no SMS is sent for an unchanged number.
                    if (oldMobilePhone == userInfo.MobilePhone)
                    {
                        userInfo.MobilePhone = null;
                    }

                    // The site's export license flag is passed along with the save.
                    await userInfo.SaveInfo(userInfo, LocalSQLDBConnection, WebSiteSettings[UserVariablesObject.WebSiteID].ExportUserInfoToAdminSystemLicense);

                    // send confirmation sms
                    if (!string.IsNullOrWhiteSpace(userInfo.MobilePhone) && oldMobilePhone != userInfo.MobilePhone && !chkDontAllowSms.Checked)
                    {
                        // The US text is the default. Only Danish switches to the DK text, so
                        // German users get the US text.
                        string message = WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageUS;
                        if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                        {
                            message = WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageDK;
                        }

                        var sms = new ELDANOR.Common.SMS.SMS
                        {
                            SendToPhone = userInfo.MobilePhone,
                            Message = message,
                            ModemType = SMSSettings.ModemType,
                            SendToUserName = UserVariablesObject.UserName,
                            SendToDomain = UserVariablesObject.Domain,
                            SendFromUserName = UserVariablesObject.UserName,
                            SendFromDomain = UserVariablesObject.Domain,
                            WhenSubmitted = DateTime.Now,
                            AllowAnswerBack = false,
                            Confidential = false,
                            EntryType = EntryTypes.Global,
                            UMSWebGeneralSettings_ID = WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                        };

                        try
                        {
                            // On success the SMS is logged as Delivered with the send time.
                            string SMS_ID = await Global_asax.SMS.SendSMS2User(SMSSettings, sms);
                            sms.SMS_ID = SMS_ID;
                            sms.Status = SMSStatus.Delivered;

                            sms.WhenSent = DateTime.Now;
                            await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                        }
                        catch (ELDANOR.UMSException ex)
                        {
                            // UnknownCarrier and every other code except NumberNotAllowed are
                            // logged as Failed. NumberNotAllowed writes no log entry.
                            if (ex.ExceptionCode == UMSExceptionCode.UnknownCarrier)
                            {
                                sms.Status = SMSStatus.Failed;
                                await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                            }
                            else if (ex.ExceptionCode != UMSExceptionCode.NumberNotAllowed)
                            {
                                sms.Status = SMSStatus.Failed;
                                await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                            }
                        }
                        catch (Exception)
                        {
                            sms.Status = SMSStatus.Failed;
                            await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                        }
                    }
                }
            }
        }

        public bool CheckValidEmail(string strIn)
        {
            try
            {
                // Return true if strIn is in valid e-mail format.
                return Regex.IsMatch(strIn,
                       @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                       @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The button always saves the contact-details form.
        /// </summary>
        protected async void EditUserInfoButton_Click(object sender, EventArgs e)
        {
            await SaveInfo("userinfo");
        }
        // End User Info

        // Update SMS subscriptions
        private void GetCurrentSubscriptions()
        {
            // Loads the user's SMS subscription row into the checkboxes. When no row exists, a
            // default row with the user's name and language is inserted and the checkboxes keep
            // their current state. Only the first row is read.
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                SqlCommand CommandPhoneNumbers = new SqlCommand("Select * from ActivitiesSMSPhoneNumbers where UserName = @UserName", LocalSQLDBConnection);
                CommandPhoneNumbers.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                SqlDataReader reader = CommandPhoneNumbers.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();

                    NewsCheckBox.Checked = Convert.ToBoolean(reader["SubNews"]);
                    TimeTableCheckBox.Checked = Convert.ToBoolean(reader["SubTimeTable"]);
                    TimetableChangesCheckBox.Checked = Convert.ToBoolean(reader["SubTimeTableChanges"]);
                    GradesCheckBox.Checked = Convert.ToBoolean(reader["SubGrades"]);
                    // The stored hours value is applied as-is and has to be one of the dropdown's
                    // item values.
                    SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue = Convert.ToString(reader["SubTimeTableHoursbefore"]);

                    reader.Close();
                }
                else
                {
                    reader.Close();
                    // Creating the row here lets the UPDATE in SMSSubcriptionUpdateButton_Click
                    // find it later.
                    SqlCommand InsertCommand = new SqlCommand("insert into ActivitiesSMSPhoneNumbers (UserName, language) values (@UserName, @Language)", LocalSQLDBConnection);
                    InsertCommand.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                    InsertCommand.Parameters.AddWithValue("Language", (int)UserVariablesObject.LanguageID);
                    InsertCommand.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Puts the user's SMS number, or an empty string, into CurrentSMSNumber.
        /// SMSSubcriptionUpdateButton_Click and SendConfirmationSMS later read the number from that
        /// label.
        /// </summary>
        private async Task GetCurrentNumber()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string queryResult = await userManagement.GetPhoneNumber(UserVariablesObject.UserName);

            if (!string.IsNullOrEmpty(queryResult))
            {
                CurrentSMSNumber.Text = queryResult;
            }
            else
            {
                CurrentSMSNumber.Text = "";
            }
        }
        /// <summary>
        /// Only ever makes sections visible and never hides them. News depends only on the user
        /// flag. Timetable sections also need SMSSubscriptionLicense, and grades need
        /// GradesLicense.
        /// </summary>
        private void SetupAccess()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject.Subscription_ShowNews)
            {
                SMSNewsSection.Visible = true;
            }

            if (WebSiteSettings[UserVariablesObject.WebSiteID].SMSSubscriptionLicense)
            {
                if (UserVariablesObject.Subscription_ShowTimeTable)
                {
                    SMSSkemaSectionSpacer.Visible = true;
                    SMSSkemaSection.Visible = true;
                    SMSSkemaHoursSection.Visible = true;
                }

                if (UserVariablesObject.Subscription_ShowTimeTableChanges)
                {
                    SMSSkemaChangesSectionSpacer.Visible = true;
                    SMSSkemaChangesSection.Visible = true;
                }
            }

            if (WebSiteSettings[UserVariablesObject.WebSiteID].GradesLicense)
            {
                if (UserVariablesObject.Subscription_ShowGrades)
                {
                    SMSGradesSection.Visible = true;
                    SMSGradesSectionSpacer.Visible = true;
                }
            }
        }
        /// <summary>
        /// All texts come from the translation table for the current language.
        /// </summary>
        private void ChangeLanguageSMSSubs()
        {
            SMSSubcriptionPopupHeaderLbl.Text = GetTranslationText("sms_subscription");
            SMSSubcriptionPopupHelpLbl.Text = GetTranslationText("select_the_services_you_wish_to_subscribe_to");

            SMSNewsSubscriptionHeader.Text = GetTranslationText("news");
            SMSNewsSubscriptionHeaderInfo.Text = GetTranslationText("subscribe_to_receive_general_news_from_the_school");

            SMSSkemaupSubscriptionHeader.Text = GetTranslationText("sms_timetable");
            SMSSkemaupSubscriptionInfo.Text = GetTranslationText("subscribe_to_this_service_if_you_want_to_receive_an_sms_containing_the_lessons_for_today_x_hours_before_the_first_lesson_starts_please_note_that_there_is_no_guarantee_for_delivery_of_sms_messages_and_that_the_service_is_intended_as_a_supplement_to_the_e");

            SMSSkemaChangesHeader.Text = GetTranslationText("timetable_changes");
            SMSSkemaChangesHeaderInfo.Text = GetTranslationText("subscribe_to_receive_an_sms_when_changes_occur_in_todays_timetable");

            SMSGradesHeader.Text = GetTranslationText("sms_grades");
            SMSGradesHeaderInfo.Text = GetTranslationText("subscribe_to_receive_recently_released_grades");

            CurrentNumberText.Text = GetTranslationText("number_used");
        }
        /// <summary>
        /// Saves the subscription choices and sends a confirmation SMS that lists the chosen
        /// services, or a removal message when none are chosen. A missing session user or language
        /// template sends the user to the login page.
        /// </summary>
        protected async void SMSSubcriptionUpdateButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // The per-language SMS templates supply both the add and the remove message used
            // below.
            SMS_Global_Strings GlobalStrings = SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID);

            if (GlobalStrings == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            //Update User settings
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Only updates an existing row. GetCurrentSubscriptions creates the row when the
                // SMS page is shown, so this handler relies on that page having been rendered
                // first.
                SqlCommand UpdateActivitiesSMSPhoneNumbers = new SqlCommand(@"
Update ActivitiesSMSPhoneNumbers Set SubNews = @SubNews, SubTimeTable = @SubTimeTable
, SubTimeTableChanges = @SubTimeTableChanges, SubGrades = @SubGrades, SubTimeTableHoursbefore = @SubTimeTableHoursbefore
, Language = @Language
Where
(UserName = @UserName)
", LocalSQLDBConnection);

                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("SubNews", NewsCheckBox.Checked);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("SubTimeTable", TimeTableCheckBox.Checked);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("SubTimeTableChanges", TimetableChangesCheckBox.Checked);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("SubGrades", GradesCheckBox.Checked);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("SubTimeTableHoursbefore", SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("Language", UserVariablesObject.LanguageID);
                UpdateActivitiesSMSPhoneNumbers.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                UpdateActivitiesSMSPhoneNumbers.ExecuteNonQuery();
            }

            // The choices are saved either way. Without a number only a warning is logged and no
            // SMS is attempted.
            if (string.IsNullOrWhiteSpace(CurrentSMSNumber.Text))
            {
                objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ") Error no number registered for username = " + UserVariablesObject.UserName, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }

            bool ActiveSubscriptions = false;
            // The template holds placeholders such as "<General News>". Each one is replaced with
            // its service text when checked, or removed when unchecked.
            string MessageStart = await GenerateGlobalSMS(GlobalStrings.AddSubscription, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");
            string GeneralNews = GetTranslationText("general_news_from_the_school");
            // For example, a dropdown value of "2" gives the timetable text, then 2, then the
            // hours text, joined by spaces.
            string Timetable = GetTranslationText("todays_timetable") + " " + SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue + " " + GetTranslationText("hours_before_first_lesson");
            string TimetableChange = GetTranslationText("timetable_changes");
            string Grades = GetTranslationText("new_grades");

            if (NewsCheckBox.Checked)
            {
                MessageStart = MessageStart.Replace("<General News>", GeneralNews);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageStart = MessageStart.Replace("<General News>", "");
            }
            if (TimeTableCheckBox.Checked)
            {
                MessageStart = MessageStart.Replace("<Timetable>", Timetable);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageStart = MessageStart.Replace("<Timetable>", "");
            }
            if (TimetableChangesCheckBox.Checked)
            {
                MessageStart = MessageStart.Replace("<Timetable changes>", TimetableChange);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageStart = MessageStart.Replace("<Timetable changes>", "");
            }
            if (GradesCheckBox.Checked)
            {
                MessageStart = MessageStart.Replace("<New grades>", Grades);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageStart = MessageStart.Replace("<New grades>", "");
            }

            // With no service checked, the whole message is replaced by the removal template.
            if (!ActiveSubscriptions)
            {
                MessageStart = await GenerateGlobalSMS(SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).RemoveSubScription, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");
            }

            await SendConfirmationSMS(MessageStart);
        }
        /// <summary>
        /// Sends sMessage to the number shown in CurrentSMSNumber under a fixed sender name. Only
        /// failures are written to the SMS log and the event log here.
        /// </summary>
        private async Task SendConfirmationSMS(string sMessage)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // This text is used only in event-log entries when sending fails.
            string logFile = "Username = " + UserVariablesObject.UserName + "\r\nSender number : " + CurrentSMSNumber.Text + "\r\nDate : " + Convert.ToString(DateTime.Now) + "\r\nMessage : " + sMessage;
            ELDANOR.Common.SMS.SMS sms = new ELDANOR.Common.SMS.SMS
            {
                SendToPhone = CurrentSMSNumber.Text,
                Message = sMessage,
                ModemType = SMSSettings.ModemType,
                SendToUserName = UserVariablesObject.UserName,
                SendToDomain = UserVariablesObject.Domain,
                SendFromUserName = "SMS Abonnement",
                SendFromDomain = "SMS Abonnement",
                WhenSubmitted = DateTime.Now,
                AllowAnswerBack = false,
                Confidential = false,
                EntryType = EntryTypes.Global,
                UMSWebGeneralSettings_ID = WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
            };

            try
            {
                var SMS_ID = await Global_asax.SMS.SendSMS2User(SMSSettings, sms);
            }
            catch (ELDANOR.UMSException ex)
            {
                // UnknownCarrier is logged as BlackListed. Any other code except NumberNotAllowed
                // is logged as Failed, and NumberNotAllowed is ignored.
                if (ex.ExceptionCode == UMSExceptionCode.UnknownCarrier)
                {
                    objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ") Error sending SMS = \r\n" + logFile, System.Diagnostics.EventLogEntryType.Warning);
                    sms.Status = SMSStatus.BlackListed;
                    await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                    return;
                }

                if (ex.ExceptionCode != UMSExceptionCode.NumberNotAllowed)
                {
                    objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ") Error sending SMS = \r\n" + logFile, System.Diagnostics.EventLogEntryType.Warning);
                    sms.Status = SMSStatus.Failed;
                    await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
                    return;
                }
            }
            catch (Exception)
            {
                // Unexpected exceptions are logged as errors rather than warnings.
                objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ") Error sending SMS = \r\n" + logFile, System.Diagnostics.EventLogEntryType.Error);
                sms.Status = SMSStatus.Failed;
                await Global_asax.SMS.WriteSMS2Log(SMSSettings, sms);
            }
        }
        // End SMS subscription

        // ITRules
        private void ChangeLanguageItRules()
        {
            // Tooltips are plain text, so "<br>" in the translations is turned into CRLF.
            ITRuleHeaderLbl.Text = GetTranslationText("it_rule");
            AgreeButton.Text = GetTranslationText("agree");
            AgreeButton.ToolTip = GetTranslationText("accept_the_it_rules_shown").Replace("<br>", "\r\n");
            DisagreeButton.Text = GetTranslationText("disagree");
            DisagreeButton.ToolTip = GetTranslationText("reject_these_it_rules_please_note_that_this_action_could_result_in_restricted_access_to_the_school_systems").Replace("<br>", "\r\n");
        }
        /// <summary>
        /// Declining only flags the rule to be shown again. Nothing is stored in the database and
        /// Next stays as it was.
        /// </summary>
        protected void DisagreeButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            UserVariablesObject.ShowITRule = true;
        }
        /// <summary>
        /// Accepting looks up the rule in hfvITRule_ID (set by showitrule_PreRender) through the
        /// user's student template. When a row is found, ITRulesHistory is marked accepted. Either
        /// way the buttons are hidden and Next is enabled.
        /// </summary>
        protected void AgreeButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand CmdITRules = new SqlCommand(@"
SELECT ConfigurationTable.Number, ITRulesSettings.ADGroupName
FROM (Select Distinct STUDIENR, TemplateNumber From Students Where (Students.STUDIENR = @UserName)) As Students
Join ConfigurationTable ON Students.TemplateNumber = ConfigurationTable.Number
Join ITRulesSettings ON ConfigurationTable.ITRules_ID = ITRulesSettings.ID And ITRulesSettings.ID = @ITRule_ID
", LocalSQLDBConnection);
                CmdITRules.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                // The hidden field's string value is passed as the rule id parameter.
                CmdITRules.Parameters.AddWithValue("ITRule_ID", hfvITRule_ID.Value);

                SqlDataReader ReaderITRules = CmdITRules.ExecuteReader();
                if (ReaderITRules.HasRows)
                {
                    ReaderITRules.Read();
                    int TemplateNumber = Convert.ToInt32(ReaderITRules["number"]);
                    String Group = Convert.ToString(ReaderITRules["ADGroupName"]);
                    ReaderITRules.Close();
                    //Update ITRulesHistory

                    string Command = @"
UPDATE ITRulesHistory SET AcceptedRules = 'True'
WHERE
UserName = @UserName
AND Domain = @Domain
And ITRule_ID = @ITRule_ID

If @@ROWCOUNT = 0
    INSERT INTO ITRulesHistory (ITRule_ID, UserName, Domain, LogonTimesBeforeShowingRule, AcceptedRules) VALUES (@ITRule_ID, @UserName, @Domain, 1, 'True')
";

                    SqlCommand CmdITRulesHistory = new SqlCommand(Command, LocalSQLDBConnection);
                    CmdITRulesHistory.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                    CmdITRulesHistory.Parameters.AddWithValue("Domain", UserVariablesObject.Domain ?? "");
                    CmdITRulesHistory.Parameters.AddWithValue("ITRule_ID", hfvITRule_ID.Value);
                    CmdITRulesHistory.ExecuteNonQuery();
                }
                else
                {
                    ReaderITRules.Close();
                    // No template links this user to the rule. The rule is dismissed, but
                    // AcceptedITRule stays unchanged and no history row is written.
                    UserVariablesObject.ShowITRule = false;
                    AgreeButton.Visible = false;
                    DisagreeButton.Visible = false;
                    radImageButtonNext.Enabled = true;
                    return;
                }
            }

            // AcceptedITRule makes later renders of the IT-rules page show the accepted text
            // instead of the buttons.
            UserVariablesObject.ShowITRule = false;
            UserVariablesObject.AcceptedITRule = true;
            AgreeButton.Visible = false;
            DisagreeButton.Visible = false;
            radImageButtonNext.Enabled = true;
        }
        /// <summary>
        /// Checks whether the user belongs to groupName. With Join set and no membership found, it
        /// creates the group in the template's OU and adds the user. The method returns quietly
        /// when no domain account is configured for Domain.
        /// </summary>
        public void CheckGroupMembership(String groupName, String userName, String Domain, Boolean Join, int TemplateNumber)
        {
            if (String.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentException("Username can't be nothing");
            }

            // Domains are matched ignoring case.
            var domainAccount = domainAccounts.FirstOrDefault(x => (x.Domain.ToLower() ?? "") == (Domain.ToLower() ?? ""));
            if (domainAccount == null)
            {
                return;
            }

            DirectoryEntry ADentry = new DirectoryEntry("LDAP://" + Domain, domainAccount.Username, domainAccount.Password);

            bool found = false;
            string cnUser, ouGroup;

            List<String> Groups = AD_WEB.GetMemberOfGroups(userName, ADentry);

            cnUser = ("LDAP://" + Domain + "/CN=" + groupName).ToLower();
            foreach (string item in Groups)
            {
                if (item.ToLower().Contains(cnUser))
                {
                    found = true;
                    break;
                }
            }

            if (Join & !found) //Join Group if not a member
            {
                using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    SqlCommand CommandTemplate = new SqlCommand("select ADStringAddUser, SecurityGroupOUAddUser from ConfigurationTable where Number = " + TemplateNumber, LocalSQLDBConnection);
                    SqlDataReader ReaderTemplate = CommandTemplate.ExecuteReader();
                    ReaderTemplate.Read();
                    if (ReaderTemplate["SecurityGroupOUAddUser"].ToString() != "")
                    {
                        // For example, OU "Groups" and ADStringAddUser "DC=corp,DC=local" give
                        // "OU=Groups,DC=corp,DC=local". Without an OU, ADStringAddUser is used as
                        // it is.
                        ouGroup = "OU=" + ReaderTemplate["SecurityGroupOUAddUser"].ToString() + "," + ReaderTemplate["ADStringAddUser"].ToString();
                    }
                    else
                    {
                        ouGroup = Convert.ToString(ReaderTemplate["ADStringAddUser"]);
                    }
                    ReaderTemplate.Close();
                }
                AD_WEB.CreateSecurityGroupNoErrorHandling(groupName, groupName, ouGroup, "", ADentry); //Try to create the group. If it exists no changes are made
                AD_WEB.AddUser2GroupNoErrorHandling(groupName, userName, ADentry);
            }
        }

        /// <summary>
        /// Renders the IT-rules panel. When the rule is already accepted, it shows the accepted
        /// rule's HTML and hides the buttons. Otherwise it fetches the rule for the user, stores
        /// its id for AgreeButton_Click, sets the button texts, counts the showing in
        /// ITRulesHistory and shows the rule.
        /// </summary>
        private async void showitrule_PreRender()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject.AcceptedITRule)
            {
                // vis HTML ITRUle
                string GetValue;
                using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // Picks the merge-list HTML of rules this user has accepted.
                    SqlCommand CommandActivitiesWebMergeLists = new SqlCommand(@"
Select HTMLCodeDK, HTMLCode, ID 
From ActivitiesWebMergeLists
Where 
ID IN (
    select ITRulesSettings.ActivitiesWebMergeListsID
    From ITRulesHistory
    Join ITRulesSettings On (ITRulesHistory.ITRule_ID = ITRulesSettings.ID)
    Where
    (UserName = @UserName)
    And (AcceptedRules = 1)
)
", LocalSQLDBConnection);
                    CommandActivitiesWebMergeLists.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");

                    SqlDataReader ReaderActivitiesWebMergeLists = await CommandActivitiesWebMergeLists.ExecuteReaderAsync();
                    // Only the first returned row is used. With no row, the panel keeps whatever
                    // content it had.
                    ReaderActivitiesWebMergeLists.Read();
                    if (!ReaderActivitiesWebMergeLists.HasRows)
                    {
                        ReaderActivitiesWebMergeLists.Close();
                        return;
                    }
                    // Danish prefers the DK HTML and falls back to HTMLCode. Every other language
                    // prefers HTMLCode and falls back to the DK HTML.
                    switch (UserVariablesObject.LanguageID)
                    {
                        case LanguageTypes.Danish:
                            if (string.IsNullOrEmpty(ReaderActivitiesWebMergeLists["HTMLCodeDK"].ToString()))
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCode"]);
                            }
                            else
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCodeDK"]);
                            }
                            break;
                        case LanguageTypes.English:
                        case LanguageTypes.OldEnglish:
                            if (string.IsNullOrEmpty(ReaderActivitiesWebMergeLists["HTMLCode"].ToString()))
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCodeDK"]);
                            }
                            else
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCode"]);
                            }
                            break;
                        default:
                            if (string.IsNullOrEmpty(ReaderActivitiesWebMergeLists["HTMLCode"].ToString()))
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCodeDK"]);
                            }
                            else
                            {
                                GetValue = Convert.ToString(ReaderActivitiesWebMergeLists["HTMLCode"]);
                            }
                            break;
                    }
                    ReaderActivitiesWebMergeLists.Close();
                    AgreeButton.Visible = false;
                    DisagreeButton.Visible = false;
                }

                ITRuleHolder.InnerHtml = GetValue;
            }
            else
            {
                string GetValue;
                GetITRule GetITRuleForDomainUser = new GetITRule();

                XmlDocument ReturnXML = new XmlDocument();
                // The user is passed as "Domain\UserName" together with the numeric language id.
                ReturnXML.LoadXml(await GetITRuleForDomainUser.GetITRuleForDomainUser((int)UserVariablesObject.LanguageID, UserVariablesObject.Domain + "\\" + UserVariablesObject.UserName, false));
                //show rule to users
                GetValue = ReturnXML.GetElementsByTagName("ITRuleXML").Item(0).InnerText;

                // The "No rule" answer means there is nothing to show. The hidden field and
                // history are left unchanged.
                if (GetValue == "No rule")
                {
                    return;
                }
                if (ReturnXML.GetElementsByTagName("ID").Count == 0 || ReturnXML.GetElementsByTagName("ID").Item(0) == null)
                {
                    return;
                }
                // AgreeButton_Click reads this id on the next postback.
                hfvITRule_ID.Value = ReturnXML.GetElementsByTagName("ID").Item(0).InnerText;
                // Languages other than Danish and English leave lang empty.
                string lang = "";
                switch (UserVariablesObject.LanguageID)
                {
                    case LanguageTypes.Danish:
                        lang = "Danish";
                        break;
                    case LanguageTypes.English:
                    case LanguageTypes.OldEnglish:
                        lang = "English";
                        break;
                    default:
                        break;
                }
                if (ReturnXML.GetElementsByTagName("AcceptButtonText").Item(0) != null)
                {
                    XmlDocument AcceptButtonText = new XmlDocument();
                    // The element's text is itself an XML document and is parsed again to find the
                    // per-language button text.
                    AcceptButtonText.LoadXml(ReturnXML.GetElementsByTagName("AcceptButtonText").Item(0).InnerText);
                    // When the nested XML has no entry for lang, the ?. and ?? keep the translated
                    // text set by ChangeLanguageItRules.
                    AgreeButton.Text = AcceptButtonText.GetElementsByTagName(lang).Item(0)?.InnerText ?? AgreeButton.Text;
                }
                if (ReturnXML.GetElementsByTagName("DeclineButtonText").Item(0) != null)
                {
                    XmlDocument DeclineButtonText = new XmlDocument();
                    DeclineButtonText.LoadXml(ReturnXML.GetElementsByTagName("DeclineButtonText").Item(0).InnerText);
                    DisagreeButton.Text = DeclineButtonText.GetElementsByTagName(lang).Item(0)?.InnerText ?? DisagreeButton.Text;
                }

                using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    //Setup ITRuleHistory
                    SqlCommand CommandITRulesHistory = new SqlCommand(@"
UPDATE ITRulesHistory SET WebPageLastShown = GETDATE(), LogonTimesBeforeShowingRule = LogonTimesBeforeShowingRule + 1
WHERE
UserName = @UserName
AND Domain = @Domain
And ITRule_ID = @ITRule_ID

If @@ROWCOUNT = 0
    INSERT INTO ITRulesHistory (ITRule_ID, UserName, Domain, LogonTimesBeforeShowingRule) VALUES (@ITRule_ID, @UserName, @Domain, 1)
", LocalSQLDBConnection);
                    CommandITRulesHistory.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                    CommandITRulesHistory.Parameters.AddWithValue("Domain", UserVariablesObject.Domain ?? "");
                    CommandITRulesHistory.Parameters.AddWithValue("ITRule_ID", hfvITRule_ID.Value);

                    await CommandITRulesHistory.ExecuteNonQueryAsync();
                }

                ITRuleHolder.InnerHtml = GetValue;
            }
        }
        // End IT Rules

        // Change Password
        public async Task<bool> ForceChangePassword()
        {
            // Returns false when the user has no student row. Otherwise it returns the primary
            // template's PasswordChangeAtFirstLogon, where a template without a PasswordSettings
            // row counts as true through IsNull. Only the first row is read.
            bool forceChange = false;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand((@"
SELECT DISTINCT students.primarytemplate, IsNull(PasswordSettings.PasswordChangeAtFirstLogon, 'True') As PasswordChangeAtFirstLogon
FROM students 
Join ConfigurationTable ON ConfigurationTable.Number = students.PrimaryTemplateNumber
Left Join PasswordSettings On PasswordSettings.ID = ConfigurationTable.PasswordSettings_ID
WHERE
studienr = @UserName
").ToString(), LocalSQLDBConnection);
                cmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");

                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                if (reader.HasRows)
                {
                    reader.Read();
                    forceChange = Convert.ToBoolean(reader["PasswordChangeAtFirstLogon"]);
                }
                reader.Close();
            }
            return forceChange;
        }
        /// <summary>
        /// Translates the password form, blocks Next when a change is forced, and offers the SMS
        /// option only when the site has the SMS license and the student has a non-empty mobile.
        /// </summary>
        private async Task ChangePasswordLoad()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            ChangePasswordChangeLanguage();

            if (await ForceChangePassword())
            {
                // Next stays disabled until ChangePassWord succeeds and enables it again.
                radImageButtonNext.Enabled = false;
            }

            if (WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense && !String.IsNullOrEmpty(UserVariablesObject.UserName))
            {
                using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    SqlCommand queryPhoneNumber = new SqlCommand(@"
Select Top 1 MobilePhone
From Students
Where
(STUDIENR = @UserName)
And (IsNull(MobilePhone, '') <> '')
", LocalSQLDBConnection);
                    queryPhoneNumber.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);

                    SqlDataReader readerPhoneNumber = (SqlDataReader)await queryPhoneNumber.ExecuteReaderAsync();
                    if (readerPhoneNumber.HasRows)
                    {
                        SendSMSSection.Visible = true;
                        // The SMS option starts checked whenever a mobile number exists.
                        SendPasswordSMS.Checked = true;
                    }
                    else
                    {
                        SendSMSSection.Visible = false;
                    }
                    readerPhoneNumber.Close();
                }
            }
        }
        private void ChangePasswordChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            ChangeYourPasswordPopupHeaderLbl.Text = GetTranslationText("change_your_password");
            // The site's password policy text is appended to the help text.
            ChangeYourPasswordHelpTextLbl.Text = GetTranslationText("here_you_can_change_your_existing_password") + "<br>" + GetPasswordPolicyDescription();

            ChangeYourPasswordOldPassLbl.Text = GetTranslationText("old_password");
            ChangeYourPasswordNewPassLbl.Text = GetTranslationText("new_password");
            ChangeYourPasswordNewPassRepeatLbl.Text = GetTranslationText("repeat_new_password");
            SendPasswordSMSLbl.Text = GetTranslationText("receive_sms_with_the_new_password");

            ChangeYourPasswordOldPass.ToolTip = GetTranslationText("enter_your_current_password_this_field_is_required").Replace("<br>", "\r\n");
            ChangeYourPasswordNewPass.ToolTip = GetTranslationText("enter_your_new_password_remember_that_the_new_password_must_meet_the_rules_of_complexity_this_field_is_required").Replace("<br>", "\r\n");
            ChangeYourPasswordNewPassRepeat.ToolTip = GetTranslationText("reenter_your_new_password_this_field_is_required").Replace("<br>", "\r\n");
            SendPasswordSMS.ToolTip = GetTranslationText("select_to_receive_sms_with_the_new_password").Replace("<br>", "\r\n");
            ChangePassword_OKButton.ToolTip = GetTranslationText("change_my_password").Replace("<br>", "\r\n");
            ChangePassword_OKButton.Text = GetTranslationText("change");

            // Without the SMS license the SMS option is hidden, even if ChangePasswordLoad found a
            // number.
            if (!WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
            {
                SendSMSSection.Visible = false;
            }
        }

        /// <summary>
        /// Changes the user's password in the configured directory, then stores it through
        /// InsertPasswordIntoDB, enables Next and optionally texts the new password. UMSException
        /// codes are mapped to translated messages on the form.
        /// </summary>
        private async Task ChangePassWord()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Clears the highlights and messages left by a previous attempt.
            ChangeYourPasswordNewPassLbl.CssClass = "";
            ChangeYourPasswordNewPassRepeatLbl.CssClass = "";

            ChangePasswordHeaderError.Text = "";
            ChangePasswordErrors.Text = "";

            lblSuccesChangePassword.Text = "";

            // The old password is required only outside reset mode.
            if (string.IsNullOrWhiteSpace(ChangeYourPasswordOldPass.Text) && !UsePWDReset)
            {
                if (string.IsNullOrWhiteSpace(ChangeYourPasswordOldPass.Text))
                {
                    ChangeYourPasswordOldPassLbl.CssClass = "errorText_Dialogs";
                }

                ShowError(title: "Error", headline: "Error", shortMessage: "<span style='color:red;'>" + GetTranslationText("all_fields_must_be_completed") + "</span>", fullMessage: "", showFullError: false, key: "ErrorKey", shouldUpdate: false);
                return;
            }

            try
            {
                // An empty result means the password is complex enough. Any other text is the
                // reason it was rejected and is shown to the user.
                string CheckPassword = await TestPasswordComplexity(ChangeYourPasswordNewPass.Text, UserVariablesObject.UserName, UserVariablesObject.WebSiteID);

                if (!string.IsNullOrEmpty(CheckPassword))
                {
                    ShowError(title: GetTranslationText("error__password_not_strong_enough"), headline: GetTranslationText("error__password_not_strong_enough"), shortMessage: "<span style='color:red;'>" + CheckPassword + "</span>", fullMessage: "", showFullError: false, key: "ErrorKey", shouldUpdate: false);
                    return;
                }

                // LocalAD and AzureAD change the directory password. Any other login source
                // changes no directory, but the code still goes on to InsertPasswordIntoDB.
                LoginFrom LoginFrom = WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom;
                string responseBody;
                switch (LoginFrom)
                {
                    case LoginFrom.LocalAD:
                        DomainAccount dm = domainAccounts.FirstOrDefault(x => (x.Domain.ToLower() ?? "") == (UserVariablesObject.Domain.ToLower() ?? ""));
                        if (dm == null)
                        {
                            ShowError(title: "Error", headline: "Error", shortMessage: "<span style='color:red;'>Domain not found. Domain = " + UserVariablesObject.Domain + "</span>", fullMessage: "", showFullError: false, key: "ErrorKey", shouldUpdate: false);
                            return;
                        }

                        // Reset mode sets the password without the old one. Otherwise AD_WEB gets
                        // the old, new and repeated passwords plus the site's lockout setting.
                        if (UsePWDReset)
                        {
                            AD_WEB.ResetPassword4User(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, false, dm.Domain, dm.Username, dm.Password);
                        }
                        else
                        {
                            AD_WEB.ResetPassword(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, ChangeYourPasswordNewPassRepeat.Text, ChangeYourPasswordOldPass.Text, dm.Domain, dm.Username, dm.Password, WebSiteSettings[UserVariablesObject.WebSiteID].IgnoreADLockout);
                        }
                        break;
                    case LoginFrom.AzureAD:
                        if (UsePWDReset)
                        {
                            // Reset mode sets the password through the Graph client found for this
                            // user. An empty lookup is raised as ADUserNotFound.
                            List<Office365UserInfo> users = await GetGraphClientsForUsers(new List<string> { UserVariablesObject.UserName });
                            if (users.Count == 0)
                            {
                                throw new ELDANOR.UMSException("User not found in UMS database", UMSExceptionCode.ADUserNotFound);
                            }

                            Users u = new Users(users[0].GraphClient.graphClient);
                            await u.SetPasswordAsync(users[0].ObjectID, ChangeYourPasswordNewPass.Text, false);
                        }
                        else
                        {
                            responseBody = "";
                            try
                            {
                                // The Graph changePassword body carries the current and new
                                // passwords as JSON.
                                var content2 = new StringContent(JsonSerializer.Serialize(new
                                {
                                    currentPassword = ChangeYourPasswordOldPass.Text,
                                    newPassword = ChangeYourPasswordNewPass.Text,
                                }), null, "application/json");

                                var request2 = new HttpRequestMessage
                                {
                                    Content = content2,
                                    Method = HttpMethod.Post,
                                    RequestUri = RequestUri
                                };
                                request2.Headers.Authorization = new AuthenticationHeaderValue("Bearer", txtGraphToken.Text);

                                var response2 = await client.SendAsync(request2);

                                // The body is read before EnsureSuccessStatusCode so that the
                                // catch can inspect the error text.
                                responseBody = await response2.Content.ReadAsStringAsync();

                                response2.EnsureSuccessStatusCode();
                            }
                            catch (HttpRequestException ex)
                            {
                                // An error mentioning the old password is turned into
                                // ADBadPasswordError, which shows the wrong-old-password message.
                                // Other HTTP failures show an error and return before anything is
                                // stored.
                                if (responseBody.ToLower().Contains("paramname: oldpassword"))
                                {
                                    throw new ELDANOR.UMSException(responseBody, UMSExceptionCode.ADBadPasswordError);
                                }
                                else
                                {
                                    ShowError(title: "Error", headline: "Error", shortMessage: "<span style='color:red;'>An error occured = " + ex.Message + "</span>", fullMessage: "", showFullError: false, key: "ErrorKey", shouldUpdate: false);
                                    return;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Reached only after the directory step returned without error.
                await InsertPasswordIntoDB(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, "UMS Web");
                lblSuccesChangePassword.Text = GetTranslationText("password_changed_successfully");
                lblSuccesChangePassword.CssClass = "errorText_Dialogs";

                // This undoes the block set by ChangePasswordLoad for forced changes.
                radImageButtonNext.Enabled = true;

                if (WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense & SendPasswordSMS.Checked)
                {
                    string phoneNumber = await userManagement.GetPhoneNumber(UserVariablesObject.UserName);

                    if (!string.IsNullOrEmpty(phoneNumber))
                    {
                        var SMS_global_string = SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).NewPasswordSelf;
                        string message = await GenerateGlobalSMS(SMS_global_string, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text);

                        try
                        {
                            // This SMS sets only the phone and message and is not written to the
                            // SMS log. A send failure adds a note to the success label instead of
                            // failing the change.
                            var sms = new ELDANOR.Common.SMS.SMS
                            {
                                SendToPhone = phoneNumber,
                                Message = message
                            };
                            await Global_asax.SMS.SendSMS2User(SMSSettings, sms);
                            lblSuccesChangePassword.Text = lblSuccesChangePassword.Text + "<br>" + GetTranslationText("you_will_receive_an_sms_confirmation");
                        }
                        catch (Exception)
                        {
                            lblSuccesChangePassword.Text = lblSuccesChangePassword.Text + "<br>" + GetTranslationText("unable_to_send_the_sms");
                        }
                    }
                }
            }
            catch (ELDANOR.UMSException ex)
            {
                // The default case covers every other code with the same-as-old-password message.
                switch (ex.ExceptionCode)
                {
                    case UMSExceptionCode.ADVerifyPasswordMatch:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("the_password_entered_are_not_identical");
                        lblSuccesChangePassword.Text = GetTranslationText("the_password_entered_are_not_identical");

                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                        ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                        break;
                    case UMSExceptionCode.ADBadCredentials:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("wrong_administrator_or_password");
                        lblSuccesChangePassword.Text = GetTranslationText("wrong_administrator_or_password");

                        break;
                    case UMSExceptionCode.ADUserNotFound:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("wrong_username");
                        lblSuccesChangePassword.Text = GetTranslationText("wrong_username");

                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";

                        break;
                    case UMSExceptionCode.ADBadPasswordError:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("wrong_old_password");
                        lblSuccesChangePassword.Text = GetTranslationText("wrong_old_password");

                        ChangeYourPasswordOldPassLbl.CssClass = "errorText_Dialogs";
                        break;
                    case UMSExceptionCode.ADVerifyPasswordComplexity:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain");
                        lblSuccesChangePassword.Text = GetTranslationText("the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain");

                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                        ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                        break;
                    default:
                        ChangePasswordHeaderError.Text = GetTranslationText("error");
                        ChangePasswordErrors.Text = GetTranslationText("the_new_password_must_be_different_from_the_old_one");
                        lblSuccesChangePassword.Text = GetTranslationText("the_new_password_must_be_different_from_the_old_one");

                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                        ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                        break;
                }
                // Every UMSException is also written to the event log as a warning.
                objEventLog.WriteEntry("(ChangeSelfPassword) (" + userManagement.GetActualAsyncMethodName() + ") Could not reset own password.\r\nUser : " + UserVariablesObject.UserName + "\r\nDomain : " + UserVariablesObject.Domain, System.Diagnostics.EventLogEntryType.Warning);
            }
        }
        /// <summary>
        /// The numeric LanguageID 0 selects the DK policy text and 1 selects the US text. Any other
        /// value gives an empty string. CRLF becomes "&lt;br&gt;" for display in the label.
        /// </summary>
        public string GetPasswordPolicyDescription()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string BescriptionText = "";
            switch ((Convert.ToInt32(UserVariablesObject.LanguageID)).ToString().ToLower() ?? "")
            {
                case "0":
                    BescriptionText = WebSiteSettings[UserVariablesObject.WebSiteID].PasswordPolicyDescriptionDK;
                    break;
                case "1":
                    BescriptionText = WebSiteSettings[UserVariablesObject.WebSiteID].PasswordPolicyDescriptionUS;
                    break;
                default:
                    break;
            }
            return BescriptionText.Replace("\r\n", "<br>");
        }

        protected async void ChangePassword_OKButton_Click(object sender, EventArgs e)
        {
            // The button is disabled while the change runs and enabled again afterwards.
            ChangePassword_OKButton.Enabled = false;
            await ChangePassWord();
            ChangePassword_OKButton.Enabled = true;
        }
        // End Change Password

        // Picture Update
        public async Task LoadPhotoUpdateService()
        {
            // Shows the current or pending picture and points the upload control at the approved
            // or pending folder, depending on the auto-approve setting. Only a single .jpeg or
            // .jpg file is accepted.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            OldImage.ImageUrl = await LoadTempImage();
            radUploadForm.TemporaryFolder = "~/WelcomeModule/images/temp";
            if (WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                // AppSelfieUNC is joined by plain concatenation, so it needs to end with a
                // backslash.
                radUploadForm.TargetFolder = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\";
            }
            else
            {
                radUploadForm.TargetFolder = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\";
            }

            radUploadForm.AllowedFileExtensions = new string[] { ".jpeg", ".jpg" };
            radUploadForm.MaxFileInputsCount = Convert.ToInt32(1);
            radUploadForm.HideFileInput = true;
            radUploadForm.Localization.Select = "Upload";

            radUploadForm.FileFilters.Add(new FileFilter("Images", radUploadForm.AllowedFileExtensions));
        }
        /// <summary>
        /// Returns an image URL for the preview. With auto-approve it returns the stored selfie.
        /// Otherwise it loads the pending file, overlays a centered "pending approval" text and
        /// returns it as a JPEG data URI. A missing file or any error gives the FileNotFound image.
        /// </summary>
        private async Task<string> LoadTempImage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            try
            {
                if (WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
                {
                    return userManagement.GetImage(PictureTypes.Selfie, UserVariablesObject.UserName, true);
                }

                string imageLocation;
                if (WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
                {
                    if (WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        string pathD = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                        string cpr = await GetCPR(UserVariablesObject.UserName);
                        imageLocation = pathD + "approved\\" + cpr + ".jpg";
                    }
                    else
                    {
                        imageLocation = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + UserVariablesObject.UserName + ".jpg";
                    }
                }
                else if (WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                {
                    // With SavePicturesWithSSN the file is named by the value from GetCPR instead
                    // of the user name.
                    string pathD = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                    string cpr = await GetCPR(UserVariablesObject.UserName);
                    imageLocation = pathD + "pending\\" + cpr + ".jpg";
                }
                else
                {
                    imageLocation = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\" + UserVariablesObject.UserName + ".jpg";
                }

                //Uses Impersonator
                DomainAccount Account = userManagement.GetDomainAccount(WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();
                using ImpersonateUser Impersonator = new ImpersonateUser(Account.Username, Account.Password, Account.Domain, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
                // The pending file is read under the impersonated domain account configured for
                // the selfie share.
                if (Impersonator != null)
                {
                    // A missing file throws FileNotFoundException here, which returns the
                    // FileNotFound image.
                    System.Drawing.Image files = System.Drawing.Image.FromFile(imageLocation);
                    Bitmap bitmap = new Bitmap(imageLocation);
                    // The source is copied onto a new bitmap of the same size before drawing, so
                    // the file on disk is never changed.
                    Bitmap myBitmap = new Bitmap(bitmap.Width, bitmap.Height);
                    Graphics g = Graphics.FromImage(myBitmap);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    var destRect3 = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    g.DrawImage(bitmap, destRect3, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);

                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    var destRect4 = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                    {
                        // The overlay is 64-point bold white Arial, centered both ways. Danish
                        // users get the Danish text and everyone else gets the English text.
                        g.DrawString("Afventer godkendelse", new Font("Arial", 64, System.Drawing.FontStyle.Bold), Brushes.White, destRect4, sf);
                    }
                    else
                    {
                        g.DrawString("Pending approval", new Font("Arial", 64, System.Drawing.FontStyle.Bold), Brushes.White, destRect4, sf);
                    }

                    MemoryStream ms = new MemoryStream();
                    // The marked copy is encoded as JPEG and returned as a data URI, so no
                    // temporary file is written.
                    myBitmap.Save(ms, ImageFormat.Jpeg);

                    string base64String = Convert.ToBase64String((byte[])ms.ToArray());

                    g.Dispose();
                    bitmap.Dispose();
                    myBitmap.Dispose();
                    files.Dispose();
                    return "data:image/jpeg;base64," + base64String;
                }
            }
            catch (FileNotFoundException)
            {
                return userManagement.GetImage(PictureTypes.FileNotFound, UserVariablesObject.UserName, true);
            }
            catch (Exception ex)
            {
                objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName() + ") Could not create TempImage - " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return userManagement.GetImage(PictureTypes.FileNotFound, UserVariablesObject.UserName, true);
            }

            return userManagement.GetImage(PictureTypes.FileNotFound, UserVariablesObject.UserName, true);
        }
        /// <summary>
        /// Saves the uploaded picture into the folder chosen by LoadPhotoUpdateService, named by
        /// the GetCPR value or the user name plus the file's extension, and overwrites any existing
        /// file. Any failure shows a Danish error with the exception text.
        /// </summary>
        protected async void radUploadForm_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            try
            {
                foreach (UploadedFile file in radUploadForm.UploadedFiles)
                {
                    var fileInfo = new FileInfo(radUploadForm.TargetFolder + UserVariablesObject.UserName + e.File.GetExtension());

                    DomainAccount Account = userManagement.GetDomainAccount(WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();
                    // The save runs under the configured selfie domain account, and the
                    // impersonation is disposed right after the file is written.
                    ImpersonateUser Impersonator = new ImpersonateUser(Account.Username, Account.Password, Account.Domain, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
                    if (Impersonator != null)
                    {
                        if (WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                        {
                            e.File.SaveAs(radUploadForm.TargetFolder + await GetCPR(UserVariablesObject.UserName) + e.File.GetExtension(), true);
                        }
                        else
                        {
                            e.File.SaveAs(radUploadForm.TargetFolder + UserVariablesObject.UserName + e.File.GetExtension(), true);
                        }

                        Impersonator.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(title: "Fejl", headline: "Der er opstået en fejl", shortMessage: "Der er opstået en fejl under gemning af billedet, prøv igen senere.", fullMessage: ex.Message, showFullError: true, key: "error", shouldUpdate: false);
            }
        }
        // End Picture Update

        // General
        private async Task ChangeLanguage(object languageID)
        {
            // Loads the allowed languages once if they are missing, shows a flag for each allowed
            // language, then stores the chosen language and translates every panel again. The
            // languageID argument is converted with Convert.ToInt32 before it is cast back to
            // LanguageTypes.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (Global_asax.AllowedLanguages == null)
            {
                await Global_asax.LoadAllowLanguages(false);
            }

            if (Global_asax.AllowedLanguages.Contains(LanguageTypes.Danish))
            {
                ibtnDanish.Visible = true;
            }
            else
            {
                ibtnDanish.Visible = false;
            }
            // The English flag shows when either English or OldEnglish is allowed.
            if (Global_asax.AllowedLanguages.Contains(LanguageTypes.English) || Global_asax.AllowedLanguages.Contains(LanguageTypes.OldEnglish))
            {
                ibtnEnglish.Visible = true;
            }
            else
            {
                ibtnEnglish.Visible = false;
            }
            if (Global_asax.AllowedLanguages.Contains(LanguageTypes.German))
            {
                ibtnGerman.Visible = true;
            }
            else
            {
                ibtnGerman.Visible = false;
            }

            // Without a session user only the flags are updated.
            if (UserVariablesObject != null)
            {

                UserVariablesObject.LanguageID = (LanguageTypes)Convert.ToInt32(languageID);
                await ChangePageLanguage();
                ChangeLanguageItRules();
                ChangeLanguageSMSSubs();
                ChangeLanguageUserInfo();
                ChangePasswordChangeLanguage();
            }
        }
        protected async void ibtnDanish_Click(object sender, ImageClickEventArgs e)
        {
            await ChangeLanguage(LanguageTypes.Danish);
        }
        protected async void ibtnEnglish_Click(object sender, ImageClickEventArgs e)
        {
            await ChangeLanguage(LanguageTypes.English);
        }
        protected async void ibtnGerman_Click(object sender, ImageClickEventArgs e)
        {
            await ChangeLanguage(LanguageTypes.German);
        }
        /// <summary>
        /// Reads the CSS file and background image of the session's welcome setting. The returned
        /// object is never null and holds empty strings when no row matches.
        /// </summary>
        private WelcomeStyles GetSelectedStyleSetting()
        {
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                WelcomeStyles style = new WelcomeStyles();
                SqlCommand getWelcomePages = new SqlCommand(@"
Select CSS, BackgroundImage
From WelcomeSettings
Join WelcomeStyles ON WelcomeStyles_ID = WelcomeStyles.id
Where 
WelcomeSettings.ID = " + UserVariablesObject.WelcomeSettings_ID.ToString(), LocalSQLDBConnection);

                SqlDataReader readeruserinfo = getWelcomePages.ExecuteReader();
                if (readeruserinfo.HasRows)
                {
                    readeruserinfo.Read();
                    style.CSS = Convert.ToString(readeruserinfo["CSS"]);
                    style.BackgroundImage = Convert.ToString(readeruserinfo["BackgroundImage"]);
                }
                readeruserinfo.Close();
                return style;
            }
        }
        /// <summary>
        /// Both fields default to empty strings, which is what callers get when no style row
        /// matches.
        /// </summary>
        public class WelcomeStyles
        {
            public string CSS = "";
            public string BackgroundImage = "";
        }
        /// <summary>
        /// Sets the headline and slogan of the session's welcome setting. Danish uses the DK
        /// columns and every other language uses the US columns. IsNull turns missing values into
        /// empty strings.
        /// </summary>
        private void ChangeHeadlines()
        {
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                sb.AppendLine($@"
Select IsNull(HeadlineDK, '') as HeadlineDK, IsNull(HeadlineUS, '') as HeadlineUS, IsNull(SloganDK, '') as SloganDK, IsNull(SloganUS, '') as SloganUS
From WelcomeSettings
WHERE
ID = {UserVariablesObject.WelcomeSettings_ID}
");

                SqlCommand queryShowSettings = new SqlCommand(sb.ToString(), LocalSQLDBConnection);
                SqlDataReader readerSettings = queryShowSettings.ExecuteReader();
                readerSettings.Read();

                if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                {
                    lblHeadline.Text = Convert.ToString(readerSettings["HeadLineDK"]);
                    lblSlogan.Text = Convert.ToString(readerSettings["SloganDK"]);
                }
                else
                {
                    lblHeadline.Text = Convert.ToString(readerSettings["HeadLineUS"]);
                    lblSlogan.Text = Convert.ToString(readerSettings["SloganUS"]);
                }
                readerSettings.Close();
            }
        }
        /// <summary>
        /// Fills the shared error window and shows it on the client. Only GlobalAdmin users can see
        /// the full message. The session user must be present, because its GlobalAdmin flag is read
        /// here.
        /// </summary>
        private void ShowError(string title, string headline, string shortMessage, string fullMessage, bool showFullError, string key, bool shouldUpdate)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            ErrorWindow.Title = title;
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            if (UserVariablesObject.GlobalAdmin)
            {
                lblFullErrorDescription.Text = fullMessage;
                ibtnShowFullErrorDescription.Visible = showFullError;
            }
            else
            {
                ibtnShowFullErrorDescription.Visible = false;
            }

            // An explicit update is needed only when the error panel updates conditionally during
            // a partial postback.
            if (shouldUpdate)
            {
                ErrorUpdatePanel.Update();
            }

            string show = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            // RegisterStartupScript keeps only the first script for the same type and key in a
            // request, so a second error with the same key in one request does not register
            // another show script.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), key, show, true);
        }
        // End general
    }
}
