/*
 * Exposes the absence module's statistics, student lookups, notes, monitoring and messaging as
 * session-enabled script web methods that answer in JSON through WriteJsonResponse. Most web
 * methods first call EnsureAccess. When the session has no UserVariables, EnsureAccess fills
 * Session["UserVariables"] from a memory cache or a fresh login. Only after that do the methods
 * read the user back from the session, so that order must be kept. Async helpers run on the thread
 * pool with HttpContext.Current copied in, and the request thread blocks on their result. Methods
 * that change absence data stamp the static Global_asax.LastAbsenceChange with the current time.
 */
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using ELDANOR.Common.Absence;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using System.Diagnostics;
using FenvoRo.Dallefen.Absence;
using ELDANOR.Common;
using System.Web;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.Charts;

namespace FenvoRo
{
    /// <summary>
    /// ScriptService lets browser script call these methods with JSON. Each method returns void and
    /// writes its own JSON body through WriteJsonResponse, passing a lambda or method group that
    /// produces the payload.
    /// </summary>
    [WebService(Namespace = "http://www.dallefen.dk/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class AbsenceService : System.Web.Services.WebService
    {
        /// <summary>
        /// Holds UserVariables under the keys built in EnsureAccess. It is an instance field, so
        /// entries are shared only by calls made on the same service object.
        /// </summary>
        private MemoryCache memoryCache = new MemoryCache(new MemoryCacheOptions());

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void DeleteMonitored(int sliIdStudent)
        {
            // Must run before the session read below, because EnsureAccess is what stores
            // UserVariables in the session when it is missing.
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            Global_asax.LastAbsenceChange = DateTime.Now;
            // The caller's own SLI_ID identifies the watcher and sliIdStudent the watched student.
            // The JSON carries whatever DeleteWatch returns as Success.
            this.WriteJsonResponse(() => new { Success = Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.DeleteWatch((int)UserVariablesObject.SLI_ID, sliIdStudent) });
        }

        /// <summary>
        /// Resolves the current user and throws a client SoapException unless at least one of the
        /// given levels grants access. With an empty levels array, Any is false, so the call always
        /// throws. It is itself marked as a web method.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void EnsureAccess(params AccessLevel[] levels)
        {
            UserVariables userVariable = (UserVariables)Session["UserVariables"];

            // The session is only the first source. When it is empty, the user is looked up in
            // memoryCache and then, failing that, built by a new login.
            if (userVariable == null)
            {
                var context = HttpContext.Current;
                string cacheKey = null;

                try
                {
                    if (context != null)
                    {
                        string sessionId = context.Request?.Cookies["ASP.NET_SessionId"]?.Value;
                        if (!string.IsNullOrEmpty(sessionId))
                        {
                            cacheKey = "sv:" + sessionId;
                        }
                        else if (context.User?.Identity?.IsAuthenticated == true)
                        {
                            cacheKey = "user:" + context.User.Identity.Name;
                        }
                        else
                        {
                            string remoteAddr = context.Request?.UserHostAddress ?? string.Empty;
                            string userAgent = context.Request?.UserAgent ?? string.Empty;
                            cacheKey = "anon:" + remoteAddr + "|" + userAgent;
                        }
                    }
                }
                catch
                {
                    cacheKey = null;
                }

                UserVariables cachedUserVariables = null;
                if (!string.IsNullOrEmpty(cacheKey))
                {
                    cachedUserVariables = memoryCache.Get(cacheKey) as UserVariables;
                }

                if (cachedUserVariables != null)
                {
                    // A cache hit is copied back into the session so that the methods reading
                    // Session["UserVariables"] right after this call find it.
                    userVariable = cachedUserVariables;

                    // Refresh session from cache if needed
                    if (this.Session != null)
                        this.Session["UserVariables"] = userVariable;
                }
                else
                {
                    var login = new Login();
                    UserVariables argUserVariablesObject = null;
                    // HttpContext.Current is reassigned inside the task because the pool thread
                    // does not carry the request context. GetAwaiter().GetResult() blocks and
                    // rethrows the original exception rather than an AggregateException.
                    userVariable = Task.Run(async () =>
                    {
                        System.Web.HttpContext.Current = context;
                        return await login.Generate_UserVariables(System.Web.HttpContext.Current, UMSPrograms.Absence, argUserVariablesObject);
                    }).GetAwaiter().GetResult();

                    // The session is filled only when login produced a user. The four keys written
                    // here are what the rest of the service reads.
                    if (this.Session != null && userVariable != null)
                    {
                        Session["UserVariables"] = userVariable;
                        Session["WebSiteID"] = userVariable.WebSiteID;
                        Session["UserName"] = userVariable.UserName;
                        Session["Domain"] = userVariable.Domain;
                    }

                    // Only a non-null user is cached, so a failed login is retried on the next
                    // call rather than remembered.
                    if (!string.IsNullOrEmpty(cacheKey) && userVariable != null)
                    {
                        memoryCache.Set(cacheKey, userVariable);
                    }
                }
            }

            // userVariable is whichever of the session, the cache or the login supplied it. It
            // passes if any listed level is granted.
            if (!levels.Any(level => AbsenceAccess.HasServiceAccess(level, userVariable)))
                throw new SoapException("Unauthorized", SoapException.ClientFaultCode);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetAbsenceDaysTeacher(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Members of the statistics teacher group may only query an activity in
            // AllowedAbsenceActivities, a user whose name is a value in AllowedAbsenceUsers, or
            // themselves. For example, a group member whose name is "t1" asking for "t1" passes,
            // while asking for an unlisted "s9" throws. Users outside the group skip this filter.
            if (UserVariablesObject.AbsenceStatTeacherGroup)
            {
                //check if it is one of the users
                if (!UserVariablesObject.AllowedAbsenceActivities.Contains(searchObject) &&
                    !UserVariablesObject.AllowedAbsenceUsers.ContainsValue(searchObject) &&
                    UserVariablesObject.UserName != searchObject)
                    throw new Exception("Unauthorized");
            }

            // The JSON body is whatever GenerateTeacherTendency returns for the search object,
            // date range and active-only flag.
            this.WriteJsonResponse(() => Dallefen.Graphs.Tendency.TendencyGenerator.GenerateTeacherTendency(searchObject, startDate, endDate, activeOnly));
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetContactTeacherAbsenceReport(string searchObject, DateTime startDate, DateTime endDate)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Applies the same group filter as the other teacher reports: allowed activity,
            // allowed user value, or the caller's own name.
            if (UserVariablesObject.AbsenceStatTeacherGroup)
            {
                //check if it is one of the users
                if (!UserVariablesObject.AllowedAbsenceActivities.Contains(searchObject) &&
                    !UserVariablesObject.AllowedAbsenceUsers.ContainsValue(searchObject) &&
                    UserVariablesObject.UserName != searchObject)
                    throw new Exception("Unauthorized");
            }

            this.WriteJsonResponse(() => Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.GenerateContactTeacher(searchObject, startDate, endDate));
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetCourseDetailsReport(string searchObject, DateTime startDate, DateTime endDate)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            // Unlike the neighbouring reports, no group filter is applied to searchObject here;
            // only the TeacherPublished level is checked.
            this.WriteJsonResponse(() => Dallefen.Graphs.Reports.ReportsGenerator.GetCourseDetails(searchObject, startDate, endDate));
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetGeoMap(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            this.WriteJsonResponse(() => FenvoRo.Dallefen.Graphs.GeoMap.GeoMapGenerator.Generate(startDate, endDate, activeOnly));
        }

        /// <summary>
        /// Maps the user's absence lesson length and default calculation view into the small
        /// settings object sent to the client. The LessonLenght default of 45 is always overwritten
        /// here.
        /// </summary>
        public LessonsSettings GetLessonsSettings(UserVariables userVariables)
        {
            return new LessonsSettings
            {
                LessonLenght = userVariables.Absence.AbsenceLessonLength,
                DefaultCalculationView = userVariables.Absence.AbsenceDefaultCalculationView
            };
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetReportIntervals()
        {
            // Passes the method group directly, so the intervals are produced when
            // WriteJsonResponse invokes it. No access check runs first.
            this.WriteJsonResponse(FenvoRo.Dallefen.Graphs.ReportIntervalGenerator.GetReportIntervals);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetSearchables()
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            var context = HttpContext.Current;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // The search helper is async and needs the request context, so context is captured on
            // the request thread and restored inside the task before awaiting.
            var result = Task.Run(async () =>
            {
                System.Web.HttpContext.Current = context;
                return await Global_asax.Search.GetAbsenceStatistics(UserVariablesObject);
            }).GetAwaiter().GetResult();
            this.WriteJsonResponse(() => result);
        }

        /// <summary>
        /// Combines the site's show flags with global status names and colours into the object
        /// returned as AbsenceSettings by GetUserInfo. statusName1 to statusName4 follow Present,
        /// SpecialCase, Trial and Late. The colour indexes are crossed at the end: color3 reads
        /// entry 3 and color4 reads entry 2. absenceColor must therefore hold at least four
        /// entries.
        /// </summary>
        public object GetSettings(int webSiteId)
        {
            var webSetting = Global_asax.WebSiteSettings[webSiteId];
            var absenceColor = Global_asax.AbsenceSettings.AbsenceColor;

            return new
            {
                statusName1 = Global_asax.GetAbsenceStatusName(AbsenceCodes.Present),
                statusName2 = Global_asax.GetAbsenceStatusName(AbsenceCodes.SpecialCase),
                statusName3 = Global_asax.GetAbsenceStatusName(AbsenceCodes.Trial),
                statusName4 = Global_asax.GetAbsenceStatusName(AbsenceCodes.Late),
                Absence_ShowLegal = webSetting.Absence_ShowLegal,
                Absence_ShowIllegal = webSetting.Absence_ShowIllegal,
                Absence_ShowLate = webSetting.Absence_ShowLate,
                color1 = absenceColor[0].htmlcolour,
                color2 = absenceColor[1].htmlcolour,
                color3 = absenceColor[3].htmlcolour,
                color4 = absenceColor[2].htmlcolour
            };
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetStudentCourseFuture(string searchObject, DateTime startDate, DateTime endDate)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject.AbsenceStatTeacherGroup)
            {
                //check if it is one of the users
                if (!UserVariablesObject.AllowedAbsenceActivities.Contains(searchObject) &&
                    !UserVariablesObject.AllowedAbsenceUsers.ContainsValue(searchObject) &&
                    UserVariablesObject.UserName != searchObject)
                    throw new Exception("Unauthorized");
            }

            this.WriteJsonResponse(() => Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.GenerateStudentCourseFuture(searchObject, startDate, endDate));
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetStudentInfo(string student)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // A student may look up only their own name without further checks. Null and empty
            // names compare equal through the ?? "" on both sides. Any other student request, and
            // every non-student request, must pass TeacherPublished.
            if (AbsenceAccess.GetAccessLevel(UserVariablesObject) == AccessLevel.Student)
            {
                if ((student ?? "") != (UserVariablesObject.UserName ?? ""))
                {
                    EnsureAccess(AccessLevel.TeacherPublished);
                }
            }
            else
            {
                EnsureAccess(AccessLevel.TeacherPublished);
            }

            // The session is read again because EnsureAccess may have just filled it. The first
            // read can be null when the session was empty.
            UserVariables UserVariablesObject2 = (UserVariables)Session["UserVariables"];
            // This group filter accepts only allowed users or the caller's own name. Unlike the
            // report methods, activities are not accepted for a student lookup.
            if (UserVariablesObject2.AbsenceStatTeacherGroup)
            {
                //check if it is one of the users
                if (!UserVariablesObject2.AllowedAbsenceUsers.ContainsValue(student) && UserVariablesObject2.UserName != student)
                    throw new Exception("Unauthorized");
            }

            var result = Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(student, UserVariablesObject2);
            this.WriteJsonResponse(() => result);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetTeacherAbsence(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Applies the same group filter as GetAbsenceDaysTeacher before listing a teacher's
            // students.
            if (UserVariablesObject.AbsenceStatTeacherGroup)
            {
                //check if it is one of the users
                if (!UserVariablesObject.AllowedAbsenceActivities.Contains(searchObject) &&
                    !UserVariablesObject.AllowedAbsenceUsers.ContainsValue(searchObject) &&
                    UserVariablesObject.UserName != searchObject)
                    throw new Exception("Unauthorized");
            }

            this.WriteJsonResponse(() => Dallefen.Graphs.StudentAbsence.StudentAbsenceGenerator.GenerateTeacherStudents(searchObject, startDate, endDate, activeOnly));

        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetTodaysSick()
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            this.WriteJsonResponse(() => Dallefen.Graphs.AbsenceEvents.RegisteredAbsenceGenerator.TodaysSick());
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void GetUserInfo()
        {
            // Student is the lowest level named in these calls, so this method is open to students
            // as well as staff.
            EnsureAccess(AccessLevel.Student);
            var context = HttpContext.Current;
            UserVariables user = (UserVariables)Session["UserVariables"];
            int userLanguage = (int)user.LanguageID;

            WebSettings webSiteSettings = Global_asax.WebSiteSettings[user.WebSiteID];

            var absenceSettings = Task.Run(async () =>
            {
                System.Web.HttpContext.Current = context;
                var conn = SqlUtils.GetConnection();
                return await ELDANOR.Data.Controllers.Absence.Settings.GetAbsenceSettings(conn, user.UserName);
            }).GetAwaiter().GetResult();

            // A user with no stored absence settings falls back to a Last30Days interval.
            // ShowGrades and AllowStudentsReason then take the new object's defaults.
            if (absenceSettings == null)
            {
                absenceSettings = new ELDANOR.Data.Models.Absence.AbsenceSettings
                {
                    ReportInterval = Dallefen.Graphs.ReportIntervalGenerator.Last30Days
                };
            }

            ELDANOR.Data.Models.Absence.ReportIntervalEnum preferredInterval = absenceSettings.ReportInterval.Type;
            bool showGrades = absenceSettings.ShowGrades;
            bool showReasons = absenceSettings.AllowStudentsReason;
            // UCS2 is offered only when the site has an SMS licence and the global SMS settings
            // also allow UCS2; either flag being false turns it off.
            bool allowUCS2 = webSiteSettings.SMSLicense && Global_asax.SMSSettings.AllowUCS2;

            this.WriteJsonResponse(() =>
                new
                {
                    WebSettings = webSiteSettings,
                    UserVariables = (UserVariablesCore)user,
                    AbsenceSettings = GetSettings(user.WebSiteID),
                    ReportIntervalOptions = FenvoRo.Dallefen.Graphs.ReportIntervalGenerator.GetReportIntervals(),
                    ReportIntervalPreferred = preferredInterval,
                    ProfileImage = Global_asax.userManagement.GetImage(PictureTypes.Large, Convert.ToString(GetUsername()), true),
                    WatermarkLevel = user.Absence.WatermarkLevel,
                    LessonsSetting = GetLessonsSettings(user),
                    ShowGrades = showGrades,
                    ShowReasons = showReasons,
                    AllowUCS2 = allowUCS2
                }
            );
        }

        /// <summary>
        /// Returns the session user's name typed as object. It assumes EnsureAccess or an earlier
        /// login already put UserVariables in the session.
        /// </summary>
        public object GetUsername()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            return UserVariablesObject.UserName;
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void ReportError(string clientError, string stacktrace)
        {
            // Logs the client-reported error and stack trace to the event log as an Error entry.
            // The answer is always Success = false, whatever happens in the log call.
            Global_asax.objEventLog.WriteEntry("Client Error:" + clientError + "\\n\\r Stack Trace: " + stacktrace, EventLogEntryType.Error);
            this.WriteJsonResponse(() => new { Success = false });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void WatchStudent(
                int sliIdStudent,
                string reason,
                bool wantEmails,
                bool wantSMS,
                bool tooLate,
                bool legal,
                bool illegal,
                bool useEndDate,
                DateTime endDate,
                bool isAbsenceLimit,
                int absenceLimit,
                DateTime absenceLimitFrom,
                DateTime absenceLimitTo)
        {
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];


            // The caller's own SLI_ID becomes the monitoring owner; the other values pass through
            // as given in the request.
            StudentAbsenceGenerator.CreateMonitored(
                (int)UserVariablesObject.SLI_ID,
                sliIdStudent,
                endDate,
                reason,
                wantEmails,
                wantSMS,
                tooLate,
                legal,
                illegal,
                isAbsenceLimit,
                absenceLimit,
                absenceLimitFrom,
                absenceLimitTo
                );

            Global_asax.LastAbsenceChange = DateTime.Now;
            // The response always reports zero SMS; CreateMonitored's outcome is not reflected in
            // it.
            this.WriteJsonResponse(() => new { SMSCount = 0 });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void SaveExtendedMunicipalityAccess(int SLI_ID, DateTime? SearchableCvDate, DateTime? IndependentUseOfJobLogDate)
        {
            // Discards any output already buffered on this response before the access check and
            // the JSON body are written.
            Context.Response.Clear();

            Global_asax.LastAbsenceChange = DateTime.Now;
            EnsureAccess(AccessLevel.TeacherPublished);

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The first argument is the target student's SLI_ID from the request, and the second
            // is the acting user's SLI_ID from the session.
            ExtendedMunicipalityAccess.SaveExtendedMunicipalityAccessDates(SLI_ID, (int)UserVariablesObject.SLI_ID, SearchableCvDate, IndependentUseOfJobLogDate);

            this.WriteJsonResponse(() => new { SMSCount = 0 });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetSMSTemplates()
        {
            // Loads templates for the session user without calling EnsureAccess, so this relies on
            // the session already holding UserVariables.
            var context = HttpContext.Current;
            UserVariables userVariable = (UserVariables)Session["UserVariables"];
            var templates = Task.Run(async () =>
            {
                System.Web.HttpContext.Current = context;
                return await Dallefen.SMS.SMSHandler.LoadSMSTemplates(userVariable);
            }).GetAwaiter().GetResult();

            this.WriteJsonResponse(() => new { templates = templates });
        }

        /// <summary>
        /// Returns 1 when a mail was handed to SendMailAsync and 0 when the student has no email
        /// address or no mail account was found. A MailID of 0 means the account is looked up from
        /// the caller's domain; SendMessageToStudents passes a resolved id to skip that lookup.
        /// </summary>
        public async Task<int> SendEmailToStudent(string AbsolutePath, UserVariables UserVariablesObject, string Message, string UserName, string MailSubject, int MailID = 0)
        {
            var student = Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(UserName, UserVariablesObject);

            string toEmail = student.Email;
            if (string.IsNullOrEmpty(toEmail))
                return 0;

            if (MailID == 0)
            {
                // The domain match ignores case, so "AB.Local" matches "ab.local". The account
                // must also have a non-empty mail server.
                DomainAccount Mail = Global_asax.domainAccounts.FirstOrDefault(x =>
                    x.Domain.ToLower() == UserVariablesObject.Domain.ToLower() &&
                    x.MailAccount != null &&
                    !String.IsNullOrEmpty(x.MailAccount.MailServer));
                if (Mail == null)
                {
                    Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName(nameof(SendEmailToStudent)) + ") No domain found matching - " + UserVariablesObject.Domain, EventLogEntryType.Error);
                    return 0;
                }
                MailID = Mail.MailAccount.ID;
            }


            MailAccount SelectedMail = Global_asax.userManagement.GetMailAccount(MailID);
            // The sender address is chosen by the mail provider logic from the selected account's
            // server user name and the caller's name and domain.
            var SendingFromFIsk = Global_asax.ReturnMailSenderBasedOnMailProvider(AbsolutePath, UserVariablesObject, SelectedMail, SelectedMail.MailServerUserName, UserVariablesObject.UserName, UserVariablesObject.Domain);

            // Only CRLF pairs become <br>, so "a\r\nb" becomes "a<br>b" while a lone "\n" is left
            // as it is.
            await Global_asax.userManagement.SendMailAsync(MailID, SendingFromFIsk, toEmail, MailSubject, Message.Replace("\r\n", "<br>"), true);
            return 1;
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void SendMessageToStudent(string Message, string UserName, bool confidential, bool AllowReply, bool isSMS, bool isEmail, string EmailSubject)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            var context = HttpContext.Current;
            int SMSCount = 0;
            int MailCount = 0;
            // The request path is captured on the request thread because it is used for log
            // messages inside the pool tasks, where the request context must first be restored.
            string AbsolutePath = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // SMS and email are independent: either, both or neither may be sent. Each count
            // reflects only its own channel.
            if (isSMS)
            {
                SMSCount = Task.Run(async () =>
                {
                    System.Web.HttpContext.Current = context; 
                    // SendSMS returns a string that is converted to the integer count reported to
                    // the client.
                    return Convert.ToInt32(await Dallefen.SMS.SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, UserVariablesObject));
                }).GetAwaiter().GetResult();
            }
            if (isEmail)
            {
                MailCount = Task.Run(async () =>
                {
                    System.Web.HttpContext.Current = context;
                    return await SendEmailToStudent(AbsolutePath, UserVariablesObject, Message, UserName, EmailSubject);
                }).GetAwaiter().GetResult();
            }
            this.WriteJsonResponse(() => new { SMSCount = SMSCount, MailCount = MailCount });
        }


        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void SendMessageToStudents(string Message, string[] UserNames, bool confidential, bool AllowReply, bool isSMS, bool isEmail, string EmailSubject)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            int SMSCount = 0;
            int MailCount = 0;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string AbsolutePath = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
            int MailID = 0;

            var context = HttpContext.Current;
            // The mail account is resolved once for the whole batch. If none matches the caller's
            // domain, the method returns before the loop, so no SMS or mail is sent and no JSON
            // body is written.
            if (isEmail)
            {
                DomainAccount Mail = Global_asax.domainAccounts.FirstOrDefault(x =>
                    x.Domain.ToLower() == UserVariablesObject.Domain.ToLower() &&
                    x.MailAccount != null &&
                    !String.IsNullOrEmpty(x.MailAccount.MailServer));
                if (Mail == null)
                {
                    Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName(nameof(SendMessageToStudents)) + ") No domain found matching - " + UserVariablesObject.Domain, EventLogEntryType.Error);
                    return;
                }
                MailID = Mail.MailAccount.ID;
            }

            foreach (string UserName in UserNames)
            {
                var student = Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(UserName, UserVariablesObject);

                // Students that GetAbsenceStudent cannot resolve are skipped, and nothing is
                // counted or logged for them.
                if (student == null) continue;

                if (isSMS)
                {
                    // SMSCount is captured by the lambda and the sum is assigned back,
                    // accumulating across students. For example, a running count of 3 and a reply
                    // of "2" gives Math.Round(3 + 2.0) = 5.
                    SMSCount = Task.Run(async () => {
                        System.Web.HttpContext.Current = context;
                        return (int)Math.Round(SMSCount + Convert.ToDouble(await Dallefen.SMS.SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, UserVariablesObject)));
                    }).GetAwaiter().GetResult();

                    // An SMS follow-up is logged with both flags false and no subject, sender or
                    // recipient. The acting user is recorded by SLI_ID.
                    ELDANOR.Data.Controllers.Absence.Generators.FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), student.CurrentSLI_ID.ToString(), Message, "", false, false, DateTime.Now, "", "", UserVariablesObject.SLI_ID.ToString());


                }
                if (isEmail)
                {
                    // SendEmailToStudent returns 0 or 1, so MailCount ends as the number of
                    // students a mail was actually handed off for.
                    MailCount += Task.Run(async () => {
                        System.Web.HttpContext.Current = context;
                        return await SendEmailToStudent(AbsolutePath, UserVariablesObject, Message, UserName, EmailSubject, MailID);
                    }).GetAwaiter().GetResult();
                    string SentFrom = "";
                    // The logged sender depends on the site's login source. Active Directory uses
                    // the AD address, falling back to user@domain when that is empty. UnilogIn
                    // uses the external login id, and any other source leaves it empty.
                    switch (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom)
                    {
                        case LoginFrom.ActiveDirectory:
                            SentFrom = Global_asax.GetEMailFromAD(AbsolutePath, UserVariablesObject, UserVariablesObject.UserName, UserVariablesObject.Domain);
                            if (string.IsNullOrEmpty(SentFrom)) SentFrom = UserVariablesObject.UserName + "@" + UserVariablesObject.Domain;
                            break;
                        case LoginFrom.UnilogIn:
                            SentFrom = UserVariablesObject.ExternalLoginID;
                            break;
                    }
                    // An email follow-up is logged with the first flag true and records the
                    // subject, sender and the student's address. It is logged even when the mail
                    // step returned 0.
                    ELDANOR.Data.Controllers.Absence.Generators.FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), student.CurrentSLI_ID.ToString(), Message, EmailSubject, true, false, DateTime.Now, SentFrom, student.Email, UserVariablesObject.SLI_ID.ToString());
                }
            }

            this.WriteJsonResponse(() => new { SMSCount = SMSCount, MailCount = MailCount });
        }


