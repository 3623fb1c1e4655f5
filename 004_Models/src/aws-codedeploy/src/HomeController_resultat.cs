/*
 * Serves the signed-in user's home page: a filtered, sorted and paged list of students, plus a
 * JSON search and a JSON list of other users. Index and Search both load students through
 * GetStudents. GetStudents first fills the user's grouping codes through LoadExtraGroupingCodes
 * and then asks StudentsProvider for the rows. The codes are kept on the user object and, for the
 * signed-in user, written back to the user cookie. Site settings are read per website, except the
 * LanguageCenterFeatures switch, which always comes from entry 0 of Settings.WebSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GuardianWeb.Providers;
using GuardianMVC.Models;
using GuardianMVC.Utils;
using PagedList;
using ELDANOR.Data.Models.Absence;

namespace GuardianMVC.Controllers
{
    [PrivateCache]
    public class HomeController : Controller
    {
        /// <summary>
        /// Public wrapper that calls Controller.Initialize directly, so code outside MVC can give
        /// this controller a request context; this path skips the override below and does not set
        /// the da-DK culture.
        /// </summary>
        public void InitializeController(System.Web.Routing.RequestContext context)
        {
            base.Initialize(context);
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Date parsing with Convert.ToDateTime and the number and date formats in views follow
            // the current culture, so it is fixed per request before the base initialization runs.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("da-DK"); //Day/month and . for thousand seperator
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("da-DK");

            base.Initialize(requestContext);
        }

        [Authorize]
        public ActionResult Index(int? page, int? pagesize, string sortString, string otherUserName, string activityType, string CategoryCode, ReportIntervalEnum? reportInterval, string fromDate, string toDate, string showingOptions = "0")
        {
            var user = SqlUtil.GetUser(this);
            var pUser = otherUserName == null ? user : SqlUtil.GetUser(this, otherUserName);
            var useThisReportInterval = reportInterval ?? Settings.WebSettings[pUser.WebsiteID].ReportIntervalEnum;

            if (Settings.WebSettings[0].LanguageCenterFeatures)
            {
                // The bell is hidden only when a language-center user is looking at someone else's
                // list.
                if (otherUserName != null && user.ID != pUser.ID)
                {
                    ViewBag.ShowBell = false; //Shows bell by default on a per user basis
                }
                else
                {
                    ViewBag.ShowBell = true; 
                }
            }
            else
            {
                ViewBag.ShowBell = false; //Shows bell by default on a per user basis
                ViewBag.User = user;
            }

            var customInterval = new ReportInterval();
            if (useThisReportInterval == ReportIntervalEnum.CustomInterval)
            {
                // With no fromDate, the start is today one month back: the date goes through the
                // current-culture string and back, giving midnight of that day, e.g. today
                // 15-03-2024 gives 15-02-2024 00:00.
                if (string.IsNullOrEmpty(fromDate))
                {
                    DateTime monthsAgo = DateTime.Today;
                    monthsAgo = monthsAgo.AddMonths(-1);
                    string startDate = monthsAgo.ToString();
                    customInterval.FromDate = Convert.ToDateTime(startDate);
                }
                else
                {
                    // Convert.ToDateTime parses with the da-DK culture set in Initialize, so day
                    // comes before month.
                    customInterval.FromDate = Convert.ToDateTime(fromDate);
                }


                if (string.IsNullOrEmpty(toDate))
                {
                    DateTime toDateTime = DateTime.Today;
                    string to = toDateTime.ToString();
                    customInterval.ToDate = Convert.ToDateTime(to);
                }
                else
                {
                    customInterval.ToDate = Convert.ToDateTime(toDate);
                }

                customInterval.Type = ReportIntervalEnum.CustomInterval;
            }

            // Only CustomInterval uses the dates built above; every other value is turned into
            // dates by WebsiteSettings.ResolveEnum, which also gets the viewed user's mobile phone
            // field.
            var resolvedReportInterval = useThisReportInterval == ReportIntervalEnum.CustomInterval
                ? customInterval
                : Models.Settings.WebsiteSettings.ResolveEnum(useThisReportInterval, pUser.MobilePhone);

            ViewBag.User = pUser;
            ViewBag.OriginalUser = user;
            ViewBag.OtherUsername = otherUserName;
            ViewBag.Logo = Settings.WebSettings[pUser.WebsiteID].LogoFileName;

            // The dropdown lists are built for the signed-in user, not for the user being viewed.
            ViewBag.OtherUsersList = (from p in GuardianWeb.Providers.UserProvider.GetOtherUsers(user).ToList()
                                      orderby p.ShownName
                                      select p);

            ViewBag.ActivityTypeList = (from p in GuardianWeb.Providers.ActivityProvider.GetActivityTypes(user.Username).ToList()
                                        orderby p.ActivityType
                                        select p);

            if (Settings.WebSettings[0].LanguageCenterFeatures)
            {
                // Language-center sites default to the "DU" activity type, other sites to "All";
                // the local variable is set too because GetStudents receives it.
                ViewBag.SelectedActivityType = activityType ?? "DU";
                activityType = activityType ?? "DU";
            }
            else
            {
                ViewBag.SelectedActivityType = activityType ?? "All";
                activityType = activityType ?? "All";
            }

            ViewBag.IntervalFromDate = resolvedReportInterval.FromDate.ToString("dd-MM-yyyy");
            ViewBag.IntervalToDate = resolvedReportInterval.ToDate.ToString("dd-MM-yyyy");

            ViewBag.ReportInterval = (int)useThisReportInterval;

            // Paging defaults to page 1 with 50 rows per page.
            int currentPage = page ?? 1; //ONLY IF PAGE = NULL GO TO 1
            int currentPageSize = pagesize ?? 50;

            // ShowAll is true for any showingOptions except null, "0" and "2"; for example "1"
            // gives ShowAll true with active students, "2" gives ShowAll false with inactive ones.
            // GetStudents still forces ShowAll to false on sites without language-center features.
            var allStudents = GetStudents(pUser, showingOptions != null && showingOptions != "0" && showingOptions != "2", activityType, resolvedReportInterval);
            IQueryable<Student> myStudents = allStudents.AsQueryable();

            // Category choices come from every loaded student, before the active and category
            // filters, so the dropdown keeps all codes; empty codes are dropped.
            var categoryCodeList = allStudents.Select(x => x.CategoryCode).Where(x => x != "").Distinct().ToList(); 

            ViewBag.CategoryCodeList = categoryCodeList;
            ViewBag.SelectedCategoryCode = CategoryCode ?? "All";

            // "0" and "1" keep active students; any other value, "2" included, keeps only inactive
            // ones.
            if (showingOptions == "0" || showingOptions == "1")
            {
                //Normal view
                myStudents = myStudents.Where(x => x.IsActive == true);
            }
            else
            {
                //Not active view
                myStudents = myStudents.Where(x => x.IsActive == false);
            }

            if(CategoryCode != null && CategoryCode != "All")
            {
                myStudents = myStudents.Where(x => x.CategoryCode == CategoryCode);
            }

            // Sorting is chosen by exact string match; an unknown or empty key pages the students
            // in the order the provider returned them.
            if (sortString != null && sortString != "")
            {
                if (sortString == "absence asc") //absence ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.AbsencePercent).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "absence desc") //absence descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.AbsencePercent).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "name asc") //name ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.LastName).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "name desc") //name descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.LastName).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "firstnames asc") //first names ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.FirstName).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "firstnames desc") //first names descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.FirstName).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "username asc") //username ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.STUDIENR).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "username desc") //username descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.STUDIENR).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "sli asc") //sli ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.SLI_ID).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "sli desc") //sli descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.SLI_ID).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "cpr asc") //cpr ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.CPR).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "cpr desc") //cpr descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.CPR).ToPagedList(currentPage, currentPageSize);
                }

                else if (sortString == "birthday asc") //birthday ascending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderBy(p => p.BirthDay).ToPagedList(currentPage, currentPageSize);
                }
                else if (sortString == "birthday desc") //birthday descending
                {
                    ViewBag.OnePageOfProducts = myStudents.OrderByDescending(p => p.BirthDay).ToPagedList(currentPage, currentPageSize);
                }

                else
                {
                    // The filtered query is materialized only here by ToPagedList, which takes the
                    // requested page and page size.
                    ViewBag.OnePageOfProducts = myStudents.ToPagedList(currentPage, currentPageSize);
                }
            }
            else
            {
                ViewBag.OnePageOfProducts = myStudents.ToPagedList(currentPage, currentPageSize);
            }

            // Sort and showing options go back to the view so links can carry them to the next
            // request.
            ViewBag.SortString = sortString;
            ViewBag.ShowingOptions = showingOptions;

            return View();
        }

        [Authorize]
        public JsonResult Search(string activityType)
        {
            // The filter value uses the query-string key layout of a grid or autocomplete filter;
            // Search returns null, not an empty list, when it is blank or whitespace.
            string filter = Request.QueryString["filter[filters][0][value]"].ToString();
            string otherUserName = Request.QueryString["otherUserName"].ToString();

            if (string.IsNullOrWhiteSpace(filter))
            {
                return null;
            }

            var originalUser = SqlUtil.GetUser(this);
            // An empty otherUserName means the signed-in user searches their own students.
            var user = otherUserName == "" ? originalUser : SqlUtil.GetUser(this, otherUserName);


            ViewBag.User = user;
            ViewBag.OriginalUser = originalUser;

            // Search always covers the current year, asks for all students and sets includeAbs to
            // false.
            var _reportInterval = Models.Settings.WebsiteSettings.ResolveEnum(ReportIntervalEnum.ThisYear, user.MobilePhone);

            filter = filter.ToLower();
            var useCpr = Settings.WebSettings[user.WebsiteID].UseCPR;
            // Matching is case-insensitive substring search on full name, STUDIENR, and either CPR
            // or BirthDay depending on the website's UseCPR setting; e.g. filter "Han" lowercases
            // to "han" and matches a full name containing "Hansen".
            IEnumerable<Student> allStudents = GetStudents(user, true, activityType, _reportInterval, false).Where(p =>
                new[] {p.FullName, p.STUDIENR, useCpr ? p.CPR : p.BirthDay}
                    .Select(s => s.ToLower())
                    .Any(s => s.Contains(filter))
            ).ToList();

            return Json(allStudents, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Shared loader for Index and Search; grouping codes must be on the user before
        /// StudentsProvider runs.
        /// </summary>
        public List<Student> GetStudents(User user, bool ShowAll, string activityType, ReportInterval _reportInterval, bool includeAbs = true)
        {
            List<Student> myStudents = null;

            // ShowAll is honoured only when the global language-center switch is on.
            if (!Settings.WebSettings[0].LanguageCenterFeatures)
            {
                //Dont show all for non language user
                ShowAll = false;
            }

            if (myStudents == null)
            {
                LoadExtraGroupingCodes(user);

                myStudents = StudentsProvider.GetStudentsFromDB(user, ShowAll, activityType, _reportInterval, includeAbs);
            }

            return myStudents;
        }

        [Authorize]
        public JsonResult GetOtherUsers()
        {
            // Returns the users the signed-in user may switch to, as GET-allowed JSON; on sites
            // without language-center features it returns null.
            if (Settings.WebSettings[0].LanguageCenterFeatures)
            {
                var user = SqlUtil.GetUser(this);
                var otherUsers = GuardianWeb.Providers.UserProvider.GetOtherUsers(user);

                JsonResult res = Json(otherUsers);
                res.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
                return res;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Fills user.ViewAllUsersDBFieldValues with the distinct grouping codes linked to the
        /// user, once per user object.
        /// </summary>
        void LoadExtraGroupingCodes(Models.User user)
        {
            // A non-empty list counts as loaded; an empty list is loaded again on the next call.
            if(user.ViewAllUsersDBFieldValues != null && user.ViewAllUsersDBFieldValues.Count > 0)
            {
                //Already loaded
                return;
            }

            // The list is reset before the website check, so sites without ViewAllUsersDBField end
            // with an empty list rather than null.
            user.ViewAllUsersDBFieldValues = new List<string>();

            if (Settings.WebSettings[user.WebsiteID].ViewAllUsersDBField == null)
            {
                return; //No data for this website
            }

            // The query joins the user to grouping codes through the cross-reference table and is
            // bound to the user's ID through @Id.
            string query = @"
Select Distinct Code
From PAP_Users
Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users_ID = @Id
";
            SqlUtil.ReadSql(query, new SqlParam<int>(user.ID), (myReader) => {
                while (myReader.Read())
                {
                    // Codes already in the list are skipped, so the list holds no duplicates even
                    // if it had entries before.
                    if(!user.ViewAllUsersDBFieldValues.Contains(myReader["Code"].ToString()))
                    {
                        user.ViewAllUsersDBFieldValues.Add(myReader["Code"].ToString());
                    }
                }
            });

            // The cookie is updated only when the loaded user is the signed-in user, not a user
            // being viewed through otherUserName.
            if(SqlUtil.GetUser(this).Username == user.Username)
            {
                //Store to cookie if this is the current user
                SqlUtil.SerializeUserCookie(this, user);
            }
        }
    }
}
