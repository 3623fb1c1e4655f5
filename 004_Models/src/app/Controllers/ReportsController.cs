/*
 * Serves attendance reports for a user's students: a page whose view data holds the chosen user,
 * interval, activity types and other users, a JSON feed of per-student day data, and a zip of
 * per-student monthly PDFs. Each action first resolves a target user by name and then a date
 * interval. For the Interval type, fromDate and toDate are parsed, defaulting to the range from
 * one month back to today. Any other type is resolved through the website's settings. Students
 * fetched for that interval and activity type are passed by SLI_ID to the generators, along with
 * an activity-type SQL filter. The generators open database connections through the nested
 * ConnectionCreator.
 */
using GuardianMVC.Models;
using GuardianMVC.Models.Settings;
using GuardianMVC.Providers;
using GuardianMVC.Utils;
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web.Mvc;
using GuardianMVC.Filters;
using static GuardianMVC.Settings;
using GuardianWeb.Providers;
using ELDANOR.Data.Controllers.Absence.Students;
using ELDANOR.Data.Models.Absence.Students;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models.Absence;

namespace GuardianWeb.Controllers
{
    public class ReportsController : Controller
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Both cultures are set to da-DK before any action runs, so Convert.ToDateTime parses
            // request dates and the ToString defaults in Danish format, and month names in the
            // view come out in Danish.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("da-DK");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("da-DK");

