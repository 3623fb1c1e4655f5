using System;
using System.Collections.Generic;
using ELDANOR.Common;
using ELDANOR.Common.SSO;

namespace ELDANOR.Data.Models
{
    /// <summary>
    /// The logged-in user of a web site, kept in the session (Session["UserVariables"]) from the log-in on.
    /// </summary>
    [Serializable]
    public partial class UserVariables : UserVariablesCore
    {
        public string UserName { get; set; } = "";
        public string Domain { get; set; } = "";
        public string FullName { get; set; } = "";
        public int? SLI_ID { get; set; }
        public int WebSiteID { get; set; }
        public bool GlobalAdmin { get; set; }
        public System.Data.DataTable SchemaActive { get; set; }
        public bool WelcomeAdmin { get; set; }
        public bool EmployeeSick_Admin { get; set; }
        public bool EmployeeSick_Statistics_Group { get; set; }
        public bool LinkCollectionAdmin { get; set; }
        public bool SmsCsvAdmin { get; set; }
        public bool KioskMode { get; set; }
        public bool PhotoBoothMode { get; set; }
        public List<STILGroup> STIL_Groups { get; set; } = new List<STILGroup>();
        public string[] ADGroups { get; set; } = new string[0];
        public LoginFrom LoginFrom { get; set; }
        public LoginProvider? LoginProvider { get; set; }

