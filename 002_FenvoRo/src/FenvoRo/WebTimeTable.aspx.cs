/*
 * Serves a Web Forms timetable page that shows the bookings of one student, employee, room or
 * activity as a day, five-day, seven-day or month grid, and lets employees act on a clicked
 * booking. The constructor wires the page events: Page_Load restores the searched object and view
 * from Session on a first request and runs any pending block action, postback handlers then change
 * the hidden Login, Type and DisplayName fields and the currentViewDate and currentViewType
 * labels, and PreRender draws the result through UpdateDatabind. Drawing runs from
 * GetAppointmentsFromDB into DrawTimeTableAppointments or GenerateMonthView, which lay out boxes
 * through AddAppointments, MakeAlldayEvents and DrawAppointmentText. A clicked action travels
 * through SendSession_Click into the Session keys SchemaAction, SchemaID and SchemaAdminServer
 * plus a redirect, so the next first-load Page_Load performs it. Settings and translated day and
 * month names live in static fields that every request in the process shares.
 */
using System;
using System.IO;
using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;

using System.Web.UI.HtmlControls;

using System.ComponentModel;

using AjaxControlToolkit;
using System.Data;

using System.Threading;
using System.Globalization;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using TimeTableDLL;
using FenvoRo.Popups;
using Telerik.Web.UI;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;
using Microsoft.Data.SqlClient;
using FenvoRo.UserControls;
using System.Web.UI.WebControls.WebParts;

namespace FenvoRo
{
    public partial class WebTimeTable : UMSPage
    {
        /// <summary>
        /// Translated weekday names indexed by (int)DayOfWeek, so index 0 is Sunday and 6 is
        /// Saturday. Being static, all requests share one copy; ChangeLanguage refills it when
        /// entry 0 no longer equals the current translation of "sunday".
        /// </summary>
        private static readonly string[] weekDayNames = new string[7];
        /// <summary>
        /// Translated month names indexed by month minus one, as GenerateMonthView reads
        /// monthNames[Month - 1]. ChangeLanguage refills the array when entry 4 differs from the
        /// current translation of "may".
        /// </summary>
        private static readonly string[] monthNames = new string[12];

        /// <summary>
        /// Working hours as whole hours of the day. These defaults hold until ReadSettingsFromDB
        /// finds a settings row; GenerateDayView_Background shades the half-hours in
        /// [StartWorkHour*2, EndWorkHour*2) and ScroolToAction scrolls to one hour before
        /// StartWorkHour.
        /// </summary>
        private static int StartWorkHour = 8;
        private static int EndWorkHour = 16;
        /// <summary>
        /// True means the whole Saturday is drawn as off hours. ReadSettingsFromDB stores the
        /// negation of the SaturdayOffHour column, so a true column value becomes false here; the
        /// Sunday flag is handled the same way.
        /// </summary>
        private static bool IsSaturdayOffHour = true;
        private static bool IsSundayOffHour = true;
        /// <summary>
        /// Name of the view shown on a first load: DayView, SchemaView, WeekView or MonthView.
        /// ReadSettingsFromDB overwrites it from the settings table, then Page_Load overwrites it
        /// again with a remembered Session view type when one exists.
        /// </summary>
        private static string strStartupView = "DayView";
        /// <summary>
        /// When true, ScroolToAction registers a script that scrolls the calendar towards the start
        /// of the working day.
        /// </summary>
        private static bool ScrollToOnHour = true;
        /// <summary>
        /// When true, DrawAppointmentText puts a clock icon and the start-end time at the top of
        /// each day, five-day and week box.
        /// </summary>
        private static bool ShowTimeOnBlocks = true;

        /// <summary>
        /// Translated strings cached by ChangeLanguage: DayHeaderTitle is the tooltip of the date
        /// header links, SearchResultTitle the tooltip of search hit rows, and sWeekDisplayText the
        /// word placed before the week number in the period text.
        /// </summary>
        private static string DayHeaderTitle;
        private static string SearchResultTitle;
        private static string sWeekDisplayText;
        /// <summary>
        /// Background of the month-view list item being written; GenerateMonthView sets it to red
        /// for blocked bookings and to sAppointmentBackgroundColor otherwise, just before each use.
        /// </summary>
        private static string tAppointmentBackgroundColor = "";
        public const string sAppointmentBackgroundColor = "#F2F0FC";

        /// <summary>
        /// User control holding the SMS and print popup dialogs; Page_Load looks up the extenders
        /// and iframes inside it by ID.
        /// </summary>
        protected PopupControls popupcontrol;
        /// <summary>
        /// These start as fresh instances; on a first load Page_Load replaces them with the
        /// controls found in popupcontrol, and that first-load path is where a pending print or SMS
        /// action shows them.
        /// </summary>
        protected ModalPopupExtender SMSPopup = new ModalPopupExtender();
        protected HtmlControl SMSIFrame;
        protected ModalPopupExtender PrintPopup = new ModalPopupExtender();
        protected HtmlControl PrintIFrame;
        /// <summary>
        /// Hooks the page events so the order per request is Page_Init, Page_Load, any postback
        /// click handler, LoadComplete, then PreRender. Drawing in PreRender is what lets a
        /// navigation, view or search handler change the date, view or object and have it rendered
        /// in the same response.
        /// </summary>
        public WebTimeTable() : base(needsAuthentication: true)
        {
            this.Init += Page_Init;
            this.Load += Page_Load;
            LoadComplete += WebTimeTable_LoadComplete;
            this.PreRender += WebTimeTable_PreRender;
        }

        private void Page_Init(object sender, EventArgs e)
        {
            // Calls the client function CheckRemoveActionPopup whenever the floating action panel
            // is scrolled.
            ActionDiv.Attributes.Add("onscroll", "javascript:CheckRemoveActionPopup()");
        }


        /// <summary>
        /// Runs on every request. The first-load part checks login and licence, configures the
        /// popups, performs a pending action from Session and restores view and search state; the
        /// part after it, which also runs on postbacks, sets the search-box behaviour, rewrites the
        /// search option values, translates labels, saves the hidden fields back to Session and
        /// registers the scroll script.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Shown before any work; the drawing branches of UpdateDatabind hide it again during
            // PreRender, so it only stays visible when currentViewType holds none of the four
            // known view names.
            WaitPopupDialog.Show();

