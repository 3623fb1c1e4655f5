/*
 * Shows a log of sent SMS messages from the SMSLog table. Domain admins and users with full
 * SMS-log access see every message; other users see only the ones they sent. The constructor wires
 * up Init, Load and PreRenderComplete. Init and PreRenderComplete both call CreateDataSource,
 * which queries the table, translates status codes, masks phone numbers and confidential text, and
 * stores a DataTable in Session under "dt" plus the request path. UpdateDatabind reads that entry
 * back and binds the grid. The search button copies the typed text into SearchCriteria before
 * rebuilding, and CreateDataSource reads that field to choose between a text filter and a
 * days-back window.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Data;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using UMS.API;

namespace FenvoRo
{
    public partial class SMSLog : UMSPage
    {
        /// <summary>
        /// Appended verbatim to the ORDER BY clause. Rows come back newest submission first, then
        /// newest sent, then by recipient user name; the grid keeps this order because
        /// UpdateDatabind applies no sort.
        /// </summary>
        private readonly string SortOrder = "WhenSubmitted desc, WhenSent desc, SendToUserName";

        /// <summary>
        /// Handlers attached here fire on every request in page-lifecycle order: Init, then Load,
        /// then PreRenderComplete, which comes after control events such as the search click.
        /// </summary>
        public SMSLog() : base(true)
        {
            Init += SMSLog_Init;
            Load += Page_Load;
            PreRenderComplete += SMSLog_PreRenderComplete;
        }

        private void SMSLog_Init(object sender, EventArgs e)
        {
            // Builds and stores the session table before Load runs.
            CreateDataSource();
        }

        /// <summary>
        /// The login check, licence check, placeholder text and summary counts happen only on the
        /// first GET; the client-side script attributes below are added on every request.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // With no UserName in Session, the requested path is kept in FromHTTP and the
                // request moves to the login page; Server.Transfer stops this page's own
                // processing.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                // Clears the remembered path once a logged-in user reaches the page.
                Session["FromHTTP"] = "";

                // check for access
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SMSLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Redirect with false does not abort the thread, so CompleteRequest is called
                    // and the return skips the rest of the setup in Load.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Puts the translated placeholder into the search box. CreateDataSource and the
                // PreRenderComplete header both compare Search.Text with this same translation so
                // they can tell it apart from real input.
                Search.Text = Global_asax.GetTranslationText("enter_search_text");
                await ChangeLanguage();
            }

            // On blur, an empty box gets the placeholder and the StartSearchStyle class back.
            string s = "if (this.value == '') {this.className='StartSearchStyle'; this.value='" + Global_asax.GetTranslationText("enter_search_text") + "'; } ";
            Search.Attributes.Add("onblur", s);

            // On focus, the placeholder is cleared and FinalSearchStyle is applied; real text is
            // left alone.
            s = "if (this.value == '" + Global_asax.GetTranslationText("enter_search_text") + "') {this.value='';this.className='FinalSearchStyle'; } ";
            Search.Attributes.Add("onfocus", s);

            // Enter triggers a click on the element with id FunctionMenu_SearchButton and returns
            // false, so the browser does not also submit the form by default.
            s = "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {document.getElementById('FunctionMenu_SearchButton').click();return false;} else {return true;}} ";
            Search.Attributes.Add("onkeydown", s);
            Master.FindControl("home_button").Visible = true;
        }
        public void UpdateDatabind()
        {
            // Reads the table by the same session key CreateDataSource writes, so CreateDataSource
            // must run first for this path. The DataView is unsorted and keeps the SQL order.
            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            var dataView = new DataView(dt);
            SMSLogGridView.DataSource = dataView;
            SMSLogGridView.DataBind();
        }

        private async Task ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            Master.Page.Title = Global_asax.GetTranslationText("sms_log");
            module_header.Text = Global_asax.GetTranslationText("sms_log");

            // ShowAll is true for domain admins and full-access users and is passed to both count
            // helpers.
            Boolean ShowAll = false;

            if ((UserVariablesObject.DomainAdmin) || (UserVariablesObject.SMSLogFullAccess))
            {
                ShowAll = true;
            }
            if ((UserVariablesObject.DomainAdmin) || (UserVariablesObject.SMSLogFullAccess))
            {
                module_text.Text = "<p>" + Global_asax.GetTranslationText("list_of_all_sms_messages_sent") + "</p>";
                // Each count is cast to decimal, rounded and formatted with "{0:#,0}". For
                // example, 12345 becomes "12,345", with the group separator following the current
                // culture.
                SMSTotalCount_text.Text = Global_asax.GetTranslationText("you_have_sent") + " " + String.Format("{0:#,0}", Math.Round((decimal)await Global_asax.SMSTotalCount(UserVariablesObject.UserName, UserVariablesObject.Domain, ShowAll))) + " " + Global_asax.GetTranslationText("sms_messages_in_total");
                SMSErrorCount_text.Text = Global_asax.GetTranslationText("errors_in_total_have_occurred_for") + " " + String.Format("{0:#,0}", Math.Round((decimal)await Global_asax.CountNotSentSMS(UserVariablesObject.UserName, UserVariablesObject.Domain, ShowAll, 0))) + " " + Global_asax.GetTranslationText("sms_messages_in_total");
                SMSErrorCountLastest_text.Text = Global_asax.GetTranslationText("errors_in_total_have_occurred_for") + " " + String.Format("{0:#,0}", Math.Round((decimal)await Global_asax.CountNotSentSMS(UserVariablesObject.UserName, UserVariablesObject.Domain, ShowAll, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack))) + " " + Global_asax.GetTranslationText("sms_messages_within_the_past") + " " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack + " " + Global_asax.GetTranslationText("days");
            }
            else
            {
                module_text.Text = "<p>" + Global_asax.GetTranslationText("list_of_sent_sms_messages") + "</p>";

                // Users without full access do not get the overall error count, only the total and
                // the error count for the recent window.
                SMSErrorCount_text.Visible = false;
                SMSTotalCount_text.Text = Global_asax.GetTranslationText("you_have_sent") + " " + String.Format("{0:#,0}", Math.Round((decimal)await Global_asax.SMSTotalCount(UserVariablesObject.UserName, UserVariablesObject.Domain, ShowAll))) + " " + Global_asax.GetTranslationText("sms_messages_in_total");
                SMSErrorCountLastest_text.Text = Global_asax.GetTranslationText("errors_in_total_have_occurred_for") + " " + String.Format("{0:#,0}", Math.Round((decimal)await Global_asax.CountNotSentSMS(UserVariablesObject.UserName, UserVariablesObject.Domain, ShowAll, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack))) + " " + Global_asax.GetTranslationText("sms_messages_within_the_past") + " " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack + " " + Global_asax.GetTranslationText("days");
            }

            SearchButton.Text = Global_asax.GetTranslationText("search_for_sms");

            // "Sender" is offered only to full-access users. CreateDataSource matches the selected
            // item's text against these same translations, so the option texts must stay identical
            // to what it checks.
            if ((UserVariablesObject.DomainAdmin) || (UserVariablesObject.SMSLogFullAccess))
            {
                SearchOption.Items.Add(Global_asax.GetTranslationText("sender"));
            }
            SearchOption.Items.Add(Global_asax.GetTranslationText("recipient"));
            SearchOption.Items.Add(Global_asax.GetTranslationText("message_text"));
        }

        /// <summary>
        /// Rebuilds the log table from scratch. It may run several times in one request (Init, the
        /// search click, PreRenderComplete), and each run replaces the session entry.
        /// </summary>
        public void CreateDataSource()
        {
            SqlDataReader dr;

            // get user data
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // create the table
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("ID", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SMS_ID", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SendToUserName", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SendToDomain", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SendToPhone", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SendFromUserName", typeof(System.String)));
            dt.Columns.Add(new DataColumn("SendFromDomain", typeof(System.String)));
            dt.Columns.Add(new DataColumn("Message", typeof(System.String)));
            dt.Columns.Add(new DataColumn("WhenSubmitted", typeof(System.DateTime)));
            dt.Columns.Add(new DataColumn("WhenSent", typeof(System.DateTime)));
            dt.Columns.Add(new DataColumn("SendStartTime", typeof(System.DateTime)));
            dt.Columns.Add(new DataColumn("SendEndTime", typeof(System.DateTime)));
            dt.Columns.Add(new DataColumn("Status", typeof(System.String)));

            // create the query
            string SelectSQL = @"
            Select *
            From SMSLog
            Where
            (1 = 1)
            ";

            // Users who are neither domain admin nor full-access are limited to rows whose
            // SendFromUserName equals their own user name.
            if (!UserVariablesObject.DomainAdmin & !UserVariablesObject.SMSLogFullAccess)
            {
                SelectSQL += " AND (SendFromUserName = @SendFromUserName) ";
            }

            // The text filter applies only when SearchCriteria has text and the visible box is not
            // showing the placeholder. Otherwise the days-back window is used, so a search is not
            // limited to recent days.
            if (!String.IsNullOrEmpty(SearchCriteria.Text) && (Search.Text ?? "") != (Global_asax.GetTranslationText("enter_search_text") ?? ""))
            {
                // If the selected text matches none of the three translations, no filter at all is
                // added in this branch, and every permitted row is returned.
                string SelectedOption = SearchOption.SelectedItem.Text ?? "";

                if (SelectedOption == (Global_asax.GetTranslationText("sender") ?? ""))
                {
                    // The search text is passed as a parameter, but any % or _ it contains still
                    // works as a LIKE wildcard.
                    SelectSQL += " AND (SendFromUserName Like '%' + @SearchText + '%') ";
                }
                else if (SelectedOption == (Global_asax.GetTranslationText("recipient") ?? ""))
                {
                    // Recipient search matches user names by prefix but phone numbers anywhere in
                    // the string.
                    SelectSQL += " AND ((SendToUserName Like @SearchText + '%') OR (SendToPhone Like '%' + @SearchText + '%')) ";
                }
                else if (SelectedOption == (Global_asax.GetTranslationText("message_text") ?? ""))
                {
                    SelectSQL += " AND (Message Like '%' + @SearchText + '%') ";
                }
            }
            else
            {
                // DateDiff(day) counts calendar-day boundaries, not 24-hour spans. With a setting
                // of 2, a row submitted at 23:59 two days ago gives 2 and is kept, while one from
                // three days ago gives 3 and is dropped.
                SelectSQL += " And (DateDiff(day, WhenSubmitted, GETDATE()) <= " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack + ") ";
            }

            SelectSQL += " Order By " + SortOrder;

            int i = 0;

            // The using block disposes the connection. Both parameters are added every time, even
            // when the SQL uses neither of them.
            using (SqlConnection cn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand(SelectSQL, cn);
                cmd.CommandTimeout = Global_asax.userManagement.CommandTimeOut;
                cmd.Parameters.AddWithValue("@SendFromUserName", UserVariablesObject.UserName ?? "");
                cmd.Parameters.AddWithValue("@SearchText", SearchCriteria.Text ?? "");

                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["ID"] = dr["ID"];
                    row["SMS_ID"] = dr["SMS_ID"];
                    row["SendToUserName"] = dr["SendToUserName"];
                    row["SendToDomain"] = dr["SendToDomain"];

                    // The phone number is blanked unless the user may see mobile numbers.
                    if (UserVariablesObject.ShowMobilephoneStudent)
                    {
                        row["SendToPhone"] = dr["SendToPhone"];
                    }
                    else
                    {
                        row["SendToPhone"] = "";
                    }

                    row["SendFromUserName"] = dr["SendFromUserName"];
                    row["SendFromDomain"] = dr["SendFromDomain"];
                    // For rows flagged confidential, the message text is replaced with a fixed
                    // notice: Danish when the user's language is Danish, English otherwise.
                    if (!(bool)dr["confidential"])
                    {
                        row["Message"] = dr["Message"];
                    }
                    else if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                    {
                        row["Message"] = "Denne meddelelse indeholder personlige informationer, og kan derfor ikke vises.";
                    }
                    else
                    {
                        row["Message"] = "This message contains personal information and can therefore not be displayed.";
                    }
                    row["WhenSubmitted"] = dr["WhenSubmitted"];
                    row["WhenSent"] = dr["WhenSent"];
                    row["SendStartTime"] = dr["SendStartTime"];
                    row["SendEndTime"] = dr["SendEndTime"];

                    // Compares the status as a string. "0" and "1" both show "sent", "4" and "101"
                    // share one error text, and any other value, including an empty one, shows
                    // "N/A".
                    switch (dr["Status"].ToString())
                    {
                        case "-1":
                            {
                                row["Status"] = Global_asax.GetTranslationText("not_sent_to_sms_gateway");
                                break;
                            }
                        case "0":
                        case "1":
                            {
                                row["Status"] = Global_asax.GetTranslationText("sent");
                                break;
                            }
                        case "2":
                            {
                                row["Status"] = Global_asax.GetTranslationText("sending_in_progress");
                                break;
                            }
                        case "3":
                            {
                                row["Status"] = Global_asax.GetTranslationText("being_sent");
                                break;
                            }
                        case "4":
                        case "101":
                            {
                                row["Status"] = Global_asax.GetTranslationText("error__not_sent");
                                break;
                            }
                        case "5":
                            {
                                row["Status"] = Global_asax.GetTranslationText("error__no_status_can_be_found");
                                break;
                            }
                        case "100":
                            {
                                row["Status"] = Global_asax.GetTranslationText("error__not_sent_sent_as_email");
                                break;
                            }
                        default:
                            {
                                row["Status"] = "N/A";
                                break;
                            }
                    }
                    dt.Rows.Add(row);
                    i += 1;
                }

                dr.Close();

                // The row count decides whether the list header or the NoResults block is visible;
                // the wording of both is set later in PreRenderComplete.
                if (i == 0)
                {
                    SMSLogHeader.Visible = false;
                    NoResults.Visible = true;
                }
                else
                {
                    SMSLogHeader.Visible = true;
                    NoResults.Visible = false;
                }
            }

            // Stores the table under the same key UpdateDatabind reads.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
        }

        protected void SearchButton_Click(object sender, EventArgs e)
        {
            // CreateDataSource tests SearchCriteria, not Search, so the typed text must be copied
            // across first. Clearing the box and searching again returns to the days-back window.
            SearchCriteria.Text = Search.Text;
            CreateDataSource();
            UpdateDatabind();
        }

        /// <summary>
        /// Runs after click handlers, so it rebuilds and rebinds using whatever SearchCriteria
        /// holds at that point, then sets the header and no-results texts.
        /// </summary>
        private void SMSLog_PreRenderComplete(object sender, EventArgs e)
        {
            CreateDataSource();
            UpdateDatabind();
            // get user data
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Only users who are neither domain admin nor full-access get the "you did not send"
            // wording; everyone else gets the general "no messages" wording.
            if (!UserVariablesObject.DomainAdmin)
            {
                if (!UserVariablesObject.SMSLogFullAccess)
                {
                    NoResults.InnerHtml = "<div style='text-align:center;'><span class='HeaderText'>" + Global_asax.GetTranslationText("you_did_not_send_any_sms_messages_within_the_selected_range") + "</span></div>";
                }
                else
                {
                    NoResults.InnerHtml = "<div style='text-align:center;'><span class='HeaderText'>" + Global_asax.GetTranslationText("no_sms_messages_were_sent_within_the_selected_range") + "</span></div>";
                }
            }
            else
            {
                NoResults.InnerHtml = "<div style='text-align:center;'><span class='HeaderText'>" + Global_asax.GetTranslationText("no_sms_messages_were_sent_within_the_selected_range") + "</span></div>";
            }

            // Uses the same test as CreateDataSource, so the header matches the filter that was
            // actually applied.
            if (!String.IsNullOrEmpty(SearchCriteria.Text) && (Search.Text ?? "") != (Global_asax.GetTranslationText("enter_search_text") ?? ""))
            {
                SMSLogHeader.Text = Global_asax.GetTranslationText("all_sms_messages_sent");
            }
            else
            {
                // A setting of exactly 2 uses the fixed "past 48 hours" text; any other value is
                // written out as a number of days.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack != 2)
                {
                    SMSLogHeader.Text = Global_asax.GetTranslationText("sms_messages_sent_within_the_past") + " " + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLogViewDaysBack.ToString() + " " + Global_asax.GetTranslationText("days");
                }
                else
                {
                    SMSLogHeader.Text = Global_asax.GetTranslationText("sms_messages_sent_within_the_past_48_hours");
                }
            }
        }
    }
}