            base.Initialize(requestContext);
        }

        [Authorize]
        public ActionResult Index(string otherUsername, string activityType, ReportIntervalEnum? reportInterval, string fromDate, string toDate)
        {
            // When language-centre features are off for the website at index 0, the view is
            // returned with no ViewBag data at all.
            if (!WebSettings[0].LanguageCenterFeatures)
            {
                return View();
            }

            var user = SqlUtil.GetUser(this);
            // A null otherUsername means the logged-in user views their own report, while
            // ViewBag.OriginalUser always keeps the logged-in user.
            var otherUser = otherUsername == null ? user : SqlUtil.GetUser(this, otherUsername);

            // Getting the right user

            ViewBag.User = otherUser;
            ViewBag.OriginalUser = user;

            // Getting the right enum type

            var reportIntervalEnum = reportInterval ?? WebSettings[otherUser.WebsiteID].ReportIntervalEnum;

            var interval = new ReportInterval();

            if (reportIntervalEnum == ReportIntervalEnum.Interval)
            {
                // The default is built as a string and parsed back in the same culture, so an
                // empty fromDate yields today minus one month at midnight and an empty toDate
                // yields today at midnight.
                interval.FromDate = Convert.ToDateTime(String.IsNullOrEmpty(fromDate) ? DateTime.Today.AddMonths(-1).ToString() : fromDate);
                interval.ToDate = Convert.ToDateTime(String.IsNullOrEmpty(toDate) ? DateTime.Today.ToString() : toDate);
                interval.Type = ReportIntervalEnum.Interval;
            }

            // For any type other than Interval, the locally built interval is discarded and
            // ResolveEnum supplies the range from the enum and the user's MobilePhone.
            var monthInterval = (reportIntervalEnum == ReportIntervalEnum.Interval)
                ? interval
                : WebsiteSettings.ResolveEnum(reportIntervalEnum, otherUser.MobilePhone);

            // Activity types come from the logged-in user, not from the user being viewed.
            var activityTypes = ActivityProvider.GetActivityTypes(user.Username).ToList();

            ViewBag.ActivityTypeList = activityTypes.OrderBy(p => p.ActivityType);

            // If there has been selected an activity type or if there was one in the url

            if (WebSettings[0].LanguageCenterFeatures)
            {
                // With no activity type in the URL, "DU" is both preselected in the view and used
                // as the value from here on.
                ViewBag.SelectedActivityType = activityType ?? "DU";
                activityType = activityType ?? "DU";
            }
            else
            {
                ViewBag.SelectedActivityType = activityType ?? "All";
                activityType = activityType ?? "All";
            }

            // Insert the right date fields into html

            ViewBag.IntervalFromDate = monthInterval.FromDate.ToString("dd/MMMM/yyyy");
            // The "MMMM" pattern writes the full month name, so under da-DK the view receives text
            // such as a Danish month name between slashes, not a number.
            ViewBag.IntervalToDate = monthInterval.ToDate.ToString("dd/MMMM/yyyy");
            // The enum is sent as its integer value so the view can select the matching interval
            // option.
            ViewBag.ReportInterval = (int)reportIntervalEnum;

            ViewBag.useDebug = false;

            var otherUsers = UserProvider.GetOtherUsers(user).ToList();

            ViewBag.OtherUsersList = otherUsers.OrderBy(p => p.ShownName);

            ViewBag.Logo = WebSettings[otherUser.WebsiteID].LogoFileName;

            return View();
        }

        /// <summary>
        /// Returns one JSON entry per active student, with day data over the resolved interval, and
        /// allows GET so the page can fetch it directly.
        /// </summary>
        public JsonResult GetOverview(string username, string activityType, ReportIntervalEnum? reportInterval, string fromDate, string toDate)
        {
            try
            {
                var user = SqlUtil.GetUser(this, username);

                var guardianSettings = WebSettings[user.WebsiteID];

                var reportIntervalEnum = reportInterval ?? WebSettings[user.WebsiteID].ReportIntervalEnum;

                var interval = new ReportInterval();

                if (reportIntervalEnum == ReportIntervalEnum.Interval)
                {
                    interval.FromDate = Convert.ToDateTime(String.IsNullOrEmpty(fromDate) ? DateTime.Today.AddMonths(-1).ToString() : fromDate);
                    interval.ToDate = Convert.ToDateTime(String.IsNullOrEmpty(toDate) ? DateTime.Today.ToString() : toDate);
                    interval.Type = ReportIntervalEnum.Interval;
                }

                var monthInterval = (reportIntervalEnum == ReportIntervalEnum.Interval)
                    ? interval
                    : WebsiteSettings.ResolveEnum(reportIntervalEnum, user.MobilePhone);

                // Get currently active students

                var students = StudentsProvider.GetStudentsFromDB(user, false, activityType, monthInterval, true).Where(x => x.IsActive).OrderBy(x => x.FullName);

                // Making students day rosters

                var connectionCreator = new ConnectionCreator();

                // The website's SQLSentence is combined with the chosen activity type into a
                // filter that the day generator applies to its queries.
                var activityTypeFilter = StudentsProvider.InjectActivityTypeFilterInline(guardianSettings.SQLSentence,
                    activityType);

                // Student IDs are passed in FullName order, after inactive students have been
                // removed.
                var studentJsons = StudentDaysGenerator.GenerateStudentDays(
                    connectionCreator.GetConnection(), students.Select(x => x.SLI_ID).ToList(),
                    monthInterval.FromDate, monthInterval.ToDate, activityTypeFilter);

                return Json(studentJsons, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so the client still receives the
                // error response.
                LogUtil.Write2Log(String.Join(",", ex), EventLogEntryType.Error);
                throw;
            }
        }

        /// <summary>
        /// OnlyActive is matched by equality: true exports only active students and false exports
        /// only inactive ones, never both together.
        /// </summary>
        public FileResult DownloadMonthPdf(string username, string activityType, ReportIntervalEnum? reportInterval, string fromDate, string toDate, bool OnlyActive = true)
        {
            try
            {
                // GetTempFileName creates an empty file, which is deleted at once. Its unique name
                // plus ".zip" becomes the archive path, because ZipFile.CreateFromDirectory fails
                // if the destination already exists.
                var tempFile = Path.GetTempFileName();
                System.IO.File.Delete(tempFile);
                var temp = tempFile + ".zip";
                // Get logged in user

                var user = SqlUtil.GetUser(this, username);
                var reportIntervalEnum = reportInterval ?? WebSettings[user.WebsiteID].ReportIntervalEnum;

                var interval = new ReportInterval();

                if (reportIntervalEnum == ReportIntervalEnum.Interval)
                {
                    interval.FromDate = Convert.ToDateTime(String.IsNullOrEmpty(fromDate) ? DateTime.Today.AddMonths(-1).ToString() : fromDate);
                    interval.ToDate = Convert.ToDateTime(String.IsNullOrEmpty(toDate) ? DateTime.Today.ToString() : toDate);
                    interval.Type = ReportIntervalEnum.Interval;
                }

                var monthInterval = (reportIntervalEnum == ReportIntervalEnum.Interval)
                    ? interval
                    : WebsiteSettings.ResolveEnum(reportIntervalEnum, user.MobilePhone);

                // Filter selected students

                var students =
                    StudentsProvider.GetStudentsFromDB(user, false, activityType, monthInterval, false)
                        .Where(x => x.IsActive == OnlyActive).ToList();

                // Prepare directory

                var tempPath = Path.Combine(Path.Combine(Path.GetTempPath(), "guardian"), user.Username);

                // The per-user folder under temp\guardian is cleared first, so PDFs left by an
                // earlier request cannot end up in this zip.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }

                var connectionCreator = new ConnectionCreator();

                var directoryToTempFile = Directory.CreateDirectory(tempPath);

                var guardianSettings = WebSettings[user.WebsiteID];

                var reportSettings = new ReportsGenerator.ReportSettings
                {
                    MonthDate = monthInterval.FromDate,
                    SchoolName = guardianSettings.DisplayName,
                    LegalNotice = guardianSettings.ReportLegalNotice,
                    LessonLength = 45,
                    SqlInject = StudentsProvider.InjectActivityTypeFilterInline(guardianSettings.SQLSentence, activityType),
                };

                // Unlike GetOverview, which passes a single connection, the month report generator
                // receives the connection creator itself. It returns one saver per student.
                var reportSavers = ReportsGenerator.GenerateMonthReport(connectionCreator, students.Select(x => x.SLI_ID).ToList(), reportSettings, activityType, monthInterval);

                reportSavers.ForEach(s =>
                {
                    try
                    {
                        string filePath;

                        // With UseCPR, files are named by the student's ssn, otherwise by
                        // username. Two students sharing a name key would write to the same file,
                        // and the later one would overwrite the earlier.
                        if (guardianSettings.UseCPR)
                        {
                            filePath = Path.Combine(tempPath, s.monthReportSettings.StudentInfo.ssn + ".pdf");
                        }
                        else
                        {
                            filePath = Path.Combine(tempPath, s.monthReportSettings.StudentInfo.Username + ".pdf");
                        }

                        s.SaveToFile(filePath);
                    }
                    catch (Exception ex)
                    {
                        // The student's username is logged and the error rethrown, which stops
                        // ForEach, so no later student is saved and the outer catch logs the error
                        // a second time.
                        LogUtil.Write2Log("DownloadReportError Student: " + s.monthReportSettings.StudentInfo.Username + Environment.NewLine + String.Join(",", ex), EventLogEntryType.Error);
                        throw;
                    }
                });

                var messageTempPath = directoryToTempFile.FullName;

                // The folder's PDFs are zipped into the unique temp path, and the folder is
                // removed before the file is returned as username.zip.
                ZipFile.CreateFromDirectory(messageTempPath, temp);

                Directory.Delete(tempPath, true);

                return File(temp, "application/zip", user.Username + ".zip");
            }
            catch (Exception ex)
            {
                LogUtil.Write2Log("DownloadReportError: " + String.Join(",", ex), EventLogEntryType.Error);
                throw;
            }
        }

        /// <summary>
        /// Adapts SQLFunctions.Connect to the generator's connection interface and returns whatever
        /// connection it gives.
        /// </summary>
        public class ConnectionCreator : ReportsGenerator.IConnnectionCreator
        {
            public DbConnection GetConnection()
            {
                return SQLFunctions.Connect();
            }
        }
    }
}