            // Per-user state for site, language, user type, name and licence groups. WebSiteID
            // indexes Global_asax.WebSiteSettings, which supplies the logo here and every licence
            // flag checked further down.
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];
            LogoImage.ImageUrl = Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].LogoFileName;

            if (!IsPostBack)
            {
                // No logged-in user: remember the requested path in FromHTTP and transfer to the
                // login page, ending this load.
                if (Session["UserName"] == null || lvUserVariables == null)
                {
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // The return path is cleared once a user is present.
                Session["FromHTTP"] = "";

                // Numeric value of the user's language enum, rendered into the page.
                LanguageID.Text = Convert.ToString((int)lvUserVariables.LanguageID);

                //Tjek at licens findes
                if (!Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].WebSchemaLicense)
                {
                    // Redirect(url, false) plus CompleteRequest ends the request without the
                    // thread abort that a plain Redirect(url) raises; the return keeps the rest of
                    // Page_Load from running.
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Pressing Enter (key code 13) in the search box clicks the StartSearch button and
                // returns false so the browser does not submit the form on its own; any other key
                // passes through unchanged.
                SearchText.Attributes.Add("onkeydown", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {document.getElementById('" + StartSearch.ClientID + "').click();return false;} else {return true;}} ");

                // FindControl returns null when no control carries that ID, and the cast keeps
                // null; the print and SMS cases below test for null before calling Show.
                SMSPopup = (ModalPopupExtender)popupcontrol.FindControl("SendSMSPopupDialog");
                SMSIFrame = (HtmlControl)popupcontrol.FindControl("iframe_holder_SMS");

                // The SMS iframe gets its page and height only when the site holds the SMS licence
                // and the user is not a student; otherwise it keeps whatever src the markup gives
                // it.
                if ((Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].SMSLicense) & (lvUserVariables.UserType != "student"))
                {
                    SMSIFrame.Attributes["src"] = "/Popups/SendSMS.aspx";
                    SMSIFrame.Style["height"] = "430px";
                }

                PrintPopup = (ModalPopupExtender)popupcontrol.FindControl("PrintPopupDialog");
                PrintIFrame = (HtmlControl)popupcontrol.FindControl("iframe_holder_print");

                // Same rule for the print iframe, gated by the merge-list licence instead.
                if ((Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].MergeListLicense) & (lvUserVariables.UserType != "student"))
                {
                    PrintIFrame.Attributes["src"] = "/Popups/Print.aspx";
                }

                // Stores the participants of the block named by Session SchemaID and
                // SchemaAdminServer in Session["SelectedObjects"]; it returns without touching
                // Session when no admin server is stored, which is the usual case when no action
                // is pending.
                MakeRecordSet();

                //Åbn schema pga. session objekter
                if (Session["SchemaAction"] != null && Session["SchemaID"] != null && Session["SchemaAdminServer"] != null)
                {
                    // A pending action exists only after SendSession_Click stored SchemaAction,
                    // SchemaID and SchemaAdminServer and redirected here; all three keys must be
                    // present and non-empty for any case to run.
                    if (Session["SchemaAction"].ToString() != "" && Session["SchemaID"].ToString() != "" && Session["SchemaAdminServer"].ToString() != "")
                    {
                        // The action names are the sFunction strings that MakeActionLink writes
                        // into ClickAction, compared lower-cased.
                        switch (Session["SchemaAction"].ToString().ToLower())
                        {
                            case "block":
                                BlockSchema();
                                break;
                            case "print":
                                // Printing needs the block's activities instead of its students,
                                // so the Session table is rebuilt with IsActivity true before the
                                // print popup opens.
                                MakeRecordSet(true);
                                if (PrintPopup != null) PrintPopup.Show();
                                break;
                            case "sendsms":
                                if (SMSPopup != null) SMSPopup.Show();
                                break;

                            case "absence":
                                // Returns a relative protocol URL, or an empty string when the
                                // block has no absence row or its date falls outside the user's
                                // protocol date range; only a non-empty URL opens a window.
                                string sRegisterPage = OpenAbsence();
                                if (!string.IsNullOrEmpty(sRegisterPage))
                                {
                                    // Builds an absolute URL from the current request's scheme,
                                    // host and port so the new window opens on the same site, then
                                    // appends the relative protocol path and query.
                                    ClientScript.RegisterStartupScript(this.GetType(), "AbsenceLink", "window.open('" + System.Web.HttpContext.Current.Request.Url.Scheme + "://" + System.Web.HttpContext.Current.Request.Url.Host + ":" + System.Web.HttpContext.Current.Request.Url.Port.ToString() + sRegisterPage + "');", true);
                                }
                                break;
                            case "homework":
                                // Fills the homework editor and the hidden block fields, then asks
                                // the browser to open the homework window once the page has
                                // loaded.
                                PopulateHomework();
                                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ShowWindow", "openWindowOnPageLoad('" + RadHomeWork.ClientID + "');", true);
                         
                                break;
                            case "comments":
                                //Get the comments 
                                PopulateComments();
                                // Same for the comments window. Both cases register under the
                                // script key ShowWindow, and only one case runs per load.
                                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ShowWindow", "openWindowOnPageLoad('" + RadComments.ClientID + "');", true);
                                break;
                            case "view_room":
                            case "view_activity":
                            case "view_teacher":
                                // Switches the searched object to the block's room, activity or
                                // teacher, or opens a chooser when the block has several of them.
                                OpenSchema();
                                break;
                        }
                    }

                }


                // Clearing SchemaID and SchemaAdminServer makes the pending-action condition above
                // false on the next load, so each action runs once; SchemaAction itself stays set,
                // and the viewdate branch below reads it to keep the remembered view.
                ClickAction.Text = "";
                Session["SchemaID"] = "";
                Session["SchemaAdminServer"] = "";


                {
                    StartSearch.Text = Global_asax.GetTranslationText("search");
                    // A link carrying username, DisplayName and searchscope in the query string
                    // replaces the remembered search in Session, which SetMemory copies into the
                    // hidden fields later in this load.
                    if (Request.QueryString["username"] != null)
                    {
                        Session["SearchObject"] = Request.QueryString["username"];
                        Session["SearchDisplayname"] = Request.QueryString["DisplayName"];
                        Session["SearchScope"] = Request.QueryString["searchscope"];
                    }

                    {
                        // Nothing remembered: show the translated placeholder in the
                        // StartSearchStyle class; the onfocus and onblur scripts set further down
                        // swap it in and out on the client.
                        if (Session["SearchObject"] == null || Session["SearchObject"].ToString() == "")
                        {
                            SearchText.Text = Global_asax.GetTranslationText("enter_search_text");
                            SearchText.CssClass = "StartSearchStyle";
                        }
                        else
                        {
                            SearchOption.SelectedValue = Convert.ToString(Session["SearchScope"]);
                            // Uses only the lower-cased option id here; the code after the
                            // first-load part replaces ContextKey with the full piped option value
                            // on every request.
                            SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue.Split('|')[0].ToLower();
                            SearchText.CssClass = "";
                        }
                    }

                    // dd-MM-yyyy with the invariant culture is the one date format this class
                    // writes into currentViewDate and parses back out of it.
                    currentViewDate.Text = DateTime.Today.ToString("dd-MM-yyyy");

                    if (Request.QueryString["viewdate"] != null)
                    {
                        // viewdate comes from the date links in the view headers. ParseExact
                        // throws FormatException unless the text is exactly dd-MM-yyyy, so a day
                        // written without its leading zero fails; the parsed date is also
                        // remembered in Session.
                        currentViewDate.Text = (DateTime.ParseExact(Request.QueryString["viewdate"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture)).ToString("dd-MM-yyyy");
                        Session["currentViewDate"] = DateTime.ParseExact(Request.QueryString["viewdate"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);

                        //hvis der kommer en postback fra schemaet, bevar View
                        if (Session["SchemaAction"] != null)
                        {
                            // A non-empty SchemaAction means this load follows an action redirect,
                            // so the remembered view type is kept and the action name cleared; an
                            // empty string means a date link was clicked, which opens that date in
                            // DayView. With no SchemaAction key at all neither branch runs.
                            if (Session["SchemaAction"].ToString() != "")
                            {
                                currentViewType.Text = Convert.ToString(Session["currentViewType"]);
                                Session["SchemaAction"] = "";
                            }
                            else
                            {
                                currentViewType.Text = "DayView";
                                Session["currentViewType"] = currentViewType.Text;
                            }
                        }

                    }

                    // Overwrites the static settings, strStartupView included, so the remembered
                    // Session view below has to be applied after this call to take effect.
                    ReadSettingsFromDB();

                    if (Session["currentViewDate"] != null)
                    {
                        if (Session["currentViewType"] != null)
                        {
                            // The Session date is unboxed to DateTime, which holds because
                            // SetMemory and the viewdate branch store DateTime values there; both
                            // a real date and a non-empty view type are required before they
                            // override the startup view.
                            if (((DateTime)Session["currentViewDate"] != DateTime.MinValue) & Session["currentViewType"].ToString() != "")
                            {
                                currentViewDate.Text = Convert.ToDateTime(Session["currentViewDate"]).ToString("dd-MM-yyyy");
                                currentViewType.Text = Convert.ToString(Session["currentViewType"]);
                                strStartupView = Convert.ToString(Session["currentViewType"]);
                            }
                        }
                    }

                    // Shows the one view table that matches; an unknown name leaves every table at
                    // its markup visibility and sets no view type.
                    switch (strStartupView ?? "")
                    {
                        case "DayView":
                            currentViewType.Text = "DayView";
                            DayViewTable.Visible = true;
                            break;
                        case "SchemaView":
                            currentViewType.Text = "SchemaView";
                            SchemaViewTable.Visible = true;
                            break;
                        case "WeekView":
                            currentViewType.Text = "WeekView";
                            WeekViewTable.Visible = true;
                            break;
                        case "MonthView":
                            currentViewType.Text = "MonthView";
                            MonthViewTable.Visible = true;
                            break;
                    }

                    // Copies the remembered search and view from Session into the hidden fields
                    // and labels, unless a LookupUser handoff is pending.
                    SetMemory(bSession: false);

                    Global_asax.GenerateTimeHolder_Background();
                }


                //Hvis der komme en blokering fra schemaet, skal den tabel der søges i være session variablerne
                //Et brugernavn skal altid være sat når siden loades.

                if (string.IsNullOrEmpty(Login.Value))
                {
                    // A LookupUser set in Session together with a user type takes precedence over
                    // the logged-in user. Type becomes the first letter of the user type
                    // upper-cased, so "employee" gives "E", which the type switches in
                    // CountAppointments and GetAppointmentsFromDB read lower-cased. The lookup
                    // keys are emptied afterwards so the handoff applies only once.
                    if (Session["LookupUser"] != null && Session["LookupUser"].ToString() != "" && Session["LookupUser_UserType"] != null && Session["LookupUser_UserType"].ToString() != "")
                    {
                        Login.Value = Convert.ToString(Session["LookupUser"]);
                        DisplayName.Value = Convert.ToString(Session["LookupUser_FullNameDisplay"]);
                        SearchText.Text = Convert.ToString(Session["LookupUser_FullNameDisplay"]);
                        SearchText.CssClass = "";
                        Type.Value = Session["LookupUser_UserType"].ToString().Substring(0, 1).ToUpper();
                        //Ryd alle session lookups
                        Session["LookupUser"] = "";
                        Session["LookupUser_FullNameDisplay"] = "";
                        Session["LookupUser_UserType"] = "";
                    }
                    else
                    {
                        // Without a user type no Type letter can be derived, so the user is sent
                        // to log in again.
                        if (lvUserVariables.UserType == null || lvUserVariables.UserType == "")
                        {
                            Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                            Server.Transfer("/Login/Default.aspx");
                            return;
                        }

                        // Default: the logged-in user's own timetable, with Type taken from their
                        // user type, so "student" gives "S".
                        Login.Value = Convert.ToString(Session["UserName"]);
                        DisplayName.Value = lvUserVariables.FullNameDisplay;
                        SearchText.Text = lvUserVariables.FullNameDisplay;
                        SearchText.CssClass = "";
                        Type.Value = lvUserVariables.UserType.Substring(0, 1).ToUpper();
                    }
                }
            }


            // From here on the code runs on postbacks too. Any text other than the placeholder is
            // shown in the normal style.
            if ((SearchText.Text ?? "") != (Global_asax.GetTranslationText("enter_search_text") ?? ""))
            {
                SearchText.CssClass = "";
            }
            // Client-side placeholder handling: leaving an empty box restores the translated
            // placeholder and its style, and focusing a box that shows the placeholder empties it.
            string js = "if (this.value == '') {this.className='StartSearchStyle'; this.value='" + Global_asax.GetTranslationText("enter_search_text") + "'; } ";
            SearchText.Attributes.Add("onblur", js);
            js = "if (this.value == '" + Global_asax.GetTranslationText("enter_search_text") + "') {this.value='';this.className='FinalSearchStyle'; } ";
            SearchText.Attributes.Add("onfocus", js);

            string strID;
            // Each option value becomes "id|WebSiteID|LanguageID", so "teacher" on site 2 with
            // language 1 becomes "teacher|2|1". Taking the part before the first pipe first makes
            // the rewrite repeatable on postbacks, where the values already carry the suffix.
            foreach (ListItem item in SearchOption.Items)
            {
                if (item.Value.Contains("|"))
                {
                    strID = item.Value.Split('|')[0];
                }
                else
                {
                    strID = item.Value;
                }
                switch (strID.ToLower() ?? "")
                {
                    case "all":
                        item.Text = Global_asax.GetTranslationText("all");
                        break;
                    case "course":
                        item.Text = Global_asax.GetTranslationText("courses");
                        break;
                    case "student":
                        item.Text = Global_asax.GetTranslationText("student");
                        break;
                    case "teacher":
                        item.Text = Global_asax.GetTranslationText("employee");
                        break;
                    case "room":
                        item.Text = Global_asax.GetTranslationText("room");
                        break;
                    case "autocomplete":
                        // The autocomplete option is a toggle; its label names the action the next
                        // click performs, based on Session["SearchAutoComplete"].
                        if (Convert.ToBoolean(Session["SearchAutoComplete"]))
                        {
                            item.Text = Global_asax.GetTranslationText("turn_suggestions_off");
                        }
                        else
                        {
                            item.Text = Global_asax.GetTranslationText("turn_suggestions_on");
                        }
                        break;
                }


                //opdater options value
                item.Value = strID + "|" + Convert.ToString((int)lvUserVariables.WebSiteID) + "|" + Convert.ToString((int)lvUserVariables.LanguageID);

            }

            // Passes the full piped value of the selected option, with site and language, as the
            // autocomplete context.
            SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;

            // Translates labels for the current view, then saves the hidden fields and the current
            // date and view back to Session so the next request can restore them; SetMemory(true)
            // parses currentViewDate, which therefore must hold dd-MM-yyyy at this point.
            ChangeLanguage();
            SetMemory(bSession: true);

            // Registers the script that scrolls the calendar towards the start of the working day.
            ScroolToAction();

        }

        /// <summary>
        /// Populate values into Homework edit window
        /// </summary>
        private void PopulateHomework()
        {
            //fill out information for the homework page 
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                //save for the row with the time
                timetableblockid.Value = Convert.ToString(Session["SchemaID"]);
                // The block id and admin server go into hidden fields so btnSaveHomework_Click, on
                // a later postback after Page_Load has cleared the Session ids, still knows which
                // block to save.
                timetableadminserver.Value = Convert.ToString(Session["SchemaAdminServer"]);

                //get the data
                string strSQL = "\r\nSELECT TimeTableBlocks_AddonInfo.HomeWork, SkemaBrikkerNewEntries.Activity, SkemaBrikkerNewEntries.StartTime, SkemaBrikkerNewEntries.EndTime\r\nFROM SkemaBrikkerNewEntries\r\nLeft Join TimeTableBlocks_AddonInfo On SkemaBrikkerNewEntries.SkemaBegivenhed_ID = TimeTableBlocks_AddonInfo.SkemaBegivenhed_ID\r\nWHERE\r\nSkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminID\r\nAND SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID\r\n";

                // The left join returns the block's activity and times even when no add-on row
                // exists yet, in which case HomeWork is DBNull. The connection from the helper is
                // used without Open, so ExecuteReader depends on it coming back already open.
                var objCommand = new SqlCommand(strSQL, LocalSQLDBConnection);
                objCommand.Parameters.AddWithValue("AdminID", timetableadminserver.Value);
                objCommand.Parameters.AddWithValue("SchemaID", timetableblockid.Value);

                var sqlHomework = objCommand.ExecuteReader();
                if (sqlHomework.HasRows)
                {
                    // Only the first row is read; the helpline label gets the activity and the
                    // start-end time appended to whatever text it already holds.
                    sqlHomework.Read();
                    // The indexer finds the HomeWork column despite the different casing because
                    // SqlDataReader falls back to a case-insensitive name lookup. A NULL value
                    // leaves the text box as it was.
                    if (sqlHomework["Homework"] != DBNull.Value)
                    {
                        txtHomework.Text = Convert.ToString(sqlHomework["Homework"]);
                    }
                    // populate info label
                    lblHomeworkHelpline.Text += "<br />" + sqlHomework["Activity"].ToString() + "<br />" + sqlHomework["StartTime"].ToString() + " - " + sqlHomework["EndTime"].ToString();
                    //close reader
                    sqlHomework.Close();
                }
            }
        }

        /// <summary>
        /// Populate values into comments edit window
        /// </summary>
        private void PopulateComments()
        {
            //save for the row with the time
            timetableblockid.Value = Convert.ToString(Session["SchemaID"]);
            // Stored before the query so btnSaveComments_Click can find the block after Page_Load
            // has cleared the Session ids.
            timetableadminserver.Value = Convert.ToString(Session["SchemaAdminServer"]);

            //fill out information for the comments page 
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Same left join as PopulateHomework, reading the Comments column instead of
                // HomeWork.
                string strSQL = "\r\nSELECT TimeTableBlocks_AddonInfo.Comments, SkemaBrikkerNewEntries.Activity, SkemaBrikkerNewEntries.StartTime, SkemaBrikkerNewEntries.EndTime\r\nFrom SkemaBrikkerNewEntries\r\nLeft Join TimeTableBlocks_AddonInfo On SkemaBrikkerNewEntries.SkemaBegivenhed_ID = TimeTableBlocks_AddonInfo.SkemaBegivenhed_ID\r\nWHERE\r\nSkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminID\r\nAnd SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID\r\n";

                var objCommand = new SqlCommand(strSQL, LocalSQLDBConnection);
                objCommand.Parameters.AddWithValue("AdminID", timetableadminserver.Value);
                objCommand.Parameters.AddWithValue("SchemaID", timetableblockid.Value);

                var sqlComments = objCommand.ExecuteReader();
                if (sqlComments.HasRows)
                {
                    sqlComments.Read();
                    if (sqlComments["Comments"] != DBNull.Value)
                    {
                        txtComments.Text = Convert.ToString(sqlComments["Comments"]);
                    }
                    // populate info label
                    lblCommentsHelpline.Text += "<br />" + sqlComments["Activity"].ToString() + "<br />" + sqlComments["StartTime"].ToString() + " - " + sqlComments["EndTime"].ToString();
                }
                // Closed whether or not a row was found; the using block then disposes the
                // connection.
                sqlComments.Close();
            }
        }

        /// <summary>
        /// Builds the absence protocol URL for the pending block, or returns an empty string when
        /// the block has no absence entry or its date lies outside the user's
        /// Absence.Protocol_MinDate to Protocol_MaxDate range. The object type passed on is derived
        /// from Session["SearchScope"].
        /// </summary>
        private string OpenAbsence()
        {
            // Clears the pending action so a later load does not repeat it.
            Session["SchemaAction"] = "";
            DataSet rsTemp = new DataSet();

            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var sSQL = new SqlCommand("SELECT top 1 RealStartDate, Activity from Absence_TimeTableNewEntries where skemabegivenhed_id = @SchemaID" + " And skemabrikkeradminservers_id = @AdminID", LocalSQLDBConnection);
                sSQL.Parameters.AddWithValue("SchemaID", Session["SchemaID"]);
                sSQL.Parameters.AddWithValue("AdminID", Session["SchemaAdminServer"]);
                var daTemp = new SqlDataAdapter(sSQL);
                daTemp.Fill(rsTemp);
            }

            // An empty result means the block has no absence registration, so no window is opened.
            if (rsTemp.Tables[0].Rows.Count == 0)
            {
                return "";
            }

            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];

            // Both bounds are inclusive: a date equal to Protocol_MinDate or Protocol_MaxDate
            // passes.
            if ((Convert.ToDateTime(rsTemp.Tables[0].Rows[0]["RealStartDate"]) < lvUserVariables.Absence.Protocol_MinDate) || (Convert.ToDateTime(rsTemp.Tables[0].Rows[0]["RealStartDate"]) > lvUserVariables.Absence.Protocol_MaxDate))
            {
                return "";
            }

            // SearchScope can hold a word from the search options or a letter copied from the Type
            // field by SetMemory, so both spellings map to the same object type; any other value
            // keeps Teacher.
            ObjectTypes lvObjectType = ObjectTypes.Teacher;
            switch (Session["SearchScope"].ToString().ToLower() ?? "")
            {
                case "student":
                case "s":
                    lvObjectType = ObjectTypes.StudentGroup;
                    break;
                case "teacher":
                case "e":

                    lvObjectType = ObjectTypes.Teacher;
                    break;
                case "course":
                case "a":
                    lvObjectType = ObjectTypes.Activity;
                    break;
                case "r":
                case "room":
                    lvObjectType = ObjectTypes.Room;
                    break;
            }
            // selectedID and username are URL-encoded, searchscope carries the enum name, and
            // currentday carries the block's date as dd-MM-yyyy.
            return "/Absence_protocol/Protocol.aspx?selectedID=" + HttpUtility.UrlEncode(Session["SchemaID"].ToString()) + "&selectedAdminServer=" + Session["SchemaAdminServer"].ToString() + "&username=" + HttpUtility.UrlEncode(Session["SearchObject"].ToString()) + "&searchscope=" + lvObjectType.ToString() + "&currentday=" + Convert.ToDateTime(rsTemp.Tables[0].Rows[0]["RealStartDate"]).ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Looks up the room, activity or teacher of the pending block. One row makes it the
        /// searched object directly; several rows fill MultiListBox and open the chooser, whose
        /// choice SelectButton_Click applies.
        /// </summary>
        private void OpenSchema()
        {
            string strSQL = "";
            DataSet rsTemp = new DataSet();


            // Only the three view actions reach here, and each query yields displayname, login,
            // ObjectType and UserTypes_ID so the code below reads every row the same way. Teachers
            // are looked up in Students by CPR and come back as ObjectTypes.Student.
            switch (Session["SchemaAction"].ToString().ToLower() ?? "")
            {
                case "view_room":
                    // ISNULL keeps the concatenation from turning NULL when the room name or
                    // number is missing.
                    strSQL = string.Format("select distinct (ISNULL(RoomName,'') + ' ' + ISNULL(RoomNumber,'')) as displayname, RoomNumber as login, {0} AS ObjectType, Null As UserTypes_ID from SkemaBrikker_Rooms where ", (int)ObjectTypes.Room);
                    strSQL += "(SkemaBrikkerAdminServers_ID = @AdminID) And (SkemaBegivenhed_ID = @SchemaID)";
                    break;
                case "view_activity":
                    strSQL = string.Format("select distinct ActivityShortDescription as displayname, activity as login, {0} AS ObjectType, Null As UserTypes_ID from SkemaBrikker_Activities where ", (int)ObjectTypes.Activity);
                    strSQL += "(SkemaBrikkerAdminServers_ID = @AdminID) And (SkemaBegivenhed_ID = @SchemaID)";
                    break;
                case "view_teacher":
                    strSQL = string.Format("select distinct FullName AS displayname, STUDIENR AS login, {0} AS ObjectType, Students.UserTypes_ID from Students where ", (int)ObjectTypes.Student);
                    strSQL += " CPR in (select CPR from SkemaBrikker_Teachers where (SkemaBrikkerAdminServers_ID = @AdminID) And (SkemaBegivenhed_ID = @SchemaID))";
                    break;
            }
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var sSQL = new SqlCommand(strSQL, LocalSQLDBConnection);
                sSQL.Parameters.AddWithValue("AdminID", Session["SchemaAdminServer"]);
                sSQL.Parameters.AddWithValue("SchemaID", Session["SchemaID"]);
                var daTemp = new SqlDataAdapter(sSQL);
                daTemp.Fill(rsTemp);
            }

            // Each list value packs login, numeric object type and display name with "¤" between
            // them, the layout SelectButton_Click splits apart.
            if ((rsTemp.Tables[0].Rows.Count > 1))
            {
                //Flere end èt svar
                ListItem tempItem;
                foreach (DataRow myRow in rsTemp.Tables[0].Rows)
                {
                    tempItem = new ListItem();
                    // Employees get their login appended to the text so two people with the same
                    // name stay distinguishable; && stops the UserTypes_ID cast for rows that are
                    // not Student, where that column is NULL.
                    if (((ObjectTypes)myRow["ObjectType"] == ObjectTypes.Student) && ((UserTypes)myRow["UserTypes_ID"] == UserTypes.Employee))
                    {
                        tempItem.Text = myRow["displayname"].ToString() + "-" + myRow["login"].ToString();
                    }
                    else
                    {
                        tempItem.Text = Convert.ToString(myRow["displayname"]);
                    }
                    tempItem.Value = myRow["login"].ToString() + "¤" + Convert.ToInt32(myRow["ObjectType"]).ToString() + "¤" + myRow["displayname"].ToString();
                    MultiListBox.Items.Add(tempItem);
                }


                // The popup header follows the first row's type; all rows of one query share the
                // same type.
                switch ((ObjectTypes)rsTemp.Tables[0].Rows[0]["ObjectType"])
                {
                    case ObjectTypes.Activity:
                        MultiHeaderLbl.Text = Global_asax.GetTranslationText("multiple_courses");
                        break;
                    case ObjectTypes.Student:
                        MultiHeaderLbl.Text = Global_asax.GetTranslationText("multiple_teachers");
                        break;
                    case ObjectTypes.Room:
                        MultiHeaderLbl.Text = Global_asax.GetTranslationText("multiple_rooms");
                        break;
                }
                Multi_Close.Text = Global_asax.GetTranslationText("show");

                MultiPopupDialog.Show();
            }
            else if (rsTemp.Tables[0].Rows.Count == 1)
            {
                // Type gets the numeric ObjectTypes value as text rather than a letter.
                // DisplayName escapes apostrophes because it is later placed inside client script
                // strings.
                Login.Value = Convert.ToString(rsTemp.Tables[0].Rows[0]["Login"]);

                SearchText.Text = Convert.ToString(rsTemp.Tables[0].Rows[0]["DISPLAYNAME"]);
                DisplayName.Value = rsTemp.Tables[0].Rows[0]["DISPLAYNAME"].ToString().Replace("'", "\\'");
                Type.Value = rsTemp.Tables[0].Rows[0]["ObjectType"].ToString();
                Session["SearchObject"] = rsTemp.Tables[0].Rows[0]["Login"];

                // Maps the object type to a search scope word. Rows from the teacher query carry
                // ObjectTypes.Student, which no case lists, so SearchScope keeps its previous
                // value for them; the group types keep it as well.
                switch ((ObjectTypes)rsTemp.Tables[0].Rows[0]["ObjectType"])
                {
                    case ObjectTypes.Group:
                    case ObjectTypes.Holdelement:
                    case ObjectTypes.StudentGroup:
                        break;
                    case ObjectTypes.Activity:
                        Session["SearchScope"] = "course";
                        break;
                    case ObjectTypes.Teacher:
                    case ObjectTypes.Employee:
                        Session["SearchScope"] = "teacher";
                        break;
                    case ObjectTypes.Room:
                        Session["SearchScope"] = "room";
                        break;

                }
            }

        }


        /// <summary>
        /// Toggles the internet block for the students of the pending block. With no InternetBlock
        /// rows for the block it adds them, otherwise it removes them; in both cases the current
        /// rows go to Global_asax.InternetBlockAddRemove when the block starts within a minute or
        /// has already started, and a removal deletes the rows at the end.
        /// </summary>
        private void BlockSchema()
        {
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // True means add, false means remove; decided below by whether any InternetBlock
                // row already exists for this block.
                bool addRemove = false;

                object SchemaID = Session["SchemaID"];
                object SchemaAdminServer = Session["SchemaAdminServer"];



                string SQLStatement = @"
Select 1 
From InternetBlock 
where 
(SkemaBrikkerAdminServers_ID = @AdminServerID) 
And (SkemaBegivenhed_ID = @SchemaID)
";
                var objCommand = new SqlCommand(SQLStatement, LocalSQLDBConnection);
                objCommand.Parameters.AddWithValue("AdminServerID", SchemaAdminServer);
                objCommand.Parameters.AddWithValue("SchemaID", SchemaID);
                // Only the presence of a row matters. The reader is closed before the next command
                // because a connection without multiple active result sets allows one open reader
                // at a time.
                var dataReader = objCommand.ExecuteReader();

                //ADD if empty
                if (!dataReader.HasRows)
                {
                    addRemove = true;
                }


                dataReader.Close();


                SQLStatement = "";


                // The insert adds one row per student whose activity equals the block's, taking
                // BlockFrom and BlockTo from the block's real start and end, the acting user as
                // ByUserName and PutInADGroup from the settings linked to the student's template.
                if (addRemove)
                {
                    SQLStatement = @"
INSERT INTO InternetBlock (UserName, BlockFrom, BlockTo, ByUserName, PutInADGroup, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Activity) 
SELECT Distinct Students.STUDIENR AS UserName
, SkemaBrikkerNewEntries.RealStartDateTime AS BlockFrom 
, SkemaBrikkerNewEntries.RealEndDateTime AS BlockTo
, @Username As ByUserName
, InternetBlockSettings.PutInADGroup, SkemaBrikkerNewEntries.SkemaBegivenhed_ID, SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID, SkemaBrikkerNewEntries.Activity as Activity
FROM Students
Join SkemaBrikkerNewEntries On (Students.Aktivitet = SkemaBrikkerNewEntries.Activity)
Join ConfigurationTable On (ConfigurationTable.Number = students.PrimaryTemplateNumber)
Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID)
Where
(SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID) AND (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminServerID)
";
                }


                // Appended to the insert so both run as one batch: the insert produces no result
                // set, so Tables[0] below is this select, and it already sees the new rows. Only
                // rows whose BlockTo has not passed are returned, ordered by domain and user name.
                SQLStatement += @"
