/*
 * Builds absence reports for the students a guardian user can see: Index fills a report page with
 * interval, activity-type and user choices, and DownloadMonthPdf returns a zip with one PDF per
 * student. DownloadMonthPdf resolves the report interval and loads the student list. It then reads
 * per-student header data with an inline SQL query and fetches lesson activities and per-day
 * absence from two generators. It merges these per student into a MonthReportSettings and hands
 * each one to GenerateMonthReport, which writes a PDF into a per-user temp folder. That folder is
 * then zipped, deleted and copied to a fixed per-user path under wwwroot/downloads, which the file
 * result points at.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Data.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Controllers.Reports;
using static System.IO.File;
using ActivityProvider = GuardianWebCore.Providers.ActivityProvider;
using GuardianStudentInfo = ELDANOR.Data.Controllers.Absence.Generators.ReportsGenerator.GuardianStudentInfo;
using Path = System.IO.Path;
using SLIProvider = GuardianWebCore.Providers.SLIProvider;
using SQLFunctions = GuardianWebCore.Providers.SQLFunctions;
using StudentsProvider = GuardianWebCore.Providers.StudentsProvider;
using UserProvider = GuardianWebCore.Providers.UserProvider;
using WebsiteSettings = GuardianWebCore.Models.WebsiteSettings;
using Telerik.Documents.Core.Fonts;
using Telerik.Windows.Documents.Media;
using Telerik.Documents.Primitives;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Fixed.Model.Editing.Tables;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Students;

namespace GuardianWebCore.Controllers
{
    /// <summary>
    /// The controller keeps no state between requests beyond the injected logger; settings come
    /// from the static Settings.WebSettings array, indexed either by 0 or by the user's WebsiteID.
    /// </summary>
    public class ReportsController : Controller
    {
        private readonly ILogger<ReportsController> _logger;
        private const int PAGE_PADDING = 20;
        private const int HEADER_FONT_SIZE = 16;
        private const int SUBTITLE_FONT_SIZE = 14;
        private const int STUDENTINFO_FONT_SIZE = 8;
        private const int SIGNATURE_FONT_SIZE = 8;
        private const int LEGALNOTICE_FONT_SIZE = 8;
        private const int REASON_FONT_SIZE = 6;

        public ReportsController(ILogger<ReportsController> logger)
        {
            _logger = logger;
        }

        // GET: Reports
        [Authorize]
        public async Task<ActionResult> Index(string otherUsername, string activityType, ReportIntervalEnum? reportInterval,
            string fromDate, string toDate)
        {
            // The query-string values are logged as received, before any defaulting, so a missing
            // interval or date shows up here as null.
            _logger.LogInformation("Index action called with parameters: otherUsername={otherUsername}, activityType={activityType}, reportInterval={reportInterval}, fromDate={fromDate}, toDate={toDate}", 
                otherUsername, activityType, reportInterval, fromDate, toDate);
    
            // Both cultures are set to Danish on the request thread so that the month-name date
            // strings put in the ViewBag and the parsing of fromDate/toDate follow Danish rules.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("da-DK");
            // When the first settings entry has the language-center flag off, the view is returned
            // at once and none of the ViewBag values below are set, so the view must cope with
            // their absence.
            if (Settings.WebSettings[0].LanguageCenterFeatures == false) return View();
            var thisUser = await GuardianWebCore.Utils.SqlUtil.GetUser(this);
            // Without otherUsername the report is for the logged-in user; with it, the other
            // user's record drives WebsiteID, interval defaults and logo, while OriginalUser keeps
            // the caller for the view.
            var user = otherUsername == null ? thisUser : await GuardianWebCore.Utils.SqlUtil.GetUser(this, otherUsername);
            ViewBag.User = user;
            ViewBag.OriginalUser = thisUser;
            // A missing interval falls back to the interval configured for the chosen user's
            // website, not the caller's.
            var localreportInterval = reportInterval ?? Settings.WebSettings[user.WebsiteID].ReportIntervalEnum;
            var _reportInterval = new ReportInterval();
            if (localreportInterval == ReportIntervalEnum.Specific)
            {
                // For a specific interval, empty dates default to one month back through today;
                // for example, on 15 March with no dates given, the range becomes 15 February to
                // 15 March. Convert.ToDateTime parses with the thread culture set above, and a
                // non-empty unparsable string throws.
                _reportInterval.FromDate = Convert.ToDateTime(string.IsNullOrEmpty(fromDate)
                        ? DateTime.Today.AddMonths(-1).ToString()
                        : fromDate);
                _reportInterval.ToDate = Convert.ToDateTime(string.IsNullOrEmpty(toDate)
                        ? DateTime.Today.ToString() 
                        : toDate);
                _reportInterval.Type = ReportIntervalEnum.Specific;
            }

            // Any interval other than Specific is turned into concrete dates by
            // WebsiteSettings.ResolveEnum, discarding the object filled above.
            _reportInterval = localreportInterval == ReportIntervalEnum.Specific ? _reportInterval : await WebsiteSettings.ResolveEnum(localreportInterval, user.MobilePhone);
    
            // Activity types are read for the logged-in user even when reporting on another user.
            var activityTypes = await ActivityProvider.GetActivityTypes(thisUser.Username);

            ViewBag.ActivityTypeList = activityTypes.OrderBy(p => p.ActivityType);

            // The selected activity type defaults to "DU" when the language-center flag is on and
            // to "All" otherwise; the local variable is given the same default as the ViewBag
            // value.
            if (Settings.WebSettings[0].LanguageCenterFeatures)
            {
                ViewBag.SelectedActivityType = activityType ?? "DU";
                activityType ??= "DU";
            }
            else
            {
                ViewBag.SelectedActivityType = activityType ?? "All";
                activityType ??= "All";
            }

            // The "dd/MMMM/yyyy" format writes the full month name in the Danish culture set at
            // the top of the action.
            ViewBag.IntervalFromDate = _reportInterval.FromDate.ToString("dd/MMMM/yyyy");
            ViewBag.IntervalToDate = _reportInterval.ToDate.ToString("dd/MMMM/yyyy");
            // The resolved enum is passed as an int so the view can preselect the interval option.
            ViewBag.ReportInterval = (int)localreportInterval;
            ViewBag.useDebug = false;
            // The list of other users is based on the logged-in user, so the picker stays the same
            // while viewing someone else's report.
            var otherUsers = await UserProvider.GetOtherUsers(thisUser);

            ViewBag.OtherUsersList = otherUsers.OrderBy(p => p.ShownName);
            ViewBag.Logo = Settings.WebSettings[user.WebsiteID].LogoFileName;
            return View();
        }


        /// <summary>
        /// Produces the zip for one user's students and returns it as a download named after the
        /// username. The interval is resolved the same way as in Index, except that defaults come
        /// from the reported user's website settings. Because the zip is copied to a fixed name per
        /// username, a later request for the same username replaces the file.
        /// </summary>
        [Authorize]
        public async Task<FileResult> DownloadMonthPdf(string username, string activityType,
            ReportIntervalEnum? reportInterval, string fromDate, string toDate, bool OnlyActive = true)
        {
            // The username parameter is always passed to GetUser here, unlike Index, which falls
            // back to the caller when no other username is given.
            var user = await GuardianWebCore.Utils.SqlUtil.GetUser(this, username);
            
            var guardianSettings = Settings.WebSettings[user.WebsiteID];

            // PDFs are collected in a per-user folder under the system temp path,
            // guardian/<username>, and that whole folder becomes the zip content.
            var tempPath = Path.Combine(Path.Combine(Path.GetTempPath(), "guardian"), user.Username);
            // GetTempFileName creates an empty file; it is deleted straight away and only its
            // unique name is reused. For example, a temp file ending in "tmpA1B2.tmp" yields a zip
            // path ending in "tmpA1B2.zip".
            var tempFile = Path.GetTempFileName();
            Delete(tempFile);
            var destFile = tempFile.Replace(".tmp", "") + ".zip";
            var dirToZip = Directory.CreateDirectory(tempPath);

            var localreportInterval = reportInterval ?? guardianSettings.ReportIntervalEnum;

            var _reportInterval = new ReportInterval();
            if (localreportInterval == ReportIntervalEnum.Specific)
            {
                _reportInterval.FromDate = Convert.ToDateTime(string.IsNullOrEmpty(fromDate)
                    ? DateTime.Today.AddMonths(-1).ToString()
                    : fromDate);
                _reportInterval.ToDate = Convert.ToDateTime(string.IsNullOrEmpty(toDate)
                    ? DateTime.Today.ToString()
                    : toDate);
                _reportInterval.Type = ReportIntervalEnum.Specific;
            }

            _reportInterval = localreportInterval == ReportIntervalEnum.Specific ? _reportInterval : await WebsiteSettings.ResolveEnum(localreportInterval, user.MobilePhone);
            
            // OnlyActive is compared for equality, so true keeps only active students and false
            // keeps only inactive ones rather than all of them.
            var students = (await StudentsProvider.GetStudentsFromDB(user, false, activityType, _reportInterval, false)).Where(x => x.IsActive == OnlyActive).ToList();
            var SLI_IDs = students.Select(x => x.SLI_ID).ToList();

            // The query returns one row per distinct combination of columns for each requested SLI
            // ID. The municipal code prefers the internship code from Students rows with
            // UserTypes_ID 1, falling back to the grouping code. The category code falls back to
            // the cross-reference code and then to an empty string. The contact name is built from
            // two parts joined by a space, so when both are missing it comes back as a single
            // space, and the later Trim turns that into an empty string.
            var sql = @"
--DECLARE @IDs AS dbo.UMSIntID
--INSERT INTO @IDs 
--Select * From (VALUES
--(196863), (210040)
--) AS value(v)

Select Distinct SLI.ID As SLI_ID
, ISNULL(Students.Internship_MunicipalCode, PAP_GroupingCodes.Code) as MunicipalCode
, SLI.SLI_ID_Student as StudentId
, SLI.CPR as StudentSsn
, SLI.GivenName + ' ' + SLI.SurName as StudentName
, ISNULL(Students.Internship_CategoryCode, ISNULL(PAP_Users_Xref_SLI.CategoryCode, '')) as CategoryCode
, ISNULL(Students.Internship_ContactName, '') + ' ' + ISNULL(Students.Internship_ContactSurName, '') as ContactFullName
From SLI
Left Join PAP_Users_Xref_SLI on PAP_Users_Xref_SLI.SLI_ID = SLI.ID
Left Join PAP_Users on PAP_Users.ID = PAP_Users_Xref_SLI.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_SLI.PAP_GroupingCodes_ID
Left Join (Select Distinct SLI_ID, Internship_MunicipalCode, Internship_CategoryCode, Internship_ContactName, Internship_ContactSurName From Students Where UserTypes_ID = 1) As Students On Students.SLI_ID = SLI.ID

Where
SLI.ID In (Select ID From @IDs)
";

            // The ID list is sent as one table-valued parameter named IDs, which the query reads
            // as @IDs.
            var parameters = new List<SqlParameter> {
                SQL.ConvertToSQLParameter(SLI_IDs, "IDs")
            };
            
            // The website's configured SQL sentence is combined with the activity type, and the
            // result is passed to both generators so that lessons and days are filtered the same
            // way.
            var sqlInject = Providers.StudentsProvider.InjectActivityTypeFilterInline(guardianSettings.SQLSentence, activityType);
            
            // Each of the three reads opens its own connection from SQLFunctions.Connect.
            var guardianStudentInfo = await SQLFunctions.Connect();
            var studentInfo = SqlHandler.ReadToModelList(guardianStudentInfo, sql, parameters, ReaderToStudentInfo);
            var activitiesConn = await SQLFunctions.Connect();
            var activities =  StudentAbsenceGenerator.GenerateStudentAbsencePrActivity(activitiesConn, SLI_IDs, _reportInterval.FromDate, _reportInterval.ToDate, sqlInject);
            
            var dayGeneratorConn = await SQLFunctions.Connect();
            var daysGrouping =  StudentDaysGenerator.GenerateStudentDays(dayGeneratorConn, SLI_IDs, _reportInterval.FromDate, _reportInterval.ToDate, sqlInject, true);

            // One PDF is generated per row of the header query, not per student from the list, so
            // students that the query does not return get no report.
            studentInfo.ForEach(s =>
            {
                // Lessons without an activity type are dropped here, so they cannot show up in the
                // category line of the report.
                var actLessons = activities.Where(x => x.SLI_ID == s.SLI_ID && !string.IsNullOrEmpty(x.activityType));

                // Days start as an empty array, so a student with no day data still gets a table
                // with one blank row per calendar date and totals of 0,00.
                var days = new List<StudentAbsenceDayWithReasons>().ToArray();
                if (daysGrouping != null)
                {
                    var studentDayInfo = daysGrouping.FirstOrDefault(x => x.Info.SLI_ID == s.SLI_ID);
                    if (studentDayInfo != null)
                        days = studentDayInfo.Days;
                }

                var legalNotice = guardianSettings.ReportLegalNotice;
                // LessonLength of 45 is the number of minutes converted into one lesson in the
                // table; 90 available minutes are shown as 2,00 lessons.
                var MonthReportSettings = new MonthReportSettings
                {
                    FromDate = _reportInterval.FromDate,
                    ToDate = _reportInterval.ToDate,
                    LegalNotice = legalNotice,
                    StudentDays = days,
                    LessonLength = 45,
                    SchoolName = guardianSettings.DisplayName,
                    ContactPersonInfo = new ContactPersonInfo{
                        municipalCode = s.MunicipalCode?.Trim(),
                        contactFullName = s.ContactFullName?.Trim()
                    },
                    StudentInfo = new StudentInfo
                    {
                        SLI_ID = s.SLI_ID,
                        Username = s.StudentId,
                        fullName = s.StudentName,
                        ssn = s.StudentSsn,
                        activites = activities.Where(x => x.SLI_ID == s.SLI_ID).Select(a => a.activity)
                            .Where(a => !string.IsNullOrEmpty(a)).ToArray(),
                        activityTypes = (activityType != null && !activityType.Equals("all", StringComparison.CurrentCultureIgnoreCase)
                            ? actLessons.Where(a => a.activityType.Equals(activityType, StringComparison.CurrentCultureIgnoreCase))
                                .Select(a => a.activityType) //Show only the current activity type in the report.
                            : actLessons.Select(a => a.activityType).ToArray()).ToArray(),  
                        categorycode = s.CategoryCode
                    }
                };

                // The PDF is written into tempPath, which must exist before this call;
                // CreateDirectory above ensures it does.
                GenerateMonthReport(tempPath, MonthReportSettings, guardianSettings.UseCPR);
            });
            
            var dest = dirToZip.FullName;
            // The zip is written outside tempPath, so it does not include itself, and the folder
            // can be deleted right after.
            ZipFile.CreateFromDirectory(dest, destFile);
            Directory.Delete(tempPath, true);
            if (Directory.Exists("wwwroot/downloads/") == false) Directory.CreateDirectory("wwwroot/downloads/");
            // Any earlier zip for this username is deleted first because File.Copy without an
            // overwrite flag throws when the target exists.
            if (Exists("wwwroot/downloads/" + user.Username + ".zip"))
                Delete("wwwroot/downloads/" + user.Username + ".zip");
            Copy(destFile, "wwwroot/downloads/" + user.Username + ".zip");
            // The virtual path with "~/" is resolved against the web root, so it points at the
            // copy just placed in wwwroot/downloads.
            return File("~/downloads/" + user.Username + ".zip", "application/zip",
                user.Username + ".zip");
        }

        /// <summary>
        /// Lays out one A4-style page for a student and exports it as a PDF into tempPath. The
        /// order is: title and school name, date range, student info, a day table, two signature
        /// lines and the legal notice. Every element's vertical offset is added up from the
        /// measured heights of the blocks drawn before it, so the drawing order has to stay as it
        /// is. UseCPR decides whether the file name carries the full personal number or only its
        /// first six characters.
        /// </summary>
        private static void GenerateMonthReport(string tempPath, MonthReportSettings monthReportSettings, bool UseCPR)
        {
            // A token from a new source that is never cancelled, so each Measure call runs to
            // completion.
            var cancellationToken = new CancellationTokenSource().Token;
            var danishCultureDS = new CultureInfo("da-DK");
            // These set the default culture for threads created afterwards; they do not change the
            // culture of the thread that is running this code.
            CultureInfo.DefaultThreadCurrentCulture = danishCultureDS;
            CultureInfo.DefaultThreadCurrentUICulture = danishCultureDS;

            var student = monthReportSettings.StudentInfo;
            var contactperson = monthReportSettings.ContactPersonInfo;
            var studentName = monthReportSettings.StudentInfo.fullName;
            
            var doc = new RadFixedDocument();
            doc.DocumentInfo.Author = "dalleFen A/S - UMS";
            doc.DocumentInfo.Title = "Fraværsrapport";
            doc.DocumentInfo.Description = "Fraværsrapport udtrukket fra UMS leveret af dalleFen A/S";


            // A single page is added and all content is drawn on it; nothing here starts a second
            // page when the table runs long.
            var page = doc.Pages.AddPage();
            var editor = new FixedContentEditor(page);

            // Create header 
            var headerBlock = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(16)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center
            };
            headerBlock.InsertText(new FontFamily("Helvetica"), FontStyles.Normal, FontWeights.Heavy, "Månedsrapport");
            headerBlock.InsertLineBreak();
            headerBlock.InsertText(new FontFamily("Helvetica"), FontStyles.Normal, FontWeights.Heavy,
                monthReportSettings.SchoolName);
            // Centring works by measuring the block within the page width minus 40 and dividing
            // the leftover width by two; with an 800-wide page and a 200-wide block, x is 300.
            var headerSize = headerBlock.Measure(new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity),
                cancellationToken);
            // Each Translate call passes the full offset from the page's top-left corner, computed
            // again from the block heights, rather than a step from the last position.
            var headerX = (doc.Pages.First().Size.Width - headerSize.Width) / 2d;
            editor.Position.Translate(headerX, 10);
            editor.DrawBlock(headerBlock);


            // Create subheader
            var subHeaderBlock = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(14)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center
            };
            subHeaderBlock.InsertText(
                $"{monthReportSettings.FromDate:MMMM yyyy} ---- {monthReportSettings.ToDate:MMMM yyyy}");
            var subHeaderSize = subHeaderBlock.Measure(
                new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity), cancellationToken);
            var subHeaderX = (doc.Pages.First().Size.Width - subHeaderSize.Width) / 2d;
            // The subheader sits 20 below the header's measured height; ActualSize is only
            // meaningful after the block has been measured and drawn above.
            editor.Position.Translate(subHeaderX, headerBlock.ActualSize.Height + 20);
            editor.DrawBlock(subHeaderBlock);


            // Create student info.
            var infoBlock = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(8)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Left,
            };

            infoBlock.InsertText("Navn: " + studentName);
            infoBlock.InsertLineBreak();
            infoBlock.InsertText("Personnummer: " + student.ssn);
            infoBlock.InsertLineBreak();

            // When a student has no activity types, an empty "Kategori:" line is still written so
            // the info lines keep the same order and spacing.
            if (student.activityTypes != null && student.activityTypes.Any())
            {
                infoBlock.InsertText("Kategori: " + string.Join(", ", student.activityTypes));
                infoBlock.InsertLineBreak();
            }
            else
            {
                infoBlock.InsertText("Kategori:");infoBlock.InsertLineBreak();
            }

            infoBlock.InsertText("Henviser kategori-kode: " + student.categorycode);
            infoBlock.InsertLineBreak();
            infoBlock.InsertText("Henviser: " + contactperson.municipalCode);
            infoBlock.InsertLineBreak();
            infoBlock.InsertText("Kontaktperson: " + contactperson.contactFullName);
            infoBlock.InsertLineBreak();

            if (student.activites != null && student.activites.Any())
            {
                infoBlock.InsertText("Hold: " + string.Join(", ", student.activites));
            }
            else
            {
                infoBlock.InsertText("Hold:");
            }

            // The info block is left-aligned at x 20 and placed 40 below the two header blocks
            // combined.
            editor.Position.Translate(20, headerBlock.ActualSize.Height + subHeaderBlock.ActualSize.Height + 40);
            editor.DrawBlock(infoBlock);


            // Create table with days
            var table = new Table();
            // Collapsed 0.25-wide black borders on the table and on every cell give single grid
            // lines between cells.
            var border = new Border(0.25, RgbColors.Black);
            table.Borders = new TableBorders(border);
            table.DefaultCellProperties.Borders =
                new TableCellBorders(border, border, border, border);
            table.DefaultCellProperties.Padding = new Thickness(2d);
            table.BorderSpacing = 0;
            table.BorderCollapse = Telerik.Windows.Documents.Fixed.Model.Editing.Tables.BorderCollapse.Collapse;

            // Create headers
            var headerRow = table.Rows.AddTableRow();
            var dateHeaderCell = headerRow.Cells.AddTableCell();
            dateHeaderCell.PreferredWidth = 80;
            var dateHeaderBlock = dateHeaderCell.Blocks.AddBlock();
            dateHeaderBlock.HorizontalAlignment =
                Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center;
            dateHeaderBlock.InsertText("Dato");
            var lessonAvailableHeaderCell = headerRow.Cells.AddTableCell();
            lessonAvailableHeaderCell.PreferredWidth = 80;
            var lessonAvailableHeaderBlock = lessonAvailableHeaderCell.Blocks.AddBlock();
            lessonAvailableHeaderBlock.InsertText("Tilbudte");
            lessonAvailableHeaderBlock.InsertLineBreak();
            lessonAvailableHeaderBlock.InsertText("lektioner");
            var lessonAbsenceHeaderCell = headerRow.Cells.AddTableCell();
            lessonAbsenceHeaderCell.PreferredWidth = 80;
            var lessonAbsenceHeaderBlock = lessonAbsenceHeaderCell.Blocks.AddBlock();
            lessonAbsenceHeaderBlock.InsertText("Fraværs-");
            lessonAbsenceHeaderBlock.InsertLineBreak();
            lessonAbsenceHeaderBlock.InsertText("lektioner");
            var studReasonHeaderCell = headerRow.Cells.AddTableCell();
            studReasonHeaderCell.Blocks.AddBlock().InsertText("Kursist årsag");
            var adminReasonHeaderCell = headerRow.Cells.AddTableCell();
            adminReasonHeaderCell.Blocks.AddBlock().InsertText("Admin årsag");
            var teacherReasonHeaderCell = headerRow.Cells.AddTableCell();
            teacherReasonHeaderCell.Blocks.AddBlock().InsertText("Lærer årsag");
            // Header cells get a grey background and bottom-aligned text so the two-line headers
            // and the one-line headers share a baseline.
            foreach (var cell in headerRow.Cells)
            {
                cell.Background = new RgbColor(220, 220, 220);
                foreach (var block in cell.Blocks.Cast<Block>())
                {
                    block.VerticalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.VerticalAlignment.Bottom;
                }
            }

            // One row is produced for every calendar date from FromDate to ToDate inclusive; a
            // range from 1 to 31 January gives 31 day rows, plus the header and total rows.
            var curDate = monthReportSettings.FromDate;
            while (curDate <= monthReportSettings.ToDate)
            {
                // Day data is matched on the date part only, and the first match wins if several
                // entries share a date.
                var day = monthReportSettings.StudentDays.FirstOrDefault(d => d.Date.Date == curDate.Date);

                var dayRow = table.Rows.AddTableRow();

                var dateBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                dateBlock.LeftIndent = 2;
                dateBlock.RightIndent = 2;
                dateBlock.InsertText(curDate.ToString("dd-MM-yyyy"));

                // Every row gets six cells either way, so the column count matches the six header
                // cells.
                if (day != null)
                {
                    var availbleBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                    availbleBlock.HorizontalAlignment =
                        Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Right;
                    // The division and the rounding to two decimals turn minutes into lessons; 135
                    // absent minutes with 45-minute lessons print as 3,00 in the Danish culture.
                    availbleBlock.InsertText(FormatDecimal(day.AvailableMinutes / monthReportSettings.LessonLength));

                    var absenceBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                    absenceBlock.HorizontalAlignment =
                        Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Right;
                    absenceBlock.InsertText(FormatDecimal(day.AbsenceMinutes / monthReportSettings.LessonLength));

                    var studentReasonBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                    studentReasonBlock.TextProperties.FontSize = Unit.PointToDip(6);
                    AddReasons(studentReasonBlock, day.StudentReasons);

                    var adminReasonBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                    adminReasonBlock.TextProperties.FontSize = Unit.PointToDip(6);
                    AddReasons(adminReasonBlock, day.AdminReasons);

                    var teacherReasonBlock = dayRow.Cells.AddTableCell().Blocks.AddBlock();
                    teacherReasonBlock.TextProperties.FontSize = Unit.PointToDip(6);
                    AddReasons(teacherReasonBlock, day.TeacherReasons);
                }
                else
                {
                    // Dates without day data get five empty cells after the date cell to keep the
                    // grid complete.
                    dayRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
                    dayRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
                    dayRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
                    dayRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
                    dayRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
                }

                // Every cell in the row gets the same shade, chosen from that day's figures; dates
                // with no data come out blue.
                foreach (var cell in dayRow.Cells)
                {
                    cell.Background = CalculateBackgroundOnStudentDay(day);
                }

                curDate = curDate.AddDays(1);
            }

            var totalRow = table.Rows.AddTableRow();
            totalRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("Total");
            // Totals are summed over every entry in StudentDays as doubles and then divided by the
            // lesson length; 1350 available minutes give 30 lessons.
            var totalAvailable =
                monthReportSettings.StudentDays
                    .Aggregate((double)0, (prev, next) => prev + next.AvailableMinutes) /
                monthReportSettings.LessonLength;
            var totalAbsence =
                monthReportSettings.StudentDays.Aggregate((double)0, (prev, next) => prev + next.AbsenceMinutes) /
                monthReportSettings.LessonLength;
            // The zero check keeps a student with no offered lessons at 0 % instead of dividing by
            // zero; 6 absent lessons out of 30 give 20.
            var totalAbsencePct = totalAvailable == 0 ? 0 : totalAbsence / totalAvailable * 100;
            var availableTotalBlock = totalRow.Cells.AddTableCell().Blocks.AddBlock();
            availableTotalBlock.InsertText(FormatDecimal(totalAvailable) ?? "");
            availableTotalBlock.HorizontalAlignment =
                Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Right;
            var absencelTotalBlock = totalRow.Cells.AddTableCell().Blocks.AddBlock();
            absencelTotalBlock.InsertText(FormatDecimal(totalAbsence) ?? "");
            absencelTotalBlock.HorizontalAlignment =
                Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Right;
            totalRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
            totalRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("");
            // The absence percentage goes in the last column, under the teacher-reason header,
            // with the two reason cells before it left blank.
            totalRow.Cells.AddTableCell().Blocks.AddBlock().InsertText("Fraværende " +
                                                                       FormatDecimal(totalAbsencePct) + "%");
            foreach (var cell in totalRow.Cells)
            {
                cell.Background = new RgbColor(220, 220, 220);
            }

            // The table starts 50 below the sum of the three block heights above it, and its width
            // is capped at the page width minus 40.
            editor.Position.Translate(20,
                headerBlock.ActualSize.Height + subHeaderBlock.ActualSize.Height + infoBlock.ActualSize.Height + 50);
            table.LayoutType = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.TableLayoutType.AutoFit;
            editor.DrawTable(table, new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity));

            editor.GraphicProperties.StrokeColor = RgbColors.Black;
            editor.GraphicProperties.StrokeThickness = 0.5;

            // Create signature area for student
            var yCoord = doc.Pages.First().Size.Height - 140;
            editor.Position.Translate(0, yCoord);
            editor.DrawLine(new Point(80, 0), new Point(doc.Pages.First().Size.Width - 80, 0));
            var studSignature = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(8)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center
            };
            studSignature.InsertText(new FontFamily("Helvetica"), FontStyles.Normal, FontWeights.Heavy, "Kursist");
            var studSignSize = studSignature.Measure(
                new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity), cancellationToken);
            var studSignX = (doc.Pages.First().Size.Width - studSignSize.Width) / 2d;
            // The caption sits 5 below its line and is centred the same way as the header.
            editor.Position.Translate(studSignX, yCoord + 5);
            editor.DrawBlock(studSignature);

            // Create signature area for institution
            editor.Position.Translate(0, yCoord + 60);
            // This line is drawn at yCoord + 60, where the translation above placed the origin, so
            // the x points alone set its horizontal span.
            editor.DrawLine(new Point(80, 0), new Point(doc.Pages.First().Size.Width - 80, 0));
            var institutionstSignature = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(8)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center
            };
            institutionstSignature.InsertText(new FontFamily("Helvetica"), FontStyles.Normal, FontWeights.Heavy,
                "Institution");
            var instSignSize = institutionstSignature.Measure(
                new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity), cancellationToken);
            var instSignX = (doc.Pages.First().Size.Width - instSignSize.Width) / 2d;
            editor.Position.Translate(instSignX, yCoord + 60 + 5);
            editor.DrawBlock(institutionstSignature);


            // Create legal message
            var legalNoticeBlock = new Block
            {
                TextProperties =
                {
                    FontSize = Unit.PointToDip(8)
                },
                HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center
            };
            // The legal notice comes from the website settings and is placed 20 above the bottom
            // edge, after the signature areas.
            legalNoticeBlock.InsertText(monthReportSettings.LegalNotice);
            var legalNoticeSize = legalNoticeBlock.Measure(
                new Size(doc.Pages.First().Size.Width - 40, double.PositiveInfinity), cancellationToken);
            var legalNoticeX = (doc.Pages.First().Size.Width - legalNoticeSize.Width) / 2d;
            yCoord = doc.Pages.First().Size.Height - 20;
            editor.Position.Translate(legalNoticeX, yCoord);
            editor.DrawBlock(legalNoticeBlock);

            // Save pdf with student ssn on separate file
            var pdfxp = new PdfFormatProvider();
            var ssn = student.ssn ?? "";
            // Without UseCPR only the first six characters of the number are kept, so a
            // ten-character value becomes a six-character file name; a null number gives ".pdf".
            ssn = UseCPR ? ssn : ssn.Substring(0, Math.Min(6, ssn.Length));
            var pdfFileName = Path.Combine(tempPath, ssn + ".pdf");
            // If another student in the same run already produced that name, for example two
            // students sharing the first six characters, the SLI ID is appended to keep both
            // files.
            if (Exists(pdfFileName)) pdfFileName = Path.Combine(tempPath, ssn + "_" + student.SLI_ID + ".pdf");
            using var fs = System.IO.File.Create(pdfFileName);
            // The export is given 30 seconds; the using declaration closes the stream again at the
            // end of the method, after the explicit Close.
            pdfxp.Export(doc, fs, TimeSpan.FromSeconds(30));
            fs.Close();
        }

        /// <summary>
        /// Writes each distinct non-blank reason on its own line; a null array leaves the cell
        /// empty.
        /// </summary>
        private static void AddReasons(Block reasonBlock, string[] reasons)
        {
            if (reasons is null) return;
            // Trimming before Distinct makes " Syg" and "Syg" count as one reason; the comparison
            // is case-sensitive, so "syg" stays separate.
            var uniqueReasons =
                reasons.Where(r => !string.IsNullOrWhiteSpace(r))
                    .Select(s => s.Trim())
                    .Distinct();
            foreach (var reason in uniqueReasons)
            {
                reasonBlock.InsertText(RemoveEmoji(reason));
                reasonBlock.InsertLineBreak();
            }
        }
        
        /// <summary>
        /// Returns an empty string for null or whitespace input; otherwise the text goes through a
        /// Latin-1 round trip, a trim, apostrophe doubling and a regex replacement.
        /// </summary>
        public static string RemoveEmoji(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return "";
            }

            // Encoding to ISO-8859-1 and decoding again swaps every character outside Latin-1,
            // such as emoji, for "?", while Danish letters like æ, ø and å survive.
            var utfBytes = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(input);
            input = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(utfBytes);
            
            // Each single quote is doubled, so "it's" is printed in the report as "it''s".
            input = input.Trim().Replace("'", "''");
            var contains_exec_chars =
                new System.Text.RegularExpressions.Regex("/exec(\\s|\\+)+(s|x)p\\w+/ix");

            input = contains_exec_chars.Replace(input, "/exec(\\s|\\+)+(s|x)p\\w+/ix");
            return input;
        }
        
        /// <summary>
        /// Picks a row shade from the day's minutes: red only when there are offered minutes and
        /// all of them are absent, blue in every other case.
        /// </summary>
        private static RgbColor CalculateBackgroundOnStudentDay(StudentAbsenceDay? day)
        {
            var blue = new RgbColor(248, 248, 255);
            var red = new RgbColor(255, 205, 210);

            // A missing day, zero offered minutes or zero absence all give blue, so a day with 0
            // of 0 minutes is never marked red.
            if (day is null || day.AvailableMinutes == 0 || day.AbsenceMinutes == 0) return blue;
            // For example, 90 absent of 90 offered gives red, while 45 of 90 falls through to
            // blue.
            if (day.AbsenceMinutes == day.AvailableMinutes) return red;
            return blue;
        }

        private static string? FormatDecimal(double input)
        {
            // The "0.00" format always shows two decimals using the current thread culture's
            // separator; 2.5 becomes "2.50" or "2,50", depending on that culture.
            return Math.Round(input, 2).ToString("0.00");
        }

        private static GuardianStudentInfo ReaderToStudentInfo(DataRow reader)
        {
            // SLI_ID is cast straight to int with no null check, while the other columns are
            // null-checked by ordinal 1 to 6, which must match the column order of the SELECT in
            // DownloadMonthPdf.
            return new GuardianStudentInfo
            {
                SLI_ID = (int)reader["SLI_ID"],
                MunicipalCode = SqlHandler.IsDBNull(reader, 1) ? null : (string)reader["MunicipalCode"],
                StudentId = SqlHandler.IsDBNull(reader, 2) ? null : (string)reader["StudentId"],
                StudentSsn = SqlHandler.IsDBNull(reader, 3) ? null : (string)reader["StudentSsn"],
                StudentName = SqlHandler.IsDBNull(reader, 4) ? null : (string)reader["StudentName"],
                CategoryCode = SqlHandler.IsDBNull(reader, 5) ? null : (string)reader["CategoryCode"],
                ContactFullName = SqlHandler.IsDBNull(reader, 6) ? null : (string)reader["ContactFullName"],
            };
        }
    }
}
