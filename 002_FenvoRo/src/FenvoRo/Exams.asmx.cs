/*
 * Answers SOAP calls that report whether a user has a monitored exam running now, and which
 * printers, mapped drives and exam-rule text apply to it. IsExamActiv takes the language from the
 * request's host header. It then runs one SQL batch that collects exams inside their time window
 * and picks the earliest one the user is linked to. When no exam is found it returns the defaults
 * straight away. Otherwise a second batch loads four result sets keyed by that monitored ID, and
 * GetExamRule builds the rule text. ChangeLanguage calls GetExamRule again to rebuild the rule
 * text in another language for an exam ID the client already holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using ELDANOR.Common;
using static FenvoRo.Global_asax;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for Exams
    /// </summary>
    [WebService(Namespace = "http://exam.dallefen.dk/WebServices/Exam.asmx")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Exams : WebService
    {
        const int CommandTimeout = 1;
                   
        [WebMethod]
        public ExamSettings IsExamActiv(string UserName)
        {
            // The connection is closed by hand on each exit path: the early return, right after
            // the second fill, and both catch blocks before rethrowing.
            Microsoft.Data.SqlClient.SqlConnection Con = userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            Microsoft.Data.SqlClient.SqlDataReader Reader;
            ExamSettings ExamSettingsI = new ExamSettings();

            // Keeps the login name as received, domain included, for error log entries; the
            // stripped name is what goes to SQL.
            string UserNameBackup = UserName;

            //Tjek anmodende bruger
            UserName = StripDomainFromLoginName(UserName);

            // An unknown host header gives -1, which logs a warning and falls back to the global
            // LanguageID instead of a per-site language.
            int WebSiteID = GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
            if (WebSiteID == -1)
            {
                objEventLog.WriteEntry("No hostheader information in UMS for = " + HttpContext.Current.Request.ServerVariables["HTTP_HOST"], EventLogEntryType.Warning);
                ExamSettingsI.LanguageID = LanguageID;
            }
            else
            {
                ExamSettingsI.LanguageID = WebSiteSettings[WebSiteID].LanguageID;
            }

            // @MINUTES opens the window 30 minutes plus MinutesBeforeStart before the start time.
            // Start and end are built from the date part of ExamDate plus the time columns, and
            // the end is pushed back by ExtendEndTime. Example: start 09:00, end 12:00,
            // MinutesBeforeStart 15, ExtendEndTime 10 makes the exam active from 08:15 to 12:10 on
            // that day. @GetDate is UTC shifted by the configured offset. Rows with a null
            // ExamsAdminServers_ID are manual exams, and the automatic branch is added only when
            // ExamsTableExists. An empty temp table returns before any result set is produced.
            string SQLString = @"
DECLARE @USER AS NVARCHAR(200) = @Username
DECLARE @MINUTES AS INT=30+(select MinutesBeforeStart From Exams_Settings)
DECLARE @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + userManagement.TimeZoneOffsetString + @"')

Set NoCount On

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveExams_IDS'))) 
    Drop Table #ActiveExams_IDS

--Make table with active exams
Select * 
Into #ActiveExams_IDS
From (
--Manual Exams
Select ID, Exam_ID, ExamsAdminServers_ID
, DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(StartTime as datetime2)) as ExamStart
, DateAdd(mi, Exams_Monitored.ExtendEndTime, DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2))) As ExamEnd
From Exams_Monitored 
where
(ExamsAdminServers_ID Is Null)
And (DateDiff(day, ExamDate, @GetDate) = 0)
And (DateAdd(mi, -@MINUTES, (DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(StartTime as datetime2)))) <= @GetDate) 
And (DateAdd(mi, Exams_Monitored.ExtendEndTime, (DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2)))) >= @GetDate) 

" + (ExamsTableExists ? @"
Union

--Automatic Exams
Select Exams_Monitored.ID, Exams.Exam_ID, Exams.ExamsAdminServers_ID
, DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.StartTime as datetime2)) as ExamStart
, DateAdd(mi, Exams_Monitored.ExtendEndTime, DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.EndTime as datetime2))) as ExamEnd
From Exams
Join Exams_Monitored On (Exams.Exam_ID = Exams_Monitored.Exam_ID) And (Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID)
Where
(DateDiff(day, Exams.ExamDate, @GetDate) = 0)
And (DateAdd(mi, -@MINUTES, (Exams.ExamDate + Exams.StartTime)) <= @GetDate)
And (DateAdd(mi, Exams_Monitored.ExtendEndTime, (Exams.ExamDate + Exams.EndTime)) >= @GetDate)
" : "") + @"

) As TempTable

If (@@ROWCOUNT = 0)
	Return

Select top 1 TempTable.ID, TempTable.ExamStart, TempTable.ExamEnd 
From (
--User attached from administrative system
Select Top 1 #ActiveExams_IDS.ID, #ActiveExams_IDS.ExamStart, #ActiveExams_IDS.ExamEnd 
From Students
Join Exams_Participants On (Students.CPR = Exams_Participants.SSN) 
Join #ActiveExams_IDS On (Exams_Participants.Exam_ID = #ActiveExams_IDS.Exam_ID) And (Exams_Participants.ExamsAdminServers_ID = #ActiveExams_IDS.ExamsAdminServers_ID) 
Where 
(Students.UserTypes_ID = 1)
And (StudieNr = @USER) 

UNION

---User manually attached
Select Top 1 #ActiveExams_IDS.ID, #ActiveExams_IDS.ExamStart, #ActiveExams_IDS.ExamEnd 
From Exams_Monitored_ManualParticipants
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualParticipants.Exams_Monitored_ID)
where 
(UserName = @USER)

UNION

--Activity manually attached and user on activity
Select Top 1 #ActiveExams_IDS.ID, #ActiveExams_IDS.ExamStart, #ActiveExams_IDS.ExamEnd 
From Exams_Monitored_ManualActivities
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualActivities.Exams_Monitored_ID)
Join Students On (Students.Aktivitet = Exams_Monitored_ManualActivities.Activity) 
where 
(Students.UserTypes_ID = 1)
And (StudieNr = @USER)
--Remove Manually excluded users 
And (@USER Not In (
Select UserName
From Exams_ManualActivities_ExcludedParticipants 
Where
(UserName = @USER)
And (Exams_ManualActivities_ExcludedParticipants.Exams_Monitored_ManualActivities_ID = Exams_Monitored_ManualActivities.ID)
))

) As TempTable

Order By ExamStart
";
            try
            {
                Microsoft.Data.SqlClient.SqlCommand Command = new Microsoft.Data.SqlClient.SqlCommand(SQLString, Con);
                // The stripped user name is compared against StudieNr for participants and
                // activities, and against UserName for manual participants.
                Command.Parameters.AddWithValue("Username", UserName);
                Command.CommandTimeout = 60;
                Reader = Command.ExecuteReader();
                // No rows means either no exam is in its window or the user is linked to none, so
                // ExamMonitored_ID keeps its default 0.
                if (Reader.HasRows)
                {
                    Reader.Read();
                    ExamSettingsI.ExamMonitored_ID = Convert.ToInt32(Reader["ID"]);
                    objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName("IsExamActiv") + ") ExamsID: " + Reader["ID"].ToString(), System.Diagnostics.EventLogEntryType.Warning); //DebugInfo
                }
                Reader.Close();

                // An ID of 0 stands for "no active exam"; the client gets only the language, with
                // empty printer, drive and rule settings.
                if (ExamSettingsI.ExamMonitored_ID == 0)
                {
                    Con.Close();
                    return ExamSettingsI;
                }
            }
            catch (Exception ex)
            {
                Con.Close();
                objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName("IsExamActiv") + ") Error. Username = " + UserNameBackup + "\r\n" + String.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
                throw;
            }


            // The batch yields four result sets read by position as Tables[0] to Tables[3]:
            // printers, shared folder, exam participants drive and merge-list ID. Reordering the
            // selects changes which table each block below reads. The left outer join keeps a
            // printer-settings row even without printers, and IsNull turns the missing columns
            // into '' and 'False'.
            SQLString = @"
Select RemoveNetworkPrinters, IsNull(PrinterSharePath, '') As PrinterSharePath, IsNull(SetAsDefault, 'False') As SetAsDefault 
From Exams_Monitored_Settings
Join Exams_Printers_Settings On (Exams_Printers_Settings.ID = Exams_Monitored_Settings.Exams_Printers_Settings_ID) 
Left Outer Join Exams_Printers On Exams_Printers_Settings.ID = Exams_Printers.Exams_Printers_Settings_ID 
Where 
(Exams_Monitored_Settings.Exams_Monitored_ID = @MonitoredID)


Select DriveLetter, UNC 
From Exams_Monitored_Settings
Join Exams_SharedFolders On (Exams_SharedFolders.ID = Exams_Monitored_Settings.Exams_SharedFolders_ID)
Where
(Exams_Monitored_Settings.Exams_Monitored_ID = @MonitoredID)


Select ExamDriveLetter, ExamUNC
from UMSWebGeneralSettings 
Join ExamEditor_Groups On ExamEditor_Groups.UMSWebGeneralSettings_ID = UMSWebGeneralSettings.ID
Join Exams_Monitored_Settings On Exams_Monitored_Settings.ExamEditor_Groups_ID = ExamEditor_Groups.ID
where Exams_Monitored_Settings.Exams_Monitored_ID = @MonitoredID


Select ActivitiesWebMergeListsID 
From Exams_Monitored_Settings 
Where
(ActivitiesWebMergeListsID Is Not Null) 
And (Exams_Monitored_ID = @MonitoredID) 
";

            try
            {
                Microsoft.Data.SqlClient.SqlCommand Command = new Microsoft.Data.SqlClient.SqlCommand(SQLString, Con);
                Command.Parameters.AddWithValue("MonitoredID", ExamSettingsI.ExamMonitored_ID);
                Command.CommandTimeout = 60;

                DataSet Dset = new DataSet();

                // Filling the DataSet reads all four result sets at once, so the connection can be
                // closed right afterwards; GetExamRule does not use it.
                new Microsoft.Data.SqlClient.SqlDataAdapter(Command).Fill(Dset);
                Con.Close();

                PrinterSettings.printer printer;

                // RemoveNetworkPrinters comes from the first row only. Every row adds a printer,
                // so a settings row with no printers still adds one entry with an empty share path
                // and SetAsDefault false.
                if (Dset.Tables[0].Rows.Count > 0)
                {
                    ExamSettingsI.printerSettings.RemoveNetworkPrinters = Convert.ToString(Dset.Tables[0].Rows[0]["RemoveNetworkPrinters"]);
                    foreach (DataRow rw in Dset.Tables[0].Rows)
                    {
                        printer = new PrinterSettings.printer()
                        {
                            PrinterSharePath = Convert.ToString(rw["PrinterSharePath"]),
                            SetAsDefault = Convert.ToBoolean(rw["SetAsDefault"])
                        };
                        ExamSettingsI.printerSettings.printers.Add(printer);
                    }
                }

                if (Dset.Tables[1].Rows.Count > 0)
                {
                    ExamSettingsI.SharedFolderSetting.Letter = Convert.ToString(Dset.Tables[1].Rows[0]["DriveLetter"]);
                    ExamSettingsI.SharedFolderSetting.Path = Convert.ToString(Dset.Tables[1].Rows[0]["UNC"]);

                    // A UNC path without a trailing backslash gets one appended, so a client can
                    // join file names onto it directly.
                    if (!ExamSettingsI.SharedFolderSetting.Path.EndsWith(@"\"))
                    {
                        ExamSettingsI.SharedFolderSetting.Path += @"\";
                    }
                }

                // This row exists only when the monitored exam's settings point to an editor group
                // that is tied to general settings.
                if (Dset.Tables[2].Rows.Count > 0)
                {
                    ExamSettingsI.ExamParticipantsDrive.Letter = Convert.ToString(Dset.Tables[2].Rows[0]["ExamDriveLetter"]);
                    ExamSettingsI.ExamParticipantsDrive.Path = Convert.ToString(Dset.Tables[2].Rows[0]["ExamUNC"]);

                    if (!ExamSettingsI.ExamParticipantsDrive.Path.EndsWith(@"\"))
                    {
                        ExamSettingsI.ExamParticipantsDrive.Path += @"\";
                    }
                }

                // Rule text is built only when a merge list is configured; otherwise ExamRule
                // keeps RuleID 0 and empty strings.
                if (Dset.Tables[3].Rows.Count > 0)
                {
                    ExamSettingsI.ExamRule = GetExamRule(ExamSettingsI.LanguageID, UserName, Convert.ToInt32(Dset.Tables[3].Rows[0]["ActivitiesWebMergeListsID"]));
                }

                Dset.Dispose();
            }
            catch (Exception ex)
            {
                objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName("IsExamActiv") + ") Error. Username = " + UserNameBackup + "\r\n" + String.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
                Con.Close();
                throw;
            }//end try

            return ExamSettingsI;
        }


        /// <summary>
        /// Looks up the merge-list ID for the given monitored exam and rebuilds the rule text in
        /// the requested language. With no merge list configured it returns an empty ExamRule with
        /// RuleID 0.
        /// </summary>
        [WebMethod]
        public ExamRule ChangeLanguage(string UserName, int ExamMonitored_ID, LanguageTypes LanguageID)
        {
            Microsoft.Data.SqlClient.SqlConnection Con = userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ExamRule Rule = new ExamRule();

            string UserNameBackup = UserName;

            //Tjek anmodende bruger
            UserName = StripDomainFromLoginName(UserName);



            string SQLString = @"
Select ActivitiesWebMergeListsID 
From Exams_Monitored_Settings 
Where
(ActivitiesWebMergeListsID Is Not Null) 
And (Exams_Monitored_ID = @MonitoredID) 
";

            try
            {
                Microsoft.Data.SqlClient.SqlCommand Command = new Microsoft.Data.SqlClient.SqlCommand(SQLString, Con);
                Command.Parameters.AddWithValue("MonitoredID", ExamMonitored_ID);
                DataSet Dset = new DataSet();

                new Microsoft.Data.SqlClient.SqlDataAdapter(Command).Fill(Dset);
                Con.Close();
                if (Dset.Tables[0].Rows.Count > 0)
                {
                    Rule = GetExamRule(LanguageID, UserName, Convert.ToInt32(Dset.Tables[0].Rows[0]["ActivitiesWebMergeListsID"]));
                }

                Dset.Dispose();
            }
            catch (Exception ex)
            {
                objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName("ChangeLanguage") + ") Error. Username = " + UserNameBackup + "\r\n" + String.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
                Con.Close();
                throw;
            }//end try

            return Rule;
        }


        /// <summary>
        /// Fills the fixed header, footer and no-rule labels for the language, wraps each label in
        /// a styled span, and gets the rule body as a merge letter generated for this one user from
        /// the given merge list.
        /// </summary>
        private ExamRule GetExamRule(LanguageTypes LanguageID, string UserName, int ActivitiesWebMergeListsID)
        {
            var ExamRule = new ExamRule()
            {
                RuleID = ActivitiesWebMergeListsID
            };

            // Any language other than Danish gets the English labels.
            switch (LanguageID)
            {
                case LanguageTypes.Danish:
                    ExamRule.RuleFooter = "Accepterer disse eksamens-regler: ";
                    ExamRule.NoRule = "Ingen eksamensregler for denne eksamen";
                    ExamRule.RuleHeader = "Regler for denne eksamen";
                    break;
                case LanguageTypes.English:
                    ExamRule.RuleFooter = "Accept these exam-rules: ";
                    ExamRule.NoRule = "No rules found for this exam";
                    ExamRule.RuleHeader = "Rules for this exam";
                    break;
                default:
                    ExamRule.RuleFooter = "Accept these exam-rules: ";
                    ExamRule.NoRule = "No rules found for this exam";
                    ExamRule.RuleHeader = "Rules for this exam";
                    break;
            }

            // The CSS class names are part of the HTML the client renders, so the client's styles
            // depend on them.
            ExamRule.RuleFooter = "<span class='RuleFooterHeader'>" + ExamRule.RuleFooter + "</span><br>";
            ExamRule.NoRule = "<span class=\"RuleFooterBody\">" + ExamRule.NoRule + "</span>";
            ExamRule.RuleHeader = "<span class='RuleHeader'>" + ExamRule.RuleHeader + "</span>";

            var WelcomeLetterOptions = new UserManagement.UserManagement.MergeLetterOptions()
            {
                PrivateBinPath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath
            };

            // Task.Run moves the async call off the request's synchronization context, so blocking
            // with GetResult does not wait on a continuation that needs the blocked thread. The
            // language is passed as its integer value.
            string Letter = Task.Run(async () => await userManagement.GenerateWelcomeLetterV2(new[] { UserName }, ExamRule.RuleID
                    , ""
                    , true
                    , false
                    , false
                    , false
                    , true
                    , (int)LanguageID
                    , ""
                    , ""
                    , SortOrder.Activity
                    , options: WelcomeLetterOptions)).GetAwaiter().GetResult();

            ExamRule.Rule = Letter;

            return ExamRule;
        }
        /// <summary>
        /// Field defaults make up the reply for "no active exam": ID 0, English, no printers, empty
        /// drives and an empty rule.
        /// </summary>
        public class ExamSettings
        {
            public int ExamMonitored_ID = 0;
            public LanguageTypes LanguageID = LanguageTypes.English;
            public PrinterSettings printerSettings = new PrinterSettings();
            public SharedFolderSetting SharedFolderSetting = new SharedFolderSetting();
            public SharedFolderSetting ExamParticipantsDrive = new SharedFolderSetting();
            public ExamRule ExamRule = new ExamRule();
        }

        public class ExamRule
        {
            public int RuleID = 0;
            public string NoRule = "";
            public string RuleHeader = "";
            public string RuleFooter = "";
            public string Rule = "";
        }

        /// <summary>
        /// RemoveNetworkPrinters is passed to the client as the text form of the database value,
        /// not parsed.
        /// </summary>
        public class PrinterSettings
        {
            public string RemoveNetworkPrinters = "";
            public List<printer> printers = new List<printer>();

            public class printer
            {
                public string PrinterSharePath = "";
                public bool SetAsDefault = false;
            }
        }

        /// <summary>
        /// Path always ends in a backslash once it is filled from the database.
        /// </summary>
        public class SharedFolderSetting
        {
            public string Letter = "";
            public string Path = "";
        }
    }
}