        /// <summary>
        /// Writes a follow-up log entry with the second flag true for each named student, without
        /// sending anything. No JSON body is written.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void MarkFollowUp(string Message, string[] UserNames, string EmailSubject)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            foreach (string UserName in UserNames)
            {
                var student = Dallefen.Graphs.StudentInfo.StudentInfoGenerator.GetAbsenceStudent(UserName, UserVariablesObject);

                ELDANOR.Data.Controllers.Absence.Generators.FollowupGenerator.CreateAbsenceFollowUpLog(SqlUtils.GetConnection(), student.CurrentSLI_ID.ToString(), Message, EmailSubject, false, true, DateTime.Now, "", "", UserVariablesObject.SLI_ID.ToString());
            }
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void SendSMSToStudent(string Message, string UserName, bool confidential, bool AllowReply)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            var context = HttpContext.Current;
            UserVariables userVariable = (UserVariables)Session["UserVariables"];

            // The SMS handler's string result is returned to the client unchanged as SMSCount.
            string SMSCount = Task.Run(async () =>
            {
                System.Web.HttpContext.Current = context;
                return await Dallefen.SMS.SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, userVariable);
            }).GetAwaiter().GetResult();

            this.WriteJsonResponse(() => new { SMSCount = SMSCount });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void SendSMSToStudents(string Message, string[] UserNames, bool confidential, bool AllowReply)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            var context = HttpContext.Current;
            UserVariables userVariable = (UserVariables)Session["UserVariables"];

            int SMSCount = 0;
            foreach (string UserName in UserNames)
            {
                // Sums the per-student SMS results as in SendMessageToStudents: each numeric
                // string reply is added to the running count and rounded.
                SMSCount = Task.Run(async () =>
                {
                    System.Web.HttpContext.Current = context;
                    return (int)Math.Round(SMSCount + Convert.ToDouble(await Dallefen.SMS.SMSHandler.SendSMS(Message, UserName, "", false, confidential, AllowReply, userVariable)));
                }).GetAwaiter().GetResult();
            }
            this.WriteJsonResponse(() => new { SMSCount = SMSCount });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void CreateAbsenceNote(string notetext, int SLI_ID, NoteType notetype, bool isVisibleForStudent)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            var context = HttpContext.Current;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // New notes from this endpoint are always stored with the Employee user group, written
            // as its integer value in text.
            UserTypes userType = UserTypes.Employee;
            ELDANOR.Data.Models.Absence.Ambiguous.AbsenceNote newNote = new ELDANOR.Data.Models.Absence.Ambiguous.AbsenceNote
            {
                note = notetext,
                owner = UserVariablesObject.UserName,
                ownerdomain = UserVariablesObject.Domain,
                SLI_ID = SLI_ID,
                notetype = notetype,
                userGroup = ((int)userType).ToString(),
                IsVisibleForStudent = isVisibleForStudent
            };

            Global_asax.LastAbsenceChange = DateTime.Now;
            // Blocks until CreateNote finishes so that the Success = 1 reply comes after the note
            // is stored; its return value is not used.
            Task.Run(async () =>
            {
                System.Web.HttpContext.Current = context;
                return await Dallefen.Absence.Notes.CreateNote(newNote);
            }).GetAwaiter().GetResult();

            this.WriteJsonResponse(() => new { Success = 1 });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void CreateBeAwareNote(string notetext, int SLI_ID, int OWNER_SLI_ID)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // The note's owner is the caller's SLI_ID taken from the session.
            Dallefen.Absence.Notes.CreateBeAwareNote(notetext, SLI_ID, (int)UserVariablesObject.SLI_ID);

            Global_asax.LastAbsenceChange = DateTime.Now;
            this.WriteJsonResponse(() => new { Success = 0 });
        }


        [WebMethod(EnableSession = true, CacheDuration = 60)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void GetStudentNotesForTooltip(int SLI_ID, string FromDate, string ToDate)
        {
            // Reads the session user without calling EnsureAccess and passes it to the tooltip
            // query, which receives the dates as the raw strings sent by the client.
            UserVariables userVariable = (UserVariables)Session["UserVariables"];

            Global_asax.LastAbsenceChange = DateTime.Now;
            this.WriteJsonResponse(() => new { Ramrole = Dallefen.Absence.Notes.GetStudentNotesForTooltip(SLI_ID, FromDate, ToDate, userVariable) });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void UpdateAbsenceNote(int id, string notetext, int SLI_ID, NoteType notetype, string userGroup, bool isVisibleForStudent)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            // Looks up the timetable links stored on the existing note so that the rewritten note
            // keeps the same Skemabegivenhed_ID and SkemaBrikkerAdminServers_ID.
            var timeTableInfo = Dallefen.Absence.Notes.GetTimetableInformationOnNote(id);
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Ownership is reset to the current caller, while userGroup comes from the client
            // rather than being fixed to Employee as in CreateAbsenceNote.
            ELDANOR.Data.Models.Absence.Ambiguous.AbsenceNote newNote = new ELDANOR.Data.Models.Absence.Ambiguous.AbsenceNote
            {
                id = id,
                note = notetext,
                owner = UserVariablesObject.UserName,
                ownerdomain = UserVariablesObject.Domain,
                SLI_ID = SLI_ID,
                notetype = notetype,
                userGroup = userGroup,
                IsVisibleForStudent = isVisibleForStudent,
                Skemabegivenhed_ID = timeTableInfo.Skemabegivenhed_ID,
                SkemaBrikkerAdminServers_ID = timeTableInfo.SkemaBrikkerAdminServers_ID
            };

            Dallefen.Absence.Notes.UpdateNote(newNote);

            Global_asax.LastAbsenceChange = DateTime.Now;
            this.WriteJsonResponse(() => new { Success = 0.ToString() });
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = false)]
        public void DeleteEntityByID(int id, string entityType, int SLI_ID)
        {
            EnsureAccess(AccessLevel.TeacherPublished);
            Global_asax.LastAbsenceChange = DateTime.Now;
            // The timetable links are fetched before the type check, so the lookup happens even
            // when entityType names no deletable entity.
            var timeTableInfo = Dallefen.Absence.Notes.GetTimetableInformationOnNote(id);
            this.WriteJsonResponse(() => {
                // Only the exact type "Absence_Notes" deletes. Null, empty or any other type
                // returns Success "0" without deleting, and DeleteNote's result is returned as a
                // string.
                if ((entityType ?? "") == "Absence_Notes") return new { Success = Dallefen.Absence.Notes.DeleteNote(id, timeTableInfo.Skemabegivenhed_ID, timeTableInfo.SkemaBrikkerAdminServers_ID, SLI_ID).ToString() };
                return new { Success = 0.ToString() };
            });
        }
        
        /// <summary>
        /// Lesson settings sent in GetUserInfo; GetLessonsSettings always sets both properties.
        /// </summary>
        public class LessonsSettings
        {
            public int LessonLenght { get; set; } = 45;

            public ELDANOR.Data.Models.Absence.CalculationView DefaultCalculationView { get; set; }
        }
    }
}
