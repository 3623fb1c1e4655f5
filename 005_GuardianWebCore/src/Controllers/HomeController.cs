/*
 * Builds an authorized student overview for the signed-in user or for another user picked by name,
 * with a JSON search and a JSON list of selectable users. Index resolves both users, the report
 * interval and the activity type, then loads students through GetStudents. It filters the result
 * by active flag and category code, sorts and pages it, and passes it and the filter state to the
 * view through ViewBag. Search loads students without absence data and matches a text filter
 * against them. Before querying students, GetStudents fills the user's grouping codes once from
 * the database, and stores them in the cookie when that user is the one signed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using GuardianWebCore.Models;
using GuardianWebCore.Providers;
using GuardianWebCore.Utils;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using System.Security.Claims;
using ELDANOR.Data.Models.Absence;
using X.PagedList.Extensions;

namespace GuardianWebCore.Controllers
{
    public class HomeController : Controller
    {
        // GET: /Home/

        [Authorize]

        public async Task<ActionResult> Index(int? page, int? pagesize, string sortString, string otherUserName, string activityType, string CategoryCode, ReportIntervalEnum? reportInterval, string fromDate, string toDate, string showingOptions = "0")
        {
            // The Danish culture governs how Convert.ToDateTime parses fromDate and toDate and how
            // DateTime.Today.ToString formats the defaults, so the default dates round-trip
            // through the same format.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("da-DK");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("da-DK");

            var thisUser = await SqlUtil.GetUser(this);
            var user = thisUser;
            if (otherUserName != null)
                user = await SqlUtil.GetUser(this, otherUserName);

            // An explicit interval from the query wins; otherwise the setting of the viewed user's
            // website is used, not the signed-in user's.
            var localreportInterval = reportInterval ?? Settings.WebSettings[user.WebsiteID].ReportIntervalEnum;

            // The bell shows only when language centre features are on and the page shows the
            // signed-in user's own list, either with no other user named or with one resolving to
            // the same ID.
            ViewBag.ShowBell = Settings.WebSettings[0].LanguageCenterFeatures && (otherUserName == null || thisUser.ID == user.ID);

            ViewBag.User = thisUser;

            ReportInterval _reportInterval = new ReportInterval();

            if (localreportInterval == ReportIntervalEnum.Default)
            {
                // With no dates given, the default interval runs from today minus one month up to
                // today.
                _reportInterval.FromDate = Convert.ToDateTime(String.IsNullOrEmpty(fromDate) ? DateTime.Today.AddMonths(-1).ToString() : fromDate);
                _reportInterval.ToDate = Convert.ToDateTime(String.IsNullOrEmpty(toDate) ? DateTime.Today.ToString() : toDate);
                _reportInterval.Type = ReportIntervalEnum.Default;
            }
            else
                _reportInterval = await WebsiteSettings.ResolveEnum(localreportInterval, user.MobilePhone);


            // This replaces the earlier ViewBag.User, so the view gets the viewed user here and
            // the signed-in user as OriginalUser.
            ViewBag.User = user;
            ViewBag.OriginalUser = thisUser;

            ViewBag.OtherUsername = otherUserName;
            ViewBag.Logo = Settings.WebSettings[user.WebsiteID].LogoFileName;
            // The other-users list and the activity types are both looked up for the signed-in
            // user, even when another user is being viewed.
            var otherUsersList = await UserProvider.GetOtherUsers(thisUser);
            ViewBag.OtherUsersList = otherUsersList.OrderBy(p => p.ShownName);


            var activityTypesList = await ActivityProvider.GetActivityTypes(thisUser.Username);
            ViewBag.ActivityTypeList = activityTypesList.OrderBy(p => p.ActivityType);


            // With no activity type chosen, the default is "DU" when language centre features are
            // on and "All" otherwise.
            if (activityType == null)
                activityType = Settings.WebSettings[0].LanguageCenterFeatures ? "DU" : "All";
            ViewBag.SelectedActivityType = activityType;

            ViewBag.IntervalFromDate = _reportInterval.FromDate;
            ViewBag.IntervalToDate = _reportInterval.ToDate;
            ViewBag.ReportInterval = (int)localreportInterval;

            var pageNumber = page ?? 1;
            // Paging is 1-based with 50 rows by default; page 3 at size 50 shows rows 101 to 150.
            var pageSize = pagesize ?? 50;

            // ShowAll is true for any showingOptions other than null, "0" or "2"; together with
            // the active filter below, "0" gives active rows only, "1" active with ShowAll, "2"
            // inactive only, and "3" inactive with ShowAll.
            var students = await GetStudents(user, (showingOptions != null && showingOptions != "0" && showingOptions != "2"), activityType, _reportInterval);

            var queryableStudents = students.AsQueryable();

            // The category choices come from every loaded student, before the active and category
            // filters, so codes held only by inactive students still appear.
            ViewBag.CategoryCodeList = students.Select(x => x.CategoryCode).Where(x => !String.IsNullOrEmpty(x)).Distinct().ToList();
            ViewBag.SelectedCategoryCode = CategoryCode ?? "All";

            // Any value other than "0" or "1", null included, keeps only inactive students.
            queryableStudents = (showingOptions == "0" || showingOptions == "1") ? queryableStudents.Where(x => x.IsActive) : queryableStudents.Where(x => !x.IsActive);

            if (!String.IsNullOrEmpty(CategoryCode) && CategoryCode != "All")
            {
                queryableStudents = queryableStudents.Where(x => x.CategoryCode == CategoryCode);
            }

            // An unknown or null sortString keeps the order returned by the provider.
            var pageOfStudents = sortString switch
            {
                "absence asc" => queryableStudents.OrderBy(p => p.AbsencePercent).ToPagedList(pageNumber, pageSize),
                "absence desc" => queryableStudents.OrderByDescending(p => p.AbsencePercent).ToPagedList(pageNumber, pageSize),

                "name asc" => queryableStudents.OrderByDescending(p => p.LastName).ToPagedList(pageNumber, pageSize),
                "name desc" => queryableStudents.OrderBy(p => p.LastName).ToPagedList(pageNumber, pageSize),

                "firstnames asc" => queryableStudents.OrderByDescending(p => p.FirstName).ToPagedList(pageNumber, pageSize),
                "firstnames desc" => queryableStudents.OrderBy(p => p.FirstName).ToPagedList(pageNumber, pageSize),

                "username asc" => queryableStudents.OrderBy(p => p.STUDIENR).ToPagedList(pageNumber, pageSize),
                "username desc" => queryableStudents.OrderByDescending(p => p.STUDIENR).ToPagedList(pageNumber, pageSize),

                "sli asc" => queryableStudents.OrderBy(p => p.SLI_ID).ToPagedList(pageNumber, pageSize),
                "sli desc" => queryableStudents.OrderByDescending(p => p.SLI_ID).ToPagedList(pageNumber, pageSize),

                "cpr asc" => queryableStudents.OrderBy(p => p.CPR).ToPagedList(pageNumber, pageSize),
                "cpr desc" => queryableStudents.OrderByDescending(p => p.CPR).ToPagedList(pageNumber, pageSize),

                "birthday asc" => queryableStudents.OrderBy(p => p.BirthDay).ToPagedList(pageNumber, pageSize),
                "birthday desc" => queryableStudents.OrderByDescending(p => p.BirthDay).ToPagedList(pageNumber, pageSize),

                _ => queryableStudents.ToPagedList(pageNumber, pageSize),
            };

            ViewBag.OnePageOfProducts = pageOfStudents;

            ViewBag.SortString = sortString;
            ViewBag.ShowingOptions = showingOptions;

            return View();
        }

        // GET: /Home/Search

        [Authorize]
        public async Task<JsonResult> Search(string activityType)
        {
            // Reads the first filter value from a nested query key; a blank value returns an empty
            // list without touching the database.
            var filter = Request.Query["filter[filters][0][value]"].ToString();
            var otherUserName = Request.Query["otherUserName"].ToString();
            if (String.IsNullOrWhiteSpace(filter))
                return Json(new List<Student>());

            var thisUser = await SqlUtil.GetUser(this);
            // A missing otherUserName reads as an empty string and falls back to the signed-in
            // user.
            var user = otherUserName == "" ? thisUser : await SqlUtil.GetUser(this, otherUserName);
            ViewBag.User = user;
            ViewBag.OriginalUser = thisUser;

            var _reportInterval = await WebsiteSettings.ResolveEnum(ReportIntervalEnum.Month_Current_Year, user.MobilePhone);

            // The filter and each field are lower-cased, so the Contains test is case-insensitive.
            filter = filter.ToLower();

            var useCpr = Settings.WebSettings[user.WebsiteID].UseCPR;

            // ShowAll is requested but is still forced off in GetStudents unless language centre
            // features are on; absence data is skipped.
            var allRecords = await GetStudents(user, true, activityType, _reportInterval, false);
            var filteredRecords = allRecords
                .Where(p => new[]{p.FullName, p.STUDIENR, (useCpr ? p.CPR : p.BirthDay)}
                    .Select(s => s.ToLower())
                    .Any(s => s.Contains(filter)));
            return Json(filteredRecords);
        }

        public async Task<List<Student>> GetStudents(User user, bool ShowAll, string activityType, ReportInterval _reportInterval, bool includeAbs = true)
        {
            List<Student> students = null;
            // Without language centre features, ShowAll is ignored.
            if (!Settings.WebSettings[0].LanguageCenterFeatures)
                ShowAll = false;

            if (students == null)
            {
                //Load extra grouping codes into user
                await LoadExtraGroupingCodes(user);

                students = await StudentsProvider.GetStudentsFromDB(user, ShowAll, activityType, _reportInterval, includeAbs);
            }

            return students;
        }

        [Authorize]
        [HttpGet]
        public async Task<JsonResult> GetOtherUsers()
        {
            // When language centre features are off, callers get an empty list instead of a
            // lookup.
            if (Settings.WebSettings[0].LanguageCenterFeatures)
            {
                var thisUser = await SqlUtil.GetUser(this);
                var otherUserName = await UserProvider.GetOtherUsers(thisUser);
                return Json(otherUserName);
            }
            else
            {
                return Json(new List<OtherUser>());
            }
        }

        private async Task LoadExtraGroupingCodes(User user)
        {
            // A non-empty list counts as loaded and is kept; an empty list triggers a new lookup
            // on every call.
            if (user.ViewAllUsersDBFieldValues != null && user.ViewAllUsersDBFieldValues.Count > 0)
                return;

            user.ViewAllUsersDBFieldValues = new List<string>();
            // With no ViewAllUsersDBField configured for the website, the user keeps an empty
            // list.
            if (Settings.WebSettings[user.WebsiteID].ViewAllUsersDBField == null)
                return;

            var sql = @"
Select Distinct Code
From PAP_Users
Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users_ID = @Id
";

            // Each distinct grouping code linked to the user's ID is appended once; the Contains
            // check also keeps repeats out.
            await SqlUtil.ReadSql(sql, new { Id = user.ID }, delegate (SqlDataReader myReader)
            {
                while (myReader.Read())
                {
                    if (!user.ViewAllUsersDBFieldValues.Contains(myReader["Code"].ToString()))
                        user.ViewAllUsersDBFieldValues.Add(myReader["Code"].ToString());
                }
            });

            // The cookie is rewritten only when the user being loaded is the signed-in user, so
            // codes of a viewed user never replace the signed-in user's cookie.
            var currentUser = await SqlUtil.GetUser(this);
            if (currentUser.Username == user.Username)
                SqlUtil.SerializeUserCookie(this, user);
        }
    }
}
