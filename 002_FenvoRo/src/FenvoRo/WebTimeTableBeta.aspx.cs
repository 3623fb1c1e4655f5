/*
 * Shows a read-only RadScheduler timetable for one student, teacher, activity or room, and offers
 * context-menu commands on each timetable block. On the first request, QueryStrings copies the
 * query string into the LookupUser session keys. initialLoad then turns those keys, or the
 * logged-in user, into a Factory.Person stored as Session["selectedObject"].
 * GetAppointmentsFromTimetable computes the date range of the current view, and GetTimeTable fills
 * the scheduler for that range. Navigation, save buttons and menu clicks reuse the same session
 * person to reload. A menu click stores the chosen block in hidden fields and Session; the
 * homework, note, absence and SMS steps read that block afterwards, so the click must come before
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using TimeTableDLL;
using ELDANOR.Common;
using ELDANOR.Data.Models;
namespace FenvoRo
{
   public partial class WebTimeTableBeta : UMSPage      
    {	
        /// <summary>
        /// Passes false to the UMSPage base constructor and subscribes Page_Load and
        /// WebTimeTableBeta_PreRender to the page's Load and PreRender events here, in code.
        /// </summary>
        public WebTimeTableBeta() : base(false)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(this.WebTimeTableBeta_PreRender);
        }

        /// <summary>
        /// Declared async void so the awaited initialLoad can run inside the Load event; every step
        /// after the await depends on the Session["selectedObject"] value it leaves behind. The
        /// whole setup runs only on the first request. On postbacks, only the week-number script at
        /// the end is registered again, because the event handlers reload the appointments
        /// themselves.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            // Runs on postbacks too. The redirect inside does not end this method, so the rest of
            // Page_Load still executes for the same request.
            LicensCheck();
            if (!Page.IsPostBack)
            {
                // Must precede initialLoad, because it writes the LookupUser,
                // LookupUser_FullNameDisplay and LookupUser_UserType session keys that initialLoad
                // consumes and then clears.
                QueryStrings();
                // Runs after QueryStrings, so the skin finally applied is Session["UMSSkin"]
                // (which SetSkin(string) may have just replaced), or Bootstrap when that value is
                // missing or empty.
                SetSkin();
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                // When Session holds no UserVariables, the URL-encoded path of this page is kept
                // in FromHTTP; when a user is known, FromHTTP is blanked.
                if (UserVariablesObject == null) 
                    Session["FromHTTP"] = System.Web.HttpUtility.UrlEncode(HttpContext.Current.Request.Url.AbsolutePath);
                else
                    Session["FromHTTP"] = "";

                // Sets the scheduler view from WebSchemaSettings and decides which person to show.
                // It may also leave selectedObject as it was, or set it to null, when no person
                // can be resolved.
                await initialLoad();

                ChangeLanguage();
                // The menus are built from the logged-in user, not from the person being viewed,
                // so licence-dependent commands follow the visitor's own rights.
                loadContextMenu(UserVariablesObject);
                // Expand lets a scheduler row grow to fit all of its appointments;
                // NavigationComplete sets this again after every navigation.
                Scheduler.OverflowBehavior = OverflowBehavior.Expand;

                // Without a selected person, the error is logged and Page_Load returns at once.
                // Culture, week number and the startup script are then skipped, and the scheduler
                // stays empty.
                if (Session["selectedObject"] != null)
                {
                    Factory.Person person = (Factory.Person)Session["selectedObject"];

                    // Appointments are loaded before Scheduler.Culture is set below. The week
                    // range is therefore based on the thread culture's first day of week, not on
                    // the scheduler culture.
                    GetAppointmentsFromTimetable(person);

                    // An activity header shows the activity code and the display name, e.g. "A1 -
                    // Name"; other types show only the full name. HtmlEncode keeps either value
                    // from being rendered as markup.
                    if (person.objectType == ObjectTypes.Activities)
                        lblHeader.Text = HttpUtility.HtmlEncode(person.Username + " - " + person.fullname);
                    else
                        lblHeader.Text = HttpUtility.HtmlEncode(person.fullname);
                }
                else
                {
                    Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") selectedObject is nothing ", System.Diagnostics.EventLogEntryType.Error);
                    return;
                }

                // en-US is the default. The Dansk branch switches the scheduler to da-DK, points
                // it at the resources folder two levels up, and sets an HH-based hour label
                // format.
                Scheduler.Culture = CultureInfo.CreateSpecificCulture("en-US");
                if (UserVariablesObject != null && UserVariablesObject.LanguageID == LanguageTypes.Dansk)
                {
                    Scheduler.Culture = CultureInfo.CreateSpecificCulture("da-DK");
                    Scheduler.LocalizationPath = "../../App_GlobalResources/";
                    Scheduler.HoursPanelTimeFormat = "HH: mm tt";
                }

                // Week and day views write the week number of SelectedDate into the hidden
                // weekNumber field for the client script addWeekNumber. Weeks start on Monday, and
                // week 1 is the first one with at least four days in the new year. A year that
                // begins on a Friday therefore counts its first three days in the previous year's
                // last week. Month view gets 200-pixel rows instead.
                if (Scheduler.SelectedView == SchedulerViewType.WeekView | Scheduler.SelectedView == SchedulerViewType.DayView)
                {
                    System.DateTime selectedDate = Scheduler.SelectedDate;
                    int weekNum = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(selectedDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                    weekNumber.Value = weekNum.ToString();
                }
                else
                {
                    Scheduler.RowHeight = Unit.Pixel(200);
                }
            }

            // Outside the IsPostBack block, so the script is registered on every week- or day-view
            // request. NavigationComplete uses the same key "key", and only the first registration
            // under a key is rendered.
            if (Scheduler.SelectedView == SchedulerViewType.WeekView | Scheduler.SelectedView == SchedulerViewType.DayView)
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", "addWeekNumber();", true);
            }
        }

        /// <summary>
        /// Fills the three SMS dialog labels from the translation table by key; no other control
        /// text is translated here.
        /// </summary>
        private void ChangeLanguage()
        {
            lblSendSMSHeadline.Text = Global_asax.GetTranslationText("webtimetable_send_sms_headline");
            lblSelectSMSTemplateText.Text = Global_asax.GetTranslationText("webtimetable_select_sms_template");
            lblSendSMSContent.Text = Global_asax.GetTranslationText("webtimetable_sms_content");
        }

        /// <summary>
        /// Finds the site settings through the website ID derived from the HTTP_HOST header. When
        /// WebSchemaLicense is false, it stores error message number 6 in Session and queues a
        /// redirect to /ErrorMessage.aspx. Redirect with false does not abort the thread, and
        /// CompleteRequest lets ASP.NET skip the remaining pipeline events afterwards.
        /// </summary>
        private void LicensCheck()
        {
	        if (Global_asax.WebSiteSettings[Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"])].WebSchemaLicense == false)
	        {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6); //modulet er ikke licensieret
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Turns query string values into session lookup keys and skin choices. A username becomes
        /// LookupUser. An activity overrides it, also serving as the display name and fixing the
        /// type to Activities. title=no hides the header, and a skin number is mapped through the
        /// Skins enum. With no query string at all, three controls get Bootstrap; SetSkin() decides
        /// the skin again right after.
        /// </summary>
        private void QueryStrings()
        {
            // Defaults: skin 0, which counts as "no skin given", and the zero UMSPrograms value
            // until callersystem is read.
            parameters p = new parameters();

            if (Request.QueryString.Count > 0)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["title"]))
                {
                    if (Request.QueryString["title"] == "no")
                        headerElement.Visible = false;
                }

                // callersystem is read before username so that p.System is already known when the
                // username is interpreted. A non-numeric value makes Convert.ToInt32 throw a
                // FormatException.
                if (!string.IsNullOrEmpty(Request.QueryString["callersystem"]))
                    p.System = (UMSPrograms)Convert.ToInt32(Request.QueryString["callersystem"]);

                if (!string.IsNullOrEmpty(Request.QueryString["username"]))
                {
                    // For UMSPrograms.Itslearning, the incoming name is an external one and is
                    // mapped to a local UserName; an unknown name yields an empty string.
                    if (p.System == UMSPrograms.Itslearning)
                        p.username = ResolveUsernameFromItsLearning(Request.QueryString["username"]);
                    else
                        p.username = Request.QueryString["username"];
                    
                    // A name containing @ is treated as a UPN and looked up. When LiveAtEdu_Users
                    // has no match, the original value is kept; e.g. "x@y" mapping to "abc"
                    // becomes "abc".
                    if (p.username.Contains("@"))
                    {
                        string username = ResolveUsername(p.username);
                        if (!string.IsNullOrEmpty(username))
                            p.username = username;
                    }
                }
                if (!string.IsNullOrEmpty(Request.QueryString["activity"]))
                    p.activity = Request.QueryString["activity"];

                // An empty username (e.g. an unmatched external name) sets no lookup, so
                // initialLoad falls back to the logged-in user.
                if (!string.IsNullOrEmpty(p.username))
                    Session["LookupUser"] = p.username;

                if (!string.IsNullOrEmpty(Request.QueryString["skin"]))
                    p.skin = Convert.ToInt32(Request.QueryString["skin"]);

                // Checked after username, so an activity parameter wins over a username. It also
                // presets the type, which spares initialLoad the user-type lookup.
                if (!string.IsNullOrEmpty(p.activity))
                {
                    Session["LookupUser"] = p.activity;
                    Session["LookupUser_FullNameDisplay"] = p.activity;
                    Session["LookupUser_UserType"] = ObjectTypes.Activities;
                }

                // 0 means no skin parameter, and TelerikDefault is left alone. Any other number is
                // turned into its enum name, e.g. skin=6 gives "Metro".
                if ((p.skin != 0) && (p.skin != (int)Skins.TelerikDefault))
                {
                    string skinName = Enum.GetName(typeof(Skins), p.skin);
                    SetSkin(skinName);
                }
            }
            else
            {
                // RadNewSendSMS is not set here; SetSkin(), which runs next, covers all four
                // controls.
                Scheduler.Skin = "Bootstrap";
                RadHomeWork.Skin = "Bootstrap";
                RadComments.Skin = "Bootstrap";
            }
        }

        /// <summary>
        /// Maps an external username to a local UserName. The batch searches itslearning_Learners
        /// first, and itslearning_Teachers only when that select returned no row. It therefore
        /// returns one or two result sets, and the reader walks them with NextResult. The method
        /// returns the first UserName found, or an empty string when neither table matches.
        /// </summary>
        private string ResolveUsernameFromItsLearning(string username)
        {
            // Trimmed so that stray spaces from the URL do not defeat the equality match.
            username = username.Trim();
            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(
                      @"
Select Top 1 UserName
from itslearning_Learners
where 
itslearningUserName = @ExternalUsername

If @@ROWCOUNT = 0
	Select Top 1 UserName
	from itslearning_Teachers
	where
	itslearningUserName = @ExternalUsername
"
                    , Connection);
                Command.Parameters.AddWithValue("@ExternalUsername", username);
                using (SqlDataReader reader = Command.ExecuteReader())
                {
                    // The first result set may be empty while the second holds the teacher row,
                    // which is why the read is retried after each NextResult.
                    do
                    {
                        if (reader.Read())
                            return Convert.ToString(reader["UserName"]);
                    } while (reader.NextResult());
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns the UserName of a LiveAtEdu_Users row whose UPN matches, or an empty string when
        /// there is none. Without ORDER BY, which of several matching rows TOP 1 returns is not
        /// defined.
        /// </summary>
        private string ResolveUsername(string upn)
        {
            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {   
                SqlDataReader reader;
                SqlCommand Command = new SqlCommand(@"
select top 1 UserName from LiveAtEdu_Users
where UPN = @UPN
", Connection);
                Command.Parameters.AddWithValue("@UPN", upn);
                reader = Command.ExecuteReader();
                if (!reader.HasRows)
                {
                    reader.Close();
                    Connection.Close();
                    return "";
                }
                else
                {
                    reader.Read();
                    string username = Convert.ToString(reader["UserName"]);
                    reader.Close();
                    return username;
                }
            }
        }
        
        /// <summary>
        /// Applies Session["UMSSkin"] to the scheduler and the three dialog windows. When the
        /// session value is missing or empty, Bootstrap is used.
        /// </summary>
        private void SetSkin()
        {
            string Skin = "";

            if (Session["UMSSkin"] != null && Session["UMSSkin"].ToString() != "")
                Skin = Convert.ToString(Session["UMSSkin"]);

            if (!String.IsNullOrEmpty(Skin))
            {
                Scheduler.Skin = Skin;
                RadHomeWork.Skin = Skin;
                RadComments.Skin = Skin;
                RadNewSendSMS.Skin = Skin;
            }
            else
            {
                Scheduler.Skin = "Bootstrap";
                RadHomeWork.Skin = "Bootstrap";
                RadComments.Skin = "Bootstrap";
                RadNewSendSMS.Skin = "Bootstrap";
            }
        }
        
        /// <summary>
        /// When a session skin already exists, it is replaced by SkinName. When none exists,
        /// SkinName is replaced by the session value instead, which Convert.ToString turns into an
        /// empty string for null. The resulting name is then applied to all four controls.
        /// </summary>
        private void SetSkin(string SkinName)
        {
            if (Session["UMSSkin"] != null && Session["UMSSkin"].ToString() != "")
                Session["UMSSkin"] = SkinName;
            else
                SkinName = Convert.ToString(Session["UMSSkin"]);
            Scheduler.Skin = SkinName;
            RadHomeWork.Skin = SkinName;
            RadComments.Skin = SkinName;
            RadNewSendSMS.Skin = SkinName;
        }

        /// <summary>
        /// Builds one list of menu entries and copies it into four RadContextMenus: CreateAll,
        /// EditHomework, EditNote and EditAll. scheduler_AppointmentDataBound later assigns one of
        /// them to each appointment. Both branches below produce the same room, activity and
        /// teacher entries. Employees also get absence and SMS entries, each preceded by a
        /// separator, when the site holds the matching licence. With the homework licence, they get
        /// a trailing separator plus homework and note entries that differ per menu.
        /// </summary>
        private void loadContextMenu(UserVariables UserVariablesObject)
        {
            List<myListItems> items = new List<myListItems>();
            myListItems item = new myListItems();
            if (UserVariablesObject != null)
            {
                item.text = Global_asax.GetTranslationText("show_timetable_for_room");
                item.value = "CommandShowForRoom";
                items.Add(item);

                item = new myListItems
                {
                    text = Global_asax.GetTranslationText("show_timetable_for_course"),
                    value = "CommandShowForActivity"
                };
                items.Add(item);

                item = new myListItems
                {
                    text = Global_asax.GetTranslationText("show_timetable_for_teacher"),
                    value = "CommandShowForTeacher"
                };
                items.Add(item);
            }
            else
            {
                item.text = Global_asax.GetTranslationText("show_timetable_for_room");
                item.value = "CommandShowForRoom";
                items.Add(item);

                item = new myListItems
                {
                    text = Global_asax.GetTranslationText("show_timetable_for_course"),
                    value = "CommandShowForActivity"
                };
                items.Add(item);

                item = new myListItems
                {
                    text = Global_asax.GetTranslationText("show_timetable_for_teacher"),
                    value = "CommandShowForTeacher"
                };
                items.Add(item);
            }
            
            // The licence flags are read from the logged-in user's website settings, not from the
            // host header used by LicensCheck.
            if (UserVariablesObject != null && UserVariablesObject.UserType == "employee")
            {
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense == true)
                {
                    myListItems item_halv = new myListItems();
                    item_halv.IsSeparator = true;
                    items.Add(item_halv);

                    item = new myListItems
                    {
                        text = Global_asax.GetTranslationText("webtimetable_register_absence"),
                        value = "CommandAbsence"
                    };
                    items.Add(item);
                }

                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense == true)
                {
                    myListItems item_halv = new myListItems();
                    item_halv.IsSeparator = true;
                    items.Add(item_halv);

                    item = new myListItems
                    {
                        text = Global_asax.GetTranslationText("webtimetable_send_sms"),
                        value = "CommandSendSMS"
                    };
                    items.Add(item);
                }

                // Only the separator is added here; the homework and note entries themselves are
                // appended per menu after the copy loop below.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].TimeTableHomeworkLicense == true)
                {
                    myListItems item_halv = new myListItems();
                    item_halv.IsSeparator = true;
                    items.Add(item_halv);
                }
            }

            // A separate RadMenuItem is built for each menu, so each of the four menus owns its
            // own item objects, all carrying the same text, value, separator flag and image.
            foreach (var myListItem in items)
            {
                RadMenuItem item_ = new RadMenuItem
                {
                    Text = myListItem.text,
                    Value = myListItem.value,
                    IsSeparator = myListItem.IsSeparator,
                    ImageUrl = myListItem.ImageUrl
                };
                
                RadMenuItem item0_ = new RadMenuItem
                {
                    Text = myListItem.text,
                    Value = myListItem.value,
                    IsSeparator = myListItem.IsSeparator,
                    ImageUrl = myListItem.ImageUrl
                };
                
                RadMenuItem item1_ = new RadMenuItem
                {
                    Text = myListItem.text,
                    Value = myListItem.value,
                    IsSeparator = myListItem.IsSeparator,
                    ImageUrl = myListItem.ImageUrl
                };
                
                RadMenuItem item2_ = new RadMenuItem
                {
                    Text = myListItem.text,
                    Value = myListItem.value,
                    IsSeparator = myListItem.IsSeparator,
                    ImageUrl = myListItem.ImageUrl
                };
                
                CreateAll.Items.Add(item_);
                EditHomework.Items.Add(item0_);
                EditNote.Items.Add(item1_);
                EditAll.Items.Add(item2_);

            }

            // In every menu, homework entries use CommandCreateHomework and note entries use
            // CommandCreateNote; only the text differs. "Create" is offered where the block has
            // nothing yet, and "edit" where data exists. CreateAll offers create and create,
            // EditHomework offers edit and create, EditNote offers create and edit, and EditAll
            // offers edit and edit.
            if (UserVariablesObject != null && UserVariablesObject.UserType == "employee" &&
                Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].TimeTableHomeworkLicense == true)
            {
	            RadMenuItem radMenuItemTree = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_create_homework"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateHomework"
	            };

	            CreateAll.Items.Add(radMenuItemTree);
	            
	            RadMenuItem radMenuItemTree99 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_create_note"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateNote"
	            };

	            CreateAll.Items.Add(radMenuItemTree99);

	            RadMenuItem radMenuItemTree2 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_edit_homework"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateHomework"
	            };

	            EditHomework.Items.Add(radMenuItemTree2);
	            
	            RadMenuItem radMenuItemTree3 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_create_note"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateNote"
	            };

	            EditHomework.Items.Add(radMenuItemTree3);

	            RadMenuItem radMenuItemTree4 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_create_homework"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateHomework"
	            };

	            EditNote.Items.Add(radMenuItemTree4);

	            RadMenuItem radMenuItemTree5 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_edit_note"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateNote"
	            };

	            EditNote.Items.Add(radMenuItemTree5);

	            RadMenuItem radMenuItemTree10 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_edit_homework"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateHomework"
	            };

	            EditAll.Items.Add(radMenuItemTree10);

	            RadMenuItem radMenuItemTree11 = new RadMenuItem
	            {
		            Text = Global_asax.GetTranslationText("webtimetable_edit_note"),
		            ImageUrl = "Images/icons/homework.png",
		            Value = "CommandCreateNote"
	            };

	            EditAll.Items.Add(radMenuItemTree11);
            }
        }

        /// <summary>
        /// Sets the scheduler view and decides which person the timetable shows, storing it as
        /// Session["selectedObject"]. A pending LookupUser from QueryStrings or OpenSchema takes
        /// precedence; its type comes from LookupUser_UserType or, when missing, from the user's
        /// type list. Once used, the lookup keys are cleared, so a later call falls back to the
        /// logged-in user's own UserType.
        /// </summary>
        public async System.Threading.Tasks.Task initialLoad()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            Factory.Person person = null;
            // Null, empty or unknown view names fall through to WeekView.
            string defaultView = SetDefaultView();
            switch (defaultView)
            {
                case "DayView":
                    Scheduler.SelectedView = SchedulerViewType.DayView;
                    break;
                case "WeekView":
                    Scheduler.SelectedView = SchedulerViewType.WeekView;
                    break;
                case "MonthView":
                    Scheduler.SelectedView = SchedulerViewType.MonthView;
                    break;
                default:
                    Scheduler.SelectedView = SchedulerViewType.WeekView;
                    break;
            }

            if (!String.IsNullOrWhiteSpace(Convert.ToString(Session["LookupUser"])))
            {
                // The display name is fetched from Students only when none was supplied;
                // activities from QueryStrings already carry one. GetFullName returns an empty
                // string for an unknown number.
                if (Session["LookupUser_FullNameDisplay"] == null || Session["LookupUser_FullNameDisplay"].ToString() == "")
                {
                    if (Session["LookupUser"].ToString() != "")
                        Session["LookupUser_FullNameDisplay"] = GetFullName(Session["LookupUser"]);
                }

                ObjectTypes objectType;

                if (Session["LookupUser_UserType"] == null)
                {
                    List<UserTypes> userTypes = await Global_asax.LoadUserTypes(Convert.ToString(Session["LookupUser"]));
                    // A name with no user types is dropped: the lookup keys are blanked, and
                    // selectedObject keeps whatever it held before.
                    if (userTypes.Count == 0)
                    {
                        Session["LookupUser"] = "";                    //don't search for query string username
                        Session["LookupUser_FullNameDisplay"] = "";    //don't search for query string username
                        return;
                    }

                    // Both checks run, so a user listed as both Studerende and Ansat ends up as
                    // Teachers, because the second assignment overwrites the first. A list with
                    // neither leaves the type null, which the switch below sends to its default.
                    if (userTypes.Contains(UserTypes.Studerende)) //studerende før ansatte
                        Session["LookupUser_UserType"] = ObjectTypes.Students;
                    if (userTypes.Contains(UserTypes.Ansat))
                        Session["LookupUser_UserType"] = ObjectTypes.Teachers;
                }

                // The switch matches only boxed ObjectTypes values, as written by QueryStrings,
                // OpenSchema or the lookup above. Any other value, including null, clears all
                // three keys and leaves selectedObject unchanged.
                object sessionUsertype = Session["LookupUser_UserType"];
                switch (sessionUsertype)
                {
                    case ObjectTypes.Students:
                        objectType = ObjectTypes.Students;
                        break;
                    case ObjectTypes.Teachers:
                        objectType = ObjectTypes.Teachers;
                        break;
                    case ObjectTypes.Activities:
                        objectType = ObjectTypes.Activities;
                        break;
                    case ObjectTypes.Rooms:
                        objectType = ObjectTypes.Rooms;
                        break;
                    default:
                        Session["LookupUser"] = "";                  //don't search for query string username
                        Session["LookupUser_FullNameDisplay"] = "";  //don't search for query string username
                        Session["LookupUser_UserType"] = null;       //don't search for query string username
                        return;
                }

                person = new Factory.Person
                {
                    Username = Convert.ToString(Session["LookupUser"]),
                    objectType = objectType,
                    fullname = Convert.ToString(Session["LookupUser_FullNameDisplay"])
                };
                Session["LookupUser"] = "";                                  //don't search for query string username third time or second time if ssearch for room
                Session["LookupUser_FullNameDisplay"] = "";                  //don't search for query string username third time or second time if ssearch for room
                Session["LookupUser_UserType"] = null;                       //don't search for query string username third time or second time if ssearch for room
            }
            else if (UserVariablesObject != null)
            {
                // Without a lookup, the logged-in user's UserType string picks the type. An
                // unrecognised value sets selectedObject to null, so Page_Load logs an error and
                // shows nothing.
                ObjectTypes objType;
                switch (UserVariablesObject.UserType ?? "")
                {
                    case "student":
                        objType = ObjectTypes.Students;
                        break;
                    case "employee":
                        objType = ObjectTypes.Teachers;
                        break;
                    case "activity":
                        objType = ObjectTypes.Activities;
                        break;
                    case "room":
                        objType = ObjectTypes.Rooms;
                        break;
                    default:
                        Session["selectedObject"] = null;
                        return;
                }

                person = new Factory.Person
                {
                    Username = UserVariablesObject.UserName,
                    objectType = objType,
                    fullname = UserVariablesObject.FullNameDisplay
                };
            }

            // Reached with person still null when there is neither a lookup nor a logged-in user,
            // which clears selectedObject.
            Session["selectedObject"] = person;
        }

        /// <summary>
        /// Returns StartupView from the first WebSchemaSettings row, or null when the table is
        /// empty. A database NULL becomes an empty string through Convert.ToString, and initialLoad
        /// treats that as an unknown view.
        /// </summary>
        private string SetDefaultView()
        {
            string StartupView = null;

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlDataReader reader;
                SqlCommand Command = new SqlCommand("SELECT TOP 1 StartupView FROM WebSchemaSettings", Connection);
                reader = Command.ExecuteReader();
                if (!reader.HasRows)
                {
                    reader.Close();
                    return null;
                }
                else
                {
                    reader.Read();
                    StartupView = Convert.ToString(reader["StartupView"]);
                    reader.Close();
                }
            }
            return StartupView;
        }

        /// <summary>
        /// Returns the FullName of the Students row whose StudieNr equals the lookup name, or an
        /// empty string when nothing matches. Only the first row of the DISTINCT result is read.
        /// The lowercase column name still resolves, because the reader's indexer falls back to a
        /// case-insensitive match.
        /// </summary>
        private string GetFullName(object username)
        {
            string fullname = "";
            string sql = "Select Distinct FullName From Students Where StudieNr = @Username";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(sql, Connection);
                Command.Parameters.AddWithValue("Username", username);
                SqlDataReader reader = Command.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    fullname = Convert.ToString(reader["fullname"]);
                }
                reader.Close();
            }
            return fullname;
        }

        /// <summary>
        /// Raised after the user changes date or view. Appointments are reloaded for the stored
        /// person and the new range. The week number is recomputed and the week-number script
        /// registered, or, in month view, the cleanup script removeUnwanted3LineOnMonthView is
        /// registered instead.
        /// </summary>
        protected void Scheduler_NavigationComplete(object sender, EventArgs e)
        {
            if (Session["selectedObject"] != null)
            {
                Factory.Person person = (Factory.Person)Session["selectedObject"];
                GetAppointmentsFromTimetable(person);
            }

            if (Scheduler.SelectedView == SchedulerViewType.WeekView | Scheduler.SelectedView == SchedulerViewType.DayView)
            {
                // Holds the scheduler's selected date on whatever weekday it falls, not only
                // Saturdays; the same week rule as in Page_Load applies.
                System.DateTime saturday = Scheduler.SelectedDate;

                int weekNum = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(saturday, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                weekNumber.Value = Convert.ToString(weekNum);
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", "addWeekNumber();", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "removeUnwanted", "removeUnwanted3LineOnMonthView();", true);
            }

            Scheduler.OverflowBehavior = OverflowBehavior.Expand;
        }

        /// <summary>
        /// Builds an SQL filter for the selected object and date range, has TimeTableDLL return the
        /// matching timetable items from the students server, and turns each into a read-only
        /// appointment. Homework and comment texts go into attributes, which
        /// scheduler_AppointmentDataBound reads to pick a context menu. The visible week ends on
        /// Sunday if any item starts on a weekend, and on Friday otherwise.
        /// </summary>
        protected void GetTimeTable(Factory.Person selectedObject, System.DateTime startDate, System.DateTime endDate)
        {
            Scheduler.AllowInsert = false;
            Scheduler.AllowEdit = false;
            Scheduler.AllowDelete = false;

            bool weekendAppointment = false;
            Scheduler.RenderMode = RenderMode.Classic;
            // Month cells list up to eight appointments each before the rest are collapsed.
            Scheduler.MonthView.VisibleAppointmentsPerDay = 8;
            TimetableItem[] timetableData;

            string sqlCriteria;
            // Single quotes are doubled because the name is concatenated into the SQL text as a
            // string literal, e.g. ab'c becomes ab''c.
            string username = (selectedObject.Username ?? "").Replace("'", "''");

            // Students and teachers are both matched through the CPR of the Students row with that
            // STUDIENR, told apart by UserTypes_ID 1 or 0. Activities and rooms compare the name
            // directly. Any other type returns before the scheduler is touched.
            switch (selectedObject.objectType)
            {
                case ObjectTypes.Students:
                    sqlCriteria =
@"
SkemaBrikker_Students.CPR IN 
(SELECT TOP 1 cpr FROM Students 
WHERE 
UserTypes_ID = 1
AND STUDIENR='" + username + @"') 
";
                    break;
                case ObjectTypes.Teachers:
                    sqlCriteria =
@"
SkemaBrikker_Teachers.CPR IN 
(SELECT TOP 1 cpr FROM Students 
WHERE 
UserTypes_ID = 0
AND STUDIENR='" + username + @"') 
";
                    break;
                case ObjectTypes.Activities:
                    sqlCriteria =
@"
SkemaBrikker_Activities.activity = '" + username + @"' 
";
                    break;
                case ObjectTypes.Rooms:
                    sqlCriteria =
@"
SkemaBrikkerNewEntries.RoomID = '" + username + @"' 
";
                    break;
                default:
                    return;
            }

            // Both bounds are inclusive whole dates in dd-MM-yyyy, the layout SQL style 105
            // parses, so any time of day in startDate or endDate is dropped. A DayView range with
            // equal start and end thus matches the rows of one Dato.
            sqlCriteria +=
@"
AND (CONVERT(datetime, Dato, 105) >= CONVERT(datetime, '" + startDate.ToString("dd-MM-yyyy") + @"', 105))
AND (CONVERT(datetime, Dato, 105) <= CONVERT(datetime, '" + endDate.ToString("dd-MM-yyyy") + @"', 105))
";
            // Language is fixed to Dansk here, independent of the visitor's LanguageID.
            TimeTableDLL.ControlOptions tmo = new TimeTableDLL.ControlOptions()
            {
                ObjectType = selectedObject.objectType,
                SQLCriteria = sqlCriteria,
                Language = ELDANOR.Common.LanguageTypes.Dansk,
                Prefix = true
            };

            TimeTableDLL.TimeTableDLL tm =
	            new TimeTableDLL.TimeTableDLL(
		            Global_asax.userManagement.StudentsServer, 
		            Global_asax.userManagement.StudentsServerDataBaseName, 
		            Global_asax.userManagement.StudentsServerUser, 
		            Global_asax.userManagement.StudentsServerPassword,
		            Global_asax.userManagement.SQLConnectionEncryption,
		            Global_asax.userManagement.SQLConnectionTrustServerCertificate);

	        // A null result leaves timetableData null. No appointments are added then, but the
	        // week bounds are still set and DataBind still runs.
	        timetableData = tm.TimeTable(tmo)?.ToArray();

            if (timetableData != null)
            {
                foreach (var TimetableItem in timetableData)
                {
                    // The "timetableId|adminServerId" ID is split again in the context-menu
                    // handler; e.g. "1234|2" means block 1234 on admin server 2.
                    Appointment Appointment = new Appointment
                    {
                        ID = TimetableItem.TimetableId + "|" + TimetableItem.AdminServerId,
                        Subject = TimetableItem.Subject
                    };
                    Appointment.Attributes["Room"] = TimetableItem.Location;
	                Appointment.Attributes["ActivityDescription"] = TimetableItem.ActivityDescription;
                    // Windows line breaks become <br> so the body renders as separate lines.
                    Appointment.Attributes["Body"] = TimetableItem.Body.Replace("\r\n", "<br>");
                    Appointment.Start = TimetableItem.TimeTableRealStartDateTime;

                    // An all-day item whose start equals its end is stretched by one day, giving
                    // the scheduler a non-empty span. E.g. start and end both at midnight end at
                    // midnight of the following day.
                    if ((TimetableItem.AllDayEvent) && (TimetableItem.TimeTableRealStartDateTime == TimetableItem.TimeTableRealEndDateTime))
                    {
	                    Appointment.End = TimetableItem.TimeTableRealEndDateTime.AddDays(1);//Wierd behavior skolemax
                    }
                    else
                    {
	                    Appointment.End = TimetableItem.TimeTableRealEndDateTime;
                    }
                        
                    // StartTime and EndTime keep the real times as HH:mm, not the stretched end
                    // used for Appointment.End.
                    Appointment.ToolTip = "";
                    Appointment.Attributes["AllDayEvent"] = Convert.ToString(TimetableItem.AllDayEvent);
                    Appointment.Attributes["StartTime"] = TimetableItem.TimeTableRealStartDateTime.ToString("HH:mm");
                    Appointment.Attributes["EndTime"] = TimetableItem.TimeTableRealEndDateTime.ToString("HH:mm");
                    Appointment.Attributes["Teacher"] = TimetableItem.Teacher;

                    // Once one weekend item is found, the test is skipped for the rest.
                    // ToShortDateString and Convert.ToDateTime both use the current culture, so
                    // the date round-trips.
                    if (weekendAppointment == false)
                    {
                        weekendAppointment = IsWeekendAppointment(TimetableItem.TimeTableRealStartDateTime.ToShortDateString());
                    }

                    // Each homework part is added when it is not null. The timetable's own text
                    // comes first, then the UMS text, with no separator: "Read p. 5" and "Bring
                    // book" become "Read p. 5Bring book". Comments are combined the same way.
                    if (TimetableItem.Homework != null || !string.IsNullOrEmpty(TimetableItem.Homework)) Appointment.Attributes["Homework"] = TimetableItem.Homework;
                    if (TimetableItem.UmsHomework != null || !string.IsNullOrEmpty(TimetableItem.UmsHomework)) Appointment.Attributes["Homework"] += TimetableItem.UmsHomework;
                    if (TimetableItem.Comment != null || !string.IsNullOrEmpty(TimetableItem.Comment)) Appointment.Attributes["Comments"] = TimetableItem.Comment;
                    if (TimetableItem.UmsComment != null || !string.IsNullOrEmpty(TimetableItem.UmsComment)) Appointment.Attributes["Comments"] += TimetableItem.UmsComment;
                    // The Title variants repeat the same texts with all single and double quotes
                    // removed.
                    if (TimetableItem.Homework != null || !string.IsNullOrEmpty(TimetableItem.Homework)) Appointment.Attributes["TitleHomework"] = TimetableItem.Homework.Replace("'", "").Replace("\"", "");
                    if (TimetableItem.UmsHomework != null || !string.IsNullOrEmpty(TimetableItem.UmsHomework)) Appointment.Attributes["TitleHomework"] += TimetableItem.UmsHomework.Replace("'", "").Replace("\"", "");
                    if (TimetableItem.Comment != null || !string.IsNullOrEmpty(TimetableItem.Comment)) Appointment.Attributes["TitleComments"] = TimetableItem.Comment.Replace("'", "").Replace("\"", "");
                    if (TimetableItem.UmsComment != null || !string.IsNullOrEmpty(TimetableItem.UmsComment)) Appointment.Attributes["TitleComments"] += TimetableItem.UmsComment.Replace("'", "").Replace("\"", "");

                    Scheduler.InsertAppointment(Appointment);
                }
            }

            // Monday is always first; only the last visible day depends on whether a weekend item
            // was seen.
            if (weekendAppointment)
            {
                Scheduler.FirstDayOfWeek = DayOfWeek.Monday;
                Scheduler.LastDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                Scheduler.FirstDayOfWeek = DayOfWeek.Monday;
                Scheduler.LastDayOfWeek = DayOfWeek.Friday;
            }
            Scheduler.DataBind();
        }

        /// <summary>
        /// Reads the clicked appointment's block ID and admin server from its "id|server" ID and
        /// stores both in the hidden fields and in Session. The follow-up dialogs and the later
        /// save buttons use them to address the block. The method then dispatches on the command
        /// value of the clicked menu item.
        /// </summary>
        protected void Scheduler_AppointmentContextMenuItemClicking(object sender, AppointmentContextMenuItemClickingEventArgs e)
        {
            Appointment Appointment = e.Appointment;

            if (Appointment == null)
            {
                //DO NOTHING
                return;
            }

            string appointmentAdminServer;
            string appointmentid;
            // Splitting "1234|2" yields "1234" as the block and "2" as the admin server.
            appointmentid = Appointment.ID.ToString().Split('|')[0];
            appointmentAdminServer = Appointment.ID.ToString().Split('|')[1];

            //set global appointment id for later uses - to load data to homework dialog and save in database
            timetableblockid.Value = appointmentid;
            timetableadminserver.Value = appointmentAdminServer;

            Session["SchemaID"] = timetableblockid.Value;
            // Stored as an int because MakeRecordSet unboxes it with an (int) cast.
            Session["SchemaAdminServer"] = Convert.ToInt32(timetableadminserver.Value);

            switch (e.MenuItem.Value)
            {
                case "CommandAbsence":

                    // OpenAbsence returns a relative URL or an empty string. A URL is prefixed
                    // with the scheme, host and port of this request and opened in a new window by
                    // startup script.
                    string url = OpenAbsence();
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "AbsenceLink", "window.open('" + HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port + url + "');", true);
                    }

                    break;
                case "CommandShowForRoom":
                    // OpenSchema fills the LookupUser session keys when the block has exactly one
                    // room; initialLoad reads them the next time it runs.
                    OpenSchema("view_room", appointmentAdminServer, appointmentid);
                    Response.Redirect("default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    break;
                case "CommandShowForActivity":
                    OpenSchema("view_activity", appointmentAdminServer, appointmentid);
                    Response.Redirect("default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    break;
                case "CommandSendSMS":
                    // The block's participants must be in Session["SelectedObjects"] before the
                    // client opens the RadSendSMS window.
                    MakeRecordSet();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ShowWindow", "openWindow('RadSendSMS');", true);
                    break;
                case "CommandShowForTeacher":
                    OpenSchema("view_teacher", appointmentAdminServer, appointmentid);
                    Response.Redirect("default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    break;
                case "CommandCreateNote":
                    // The current note is loaded into txtComments before the client script shows
                    // the dialog at 80 percent of the window.
                    PopulateComments();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ShowWindow", "showWindowInPercentage('RadComments', 80);", true);
                    break;
                case "CommandCreateHomework":
                    // The current homework is loaded into txtHomework before the dialog opens, so
                    // a save replaces the existing text rather than appending to it.
                    PopulateHomework();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ShowWindow", "showWindowInPercentage('RadHomeWork', 80);", true);
                    break;
            }
        }

        /// <summary>
        /// Loads the block's existing homework into txtHomework and shows its activity and
        /// start–end time as a helpline. Stored &lt;br /&gt; tags are turned back into line breaks
        /// for editing, the reverse of btnSaveHomework_Click. The admin server is part of the LEFT
        /// JOIN condition, so a block without add-on info still returns its activity and times,
        /// with a null homework.
        /// </summary>
        private void PopulateHomework()
        {
            txtHomework.Text = "";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(string.Format(@"
SELECT Top 1 TimeTableBlocks_AddonInfo.HomeWork, SkemaBrikkerNewEntries.Activity, SkemaBrikkerNewEntries.StartTime, SkemaBrikkerNewEntries.EndTime
FROM SkemaBrikkerNewEntries
Left Outer Join TimeTableBlocks_AddonInfo on SkemaBrikkerNewEntries.SkemaBegivenhed_ID = TimeTableBlocks_AddonInfo.SkemaBegivenhed_ID And SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @TimeTableAdminServerId
WHERE 
SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @TimeTableId
"), Connection);
                Command.Parameters.AddWithValue("TimeTableId", timetableblockid.Value);
                Command.Parameters.AddWithValue("TimeTableAdminServerId", timetableadminserver.Value);
                SqlDataReader reader = Command.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();

                    // Homework stays empty when the add-on row is missing or its column is NULL.
                    if (reader["Homework"] != DBNull.Value) {
                        txtHomework.Text = Convert.ToString(reader["Homework"]);
                        txtHomework.Text = txtHomework.Text.Replace("<br />", "\r\n");
                    }
                    // The helpline is only refreshed when the block row exists; otherwise the
                    // label keeps its previous text.
                    lblHomeworkHelplineTimetable.Text = reader["Activity"] + "<br />" + reader["StartTime"] + " - " + reader["EndTime"];

                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Same pattern as PopulateHomework for the Comments column: it fills txtComments and the
        /// comments helpline for the block in the hidden fields.
        /// </summary>
        private void PopulateComments()
        {
            txtComments.Text = "";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(string.Format(
@"
SELECT Top 1 TimeTableBlocks_AddonInfo.Comments, SkemaBrikkerNewEntries.Activity, SkemaBrikkerNewEntries.StartTime, SkemaBrikkerNewEntries.EndTime
FROM SkemaBrikkerNewEntries
left outer join TimeTableBlocks_AddonInfo on SkemaBrikkerNewEntries.SkemaBegivenhed_ID = TimeTableBlocks_AddonInfo.SkemaBegivenhed_ID And SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @TimeTableAdminServerId
Where
SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @TimeTableId
"), Connection);
                Command.Parameters.AddWithValue("TimeTableId", timetableblockid.Value);
                Command.Parameters.AddWithValue("TimeTableAdminServerId", timetableadminserver.Value);
                SqlDataReader reader = Command.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();

                    // A NULL comment leaves the box empty; a stored <br /> becomes a line break
                    // for editing.
                    if (reader["Comments"] != DBNull.Value) {
                        txtComments.Text = Convert.ToString(reader["Comments"]);
                        txtComments.Text = txtComments.Text.Replace("<br />", "\r\n");
                    }
                    lblCommentsHelplineTimetable.Text = reader["Activity"] + "<br />" + reader["StartTime"] + " - " + reader["EndTime"];

                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Finds the rooms, activities or teachers of one block, depending on the action. Each row
        /// gives a displayname, a login and a one-letter TYPE. With exactly one row, those values
        /// are placed in the LookupUser session keys, with the type mapped to ObjectTypes, so the
        /// next initialLoad shows that object's timetable. Only the single-row case changes session
        /// keys.
        /// </summary>
        private void OpenSchema(string Action, string adminServer, string AppointmentID)
        {
            string sql = "";

            DataSet results = new System.Data.DataSet();

            switch (Action)
            {
                case "view_room":
                    sql = "select distinct (RoomName + ' ' + RoomNumber) as displayname, RoomNumber as login, 'R' AS TYPE from SkemaBrikker_Rooms where (SkemaBrikkerAdminServers_ID = @AdminServer) And (SkemaBegivenhed_ID = @TimetableId)";
                    break;
                case "view_activity":
                    sql = "select distinct ActivityShortDescription as displayname, activity as login, 'A' AS TYPE from SkemaBrikker_Activities where (SkemaBrikkerAdminServers_ID = @AdminServer) And (SkemaBegivenhed_ID = @TimetableId)";
                    break;
                case "view_teacher":
                    // Teachers are found through the CPRs of the block, and their type letter is
                    // the first character of RecordType; rooms and activities use the fixed
                    // letters R and A.
                    sql = "select distinct FullName AS displayname, STUDIENR AS login, LEFT(RecordType,1) AS TYPE from Students where CPR in (select CPR from SkemaBrikker_Teachers where (SkemaBrikkerAdminServers_ID = @AdminServer) And (SkemaBegivenhed_ID = @TimetableId))";
                    break;
            }

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(sql, Connection);
                Command.Parameters.AddWithValue("TimetableId", AppointmentID);
                Command.Parameters.AddWithValue("AdminServer", adminServer);
                SqlDataAdapter adapter = new SqlDataAdapter(Command);
                adapter.Fill(results);
            }

            if (results.Tables[0].Rows.Count > 1)
            {
                foreach (System.Data.DataRow dr in results.Tables[0].Rows)
                {
                    ListItem item = new ListItem();

                    if (dr["type"].ToString().ToLower() == "e")
                        item.Text = dr["displayname"] + "-" + dr["login"];
                    else
                        item.Text = Convert.ToString(dr["displayname"]);

                    item.Value = dr["login"] + "¤" + dr["type"] + "¤" + dr["displayname"];
                }
            }
            else
            {
                if (results.Tables[0].Rows.Count == 1)
                {
                    Session["LookupUser"] = results.Tables[0].Rows[0]["Login"];
                    // The display name has single quotes escaped as \' before it is stored.
                    Session["LookupUser_FullNameDisplay"] = results.Tables[0].Rows[0]["DISPLAYNAME"].ToString().Replace("'", @"\'");
                    // Lowercased first, so "R" becomes "r" and maps to Rooms below.
                    Session["LookupUser_UserType"] = results.Tables[0].Rows[0]["TYPE"].ToString().ToLower();
                    ObjectTypes ot;

                    switch (Session["LookupUser_UserType"] as string)
                    {
                        case "s":
                            ot = ObjectTypes.Students;
                            break;
                        case "e":
                            ot = ObjectTypes.Teachers;
                            break;
                        case "a":
                            ot = ObjectTypes.Activities;
                            break;
                        case "r":
                            ot = ObjectTypes.Rooms;
                            break;
                        default:
                            // Any other letter throws, so a teacher row whose RecordType starts
                            // with a letter other than s, e, a or r ends the request with an
                            // exception.
                            throw new Exception("NOT GOOD!");
                    }

                    // The letter is replaced by the enum value, because initialLoad's switch only
                    // matches boxed ObjectTypes.
                    Session["LookupUser_UserType"] = ot;
                    Session["SearchObject"] = results.Tables[0].Rows[0]["Login"];
                }
            }
        }

        /// <summary>
        /// Returns silently for anyone but an employee. The text has its links converted, is
        /// trimmed, and its line breaks become &lt;br /&gt;. It is then written to
        /// TimeTableBlocks_AddonInfo for the block held in the hidden fields. Afterwards the
        /// appointments are reloaded, so the block's context menu reflects the new homework.
        /// </summary>
        protected void btnSaveHomework_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject == null || UserVariablesObject.UserType != "employee")
            {
                return;
            }
            txtHomework.Text = GlobalUMSVariables.ConvertLinksToHref(txtHomework.Text).Trim();
            txtHomework.Text = txtHomework.Text.Replace("\r\n", "<br />");

            // Updates first and inserts only when no row was touched: the first save for a block
            // inserts, and later saves update that row. Saving an empty text keeps the row but
            // sets HomeWork to NULL.
            string sqlStatement = @"
UPDATE TimeTableBlocks_AddonInfo
SET HomeWork = @Homework
WHERE SkemaBrikkerAdminServers_ID = @AdminServerId AND SkemaBegivenhed_ID = @TimetableId
IF @@ROWCOUNT = 0
    INSERT INTO TimeTableBlocks_AddonInfo (HomeWork, SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID)
    VALUES
    (@Homework, @AdminServerId, @TimetableId)
";
            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlCommand Command = new SqlCommand(sqlStatement, Connection);
                Command.Parameters.AddWithValue("AdminServerId", timetableadminserver.Value);
                Command.Parameters.AddWithValue("TimetableId", timetableblockid.Value);

                //spaceTrim added so no whitespace is saved
                if ((string.IsNullOrWhiteSpace(txtHomework.Text)))
                    Command.Parameters.AddWithValue("Homework", DBNull.Value);
                else
                    Command.Parameters.AddWithValue("Homework", txtHomework.Text);

                Command.ExecuteNonQuery();
            }
            // Reloading also rebinds the scheduler, so scheduler_AppointmentDataBound picks the
            // menus again with the new data.
            if (Session["selectedObject"] != null)
            {
                Factory.Person person = (Factory.Person)Session["selectedObject"];
                GetAppointmentsFromTimetable(person);
                
                if (person.objectType == ObjectTypes.Activities)
                    lblHeader.Text = HttpUtility.HtmlEncode(person.Username + " - " + person.fullname);
                else
                    lblHeader.Text = HttpUtility.HtmlEncode(person.fullname);
            }
            else
            {
                // Without a selected person there is nothing to reload, so the user is sent to
                // Default.aspx.
                Response.Redirect("Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Converts links, trims, and turns line breaks into &lt;br /&gt; before writing the
        /// Comments column with the same update-or-insert batch. A blank note is stored as NULL.
        /// The block comes from the hidden fields set by the last context-menu click, and the
        /// appointments and header are refreshed afterwards.
        /// </summary>
        protected void btnSaveComments_Click(object sender, EventArgs e)
        {
            txtComments.Text = GlobalUMSVariables.ConvertLinksToHref(txtComments.Text).Trim();
            txtComments.Text = txtComments.Text.Replace("\r\n", "<br />");

            string sqlStatement = @"
UPDATE TimeTableBlocks_AddonInfo
SET Comments = @Comments
WHERE SkemaBrikkerAdminServers_ID = @AdminServerId AND SkemaBegivenhed_ID = @TimetableId
If @@ROWCOUNT = 0
    INSERT INTO TimeTableBlocks_AddonInfo (Comments, SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID)
    VALUES
    (@Comments, @AdminServerId, @TimetableId)";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlCommand Command = new SqlCommand(sqlStatement, Connection);
                Command.Parameters.AddWithValue("AdminServerId", timetableadminserver.Value);
                Command.Parameters.AddWithValue("TimetableId", timetableblockid.Value);

                //spaceTrim added so no whitespace is saved
                if ((string.IsNullOrWhiteSpace(txtComments.Text)))
                    Command.Parameters.AddWithValue("Comments", DBNull.Value);
                else
                    Command.Parameters.AddWithValue("Comments", txtComments.Text);

                Command.ExecuteNonQuery();
            }
            // Refreshes the timetable and header the same way as the homework save, or redirects
            // when no person is selected.
            if (Session["selectedObject"] != null)
            {
                Factory.Person person = (Factory.Person)Session["selectedObject"];
                GetAppointmentsFromTimetable(person);
                
                if (person.objectType == ObjectTypes.Activities)
                    lblHeader.Text = HttpUtility.HtmlEncode(person.Username + " - " + person.fullname);
                else
                    lblHeader.Text = HttpUtility.HtmlEncode(person.fullname);
            }
            else
            {
                Response.Redirect("Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Derives the date range the current view covers, then clears and reloads the scheduler
        /// for it.
        /// </summary>
        private void GetAppointmentsFromTimetable(Factory.Person selectedObject)
        {
            DateTime selectedDate = this.Scheduler.SelectedDate;
            DateTime start;
            start = new DateTime();
            DateTime end;
            end = new DateTime();
            // The thread culture decides the first day of the week here, not Scheduler.Culture.
            int firstDayOfWeekIndex = (int)Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            switch (this.Scheduler.SelectedView)
            {
                case SchedulerViewType.DayView:
                    start = selectedDate;
                    end = selectedDate;
                    break;
                case SchedulerViewType.WeekView:
                    // Steps back to the first day of the week. With Monday (1) first and a
                    // Thursday (4) selected, (4-1+7)%7 = 3, so the range runs from Monday to
                    // Monday+6 = Sunday. The +7 keeps the offset non-negative: a Sunday (0) gives
                    // (0-1+7)%7 = 6.
                    start = selectedDate.AddDays(-(((int)selectedDate.DayOfWeek - firstDayOfWeekIndex + 7) % 7));
                    end = selectedDate.AddDays(-(((int)selectedDate.DayOfWeek - firstDayOfWeekIndex + 7) % 7) + 6);
                    break;
                case SchedulerViewType.MonthView:
                    // For a month M, the range runs from seven days before the first of M-1 to
                    // seven days after the first of M+1, covering the padding days the month grid
                    // shows. Any view outside these three leaves both bounds at DateTime.MinValue.
                    selectedDate = new DateTime(this.Scheduler.SelectedDate.Year, this.Scheduler.SelectedDate.Month, 1);
                    start = selectedDate.AddMonths(-1).AddDays(-7);
                    end = selectedDate.AddMonths(1).AddDays(7);
                    break;
            }

            // Cleared first so that reloading the same range does not duplicate appointments.
            this.Scheduler.Appointments.Clear();
            GetTimeTable(selectedObject, start, end);
        }

        /// <summary>
        /// Converts the argument with Convert.ToDateTime under the current culture and returns true
        /// only for Saturday and Sunday. A string that does not parse throws a FormatException.
        /// </summary>
        public bool IsWeekendAppointment(object dateToTest)
        {
            bool isWeekend;
            switch (Convert.ToDateTime(dateToTest).DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    isWeekend = true;
                    break;
                case DayOfWeek.Monday:
                    isWeekend = false;
                    break;
                case DayOfWeek.Tuesday:
                    isWeekend = false;
                    break;
                case DayOfWeek.Wednesday:
                    isWeekend = false;
                    break;
                case DayOfWeek.Thursday:
                    isWeekend = false;
                    break;
                case DayOfWeek.Friday:
                    isWeekend = false;
                    break;
                case DayOfWeek.Saturday:
                    isWeekend = true;
                    break;
                default:
                    isWeekend = false;
                    break;
            }
            return isWeekend;
        }

        /// <summary>
        /// Chooses one of the four menus built in loadContextMenu from which of the Homework and
        /// Comments attributes are non-empty. Neither selects CreateAll, homework alone
        /// EditHomework, comments alone EditNote, and both EditAll. The four conditions exclude
        /// each other, so exactly one applies.
        /// </summary>
        protected void scheduler_AppointmentDataBound(object sender, SchedulerEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Appointment.Attributes["Homework"]) && string.IsNullOrEmpty(e.Appointment.Attributes["Comments"]))
            {
                e.Appointment.ContextMenuID = "CreateAll";
            }
            if (!string.IsNullOrEmpty(e.Appointment.Attributes["Homework"]) && string.IsNullOrEmpty(e.Appointment.Attributes["Comments"]))
            {
                e.Appointment.ContextMenuID = "EditHomework";
            }
            if (string.IsNullOrEmpty(e.Appointment.Attributes["Homework"]) && !string.IsNullOrEmpty(e.Appointment.Attributes["Comments"]))
            {
                e.Appointment.ContextMenuID = "EditNote";
            }
            if (!string.IsNullOrEmpty(e.Appointment.Attributes["Homework"]) && !string.IsNullOrEmpty(e.Appointment.Attributes["Comments"]))
            {
                e.Appointment.ContextMenuID = "EditAll";
            }
        }

        /// <summary>
        /// Builds the relative link to the absence protocol for the block in Session["SchemaID"]
        /// and Session["SchemaAdminServer"]. It returns an empty string when the block has no
        /// Absence_TimeTableNewEntries row, or when its RealStartDate lies outside the user's
        /// Protocol_MinDate to Protocol_MaxDate window.
        /// </summary>
        private string OpenAbsence()
        {
            Session["SchemaAction"] = "";     //nødvendig hvis man ønsker at fratælde sig igen

            DataSet results = new System.Data.DataSet();

            string sql =
        @"SELECT top 1 RealStartDate, Activity from Absence_TimeTableNewEntries where skemabegivenhed_id = @SchemaID And skemabrikkeradminservers_id = @SchemaAdminServer";

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(sql, Connection);
                Command.Parameters.AddWithValue("SchemaID", Session["SchemaID"]);
                Command.Parameters.AddWithValue("SchemaAdminServer", Session["SchemaAdminServer"]);
                SqlDataAdapter adapter = new SqlDataAdapter(Command);
                adapter.Fill(results);
            }

            if (results.Tables[0].Rows.Count == 0)
                return "";

            // UserVariables must be present here; the absence command is only added to menus for
            // logged-in employees.
            UserVariables v = (UserVariables)Session["UserVariables"];

            // Both bounds are inclusive: a date equal to either bound is accepted.
            if (Convert.ToDateTime(results.Tables[0].Rows[0]["RealStartDate"]) < v.Absence.Protocol_MinDate |
                Convert.ToDateTime(results.Tables[0].Rows[0]["RealStartDate"]) > v.Absence.Protocol_MaxDate)
                return "";

            Factory.Person selectedObject = (Factory.Person)Session["selectedObject"];

            // The block ID and the viewed username are URL-encoded, the object type is written by
            // its enum name (e.g. Students), and the start date is written as dd-MM-yyyy.
            string url = string.Format(@"/Absence_protocol/Protocol.aspx?selectedID={0}&selectedAdminServer={1}&username={2}&searchscope={3}&currentday={4:dd-MM-yyyy}",
                System.Web.HttpUtility.UrlEncode(Session["SchemaID"].ToString()), Session["SchemaAdminServer"], System.Web.HttpUtility.UrlEncode(selectedObject.Username), selectedObject.objectType, Convert.ToDateTime(results.Tables[0].Rows[0]["RealStartDate"]));
            return url;
        }

        /// <summary>
        /// Collects the distinct students of the selected block, with username, record type and
        /// full name, into a DataTable. The table is stored as Session["SelectedObjects"] for the
        /// SMS window, and ShowClose is set to false.
        /// </summary>
        private void MakeRecordSet()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("Type");
            dt.Columns.Add("UserName");
            dt.Columns.Add("Name");

            using (SqlConnection Connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand Command = new SqlCommand(@"
SELECT DISTINCT Students.StudieNr AS USERNAME, Students.RecordType AS TYPE, Students.FullName AS NAME
From SkemaBrikkerNewEntries
Join SkemaBrikker_Students On (SkemaBrikkerNewEntries.SkemaBegivenhed_ID = SkemaBrikker_Students.SkemaBegivenhed_ID) And (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = SkemaBrikker_Students.SkemaBrikkerAdminServers_ID)
Join (Select Distinct CPR, FullName, StudieNr, Recordtype From Students) As Students On (SkemaBrikker_Students.CPR = Students.CPR)
Where
(SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @SchemaAdminServer) And (SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID)
", Connection);
                // The admin server is unboxed with an (int) cast, which works because the
                // context-menu handler stored it as an int.
                Command.Parameters.AddWithValue("SchemaAdminServer", (int)Session["SchemaAdminServer"]);
                Command.Parameters.AddWithValue("SchemaID", Session["SchemaID"]);

                SqlDataReader reader;
                reader = Command.ExecuteReader();

                while (reader.Read())
                {
                    DataRow dr = dt.NewRow();
                    dr["Type"] = reader["TYPE"];
                    dr["UserName"] = reader["USERNAME"];
                    dr["Name"] = reader["NAME"];
                    dt.Rows.Add(dr);
                }
                reader.Close();
            }

            Session["SelectedObjects"] = dt;
            Session["ShowClose"] = false;
        }

        /// <summary>
        /// Runs before every render and removes all targets from tooltipmanager, so it renders with
        /// an empty target list.
        /// </summary>
        private void WebTimeTableBeta_PreRender(object sender, EventArgs e)
        {
            // Reset

            tooltipmanager.TargetControls.Clear();
        }

        /// <summary>
        /// Holds one menu entry until loadContextMenu copies it into RadMenuItems; a separator
        /// entry keeps empty text, value and image.
        /// </summary>
        public class myListItems
        {
            public bool IsSeparator;
            public string text = "";
            public string value = "";
            public string ImageUrl = "";
        }

        /// <summary>
        /// Holds the values QueryStrings parses. A skin of 0 and the zero UMSPrograms value stand
        /// for "not given".
        /// </summary>
        public class parameters
        {
            public int skin;
            public UMSPrograms System;
            public string username = "";
            public string activity = "";
            public string startdate = "";
            public bool Title = true;
        }

        public class HomeworkLink
        {
            public string linktitle = "";
            public string link = "";
        }

        /// <summary>
        /// Numbers accepted by the skin query parameter; Enum.GetName turns e.g. 3 into
        /// "Bootstrap", and 4 (TelerikDefault) is skipped by QueryStrings.
        /// </summary>
        public enum Skins
        {
            Black = 1,
            BlackMetroTouch = 2,
            Bootstrap = 3,
            TelerikDefault = 4,
            Glow = 5,
            Metro = 6,
            MetroTouch = 7,
            Office2007 = 8,
            Office2010Black = 9,
            Office2010Blue = 10,
            Office2010Silver = 11,
            Outlook = 12,
            Silk = 13,
            Simple = 14,
            Sunset = 15,
            Telerik = 16,
            Vista = 17,
            Web20 = 18,
            WebBlue = 19,
            Windows7 = 20
        }
    }
}