Select Distinct InternetBlock.ID, InternetBlock.UserName, InternetBlock.PutInADGroup
, Students.UserDomain As Domain
From InternetBlock
Join Students On (Students.Studienr = InternetBlock.Username)
Join ConfigurationTable On (ConfigurationTable.Number = Students.PrimaryTemplateNumber)
Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID)
WHERE
(SkemaBegivenhed_ID = @SchemaID) And (SkemaBrikkerAdminServers_ID = @AdminServerID)
And (BlockTo >= GETDATE())
Order By Students.UserDomain, Username
";

                var sqlCommand2 = new SqlCommand(SQLStatement, LocalSQLDBConnection);
                sqlCommand2.Parameters.AddWithValue("Username", Session["UserName"]);
                sqlCommand2.Parameters.AddWithValue("AdminServerID", SchemaAdminServer);
                sqlCommand2.Parameters.AddWithValue("SchemaID", SchemaID);
                DataSet adapDataSet = new DataSet();
                var sDa2 = new SqlDataAdapter(sqlCommand2);
                {
                    sDa2.Fill(adapDataSet);
                }
                // Nothing is passed on when no current row exists.
                if (adapDataSet.Tables[0].Rows.Count > 0)
                {
                    // The block's first RealStartDateTime decides whether the change is passed on
                    // now.
                    SQLStatement = "select Top 1 RealStartDateTime from SkemaBrikkerNewEntries where (SkemaBrikkerAdminServers_ID = @AdminServerID) And (SkemaBegivenhed_ID = @SchemaID)";
                    var sqlCommand5 = new SqlCommand(SQLStatement, LocalSQLDBConnection);
                    sqlCommand5.Parameters.AddWithValue("AdminServerID", SchemaAdminServer);
                    sqlCommand5.Parameters.AddWithValue("SchemaID", SchemaID);
                    var dataReader2 = sqlCommand5.ExecuteReader();
                    dataReader2.Read();
                    DateTime time2 = Convert.ToDateTime(dataReader2["RealStartDateTime"]);
                    dataReader2.Close();
                    // Acts when the block starts within one minute or has already begun: a block
                    // starting at 10:00 is passed on from 09:59 onward, while an earlier toggle
                    // only changes the table.
                    if (time2.AddMinutes(-1.0) <= DateTime.Now)
                    {
                        Global_asax.InternetBlockAddRemove(adapDataSet, addRemove);
                    }
                }

                // Removal deletes after the select above, so the list passed on still held the
                // rows being removed.
                if (!addRemove)
                {
                    SQLStatement = "DELETE FROM InternetBlock WHERE (SkemaBegivenhed_ID = @SchemaID) AND (SkemaBrikkerAdminServers_ID = @AdminServerID)";
                    var sqlCommand3 = new SqlCommand(SQLStatement, LocalSQLDBConnection);
                    sqlCommand3.Parameters.AddWithValue("AdminServerID", SchemaAdminServer);
                    sqlCommand3.Parameters.AddWithValue("SchemaID", SchemaID);
                    sqlCommand3.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Builds Session["SelectedObjects"], a table of ObjectType, UserTypes_ID, UserName and
        /// Name for the pending block: its students by default, or its activities when IsActivity
        /// is true. Nothing in Session changes when no admin server is stored.
        /// </summary>
        private void MakeRecordSet(bool IsActivity = false)
        {

            if (Session["SchemaAdminServer"] == null || Session["SchemaAdminServer"].ToString() == "")
            {
                return;
            }

            DataTable dtTemp = new DataTable();
            dtTemp.Columns.Add("ObjectType", typeof(ObjectTypes));
            dtTemp.Columns.Add("UserTypes_ID", typeof(UserTypes));
            dtTemp.Columns.Add("UserName");
            dtTemp.Columns.Add("Name");
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                object SchemaAdminServer = Session["SchemaAdminServer"];
                object SchemaID = Session["SchemaID"];

                string Query;
                if (IsActivity)
                {
                    Query = string.Format(@"
Select Distinct Activity as username, {0} As ObjectType, ActivityDescription As Name
From SkemaBrikkerNewEntries
where
(SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminServerID)
And (SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID) 
", (int)ObjectTypes.Activity);

                }
                else
                {
                    // Students are reached through SkemaBrikker_Students by CPR; DISTINCT on both
                    // the inner Students select and the result keeps each person to one row per
                    // distinct login and name.
                    Query = string.Format(@"
SELECT DISTINCT Students.STUDIENR AS USERNAME, {0} AS ObjectType, Students.UserTypes_ID, Students.FullName As Name
FROM SkemaBrikkerNewEntries
Join SkemaBrikker_Students On (SkemaBrikkerNewEntries.SkemaBegivenhed_ID = SkemaBrikker_Students.SkemaBegivenhed_ID) And (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = SkemaBrikker_Students.SkemaBrikkerAdminServers_ID)
Join (Select Distinct CPR, FullName, Studienr, UserTypes_ID From Students) As Students On (SkemaBrikker_Students.CPR = Students.cpr)
Where
(SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminServerID)
And (SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID)
", (int)ObjectTypes.Student);
                }
                //Tilføj alle elever

                var objCommand = new SqlCommand(Query, LocalSQLDBConnection);
                objCommand.Parameters.AddWithValue("AdminServerID", SchemaAdminServer);
                objCommand.Parameters.AddWithValue("SchemaID", SchemaID);

                var Reader = objCommand.ExecuteReader();
                while (Reader.Read())
                {
                    DataRow myRow = dtTemp.NewRow();
                    myRow["ObjectType"] = Reader["ObjectType"];
                    myRow["UserName"] = Reader["USERNAME"];
                    myRow["Name"] = Reader["Name"];
                    // Only student rows read UserTypes_ID; the activity query has no such column,
                    // and reading it would throw IndexOutOfRangeException.
                    if ((ObjectTypes)Reader["ObjectType"] == ObjectTypes.Student)
                    {
                        myRow["UserTypes_ID"] = (UserTypes)Reader["UserTypes_ID"];
                    }
                    dtTemp.Rows.Add(myRow);
                }
                Reader.Close();
            }
            // Replaces any earlier table in Session, even with an empty one.
            Session["SelectedObjects"] = dtTemp;
        }

        /// <summary>
        /// Moves the search and view state between the hidden fields and Session: true saves the
        /// page values, false restores them on a first load. In both cases an empty search box is
        /// then filled with the display name.
        /// </summary>
        private void SetMemory(bool bSession)
        {

            if (bSession)
            {
                // SearchScope is saved from Type, so it can hold a letter, an option word or a
                // numeric type depending on how Type was set; OpenAbsence and the type switches
                // accept several of these spellings.
                Session["SearchObject"] = Login.Value;
                Session["SearchText"] = SearchPrefix.Value;
                Session["SearchScope"] = Type.Value;
                Session["SearchDisplayname"] = DisplayName.Value;

                // Throws FormatException when currentViewDate is not in dd-MM-yyyy form.
                Session["currentViewDate"] = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                Session["currentViewType"] = currentViewType.Text;
            }
            else
            {
                // A pending LookupUser wins: Page_Load fills the fields from it afterwards, so
                // restoring from Session is skipped.
                if (Convert.ToString(Session["LookupUser"]) == "")
                {

                    Login.Value = Convert.ToString(Session["SearchObject"]);
                    SearchPrefix.Value = Convert.ToString(Session["SearchText"]);
                    Domain.Value = Convert.ToString(Session["Domain"]);
                    Type.Value = Convert.ToString(Session["SearchScope"]);
                    DisplayName.Value = Convert.ToString(Session["SearchDisplayname"]);

                    // With no remembered date the view opens on today.
                    if (Session["currentViewDate"] == null)
                    {
                        currentViewDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
                    }
                    else if ((DateTime)Session["currentViewDate"] == DateTime.MinValue)
                    {
                        currentViewDate.Text = Convert.ToDateTime(Session["currentViewDate"]).ToString("dd-MM-yyyy");
                    }

                    // An empty remembered view type keeps the label's current value.
                    if ((Session["currentViewType"] != null))
                    {
                        if (Session["currentViewType"].ToString() != "")
                        {
                            currentViewType.Text = Convert.ToString(Session["currentViewType"]);
                        }
                    }
                }
            }

            // An empty search box falls back to the current display name.
            if (string.IsNullOrEmpty(SearchText.Text))
            {
                SearchText.Text = DisplayName.Value;
            }

        }

        /// <summary>
        /// Writes every translated label, tooltip and title for the current language, picks the
        /// Today tooltip by view type, and refreshes the static name arrays and strings the drawing
        /// methods read. It runs twice per request, from Page_Load and from UpdateDatabind, so the
        /// second call sees any view change made by a click handler.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];

            lblDisplaySchoolName.Text = Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].DisplayName;
            lblSchoolAddress.Text = Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].Address;
            SearchHeaderLbl.Text = Global_asax.GetTranslationText("search_results");
            this.Page.Title = Global_asax.GetTranslationText("web_timetable");
            PeriodBackButton.ToolTip = Global_asax.GetTranslationText("previous");

            // The Today button returns to today in DayView and to the current week or month in the
            // other views; an unknown view type leaves the tooltip unset.
            switch (currentViewType.Text ?? "")
            {
                case "DayView":
                    TodayButton.ToolTip = Global_asax.GetTranslationText("today");
                    break;
                case "SchemaView":
                    TodayButton.ToolTip = Global_asax.GetTranslationText("current_week");
                    break;
                case "WeekView":
                    TodayButton.ToolTip = Global_asax.GetTranslationText("current_week");
                    break;
                case "MonthView":
                    TodayButton.ToolTip = Global_asax.GetTranslationText("current_month");
                    break;
            }

            PeriodNextButton.ToolTip = Global_asax.GetTranslationText("next");
            DayViewButton.ToolTip = Global_asax.GetTranslationText("daily_view");
            SchemaViewButton.ToolTip = Global_asax.GetTranslationText("timetable_view");
            WeekViewButton.ToolTip = Global_asax.GetTranslationText("weekly_view");
            MonthViewButton.ToolTip = Global_asax.GetTranslationText("monthly_view");
            PrintViewButton.ToolTip = Global_asax.GetTranslationText("print_current_view");
            NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("nothing_found");
            NoneConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            DayHeaderTitle = Global_asax.GetTranslationText("show_this_date");
            SearchResultTitle = Global_asax.GetTranslationText("select");
            sWeekDisplayText = Global_asax.GetTranslationText("week");

            //Reload day names when the language has changed
            if ((weekDayNames[0] ?? "") != (Global_asax.GetTranslationText("sunday") ?? "") | string.IsNullOrEmpty(weekDayNames[0]))
            {
                // Entry 0 acts as a language marker: a different translation of "sunday", or an
                // empty entry, reloads all seven names in DayOfWeek order. The | operator
                // evaluates both conditions.
                weekDayNames[0] = Global_asax.GetTranslationText("sunday");
                weekDayNames[1] = Global_asax.GetTranslationText("monday");
                weekDayNames[2] = Global_asax.GetTranslationText("tuesday");
                weekDayNames[3] = Global_asax.GetTranslationText("wednesday");
                weekDayNames[4] = Global_asax.GetTranslationText("thursday");
                weekDayNames[5] = Global_asax.GetTranslationText("friday");
                weekDayNames[6] = Global_asax.GetTranslationText("saturday");
            }

            //Reload month names when the language has changed
            if ((monthNames[4] ?? "") != (Global_asax.GetTranslationText("may") ?? "") | string.IsNullOrEmpty(monthNames[0]))
            {
                // Entry 4 ("may") is the marker here, while the empty test looks at entry 0; the
                // "marts" key is used as it stands.
                monthNames[0] = Global_asax.GetTranslationText("january");
                monthNames[1] = Global_asax.GetTranslationText("february");
                monthNames[2] = Global_asax.GetTranslationText("marts");
                monthNames[3] = Global_asax.GetTranslationText("april");
                monthNames[4] = Global_asax.GetTranslationText("may");
                monthNames[5] = Global_asax.GetTranslationText("june");
                monthNames[6] = Global_asax.GetTranslationText("july");
                monthNames[7] = Global_asax.GetTranslationText("august");
                monthNames[8] = Global_asax.GetTranslationText("september");
                monthNames[9] = Global_asax.GetTranslationText("october");
                monthNames[10] = Global_asax.GetTranslationText("november");
                monthNames[11] = Global_asax.GetTranslationText("december");
            }

            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }

        /// <summary>
        /// Loads the first WebSchemaSettings row into the static settings fields. With no row the
        /// statics keep their current values, which are the defaults on a fresh process or whatever
        /// an earlier request read.
        /// </summary>
        protected void ReadSettingsFromDB()
        {
            string strSQL;

            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Read as a single settings row; only the first row returned is used.
                strSQL = "SELECT TOP 1 StartWorkHour, EndWorkHour, SaturdayOffHour, SundayOffHour, StartupView, ScrollToOnHour,ShowTimeOnBlocks FROM WebSchemaSettings";

                var objCommand = new SqlCommand(strSQL, LocalSQLDBConnection);
                var ServerInfo = objCommand.ExecuteReader();

                if (!ServerInfo.HasRows)
                {
                    ServerInfo.Close();
                    LocalSQLDBConnection.Close();
                    return;
                }

                ServerInfo.Read();

                // Only the hour is kept: the value is turned into text and cut at the first colon,
                // so "08:30:00" gives 8 and a plain 8 gives 8; minutes are dropped.
                StartWorkHour = Convert.ToInt32(Convert.ToString(ServerInfo["StartWorkHour"]).Split(':')[0]);
                EndWorkHour = Convert.ToInt32(Convert.ToString(ServerInfo["EndWorkHour"]).Split(':')[0]);
                // Stored negated: a true SaturdayOffHour column makes IsSaturdayOffHour false, so
                // Saturday keeps its working-hour shading in GenerateDayView_Background.
                IsSaturdayOffHour = Convert.ToBoolean(!(Convert.ToBoolean(ServerInfo["SaturdayOffHour"])));
                IsSundayOffHour = Convert.ToBoolean(!(Convert.ToBoolean(ServerInfo["SundayOffHour"])));
                // Overwrites the startup view for all later first loads in the process.
                strStartupView = Convert.ToString(ServerInfo["StartupView"]);
                ScrollToOnHour = Convert.ToBoolean(ServerInfo["ScrollToOnHour"]);
                ShowTimeOnBlocks = Convert.ToBoolean(ServerInfo["ShowTimeOnBlocks"]);

                ServerInfo.Close();
            }
        }

        private void WebTimeTable_LoadComplete(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Registers a startup script that sets the scrollTop of the innerCalendar element. The
        /// factor 60 matches one pixel per minute, the scale AddAppointments uses for box heights
        /// and offsets.
        /// </summary>
        private void ScroolToAction()
        {

            if (ScrollToOnHour)
            {
                // Scrolls to one hour before the working day plus one pixel: StartWorkHour 8 gives
                // 7*60+1 = 421. For 0 or 1 there is no earlier hour, so 0 gives 1 and 1 gives 61.
                if (StartWorkHour > 1)
                {
                    string script = "<script language='javascript' type='text/javascript'>";
                    script += "var objDiv = document.getElementById('innerCalendar');objDiv.scrollTop = " + ((StartWorkHour - 1) * 60 + 1).ToString() + ";";
                    script += "</script>";
                    // addScriptTags is false because the string carries its own script element;
                    // the key ScrollAbsolute allows one registration per page.
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScrollAbsolute", script, false);
                }
                else
                {
                    string script = "<script language='javascript' type='text/javascript'>";
                    script += "var objDiv = document.getElementById('innerCalendar');objDiv.scrollTop = " + (StartWorkHour * 60 + 1).ToString() + ";";
                    script += "</script> ";
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScrollAbsolute", script, false);
                }
            }
        }

        /// <summary>
        /// Draws the page after every event handler of the request has run.
        /// </summary>
        private void WebTimeTable_PreRender(object sender, EventArgs e)
        {
            UpdateDatabind();
        }

        /// <summary>
        /// Stores the chosen option id as the search scope and refreshes the autocomplete context.
        /// The autocomplete option is a toggle rather than a scope: it flips
        /// Session["SearchAutoComplete"], clears the selection and relabels itself.
        /// </summary>
        protected void SearchOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            Session["SearchScope"] = SearchOption.SelectedValue.Split('|')[0].ToLower();

            if (SearchOption.SelectedValue.Split('|')[0].ToLower() == "autocomplete")
            {
                // Convert.ToBoolean(null) is false, so the first toggle in a session turns
                // suggestions on.
                Session["SearchAutoComplete"] = !Convert.ToBoolean(Session["SearchAutoComplete"]);
                SearchOption.ClearSelection();

                foreach (ListItem Item in SearchOption.Items)
                {
                    if (Item.Value.Split('|')[0].ToLower() == "autocomplete")
                    {
                        if (Convert.ToBoolean(Session["SearchAutoComplete"]))
                        {
                            Item.Text = Global_asax.GetTranslationText("turn_suggestions_off");
                        }
                        else
                        {
                            Item.Text = Global_asax.GetTranslationText("turn_suggestions_on");
                        }
                    }
                }

                SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;
            }
            else
            {
                SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;
            }

            if (!string.IsNullOrEmpty(SearchText.Text))
            {
                SearchText.CssClass = "";
            }
        }

        /// <summary>
        /// Searches only for real text, meaning neither the placeholder nor blank.
        /// MakeSearchResultForPopup leaves SearchHits empty for no hits, starts it with "one" for a
        /// single hit already applied to the hidden fields, or fills it with result table markup.
        /// </summary>
        protected void StartSearch_Click(object sender, EventArgs e)
        {
            if ((SearchText.Text ?? "") != (Global_asax.GetTranslationText("enter_search_text") ?? "") & SearchText.Text.Trim().Length > 0)
            {
                SearchHits.Text = "";
                MakeSearchResultForPopup(SearchText.Text);

                if (string.IsNullOrEmpty(SearchHits.Text))
                {
                    // No hits: reset the search state in Session and the search box, then show the
                    // dialog with the message.
                    SearchHits.Text = "None found!";

                    SearchText.Text = Global_asax.GetTranslationText("enter_search_text");
                    SearchText.CssClass = "StartSearchStyle";
                    Session["SearchObject"] = "";
                    Session["SearchText"] = "";
                    Session["SearchScope"] = SearchOption.SelectedValue.Split('|')[0];
                    Session["SearchDisplayname"] = "";
                    Session["Precise"] = 0;

                    SearchResultsDialog.Show();
                }
                else
                {
                    // A single-hit result starts with "one" followed by padding rows, so only the
                    // opening characters are compared; any other text is a hit list and opens the
                    // dialog.
                    if (SearchHits.Text.Substring(0, Global_asax.userManagement.LowestLength(3, SearchHits.Text)) != "one")
                    {
                        SearchResultsDialog.Show();
                    }
                }
            }
            else
            {
                // Placeholder or blank: reset to an empty search without querying.
                SearchText.Text = Global_asax.GetTranslationText("enter_search_text");
                SearchText.CssClass = "StartSearchStyle";
                Session["SearchObject"] = "";
                Session["SearchText"] = "";
                Session["SearchScope"] = SearchOption.SelectedValue.Split('|')[0];
                Session["SearchDisplayname"] = "";
                Session["Precise"] = 0;
            }
        }

        /// <summary>
        /// Builds and runs a search query for the scope chosen in SearchOption and turns the rows
        /// into SearchHits.Text. With one row the object is applied to the hidden fields and the
        /// text starts with "one"; with several an HTML table of clickable rows is built, grouped
        /// by type and padded with empty rows.
        /// </summary>
        public void MakeSearchResultForPopup(string sSearchString)
        {
            StringBuilder SearchHitsText = new StringBuilder();
            StringBuilder SearchHitText = new StringBuilder();

            // Each select takes at most maxHits rows; the all-types query unions four such
            // selects, so it can return up to 160 rows before the row limit in the table loop.
            int maxHits = 40;
            bool Precise = false;
            string LoginValue = Login.Value;
            string NameValue = DisplayName.Value;
            // Precise mode matches the current Login and DisplayName values instead of a prefix of
            // the typed text; it needs both fields non-empty, and & evaluates both tests.
            if (!string.IsNullOrEmpty(LoginValue) & !string.IsNullOrEmpty(NameValue))
            {
                Precise = true;
            }

            switch (SearchOption.SelectedValue.Split('|')[0].ToLower() ?? "")
            {
                // Courses match on the activity code: exactly in precise mode, by prefix
                // otherwise.
                case "course":

                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " aktivitet AS ID, ");
                    SearchHitsText.AppendLine("kort_betegnelse AS DISPLAYNAME, ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, ", (int)ObjectTypes.Activity));
                    SearchHitsText.AppendLine("aktivitet AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Table_Aktivitet ");
                    if (Precise)
                    {
                        SearchHitsText.AppendLine("WHERE (AKTIVITET = @LoginValue) ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("WHERE (AKTIVITET like @SearchQuery) ");
                    }
                    SearchHitsText.AppendLine(" ORDER BY DISPLAYNAME");
                    break;
                case "student":
                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.students.STUDIENR AS ID, ");
                    SearchHitsText.AppendLine("Fullname AS DISPLAYNAME , ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, UserTypes_ID, ", (int)ObjectTypes.Student));
                    SearchHitsText.AppendLine("STUDIENR AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Students ");
                    // UserTypes_ID 1 selects students here and 0 selects employees in the teacher
                    // branch, the same literals CountAppointments uses.
                    SearchHitsText.AppendLine("WHERE UserTypes_ID = 1 ");
                    if (Precise)
                    {
                        // LIKE without wildcards in the parameters acts as an equality test, apart
                        // from pattern characters that the stored values themselves contain.
                        SearchHitsText.AppendLine("AND (Fullname like @DisplayName ");
                        SearchHitsText.AppendLine("AND STUDIENR like @LoginValue) ");
                    }
                    else
                    {
                        // Prefix match against surname, full name or login.
                        SearchHitsText.AppendLine("AND (EFTERNAVN like @SearchQuery ");
                        SearchHitsText.AppendLine("OR Fullname like @SearchQuery ");
                        SearchHitsText.AppendLine("OR STUDIENR like @SearchQuery) ");
                    }
                    SearchHitsText.AppendLine(" ORDER BY DISPLAYNAME");
                    break;
                case "teacher":
                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.students.STUDIENR AS ID, ");
                    SearchHitsText.AppendLine("Fullname AS DISPLAYNAME, ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, UserTypes_ID, ", (int)ObjectTypes.Student));
                    SearchHitsText.AppendLine("STUDIENR AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Students ");
                    SearchHitsText.AppendLine("WHERE UserTypes_ID = 0 ");
                    if (Precise)
                    {
                        SearchHitsText.AppendLine("AND (Fullname like @DisplayName ");
                        SearchHitsText.AppendLine("AND STUDIENR like @LoginValue) ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("AND (EFTERNAVN like @SearchQuery ");
                        SearchHitsText.AppendLine("OR Fullname like @SearchQuery ");
                        SearchHitsText.AppendLine("OR STUDIENR like @SearchQuery) ");
                    }
                    SearchHitsText.AppendLine(" ORDER BY DISPLAYNAME");

                    break;
                case "room":
                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.SkemaBrikker_Rooms.RoomNumber AS ID, ");
                    SearchHitsText.AppendLine("(dbo.SkemaBrikker_Rooms.RoomName + ' ' + dbo.SkemaBrikker_Rooms.RoomNumber) AS DISPLAYNAME , ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, ", (int)ObjectTypes.Room));
                    SearchHitsText.AppendLine("RoomNumber AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.SkemaBrikker_Rooms ");
                    if (Precise)
                    {
                        SearchHitsText.AppendLine("WHERE RoomName = @DisplayName ");
                        SearchHitsText.AppendLine("AND RoomNumber = @LoginValue ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("WHERE RoomNumber like @SearchQuery ");
                        SearchHitsText.AppendLine("OR RoomName like @SearchQuery ");
                    }
                    SearchHitsText.AppendLine(" ORDER BY DISPLAYNAME");
                    break;
                default:
                    // All types: a union of activities, students, rooms and employees, each
                    // limited to maxHits, with UNION dropping duplicate rows. The final ORDER BY
                    // ObjectType, DISPLAYNAME keeps each type's rows together, which the grouping
                    // of the hit table relies on.
                    SearchHitsText.AppendLine("(SELECT DISTINCT TOP " + maxHits + " aktivitet AS ID, ");
                    SearchHitsText.AppendLine("kort_betegnelse AS DISPLAYNAME, ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, Null As UserTypes_ID, ", (int)ObjectTypes.Activity));
                    SearchHitsText.AppendLine("aktivitet AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Table_Aktivitet ");
                    if (Precise)
                    {
                        // The precise activity match in this branch compares the code with
                        // DisplayName, while the course branch compares it with LoginValue.
                        SearchHitsText.AppendLine("WHERE AKTIVITET = @DisplayName ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("WHERE AKTIVITET like @SearchQuery ");
                    }
                    SearchHitsText.AppendLine("UNION ");
                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.students.STUDIENR AS ID, ");
                    SearchHitsText.AppendLine("Fullname AS DISPLAYNAME , ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, UserTypes_ID, ", (int)ObjectTypes.Student));
                    SearchHitsText.AppendLine("STUDIENR AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Students ");
                    SearchHitsText.AppendLine("WHERE UserTypes_ID = 1 ");

                    if (Precise)
                    {
                        SearchHitsText.AppendLine("AND (Fullname = @DisplayName ");
                        SearchHitsText.AppendLine("AND STUDIENR = @LoginValue) ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("AND (EFTERNAVN like @SearchQuery ");
                        SearchHitsText.AppendLine("OR Fullname like @SearchQuery ");
                        SearchHitsText.AppendLine("OR STUDIENR like @SearchQuery) ");
                    }

                    SearchHitsText.AppendLine("UNION ");

                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.SkemaBrikker_Rooms.RoomNumber AS ID, ");
                    SearchHitsText.AppendLine("(dbo.SkemaBrikker_Rooms.RoomName + ' ' + dbo.SkemaBrikker_Rooms.RoomNumber) AS DISPLAYNAME , ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, Null As UserTypes_ID, ", (int)ObjectTypes.Room));
                    SearchHitsText.AppendLine("RoomNumber AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.SkemaBrikker_Rooms ");
                    if (Precise)
                    {
                        SearchHitsText.AppendLine("WHERE RoomName = @DisplayName ");
                        SearchHitsText.AppendLine("AND RoomNumber = @LoginValue ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("WHERE RoomNumber like @SearchQuery ");
                        SearchHitsText.AppendLine("OR RoomName like @SearchQuery ");
                    }
                    SearchHitsText.AppendLine("UNION ");
                    SearchHitsText.AppendLine("SELECT DISTINCT TOP " + maxHits + " dbo.students.STUDIENR AS ID, ");
                    SearchHitsText.AppendLine("Fullname AS DISPLAYNAME , ");
                    SearchHitsText.AppendLine(string.Format("{0} AS ObjectType, UserTypes_ID, ", (int)ObjectTypes.Student));
                    SearchHitsText.AppendLine("STUDIENR AS LOGIN ");
                    SearchHitsText.AppendLine("FROM dbo.Students ");
                    SearchHitsText.AppendLine("WHERE UserTypes_ID = 0 ");
                    if (Precise)
                    {
                        SearchHitsText.AppendLine("AND (Fullname like @DisplayName ");
                        SearchHitsText.AppendLine("AND STUDIENR like @LoginValue) ");
                    }
                    else
                    {
                        SearchHitsText.AppendLine("AND (EFTERNAVN like @SearchQuery ");
                        SearchHitsText.AppendLine("OR Fullname like @SearchQuery ");
                        SearchHitsText.AppendLine("OR STUDIENR like @SearchQuery) ");
                    }
                    SearchHitsText.AppendLine(") ORDER BY ObjectType, DISPLAYNAME");

                    break;
            }

            int iCounter = 0;
            DataSet rsSearchHits = new DataSet();
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(SearchHitsText.ToString(), LocalSQLDBConnection);
                Command.Parameters.AddWithValue("DisplayName", NameValue);
                Command.Parameters.AddWithValue("LoginValue", LoginValue);
                // SearchQuery is the typed text with a trailing %, so "ab" becomes "ab%" and
                // matches values starting with ab. All three parameters are added whatever the
                // built query references.
                Command.Parameters.AddWithValue("SearchQuery", sSearchString + "%");
                SqlDataAdapter da2 = new SqlDataAdapter(Command);
                da2.Fill(rsSearchHits);
            }

            if (rsSearchHits.Tables[0].Rows.Count == 0)
            {
                SearchHitText.Clear();
            }
            else
            {
                if (rsSearchHits.Tables[0].Rows.Count == 1)
                {
                    SearchHitText.Clear();
                    // Marker read by StartSearch_Click: the hit is applied right here, so no
                    // dialog is needed.
                    SearchHitText.Append("one");

                    Login.Value = Convert.ToString(rsSearchHits.Tables[0].Rows[0]["Login"]);
                    SearchText.Text = Convert.ToString(rsSearchHits.Tables[0].Rows[0]["DISPLAYNAME"]);
                    // Apostrophes are escaped because DisplayName is later placed in client script
                    // strings.
                    DisplayName.Value = rsSearchHits.Tables[0].Rows[0]["DISPLAYNAME"].ToString().Replace("'", "\\'");
                    DataRow hit = rsSearchHits.Tables[0].Rows[0];
                    // For person rows the UserTypes_ID value is cast to ObjectTypes and that
                    // member's name is used; other rows use their own ObjectType name. The result
                    // is lower-cased.
                    Type.Value = ((ObjectTypes)hit["ObjectType"] == ObjectTypes.Student ? (ObjectTypes)hit["UserTypes_ID"] : (ObjectTypes)hit["ObjectType"]).ToString().ToLower();
                }
                else
                {
                    SearchHitText.Append("<table cellspacing='0px' class='tableResult' style='width:100%;margin:0px;padding:0px;'>");

                    // Tracks the type of the previous row: the first row of each type gets the
                    // "First" cell classes and the translated type label, later rows of the same
                    // type an empty label.
                    ObjectTypes? LastObjectType = null;
                    string objectName = "";
                    iCounter = 0;
                    foreach (DataRow myRow in rsSearchHits.Tables[0].Rows)
                    {
                        bool bFirstInGroup = false;

                        if (LastObjectType.HasValue && LastObjectType == (ObjectTypes)myRow["ObjectType"])
                        {
                            objectName = "";
                        }
                        else
                        {
                            LastObjectType = (ObjectTypes)myRow["ObjectType"];
                            bFirstInGroup = true;
                            switch ((ObjectTypes)myRow["ObjectType"])
                            {
                                case ObjectTypes.Student:
                                    switch ((UserTypes)myRow["UserTypes_ID"])
                                    {
                                        case UserTypes.Employee:
                                            objectName = Global_asax.GetTranslationText("employee");
                                            break;
                                        case UserTypes.Student:
                                            objectName = Global_asax.GetTranslationText("student");
                                            break;
                                    }
                                    break;
                                case ObjectTypes.Activity:
                                    objectName = Global_asax.GetTranslationText("courses");
                                    break;
                                case ObjectTypes.Room:
                                    objectName = Global_asax.GetTranslationText("room");
                                    break;
                            }
                        }



                        SearchHitText.Append("<tr class='popuplistItem' onMouseOver=\"this.className='popuphighlightedListItem';\" onMouseOut=\"this.className='popuplistItem';\"");
                        // Clicking a row copies LOGIN, DISPLAYNAME and a one-letter type code into
                        // the client fields Login, SearchText, DisplayName and Type, then clicks
                        // CloseButton to post back, after which PreRender draws that object.
                        // Display names have apostrophes escaped for the single-quoted script
                        // strings.
                        SearchHitText.Append(" onclick=\"document.getElementById('Login').value='" + myRow["LOGIN"].ToString() + "';");
                        SearchHitText.Append("document.getElementById('SearchText').value='" + myRow["DISPLAYNAME"].ToString().Replace("'", "\\'") + "';");
                        SearchHitText.Append("document.getElementById('DisplayName').value='" + myRow["DISPLAYNAME"].ToString().Replace("'", "\\'") + "';");
                        string strTempCode = "";
                        // Letter codes: A activity, R room, E employee, S student. The type
                        // switches in CountAppointments and GetAppointmentsFromDB read them
                        // lower-cased.
                        switch ((ObjectTypes)myRow["ObjectType"])
                        {
                            case ObjectTypes.Activity:
                                strTempCode = "A";
                                break;
                            case ObjectTypes.Room:
                                strTempCode = "R";
                                break;
                            case ObjectTypes.Student:
                                switch ((UserTypes)myRow["UserTypes_ID"])
                                {
                                    case UserTypes.Employee:
                                        strTempCode = "E";
                                        break;
                                    case UserTypes.Student:
                                        strTempCode = "S";
                                        break;
                                }
                                break;
                        }
                        SearchHitText.Append("document.getElementById('Type').value='" + strTempCode + "';");
                        SearchHitText.Append("document.getElementById('CloseButton').click();\"");
                        SearchHitText.Append(" title='" + SearchResultTitle + "'");
                        SearchHitText.Append(" >");
                        // Row 0 and the first row of each type group get the "First" classes, the
                        // others the plain ones.
                        if (iCounter == 0)
                        {
                            SearchHitText.Append("<td class='popupResultColumnFirst'>");
                        }
                        else if (bFirstInGroup)
                        {
                            SearchHitText.Append("<td class='popupResultColumnFirst'>");
                        }
                        else
                        {
                            SearchHitText.Append("<td class='popupResultColumn'>");
                        }

                        // First column: the bold ID above the display name.
                        SearchHitText.Append("<b>" + myRow["ID"].ToString() + "</b><br>" + myRow["DISPLAYNAME"].ToString());
                        SearchHitText.Append("</td>");

                        if (iCounter == 0)
                        {
                            SearchHitText.Append("<td class='popupTypeColumnFirst'>");
                        }
                        else if (bFirstInGroup)
                        {
                            SearchHitText.Append("<td class='popupTypeColumnFirst'>");
                        }
                        else
                        {
                            SearchHitText.Append("<td class='popupTypeColumn'>");
                        }
                        SearchHitText.Append(objectName);
                        SearchHitText.Append("</td>");

                        SearchHitText.Append("</tr>");

                        iCounter += 1;
                        // The counter is checked after it is incremented, so the loop stops after
                        // 101 rows.
                        if (iCounter > 100)
                        {
                            break;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(SearchHitText.ToString()))
            {
                // Pads the table to at least 29 rows: with 5 hits, 28 - 5 = 23 and the loop runs 0
                // to 23, adding 24 empty rows. In the single-hit case the counter is 0, so 29
                // padding rows follow the "one" marker.
                int iCounter2 = 28 - iCounter;

                for (iCounter = 0; iCounter <= iCounter2; iCounter++)
                {
                    SearchHitText.Append("<tr class='popuplistItem'><td class='popupResultColumn'>&nbsp;</td><td class='popupTypeColumn'>&nbsp;</td></tr>");
                }
            }

            // Closes the table whenever the built text is anything other than exactly "one".
            if (!string.IsNullOrEmpty(SearchHitText.ToString()) & SearchHitText.ToString() != "one")
            {
                SearchHitText.Append("</table>");
            }

            SearchHits.Text = SearchHitText.ToString();
        }

        /// <summary>
        /// Applies a choice made in the search dialog to Session. The word pairs Intet/fundet and
        /// Nothing/found in Login and Type reset the search and redirect to default.aspx;
        /// otherwise, when the box holds no result-count text and both fields are set, the object,
        /// scope and cleaned display name are saved and Precise becomes 1.
        /// </summary>
        protected void StartSearchOnSelect_Click(object sender, EventArgs e)
        {
            bool bTest = true;

            if ((Login.Value == "Intet") & (Type.Value == "fundet"))
            {
                bTest = false;
            }
            else if ((Login.Value == "Nothing") & (Type.Value == "found"))
            {
                bTest = false;
            }
            if (!SearchText.Text.Contains("resultat(er)") & !SearchText.Text.Contains("result(s)") & !string.IsNullOrEmpty(Login.Value) & !string.IsNullOrEmpty(Type.Value) & bTest)
            {
                //Kun gennemtrægnings-test af om resultatet er tomt
                Session["SearchObject"] = Login.Value;
                Session["SearchText"] = SearchPrefix.Value;

                // When Type holds an option word, the translated label of that type is removed
                // from the display name. Letter or numeric Type values match no case, so
                // SearchDisplayname keeps its earlier Session value.
                switch (Type.Value ?? "")
                {
                    case "all":
                        if (DisplayName.Value.Contains(Global_asax.GetTranslationText("all")))
                        {
                            Session["SearchDisplayname"] = DisplayName.Value.Replace(Global_asax.GetTranslationText("all"), "");
                            break;
                        }

                        Session["SearchDisplayname"] = DisplayName.Value;
                        break;
                    case "course":
                        if (DisplayName.Value.Contains(Global_asax.GetTranslationText("courses")))
                        {
                            Session["SearchDisplayname"] = DisplayName.Value.Replace(Global_asax.GetTranslationText("courses"), "");
                            break;
                        }

                        Session["SearchDisplayname"] = DisplayName.Value;
                        break;
                    case "student":
                        if (DisplayName.Value.Contains(Global_asax.GetTranslationText("student")))
                        {
                            Session["SearchDisplayname"] = DisplayName.Value.Replace(Global_asax.GetTranslationText("student"), "");
                            break;
                        }

                        Session["SearchDisplayname"] = DisplayName.Value;
                        break;
                    case "teacher":
                        if (DisplayName.Value.Contains(Global_asax.GetTranslationText("employee")))
                        {
                            Session["SearchDisplayname"] = DisplayName.Value.Replace(Global_asax.GetTranslationText("employee"), "");
                            break;
                        }

                        Session["SearchDisplayname"] = DisplayName.Value;
                        break;
                    case "room":
                        if (DisplayName.Value.Contains(Global_asax.GetTranslationText("room")))
                        {
                            Session["SearchDisplayname"] = DisplayName.Value.Replace(Global_asax.GetTranslationText("room"), "");
                            break;
                        }

                        Session["SearchDisplayname"] = DisplayName.Value;
                        break;
                }
                // Trimmed after the label is removed, dropping the space that stood between name
                // and label.
                Session["SearchDisplayname"] = Convert.ToString(Session["SearchDisplayname"]).Trim();
                Session["SearchScope"] = Type.Value;
                SearchText.Text = Convert.ToString(Session["SearchDisplayname"]);

                Session["Precise"] = 1;
            }
            if (!bTest)
            {
                Session["SearchObject"] = "";
                Session["SearchText"] = "";
                Session["SearchDisplayname"] = "";
                Session["SearchScope"] = "";
                Session["Precise"] = 0;

                // Redirects without ending the thread, then skips the rest of the pipeline.
                Response.Redirect("default.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                return;

            }
        }

        //update datebind: ChangeLanguage, displayview, weekview etc
        //view date skal kunne ændre sig.
        public void UpdateDatabind()
        {
            // Parses the shown date, refreshes translations and draws the chosen view for the
            // object in Login and Type; each known view hides the wait dialog.
            DateTime viewDate = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            ChangeLanguage();

            switch (currentViewType.Text ?? "")
            {
                case "DayView":
                    DrawTimeTableAppointments(viewDate, Login.Value, Type.Value, 1);
                    WaitPopupDialog.Hide();
                    break;
                case "SchemaView":
                    // The five- and seven-day views start on the Monday of the week: DayOfWeek is
                    // 0 for Sunday, so a Wednesday (3) moves back 2 days while a Sunday moves
                    // forward 1 day to the following Monday.
                    DrawTimeTableAppointments(viewDate.AddDays(-(int)viewDate.DayOfWeek + 1), Login.Value, Type.Value, 5);
                    WaitPopupDialog.Hide();
                    break;
                case "WeekView":
                    DrawTimeTableAppointments(viewDate.AddDays(-(int)viewDate.DayOfWeek + 1), Login.Value, Type.Value, 7);
                    WaitPopupDialog.Hide();
                    break;
                case "MonthView":
                    // The month view reads the date from currentViewDate itself.
                    GenerateMonthView(Login.Value, Type.Value);
                    WaitPopupDialog.Hide();
                    break;
            }

            //Hvis det resultat, der søges på giver et tomt skema
            if ((Session["PreviousSearchObject"] != null))
            {
                // The no-bookings popup needs a PreviousSearchObject already in Session and a new
                // object without rows in the block tables; it then remembers the new object so the
                // popup does not repeat for it.
                if ((Login.Value != Session["PreviousSearchObject"].ToString()) && ((CountAppointments(Login.Value, Type.Value) == 0) & !string.IsNullOrEmpty(Login.Value)))
                {
                    NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("no_scheduled_activities_found_for") + " " + Login.Value;
                    Session["PreviousSearchObject"] = Login.Value;
                    NoHitsPopupDialog.Show();
                }
            }

        }

        /// <summary>
        /// Returns 1 when the object has at least one row in the matching block table and 0
        /// otherwise; it is an existence test rather than a count.
        /// </summary>
        public int CountAppointments(string strCurrentID, string strType)
        {
            StringBuilder SQLStatement = new StringBuilder();

            SQLStatement.AppendLine("SELECT TOP 1 SkemaBrikkerAdminServers_ID From ");

            int lvRes;

            // Dispatches on the first character of the lower-cased type: s student, e or t
            // employee, r room, anything else activity. Student and employee IDs resolve to a CPR
            // through Students with UserTypes_ID 1 or 0.
            switch (strType.ToLower().Substring(0, Global_asax.userManagement.LowestLength(1, strType)) ?? "")
            {
                case "s":
                    SQLStatement.Append("SkemaBrikker_Students ");
                    SQLStatement.Append("WHERE CPR IN ");
                    SQLStatement.Append("(SELECT TOP 1 cpr FROM Students ");
                    SQLStatement.Append("WHERE (UserTypes_ID = 1) AND (STUDIENR = @SearchValue) )");
                    break;
                case "e":
                case "t":
                    SQLStatement.Append("SkemaBrikker_Teachers ");
                    SQLStatement.Append("WHERE CPR IN ");
                    SQLStatement.Append("(SELECT TOP 1 cpr FROM Students ");
                    SQLStatement.Append("WHERE (UserTypes_ID = 0) AND (STUDIENR = @SearchValue) )");
                    break;
                case "r":
                    SQLStatement.Append(" SkemaBrikker_Rooms WHERE (RoomNumber = @SearchValue)");
                    break;
                default:
                    SQLStatement.Append(" SkemaBrikker_Activities WHERE (activity = @SearchValue)");
                    break;
            }

            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(SQLStatement.ToString(), LocalSQLDBConnection);
                Command.Parameters.AddWithValue("SearchValue", strCurrentID);

                // Only HasRows is used; the using block disposes the connection after the reader
                // closes.
                var Reader = Command.ExecuteReader();
                if (Reader.HasRows)
                {
                    lvRes = 1;
                }
                else
                {
                    lvRes = 0;
                }
                Reader.Close();
            }
            return lvRes;
        }

        /// <summary>
        /// Appends one row to the action panel. A click writes sFunction into the ClickAction field
        /// and clicks SendSession, whose handler stores the action with the selected block and
        /// redirects, so Page_Load performs it on the next load. "space" adds a dashed separator
        /// row without click handlers.
        /// </summary>
        public void MakeActionLink(string sFunction)
        {
            TableRow newRow = new TableRow();
            TableCell newCell = new TableCell();
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];

            switch (sFunction ?? "")
            {
                case "block":
                    newCell.Text = Global_asax.GetTranslationText("blockunblock");
                    newCell.ToolTip = Global_asax.GetTranslationText("click_to_change_block_status");
                    break;
                case "sendsms":
                    newCell.Text = Global_asax.GetTranslationText("send_sms_to_participants");
                    newCell.ToolTip = Global_asax.GetTranslationText("send_sms_to_participants_on_this_timetable_block");
                    break;
                case "print":
                    newCell.Text = Global_asax.GetTranslationText("print_participants");
                    newCell.ToolTip = Global_asax.GetTranslationText("print_participants_on_this_timetable_block");
                    break;
                case "view_room":
                    newCell.Text = Global_asax.GetTranslationText("show_timetable_for_room");
                    newCell.ToolTip = Global_asax.GetTranslationText("show_timetable_for_this_room");
                    break;
                case "view_activity":
                    newCell.Text = Global_asax.GetTranslationText("show_timetable_for_course");
                    newCell.ToolTip = Global_asax.GetTranslationText("show_timetable_for_this_course");
                    break;
                case "view_teacher":
                    newCell.Text = Global_asax.GetTranslationText("show_timetable_for_teacher");
                    newCell.ToolTip = Global_asax.GetTranslationText("show_timetable_for_this_teacher");
                    break;
                case "absence":
                    // These three actions use fixed texts per language instead of translation
                    // keys; languages not listed get the English text.
                    switch (lvUserVariables.LanguageID)
                    {
                        case LanguageTypes.Dansk:
                            newCell.Text = "Registrer fravær";
                            newCell.ToolTip = "Registrer fravær";
                            break;
                        case LanguageTypes.Deutsch:
                            newCell.Text = "Fehlzeiten eintragen";
                            newCell.ToolTip = "Fehlzeiten eintragen";
                            break;
                        case LanguageTypes.English:
                        case LanguageTypes.NorskBokmål:
                            newCell.Text = "Register absence";
                            newCell.ToolTip = "Register absence";
                            break;
                        default:
                            newCell.Text = "Register absence";
                            newCell.ToolTip = "Register absence";
                            break;
                    }
                    break;
                case "homework":
                    switch (lvUserVariables.LanguageID)
                    {
                        case LanguageTypes.Dansk:
                            newCell.Text = "Opret lektier";
                            newCell.ToolTip = "Opret lektier";
                            break;
                        case LanguageTypes.Deutsch:
                            newCell.Text = "Hausaufgaben eingeben";
                            newCell.ToolTip = "Hausaufgaben eingeben";
                            break;
                        case LanguageTypes.English:
                        case LanguageTypes.NorskBokmål:
                            newCell.Text = "Create homework";
                            newCell.ToolTip = "Create homework";
                            break;
                        default:
                            newCell.Text = "Create homework";
                            newCell.ToolTip = "Create homework";
                            break;
                    }
                    break;
                case "comments":
                    {
                        switch (lvUserVariables.LanguageID)
                        {
                            case LanguageTypes.Dansk:
                                newCell.Text = "Opret note";
                                newCell.ToolTip = "Opret note";
                                break;
                            case LanguageTypes.Deutsch:
                                newCell.Text = "Anmerkungen verfassen";
                                newCell.ToolTip = "Anmerkungen verfassen";
                                break;
                            case LanguageTypes.English:
                            case LanguageTypes.NorskBokmål:
                                newCell.Text = "Create note";
                                newCell.ToolTip = "Create note";
                                break;
                            default:
                                newCell.Text = "Create note";
                                newCell.ToolTip = "Create note";
                                break;
                        }
                        break;
                    }
            }

            // Any value other than "space", including one matching no case above, yields a
            // clickable row.
            if (sFunction == "space")
            {
                newCell.Text = "---------";
            }
            else
            {
                newRow.Attributes.Add("onclick", "document.getElementById('ClickAction').value='" + sFunction + "';document.getElementById('SendSession').click();");
                newRow.Attributes.Add("onmouseover", "this.style.cursor='pointer';");
            }
            newRow.Cells.Add(newCell);
            ActionTabel.Rows.Add(newRow);
        }

        /// <summary>
        /// Rebuilds the action panel shown when a booking is clicked. Employees viewing a teacher,
        /// student group or activity get licence-gated block, absence, SMS, print, homework and
        /// comment actions, and every employee gets a separator after that group; every user gets
        /// the three view links and a closing separator.
        /// </summary>
        public void MakeActionPanel(ObjectTypes Objecttype)
        {
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];

            ActionTabel.Rows.Clear();

            if (lvUserVariables.UserType == "employee")
            {
                if (Objecttype == ObjectTypes.Teacher || Objecttype == ObjectTypes.StudentGroup || Objecttype == ObjectTypes.Activity)
                {
                    // Blocking also needs a non-empty user name and a non-null set of internet
                    // block groups on the user.
                    if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].InternetBlockLicense && lvUserVariables.UserName != "" && lvUserVariables.Internet_Block_Groups != null)
                    {
                        MakeActionLink("block");
                    }

                    // Absence needs the licence and membership of the absence register group; &
                    // evaluates both.
                    if ((Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].AbsenceLicense) & (((UserVariables)Session["UserVariables"])).AbsenceRegisterGroup)
                    {
                        MakeActionLink("absence");
                    }

                    if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].SMSLicense)
                    {
                        MakeActionLink("sendsms");
                    }

                    if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].MergeListLicense)
                    {
                        MakeActionLink("print");
                    }
                    // One licence covers both homework and comments.
                    if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].TimeTableHomeworkLicense)
                    {
                        MakeActionLink("homework");
                        MakeActionLink("comments");
                    }
                }
                MakeActionLink("space");
            }


            MakeActionLink("view_room");
            MakeActionLink("view_activity");
            MakeActionLink("view_teacher");

            MakeActionLink("space");

            ShowActions.Checked = true;
        }


        /// <summary>
        /// Returns the HTML boxes for the timed bookings on viewDate, or an empty string when there
        /// are none. Appointments must be sorted by start and then end time, as
        /// GetAppointmentsFromDB returns them. Positions use one pixel per minute: each box is
        /// relatively positioned, placed by margin-top from the end of the previous element, and
        /// given side-by-side widths when bookings overlap.
        /// </summary>
        public string AddAppointments(TimetableItem[] Appointments, string strID, DateTime viewDate, string strType)
        {
            StringBuilder sbAppointment = new StringBuilder();
            int iStartTime;
            decimal dWidth;
            decimal dLeftMargin;
            int iEndTime;

            // Shortest drawn duration in minutes; shorter bookings are drawn 15 px tall, and the
            // next box measures its gap from that drawn end.
            const int TimeDivider = 15;
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];

            if (Appointments != null)
            {
                bool bFound = false;
                int iStart = 0;

                // Finds iStart, the first booking on viewDate that is not all-day; iStart counts
                // every element before it.
                for (int iCounter = 0, loopTo = Appointments.Length - 1; iCounter <= loopTo; iCounter++)
                {
                    if (viewDate == Appointments[iCounter].TimeTableRealDate && !Appointments[iCounter].AllDayEvent)
                    {
                        bFound = true;
                        break;
                    }
                    iStart += 1;
                }
                if (!bFound)
                {
                    // No appointments on this viewdate
                    return "";
                }

                //Find number of appointments on viewdate
                bFound = false;
                int iMaxSameTimeAppointment = -1;

                // Counts consecutive elements on viewDate from iStart; iMaxSameTimeAppointment
                // ends as that count minus one, so iStart to iStart+iMaxSameTimeAppointment is the
                // day's range. The sort keeps one day's bookings contiguous.
                for (int iCounter = iStart, loopTo1 = Appointments.Length - 1; iCounter <= loopTo1; iCounter++)
                {
                    if (viewDate != Appointments[iCounter].TimeTableRealDate)
                    {
                        bFound = true;
                        break;
                    }
                    iMaxSameTimeAppointment += 1;
                }
                if (!bFound && Appointments.Length - 1 < iStart + iMaxSameTimeAppointment)
                {
                    //No end reached, therefore no appointments after this day
                    return "";
                }

                //Check whether absence-colors should be shown
                bool bUseAbsenceColors = false;
                // Absence colours apply only in a student view (a type starting with s): for
                // employees in the absence register group, and for students looking at their own
                // timetable.
                if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].AbsenceLicense && strType.ToLower().StartsWith("s"))
                {
                    switch (lvUserVariables.UserType.ToLower() ?? "")
                    {
                        case "employee":
                            if (lvUserVariables.AbsenceRegisterGroup)
                            {
                                bUseAbsenceColors = true;
                            }

                            break;
                        case "student":
                            if ((strID.ToLower() ?? "") == (lvUserVariables.UserName.ToLower() ?? ""))
                            {
                                bUseAbsenceColors = true;
                            }

                            break;
                    }

                }


                // saAppOnTime[k] will hold the size of the overlap group containing booking
                // iStart+k; 1 means no overlap.
                int[] saAppOnTime = new int[iMaxSameTimeAppointment + 1];


                for (int iCounter = 0, loopTo2 = iMaxSameTimeAppointment; iCounter <= loopTo2; iCounter++)
                {
                    saAppOnTime[iCounter] = 1;
                }

                DateTime latestEndTime;

                latestEndTime = Convert.ToDateTime(Appointments[iStart].EndTime);

                // Groups overlaps: latestEndTime is the end of the running group, extended by each
                // later booking that starts before it. With A 08:00-09:00, B 08:30-09:30, C
                // 09:15-10:00 and D 10:00-11:00, B starts before 09:00 and C before 09:30, so A's
                // count reaches 3 and the running end 10:00; D starts at 10:00 and ends the scan.
                for (int iCounter = iStart, loopTo3 = iStart + iMaxSameTimeAppointment; iCounter <= loopTo3; iCounter++)
                {
                    for (int iInnerCounter = iCounter + 1, loopTo4 = iStart + iMaxSameTimeAppointment;
                                                                                                     iInnerCounter <= loopTo4; iInnerCounter++)
                    {
                        if (Convert.ToDateTime(Appointments[iInnerCounter].StartTime) >= latestEndTime)
                        {
                            // there is not any overlap
                            break;
                        }

                        //Concurre appointment detected
                        //Since store AOS are based (0) then minus iStart
                        saAppOnTime[iCounter - iStart] = saAppOnTime[iCounter - iStart] + 1;

                        if (Convert.ToDateTime(Appointments[iInnerCounter].EndTime) > latestEndTime)
                        {
                            latestEndTime = Convert.ToDateTime(Appointments[iInnerCounter].EndTime);
                        }

                    }

                    // The group size is copied to every member, so A, B and C all get 3, and the
                    // outer index jumps to the last member so members are not scanned again.
                    if (saAppOnTime[iCounter - iStart] > 1)
                    {
                        for (int iInnerCounter = iCounter, loopTo5 = iCounter + (saAppOnTime[iCounter - iStart] - 1);
                                                                                                                     iInnerCounter <= loopTo5; iInnerCounter++)
                        {
                            //Concurre appointment detected
                            saAppOnTime[iInnerCounter - iStart] = saAppOnTime[iCounter - iStart]; //SET Each Concurrence appointment AOS    
                        }

                        iCounter += saAppOnTime[iCounter - iStart] - 1; //Set iCounter to last concurrent appointment
                    }

                    // Move iCounter to next overlapping appointment
                    if (iCounter + 1 < Appointments.Length - 1) //If iCounter is not last appointment
                    {
                        // The next group starts measuring from the following booking's end.
                        latestEndTime = Convert.ToDateTime(Appointments[iCounter + 1].EndTime);
                    }
                }


                // Position of the current box inside its overlap group, counting from 1; it is 0
                // between groups.
                int iAppBlockCounter = 0; //How many appointments already depiceted for this block (Used to shift appointment 'box')
                dWidth = 98M; //Width for no multiple appointments
                List<string> output = new List<string>();

                for (int iCounter = iStart, loopTo6 = iStart + iMaxSameTimeAppointment; iCounter <= loopTo6; iCounter++)
                {
                    // The duration in minutes doubles as the box height in pixels, raised to
                    // TimeDivider when shorter.
                    iEndTime = (int)(Convert.ToDateTime(Appointments[iCounter].EndTime) - Convert.ToDateTime(Appointments[iCounter].StartTime)).TotalMinutes;
                    if (iEndTime < TimeDivider)
                    {
                        iEndTime = TimeDivider;
                    }

                    // The first box of the day is offset from the end of the day background that
                    // precedes it in the cell, moving up 1440 minus its minutes since midnight: a
                    // start at 08:00 gives -1440 + 480 = -960 px.
                    if (iCounter == iStart)
                    {
                        //Get first event in row and calculate time since midnight (minuses count backwards)
                        iStartTime = (int)(-1440 + Convert.ToDateTime(Appointments[iCounter].StartTime).Hour * 60 + Convert.ToDateTime(Appointments[iCounter].StartTime).Minute);
                    }
                    else
                    {
                        // Later boxes are offset from the previous box's drawn end: its real end,
                        // or its start plus 15 when it was shorter than TimeDivider. A previous
                        // booking 10:00-10:05 is drawn to 10:15, so a next start at 10:30 gives
                        // 15. Overlaps give negative offsets that lift the box up beside the
                        // previous one.
                        if ((Convert.ToDateTime(Appointments[iCounter - 1].EndTime) - Convert.ToDateTime(Appointments[iCounter - 1].StartTime)).TotalMinutes < TimeDivider)
                        {
                            iStartTime = (int)(Convert.ToDateTime(Appointments[iCounter].StartTime) - Convert.ToDateTime(Appointments[iCounter - 1].StartTime).AddMinutes(TimeDivider)).TotalMinutes;
                        }
                        else
                        {
                            iStartTime = (int)(Convert.ToDateTime(Appointments[iCounter].StartTime) - Convert.ToDateTime(Appointments[iCounter - 1].EndTime)).TotalMinutes;
                        }

                        // One pixel less for every box after the first makes up for the extra
                        // pixel each box occupies: its height is duration minus 1 plus a 1 px
                        // border at top and bottom. A zero gap also ends at -1.
                        if (iStartTime == 0)
                        {
                            iStartTime = -1;
                        }
                        else
                        {
                            //Concurre
                            iStartTime -= 1; //Take one off for every thing but first event in row
                        }

                    }


                    // In an overlap group of n the width is (98 - n + 1) / n percent and the k-th
                    // member's left margin is k + (k - 1) * width. For n = 3 the width is 32 and
                    // the margins 1, 34 and 67, leaving 1 percent between boxes.
                    if (saAppOnTime[iCounter - iStart] > 1)
                    {
                        //If appointment should be shown side-by-side
                        iAppBlockCounter += 1;
                        dWidth = (98M - saAppOnTime[iCounter - iStart] + 1) / saAppOnTime[iCounter - iStart];
                        dLeftMargin = iAppBlockCounter + (iAppBlockCounter - 1) * dWidth;

                        // Resets when the next booking belongs to a group of a different size or
                        // this box was the group's last member; && binds tighter than ||, so the
                        // member test also runs for the day's final booking.
                        if (iCounter - iStart + 1 < saAppOnTime.Length && (saAppOnTime[iCounter - iStart] != saAppOnTime[iCounter - iStart + 1]) || saAppOnTime[iCounter - iStart] == iAppBlockCounter)
                        {
                            iAppBlockCounter = 0; //If next appointment is a new 'block' then reset 
                        }
                    }
                    else
                    {
                        // A lone booking spans 98 percent, starting 1 percent from the left.
                        dWidth = 98;
                        dLeftMargin = 1;
                        iAppBlockCounter = 0;
                    }


                    // The hover text is HTML for the ddrivetip tooltip; apostrophes in booking
                    // fields are escaped because the text ends up inside a single-quoted script
                    // string.
                    string sAppointmentHoverText = Global_asax.GetTranslationText("time") + Appointments[iCounter].StartTime + "-" + Appointments[iCounter].EndTime + "<br>";

                    if (bUseAbsenceColors)
                    {
                        // The status number is cast to the absence code enum to get its display
                        // name.
                        sAppointmentHoverText += Global_asax.GetAbsenceStatusName((ELDANOR.Common.Absence.AbsenceCodes)Appointments[iCounter].AbsenceStatus) + "<br/><br/>";
                    }

                    sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("subject") + Appointments[iCounter].Subject.Replace("'", "\\'") + "<br>";
                    sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("room") + Appointments[iCounter].Location.Replace("'", "\\'") + "<br><br>";



                    // When both Homework and UmsHomework exist both are shown, the second under a
                    // prefixed label; when only UmsHomework exists it appears under the plain
                    // label. <p> tags are dropped and StripTags removes every other tag except
                    // <br>. Comments follow the same rule below.
                    if (!string.IsNullOrEmpty(Appointments[iCounter].Homework))
                    {
                        sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("homework") + StripTags(Appointments[iCounter].Homework.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";

                        if (!string.IsNullOrEmpty(Appointments[iCounter].UmsHomework))
                        {
                            sAppointmentHoverText = sAppointmentHoverText + "UMS " + Global_asax.GetTranslationText("homework") + StripTags(Appointments[iCounter].UmsHomework.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";
                        }

                    }
                    else if (!string.IsNullOrEmpty(Appointments[iCounter].UmsHomework))
                    {

                        sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("homework") + StripTags(Appointments[iCounter].UmsHomework.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";

                    }

                    if (!string.IsNullOrEmpty(Appointments[iCounter].Comment))
                    {

                        sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("comments") + StripTags(Appointments[iCounter].Comment.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";

                        if (!string.IsNullOrEmpty(Appointments[iCounter].UmsComment))
                        {

                            sAppointmentHoverText = sAppointmentHoverText + "UMS " + Global_asax.GetTranslationText("comments") + StripTags(Appointments[iCounter].UmsComment.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";

                        }

                    }
                    else if ((!string.IsNullOrEmpty(Appointments[iCounter].UmsComment)))
                    {
                        sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("comments") + StripTags(Appointments[iCounter].UmsComment.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", "")) + "<br><br>";
                    }


                    // Update notice: Timespan is the number of days from the update date to the
                    // booking's start date. An update 3 days before with an interval of 7 shows
                    // it; an update on the same day gives 0 and does not.
                    if (Appointments[iCounter].WhenUpdated != DateTime.MinValue)
                    {
                        var Timespan = (int)(Appointments[iCounter].TimeTableRealStartDateTime.Date - Appointments[iCounter].WhenUpdated.Date).TotalDays;
                        if (Timespan > 0 && Timespan <= Appointments[iCounter].WhenUpdatedNotifyInterval)
                        {
                            sAppointmentHoverText = sAppointmentHoverText + "Opdateret: " + Appointments[iCounter].WhenUpdated.ToString("dd/MM/yyyy HH:mm") + "<br>";
                        }
                    }


                    sAppointmentHoverText = sAppointmentHoverText + StripTags(Appointments[iCounter].Body.Replace("'", "\\'").Replace("<p>", "").Replace("</p>", ""));
                    if (Appointments[iCounter].NumberOfParticipants > 0)
                    {
                        sAppointmentHoverText = sAppointmentHoverText + Appointments[iCounter].NumberOfParticipants.ToString() + " " + Global_asax.GetTranslationText("participants") + "<br>";
                    }


                    // CheckHTMLText turns newlines into <br> and HTML-encodes the script so it
                    // fits inside the double-quoted attribute; the browser decodes the entities
                    // before running it, so the tooltip receives the <br> tags as markup.
                    string AppointmentHoverClick = CheckHTMLText(ComposeHoverClick(Appointments[iCounter]));

                    sAppointmentHoverText = CheckHTMLText(ComposeHoverText(Appointments[iCounter], sAppointmentHoverText));


                    // The outer div shows the tooltip and runs the click script; the image fills
                    // it as background, and the inner div is pulled up by the box height so the
                    // text sits over the image. Decimal widths get commas replaced by dots because
                    // the current culture may format 48.5 as 48,5, which CSS does not accept.
                    string AppointmentBox = string.Format(@"
<div onMouseOver=""this.style.cursor='pointer';ddrivetip('{0}')"" OnClick=""{1}"" onMouseOut=""hideddrivetip()""
style='margin-left:{2}%;margin-top:{3}px;width:{4}%;border:solid 1px black;
height:{5}px; position:relative; z-index:1; overflow: hidden;'>

<img alt='' src='images/{6}.png' style='width:100%; height:100%;' />
<div name='test 'style='margin-top:-{7}px;height:{8}px; position:relative; z-index:1; border:none; overflow: hidden;'>
{9}
</div></div>
",sAppointmentHoverText // {0}
,AppointmentHoverClick // {1}
,dLeftMargin.ToString().Replace(",",".") // {2}
,iStartTime  // {3}
,dWidth.ToString().Replace(",",".")  // {4}
,iEndTime-1 // {5}
,Appointments[iCounter].TimeTableBlocked ? "brik-red" : "brik-gray" // {6}
,iEndTime // {7}
,iEndTime// {8}
,DrawAppointmentText(Appointments[iCounter],bUseAbsenceColors)); // {9}


                    output.Add(AppointmentBox);
                }
                // The boxes are joined with line breaks into one string, which the caller appends
                // after the day background.
                sbAppointment.Append(string.Join("\r\n", output));
            }
            // Hides the wait dialog after each day cell, whether or not the day had boxes.
            WaitPopupDialog.Hide();
            return sbAppointment.ToString();
        }

        /// <summary>
        /// Removes every tag that does not start with "br", keeping quoted attribute values inside
        /// a tag intact, so "&lt;b&gt;x&lt;/b&gt;&lt;br&gt;" becomes "x&lt;br&gt;". Tags whose name
        /// merely begins with br are kept too.
        /// </summary>
        public string StripTags(string html)
        {
            return Regex.Replace(html, @"<(?!br)(?:[^>=]|='[^']*'|=""[^""]*""|=[^'""][^\s>]*)*>", "");
        }

        /// <summary>
        /// Returns the click script for a booking: it stores "TimetableId¤AdminServerId" in the
        /// AppointmentID field for SendSession_Click, writes time and subject into the action panel
        /// header, makes the panel visible, fills or clears homework links through
        /// MakeHomeworkLinks, and places the panel at the click point, flipped left or up when it
        /// would cross the window edge.
        /// </summary>
        public string ComposeHoverClick(TimetableItem aAppointments)
        {
            StringBuilder sbText = new StringBuilder();
            sbText.Append("document.getElementById('AppointmentID').value='" + aAppointments.TimetableId + "¤" + aAppointments.AdminServerId.ToString() + "';");
            sbText.Append("document.getElementById('ActionHeaderTime').innerHTML ='" + aAppointments.StartTime + "-" + aAppointments.EndTime + "';");
            sbText.Append("document.getElementById('ActionHeaderActivity').innerHTML ='" + aAppointments.Subject.Replace("'", "\\'") + "';");


            //Make the box visible if it is not visible
            sbText.Append("if(document.getElementById('ActionDiv').style.visibility=='hidden')");
            sbText.Append("{document.getElementById('ActionDiv').style.visibility='visible';}");

            sbText.Append("var width = window.innerWidth;");
            sbText.Append("var height = window.innerHeight;");
            sbText.Append("var Actionwidth = document.getElementById('ActionDiv').style.width;");
            sbText.Append("Actionwidth=Actionwidth.replace('px', '');");
            sbText.Append("Actionwidth=parseInt(Actionwidth);");

            sbText.Append("document.getElementById('lblLinks').innerHTML ='';");
            sbText.Append("document.getElementById('lblHeadline').innerHTML ='';");

            // With links the panel keeps its styled height for the edge test; without links a
            // fixed 240 px is used.
            if (MakeHomeworkLinks(aAppointments, sbText))
            {
                sbText.Append("var Actionheight = document.getElementById('ActionDiv').style.height;");
                sbText.Append("Actionheight=Actionheight.replace('px', '');");
                sbText.Append("Actionheight=parseInt(Actionheight);");
            }
            else
            {
                sbText.Append("var Actionheight = document.getElementById('ActionDiv').style.height;");
                sbText.Append("Actionheight=Actionheight.replace('px', '');");
                sbText.Append("Actionheight=parseInt(240);");
            }

            // With a 1000 px window, a 300 px panel and a click at x = 800, 800 + 300 >= 1000, so
            // the panel's left edge goes to 500; the vertical test below works the same way.
            sbText.Append("if (event.clientX + Actionwidth >= width)");
            sbText.Append("{document.getElementById('ActionDiv').style.left=event.clientX - Actionwidth + 'px';}");
            sbText.Append("else");
            sbText.Append("{document.getElementById('ActionDiv').style.left=event.clientX + 'px';}");

            sbText.Append("if (event.clientY + Actionheight >= height)");
            sbText.Append("{document.getElementById('ActionDiv').style.top=event.clientY - Actionheight + 'px';}");
            sbText.Append("else");
            sbText.Append("{document.getElementById('ActionDiv').style.top=event.clientY + 'px';}");
            return sbText.ToString();
        }

        /// <summary>
        /// Ends the tooltip with a blank line, a blocked notice when the booking is blocked, and
        /// the hint that clicking shows the available actions.
        /// </summary>
        public string ComposeHoverText(TimetableItem aAppointments, string sAppointmentHoverText)
        {
            sAppointmentHoverText = sAppointmentHoverText + "<br>";
            if (aAppointments.TimeTableBlocked)
            {
                sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("this_appointment_is_blocked") + "<br />";
            }
            sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetTranslationText("click_the_appointment_to_view_available_actions");
            return sAppointmentHoverText;
        }

        /// <summary>
        /// Returns the inner HTML of a booking: a 7 px colour stripe followed by text. Day,
        /// five-day and week views get rows for time, update marker, subject, location and teacher;
        /// the month view gets start time and subject side by side.
        /// </summary>
        public string DrawAppointmentText(TimetableItem Appointment, bool bUseAbsenceColors)
        {
            StringBuilder sbApp = new StringBuilder();
            string strColor;

            strColor = Appointment.Color;

            // Colour rule: no colour when the booking allows no absence; with absence colours, the
            // colour of its absence status, or none for status 0 or below; otherwise the booking's
            // own colour.
            if (!Appointment.AllowAbsence)
            {
                strColor = "";
            }
            else if (bUseAbsenceColors)
            {
                if (Appointment.AbsenceStatus > 0)
                {
                    // AbsenceColor is indexed by the status value itself.
                    strColor = Global_asax.AbsenceSettings.AbsenceColor[Appointment.AbsenceStatus].htmlcolour;
                }
                else
                {
                    strColor = "";
                }
            }

            // Matches the view type lower-cased; an unknown view returns an empty string.
            switch (currentViewType.Text.ToLower() ?? "")
            {
                case "dayview":
                case "weekview":
                case "schemaview":

                    sbApp.Append("<table class='AppointmentBoxContent'>");
                    sbApp.Append("<tr><td rowspan='6' style='padding:0;background-color:" + strColor + ";'>" +
                                 "<img src='images/blank.gif' style='width:7px;margin:0;border:0;'></img></td>" +
                                    "<td style='padding:0;overflow:hidden; padding-left:3px; width:100%;'>");
                    if (ShowTimeOnBlocks)
                    {
                        sbApp.Append("<img src='images/Clock.png' class='AppointmentIcon'></img>");
                        sbApp.Append(Appointment.StartTime + "-" + Appointment.EndTime);
                    }

                    if (Appointment.WhenUpdated != DateTime.MinValue)
                    {
                        var Timespan = (int)(Appointment.TimeTableRealStartDateTime.Date - Appointment.WhenUpdated.Date).TotalDays;
                        if (Timespan > 0 && Timespan <= Appointment.WhenUpdatedNotifyInterval)
                        {
                            sbApp.Append(" <span style='color:orange;font-size:14px;font-weight:bold;vertical-align:sub;'>!</span>");
                        }
                    }

                    sbApp.Append("</td></tr>");
                    sbApp.Append("<tr><td style='padding:0;overflow:hidden; padding-left:3px;'>");
                    sbApp.Append("<img src='images/Globe.png' class='AppointmentIcon'></img>");
                    // Subject, location and teacher have their line breaks turned into <br>.
                    sbApp.Append(Appointment.Subject.Replace("\r\n", "<br>").Replace("\n", "<br>") + "</td></tr>");
                    sbApp.Append("<tr><td style='padding:0;overflow:hidden; padding-left:3px;'>");
                    if (!string.IsNullOrEmpty(Appointment.Location))
                    {
                        sbApp.Append("<img src='images/Home.png' class='AppointmentIcon'></img>");
                        sbApp.Append(Appointment.Location.Replace("\r\n", "<br>").Replace("\n", "<br>"));
                    }

                    sbApp.Append("</td></tr>");
                    sbApp.Append("<tr><td style='padding:0;overflow:hidden; padding-left:3px;'>");
                    if (!string.IsNullOrEmpty(Appointment.Teacher))
                    {
                        sbApp.Append("<img src='images/Briefcase.png' class='AppointmentIcon'></img>");
                        sbApp.Append(Appointment.Teacher.Replace("\r\n", "<br>").Replace("\n", "<br>"));
                    }

                    sbApp.Append("</td></tr>");
                    sbApp.Append("<tr><td style='height:100%;'></td></tr>");
                    sbApp.Append("</table>");



                    break;
                case "monthview":
                    sbApp.Append("<table style='height:100%;width:100%; border-collapse:collapse;border:0;margin:0;padding:0;'>");
                    sbApp.Append("<tr><td style='padding:0;background-color:" + strColor + ";'>");
                    sbApp.Append("<img src='images/blank.gif' style='width:7px;margin:0;border:0;'></img></td>");
                    sbApp.Append("<td style='padding:0;padding-left:7px;vertical-align:top;'>");

                    // Start time and update marker only for bookings that are neither all-day nor
                    // multi-day; & evaluates both flags.
                    if (!Appointment.AllDayEvent & !Appointment.MultipleDayEvent)
                    {
                        sbApp.Append(Appointment.StartTime);
                        if (Appointment.WhenUpdated != DateTime.MinValue)
                        {
                            var Timespan = (int)(Appointment.TimeTableRealStartDateTime.Date - Appointment.WhenUpdated.Date).TotalDays;
                            if (Timespan > 0 && Timespan <= Appointment.WhenUpdatedNotifyInterval)
                            {
                                sbApp.Append(" <span style='color:orange;font-size:14px;font-weight:bold;vertical-align:sub;'>!</span>");
                            }
                        }
                        sbApp.Append("</td>");
                    }
                    else
                    {
                        sbApp.Append("</td>");
                    }
                    sbApp.Append("<td style='padding:0;padding-left:3px;overflow:hidden;width:80%;vertical-align:top;'>");
                    sbApp.Append(Appointment.Subject.Replace("\r\n", "<br>").Replace("\n", "<br>") + "</td>");
                    sbApp.Append("</tr>");
                    sbApp.Append("</table>");
                    break;
            }

            return sbApp.ToString();
        }

        /// <summary>
        /// Returns 48 background divs for one day, one per half hour from 00:00. Half hours inside
        /// working hours get OnHour classes and the rest OffHour; odd and even indices alternate
        /// classes. A Saturday or Sunday flagged as off hours draws every div as OffHour.
        /// </summary>
        public string GenerateDayView_Background(DateTime selectedDate)
        {
            StringBuilder sbText = new StringBuilder();
            bool showEvenOffHours = true;


            if (selectedDate.DayOfWeek == DayOfWeek.Saturday & IsSaturdayOffHour)
            {
                showEvenOffHours = false;
            }
            else if (selectedDate.DayOfWeek == DayOfWeek.Sunday & IsSundayOffHour)
            {
                showEvenOffHours = false;
            }


            for (int hour = 0; hour <= 47; hour++)
            {
                // hour counts half hours, so working hours 8 to 16 cover indices 16 to 31, i.e.
                // 08:00 to 15:59; EndWorkHour itself is off.
                if (hour >= StartWorkHour * 2 & hour < EndWorkHour * 2 & showEvenOffHours)
                {
                    //Hour is between workhour
                    if ((hour % 2) != 0)
                    {
                        sbText.Append("<div class='dayBackGround_OnHour_Odd'></div>");
                        sbText.Append("\r\n");
                    }
                    else
                    {
                        sbText.Append("<div class='dayBackGround_OnHour_Even'></div>");
                        sbText.Append("\r\n");
                    }
                }
                else
                {
                    if ((hour % 2) != 0)
                    {
                        sbText.Append("<div class='dayBackGround_OffHour_Odd'></div>");
                        sbText.Append("\r\n");
                    }
                    else
                    {
                        sbText.Append("<div class='dayBackGround_OffHour_Even'></div>");
                        sbText.Append("\r\n");
                    }
                }
            }
            return sbText.ToString();
        }

        /// <summary>
        /// Draws the month containing currentViewDate as week rows starting on Monday, from the
        /// week of the 1st until a week starts after that month. Each week adds a header row of
        /// linked dates and a body row listing each day's bookings; bookings for 42 days from the
        /// first Monday are fetched once.
        /// </summary>
        public void GenerateMonthView(string strCurrentID, string strType)
        {
            DateTime mViewStartDate, mViewLastDate, mViewFirstDate;
            DateTime viewDate = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];


            // First of the month: the 17th, for instance, moves back 16 days.
            mViewStartDate = viewDate.AddDays(-viewDate.Day + 1);

            // Back to the Monday on or before the 1st: a Thursday (4) moves back 3 days, a Sunday
            // (0) back 6.
            if ((int)mViewStartDate.DayOfWeek != 0)
            {
                //Viewdate is not sunday
                mViewLastDate = mViewStartDate.AddDays(-(int)mViewStartDate.DayOfWeek + 1);
            }
            else
            {
                //Viewdate is sunday
                mViewLastDate = mViewStartDate.AddDays(-6);
            }

            mViewFirstDate = mViewLastDate;

            // 42 days is six weeks, the most rows a month grid can need.
            TimetableItem[] Apointments = GetAppointmentsFromDB(mViewLastDate, strCurrentID, strType, 42);

            StringBuilder sbTest = new StringBuilder();

            //Check whether absence-colors should be shown
            bool bUseAbsenceColors = false;
            // Same absence-colour rule as in AddAppointments.
            if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].AbsenceLicense && strType.ToLower().StartsWith("s"))
            {
                switch (lvUserVariables.UserType.ToLower() ?? "")
                {
                    case "employee":
                        if (lvUserVariables.AbsenceRegisterGroup)
                        {
                            bUseAbsenceColors = true;
                        }

                        break;
                    case "student":
                        if ((strCurrentID.ToLower() ?? "") == (lvUserVariables.UserName.ToLower() ?? ""))
                        {
                            bUseAbsenceColors = true;
                        }

                        break;
                }

            }


            // Continues until a week starts after the viewed month: a later month of the same year
            // or, for a December view, any month of the next year (different year and smaller
            // month). A week starting in the previous December while viewing January has a
            // different year but a larger month, so drawing continues.
            while (!((mViewLastDate.Month > viewDate.Month) & (mViewLastDate.Year == viewDate.Year) | !(mViewLastDate.Year == viewDate.Year) & mViewLastDate.Month < viewDate.Month))
            {
                //Calendar head
                TableRow HeaderRow = new TableRow();
                TableCell TempCell;
                for (var iCounter = 0; iCounter <= 6; iCounter++)
                {
                    TempCell = new TableCell();
                    if ((mViewLastDate.AddDays(iCounter).Month) != viewDate.Month)
                    {
                        TempCell.CssClass = "monthViewHeader_Cell";
                    }
                    else
                    {
                        TempCell.CssClass = "monthViewHeader_Cell_Current";
                    }
                    // Each date links to ?viewdate=dd-MM-yyyy, which Page_Load opens in DayView.
                    TempCell.Text = "<a href='?viewdate=" + mViewLastDate.AddDays(iCounter).Date.ToString("dd-MM-yyyy") + "' title='" + DayHeaderTitle + "'>" + mViewLastDate.AddDays(iCounter).Day + " " + weekDayNames[(int)mViewLastDate.AddDays(iCounter).DayOfWeek] + "</a>";
                    HeaderRow.Cells.Add(TempCell);
                }
                MonthViewTable.Rows.Add(HeaderRow);

                //Calendar body
                TableRow BodyDayRow = new TableRow();
                string AppointmentHoverClick = "";

                for (int Loopdays = 0; Loopdays <= 6; Loopdays++)
                {
                    TableCell TmpCellDay = new TableCell();
                    if ((mViewLastDate.AddDays(Loopdays).Month) != viewDate.Month)
                    {
                        TmpCellDay.CssClass = "MonthDay_OtherMonth_NonOverflow";
                    }
                    else
                    {
                        TmpCellDay.CssClass = "MonthDay_CurrentMonth_NonOverflow";
                    }

                    sbTest.Clear();
                    bool hasAppointment = false;

                    if (Apointments != null)
                    {
                        sbTest.Append("<ul>");
                        foreach (var loopApp in Apointments)
                        {
                            // Bookings are sorted by start, so those before this day are skipped
                            // and the scan stops at the first booking after it.
                            if (loopApp.TimeTableRealDate >= mViewLastDate.AddDays(Loopdays))
                            {
                                if (loopApp.TimeTableRealDate > mViewLastDate.AddDays(Loopdays))
                                {
                                    break;
                                }

                                // A booking is listed on its own date, or on later days while a
                                // multi-day booking is still running.
                                if (loopApp.TimeTableRealDate == mViewLastDate.AddDays(Loopdays) | (loopApp.TimeTableRealDate < mViewLastDate.AddDays(Loopdays) && loopApp.TimeTableRealEndDate >= mViewLastDate.AddDays(Loopdays) && loopApp.MultipleDayEvent))
                                {
                                    string sAppointmentHoverText;

                                    if (loopApp.AllDayEvent | loopApp.MultipleDayEvent)
                                    {
                                        //all day appointments or multiple day event appointments
                                        if (loopApp.MultipleDayEvent)
                                        {
                                            sAppointmentHoverText = loopApp.TimeTableDate + " " + loopApp.StartTime + Global_asax.GetTranslationText("to") + loopApp.TimeTableEndDate + " " + loopApp.EndTime + "<br>" + loopApp.Subject.Replace("'", "\\'");

                                        }
                                        else
                                        {
                                            sAppointmentHoverText = loopApp.Subject.Replace("'", "\\'");
                                        }
                                    }
                                    else
                                    {
                                        //Objects that are not all day events
                                        sAppointmentHoverText = loopApp.StartTime + "-" + loopApp.EndTime + "<br>" + loopApp.Body.Replace("'", "\\'");
                                    }

                                    //Show if appointment is new or updated
                                    if (loopApp.WhenUpdated != DateTime.MinValue)
                                    {
                                        {
                                            var Timespan = (int)(loopApp.TimeTableRealStartDateTime.Date - loopApp.WhenUpdated.Date).TotalDays;
                                            //If has been updated and is within notification window
                                            if (Timespan > 0 && Timespan <= loopApp.WhenUpdatedNotifyInterval)
                                            {
                                                sAppointmentHoverText = sAppointmentHoverText + "Opdateret: " + loopApp.WhenUpdated.ToString("dd/MM/yyyy HH:mm") + "<br>";
                                            }
                                        }
                                    }

                                    if (bUseAbsenceColors)
                                    {
                                        sAppointmentHoverText = sAppointmentHoverText + Global_asax.GetAbsenceStatusName((ELDANOR.Common.Absence.AbsenceCodes)loopApp.AbsenceStatus) + "<br/><br/>";
                                    }


                                    if (loopApp.NumberOfParticipants > 0)
                                    {
                                        sAppointmentHoverText = sAppointmentHoverText + loopApp.NumberOfParticipants.ToString() + Global_asax.GetTranslationText("participants") + "<br>";
                                    }





                                    // Only timed single-day bookings get the click script and the
                                    // action hint; all-day and multi-day items keep an empty click
                                    // script and a default cursor.
                                    if (!loopApp.AllDayEvent & !loopApp.MultipleDayEvent)
                                    {
                                        AppointmentHoverClick = ComposeHoverClick(loopApp);
                                        sAppointmentHoverText = ComposeHoverText(loopApp, sAppointmentHoverText);
                                    }

                                    // Encoded for the double-quoted attributes of the list item
                                    // below.
                                    AppointmentHoverClick = CheckHTMLText(AppointmentHoverClick);
                                    sAppointmentHoverText = CheckHTMLText(sAppointmentHoverText);

                                    // Blocked bookings get a red list item background.
                                    if (loopApp.TimeTableBlocked)
                                    {
                                        tAppointmentBackgroundColor = "#FF0000";
                                    }
                                    else
                                    {
                                        tAppointmentBackgroundColor = sAppointmentBackgroundColor;
                                    }

                                    if (!loopApp.AllDayEvent & !loopApp.MultipleDayEvent)
                                    {
                                        sbTest.Append("<li onclick=\"" + AppointmentHoverClick + "\" onmouseout=\"hideddrivetip()\" onMouseOver=\"this.style.cursor='pointer';ddrivetip('" + sAppointmentHoverText + "')\" style=' background-color: " + tAppointmentBackgroundColor + ";'>");
                                    }
                                    else
                                    {
                                        sbTest.Append("<li onclick=\"" + AppointmentHoverClick + "\" onmouseout=\"hideddrivetip()\" onMouseOver=\"this.style.cursor='default';ddrivetip('" + sAppointmentHoverText + "')\" style=' background-color: " + tAppointmentBackgroundColor + ";'>");

                                    }
                                    sbTest.Append(DrawAppointmentText(loopApp, bUseAbsenceColors));
                                    sbTest.Append("</li>");

                                    // Reset so the next item starts without a click script.
                                    AppointmentHoverClick = "";
                                    hasAppointment = true;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        sbTest.Append("</ul>");
                        // Days without bookings get a fixed height of 100 so the row keeps its
                        // size.
                        if (!hasAppointment)
                        {
                            TmpCellDay.Height = 100;
                        }
                    }
                    else
                    {
                        TmpCellDay.Height = 100;
                    }

                    TmpCellDay.Text = sbTest.ToString();
                    BodyDayRow.Cells.Add(TmpCellDay);
                }

                MonthViewTable.Rows.Add(BodyDayRow);

                // Moves on to the next week.
                mViewLastDate = mViewLastDate.AddDays(7);
            }
            // The period label is written only when the month table is visible.
            if (MonthViewTable.Visible)
            {
                PeriodText.Text = monthNames[mViewStartDate.Month - 1] + " " + mViewStartDate.Year;
                TopPeriodText.Text = PeriodText.Text;
            }
            WaitPopupDialog.Hide();
        }

        /// <summary>
        /// Draws the day (1), five-day (5) or seven-day (7) grid from startDate: a header row with
        /// the date or dates, then one body row with the time column and one cell per day holding
        /// the half-hour background and that day's boxes, plus the all-day row. It finishes by
        /// writing the period text with the week number.
        /// </summary>
        public void DrawTimeTableAppointments(System.DateTime startDate, string strCurrentID, string strType, int NumberOfDays)
        {
            int CalendarDayCount = 0;
            // Any other day count gives no day columns.
            switch (NumberOfDays)
            {
                case 1:
                    CalendarDayCount = 1;
                    break;
                case 5:
                    CalendarDayCount = 5;
                    break;
                case 7:
                    CalendarDayCount = 7;
                    break;
                default:
                    CalendarDayCount = 0;
                    break;
            }

            //Calendar head
            TableRow timeTableHeaderRow = new TableRow();
            switch (NumberOfDays)
            {
                case 1:
                    TableCell cellHeaderDayView = new TableCell();

                    if (startDate == DateTime.Today)
                    {
                        cellHeaderDayView.CssClass = "dayViewHeader_Cell_Current";
                    }
                    else
                    {
                        cellHeaderDayView.CssClass = "dayViewHeader_Cell";
                    }
                    // The day header shows day, month and year from the current culture's calendar
                    // as plain numbers without leading zeros, then the weekday name.
                    cellHeaderDayView.Text = Thread.CurrentThread.CurrentCulture.Calendar.GetDayOfMonth(startDate) + "-" + Thread.CurrentThread.CurrentCulture.Calendar.GetMonth(startDate) + "-" + Thread.CurrentThread.CurrentCulture.Calendar.GetYear(startDate) + " " + weekDayNames[(int)startDate.DayOfWeek];
                    cellHeaderDayView.ColumnSpan =System.Convert.ToInt32("2");
                    timeTableHeaderRow.Cells.Add(cellHeaderDayView);
                    HeaderTable.CssClass = "HeaderTable";
                    break;
                case 5:
                case 7:
                    TableCell cellHeaderWeekView = new TableCell();
                    switch (NumberOfDays)
                    {
                        case 5:
                            cellHeaderWeekView.CssClass = "schemaViewHeader_TimeCell";
                            break;
                        case 7:
                            cellHeaderWeekView.CssClass = "weekViewHeader_TimeCell";
                            break;
                    }
                    // A 75 px spacer heads the time column.
                    cellHeaderWeekView.Text = "<img src='images/blank.gif' style='width: 75px; height:1px;' />";

                    timeTableHeaderRow.Cells.Add(cellHeaderWeekView);

                    for (int dayCounter = 0; dayCounter <= CalendarDayCount - 1; dayCounter++)
                    {
                        TableCell cellHeaderWeek = new TableCell();
                        if (startDate.AddDays(dayCounter).Date == DateTime.Today)
                        {
                            switch (NumberOfDays)
                            {
                                case 5:
                                    cellHeaderWeek.CssClass = "schemaViewHeader_Cell_Current";
                                    break;
                                case 7:
                                    // The last of seven columns uses a _last class.
                                    if (dayCounter == 6)
                                    {
                                        cellHeaderWeek.CssClass = "weekViewHeader_Cell_Current_last";
                                    }
                                    else
                                    {
                                        cellHeaderWeek.CssClass = "weekViewHeader_Cell_Current";
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            switch (NumberOfDays)
                            {
                                case 5:
                                    cellHeaderWeek.CssClass = "schemaViewHeader_Cell";
                                    break;
                                case 7:
                                    if (dayCounter == 6)
                                    {
                                        cellHeaderWeek.CssClass = "weekViewHeader_Cell_last";
                                    }
                                    else
                                    {
                                        cellHeaderWeek.CssClass = "weekViewHeader_Cell";
                                    }
                                    break;
                            }
                        }
                        cellHeaderWeek.Text = "<a href='?viewdate=" + startDate.AddDays(dayCounter).Date.ToString("dd-MM-yyyy") + "' title='" + DayHeaderTitle + "'>" + startDate.AddDays(dayCounter).ToString("dd-MM-yyyy") + " " + weekDayNames[(int)startDate.AddDays(dayCounter).DayOfWeek] + "</a>";
                        timeTableHeaderRow.Cells.Add(cellHeaderWeek);
                    }
                    break;
            }

            HeaderTable.Rows.Add(timeTableHeaderRow);


            // Fetched once for the whole range and reused for every day.
            TimetableItem[] AllAppointments = GetAppointmentsFromDB(startDate, strCurrentID, strType, NumberOfDays);
            TableRow timetableBodyRow = new TableRow();
            //Set TimeHolder
            TableCell cellTimeDayView = new TableCell();
            cellTimeDayView.ID = "TimeCol";
            switch (NumberOfDays)
            {
                case 1:
                    cellTimeDayView.CssClass = "dayTimeHolderCell";
                    break;
                case 5:
                    cellTimeDayView.CssClass = "schemaTimeHolderCell";
                    break;
                case 7:
                    cellTimeDayView.CssClass = "weekTimeHolderCell";
                    break;
            }
            cellTimeDayView.Text = Global_asax.TimeTableHolder_Background;
            timetableBodyRow.Cells.Add(cellTimeDayView);


            for (int dayCounter = 0; dayCounter <= CalendarDayCount - 1; dayCounter++)
            {
                // The all-day row is built once, on the first day, for the whole range. For the
                // day view CalendarDayCount becomes -1, the value MakeAlldayEvents treats as day
                // view, which also ends this loop after the first day, all that view needs.
                if (dayCounter == 0)
                {
                    if (NumberOfDays == 1)
                    {
                        //dayview
                        CalendarDayCount = -1;
                    }
                    MakeAlldayEvents(ref AllAppointments, startDate.AddDays(dayCounter).Date, CalendarDayCount);
                }

                TableCell cellBodyDayView = new TableCell();
                cellBodyDayView.ID = "day" + dayCounter + "Col";
                if (startDate.AddDays(dayCounter).Date == DateTime.Today)
                {
                    switch (NumberOfDays)
                    {
                        case 1:
                            cellBodyDayView.CssClass = "dayDayHolderCell_Current";
                            break;
                        case 5:
                            cellBodyDayView.CssClass = "schemaDayHolderCell_Current";
                            break;
                        case 7:
                            if (dayCounter == 6)
                            {
                                cellBodyDayView.CssClass = "weekDayHolderCell_Current_last";
                            }
                            else
                            {
                                cellBodyDayView.CssClass = "weekDayHolderCell_Current";
                            }
                            break;
                    }
                }
                else
                {
                    switch (NumberOfDays)
                    {
                        case 1:
                            cellBodyDayView.CssClass = "dayDayHolderCell";
                            break;
                        case 5:
                            cellBodyDayView.CssClass = "schemaDayHolderCell";
                            break;
                        case 7:
                            if (dayCounter == 6)
                            {
                                cellBodyDayView.CssClass = "weekDayHolderCell_last";
                            }
                            else
                            {
                                cellBodyDayView.CssClass = "weekDayHolderCell";
                            }
                            break;
                    }
                }
                // Background first and boxes after, since AddAppointments measures the first box's
                // offset from the end of this background.
                cellBodyDayView.Text = GenerateDayView_Background(startDate.AddDays(dayCounter).Date);
                cellBodyDayView.Text += AddAppointments(AllAppointments, strCurrentID, startDate.AddDays(dayCounter).Date, strType);
                timetableBodyRow.Cells.Add(cellBodyDayView);
            }
            switch (NumberOfDays)
            {
                case 1:
                    DayViewTable.Rows.Add(timetableBodyRow);
                    break;
                case 5:
                    SchemaViewTable.Rows.Add(timetableBodyRow);
                    break;
                case 7:
                    WeekViewTable.Rows.Add(timetableBodyRow);
                    break;
            }
            PeriodText.Text = startDate.ToString("dd-MM-yyyy");
            if (NumberOfDays != 1)
            {
                PeriodText.Text += " - " + startDate.AddDays(NumberOfDays - 1).ToString("dd-MM-yyyy");
            }

            // Week number with weeks starting Monday and the first week holding at least four
            // days; 53 is shown as 1.
            var weekN = Thread.CurrentThread.CurrentCulture.Calendar.GetWeekOfYear(startDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            if (weekN > 52)
            {
                weekN = 1;
            }
            PeriodText.Text += " " + sWeekDisplayText + " " + weekN.ToString();
            TopPeriodText.Text = PeriodText.Text;
        }

        /// <summary>
        /// Fetches the bookings of one object for NumberOfDays days from startDate through
        /// TimeTableDLL, masks private bookings the user does not own, splits multi-day bookings
        /// into one item per day and returns them sorted by start and end. A null from the library
        /// is returned as null. It also rebuilds the action panel for the object type.
        /// </summary>
        public TimetableItem[] GetAppointmentsFromDB(DateTime startDate, string strCurrentID, string strType, int NumberOfDays)
        {
            // The criteria end with a range on RealStartDate from startDate to startDate +
            // NumberOfDays - 1, both inclusive and written in SQL Server style 105 (dd-mm-yyyy); a
            // week view from Monday with 7 days covers Monday to Sunday.
            string strSQLSearchCriteria = "";
            ObjectTypes lvObjectType = ObjectTypes.StudentGroup;

            // Apostrophes are doubled because the ID is placed inside SQL string literals below.
            strCurrentID = strCurrentID.Replace("'", "''");

            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];



            // Make the search criteria based on type 
            switch (strType.ToLower().Substring(0, Global_asax.userManagement.LowestLength(1, strType)) ?? "")
            {
                // Dispatches on the first character of the lower-cased Type. The letter cases
                // match codes from the search list and the logged-in user's type; the digit cases
                // take Type values written as numeric ObjectTypes by OpenSchema and
                // SelectButton_Click. Anything else is treated as an activity.
                case "s":
                    lvObjectType = ObjectTypes.StudentGroup;
                    strSQLSearchCriteria = string.Format("SkemaBrikker_Students.CPR IN (SELECT TOP 1 cpr FROM Students WHERE Students.UserTypes_ID = {0} AND STUDIENR = '{1}')", (int)UserTypes.Student, strCurrentID);
                    break;
                case "r":
                case "5":
                    lvObjectType = ObjectTypes.Room;
                    strSQLSearchCriteria = "SkemaBrikker_Rooms.RoomNumber = '" + strCurrentID + "'";
                    break;

                case "e":
                case "t":
                case "8":
                    lvObjectType = ObjectTypes.Teacher;
                    strSQLSearchCriteria = string.Format("SkemaBrikker_Teachers.CPR IN (SELECT TOP 1 cpr FROM Students WHERE Students.UserTypes_ID = {0} AND STUDIENR = '{1}')", (int)UserTypes.Employee, strCurrentID);
                    break;
                default:
                    lvObjectType = ObjectTypes.Activity;
                    strSQLSearchCriteria = "SkemaBrikker_Activities.Activity = '" + strCurrentID + "'";
                    break;

            }
            //Set dates within view
            strSQLSearchCriteria = strSQLSearchCriteria + string.Format(@"
AND RealStartDate Between CONVERT(Date, '{0:dd-MM-yyyy}', 105) And CONVERT(Date, '{1:dd-MM-yyyy}', 105)
", startDate, startDate.AddDays(NumberOfDays - 1));

            //Set required parameters
            var oOptions = new ControlOptions
            {
                ObjectType = lvObjectType,
                SQLCriteria = strSQLSearchCriteria,
                Language = lvUserVariables.LanguageID,
                Prefix = true
            };

            //Set to use blocking days
            if ((lvUserVariables.UserType == "employee") & (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].InternetBlockLicense))
            {
                // Employees get block information when the site holds the internet block licence.
                oOptions.InternetBlock = true;
            }

            // Rebuilt on every fetch, so the action panel follows the object type being viewed.
            MakeActionPanel(lvObjectType);
            if (Global_asax.WebSiteSettings[lvUserVariables.WebSiteID].AbsenceLicense)
            {
                if (lvUserVariables.UserType == "employee")
                {
                    // Employees get verified absence data, and absence status only for a student
                    // group; other users get status only for their own timetable, compared
                    // case-insensitively.
                    oOptions.Absence_Verified = true;

                    if (lvObjectType == ObjectTypes.StudentGroup)
                    {
                        // IF Student
                        oOptions.Absence_Status = true;
                    }
                }
                else if (lvUserVariables.UserName.Equals(strCurrentID, StringComparison.OrdinalIgnoreCase))
                {
                    oOptions.Absence_Status = true;

                }
            }


            //Get all appointments for option
            TimeTableDLL.TimeTableDLL sqlTt = new TimeTableDLL.TimeTableDLL(Global_asax.userManagement.StudentsServer
             , Global_asax.userManagement.StudentsServerDataBaseName, Global_asax.userManagement.StudentsServerUser
            , Global_asax.userManagement.StudentsServerPassword
            , Global_asax.userManagement.SQLConnectionEncryption, Global_asax.userManagement.SQLConnectionTrustServerCertificate);

            // The library returns a sequence or null; ?. keeps the null, which is returned as is,
            // and AddAppointments, MakeAlldayEvents and GenerateMonthView each test for it.
            TimetableItem[] appointments = sqlTt.TimeTable(oOptions)?.ToArray();
   

            if (appointments == null)
            {
                return appointments;
            }
            int iCounter = appointments.Length;

            for (int loopAppointment = 0, loopTo = iCounter - 1; loopAppointment <= loopTo; loopAppointment++)
            {
                // Private bookings keep their times but lose their texts unless the user views
                // their own timetable; this comparison is case-sensitive.
                if (appointments[loopAppointment].IsPrivate && !lvUserVariables.UserName.Equals(strCurrentID))
                {
                    appointments[loopAppointment].Subject = Global_asax.GetTranslationText("private_appointment");
                    appointments[loopAppointment].Body = "";
                    appointments[loopAppointment].Comment = "";
                    appointments[loopAppointment].Location = "";
                    appointments[loopAppointment].Room = "";
                    appointments[loopAppointment].Teacher = "";
                }
                // Multi-day split: the original becomes the first day ending 23:59, middle days
                // become 00:00-23:59 copies, and the last day a 00:00 copy up to the original end
                // time. Monday 10:00 to Wednesday 12:00 has dayTillEnd 2 and yields Monday
                // 10:00-23:59, Tuesday 00:00-23:59 and Wednesday 00:00-12:00.
                if (appointments[loopAppointment].MultipleDayEvent)
                {
                    //Create a new appointment per day
                    var dayTillEnd = (int)(appointments[loopAppointment].TimeTableRealEndDate.Date - appointments[loopAppointment].TimeTableRealDate.Date).TotalDays;
                    // The original end values are saved first because the first iteration
                    // overwrites them on the original item.
                    string EndTime = appointments[loopAppointment].EndTime;
                    string appStartDate = System.Convert.ToString(appointments[loopAppointment].TimeTableRealDate);
                    string appEndDate = System.Convert.ToString(appointments[loopAppointment].TimeTableRealEndDate);
                    string appTimetableEndDate = appointments[loopAppointment].TimeTableEndDate;
                    for (var loopAllday = 0; loopAllday <= dayTillEnd; loopAllday++)
                    {
                        if (loopAllday == 0)
                        {
                            appointments[loopAppointment].EndTime = "23:59";
                            appointments[loopAppointment].TimeTableRealEndDateTime = System.Convert.ToDateTime(appointments[loopAppointment].TimeTableDate + " 23:59");
                            appointments[loopAppointment].TimeTableRealEndDate = appointments[loopAppointment].TimeTableRealDate;
                            appointments[loopAppointment].TimeTableEndDate = appointments[loopAppointment].TimeTableDate;
                            // Cleared on the original before any copy is made, so DeepCopy copies
                            // false and none of the resulting items is flagged multi-day.
                            appointments[loopAppointment].MultipleDayEvent = false;
                        }
                        else
                        {
                            TimetableItem NewAppointment = new TimetableItem();
                            // DeepCopy gives each day its own item, so editing one day does not
                            // change another.
                            NewAppointment = appointments[loopAppointment].DeepCopy();
                            if (loopAllday == dayTillEnd)
                            {

                                NewAppointment.TimeTableRealEndDate = System.Convert.ToDateTime(appEndDate);


                                NewAppointment.TimeTableRealDate = NewAppointment.TimeTableRealEndDate;
                                NewAppointment.TimeTableEndDate = appTimetableEndDate;
                                NewAppointment.TimeTableDate = NewAppointment.TimeTableEndDate;
                                NewAppointment.EndTime = EndTime;
                                NewAppointment.StartTime = "00:00";

                                NewAppointment.TimeTableRealStartDateTime = System.Convert.ToDateTime(NewAppointment.TimeTableDate + " 00:00");
                                NewAppointment.TimeTableRealEndDateTime = System.Convert.ToDateTime(NewAppointment.TimeTableDate + " " + NewAppointment.EndTime);
                            }
                            else
                            {
                                NewAppointment.TimeTableRealDate = System.Convert.ToDateTime(appStartDate).AddDays(loopAllday);
                                NewAppointment.TimeTableRealEndDate = NewAppointment.TimeTableRealDate;
                                // The date strings go through ToShortDateString and
                                // Convert.ToDateTime, both using the current culture, so they
                                // parse back consistently within one request.
                                NewAppointment.TimeTableDate = System.Convert.ToDateTime(appStartDate).AddDays(loopAllday).ToShortDateString();
                                NewAppointment.TimeTableEndDate = NewAppointment.TimeTableDate;
                                NewAppointment.StartTime = "00:00";
                                NewAppointment.EndTime = "23:59";
                                NewAppointment.TimeTableRealStartDateTime = System.Convert.ToDateTime(NewAppointment.TimeTableDate + " 00:00");
                                NewAppointment.TimeTableRealEndDateTime = System.Convert.ToDateTime(NewAppointment.TimeTableDate + " 23:59");
                            }

                            // The array grows by one per copy; the loop bound was fixed from the
                            // original length, so the copies are not split again.
                            Array.Resize(ref appointments, iCounter + 1);
                            appointments[iCounter] = NewAppointment;
                            iCounter = iCounter + 1;
                        }
                    }

                }
            }
            // Callers rely on this order: AddAppointments and MakeAlldayEvents scan contiguous
            // ranges, and GenerateMonthView stops at the first booking past the day.
            appointments = appointments.OrderBy(x => x.TimeTableRealStartDateTime).ThenBy(x => x.TimeTableRealEndDateTime).ToArray();
            return appointments;
        }

        /// <summary>
        /// Fills the all-day row above the grid. DaysInView -1 means the day view and puts the
        /// subjects of that day's all-day bookings in one cell; 5 or 7 builds one cell per day.
        /// Null appointments hide all three all-day tables.
        /// </summary>
        protected void MakeAlldayEvents(ref TimetableItem[] Appointments, DateTime Viewdate, int DaysInView)
        {
            TableCell cell = new TableCell();

            // No data: hide all three tables and stop.
            if (Appointments == null)
            {
                DayViewAllDay.Visible = false;
                SchemaViewAllDay.Visible = false;
                WeekViewAllDay.Visible = false;
                return;
            }

            DayViewAllDay.Visible = true;
            SchemaViewAllDay.Visible = true;
            WeekViewAllDay.Visible = true;

            bool bFound;
            int iStart;
            int iMaxSameTimeAppointment;

            StringBuilder sbAppointment = new StringBuilder();

            TableRow TimetableAllDayRow = new TableRow();
            TableCell AlldayTimeCell = new TableCell();

            // The day and five-day views start with a 75 px spacer cell under the time column; the
            // seven-day view adds its own narrower spacer further down.
            if (DaysInView != 7)
            {
                AlldayTimeCell.CssClass = "dayTimeHolderCell";
                AlldayTimeCell.Text = "<div style='height:29px; z-index:1; text-align: center; font-size: 20px;width:75px; '>&nbsp;</div>";
                TimetableAllDayRow.Cells.Add(AlldayTimeCell);

            }

            if (DaysInView == -1)
            {
                //dayview

                //Find first All Day Appointment on viewdate
                bFound = false;
                iStart = 0;

                for (int iCounter = 0, loopTo = Appointments.Length - 1; iCounter <= loopTo; iCounter++)
                {
                    // Finds the first all-day booking on the day, counting the skipped elements in
                    // iStart.
                    if (Viewdate == Appointments[iCounter].TimeTableRealDate && Appointments[iCounter].AllDayEvent)
                    {
                        bFound = true;
                        break;
                    }
                    iStart += 1;

                }

                if (!bFound)
                {
                    // No AD appointments on this viewdate
                    return;
                }

                //Find number of AD appointments on viewdate
                bFound = false;
                iMaxSameTimeAppointment = -1;
                // Counts the run of all-day bookings on that day; the run ends at the first
                // element that is on another day or is timed.
                for (int iCounter = iStart, loopTo1 = Appointments.Length - 1; iCounter <= loopTo1; iCounter++)
                {
                    if (Viewdate != Appointments[iCounter].TimeTableRealDate || !Appointments[iCounter].AllDayEvent)
                    {
                        bFound = true;
                        break;
                    }
                    iMaxSameTimeAppointment += 1;
                }
                if (!bFound & Appointments.Length - 1 > iStart + iMaxSameTimeAppointment)
                {
                    //No end reached, therefore no appointments after this day
                    return;
                }

                cell = new TableCell();
                // The cell ID gets the DaysInView value appended, here -1.
                cell.ID = "dayViewAlldayEvents" + DaysInView.ToString();
                cell.CssClass = "dayViewAlldayEvents";
                for (int iCounter = iStart, loopTo3 = iStart + iMaxSameTimeAppointment; iCounter <= loopTo3; iCounter++)
                {
                    sbAppointment.Append(Appointments[iCounter].Subject + "<br>");
                }

                cell.Text = sbAppointment.ToString();
                sbAppointment.Clear();
                TimetableAllDayRow.Cells.Add(cell);
                DayViewAllDay.Rows.Add(TimetableAllDayRow);
            }
            else
            {
                AlldayTimeCell.CssClass = "dayTimeHolderCell";
                if (DaysInView == 5)
                {
                    AlldayTimeCell.Text = "<div style='height:29px; z-index:1; text-align: center; font-size: 20px;width:71px;'>&nbsp;</div>";
                    TimetableAllDayRow.Cells.Add(AlldayTimeCell);
                }
                else
                {
                    AlldayTimeCell.CssClass = "";
                    AlldayTimeCell.Text = "<div style='height:29px; z-index:1; text-align: center; font-size: 20px;width:40px;'>&nbsp;</div>";
                    TimetableAllDayRow.Cells.Add(AlldayTimeCell);
                }
                //Find all days in the view


                int iCounter = 0; //Keep track of previous found all day appointments

                // iCounter is a cursor kept across days: it moves past all-day bookings already
                // placed and past the timed bookings of the day, so each day's scan continues in
                // the sorted array where the previous one stopped.
                for (int iDayInView = 0, loopTo4 = DaysInView - 1; iDayInView <= loopTo4; iDayInView++)
                {
                    cell = new TableCell();

                    cell.ID = "Daycell" + iDayInView.ToString();

                    for (int iLoop = iCounter, loopTo5 = Appointments.Length - 1; iLoop <= loopTo5; iLoop++)
                    {
                        if (Viewdate.AddDays(iDayInView) == Appointments[iLoop].TimeTableRealDate && Appointments[iLoop].AllDayEvent)
                        {
                            if (DaysInView == 5)
                            {
                                cell.CssClass = "schemaViewAlldayEvents";
                            }
                            else
                            {
                                cell.CssClass = "weekViewAlldayEvents";


                            }

                            if (Appointments[iLoop].TimeTableRealDate == Viewdate.AddDays(iDayInView))
                            {
                                sbAppointment.Append(Appointments[iLoop].Subject.Replace("\r\n", "<br>").Replace("\n", "<br>") + "<br>");
                            }

                            iCounter += 1;
                        }
                        else
                        {
                            if (DaysInView == 5)
                            {
                                cell.CssClass = "schemaViewAlldayEvents";
                            }
                            else
                            {
                                cell.CssClass = "weekViewAlldayEvents";
                            }
                        }

                        if (iCounter < Appointments.Length - 1 && (Viewdate.AddDays(iDayInView) != Appointments[iCounter].TimeTableRealDate || !Appointments[iCounter].AllDayEvent))
                        {
                            for (int iLoop1 = iCounter, loopTo6 = Appointments.Length - 1; iLoop1 <= loopTo6; iLoop1++)
                            {
                                if (Viewdate.AddDays(iDayInView) != Appointments[iLoop1].TimeTableRealDate || Appointments[iLoop1].AllDayEvent)
                                {
                                    break;
                                }
                                iCounter += 1;
                            }
                            break;
                        }
                    }

                    // Days without all-day bookings get a non-breaking space.
                    if (sbAppointment.Length == 0)
                    {
                        //no all days appointments
                        if (DaysInView == 5)
                        {
                            cell.CssClass = "schemaViewAlldayEvents";
                        }
                        else
                        {
                            cell.CssClass = "weekViewAlldayEvents";
                        }
                        sbAppointment.Append("&nbsp");
                    }

                    cell.Text = sbAppointment.ToString();
                    sbAppointment.Clear();
                    TimetableAllDayRow.Cells.Add(cell);
                    DayViewAllDay.Rows.Add(TimetableAllDayRow);

                }
            }
        }

        /// <summary>
        /// Only changes the date label; PreRender then draws the period containing today.
        /// </summary>
        protected void TodayButton_Click(object sender, ImageClickEventArgs e)
        {

            currentViewDate.Text = DateTime.Today.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Moves one day, one week or one month depending on the view. AddMonths keeps the day when
        /// it exists and otherwise clamps to the month's last day, so the 31st becomes the 30th in
        /// a 30-day month.
        /// </summary>
        protected void PeriodNextButton_Click(object sender, ImageClickEventArgs e)
        {
            var dt = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);

            switch (currentViewType.Text ?? "")
            {
                case "DayView":
                    currentViewDate.Text = dt.AddDays(1).ToString("dd-MM-yyyy");
                    break;
                case "SchemaView":
                    currentViewDate.Text = dt.AddDays(7).ToString("dd-MM-yyyy");
                    break;
                case "WeekView":
                    currentViewDate.Text = dt.AddDays(7).ToString("dd-MM-yyyy");
                    break;
                case "MonthView":
                    currentViewDate.Text = dt.AddMonths(1).ToString("dd-MM-yyyy");
                    break;
            }
        }

        /// <summary>
        /// Same steps backwards.
        /// </summary>
        protected void PeriodBackButton_Click(object sender, ImageClickEventArgs e)
        {
            var dt = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);

            switch (currentViewType.Text ?? "")
            {
                case "DayView":
                    currentViewDate.Text = dt.AddDays(-1).ToString("dd-MM-yyyy");
                    break;
                case "SchemaView":
                    currentViewDate.Text = dt.AddDays(-7).ToString("dd-MM-yyyy");
                    break;
                case "WeekView":
                    currentViewDate.Text = dt.AddDays(-7).ToString("dd-MM-yyyy");
                    break;
                case "MonthView":
                    currentViewDate.Text = dt.AddMonths(-1).ToString("dd-MM-yyyy");
                    break;
            }
        }

        /// <summary>
        /// Shows only the day table, records the view and saves it to Session; PreRender then draws
        /// it.
        /// </summary>
        protected void DayViewButton_Click(object sender, ImageClickEventArgs e)
        {
            DayViewTable.Visible = Convert.ToBoolean("true");
            SchemaViewTable.Visible = Convert.ToBoolean("false");
            WeekViewTable.Visible = Convert.ToBoolean("false");
            MonthViewTable.Visible = Convert.ToBoolean("false");
            currentViewType.Text = "DayView";
            SetMemory(bSession: true);
        }

        /// <summary>
        /// Shows only the five-day table and records SchemaView.
        /// </summary>
        protected void SchemaViewButton_Click(object sender, ImageClickEventArgs e)
        {
            DayViewTable.Visible = Convert.ToBoolean("false");
            SchemaViewTable.Visible = Convert.ToBoolean("true");
            WeekViewTable.Visible = Convert.ToBoolean("false");
            MonthViewTable.Visible = Convert.ToBoolean("false");
            currentViewType.Text = "SchemaView";
            SetMemory(bSession: true);
        }

        /// <summary>
        /// Shows only the seven-day table and records WeekView.
        /// </summary>
        protected void WeekViewButton_Click(object sender, ImageClickEventArgs e)
        {
            DayViewTable.Visible = Convert.ToBoolean("false");
            SchemaViewTable.Visible = Convert.ToBoolean("false");
            WeekViewTable.Visible = Convert.ToBoolean("true");
            MonthViewTable.Visible = Convert.ToBoolean("false");
            currentViewType.Text = "WeekView";
            SetMemory(bSession: true);
        }

        /// <summary>
        /// Shows only the month table and records MonthView.
        /// </summary>
        protected void MonthViewButton_Click(object sender, ImageClickEventArgs e)
        {
            DayViewTable.Visible = Convert.ToBoolean("false");
            SchemaViewTable.Visible = Convert.ToBoolean("false");
            WeekViewTable.Visible = Convert.ToBoolean("false");
            MonthViewTable.Visible = Convert.ToBoolean("true");
            currentViewType.Text = "MonthView";
            SetMemory(bSession: true);
        }

        /// <summary>
        /// Clicked by a search hit row after it fills the client fields; when no display name
        /// arrived, the search box goes back to the placeholder.
        /// </summary>
        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            if (string.IsNullOrEmpty(DisplayName.Value))
            {
                SearchText.Text = Global_asax.GetTranslationText("enter_search_text");
                SearchText.CssClass = "StartSearchStyle";
            }
        }

        /// <summary>
        /// Stores the action chosen in the panel and the clicked block, split from AppointmentID
        /// "TimetableId¤AdminServerId", saves the view state and redirects to the page's own path,
        /// so Page_Load's first-load branch runs the action.
        /// </summary>
        protected void SendSession_Click(object sender, EventArgs e)
        {
            //gemmer valgt søgning
            Session["SchemaAction"] = ClickAction.Text.Trim();
            Session["SchemaID"] = AppointmentID.Value.Split('¤')[0];
            Session["SchemaAdminServer"] = AppointmentID.Value.Split('¤')[1];

            SetMemory(bSession: true);

            // ServerVariables["URL"] is the path alone, so a viewdate in the query string is not
            // carried over; the date comes back from Session instead.
            this.Page.Response.Redirect(Request.ServerVariables["URL"], false);
            this.Context.ApplicationInstance.CompleteRequest();
            return;
        }

        /// <summary>
        /// Stores the current view, object, start date and display name under the CalPrint keys in
        /// Session and asks the browser to run openPrintWindow once the page has loaded.
        /// </summary>
        protected void PrintViewButton_Click(object sender, ImageClickEventArgs e)
        {
            Session["CalPrintView"] = currentViewType.Text;
            Session["CalPrintObject"] = Type.Value;
            Session["CalPrintObjectType"] = Login.Value;
            Session["CalPrintStartDate"] = DateTime.ParseExact(currentViewDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            Session["CalPrintObjectFullname"] = DisplayName.Value;

            SetMemory(bSession: true);

            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ShowPrint", "openPrintWindow();", true);

            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Turns line breaks into &lt;br&gt; and then HTML-encodes the whole string so it can stand
        /// inside an HTML attribute; the &lt;br&gt; tags are encoded as well and come back when the
        /// browser decodes the attribute.
        /// </summary>
        private string CheckHTMLText(string sString)
        {
            sString = sString.Replace("\r\n", "<br>");
            sString = sString.Replace("\n", "<br>");
            sString = HttpUtility.HtmlEncode(sString);
            return sString;
        }

        /// <summary>
        /// Applies the chooser choice from OpenSchema, whose value is
        /// "login¤objecttype¤displayname". Login and the search box get the login, Type the numeric
        /// object type, and SearchScope the matching scope word.
        /// </summary>
        protected void SelectButton_Click(object sender, EventArgs e)
        {
            //Involveret i multiselect
            string strChoice = MultiListBox.SelectedValue.ToString();

            if (!string.IsNullOrEmpty(strChoice))
            {
                Login.Value = strChoice.Split('¤')[0].Trim();
                SearchText.Text = Login.Value;
                DisplayName.Value = strChoice.Split('¤')[2].Replace("'", "\\'");
                Type.Value = strChoice.Split('¤')[1].ToLower();
            }
            // Stored even when nothing was chosen, keeping the current Login.
            Session["SearchObject"] = Login.Value;
            if (string.IsNullOrEmpty(strChoice))
            {
                return;
            }
            // Type is numeric here, so Convert.ToInt32 succeeds; Student maps to teacher because
            // OpenSchema returns teachers as ObjectTypes.Student.
            switch ((ObjectTypes)Convert.ToInt32(Type.Value))
            {
                case ObjectTypes.Activity:
                    Session["SearchScope"] = "course";
                    break;
                case ObjectTypes.Student:
                case ObjectTypes.Teacher:
                case ObjectTypes.Employee:
                    Session["SearchScope"] = "teacher";
                    break;
                case ObjectTypes.Room:
                    Session["SearchScope"] = "room";
                    break;
            }
        }

        protected async void btnSaveHomework_Click(object sender, EventArgs e)
        {
            UserVariables lvUserVariables = (UserVariables)Session["UserVariables"];
            if (lvUserVariables == null || lvUserVariables.UserType != "employee")
            {
                return;
            }
            //Convert all links to a href for homework text
            txtHomework.Text = ELDANOR.Common.GlobalUMSVariables.ConvertLinksToHref(txtHomework.Text).Trim();

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                string strSQL;

                strSQL = @"
UPDATE TimeTableBlocks_AddonInfo
SET HomeWork = @Homework
WHERE SkemaBrikkerAdminServers_ID = @AdminID AND SkemaBegivenhed_ID = @BlockID
IF @@ROWCOUNT = 0
    INSERT INTO TimeTableBlocks_AddonInfo (HomeWork, SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID)
    VALUES (@Homework, @AdminID, @BlockID)
";

                var objCommand = new SqlCommand(strSQL, LocalSQLDBConnection);

                if (string.IsNullOrEmpty(txtHomework.Text))
                {
                    objCommand.Parameters.AddWithValue("Homework", DBNull.Value);
                }
                else
                {
                    objCommand.Parameters.AddWithValue("Homework", txtHomework.Text);
                }

                objCommand.Parameters.AddWithValue("AdminID", timetableadminserver.Value);
                objCommand.Parameters.AddWithValue("BlockID", timetableblockid.Value);

                await objCommand.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Same update-or-insert for the Comments column, using the hidden block fields that
        /// PopulateComments filled and the same link conversion and trim; an empty text becomes
        /// NULL. This handler does not check the user type.
        /// </summary>
        protected async void btnSaveComments_Click(object sender, EventArgs e)
        {
            //Convert all links to a href for comments text
            txtComments.Text = ELDANOR.Common.GlobalUMSVariables.ConvertLinksToHref(txtComments.Text).Trim();
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                //save content

                string strSQL;

                strSQL = @"
UPDATE TimeTableBlocks_AddonInfo
SET Comments = @Comments
WHERE SkemaBrikkerAdminServers_ID = @AdminID AND SkemaBegivenhed_ID = @BlockID
If @@ROWCOUNT = 0
INSERT INTO TimeTableBlocks_AddonInfo (Comments, SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID)
VALUES (@Comments, @AdminID, @BlockID)
";

                var ObjCommand = new SqlCommand(strSQL, LocalSQLDBConnection);
                if (string.IsNullOrEmpty(txtComments.Text))
                {
                    ObjCommand.Parameters.AddWithValue("Comments", DBNull.Value);
                }
                else
                {
                    ObjCommand.Parameters.AddWithValue("Comments", txtComments.Text);
                }
                ObjCommand.Parameters.AddWithValue("AdminID", timetableadminserver.Value);
                ObjCommand.Parameters.AddWithValue("BlockID", timetableblockid.Value);
                await ObjCommand.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Reloads the full current URL; endResponse true ends this request immediately.
        /// </summary>
        protected void NoneConfirm_Close_Click(object sender, EventArgs e)
        {
            Response.Redirect(System.Web.HttpContext.Current.Request.Url.ToString(), true);
        }

        /// <summary>
        /// Finds http and https URLs in the Homework and UmsHomework texts and appends script that
        /// fills the action panel with one anchor per distinct URL, opening in a new tab. Returns
        /// true when at least one URL was found; otherwise appends script that clears the link area
        /// and returns false.
        /// </summary>
        private bool MakeHomeworkLinks(TimetableItem apointment, StringBuilder AppointmentHoverClick)
        {
            // matching for URL links
            Regex URLFinder = new Regex("http(s)?://([\\w+?\\.\\w+])+([a-zA-Z0-9\\~\\!\\@\\#\\$\\%\\^\\&amp;\\*\\(\\)_\\-\\=\\+\\\\\\/\\?\\.\\:\\;\\'\\,]*)?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            //Links container
            List<homeworkLink> tempLinks = new List<homeworkLink>();
            // The two texts are joined with a space so a URL at the end of one does not run into
            // the start of the other.
            string HomeworkContent = apointment.Homework + " " + apointment.UmsHomework;
            foreach (Match match in URLFinder.Matches(HomeworkContent))
            {
                //strip URL (Remove "http" or "https", works WWW, and last "/"
                string TitleURL = match.Value.Replace("http://", "");
                TitleURL = TitleURL.Replace("https://", "");
                TitleURL = TitleURL.Replace("www.", "");
                TitleURL = TitleURL.Split('/')[0];

                //Create a new hyperlink holder model
                homeworkLink homeworklink = new homeworkLink
                {
                    link = match.Value,
                    linktitle = TitleURL
                };

                //add to the gotten list
                if (tempLinks.FirstOrDefault(p => p.link == homeworklink.link) == null) // Make sure same link does not appear twice
                {
                    // Only the first occurrence of an exact URL is kept.
                    tempLinks.Add(homeworklink);
                }

            }

            // Populate pop out box if links exist
            if (tempLinks.Count > 0)
            {
                AppointmentHoverClick.Append("document.getElementById('lblHeadline').innerHTML ='Links fra lektier';");
                AppointmentHoverClick.Append("document.getElementById('lblLinks').innerHTML ='';");

                foreach (var single in tempLinks)
                {
                    // JavaScriptStringEncode escapes the URL and title for the single-quoted
                    // script strings.
                    AppointmentHoverClick.Append("var a = document.createElement('a');a.setAttribute('href','" + HttpUtility.JavaScriptStringEncode(single.link) + "');a.setAttribute('target','_blank');a.innerHTML = '" + HttpUtility.JavaScriptStringEncode(single.linktitle) + "';document.getElementById('lblLinks').appendChild(a);");
                }
                return true;
            }
            else
            {
                //No links - blank everything.
                AppointmentHoverClick.Append("document.getElementById('lblLinks').innerHTML ='';");
                AppointmentHoverClick.Append("document.getElementById('lblHeadline').innerHTML ='';");
                return false;
            }
        }
        /// <summary>
        /// Holds one homework URL and its host title.
        /// </summary>
        public class homeworkLink
        {
            public string linktitle = "";
            public string link = "";
        }
    }
}