        // What the search result list and the absence registration keep of the user
        public UserVariablesAbsence Absence { get; set; } = new UserVariablesAbsence();
        public bool AbsenceRegisterGroup { get; set; }
        public bool AbsenceStatTeacherGroup { get; set; }
        public bool AbsenceStatStandardGroup { get; set; }
        public bool AbsenceStatCounselorGroup { get; set; }
        public bool AbsenceStatHeadmasterGroup { get; set; }
        public List<string> AllowedAbsenceActivities { get; set; }
        public Dictionary<int, string> AllowedAbsenceUsers { get; set; }
        public List<TimetableItem> Appointments { get; set; }
        public List<string> AL_Groups { get; set; }
        public List<string> CSP_Groups { get; set; }
        public List<string> DisableEnable_Groups { get; set; }
        public List<string> GU_Groups { get; set; } = new List<string>();
        public List<string> MU_Groups { get; set; } = new List<string>();
        public string FullNameDisplay { get; set; } = "";
        public bool SMSSendAccess { get; set; }
        public string SearchAccessGroupsSQL { get; set; } = "";
        public System.Data.DataTable ShoppingCart { get; set; }
        public bool ShowShoppingCart { get; set; }
        // What the info card of a search result may show of a user
        public bool ShowMobilephoneStudent { get; set; }
        public bool ShowMobilephoneEmployee { get; set; }
        public bool ShowWorkphoneEmployee { get; set; }
        public bool ShowWorkmobilephoneEmployee { get; set; }
        public bool ShowUniLoginEmployees { get; set; }
        public bool ShowUniLoginStudents { get; set; }
        public bool ShowEmployeeSSN { get; set; }
        public bool ShowCPR { get; set; }
        public bool ShowBirthdayEmployees { get; set; }
        public bool ShowBirthdayStudents { get; set; }
        public bool ShowUPN { get; set; }
        // SMS: whether the user may send SMS, the choices kept from the send pop-up, the log and subscription rights
        public bool smsAllowReplyChecked { get; set; }
        public bool smsSendCopyChecked { get; set; }
        public bool DomainAdmin { get; set; }
        public bool SMSLogFullAccess { get; set; }
        public bool Subscription_ShowNews { get; set; }
        public bool Subscription_ShowTimeTable { get; set; }
        public bool Subscription_ShowTimeTableChanges { get; set; }
        public bool Subscription_ShowGrades { get; set; }
        public bool SMSAllowUsers2DenySMS { get; set; }
        public bool Subscription_SendNews { get; set; }
        public bool AbsenceAllowExcludeCourseForeverGroup { get; set; }
        public bool AbsenceAdminGroup { get; set; }
        public string ExternalLoginID { get; set; }
        public List<string> Internet_Block_Groups { get; set; }
        public bool Powersave { get; set; }
        // Whether the user may register absence for days to come
        public bool AbsenceAllowFutureRegistrationsGroup { get; set; }
        // The exam editor groups the user is in, and the exam choices read once per session
        public List<ELDANOR.Data.Models.Exam.ExamEditorGroup> ExamEditorGroups { get; set; } = new List<ELDANOR.Data.Models.Exam.ExamEditorGroup>();
        public List<LstItem> ExamHomeDrives { get; set; }
        public List<LstItem> ExamSharedFolders { get; set; }
        public List<LstItem> ExamPrinters { get; set; }
        // Whether the user may send merge letters to Digital Post
        public bool DigitalPostAllowed { get; set; }
        // The consent module: whether the user is in the consent administrators' or view-all group, and the user's types
        public bool ConsentAdmin { get; set; }
        public bool ConsentViewAll { get; set; }
        public List<UserTypes> UserTypes { get; set; }
        /// <summary>The monitored exam the user takes part in now (Global_asax.IsEndUserAtExam), whose participant folder the exam drive shows.</summary>
        public int ExamsID { get; set; }
        // The user's name, whether he may see all students' absence, and (external log-in) whether he was found in the database
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool AbsenceIgnoreSearchRestrictionsGroup { get; set; }
        public bool FoundInUMSDB { get; set; }
        // Whether the IT rules are still to be shown to the user, and whether he has accepted them
        public bool ShowITRule { get; set; }
        public bool AcceptedITRule { get; set; }
        // The users the user may enable/disable: the groups (name|...) and templates given by his log-in, and the SQL that limits a search to them
        public List<string> DisableEnable_GroupsFor { get; set; }
        public List<Template> DisableEnable_GroupsForList { get; set; } = new List<Template>();
        public string DisableEnable_GroupsForSQLStr { get; set; } = "";
        // The password kiosk: whether the civil registration number shows as typed, and the group whose members it may reset
        public bool KioskSSNClearText { get; set; }
        public string Kiosk_AllowPasswordChangeGroup { get; set; }
        /// <summary>Whether the employee is registered as sick (his own sick registration).</summary>
        public bool EmployeeSick { get; set; }
        /// <summary>The welcome portals (WelcomeSettings) the user has accepted.</summary>
        public List<int> WelcomeAccepted_IDs { get; set; } = new List<int>();
        // What the app reads of the user (UserVariablesApp): the IT rules, SMS alert locations, links, what the user's info page shows, parking
        public List<int> SMSAlertLocations { get; set; } = new List<int>();
        public List<Link> Links { get; set; } = new List<Link>();
        public bool ShowPrivateMail { get; set; }
        public bool ShowPrivateMobilePhone { get; set; }
        public bool ShowWorkMobilePhone { get; set; }
        public bool ShowPrivatePhone { get; set; }
        public bool ShowWorkPhone { get; set; }
        public bool ShowAllowNeverReceiveSMS { get; set; }
        public bool ShowPicturePrivacySetting { get; set; }
        public bool HasParking { get; set; }
        public string DomainFromLogin { get; set; }
        public string ExternalID { get; set; }
    }

    /// <summary>The user's state in the absence registration: the lessons shown, the object type searched, the dates allowed.</summary>
    [Serializable]
    public class UserVariablesAbsence
    {
        public bool AbsenceShowPicts { get; set; }
        public bool AllowEmployeesToChangeAbsenceStatus { get; set; }
        public List<TimetableItem> Appointments { get; set; }
        public DateTime Protocol_MinDate { get; set; } = DateTime.MinValue;
        public DateTime Protocol_MaxDate { get; set; } = DateTime.MaxValue;
        public ObjectTypes selectedType { get; set; }
        // The lesson length and default calculation view of the user's absence settings
        public int AbsenceLessonLength { get; set; } = 45;
        public ELDANOR.Data.Models.Absence.CalculationView AbsenceDefaultCalculationView { get; set; }
        // The absence settings the absence apps are handed: the watermark level, a student's giving of reasons and how far back
        public int WatermarkLevel { get; set; }
        public bool AllowStudentsReason { get; set; }
        public bool UseCutoffDay { get; set; }
        public int CutoffDayOfMonth { get; set; }
        public int StudentReasonDaysBack { get; set; }
        public int DaysBack { get; set; }
    }
}
